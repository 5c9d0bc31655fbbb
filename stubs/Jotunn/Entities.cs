// Replacement of the Jotunn modding library (Jotunn.Entities): the plugin's content, each from a clone of a game
// prefab or from an asset bundle, with its config applied. The managers keep them until the game loads.
// fixReference: the stand-in's bundles hold no placeholder references to game objects, so there is none to fix.
using System;
using Jotunn.Configs;
using Jotunn.Managers;
using UnityEngine;

namespace Jotunn.Entities
{
    public class CustomItem
    {
        // A clone of the game's (or the plugin's) item of that base name, under the new name.
        public CustomItem(string name, string basePrefabName, ItemConfig config = null)
            : this(PrefabManager.Instance.CreateClonedPrefab(name, basePrefabName), name, config)
        {
        }

        // The bundle's item of that name, as it is.
        public CustomItem(AssetBundle bundle, string assetName, bool fixReference, ItemConfig config = null)
            : this(bundle.LoadAsset<GameObject>(assetName), assetName, config)
        {
        }

        private CustomItem(GameObject prefab, string name, ItemConfig config)
        {
            ItemPrefab = prefab;
            ItemDrop = prefab ? prefab.GetComponent<ItemDrop>() : null;
            if (ItemDrop && config != null)
            {
                ItemDrop.ItemData.SharedData shared = ItemDrop.m_itemData.m_shared;
                shared.m_name = string.IsNullOrEmpty(config.Name) ? shared.m_name : config.Name;
                shared.m_description = string.IsNullOrEmpty(config.Description) ? shared.m_description : config.Description;
                shared.m_icons = config.Icons != null && config.Icons.Length > 0 ? config.Icons : shared.m_icons;
            }
            RecipeConfig recipe = config?.GetRecipeConfig(name);
            if (recipe != null)
            {
                Recipe = new CustomRecipe(recipe);
            }
        }

        public GameObject ItemPrefab { get; }

        public ItemDrop ItemDrop { get; }

        // The item's recipe, from the config's requirements (null for an item that is not crafted).
        public CustomRecipe Recipe { get; }
    }

    public class CustomPiece
    {
        // A clone of the game's piece of that base name, under the new name.
        public CustomPiece(string name, string basePrefabName, PieceConfig config)
            : this(PrefabManager.Instance.CreateClonedPrefab(name, basePrefabName), false, config)
        {
        }

        // The bundle's piece of that name, as it is.
        public CustomPiece(AssetBundle bundle, string assetName, bool fixReference, PieceConfig config)
            : this(bundle.LoadAsset<GameObject>(assetName), fixReference, config)
        {
        }

        public CustomPiece(GameObject prefab, bool fixReference, PieceConfig config)
        {
            PiecePrefab = prefab;
            Piece = prefab ? prefab.GetComponent<Piece>() : null;
            Config = config;
            if (Piece)
            {
                Piece.m_name = string.IsNullOrEmpty(config.Name) ? Piece.m_name : config.Name;
                Piece.m_description = string.IsNullOrEmpty(config.Description) ? Piece.m_description : config.Description;
                Piece.m_icon = config.Icon ? config.Icon : Piece.m_icon;
                Piece.m_enabled = config.Enabled;
                if (Enum.TryParse(config.Category, out Piece.PieceCategory category))
                {
                    Piece.m_category = category;
                }
            }
        }

        public GameObject PiecePrefab { get; }

        public Piece Piece { get; }

        // Its piece table, category and requirements, by name.
        internal PieceConfig Config { get; }
    }

    public class CustomRecipe
    {
        public CustomRecipe(RecipeConfig config)
        {
            Config = config;
            Recipe = ScriptableObject.CreateInstance<Recipe>();
            Recipe.name = config.Name;
            Recipe.m_amount = config.Amount;
            Recipe.m_enabled = config.Enabled;
            Recipe.m_minStationLevel = config.MinStationLevel;
        }

        // The recipe by name: item, stations and requirements.
        internal RecipeConfig Config { get; }

        // The game's recipe; its item, stations and requirements are set when the game has loaded its prefabs.
        public Recipe Recipe { get; }

        // The names resolved to the game's prefabs; false (logged) where one is missing.
        internal bool Resolve()
        {
            ItemDrop item = Names.Item(Config.Item);
            Piece.Requirement[] resources = Names.Requirements(Config.Requirements, out string missing);
            bool stations = Names.Station(Config.CraftingStation, out CraftingStation station) & Names.Station(Config.RepairStation, out CraftingStation repair);
            if (!item || resources == null || !stations)
            {
                Logger.LogWarning("Recipe " + Config.Name + " not added: there is no " + (!item ? Config.Item : missing ?? "crafting station " + Config.CraftingStation + " " + Config.RepairStation));
                return false;
            }
            Recipe.m_item = item;
            Recipe.m_craftingStation = station;
            Recipe.m_repairStation = repair;
            Recipe.m_resources = resources;
            return true;
        }
    }

    public class CustomStatusEffect
    {
        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference)
        {
            StatusEffect = statusEffect;
        }

        public StatusEffect StatusEffect { get; }
    }

    public class CustomItemConversion
    {
        public CustomItemConversion(FermenterConversionConfig config)
        {
            Config = config;
        }

        internal FermenterConversionConfig Config { get; }
    }

    public class CustomVegetation
    {
        // The bundle's plant or tree of that name, to be spread over the world as the config says.
        public CustomVegetation(AssetBundle bundle, string assetName, bool fixReference, VegetationConfig config)
        {
            Prefab = bundle.LoadAsset<GameObject>(assetName);
            Config = config;
        }

        internal GameObject Prefab { get; }

        internal VegetationConfig Config { get; }
    }
}
