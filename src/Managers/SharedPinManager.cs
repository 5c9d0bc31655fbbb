// What SharedPinPatches.cs and JotunnPatches.Food.cs name in their using lines. The plugin has no shared-pin,
// config or vegvisir code yet, so each is declared empty.
namespace renrozo.Managers
{
    /// <summary>
    /// Holds no members, so nothing can be called on it.
    /// </summary>
    internal static class SharedPinManager
    {
    }
}

namespace renrozo.Config
{
}

namespace renrozo.Vegvisirs
{
}
