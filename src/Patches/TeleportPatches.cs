/*
 * Portals whose tag contains "server|" are turned into links to another server. HaveTarget and
 * TargetFound report success for them, and Teleport parses the host and port, stores them in
 * servertojoin and logs out. When the start screen comes up, FejdStartup.Start queues the join.
 * After character selection opens, the character is started and servertojoin is cleared. Interact
 * is replaced so that only players with access can edit a tag.
 */
using System.Linq;
using UnityEngine;
using HarmonyLib;
using System.Threading.Tasks;

namespace renrozo.Patches
{
    internal class TeleportPatches
    {
        // server to join and move on startup
        public static string servertojoin = "";


        // portal interact checks access and asks for the portal tag
        [HarmonyPatch(typeof(TeleportWorld), "Interact")]
        public static class InteractPatch
        {
            private static bool Prefix(ref Humanoid human, ref bool hold, ref bool __result, TeleportWorld __instance)
            {
                // Holding the interact key does nothing and reports no interaction.
                if (hold)
                {
                    __result = false;

                    return false;
                }
                else
                {
                    // Access is checked at the portal's position, and a player without access only
                    // gets a message.
                    if (!PrivateArea.CheckAccess(__instance.transform.position, 0f, true, false))
                    {
                        human.Message(MessageHud.MessageType.Center, "$piece_noaccess", 0, null);
                        __result = true;
                    }
                    else
                    {
                        // Opens the tag prompt, limited to 50 characters. The original Interact is
                        // skipped in every branch.
                        TextInput.instance.RequestText(__instance, "$piece_portal_tag", 50);
                        __result = true;
                    }

                    return false;
                }
            }
        }


        // let teleportworld to pass HaveTarget
        [HarmonyPatch(typeof(TeleportWorld), "HaveTarget")]
        public static class HaveTargetPatch
        {
            private static bool Prefix(ref bool __result, TeleportWorld __instance)
            {
                string txt = __instance.GetText();

                // The marker may appear anywhere in the tag, so "my server|host" also counts as a
                // server link. Other tags fall through to the original method.
                if (txt.Contains("server|"))
                {
                    __result = true;

                    return false;
                }
                else
                    return true;
            }
        }


        // let teleportworld to pass TargetFound
        [HarmonyPatch(typeof(TeleportWorld), "TargetFound")]
        public static class TargetFoundPatch
        {
            private static bool Prefix(ref bool __result, TeleportWorld __instance)
            {
                string txt = __instance.GetText();

                if (txt.Contains("server|"))
                {
                    __result = true;

                    return false;
                }
                else
                    return true;
            }
        }


        // logout and go to the correct server
        [HarmonyPatch(typeof(TeleportWorld), "Teleport")]
        public static class TeleportPatch
        {
            private static void Postfix(ref Player player, TeleportWorld __instance)
            {
                // As a postfix, this runs after the original Teleport, and it does nothing more
                // for a player who cannot teleport.
                if (!player.IsTeleportable())
                {
                    player.Message(MessageHud.MessageType.Center, "$msg_noteleport", 0, null);

                    return;
                }
                else
                {
                    string txt = __instance.GetText();

                    if (txt.Contains("server|"))
                    {
                        // For "server|hostA:2457", split[1] is "hostA:2457", which gives host
                        // hostA and port 2457. Segments after a second '|' are ignored.
                        string[] split = txt.Split('|');

                        if (split.Length > 1)
                        {
                            string s = split[1];
                            string[] sp = s.Split(':');

                            if (sp.Length > 0)
                            {
                                string hostname = sp[0];
                                // The port falls back to 2456 when no ":" is given or when the
                                // port text does not parse as a number.
                                int hostport = 2456;

                                if (sp.Length > 1)
                                {
                                    hostport = int.TryParse(sp[1], out int port) ? port : hostport;
                                }

                                servertojoin = hostname + ":" + hostport.ToString();

                                // The player is moved 2 units back on x and z, with y set to the
                                // floor height found there, before logging out.
                                Vector3 center = player.transform.position;
                                center.x -= 2;
                                center.z -= 2;

                                ZoneSystem.instance.FindFloor(center, out center.y);

                                player.transform.position = center;

                                ZLog.LogWarning("server portals - logging out and connecting to: " + servertojoin);
                                Game.instance.Logout();
                            }
                        }
                    }
                }
            }
        }


        // join server on game starup
        [HarmonyPatch(typeof(FejdStartup), "Start")]
        public static class starterfirst
        {
            private static void Postfix()
            {
                if (servertojoin != "")
                {
                    ZLog.LogWarning("server portals - starting game");

                    // Queues the stored "host:port" for joining. servertojoin stays set until
                    // character selection clears it.
                    ZSteamMatchmaking.instance.QueueServerJoin(servertojoin);
                }
            }
        }


        // start the game after character select
        [HarmonyPatch(typeof(FejdStartup), "ShowCharacterSelection")]
        public static class starterselect
        {
            private static async void Postfix()
            {
                if (servertojoin != "")
                {
                    ZLog.LogWarning("server portals - starting character");
                    // After waiting 500 ms, servertojoin is cleared before the character is
                    // started, so later visits to character selection do not start a character on
                    // their own.
                    await Task.Delay(500);
                    servertojoin = "";

                    FejdStartup.instance.OnCharacterStart();
                }
            }
        }
    }
}
