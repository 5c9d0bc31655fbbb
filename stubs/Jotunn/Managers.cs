// Replacement of the Jotunn modding library (Jotunn.Managers): they keep what the plugin adds, for the game's
// load points (ZNetScene and ObjectDB), where they also raise the events that the plugin hooks its content on.
using System;
using System.Collections.Generic;
using Jotunn.Entities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        private static PrefabManager s_instance;
        private GameObject m_container;

        public static PrefabManager Instance => s_instance ?? (s_instance = new PrefabManager());

        // The game's prefabs are there to be cloned and changed (ZNetScene and ObjectDB are awake).
        public static event Action OnVanillaPrefabsAvailable;

        // The game has taken the plugin's prefabs into its ZNetScene.
        public static event Action OnPrefabsRegistered;

        // The plugin's prefabs by name, the items', pieces' and vegetation's among them.
        internal Dictionary<string, GameObject> Prefabs { get; } = new Dictionary<string, GameObject>();

        public bool AddPrefab(GameObject prefab)
        {
            if (!prefab)
            {
                Logger.LogWarning("Prefab not added: there is none");
                return false;
            }
            if (Prefabs.ContainsKey(prefab.name))
            {
                Logger.LogWarning("Prefab not added: one is already named " + prefab.name);
                return false;
            }
            Prefabs.Add(prefab.name, prefab);
            return true;
        }

        // The plugin's prefab of that name, else the game's, else null.
        public GameObject GetPrefab(string name)
        {
            if (Prefabs.TryGetValue(name, out GameObject prefab))
            {
                return prefab;
            }
            GameObject game = ZNetScene.instance ? ZNetScene.instance.GetPrefab(name) : null;
            return game || !ObjectDB.instance ? game : ObjectDB.instance.GetItemPrefab(name);
        }

        // A copy of the prefab of that base name under the new name, kept inactive as a prefab (not yet added).
        public GameObject CreateClonedPrefab(string name, string baseName)
        {
            GameObject basePrefab = GetPrefab(baseName);
            if (!basePrefab)
            {
                Logger.LogWarning("Prefab " + name + " not cloned: there is no " + baseName);
                return null;
            }
            if (!m_container)
            {
                m_container = new GameObject("Jotunn prefabs");
                m_container.SetActive(false);
            }
            GameObject clone = Object.Instantiate(basePrefab, m_container.transform);
            clone.name = name;
            return clone;
        }
    }

    public class ItemManager
    {
        private static ItemManager s_instance;

        public static ItemManager Instance => s_instance ?? (s_instance = new ItemManager());

        // The game's ObjectDB holds the plugin's items, recipes and status effects.
        public static event Action OnItemsRegistered;

        internal List<CustomItem> Items { get; } = new List<CustomItem>();
        internal List<CustomRecipe> Recipes { get; } = new List<CustomRecipe>();
        internal List<CustomStatusEffect> StatusEffects { get; } = new List<CustomStatusEffect>();
        internal List<CustomItemConversion> ItemConversions { get; } = new List<CustomItemConversion>();

        // The item (its prefab) and its recipe, if it has one.
        public bool AddItem(CustomItem item)
        {
            if (!item.ItemDrop)
            {
                Logger.LogWarning("Item not added: " + (item.ItemPrefab ? item.ItemPrefab.name + " has no ItemDrop" : "there is no prefab"));
                return false;
            }
            if (!PrefabManager.Instance.AddPrefab(item.ItemPrefab))
            {
                return false;
            }
            Items.Add(item);
            if (item.Recipe != null)
            {
                AddRecipe(item.Recipe);
            }
            return true;
        }

        // The plugin's item of that prefab name, or null.
        public CustomItem GetItem(string name)
        {
            return Items.Find(i => i.ItemPrefab.name == name);
        }

        public bool AddRecipe(CustomRecipe recipe)
        {
            if (Recipes.Exists(r => r.Config.Name == recipe.Config.Name))
            {
                Logger.LogWarning("Recipe not added: one is already named " + recipe.Config.Name);
                return false;
            }
            Recipes.Add(recipe);
            return true;
        }

        public bool AddStatusEffect(CustomStatusEffect statusEffect)
        {
            if (!statusEffect.StatusEffect)
            {
                Logger.LogWarning("Status effect not added: there is none");
                return false;
            }
            if (StatusEffects.Exists(s => s.StatusEffect.name == statusEffect.StatusEffect.name))
            {
                Logger.LogWarning("Status effect not added: one is already named " + statusEffect.StatusEffect.name);
                return false;
            }
            StatusEffects.Add(statusEffect);
            return true;
        }

        // A conversion of the fermenter.
        public bool AddItemConversion(CustomItemConversion conversion)
        {
            ItemConversions.Add(conversion);
            return true;
        }
    }

    public class PieceManager
    {
        private static PieceManager s_instance;

        public static PieceManager Instance => s_instance ?? (s_instance = new PieceManager());

        internal List<CustomPiece> Pieces { get; } = new List<CustomPiece>();

        // The piece (its prefab), for the piece table that its config names.
        public bool AddPiece(CustomPiece piece)
        {
            if (!piece.Piece)
            {
                Logger.LogWarning("Piece not added: " + (piece.PiecePrefab ? piece.PiecePrefab.name + " has no Piece" : "there is no prefab"));
                return false;
            }
            if (!PrefabManager.Instance.AddPrefab(piece.PiecePrefab))
            {
                return false;
            }
            Pieces.Add(piece);
            return true;
        }
    }

    public class ZoneManager
    {
        private static ZoneManager s_instance;

        public static ZoneManager Instance => s_instance ?? (s_instance = new ZoneManager());

        internal List<CustomVegetation> Vegetations { get; } = new List<CustomVegetation>();

        // The plant or tree (its prefab), to be spread over the world.
        public bool AddCustomVegetation(CustomVegetation vegetation)
        {
            if (!PrefabManager.Instance.AddPrefab(vegetation.Prefab))
            {
                return false;
            }
            Vegetations.Add(vegetation);
            return true;
        }
    }
}
