using System.Collections.Generic;

namespace renrozo.Patches
{
    /// <summary>
    /// Static and never reassigned, so every caller shares this one list instance.
    /// </summary>
    internal static class ObjectdbPatches
    {
        // The shared names (m_shared.m_name) of the wig items, which DurabilityIncrease gives armor and a recipe
        // of feathers. The plugin names no wig item yet, so the list is empty.
        public static readonly List<string> wigs = new List<string>();
    }
}
