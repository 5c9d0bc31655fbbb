// Replacement of the Jotunn modding library (Jotunn.Main, Jotunn.Logger, Jotunn.Extensions), written from the plugin's calls.
using System;
using BepInEx;
using HarmonyLib;
using Jotunn.Managers;
using UnityEngine;

namespace Jotunn
{
    // Jotunn is a BepInEx plugin that the plugins using it depend on: it is loaded first and hooks the game's load
    // points (LoadPoints), where its managers put the plugins' content into the game.
    [BepInPlugin(ModGuid, ModName, Version)]
    public class Main : BaseUnityPlugin
    {
        public const string ModGuid = "com.jotunn.jotunn";
        public const string ModName = "Jotunn";
        public const string Version = "2.20.0";

        private Harmony m_harmony;

        private void Awake()
        {
            m_harmony = new Harmony(ModGuid);
            m_harmony.PatchAll(typeof(Main).Assembly);
        }

        // Unhooked; the managers forget the plugins' content, as at the end of the process.
        private void OnDestroy()
        {
            m_harmony.UnpatchSelf();
            PrefabManager.Reset();
            ItemManager.Reset();
            PieceManager.Reset();
            ZoneManager.Reset();
        }

        // Runs each handler of the event; one that throws is logged and the others still run.
        internal static void SafeInvoke(Action handlers, string name)
        {
            foreach (Action handler in handlers?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Logger.LogError("Exception in " + name + " (" + handler.Method.Name + "): " + e);
                }
            }
        }
    }

    public static class Logger
    {
        public static void LogInfo(object data)
        {
            Debug.Log("[Jotunn] " + data);
        }

        public static void LogWarning(object data)
        {
            Debug.LogWarning("[Jotunn] " + data);
        }

        public static void LogError(object data)
        {
            Debug.LogError("[Jotunn] " + data);
        }
    }
}

namespace Jotunn.Extensions
{
    // The plugin names this namespace in its using lines only, and uses none of its extensions.
    internal static class Extensions
    {
    }
}
