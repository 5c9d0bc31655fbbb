// Replacement of the Jotunn modding library (Jotunn.Main, Jotunn.Logger, Jotunn.Extensions), written from the plugin's calls.
using UnityEngine;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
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
