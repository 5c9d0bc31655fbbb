/*
 * Declares an empty internal class in renrozo.Patches, with SharedPinManager's static members and
 * the renrozo.Config namespace brought into scope for it.
 */
using BepInEx;
using HarmonyLib;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Steamworks;
using BepInEx.Configuration;
using Object = UnityEngine.Object;
using static UnityEngine.Time;
using static renrozo.Managers.SharedPinManager;
using renrozo.Config;

namespace renrozo.Patches
{
    internal class SharedPinPatches
    {
    

    }
}
