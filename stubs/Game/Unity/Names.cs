// Stand-in for UnityEngine.SceneManagement and the Steamworks namespace, which the plugin names in using lines only.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

namespace Steamworks
{
    /// <summary>
    /// Empty here, unlike Steamworks.NET's CSteamID, which holds a 64-bit Steam id.
    /// </summary>
    public struct CSteamID
    {
    }
}
