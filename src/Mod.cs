/*
 * BepInEx plugin, loaded after Jotunn, that applies its Harmony patches and adds variants on load,
 * then removes the patches on unload.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using System.Linq;


namespace renrozo
{
    [BepInPlugin("cyrera.renrozo", "renrozo", "10.1.0")]
    [BepInDependency(Jotunn.Main.ModGuid)]

    public class Mod : BaseUnityPlugin
    {
        /// <summary>
        /// The Harmony id is read from this class's own BepInPlugin attribute, so it matches the
        /// declared plugin GUID.
        /// </summary>
        public static readonly Harmony harmony = new(typeof(Mod).GetCustomAttributes(typeof(BepInPlugin), false).Cast<BepInPlugin>().First().GUID);

        private void Awake()
        {
            harmony.PatchAll();
            Patches.JotunnPatches.AddVariants();
        }

        private void OnDestroy()
        {
            // Removes only the patches registered under this Harmony instance's id.
            harmony.UnpatchSelf();
        }
    }
}
