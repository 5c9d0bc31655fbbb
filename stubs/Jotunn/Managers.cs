// Replacement of the Jotunn modding library (Jotunn.Managers): they keep what the plugin adds and put it into the
// game at its load points (LoadPoints), where they also raise the events that the plugin hooks its content on.
using System;
using System.Collections.Generic;
using System.Linq;
using Jotunn.Configs;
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

        // The plugin's prefab of that name, else the game's, else null. The game's prefabs are in memory before
        // its ZNetScene awakes: the scene's ZNetScene holds them.
        public GameObject GetPrefab(string name)
        {
            if (Prefabs.TryGetValue(name, out GameObject prefab))
            {
                return prefab;
            }
            GameObject game = ZNetScene.instance ? ZNetScene.instance.GetPrefab(name) : null;
            game = game || !ObjectDB.instance ? game : ObjectDB.instance.GetItemPrefab(name);
            return game ? game : Object.FindObjectsOfType<ZNetScene>().SelectMany(s => s.m_prefabs).FirstOrDefault(p => p && p.name == name);
        }

        // The plugin's prefabs go into the game's ZNetScene.
        internal void Register(ZNetScene scene)
        {
            int added = 0;
            foreach (GameObject prefab in Prefabs.Values.Where(p => !scene.m_namedPrefabs.ContainsKey(p.name.GetStableHashCode())))
            {
                scene.m_prefabs.Add(prefab);
                scene.m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
                added++;
            }
            Logger.LogInfo("Added " + added + " prefabs to ZNetScene");
        }

        internal static void InvokeOnVanillaPrefabsAvailable()
        {
            Main.SafeInvoke(OnVanillaPrefabsAvailable, nameof(OnVanillaPrefabsAvailable));
        }

        internal static void InvokeOnPrefabsRegistered()
        {
            Main.SafeInvoke(OnPrefabsRegistered, nameof(OnPrefabsRegistered));
        }

        internal static void Reset()
        {
            OnVanillaPrefabsAvailable = null;
            OnPrefabsRegistered = null;
            Object.Destroy(s_instance?.m_container);
            s_instance = null;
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

        // The plugin's items, recipes (their names resolved to the game's prefabs), status effects, fermenter
        // conversions and pieces go into the game's ObjectDB and prefabs; what is there already stays as it is.
        internal void Register(ObjectDB db)
        {
            int items = 0, recipes = 0, effects = 0, conversions = 0;
            foreach (CustomItem item in Items.Where(i => !db.GetItemPrefab(i.ItemPrefab.name)))
            {
                db.m_items.Add(item.ItemPrefab);
                items++;
            }
            foreach (CustomRecipe custom in Recipes.Where(r => !db.m_recipes.Exists(o => o.name == r.Config.Name)))
            {
                if (custom.Resolve())
                {
                    db.m_recipes.Add(custom.Recipe);
                    recipes++;
                }
            }
            foreach (StatusEffect se in StatusEffects.Select(s => s.StatusEffect).Where(s => !db.GetStatusEffect(s.NameHash())))
            {
                db.m_StatusEffects.Add(se);
                effects++;
            }
            Fermenter fermenter = PrefabManager.Instance.GetPrefab("fermenter")?.GetComponent<Fermenter>();
            foreach (FermenterConversionConfig config in ItemConversions.Select(c => c.Config))
            {
                ItemDrop from = Names.Item(config.FromItem), to = Names.Item(config.ToItem);
                if (!fermenter || !from || !to)
                {
                    Logger.LogWarning("Item conversion " + config.FromItem + " -> " + config.ToItem + " not added: the fermenter or an item is missing");
                }
                else if (!fermenter.m_conversion.Exists(c => c.m_from == from))
                {
                    fermenter.m_conversion.Add(new Fermenter.ItemConversion { m_from = from, m_to = to, m_producedItems = config.ProducedItems });
                    conversions++;
                }
            }
            Logger.LogInfo("Added " + items + " items, " + recipes + " recipes, " + effects + " status effects, " + conversions + " item conversions to ObjectDB");
            PieceManager.Instance.Register(db);
        }

        internal static void InvokeOnItemsRegistered()
        {
            Main.SafeInvoke(OnItemsRegistered, nameof(OnItemsRegistered));
        }

        internal static void Reset()
        {
            OnItemsRegistered = null;
            s_instance = null;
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

        // Jotunn's names of the piece tables, for the tables' prefabs.
        private static readonly Dictionary<string, string> s_tableAliases = new Dictionary<string, string>
        {
            { "Hammer", "_HammerPieceTable" },
            { "Cultivator", "_CultivatorPieceTable" },
            { "Hoe", "_HoePieceTable" },
        };

        // The pieces, with their requirements resolved, go into the piece tables of the game's tools.
        internal void Register(ObjectDB db)
        {
            var tables = new Dictionary<string, PieceTable>();
            foreach (PieceTable table in db.m_items.Select(i => i.GetComponent<ItemDrop>()?.m_itemData.m_shared.m_buildPieces).Where(t => t))
            {
                tables[table.name] = table;
            }
            int added = 0;
            foreach (CustomPiece piece in Pieces)
            {
                string name = piece.Config.PieceTable ?? "";
                tables.TryGetValue(s_tableAliases.TryGetValue(name, out string alias) ? alias : name, out PieceTable table);
                Piece.Requirement[] resources = Names.Requirements(piece.Config.Requirements, out string missing);
                if (!table || resources == null)
                {
                    Logger.LogWarning("Piece " + piece.PiecePrefab.name + " not added: there is no " + (table ? missing : "piece table " + name));
                    continue;
                }
                piece.Piece.m_resources = resources;
                if (!table.m_pieces.Contains(piece.PiecePrefab))
                {
                    table.m_pieces.Add(piece.PiecePrefab);
                    added++;
                }
            }
            Logger.LogInfo("Added " + added + " pieces to piece tables");
        }

        internal static void Reset()
        {
            s_instance = null;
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

        // The plants and trees go into the vegetation that the world generator spreads.
        internal void Register(ZoneSystem zoneSystem)
        {
            foreach (GameObject prefab in Vegetations.Select(v => v.Prefab).Where(p => !zoneSystem.m_vegetation.Exists(v => v.m_prefab == p)))
            {
                zoneSystem.m_vegetation.Add(new ZoneVegetation { m_name = prefab.name, m_prefab = prefab, m_enable = true });
            }
        }

        internal static void Reset()
        {
            s_instance = null;
        }
    }

    // The configs name the game's prefabs; Jotunn resolves the names when the game has loaded them.
    internal static class Names
    {
        public static ItemDrop Item(string name)
        {
            GameObject prefab = string.IsNullOrEmpty(name) ? null : PrefabManager.Instance.GetPrefab(name);
            return prefab ? prefab.GetComponent<ItemDrop>() : null;
        }

        // Null where an item is missing (its name in missing).
        public static Piece.Requirement[] Requirements(RequirementConfig[] configs, out string missing)
        {
            missing = configs.Select(r => r.Item).FirstOrDefault(n => !Item(n));
            return missing != null ? null : configs.Select(r => new Piece.Requirement
            {
                m_resItem = Item(r.Item),
                m_amount = r.Amount,
                m_amountPerLevel = r.AmountPerLevel,
                m_recover = r.Recover
            }).ToArray();
        }

        // No station for no name; false where the named one is missing.
        public static bool Station(string name, out CraftingStation station)
        {
            GameObject prefab = string.IsNullOrEmpty(name) ? null : PrefabManager.Instance.GetPrefab(name);
            station = prefab ? prefab.GetComponent<CraftingStation>() : null;
            return string.IsNullOrEmpty(name) || station;
        }
    }
}
