/*
 * Checks that starting the plugin patches exactly the game methods its Harmony patch classes
 * target, and that stopping it removes every one of those patches. PatchTargets resolves each
 * class's attributes to a method, and Patched lists the methods whose patch info names the
 * plugin's Harmony id as an owner.
 */
using HarmonyLib;
using RenrozoHost;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace renrozo.Tests
{
    public class PluginStartTests
    {
        // Every method that the plugin's [HarmonyPatch] classes name.
        private static HashSet<MethodBase> PatchTargets()
        {
            var targets = new HashSet<MethodBase>();
            // The false argument keeps only types carrying the attribute themselves, not inherited
            // ones.
            foreach (Type type in typeof(Mod).Assembly.GetTypes().Where(t => t.IsDefined(typeof(HarmonyPatch), false)))
            {
                // Merges every HarmonyPatch attribute on the class into one description of type,
                // name and arguments.
                HarmonyMethod info = HarmonyMethod.Merge(HarmonyMethodExtensions.GetFromType(type));
                // Constructors are resolved with AccessTools.Constructor, because
                // AccessTools.Method looks up methods by name.
                MethodBase target = info.methodType == MethodType.Constructor
                    ? AccessTools.Constructor(info.declaringType, info.argumentTypes)
                    : AccessTools.Method(info.declaringType, info.methodName, info.argumentTypes);
                Assert.True(target != null, type.FullName + " names no method of the game");
                targets.Add(target);
            }
            return targets;
        }

        private static HashSet<MethodBase> Patched()
        {
            return Harmony.GetAllPatchedMethods().Where(m => Harmony.GetPatchInfo(m).Owners.Contains("cyrera.renrozo")).ToHashSet();
        }

        [Fact]
        public void StartAppliesEveryPatchAndStopUnpatches()
        {
            TestHost.Server();
            HashSet<MethodBase> targets = PatchTargets();
            Assert.True(targets.Count > 80);
            // Both sides are sorted by type and signature text, so equality means no target is
            // left unpatched and nothing else is patched.
            Assert.Equal(targets.OrderBy(m => m.DeclaringType + "." + m), Patched().OrderBy(m => m.DeclaringType + "." + m));

            Host.Stop();
            Assert.Empty(Patched());
        }
    }
}
