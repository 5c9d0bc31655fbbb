// Replacement of the Jotunn modding library: its hooks on the game's load points, where the managers put the
// plugins' content into the game and raise their events.
using HarmonyLib;
using Jotunn.Managers;

namespace Jotunn
{
    [HarmonyPatch]
    internal static class LoadPoints
    {
        // The main menu copies the game's ObjectDB prefab: the game's prefabs are in memory and can be cloned.
        [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB)), HarmonyPrefix]
        private static void VanillaPrefabsAvailable()
        {
            PrefabManager.InvokeOnVanillaPrefabsAvailable();
        }

        [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB)), HarmonyPostfix]
        private static void RegisterInMenu(ObjectDB __instance)
        {
            ItemManager.Instance.Register(__instance);
        }

        [HarmonyPatch(typeof(ZNetScene), "Awake"), HarmonyPostfix]
        private static void RegisterPrefabs(ZNetScene __instance)
        {
            PrefabManager.Instance.Register(__instance);
            PrefabManager.InvokeOnPrefabsRegistered();
        }

        // The main scene's ObjectDB (the menu's is empty until it copies the prefab's).
        [HarmonyPatch(typeof(ObjectDB), "Awake"), HarmonyPostfix]
        private static void RegisterItems(ObjectDB __instance)
        {
            if (__instance.m_items.Count > 0)
            {
                ItemManager.Instance.Register(__instance);
                ItemManager.InvokeOnItemsRegistered();
            }
        }

        [HarmonyPatch(typeof(ZoneSystem), nameof(ZoneSystem.SetupLocations)), HarmonyPrefix]
        private static void RegisterVegetation(ZoneSystem __instance)
        {
            ZoneManager.Instance.Register(__instance);
        }
    }
}
