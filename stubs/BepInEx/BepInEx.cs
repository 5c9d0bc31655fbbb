// Stand-in for the BepInEx mod loader: the plugin base class, its attributes, the loaded-plugin list, the paths, HarmonyX's UnpatchSelf.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new System.Version(Version);
        }

        public string GUID { get; }

        public string Name { get; }

        public System.Version Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
            this.DependencyGUID = DependencyGUID;
        }

        public string DependencyGUID { get; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; set; }
    }

    public static class Paths
    {
        // The plugins folder; the host that loads the plugins sets it.
        public static string PluginPath { get; set; } = "";
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        // The loaded plugins by GUID; the host that loads them fills it.
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Configuration
{
    // The plugin names this namespace in its using lines only.
    public class ConfigFile
    {
    }
}

namespace HarmonyLib
{
    // BepInEx ships HarmonyX, whose Harmony has UnpatchSelf; on Lib.Harmony it is this extension.
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
