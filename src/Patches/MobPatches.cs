/*
 * Declares an internal class whose only members are two private static values: mobScale set to 10
 * and maxMobLevel set to 11.
 */
using BepInEx;
using HarmonyLib;
using System;
using Steamworks;
using BepInEx.Configuration;
using Object = UnityEngine.Object;
using UnityEngine;

namespace renrozo.Patches
{
    internal class MobPatches
    {
        static float mobScale = 10f;
        static int maxMobLevel = 11;

    }

}
