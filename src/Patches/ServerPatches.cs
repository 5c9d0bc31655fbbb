/*
 * Server-side Harmony patches and routed RPC handlers for a Valheim server. On start-up the server
 * loads the whitelist, groups and recipes through Api coroutines and opens a file-backed ward
 * list. A ZNet.Update postfix repeats those loads about every 66 seconds and runs a twice-daily
 * reboot countdown. The IsAllowed, CheckWhiteList and RPC_PeerInfo patches enforce the whitelist,
 * bans and the client version string. Handlers registered on ZRoutedRpc answer class and ward
 * queries from the static state that these loads fill. Moderation events are serialized to JSON
 * and handed to Api.LogInsert.
 */
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;

namespace renrozo.Patches
{
    internal class ServerPatches
    {
       
        /// <summary>
        /// Assigned only in the ZNet.Awake postfix on a server, so RPC_GetWard and RPC_SetWard
        /// depend on that postfix having run first.
        /// </summary>
        public static SyncedList wardlist;

        #region server rpc

        /// <summary>
        /// Keyed by "host|UPPERCASE NAME" and used to log a death only once per key. A new entry of
        /// 5 is decremented in the same CheckWhiteList call and removed when it reaches -1, so it
        /// lasts six checks in all.
        /// </summary>
        public static Dictionary<string, int> timers = new Dictionary<string, int>();
        /// <summary>
        /// Read by RPC_GetClass, which collects the groupName of every entry whose charName matches
        /// the requested player.
        /// </summary>
        public static List<DbGroup> groups = new List<DbGroup>();
        /// <summary>
        /// Sent to the client unchanged, alongside the class list.
        /// </summary>
        public static string recipesraw = "";
        /// <summary>
        /// With an empty list, IsAllowed refuses everyone because no entry can set whitelisted,
        /// while CheckWhiteList skips its whitelist kicks entirely.
        /// </summary>
        public static List<DbWhitelist> whitelist = new List<DbWhitelist>();
        /// <summary>
        /// Starts at 13 rather than 0, so the first refresh in Update comes about 53 seconds after
        /// start instead of 66.
        /// </summary>
        public static float apiupdatetimer = 13f;
        /// <summary>
        /// This class only ever sets the reboot flags to true, so each countdown stage fires at
        /// most once per server run.
        /// </summary>
        public static bool iswarning = false;
        public static bool iswarning2 = false;
        /// <summary>
        /// Besides marking the kick stage, this flag pauses the periodic API refresh and makes
        /// CheckWhiteList kick every ready peer.
        /// </summary>
        public static bool iskicking = false;
        public static bool isrebooting = false;



        // server moderation log
        public static void ServerModerationLog(string player, string item, string action, string creator, string raw)
        {
            // The DbLog fields are filled from the parameters in order: player, item, action,
            // creator, raw.
            DbLog dbLog = new DbLog();
            dbLog.p = player;
            dbLog.i = item;
            dbLog.a = action;
            dbLog.c = creator;
            dbLog.r = raw;

            string logstr = SimpleJson.SimpleJson.SerializeObject(dbLog);
            // Removes every character other than tab, LF, CR and printable ASCII 0x20–0x7E, so
            // "Ünder" becomes "nder".
            logstr = System.Text.RegularExpressions.Regex.Replace(logstr, @"[^\u0009\u000A\u000D\u0020-\u007E]", "");

            // Calls the handler directly with sender 0 instead of routing it, so a log is only
            // stored when this code runs on the server.
            ServerPatches.RPC_ModerationLog(0, logstr);
        }


        // the server itself (sender 0) or a connected admin
        private static bool isAdmin(long sender)
        {
            ZNetPeer _peer = ZNet.instance.GetPeer(sender);

            // Sender 0 is accepted without a peer lookup. Any other sender must map to a connected
            // peer whose player name ClientPatches.isAdmin accepts.
            return sender == 0 || (_peer != null && ClientPatches.isAdmin(_peer.m_playerName));
        }


        // server get class
        public static void RPC_GetClass(long sender, string playername)
        {
            // Builds a comma-separated list. For player "Bob" with groups {charName "bob",
            // groupName "A"} and {charName "BOB", groupName "B"}, the result is "A,B". It is empty
            // when nothing matches.
            string classes = "";

            if (ZNet.instance != null && ZNet.instance.IsServer() && !string.IsNullOrWhiteSpace(playername))
            {
                // The reply goes to the named player's peer, not to the sender, and nothing is
                // sent if that player is not connected and ready.
                ZNetPeer _peer = ZNet.instance.GetPeerByPlayerName(playername);

                if (_peer != null && _peer.IsReady())
                {
                    foreach (var g in groups)
                    {
                        if (g.charName.ToUpperInvariant() == playername.ToUpperInvariant())
                        {
                            if (!string.IsNullOrWhiteSpace(classes))
                                classes += ",";

                            classes += g.groupName;
                        }
                    }

                    ZRoutedRpc.instance.InvokeRoutedRPC(_peer.m_uid, "ClientSetClass", classes, recipesraw);
                }
            }
        }

        // server get ward
        public static void RPC_GetWard(long sender, string playername)
        {
            if (ZNet.instance != null && ZNet.instance.IsServer() && !string.IsNullOrWhiteSpace(playername))
            {
                ZNetPeer _peer = ZNet.instance.GetPeerByPlayerName(playername);

                if (_peer != null && _peer.IsReady())
                {
                    // The flag sent is true when the name is absent from wardlist, so after
                    // RPC_SetWard adds a name the client receives false.
                    bool _hasward = !wardlist.Contains(playername);

                    ZRoutedRpc.instance.InvokeRoutedRPC(_peer.m_uid, "ClientSetWard", _hasward);
                }
            }
        }


        // server set ward
        public static void RPC_SetWard(long sender, string playername, bool add)
        {
            if (ZNet.instance != null && ZNet.instance.IsServer() && !string.IsNullOrWhiteSpace(playername))
            {
                ZNetPeer _peer = ZNet.instance.GetPeerByPlayerName(playername);

                // A ward change is accepted only from the player's own peer or from an admin,
                // including the server itself as sender 0.
                if (_peer != null && _peer.IsReady() && (sender == _peer.m_uid || isAdmin(sender)))
                {
                    if (add)
                        wardlist.Add(playername);
                    else
                        wardlist.Remove(playername);

                    // Pushes the resulting state back to the player's peer, through the same path
                    // as a ward query.
                    RPC_GetWard(sender, playername);
                }
            }
        }




        // server moderation log
        public static void RPC_ModerationLog(long sender, string logjson)
        {
            if (ZNet.instance != null && ZNet.instance.IsServer())
            {
                // The insert runs as a coroutine on ZNet. The periodic StopAllCoroutines in Update
                // can therefore cancel an insert that has not finished.
                ZNet.instance.StartCoroutine(Api.LogInsert(logjson));
            }
        }


        // server broadcast message
        public static void RPC_Broadcast(long sender, string msg)
        {
            if (ZNet.instance != null && ZNet.instance.IsServer() && isAdmin(sender))
            {
                // Sent to everybody as a shout at world position (0, 0, 100), using the server's
                // own user info and network id as the sender.
                ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "ChatMessage", new Vector3(0f, 0f, 100f), (int)Talker.Type.Shout, UserInfo.GetLocalUser(), msg, PrivilegeManager.GetNetworkUserId());
            }
        }


        // reset global keys
        public static void RPC_ResetKeys(long sender)
        {
            if (ZNet.instance != null && ZNet.instance.IsServer() && isAdmin(sender))
            {
                // Uses Unity's object-to-bool check, so nothing happens while ZoneSystem has no
                // live instance.
                if (ZoneSystem.instance)
                {
                    ZLog.LogWarning("Reset global keys");
                    // The log entry is written before the keys are reset.
                    ServerModerationLog("server", "", "", "", "Reset global keys");
                    ZoneSystem.instance.ResetGlobalKeys();
                }
            }
        }

        #endregion


        #region server patches


        // load whitelist, groups, recipes and ward list on server start
        [HarmonyPatch(typeof(ZNet), nameof(ZNet.Awake))]
        public static class Znetawakfix
        {
            private static void Postfix()
            {
                // The postfix runs only on a server: it logs a banner, lists the loaded plugins,
                // checks the host name, logs the start, begins the three loads and opens the ward
                // list.
                if (ZNet.m_isServer)
                {
                    ZLog.LogWarning("RENROZO SERVER 10.1.0");

                    foreach (var kvp in Chainloader.PluginInfos)
                    {
                        ZLog.Log(kvp.Key.ToString().ToUpper());
                    }

                    // Application.Quit does not stop this method, so the loads below are still
                    // started on a host whose name does not match.
                    if (Dns.GetHostName() != "game-server0.example" && Dns.GetHostName() != "dev-desktop.example")
                    {
                        ZLog.LogError("INVALID RENROZO SERVER " + Dns.GetHostName());

                        Application.Quit();
                    }

                    ServerModerationLog("server", "", "", "", DateTime.Now.ToString() + " server started");

                    ZNet.instance.StartCoroutine(Api.ServerGetWhitelist());
                    ZNet.instance.StartCoroutine(Api.ServerGetGroups());
                    ZNet.instance.StartCoroutine(Api.ServerGetRecipes());

                    // The ward list is stored as wardlist.txt under the local save-data path.
                    wardlist = new SyncedList(Utils.GetSaveDataPath(FileHelpers.FileSource.Local) + "/wardlist.txt", "a list of characters with a ward");
                }
            }
        }




        // refresh api data periodically and handle scheduled reboots
        [HarmonyPatch(typeof(ZNet), nameof(ZNet.Update))]
        public static class Znetupdatepost
        {
            private static void Postfix()
            {
                if (ZNet.instance != null && ZNet.instance.IsServer())
                {
                    ServerPatches.apiupdatetimer += Time.deltaTime;

                    // The refresh is held back while the world is saving and after the kick stage
                    // has begun.
                    if (apiupdatetimer > 66f && !ZNet.instance.IsSaving() && !iskicking)
                    {
                        ServerPatches.apiupdatetimer = 0;

                        ZLog.Log("renrozo api update");

                        Game.instance.ServerLog();

                        // Every coroutine on ZNet is stopped before the three loads restart,
                        // including pending log inserts and WhitelistAuth calls.
                        ZNet.instance.StopAllCoroutines();

                        GC.Collect();

                        ZNet.instance.StartCoroutine(Api.ServerGetWhitelist());
                        ZNet.instance.StartCoroutine(Api.ServerGetGroups());
                        ZNet.instance.StartCoroutine(Api.ServerGetRecipes());
                    }

                    // The countdown runs at 05:00 and 17:00 local time. Each stage matches a whole
                    // minute, and its flag keeps it from repeating on the following frames.
                    if ((DateTime.Now.Hour == 5 || DateTime.Now.Hour == 17) && DateTime.Now.Minute == 0 && !iswarning)
                    {
                        iswarning = true;

                        RPC_Broadcast(0, "SCHEDULED SERVER REBOOT IN 10 MINUTES!");
                        ServerModerationLog("server", "", "reboot", "", "reboot warning");
                        ZLog.Log("renrozo reboot warning");
                    }

                    if ((DateTime.Now.Hour == 5 || DateTime.Now.Hour == 17) && DateTime.Now.Minute == 5 && !iswarning2)
                    {
                        iswarning2 = true;

                        RPC_Broadcast(0, "SCHEDULED SERVER REBOOT! LOG OFF NOW!");
                        ServerModerationLog("server", "", "reboot", "", "reboot warning 2");
                        ZLog.Log("renrozo reboot warning 2");
                    }

                    if ((DateTime.Now.Hour == 5 || DateTime.Now.Hour == 17) && DateTime.Now.Minute == 9 && !iskicking)
                    {
                        iskicking = true;

                        RPC_Broadcast(0, "SCHEDULED SERVER REBOOT! ALL PLAYERS WILL BE KICKED NOW! YOU HAD 2 WARNINGS!");
                        ServerModerationLog("server", "", "reboot", "", "reboot warning 3");
                        ZLog.Log("renrozo reboot warning 3");
                    }
                    
                    // The reboot also requires iswarning. A server started at 05:03 therefore
                    // still sends the 05:05 and 05:09 stages but does not shut down at 05:10.
                    if ((DateTime.Now.Hour == 5 || DateTime.Now.Hour == 17) && DateTime.Now.Minute == 10 && iswarning && !isrebooting)
                    {
                        ZLog.Log("renrozo rebooting now");

                        isrebooting = true;
                        ServerModerationLog("server", "", "reboot", "", "rebooting now");
                        RPC_Broadcast(0, "SCHEDULED SERVER REBOOT NOW!");
                        Game.instance.Shutdown(true);
                    }
                }
            }
        }




        // server rpc calls
        [HarmonyPatch(typeof(ZDOMan))]
        [HarmonyPatch(MethodType.Constructor)]
        [HarmonyPatch(new Type[] { typeof(int) })]
        public static class AddCustomeRPCHere
        {
            private static void Postfix()
            {
                // These names must match the strings clients pass to InvokeRoutedRPC. The handlers
                // are registered after ZDOMan is constructed, which requires ZRoutedRpc.instance
                // to already exist.
                ZRoutedRpc.instance.Register("ServerModerationLog", new Action<long, string>(RPC_ModerationLog));
                ZRoutedRpc.instance.Register("ServerGetClass", new Action<long, string>(RPC_GetClass));
                ZRoutedRpc.instance.Register("ServerResetKeys", new Action<long>(RPC_ResetKeys));
                ZRoutedRpc.instance.Register("ServerBroadcast", new Action<long, string>(RPC_Broadcast));
                ZRoutedRpc.instance.Register("ServerGetWard", new Action<long, string>(RPC_GetWard));
                ZRoutedRpc.instance.Register("ServerSetWard", new Action<long, string, bool>(RPC_SetWard));
            }
        }




        // log connect
        [HarmonyPatch(typeof(ZDOMan), "AddPeer")]
        public static class PeerAdded
        {
            private static void Postfix(ZNetPeer netPeer, ZDOMan __instance)
            {
                if (ZNet.instance != null && ZNet.instance.IsServer())
                {
                    // Logged as "host|name Connected", in the same host|name form used by the
                    // whitelist logs.
                    ServerModerationLog("server", "", "", "", netPeer.m_socket.GetHostName() + "|" + netPeer.m_playerName + " Connected");
                }

            }
        }




        // log disconnect
        [HarmonyPatch(typeof(ZDOMan), "RemovePeer")]
        public static class PeerRemoved
        {
            private static void Postfix(ZNetPeer netPeer, ZDOMan __instance)
            {
                if (ZNet.instance != null && ZNet.instance.IsServer())
                {
                    ServerModerationLog("server", "", "", "", netPeer.m_socket.GetHostName() + "|" + netPeer.m_playerName + " Disconnected");
                }
            }
        }




        // ignore passwords
        [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.IsPublicPasswordValid))]
        public static class Passwordfix
        {
            private static void Postfix(string password, World world, ref bool __result)
            {
                // Every password passed to this check is reported as valid.
                __result = true;
            }
        }




        // check whitelist for character
        [HarmonyPatch(typeof(ZNet), nameof(ZNet.IsAllowed))]
        public static class CharWhitelist
        {
            [HarmonyPriority(Priority.High)]
            private static bool Prefix(ref bool __result, string hostName, string playerName, ZNet __instance)
            {
                // Used only in the failure log.
                string hostplayer = hostName + "|" + playerName;

                // Bans are matched by host name, independently of the whitelist.
                bool banned = __instance.m_bannedList.Contains(hostName);
                bool whitelisted = false;

                foreach (DbWhitelist whitelistItem in whitelist)
                {
                    // Names match case-insensitively. The flag turns true on any accepting entry
                    // and false on a banned one, so with several matching entries the result
                    // depends on their order in the list.
                    if (whitelistItem.charactername.ToUpperInvariant() == playerName.ToUpperInvariant())
                    {
                        if (whitelistItem.isnew)
                        {
                            // An entry marked isnew accepts any host and starts WhitelistAuth with
                            // that host, the name and the entry's pid and cid.
                            ZNet.instance.StartCoroutine(Api.WhitelistAuth(hostName, playerName, whitelistItem.pid, whitelistItem.cid));

                            whitelisted = true;
                        }
                        else
                        {
                            if (whitelistItem.steamid == hostName)
                            {
                                whitelisted = true;
                            }
                        }

                        if (whitelistItem.banned)
                        {
                            whitelisted = false;
                        }
                    }
                }

                if (banned || !whitelisted)
                {
                    __result = false;
                    ServerModerationLog("server", "", "whitelist fail", "", "IsAllowed failed: " + hostplayer);
                }
                else
                {
                    __result = true;
                }

                // Returning false skips the original IsAllowed, so __result is the only answer.
                return false;
            }
        }



        // check whitelist for character 
        [HarmonyPatch(typeof(ZNet), nameof(ZNet.CheckWhiteList))]
        public static class CheckCharWhitelist
        {
            [HarmonyPriority(Priority.High)]
            private static bool Prefix(ZNet __instance)
            {
                if (__instance.m_peers != null)
                {
                    if (__instance.m_peers.Count > 0)
                    {
                        // The loop runs over a copy, so kicking a peer cannot change the
                        // collection while it is being enumerated.
                        foreach (ZNetPeer item in __instance.m_peers.ToList())
                        {
                            if (item.IsReady() && !item.m_characterID.IsNone())
                            {
                                // The name is uppercased here, so WhitelistAuth receives the
                                // uppercase name, whereas IsAllowed passes it as typed.
                                string uname = item.m_playerName.ToUpperInvariant();
                                string uhost = item.m_socket.GetHostName();
                                string uhostname = uhost + "|" + uname;

                                ZDO zdo = __instance.m_zdoMan.GetZDO(item.m_characterID);

                                if (zdo != null)
                                {
                                    // A "dead" character ZDO is logged once, and the timer entry
                                    // stops the log from repeating on the next checks.
                                    if (zdo.GetBool("dead") && !timers.ContainsKey(uhostname))
                                    {
                                        ServerModerationLog(item.m_playerName, "", "dead", "", uhostname + " DEAD");
                                        timers.Add(uhostname, 5);
                                    }
                                }

                                if (iskicking)
                                {
                                    __instance.InternalKick(item);
                                }
                                else
                                {

                                    // The whitelist test below repeats IsAllowed's rules, so a
                                    // player who is banned later, or whose host no longer matches,
                                    // is kicked while online.
                                    if (whitelist.Count > 0)
                                    {
                                        bool whitelisted = false;

                                        foreach (DbWhitelist whitelistItem in whitelist)
                                        {
                                            if (whitelistItem.charactername.ToUpperInvariant() == uname)
                                            {
                                                if (whitelistItem.isnew)
                                                {
                                                    ZNet.instance.StartCoroutine(Api.WhitelistAuth(uhost, uname, whitelistItem.pid, whitelistItem.cid));

                                                    whitelisted = true;
                                                }
                                                else
                                                {
                                                    if (whitelistItem.steamid == uhost)
                                                    {
                                                        whitelisted = true;
                                                    }
                                                }

                                                if (whitelistItem.banned)
                                                {
                                                    whitelisted = false;
                                                }
                                            }
                                        }

                                        if (!whitelisted)
                                        {
                                            ZLog.Log("Kicking player not in permitted list " + uhostname);
                                            ServerModerationLog("server", "", "whitelist kick", "", "Kicking player not in whitelist " + uhostname);
                                            __instance.InternalKick(item);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Every key is decremented once per call, whether or not any peers are
                    // present.
                    foreach (string key in timers.Keys.ToList())
                    {
                        timers[key] = timers[key] - 1;

                        if (timers[key] < 0)
                        {
                            timers.Remove(key);
                        }
                    }
                }


                // Skipping the original removes the game's own permitted-list kicks.
                return false;
            }
        }



        // force version check on server
        [HarmonyPatch(typeof(ZNet), nameof(ZNet.RPC_PeerInfo))]
        static class fixver2
        {
            [HarmonyPriority(Priority.Last)]
            private static bool Prefix(ZRpc rpc, ref ZPackage pkg)
            {

                // Reads the leading long and the version string, then rewinds to position 0 so the
                // original handler reads the package from its start.
                pkg.ReadLong();
                string vs = pkg.ReadString();

                pkg.SetPos(0);

                // The version string must contain "-renrozo" followed by ClientPatches.vrpversion
                // anywhere in it. The check is made only on the server.
                if (ZNet.instance.IsServer() && !vs.Contains("-renrozo" + ClientPatches.vrpversion))
                {
                    // Sends the client an ErrorVersion status and skips the original handler, so
                    // the connection goes no further.
                    rpc.Invoke("Error", (int)ZNet.ConnectionStatus.ErrorVersion);

                    ZLog.Log("Client " + rpc.m_socket.GetHostName() + " renrozo version error: " + vs);
                    ServerModerationLog("server", "", "version", "", "Client " + rpc.m_socket.GetHostName() + " renrozo version error: " + vs);

                    return false;
                }

                return true;
            }
        }


        #endregion



    }
}
