/*
 * Harmony patches for server-side moderation logging, whitelist and ban checks, and a few gameplay
 * changes. Clients report events through a routed RPC named ServerModerationLog, which is
 * registered in OnNewConnection. These events are god mode, debug fly, equipping or unequipping
 * items with no crafter, and sign or teleport text. Only a server instance running
 * RPC_ModerationLog appends entries to moderation.txt in the save data folder; peer connects and
 * disconnects are written there directly. On a client, ZNet Awake scans the loaded assemblies and
 * removes this mod's patches when certain namespaces are present or a required one is absent. The
 * whitelist patches replace the stock checks so entries are matched as the host name and player
 * name joined by a pipe.
 */
using System;
using System.IO;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace renrozo.Patches
{
    public class MyPatches
    {
        /// <summary>
        /// Handles the routed RPC and is also called directly by the peer patches; the sender id is
        /// not used. When ZNet does not exist yet or this instance is not the server, the message
        /// is dropped. Each call opens the file in append mode and closes it again, so entries
        /// build up across sessions.
        /// </summary>
        public static void RPC_ModerationLog(long sender, string msg)
        {

            if (ZNet.instance && ZNet.instance.IsServer())
            {
                string logPath = Utils.GetSaveDataPath() + "/moderation.txt";
                using (StreamWriter streamWriter = new StreamWriter(logPath, append: true))
                {
                    // The timestamp is the local clock converted to UTC and formatted with the
                    // current culture, followed by one space and the message.
                    streamWriter.WriteLine(DateTime.Now.ToUniversalTime().ToString() + " " + msg);
                }
            }

        }

        [HarmonyPatch(typeof(ZNet), "Awake")]
        public static class checkforbadmods
        {
            /// <summary>
            /// Runs after ZNet Awake. When an assembly throws ReflectionTypeLoadException, the
            /// types that did load are still scanned, with the null entries removed.
            /// </summary>
            private static void Postfix()
            {
                if (!ZNet.instance.IsServer())
                {
                    bool bad = false;
                    bool hasdatarate = false;
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {

                        Type[] types;
                        try
                        {
                            types = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            types = Array.FindAll(e.Types, t => t != null);
                        }
                        foreach (Type type in types)
                        {

                            if (type.Namespace == "SkToolbox")
                            {
                                ZLog.LogError("found sktoolbox " + type.Namespace);
                                bad = true;
                            }
                            if (type.Namespace == "ValheimPlus")
                            {
                                ZLog.LogError("found valheimplus " + type.Namespace);
                                bad = true;
                            }
                            if (type.Namespace == "ModifyDataRate")
                            {
                                hasdatarate = true;
                            }
                        }


                    }
                    // The mod disables itself when a listed namespace is found or when no type in
                    // the ModifyDataRate namespace was seen, so that namespace works as a
                    // prerequisite.
                    if (bad || !hasdatarate)
                    {
                        // UnpatchSelf removes every patch owned by Mod.harmony, including the
                        // logging and whitelist patches here, on this client.
                        Mod.harmony.UnpatchSelf();
                    }

                }
                else
                {
                    ZLog.LogError("RENROZO SERVER");
                }
            }
        }

        [HarmonyPatch(typeof(Ship), "Awake")]
        public static class shipfix
        {
            private static void Postfix(ref Ship __instance)
            {
                {

                    // Sets the minimum water impact force of every ship to 100 as it wakes.
                    __instance.m_minWaterImpactForce = 100;
                }
            }
        }

        [HarmonyPatch(typeof(Destructible), "RPC_Damage")]
        public static class DamageWard
        {
            /// <summary>
            /// Runs before Destructible RPC_Damage. If the attacker matches a player in
            /// Player.m_players and PrivateArea.CheckAccess denies access at the hit point,
            /// returning false skips the original, so no damage is applied. Hits from any other
            /// source always go through.
            /// </summary>
            private static bool Prefix(long sender, HitData hit)
            {
                //checks to see if hit is made by player and if not on player area blocks rpc
                foreach (Player localPlayer in Player.m_players)
                {
                    if (localPlayer.GetZDOID() == hit.m_attacker)
                    {
                        if (!PrivateArea.CheckAccess(hit.m_point, 0f, true))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(Version), "GetVersionString")]
        public static class VersionRestrict
        {
            private static void Postfix(ref string __result)
            {
                // Appends the suffix to the version string, so a peer without this patch reports a
                // different version than one with it.
                __result += "renrozo";
            }
        }
        [HarmonyPatch(typeof(ZNet), "OnNewConnection")]
        public static class AddCustomeRPCHere
        {
            /// <summary>
            /// Registers the handler again on every new connection; the handler is
            /// RPC_ModerationLog.
            /// </summary>
            private static void Postfix()
            {
                ZRoutedRpc.instance.Register<string>("ServerModerationLog", new Action<long, string>(RPC_ModerationLog));
            }
        }
        [HarmonyPatch(typeof(ZDOMan), "AddPeer")]
        public static class PeerAdded
        {
            private static void Postfix(ZNetPeer netPeer, ZDOMan __instance)
            {
                // Calls the handler directly rather than routing it, so the entry is written only
                // where this runs on the server. The format is host|player Connected.
                RPC_ModerationLog(__instance.m_myid, netPeer.m_socket.GetHostName() + "|" + netPeer.m_playerName + " Connected");
            }
        }
        [HarmonyPatch(typeof(ZDOMan), "RemovePeer")]
        public static class PeerRemoved
        {
            private static void Postfix(ZNetPeer netPeer, ZDOMan __instance)
            {
                RPC_ModerationLog(__instance.m_myid, netPeer.m_socket.GetHostName() + "|" + netPeer.m_playerName + " Disconnected");
            }
        }

        [HarmonyPatch(typeof(Player), "FixedUpdate")]
        public static class PlayerCheck
        {
            private static void Postfix(ref Player __instance)
            {
                // This runs on every physics tick, so while a flag stays set the message is sent
                // on each FixedUpdate, not once.
                if (__instance.m_godMode)
                {
                    ZRoutedRpc.instance.InvokeRoutedRPC("ServerModerationLog", $"{__instance.GetPlayerName()} enabled god mode");
                }

                if (__instance.m_debugFly)
                {
                    ZRoutedRpc.instance.InvokeRoutedRPC("ServerModerationLog", $"{__instance.GetPlayerName()} enabled debug fly");
                }
            }
        }


        [HarmonyPatch(typeof(Humanoid), "EquipItem")]
        public static class PlayerEquip
        {
            private static void Postfix(ItemDrop.ItemData item, bool triggerEquipEffects, ref Humanoid __instance)
            {
                if (item != null && __instance.IsPlayer())
                {
                    Player player = (Player)__instance;
                    // The item is logged only when its crafter id is 0, and items named Unarmed
                    // are skipped.
                    if (item.m_crafterID == 0 && item.m_shared.m_name != "Unarmed")
                    {
                        ZRoutedRpc.instance.InvokeRoutedRPC("ServerModerationLog", $"{player.GetPlayerName()} is equiping an uncrafted  {item.m_shared.m_name}");
                    }


                }
            }
        }
        [HarmonyPatch(typeof(Humanoid), "UnequipItem")]
        public static class PlayerUnEquip
        {
            private static void Postfix(ItemDrop.ItemData item, bool triggerEquipEffects, ref Humanoid __instance)
            {
                //if item not null and player triggers it run the code
                if (item != null && __instance.IsPlayer())
                {
                    Player player = (Player)__instance;
                    {

                        // Uses the same test as the equip patch but logs on unequip.
                        if (item.m_crafterID == 0 && item.m_shared.m_name != "Unarmed")
                        {
                            ZRoutedRpc.instance.InvokeRoutedRPC("ServerModerationLog", $"{player.GetPlayerName()} is unequiping an uncrafted {item.m_shared.m_name}");
                        }

                    }
                }
            }
        }
        [HarmonyPatch(typeof(Sign), "SetText")]
        public static class SignText
        {
            private static void Postfix(string text)
            {
                // The name comes from the local player, not from the sign's owner, so the entry
                // names whoever runs this instance.
                ZRoutedRpc.instance.InvokeRoutedRPC("ServerModerationLog", $"{Player.m_localPlayer.GetPlayerName()} set sign text : {text}");
            }
        }
        [HarmonyPatch(typeof(TeleportWorld), "SetText")]
        public static class TeleportText
        {
            private static void Postfix(string text)
            {
                ZRoutedRpc.instance.InvokeRoutedRPC("ServerModerationLog", $"{Player.m_localPlayer.GetPlayerName()} set teleport text : {text}");
            }
        }
        [HarmonyPatch(typeof(FejdStartup), "IsPublicPasswordValid")]
        public static class Passwordfix
        {
            private static bool Prefix(string password, World world, ref bool __result, FejdStartup __instance)
            {
                // Setting the result to true and returning false skips the original, so every
                // password is accepted as valid for a public world.
                __result = true;
                return false;
            }
        }
        [HarmonyPatch(typeof(ZNet), "IsAllowed")]
        public static class CharWhitelist
        {
            private static bool Prefix(ref bool __result, string hostName, string playerName, ZNet __instance)
            {
                // Whitelist entries must be in host|player form; for example, host name H and
                // player name P give the entry H|P.
                string playerHash = hostName + "|" + playerName;
                // The ban list is checked against the host name and the player name separately. An
                // empty permitted list admits anyone who is not banned.
                __result = !__instance.m_bannedList.Contains(hostName) && !__instance.m_bannedList.Contains(playerName) && (__instance.m_permittedList.Count() <= 0 || __instance.m_permittedList.Contains(playerHash));
                return false;
            }
        }
        [HarmonyPatch(typeof(ZNet), "CheckWhiteList")]
        public static class CheckCharWhitelist
        {
            private static bool Prefix(ZNet __instance)
            {
                // With an empty permitted list nobody is kicked. Only peers that report IsReady
                // are checked, so peers still connecting are skipped.
                if (__instance.m_permittedList.Count() > 0)
                {
                    foreach (ZNetPeer peer in __instance.m_peers)
                    {
                        if (peer.IsReady())
                        {
                            {
                                string playerHash = peer.m_socket.GetHostName() + "|" + peer.m_playerName;
                                if (!__instance.m_permittedList.Contains(playerHash))
                                {
                                    ZLog.Log("Kicking player not in permitted list " + playerHash);
                                    __instance.InternalKick(peer);
                                }
                            }
                        }
                    }
                }
                // Returning false always skips the original CheckWhiteList, so these rules fully
                // replace it.
                return false;
            }
        }


    }
}
