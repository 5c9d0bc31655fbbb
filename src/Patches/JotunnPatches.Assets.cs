using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace renrozo.Patches
{
    // The plugin's helpers that add the content of its asset bundles (cyrera-renrozo/Assets/) through Jotunn.
    internal partial class JotunnPatches
    {
        // The bundle's item of that name, with the recipe that the config gives.
        private static void addvrpitem(string name, ref AssetBundle bundle, ItemConfig config)
        {
            ItemManager.Instance.AddItem(new CustomItem(bundle, name, true, config));
        }

        // The bundle's material item of that name, with no recipe (it is gathered, traded or transmuted).
        private static void addMaterial(AssetBundle bundle, string name)
        {
            ItemManager.Instance.AddItem(new CustomItem(bundle, name, true));
        }

        // The bundle's prefab of that name, as it is (logs, stubs, spawners that other prefabs drop or spawn).
        private static void addPrefab(AssetBundle bundle, string name)
        {
            PrefabManager.Instance.AddPrefab(bundle.LoadAsset<GameObject>(name));
        }

        // The bundle's piece of that name, built with the hammer, with those requirements, in that category.
        private static void addPiece(AssetBundle bundle, string name, RequirementConfig[] requirements, string category)
        {
            PieceManager.Instance.AddPiece(new CustomPiece(bundle, name, true, new PieceConfig
            {
                PieceTable = "_HammerPieceTable",
                Category = category,
                Requirements = requirements
            }));
        }
    }
}
