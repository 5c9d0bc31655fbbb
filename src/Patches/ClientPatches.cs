/*
 * Client-side Harmony patches that change game rules, enforce a plugin allow-list, and report
 * player activity to the server. On handshake the client checks its loaded plugins against
 * required and optional name fragments and marks the connection kicked on a mismatch. Ward,
 * container, skill, death and respawn behaviour is reshaped through static state shared by the
 * patches. Examples are the admin name list, the server-sent class groups, the cheat flags and the
 * death point that the OnDeath replacement sets and the SpawnPlayer prefix consumes. Most of the
 * logging goes through SendModerationLog, which sends one sanitized JSON string to the server over
 * a routed RPC.
 */
using BepInEx;
using HarmonyLib;
using SimpleJson;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using renrozo;

using Debug = UnityEngine.Debug;
namespace renrozo.Patches
{
    /// <summary>
    /// Holds the shared static state and helpers. The nested classes tagged with HarmonyPatch hold
    /// the actual prefixes and postfixes; each one reads or writes these fields instead of keeping
    /// its own copy.
    /// </summary>
    public class ClientPatches
    {
        /// <summary>
        /// Class group names from the last RPC_SetClass call, split on commas. It stays empty until
        /// the server answers, so skillcap and laborerweightfix grant no bonuses before then.
        /// </summary>
        public static List<string> groups = new List<string>();
        /// <summary>
        /// Non-deleted recipes from the server's last valid payload. RPC_SetClass clears and
        /// refills the list as a whole rather than merging into it.
        /// </summary>
        public static List<DbRecipe> recipes = new List<DbRecipe>();
        /// <summary>
        /// Last ward permission received through RPC_SetWard. It is false until the server has
        /// replied.
        /// </summary>
        public static bool canWard = false;

        /// <summary>
        /// Each of these cheat flags is latched to true by PlayerCheck the first time its condition
        /// is seen. Nothing here sets them back, so each kind of cheat is reported at most once per
        /// process.
        /// </summary>
        public static bool cheatInfstam = false;
        public static bool cheatGhost = false;
        public static bool cheatNocost = false;
        public static bool cheatGod = false;
        public static bool cheatFly = false;
        /// <summary>
        /// Names are stored in upper case and compared against ToUpperInvariant of the player name,
        /// so matching ignores case. Any new entry must also be written fully upper case or it can
        /// never match.
        /// </summary>
        public static List<string> admins = new List<string>()
        {
            "ADMIN",
            "UNKNOWN",
            "STAFF 01",
            "STAFF 02",
            "STAFF 03",
            "STAFF 04",
            "STAFF 05",
            "STAFF 06",
            "STAFF 07",
            "STAFF 08",
            "STAFF 09",
            "STAFF 10",
            "STAFF 11",
            "STAFF 12",
            "STAFF 13",
            "STAFF 14",
            "STAFF 15",
            "STAFF 16",
            "STAFF 17",
            "STAFF 18",
            "STAFF 19",
            "STAFF 20",
            "STAFF 21"
        };

        /// <summary>
        /// Seconds gathered from Time.deltaTime in PlayerCheck. When it passes 20 it is reset to
        /// zero and the periodic checks run.
        /// </summary>
        public static float cheattimer = 0f;

        /// <summary>
        /// Appended to the game's version string by fixver. The handshake log message spells out
        /// the same number as a separate literal, so both must be changed together.
        /// </summary>
        public const string vrpversion = "10.1.0";

        /// <summary>
        /// A single counter shared by every ship's UpdateUpsideDmg postfix. With several ships
        /// loaded, it reaches its threshold sooner, and only the ship whose call crosses 2 seconds
        /// is checked.
        /// </summary>
        private static float raftdmgcounter = 0f;

        /// <summary>
        /// Where the next spawn should happen. Vector3.zero means no override; deathspawnlocation
        /// resets it to zero once it has been used.
        /// </summary>
        private static Vector3 deathpoint = Vector3.zero;

        /// <summary>
        /// Fixed respawn spot used after repeated wounded deaths. reworkdeath also compares against
        /// it to decide whether the harsher death rules apply.
        /// </summary>
        private static Vector3 lumbyspawn = new Vector3(4700f, 40f, -4700f);

        /// <summary>
        /// Counts deaths while Wounded is active. Any death without Wounded resets it to zero.
        /// </summary>
        private static int woundeddeathcounter = 0;

        [HarmonyPatch(typeof(GameVersion), "ToString")]
        private class fixver
        {
            /// <summary>
            /// Only the running game's own version gets the suffix. Any other GameVersion value,
            /// for example a server's version being displayed, prints unchanged.
            /// </summary>
            private static void Postfix(GameVersion __instance, ref string __result)
            {
                if (__instance == Version.CurrentVersion)
                {
                    __result += "-renrozo" + vrpversion;
                }
            }
        }

        [HarmonyPatch(typeof(ZNet), "RPC_ClientHandshake")]
        public static class checkforbadmods
        {
            /// <summary>
            /// Runs after the client processes the handshake RPC. The permitted plugin total starts
            /// at the number of required entries plus two, and each optional match adds one. For
            /// example, 15 required plus 2 gives 17; with two optional matches the total is 19, and
            /// loading 20 plugins fails the check.
            /// </summary>
            private static void Postfix()
            {
                // Both dictionaries map an upper-case name fragment to whether some loaded
                // plugin's key contains it. Each value starts false.
                Dictionary<string, bool> required = new Dictionary<string, bool>();
                Dictionary<string, bool> optional = new Dictionary<string, bool>();
                int allowed = 0;
                bool bad = false;
                // The host skips every check. Only a connecting client validates its own plugins.
                if (!ZNet.instance.IsServer())
                {
                    ZLog.LogWarning("RENROZO CLIENT 10.1.0");
                    if (Game.instance != null && Game.instance.m_playerProfile != null)
                    {
                        // Admins get extra optional fragments. These must be added before the scan
                        // below, or matching admin tools would count as unpermitted plugins.
                        if (isAdmin())
                        {
                            ZLog.LogError("RENROZO ADMIN");
                            optional.Add("SKTOOLBOX", false);
                            optional.Add("EASYSPAWNER", false);
                            optional.Add("TERRAINRESET", false);
                            optional.Add("MAPTELEPORT", false);
                            optional.Add("GENERICOBJECTREMOVER", false);
                            optional.Add("LOCAT", false);
                            optional.Add("PLANBUILD", false);
                            optional.Add("UNITYEXPLORER", false);
                            optional.Add("ASSETTESTER", false);
                            optional.Add("INFINITY", false);
                            optional.Add("VNEI", false);
                            optional.Add("DEVCOMMANDS", false);
                            optional.Add("XRAY", false);
                            optional.Add("ESP", false);
                            optional.Add("WORLD_EDIT_COMMANDS", false);
                            optional.Add("UPGRADE_WORLD", false);
                            optional.Add("ZONESCOUTER", false);
                        }
                    }
                    // Every one of these fragments must match at least one loaded plugin key. Each
                    // missing one is logged separately.
                    required.Add("1010101110.ME", false);
                    required.Add("1010101110.ROLL", false);
                    required.Add("1010101110.SHROOMS", false);
                    required.Add("1010101110.SPARRING", false);
                    required.Add("1010101110.MODELCHANGER", false);
                    required.Add("1010101110.GOLDBEES", false);
                    required.Add("SERVERCHARACTERS", false);
                    required.Add("CREATURELEVELCONTROL", false);
                    required.Add("SPAWN_THAT", false);
                    required.Add("DROP_THAT", false);
                    required.Add("JOTUNN", false);
                    required.Add("POSITIONALAUDIO", false);
                    required.Add("COM.BRUCE.VALHEIM.COMFYQUICKSLOTS", false);
                    required.Add("PLUMGA.CLUTTER", false);
                    required.Add("BLACKS7AR.COOKINGADDITIONS", false);
                    // The total starts with one slot per required fragment plus two more that need
                    // no match.
                    allowed += required.Count;
                    allowed++;
                    allowed++;
                    // Keys are copied with ToList before the inner loop because it writes to the
                    // dictionary. Assigning through the indexer while enumerating Keys directly
                    // would invalidate the enumerator and throw.
                    foreach (KeyValuePair<string, PluginInfo> kvp in BepInEx.Bootstrap.Chainloader.PluginInfos)
                    {
                        string upper_kvp = kvp.Key.ToString().ToUpperInvariant();
                        foreach (string plugin in required.Keys.ToList())
                        {
                            // The match is a substring test on upper-cased text. A plugin key such
                            // as "author.compass.plugin" satisfies the fragment "COMPASS".
                            bool found = ClientPatches.Contains(upper_kvp, plugin, StringComparison.InvariantCultureIgnoreCase);
                            if (found)
                            {
                                ZLog.Log("RENROZO CLIENT - found required plugin " + plugin + " " + upper_kvp);
                                required[plugin] = true;
                            }
                        }
                    }
                    // Every required fragment still false at this point marks the client as
                    // failing.
                    foreach (KeyValuePair<string, bool> keyValuePair in required)
                    {
                        if (!keyValuePair.Value)
                        {
                            ZLog.LogError("RENROZO CLIENT - did not find required plugin " + keyValuePair.Key);
                            bad = true;
                        }
                    }

                    optional.Add("PAGEABLE.BUILD.HUD", false);
                    optional.Add("COMPASS", false);
                    optional.Add("GIZMO", false);
                    optional.Add("MINIMALUI", false);
                    optional.Add("ORYXEN.VALHEIM.UI.DISPLAYDAYTIME", false);
                    optional.Add("QUICK_STACK", false);
                    optional.Add("VALHEIM.DISPLAYINFO", false);
                    optional.Add("CAMERAMOD.KAILEN_", false);
                    optional.Add("ONTRIGGER.VPO", false);
                    optional.Add("BETTERDISCORDPRESENCE", false);
                    optional.Add("ITEM_STAND_ALL_ITEMS", false);
                    optional.Add("CUSTOMLOADINGSCREENS", false);
                    optional.Add("EMOTEWHEEL", false);
                    optional.Add("TRASH", false);
                    optional.Add("BRUCE.VALHEIM.COMFY.DUMPSTERFIRE", false);
                    optional.Add("AZUMATT.FIRSTPERSONMODE", false);
                    // Unlike the required scan, every match here also raises the permitted total.
                    // A plugin key that contains two optional fragments therefore adds two slots.
                    foreach (KeyValuePair<string, PluginInfo> kvp in BepInEx.Bootstrap.Chainloader.PluginInfos)
                    {
                        string upper_kvp = kvp.Key.ToString().ToUpperInvariant();
                        foreach (string plugin in optional.Keys.ToList())
                        {
                            bool found = ClientPatches.Contains(upper_kvp, plugin, StringComparison.InvariantCultureIgnoreCase);
                            if (found)
                            {
                                ZLog.Log("RENROZO CLIENT - found optional plugin " + plugin);
                                optional[plugin] = true;
                                allowed++;
                            }
                        }
                    }
                    // Any plugin that matched neither list leaves the loaded count above the
                    // permitted total.
                    if (BepInEx.Bootstrap.Chainloader.PluginInfos.Count > allowed)
                    {
                        ZLog.LogError("RENROZO CLIENT - #plugins req" + allowed.ToString() + " found" + BepInEx.Bootstrap.Chainloader.PluginInfos.Count.ToString());
                        bad = true;
                    }
                    // On failure the full list of loaded plugin keys is logged to help diagnosis.
                    // The static connection status is then set to ErrorKicked.
                    if (bad)
                    {
                        ZLog.LogError("RENROZO ERROR");
                        foreach (KeyValuePair<string, PluginInfo> kvp in BepInEx.Bootstrap.Chainloader.PluginInfos)
                        {
                            ZLog.Log(kvp.Key.ToString().ToUpper());
                        }
                        ZNet.m_connectionStatus = ZNet.ConnectionStatus.ErrorKicked;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(EnemyHud), "TestShow")]
        public static class hudfix
        {
            /// <summary>
            /// Replaces TestShow completely, since the prefix returns false. Bosses show only when
            /// alerted and inside the squared boss distance. For non-admins the result ends as
            /// false for every player character. Everything else shows within 10 m, because 100 is
            /// 10 squared.
            /// </summary>
            private static bool Prefix(ref Character c, ref EnemyHud __instance, ref bool __result)
            {
                __result = false;
                float sqrDistance = Vector3.SqrMagnitude(c.transform.position - __instance.m_refPoint);
                if (c.IsBoss() && sqrDistance < __instance.m_maxShowDistanceBoss * __instance.m_maxShowDistanceBoss)
                {
                    __result = c.GetComponent<BaseAI>().IsAlerted();
                }
                else if (c.IsPlayer() && !ClientPatches.isAdmin())
                {
                    float range = 2f;
                    __result = (!c.IsCrouching() && sqrDistance < range * range);
                    __result = false;
                }
                else if (sqrDistance < 100f)
                {
                    __result = true;
                }

                return false;
            }
        }

        [HarmonyPatch(typeof(WearNTear), "RPC_Damage")]
        public static class DamageWard
        {
            /// <summary>
            /// Only hits from a player on objects whose name contains one of the three fragments
            /// are examined. Every enabled ward that covers the hit point, with a 1 m margin, logs
            /// the hit. Admins are always let through; anyone else who is neither that ward's
            /// creator nor permitted on it is blocked.
            /// </summary>
            private static bool Prefix(long sender, HitData hit, WearNTear __instance)
            {
                bool allow = true;
                if (hit != null)
                {
                    if (hit.GetAttacker() != null && hit.GetAttacker().IsPlayer() && __instance.gameObject != null)
                    {
                        Player player = (Player)hit.GetAttacker();
                        if (__instance.gameObject.name.Contains("chest") || __instance.gameObject.name.Contains("guard_stone") || __instance.gameObject.name.Contains("renrozo_ward"))
                        {
                            foreach (PrivateArea privateArea in PrivateArea.m_allAreas)
                            {
                                // Any single covering ward can set allow to false. A later ward in
                                // the loop cannot switch it back unless the local player is an
                                // admin, because only the admin branch writes true.
                                if (privateArea.IsEnabled() && privateArea.IsInside(hit.m_point, 1f))
                                {
                                    // The text records the object name, the ward creator's id and
                                    // the hitting player's id in one line for the moderation log.
                                    string logstring = __instance.gameObject.name + " damaged | " + privateArea.m_piece.m_creator.ToString() + " creator | " + player.GetPlayerID().ToString() + " damage by";
                                    SendModerationLog(player.GetHoverName(), __instance.gameObject.name, "damaged", privateArea.m_piece.m_creator.ToString(), logstring);
                                    if (ClientPatches.isAdmin())
                                    {
                                        allow = true;
                                    }
                                    else if (privateArea.m_piece.m_creator != player.GetPlayerID() && !privateArea.IsPermitted(player.GetPlayerID()))
                                    {
                                        privateArea.FlashShield(false);
                                        allow = false;
                                    }
                                }
                            }
                        }
                    }
                }
                // Returning false stops the original RPC_Damage, so blocked hits deal no damage.
                return allow;
            }
        }

        [HarmonyPatch(typeof(PrivateArea), "Awake")]
        private class wardrange
        {
            /// <summary>
            /// Radius given to normal wards. Pieces whose internal name is "WardAdmin" get
            /// rangeadmin instead.
            /// </summary>
            private static float range = 25f;

            private static float rangeadmin = 100f;

            /// <summary>
            /// Runs before Awake so that Awake and everything after it already see the changed
            /// radius.
            /// </summary>
            private static bool Prefix(ref PrivateArea __instance)
            {
                if (__instance)
                {
                    Piece component = __instance.gameObject.GetComponent<Piece>();
                    if (component != null && component.m_name == "WardAdmin")
                    {
                        __instance.m_radius = rangeadmin;
                    }
                    else
                    {
                        __instance.m_radius = range;
                    }
                }
                return true;
            }

            /// <summary>
            /// After Awake, the area marker takes the new radius and the flash particle start size
            /// is set to the diameter. For example, a radius of 25 gives a size of 50.
            /// </summary>
            private static void Postfix(ref PrivateArea __instance)
            {
                if (__instance)
                {
                    if (__instance.m_areaMarker != null)
                    {
                        __instance.m_areaMarker.m_radius = __instance.m_radius;
                    }
                    if (__instance.m_flashEffect != null && __instance.m_flashEffect.m_effectPrefabs != null && __instance.m_flashEffect.m_effectPrefabs.Length != 0)
                    {
                        // This edits the particle system on the effect prefab itself. Every ward
                        // that uses that prefab therefore shares the size set by the most recent
                        // Awake.
                        ParticleSystem componentInChildren = __instance.m_flashEffect.m_effectPrefabs[0].m_prefab.transform.GetComponentInChildren<ParticleSystem>();
                        if (componentInChildren != null)
                        {
                            ParticleSystem.MainModule main = componentInChildren.main;
                            main.startSize = __instance.m_radius * 2f;
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(PrivateArea), "GetHoverText")]
        private class wardText
        {
            /// <summary>
            /// The sentinel 123 means "decaytimer" was never written on this ward. Otherwise the
            /// stored ticks come from DateTime.Now and decay falls ten days later. A timer written
            /// on the 1st at 14:00 shows the 11th at 14:00.
            /// </summary>
            private static void Postfix(ref string __result, ref PrivateArea __instance)
            {
                long decaytimer = __instance.m_nview.GetZDO().GetLong("decaytimer", 123L);
                if (decaytimer != 123L)
                {
                    DateTime dateTime = new DateTime(decaytimer, DateTimeKind.Local);
                    dateTime = dateTime.AddDays(10.0);
                    DateTime decay = dateTime.ToLocalTime();
                    __result = __result + "\n[<color=purple><b>" + decay.ToShortDateString() + " " + decay.ToShortTimeString() + "</b></color>] until decay" + Environment.NewLine;
                }
                // This hint is appended even when no timer has been stored yet.
                __result += "use floam on this ward to recharge it";
            }
        }

        [HarmonyPatch(typeof(PrivateArea), "UseItem")]
        private class wardupdate
        {
            /// <summary>
            /// The item is matched by its raw shared name "Floam". Ten are needed across the whole
            /// inventory, not just the used stack. With fewer than ten, nothing is removed and the
            /// timer keeps its old value.
            /// </summary>
            private static void Postfix(Humanoid user, ItemDrop.ItemData item, ref PrivateArea __instance, ref bool __result)
            {
                if (item.m_shared.m_name == "Floam")
                {
                    if (__instance.m_nview.IsValid())
                    {
                        Inventory inventory = user.GetInventory();
                        int count = inventory.CountItems(item.m_shared.m_name, -1, true);
                        if (count >= 10)
                        {
                            user.Message(MessageHud.MessageType.Center, "the ward is recharged");
                            inventory.RemoveItem(item.m_shared.m_name, 10);
                            // Resetting the ZDO timer to now starts a new ten-day period, which
                            // both wardText and wardstatus read.
                            __instance.m_nview.GetZDO().Set("decaytimer", DateTime.Now.Ticks);
                        }
                    }
                    // The use is reported as handled whether or not the recharge happened.
                    __result = true;
                }
            }
        }

        [HarmonyPatch(typeof(PrivateArea), "Interact")]
        public static class wardinteract
        {
            /// <summary>
            /// Admins and permitted players toggle the ward on a plain press by calling the
            /// ToggleEnabled RPC with the creator's id, and the original Interact is skipped. A
            /// hold, or an unpermitted player, goes through the original code. Permission is
            /// checked for the local player, not the humanoid that was passed in.
            /// </summary>
            private static bool Prefix(ref Humanoid human, ref bool hold, PrivateArea __instance)
            {
                if ((ClientPatches.isAdmin() || __instance.IsPermitted(Player.m_localPlayer.GetPlayerID())) && !hold)
                {
                    __instance.m_nview.InvokeRPC("ToggleEnabled", __instance.m_piece.m_creator);
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(PrivateArea), "CheckAccess")]
        public static class wardaccess
        {
            /// <summary>
            /// Admins pass every ward access check. Other patches such as standFix rely on this to
            /// let admins through.
            /// </summary>
            private static void Postfix(Vector3 point, float radius, bool flash, ref bool __result)
            {
                if (ClientPatches.isAdmin())
                {
                    __result = true;
                }
            }
        }

        [HarmonyPatch(typeof(PrivateArea), "UpdateStatus")]
        public static class wardstatus
        {
            /// <summary>
            /// Only the ZDO owner runs this, so a single client initialises and enforces the timer.
            /// The first update that sees the sentinel logs a new ward and stamps the current time.
            /// </summary>
            private static void Postfix(ref PrivateArea __instance)
            {
                if (__instance.m_nview.IsValid() && __instance.m_nview.IsOwner())
                {
                    long decaytimer = __instance.m_nview.GetZDO().GetLong("decaytimer", 123L);
                    if (decaytimer == 123L)
                    {
                        ClientPatches.SendModerationLog("", "", "new ward", __instance.GetCreatorName(), "");
                        decaytimer = DateTime.Now.Ticks;
                        __instance.m_nview.GetZDO().Set("decaytimer", decaytimer);
                    }
                    DateTime dateTime = new DateTime(decaytimer);
                    // A ward enabled for more than ten days since its last stamp is switched off
                    // and logged. For example, a stamp on the 1st at noon disables the ward at the
                    // first update after noon on the 11th.
                    if (DateTime.Now > dateTime.AddDays(10.0) && __instance.IsEnabled())
                    {
                        ClientPatches.SendModerationLog("", "", "ward timer deactivate!", __instance.GetCreatorName(), dateTime.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
                        __instance.SetEnabled(false);
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Container), "CheckAccess")]
        public static class ContainerAccessPatch
        {
            /// <summary>
            /// The player is looked up by id. If no loaded player has that id, the original result
            /// stands.
            /// </summary>
            private static void Postfix(long playerID, ref bool __result)
            {
                Player player = Player.GetPlayer(playerID);
                if (player != null && ClientPatches.isAdmin(player.GetPlayerName()))
                {
                    __result = true;
                }
            }
        }

        [HarmonyPatch(typeof(ItemStand), "Interact")]
        private class standFix
        {
            /// <summary>
            /// Replaces ItemStand Interact with a ward access test at the stand's position, with
            /// flashing on. The original interaction never runs, so the stand itself does nothing
            /// on interact.
            /// </summary>
            private static bool Prefix(Humanoid user, bool hold, ItemStand __instance)
            {
                return PrivateArea.CheckAccess(__instance.transform.position, 0f, true, false);
            }
        }

        [HarmonyPatch(typeof(Player), "FixedUpdate")]
        public static class PlayerCheck
        {
            /// <summary>
            /// Runs each fixed step, but acts only for the local player's own character.
            /// </summary>
            private static void Postfix(ref Player __instance)
            {
                if (Player.m_localPlayer != null && __instance.GetPlayerID() == Player.m_localPlayer.GetPlayerID())
                {
                    // Zero run stamina drain, or maximum stamina above 800, counts as infinite
                    // stamina.
                    if (!ClientPatches.cheatInfstam && (__instance.m_runStaminaDrain == 0f || __instance.m_maxStamina > 800f))
                    {
                        ClientPatches.cheatInfstam = true;
                        ClientPatches.SendModerationLog(__instance.GetPlayerName(), "infstam", "cheat", "", "");
                    }
                    if (!ClientPatches.cheatGhost && __instance.m_ghostMode)
                    {
                        ClientPatches.cheatGhost = true;
                        ClientPatches.SendModerationLog(__instance.GetPlayerName(), "ghost", "cheat", "", "");
                    }
                    if (!ClientPatches.cheatNocost && __instance.m_noPlacementCost)
                    {
                        ClientPatches.cheatNocost = true;
                        ClientPatches.SendModerationLog(__instance.GetPlayerName(), "nocost", "cheat", "", "");
                    }
                    if (!ClientPatches.cheatGod && __instance.m_godMode)
                    {
                        ClientPatches.cheatGod = true;
                        ClientPatches.SendModerationLog(__instance.GetPlayerName(), "god", "cheat", "", "");
                    }
                    if (!ClientPatches.cheatFly && __instance.m_debugFly)
                    {
                        ClientPatches.cheatFly = true;
                        ClientPatches.SendModerationLog(__instance.GetPlayerName(), "fly", "cheat", "", "");
                    }
                    // Everything below runs once every 20 seconds of accumulated frame time.
                    ClientPatches.cheattimer += Time.deltaTime;
                    if (ClientPatches.cheattimer > 20f)
                    {
                        ClientPatches.cheattimer = 0f;
                        // checkforcheats is rate-limited on its own, so most of these calls return
                        // at once.
                        ClientPatches.checkforcheats();
                        // The warning above 11000 network instances appears for everyone, admins
                        // included, before the admin early return.
                        if (ZNetScene.instance != null && MessageHud.instance != null && ZNetScene.instance.NrOfInstances() > 11000)
                        {
                            MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "RENROZO WARNING: INSTANCE COUNT OVER 11k!");
                        }
                        // Admins are exempt from the kicks below.
                        if (isAdmin()) return;
                        if (ZNetScene.instance != null && ZNetScene.instance.NrOfInstances() > 15000)
                        {
                            // Coordinates are written in x, z, y order, matching the other
                            // position strings in this class.
                            string str = __instance.transform.position.x.ToString() + "," + __instance.transform.position.z.ToString() + "," + __instance.transform.position.y.ToString();
                            ClientPatches.SendModerationLog(__instance.GetPlayerName(), "", "instance count kicked", "", "loc: " + str);
                            ZLog.LogError("RENROZO ERROR: INSTANCE COUNT TOO HIGH");
                            Game.instance.Logout(true, true);
                        }
                        if (ZNetScene.instance != null && ZNet.m_connectionStatus == ZNet.ConnectionStatus.Connected)
                        {
                            // A ping above 600, or either connection quality below 0.5, logs the
                            // player out. These tests only run while the client counts itself as
                            // connected.
                            ZNet.instance.GetNetStats(out float localQuality, out float remoteQuality, out int ping, out float outByteSec, out float inByteSec);
                            if (ping > 600)
                            {
                                ClientPatches.SendModerationLog(__instance.GetPlayerName(), "", "ping kicked", "", "");
                                ZLog.LogError("RENROZO ERROR: PING OUT OF BOUNDS");
                                ZLog.LogError(ping.ToString());
                                Game.instance.Logout(true, true);
                            }
                            if (!ZNet.instance.IsServer() && (localQuality < 0.5f || remoteQuality < 0.5f))
                            {
                                ClientPatches.SendModerationLog(__instance.GetPlayerName(), "", "quality kicked", "", "");
                                ZLog.LogError("RENROZO ERROR: QUALITY OUT OF BOUNDS");
                                ZLog.LogError(localQuality.ToString() + " " + remoteQuality.ToString());
                                Game.instance.Logout(true, true);
                            }
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Terminal.ConsoleCommand), "RunAction")]
        public static class cheatlogg
        {
            /// <summary>
            /// Every console command is logged except "say" and "s". Any exception, such as a
            /// missing local player, is swallowed, so a failed log never breaks the command.
            /// </summary>
            private static void Postfix(Terminal.ConsoleEventArgs args, Terminal.ConsoleCommand __instance)
            {
                try
                {
                    if (__instance.Command != "say" && __instance.Command != "s")
                    {
                        ClientPatches.SendModerationLog(Player.m_localPlayer.GetPlayerName(), __instance.Command, "CHEAT COMMAND", "", "");
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        [HarmonyPatch(typeof(EnvMan), "CanSleep")]
        public static class cansleepyes
        {
            /// <summary>
            /// Sleeping is always allowed, whatever the original check decided.
            /// </summary>
            private static void Postfix(EnvMan __instance, ref bool __result)
            {
                __result = true;
            }
        }

        /// <summary>
        /// Starting 200 seconds in the past lets the first scan run about 100 seconds after the
        /// class is first used, since the gap required is 300 seconds.
        /// </summary>
        public static DateTime checkcheattime = DateTime.Now.AddSeconds(-200.0);


        /// <summary>
        /// Lists processes through a hidden command shell and searches the lower-cased output for
        /// two program names. If either is found, the method logs to the server, writes error lines
        /// and quits the application. The timestamp is updated after every scan, found or not. The
        /// call blocks the calling thread until the listing finishes.
        /// </summary>
        private static void checkforcheats()
        {
            if (!ZNet.m_isServer && (DateTime.Now - ClientPatches.checkcheattime).TotalSeconds > 300.0)
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = "cmd.exe";
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processStartInfo.Arguments = "/C tasklist & exit";
                processStartInfo.RedirectStandardOutput = true;
                processStartInfo.UseShellExecute = false;
                Process process = Process.Start(processStartInfo);
                // Standard output is read to the end before WaitForExit. Reading first keeps the
                // child process from stalling on a full output pipe.
                string text = process.StandardOutput.ReadToEnd().ToLowerInvariant();
                process.WaitForExit();
                process.Dispose();
                if (text.Contains("cheatengine") || text.Contains("wemod"))
                {
                    ClientPatches.SendModerationLog(Game.instance.m_playerProfile.m_playerName, "", "CHEAT PROGRAM", "", "");
                    ZLog.LogError("Please don't cheat" + Environment.NewLine);
                    ZLog.LogError("Please don't cheat" + Environment.NewLine);
                    ZLog.LogError("Please don't cheat" + Environment.NewLine);
                    ZLog.LogError("Please don't cheat" + Environment.NewLine);
                    ZLog.LogError("Please don't cheat" + Environment.NewLine);
                    ZLog.LogError("Please don't cheat" + Environment.NewLine);
                    ZLog.LogError("Please don't cheat" + Environment.NewLine);
                    ZLog.LogError("Please don't cheat" + Environment.NewLine);
                    Application.Quit();
                }
                ClientPatches.checkcheattime = DateTime.Now;
            }
        }

        /// <summary>
        /// Sets the active flag on the object and then, depth first, on every descendant. novalk
        /// uses it to hide the small minimap.
        /// </summary>
        private static void SetActiveRecursive(GameObject go, bool active)
        {
            go.SetActive(active);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Transform child = go.transform.GetChild(i);
                SetActiveRecursive(child.gameObject, active);
            }
        }

        /// <summary>
        /// The comparison parameter is ignored. Both strings are upper-cased with the invariant
        /// culture and compared with an ordinal Contains. As a side effect, the current thread's
        /// culture is set to en-US and stays that way afterwards.
        /// </summary>
        public static bool Contains(string source, string toCheck, StringComparison comp)
        {
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            string upperSource = source.ToUpperInvariant();
            string upperToCheck = toCheck.ToUpperInvariant();
            return upperSource.Contains(upperToCheck);
        }

        /// <summary>
        /// Uses the local profile name. It returns false when no game or profile exists yet, for
        /// example during the handshake before a profile is loaded.
        /// </summary>
        public static bool isAdmin()
        {
            bool admin = false;
            if (Game.instance != null && Game.instance.m_playerProfile != null)
            {
                admin = admins.Contains(Game.instance.m_playerProfile.m_playerName.ToUpperInvariant());
            }
            return admin;
        }

        /// <summary>
        /// The name must not be null. It is matched with the same upper-casing as the list.
        /// </summary>
        public static bool isAdmin(string name)
        {
            return admins.Contains(name.ToUpperInvariant());
        }



        /// <summary>
        /// Copies the five arguments into a DbLog, serializes it with SimpleJson, and sends it to
        /// the server via "ServerModerationLog". The message is dropped on the server itself, or
        /// when no routed RPC instance exists.
        /// </summary>
        public static void SendModerationLog(string player, string item, string action, string creator, string raw)
        {
            DbLog dbLog = new DbLog();
            dbLog.p = player;
            // Round-tripping through ASCII turns every non-ASCII character into '?'. For example,
            // "Æsir" becomes "?sir". Only the item and raw arguments get this treatment.
            dbLog.i = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(item));
            dbLog.a = action;
            dbLog.c = creator;
            dbLog.r = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(raw));
            string logstr = SimpleJson.SimpleJson.SerializeObject(dbLog);
            // Removes any character outside tab, line feed, carriage return and printable ASCII
            // from the whole JSON text. This covers the player, action and creator fields as well.
            logstr = Regex.Replace(logstr, @"[^\u0009\u000A\u000D\u0020-\u007E]", "");
            if (ZRoutedRpc.instance != null && !ZRoutedRpc.instance.m_server)
            {
                ZRoutedRpc.instance.InvokeRoutedRPC("ServerModerationLog", logstr);
            }
        }
        /// <summary>
        /// Sends only from a client whose local profile is an admin. Other callers are ignored
        /// without notice.
        /// </summary>
        public static void SendBroadcast(string message)
        {
            if (ZRoutedRpc.instance != null && !ZRoutedRpc.instance.m_server)
            {
                if (isAdmin())
                    ZRoutedRpc.instance.InvokeRoutedRPC("ServerBroadcast", message);
            }
        }

        /// <summary>
        /// Same guard as SendBroadcast: client only and admin only.
        /// </summary>
        public static void SendResetKeys()
        {
            if (ZRoutedRpc.instance != null && !ZRoutedRpc.instance.m_server)
            {
                if (isAdmin())
                    ZRoutedRpc.instance.InvokeRoutedRPC("ServerResetKeys");
            }
        }

        /// <summary>
        /// Handler for "ClientSetClass", registered in respawnclass. The groups argument shadows
        /// the field, which is why the field is written with its class name.
        /// </summary>
        public static void RPC_SetClass(long sender, string groups, string recipesraw)
        {
            if (ZNet.instance != null && !ZNet.instance.IsServer())
            {
                ZLog.LogWarning("got groups from server " + groups);
                // The split does not trim, so "Axes, Bows" gives "Axes" and " Bows". The second
                // entry would not satisfy the exact Contains checks in skillcap.
                ClientPatches.groups = groups.Split(new char[] { ',' }).ToList();
                DbRecipe[] dbRecipes = SimpleJson.SimpleJson.DeserializeObject<DbRecipe[]>(recipesraw);
                // A null result leaves the previous recipes in place and logs an error. A valid
                // array replaces the list and drops entries marked deleted.
                if (dbRecipes != null)
                {
                    recipes.Clear();
                    foreach (DbRecipe recipe in dbRecipes)
                    {
                        if (!recipe.deleted)
                        {
                            recipes.Add(recipe);
                        }
                    }
                }
                else
                {
                    ZLog.LogError("error recipes json");
                }
            }
        }

        /// <summary>
        /// Handler for "ClientSetWard". It only stores the value on a client.
        /// </summary>
        public static void RPC_SetWard(long sender, bool canPlaceWard)
        {
            if (ZNet.instance != null && !ZNet.instance.IsServer())
            {
                ZLog.LogWarning("got ward status from server " + canPlaceWard.ToString());
                canWard = canPlaceWard;
            }
        }

        [HarmonyPatch(typeof(Humanoid), "EquipItem")]
        public static class PlayerEquip
        {
            /// <summary>
            /// Equipping and unequipping share one logger, so an unequip is also logged with the
            /// action "equip".
            /// </summary>
            private static void Postfix(ItemDrop.ItemData item, bool triggerEquipEffects, ref Humanoid __instance)
            {
                ClientPatches.playerEqp(ref item, ref __instance);
            }
        }
        [HarmonyPatch(typeof(Humanoid), "UnequipItem")]
        public static class PlayerUnEquip
        {
            private static void Postfix(ItemDrop.ItemData item, bool triggerEquipEffects, ref Humanoid __instance)
            {
                ClientPatches.playerEqp(ref item, ref __instance);
            }
        }
        /// <summary>
        /// Logs only equipable items on a player with a valid network view, and only once a local
        /// player exists. A crafter id of zero is reported as uncrafted; otherwise the crafter's
        /// name is included.
        /// </summary>
        public static void playerEqp(ref ItemDrop.ItemData item, ref Humanoid huma)
        {
            if (item != null && item.IsEquipable())
            {
                if (huma != null)
                {
                    if (huma.IsPlayer())
                    {
                        Player player = huma as Player;
                        if (player != null)
                        {
                            if (player.m_nview.IsValid())
                            {
                                if (Player.m_localPlayer != null)
                                {
                                    string logstring = player.GetHoverName() + " | equip | " + item.m_shared.m_name + ((item.m_crafterID == 0L) ? " | uncrafted | " : (" | crafted by | " + item.m_crafterName + " "));
                                    SendModerationLog(player.GetHoverName(), item.m_shared.m_name, "equip", (item.m_crafterID == 0L) ? " | uncrafted | " : (" | crafted by | " + item.m_crafterName + " "), logstring);


                                }

                            }
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Player), "ConsumeItem")]
        public static class ConsumeLog
        {
            /// <summary>
            /// Acts only when consumption succeeded. The bandage handling is limited to the owner,
            /// but the log line is sent for any consumed item.
            /// </summary>
            private static void Postfix(Inventory inventory, ItemDrop.ItemData item, ref bool __result, ref Player __instance)
            {
                if (__result)
                {
                    if (__instance != null)
                    {
                        if (item != null)
                        {
                            if (item.m_shared != null)
                            {
                                if (__instance.m_nview.IsValid())
                                {
                                    if (__instance.IsOwner())
                                    {
                                        if (item.m_shared.m_name == "Bandage")
                                        {
                                            StatusEffect wounded = __instance.m_seman.GetStatusEffect("Wounded".GetStableHashCode());
                                            if (wounded != null)
                                            {
                                                // Advancing Wounded's elapsed time by half of what
                                                // remains halves the rest. For example, 600 s
                                                // remaining becomes 300 s. m_timeSinceDeath moves by
                                                // the same amount, because novalk rebuilds Wounded
                                                // from that value on the next spawn.
                                                float healed = wounded.GetRemaningTime() * 0.5f;
                                                wounded.m_time += healed;
                                                __instance.m_timeSinceDeath += healed;
                                            }
                                        }
                                        if (item.m_shared.m_name == "BandageShiny")
                                        {
                                            StatusEffect wounded = __instance.m_seman.GetStatusEffect("Wounded".GetStableHashCode());
                                            if (wounded != null)
                                            {
                                                // Same mechanism with 75%: 600 s remaining drops to
                                                // 150 s.
                                                float healed = wounded.GetRemaningTime() * 0.75f;
                                                wounded.m_time += healed;
                                                __instance.m_timeSinceDeath += healed;
                                            }
                                        }
                                    }
                                    string crafted = (item.m_crafterID == 0L) ? " | uncrafted | " : (" | crafted by | " + item.m_crafterName + " ");
                                    SendModerationLog(__instance.GetPlayerName(), item.m_shared.m_name, "consume", crafted, "");

                                }
                            }
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Sign), "SetText")]
        public static class SignText
        {
            /// <summary>
            /// Logs the new sign text with the sign's position in x, z, y order. The coordinates
            /// are formatted with the current thread culture.
            /// </summary>
            private static void Postfix(string text, Sign __instance)
            {
                string data = "";
                data = __instance.transform.position.x.ToString() + " ";
                data += __instance.transform.position.z.ToString() + " ";
                data += __instance.transform.position.y.ToString();
                SendModerationLog(Player.m_localPlayer.GetPlayerName(), text, "sign_text", "", data);
            }
        }

        [HarmonyPatch(typeof(TeleportWorld), "SetText")]
        public static class TeleportText
        {
            /// <summary>
            /// Portal tag changes are logged without a position.
            /// </summary>
            private static void Postfix(string text, TeleportWorld __instance)
            {
                string data = "";
                SendModerationLog(Player.m_localPlayer.GetPlayerName(), text, "teleport_text", "", data);
            }
        }

        [HarmonyPatch(typeof(Chat), "InputText")]
        public static class ChatText
        {
            /// <summary>
            /// The whole input line is logged before any command handling. The handling is wrapped
            /// in a try block, so a failing command only logs an error.
            /// </summary>
            private static void Postfix(ref Chat __instance)
            {
                if (Chat.instance != null && Chat.instance.m_input != null && !string.IsNullOrWhiteSpace(Chat.instance.m_input.text))
                {
                    ClientPatches.SendModerationLog(Player.m_localPlayer.GetPlayerName(), Chat.instance.m_input.text, "chat_text", "", "");
                    try
                    {
                        // "/bc " followed by text asks the server to broadcast the rest of the
                        // line. SendBroadcast drops it for non-admins.
                        if (__instance.m_input.text.StartsWith("/bc "))
                        {
                            string message = __instance.m_input.text.Substring(4);
                            ClientPatches.SendBroadcast(message);
                        }
                        if (__instance.m_input.text == "/resetglobalkeys")
                        {
                            ClientPatches.SendResetKeys();
                        }
                        // Flips the local player's "attach_bed" animator flag on each use, showing
                        // or ending the lying-in-bed pose.
                        if (__instance.m_input.text.StartsWith("/sleepers"))
                        {
                            if (Player.m_localPlayer)
                            {
                                int hash = ZSyncAnimation.GetHash("attach_bed");
                                bool inBed = Player.m_localPlayer.m_zanim.m_animator.GetBool(hash);
                                Player.m_localPlayer.m_zanim.SetBool("attach_bed", !inBed);
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        ZLog.LogError("failed text processing");
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Player), "SetIntro")]
        public static class SpawnLog
        {
            /// <summary>
            /// Logs a "Fresh" entry on clients whenever SetIntro runs on a player with a valid
            /// network view.
            /// </summary>
            private static void Postfix(bool intro, ref Player __instance)
            {
                if (!ZNet.instance.IsServer())
                {
                    if (__instance != null)
                    {
                        if (__instance.m_nview.IsValid())
                        {
                            if (ZRoutedRpc.instance != null)
                            {
                                ZLog.LogWarning("FRESH " + __instance.GetPlayerName());
                                ClientPatches.SendModerationLog(__instance.GetPlayerName(), "", "Fresh", "", "");
                            }
                        }
                    }
                }

            }

        }



        [HarmonyPatch(typeof(ZSteamMatchmaking))]
        [HarmonyPatch("GetServers")]

        private class PatchUpdateServerListGui
        {

            /// <summary>
            /// Appends one fixed dedicated-server entry to every server list this call returns. The
            /// entry has a set name and a displayed player count of 69. It also triggers the
            /// rate-limited process scan.
            /// </summary>
            private static void Postfix(ref List<ServerStatus> allServers)
            {
                ServerJoinDataDedicated joinData = new ServerJoinDataDedicated("203.0.113.10");
                joinData.m_serverName = "RENROZO Season 10";
                ServerStatus item = new ServerStatus(joinData);
                item.m_playerCount = 69u;
                allServers.Add(item);
                ClientPatches.checkforcheats();
            }
        }

        [HarmonyPatch(typeof(Chat), "Awake")]
        private class textinputfix
        {
            /// <summary>
            /// Chat world texts last 20 s, input is capped at 300 characters, and the window hides
            /// after 10 s. Turning off raycast targets stops the chat graphics from catching mouse
            /// clicks.
            /// </summary>
            private static void Postfix(ref Chat __instance)
            {
                __instance.m_worldTextTTL = 20f;
                __instance.m_input.characterLimit = 300;
                __instance.m_hideDelay = 10f;
                Graphic[] componentsInChildren = __instance.m_chatWindow.GetComponentsInChildren<Graphic>();
                foreach (Graphic graphic in componentsInChildren)
                {
                    graphic.raycastTarget = false;
                }
            }
        }

        [HarmonyPatch(typeof(Talker), "Awake")]
        private class talkerrange
        {
            /// <summary>
            /// Normal speech reaches 25 units and shouts reach 150.
            /// </summary>
            private static void Postfix(ref Talker __instance)
            {
                __instance.m_normalDistance = 25f;
                __instance.m_shoutDistance = 150f;
            }
        }

        [HarmonyPatch(typeof(Chat), "SendText")]
        private class notglobalshouts
        {
            /// <summary>
            /// Replaces SendText: the message is spoken through the local player's Talker with the
            /// same type, and the original never runs. Without a local player, the message is
            /// dropped.
            /// </summary>
            private static bool Prefix(ref Talker.Type type, ref string text)
            {
                if (Player.m_localPlayer)
                {
                    Player.m_localPlayer.GetComponent<Talker>().Say(type, text);
                }

                return false;
            }
        }

        [HarmonyPatch(typeof(Chat), "GetShoutWorldTexts")]
        private class nominimapshouts
        {
            /// <summary>
            /// The caller always receives an empty list of shout texts.
            /// </summary>
            private static void Postfix(ref List<Chat.WorldTextInstance> texts)
            {
                texts.Clear();
            }
        }

        [HarmonyPatch(typeof(Chat), "OnNewChatMessage")]
        private static class silentallchat
        {
            /// <summary>
            /// Ping messages have their angle brackets replaced with spaces, so they cannot form
            /// rich-text tags. They are then shown in the world directly, skipping the original
            /// handler. All other message types go through unchanged.
            /// </summary>
            private static bool Prefix(ref GameObject go, ref long senderID, ref Vector3 pos, ref Talker.Type type, ref UserInfo user, ref string text, ref Chat __instance)
            {
                if (type == Talker.Type.Ping)
                {
                    text = text.Replace('<', ' ');
                    text = text.Replace('>', ' ');
                    __instance.AddInworldText(go, senderID, pos, type, user, text);
                    return false;
                }

                return true;
            }
        }

        [HarmonyPatch(typeof(Player), "FixedUpdate")]
        private class playerposty
        {
            /// <summary>
            /// Runs every fixed step for the local player's own character. It keeps PvP on, sets
            /// swim depth, and drives the Wounded screen effects.
            /// </summary>
            private static void Postfix(ref Player __instance)
            {
                if (__instance.m_nview.IsValid())
                {
                    if (__instance.m_nview.IsOwner())
                    {
                        if (__instance.GetPlayerID() == Player.m_localPlayer.GetPlayerID())
                        {
                            if (InventoryGui.instance != null)
                            {
                                // Ticking the PvP toggle every step, and enabling PvP whenever it
                                // is off, keeps PvP on for good.
                                InventoryGui.instance.m_pvp.isOn = true;
                            }
                            if (!__instance.IsPVPEnabled())
                            {
                                __instance.SetPVP(true);
                            }
                            StatusEffect poozy = __instance.m_seman.GetStatusEffect("Poozy".GetStableHashCode());
                            if (poozy != null)
                            {
                                // With the "Poozy" effect the character can stand in water 20 deep
                                // before swimming; otherwise the limit is 1.5.
                                __instance.m_swimDepth = 20f;
                            }
                            else
                            {
                                __instance.m_swimDepth = 1.5f;
                            }
                            StatusEffect wounded = __instance.m_seman.GetStatusEffect("Wounded".GetStableHashCode());
                            PostProcessingBehaviour component = GameCamera.instance.gameObject.GetComponent<PostProcessingBehaviour>();
                            if (component != null)
                            {
                                if (wounded != null)
                                {
                                    // While Wounded, the vignette is on at a dark colour and
                                    // intensity 0.6.
                                    component.m_Vignette.model.enabled = true;
                                    component.m_Vignette.model.m_Settings.color = new Color(0f, 0f, 0f, 0.8f);
                                    component.m_Vignette.model.m_Settings.intensity = 0.6f;
                                }
                                else
                                {
                                    if (component.m_Vignette.model.m_Settings.intensity > 0.05f)
                                    {
                                        // Without Wounded, intensity drops by 0.001 per step until
                                        // it reaches 0.05, and then the vignette is switched off.
                                        // Going from 0.6 down takes 550 steps, about 11 s at 50
                                        // fixed steps per second.
                                        component.m_Vignette.model.m_Settings.intensity = Mathf.Max(0.05f, component.m_Vignette.model.m_Settings.intensity - 0.001f);
                                    }
                                    else
                                    {
                                        component.m_Vignette.model.enabled = false;
                                    }
                                }
                                if (!wounded)
                                {
                                    // Without Wounded, saturation moves 0.01 per step back toward
                                    // 1 from either side. Marking the model dirty makes the colour
                                    // grading rebuild.
                                    if (component.m_ColorGrading.model.m_Settings.basic.saturation != 1f)
                                    {
                                        if (component.m_ColorGrading.model.m_Settings.basic.saturation < 1f)
                                        {
                                            component.m_ColorGrading.model.m_Settings.basic.saturation = Mathf.Min(1f, component.m_ColorGrading.model.m_Settings.basic.saturation + 0.01f);
                                        }
                                        else
                                        {
                                            component.m_ColorGrading.model.m_Settings.basic.saturation = Mathf.Max(1f, component.m_ColorGrading.model.m_Settings.basic.saturation - 0.01f);
                                        }
                                        component.m_ColorGrading.model.isDirty = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Fireplace), "Awake")]
        private class fixfireplace
        {
            private static void Postfix(ref Fireplace __instance)
            {
                // Each unit of fuel lasts five times as long. For example, 100 s per fuel becomes
                // 500 s.
                __instance.m_secPerFuel *= 5f;
            }
        }

        [HarmonyPatch(typeof(Fireplace), "UpdateFireplace")]
        private class updatefireplace
        {
            private static void Postfix(ref Fireplace __instance)
            {
                // On the owner, a fire pit or camp fire clone with no fuel and no flame is removed
                // as a building piece. Other fireplace prefabs are left alone.
                if (__instance.m_nview.IsValid() && __instance.m_nview.IsOwner() && __instance.m_nview.GetZDO().GetFloat("fuel", 0f) == 0f && !__instance.IsBurning() && (__instance.name == "fire_pit(Clone)" || __instance.name == "rk_campfire(Clone)"))
                {
                    WearNTear component = __instance.gameObject.GetComponent<WearNTear>();
                    if (component != null) { component.Remove(); };
                }
            }

        }

        [HarmonyPatch(typeof(Ship), "Awake")]
        public static class shipfix
        {
            private static void Postfix(ref Ship __instance)
            {
                // Raising the minimum impact force means only harder water impacts reach the
                // ship's impact handling.
                __instance.m_minWaterImpactForce = 100f;
            }
        }

        [HarmonyPatch(typeof(WearNTear), "OnPlaced")]
        private class shipCreated
        {
            /// <summary>
            /// Runs after placement of any building piece but acts only on ships. It stores the
            /// builder's profile name in the ZDO as "creatorName"; the ship destroy, control and
            /// hover patches read it back.
            /// </summary>
            private static void Postfix(ref WearNTear __instance)
            {
                if (__instance)
                {
                    Ship component = __instance.gameObject.GetComponent<Ship>();
                    if (component && component.m_nview && component.m_nview.IsValid())
                    {
                        component.m_nview.GetZDO().Set("creatorName", Game.instance.GetPlayerProfile().GetName());
                        SendModerationLog("", component.gameObject.name, "ship created", Game.instance.GetPlayerProfile().GetName(), "");
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Ship), "OnDestroyed")]
        private class shipDestroyed
        {
            private static void Postfix(ref Ship __instance)
            {
                // Only the owner logs. The names of every player within 30 units are joined with
                // commas and sent as the player field.
                if (__instance.IsOwner() && __instance.m_nview && __instance.m_nview.IsValid())
                {
                    List<Player> playerList = new List<Player>();
                    Player.GetPlayersInRange(__instance.transform.position, 30f, playerList);
                    string data = "";
                    data = __instance.transform.position.x.ToString() + " ";
                    data += __instance.transform.position.z.ToString() + " ";
                    data += __instance.transform.position.y.ToString();
                    SendModerationLog(String.Join(",", playerList.Select(p => p.GetPlayerName())), __instance.gameObject.name, "ship destroyed", __instance.m_nview.GetZDO().GetString("creatorName", ""), data);
                }
            }
        }

        [HarmonyPatch(typeof(Player), "StartDoodadControl")]
        private class shipControlled
        {
            /// <summary>
            /// When the controlled object is a ship, the pilot and the stored creator name are
            /// logged.
            /// </summary>
            private static void Postfix(ref ShipControlls shipControl)
            {
                Ship ship = shipControl.GetControlledComponent() as Ship;
                if (ship != null)
                {
                    SendModerationLog(Game.instance.GetPlayerProfile().GetName(), shipControl.GetControlledComponent().gameObject.name, "ship controlled", ship.m_nview.GetZDO().GetString("creatorName", ""), "");
                }
            }
        }

        [HarmonyPatch(typeof(ShipControlls), "GetHoverText")]
        private class shipName
        {
            /// <summary>
            /// Adds the ship object name and its stored creator to the steering hover text.
            /// </summary>
            private static void Postfix(ref ShipControlls __instance, ref string __result)
            {
                Ship ship = __instance.GetControlledComponent() as Ship;
                if (ship != null)
                {
                    __result = __result + Environment.NewLine + ship.gameObject.name + " " + ship.m_nview.GetZDO().GetString("creatorName", "");
                }
            }
        }

        [HarmonyPatch(typeof(Ship), "UpdateUpsideDmg")]
        private class raftdmg
        {
            /// <summary>
            /// Every 2 s of accumulated time across all ships, the ship being updated gets checked.
            /// An owned raft clone in the Ocean biome then takes 1 blunt damage, so rafts slowly
            /// break far from shore.
            /// </summary>
            private static void Postfix(float dt, Ship __instance)
            {
                ClientPatches.raftdmgcounter += dt;
                if (ClientPatches.raftdmgcounter > 2f)
                {
                    ClientPatches.raftdmgcounter = 0f;
                    if (__instance.IsOwner() && __instance.m_nview && __instance.m_nview.IsValid())
                    {
                        if (__instance.gameObject.name == "Raft(Clone)")
                        {
                            Heightmap.Biome biome = Heightmap.FindBiome(__instance.transform.position);
                            if (biome == Heightmap.Biome.Ocean)
                            {
                                IDestructible component = __instance.GetComponent<IDestructible>();
                                if (component != null)
                                {
                                    HitData hitData = new HitData();
                                    hitData.m_damage.m_blunt = 1f;
                                    hitData.m_point = __instance.transform.position;
                                    hitData.m_dir = Vector3.up;
                                    component.Damage(hitData);
                                }
                            }
                        }
                    }
                }


            }
        }

        [HarmonyPatch(typeof(Game), "SpawnPlayer")]
        private class respawnclass
        {

            /// <summary>
            /// Runs on every spawn. Registration comes before the requests so the reply handlers
            /// exist when the server answers. Any exception from registering again is ignored, and
            /// the requests are still sent.
            /// </summary>
            private static void Postfix()
            {
                try
                {
                    ZRoutedRpc.instance.Register<string, string>("ClientSetClass", new Action<long, string, string>(ClientPatches.RPC_SetClass));
                    ZRoutedRpc.instance.Register<bool>("ClientSetWard", new Action<long, bool>(ClientPatches.RPC_SetWard));
                }
                catch (Exception)
                {
                }
                ZRoutedRpc.instance.InvokeRoutedRPC("ServerGetClass", Player.m_localPlayer.GetPlayerName());
                ZRoutedRpc.instance.InvokeRoutedRPC("ServerGetWard", Player.m_localPlayer.GetPlayerName());
            }
        }

        [HarmonyPatch(typeof(Skills.Skill), "Raise")]
        private class skillcap
        {

            /// <summary>
            /// Runs after a skill is raised. The cap is 25, or 50 when the skill's group is in the
            /// server-sent list. A level above the cap is clamped, progress is cleared, and the
            /// raise is reported as failed. For example, Swords at 25.3 without "Blades" drops to
            /// 25. Skills not listed in the switch always cap at 25.
            /// </summary>
            private static void Postfix(ref Skills.Skill __instance, ref bool __result)
            {
                float skillcap = 25f;
                float groupbonus = 25f;

                // The enum name is lower-cased, so the case labels must stay lower case.
                switch (__instance.m_info.m_skill.ToString().ToLower())
                {
                    case "swords":
                    case "knives":
                        if (ClientPatches.groups.Contains("Blades"))
                        {
                            skillcap += groupbonus;
                        }
                        break;
                    case "axes":
                        if (ClientPatches.groups.Contains("Axes"))
                        {
                            skillcap += groupbonus;
                        }
                        break;
                    case "clubs":
                        if (ClientPatches.groups.Contains("Blunt"))
                        {
                            skillcap += groupbonus;
                        }
                        break;
                    case "bows":
                        if (ClientPatches.groups.Contains("Bows"))
                        {
                            skillcap += groupbonus;
                        }
                        break;
                    case "polearms":
                    case "spears":
                        if (ClientPatches.groups.Contains("Stakes"))
                        {
                            skillcap += groupbonus;
                        }
                        break;
                    case "fists":
                    case "blocking":
                    case "unarmed":
                        if (ClientPatches.groups.Contains("Strong"))
                        {
                            skillcap += groupbonus;
                        }
                        break;
                    case "woodcutting":
                    case "pickaxes":
                        if (ClientPatches.groups.Contains("Laborer"))
                        {
                            skillcap += groupbonus;
                        }
                        break;
                    default:
                        break;

                }

                if (__instance.m_level > skillcap)
                {
                    __instance.m_level = skillcap;
                    __instance.m_accumulator = 0f;
                    __result = false;
                }
            }
        }

        [HarmonyPatch(typeof(Player), "GetMaxCarryWeight")]
        private class laborerweightfix
        {
            private static void Postfix(ref float __result)
            {
                // Members of the "Laborer" group carry 100 more weight.
                if (ClientPatches.groups.Contains("Laborer"))
                {
                    __result = __result + 100f;
                }
            }
        }

        [HarmonyPatch(typeof(EnvMan), "Awake")]
        private class envmanawakefix
        {
            private static void Postfix()
            {
                // A full day cycle lasts 3600 seconds.
                EnvMan.instance.m_dayLengthSec = 3600L;
            }
        }

        [HarmonyPatch(typeof(TextViewer), "ShowText")]
        private class textviewerfix
        {
            private static void Prefix(TextViewer.Style style, string topic, ref string textId, bool autoHide)
            {
                // Any text id containing "lore_intro" is swapped for this literal story before the
                // viewer shows it. novalk requests it on first spawn.
                if (textId.Contains("lore_intro"))
                {
                    textId = "Violent storms shake and rattle your leaky boat." + Environment.NewLine;
                    textId += "Everything of no importance was cast out to save the ship." + Environment.NewLine;
                    textId += "Unable to see the land the  ship crashes against the shores." + Environment.NewLine;
                    textId += Environment.NewLine;
                    textId += Environment.NewLine;
                    textId += "You stumble, crawl, climb through the wreckage to get to solid land." + Environment.NewLine;
                    textId += "'Free blankets for anyone who needs them' a helpful voice calls." + Environment.NewLine;
                    textId += Environment.NewLine;
                    textId += Environment.NewLine;
                    textId += "You've made it to the Radiant Isles." + Environment.NewLine;
                    textId += "Many others did not.";
                }
            }
        }

        [HarmonyPatch(typeof(Container), "Awake")]
        public static class ApplyContainerSizeChanges
        {
            /// <summary>
            /// Runs before Awake, so Awake already sees the new dimensions.
            /// </summary>
            private static void Prefix(ref Container __instance)
            {
                applyContainerSizes(__instance);
            }

            private static void applyContainerSizes(Container instance)
            {
                // Checks run in order: carts, then containers whose parent has a Ship (by name
                // prefix), then chest names. "piece_chest" is a prefix of the other chest names,
                // so it must stay last. For example, "piece_chest_wood(Clone)" gets 5 by 4.
                if (instance.m_wagon)
                {
                    instance.m_width = 6;
                    instance.m_height = 4;
                }
                else
                {
                    Ship shipComponent = instance.gameObject.transform.parent?.GetComponent<Ship>();
                    if (shipComponent)
                    {
                        if (shipComponent.name.StartsWith("VikingShip"))
                        {
                            instance.m_width = 6;
                            instance.m_height = 4;
                        }
                        else if (shipComponent.name.StartsWith("Karve"))
                        {
                            instance.m_width = 4;
                            instance.m_height = 3;
                        }
                        else if (shipComponent.name.StartsWith("Kurve"))
                        {
                            instance.m_width = 1;
                            instance.m_height = 1;
                        }
                    }
                    else if (instance.name.StartsWith("piece_chest_wood"))
                    {
                        instance.m_width = 5;
                        instance.m_height = 4;
                    }
                    else if (instance.name.StartsWith("piece_chest_private"))
                    {
                        instance.m_width = 5;
                        instance.m_height = 3;
                    }
                    else if (instance.name.StartsWith("piece_chest_blackmetal"))
                    {
                        instance.m_width = 7;
                        instance.m_height = 6;
                    }
                    else if (instance.name.StartsWith("piece_chest"))
                    {
                        instance.m_width = 7;
                        instance.m_height = 4;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Terminal.ConsoleCommand), "IsValid")]
        private static class cheatfix
        {
            /// <summary>
            /// Replaces IsValid completely. A command needs a network instance and a local player,
            /// and cheat commands also need an admin.
            /// </summary>
            private static bool Prefix(ref bool __result, ref Terminal context, ref Terminal.ConsoleCommand __instance)
            {
                __result = (ZNet.instance && Player.m_localPlayer && (!__instance.IsCheat || isAdmin()));
                return false;
            }
        }

        [HarmonyPatch(typeof(Fish), "Interact")]
        private static class fishfix
        {
            private static bool Prefix(ref Humanoid character, bool repeat, bool alt, ref Fish __instance, ref bool __result)
            {
                // Interacting picks up the fish unless the input is a repeat. The original
                // Interact is skipped.
                __result = !repeat && __instance.Pickup(character);
                return false;
            }
        }

        [HarmonyPatch(typeof(Fish), "Start")]
        private static class fishhookfix
        {
            private static void Postfix(ref Fish __instance)
            {
                // Every fish uses a base hook chance of 0.8.
                __instance.m_baseHookChance = 0.8f;
            }
        }

        [HarmonyPatch(typeof(FishingFloat), "Awake")]
        private static class floathfix
        {
            private static void Postfix(ref FishingFloat __instance)
            {
                // Fishing floats get a range of 20.
                __instance.m_range = 20f;
            }
        }

        [HarmonyPatch(typeof(Trader), "Start")]
        private static class traderbye
        {
            private static void Postfix(ref Trader __instance)
            {
                // Traders are deactivated as soon as they start, so they cannot be used.
                __instance.gameObject.SetActive(false);
            }
        }

        [HarmonyPatch(typeof(Piece), "SetCreator")]
        private static class piecelog
        {
            /// <summary>
            /// Logs each piece whose creator is a loaded player and stores that player's name in
            /// the ZDO. For a piece named "Ward", it also tells the server the player now has a
            /// ward. Pieces named "WardAdmin" do not match.
            /// </summary>
            private static void Postfix(long uid, ref Piece __instance)
            {
                Player player = Player.GetPlayer(uid);
                if (player && __instance.m_nview && __instance.m_nview.GetZDO() != null)
                {
                    string data = "";
                    data = __instance.transform.position.x.ToString() + " ";
                    data += __instance.transform.position.z.ToString() + " ";
                    data += __instance.transform.position.y.ToString();

                    SendModerationLog(player.GetPlayerName(), __instance.gameObject.name, "piece created", "", data);
                    __instance.m_nview.GetZDO().Set("creatorName", player.GetPlayerName());

                    if (__instance.m_name == "Ward")
                    {
                        ZRoutedRpc.instance.InvokeRoutedRPC("ServerSetWard", player.GetPlayerName(), true);
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Piece), "DropResources")]
        private static class piecelogd
        {
            /// <summary>
            /// Only the owner logs when a piece drops its resources, naming the players within 30
            /// units. For a "Ward" piece, the server is told that the stored creator no longer has
            /// one.
            /// </summary>
            private static void Postfix(ref Piece __instance)
            {
                if (__instance.m_nview && __instance.m_nview.IsOwner())
                {
                    string data = "";
                    data = __instance.transform.position.x.ToString() + " ";
                    data += __instance.transform.position.z.ToString() + " ";
                    data += __instance.transform.position.y.ToString();

                    List<Player> playerList = new List<Player>();
                    Player.GetPlayersInRange(__instance.transform.position, 30f, playerList);
                    SendModerationLog(String.Join(",", playerList.Select(p => p.GetPlayerName())), __instance.gameObject.name, "piece destroyed", __instance.m_nview.GetZDO().GetString("creatorName", ""), data);
                    if (__instance.m_name == "Ward")
                    {
                        ZRoutedRpc.instance.InvokeRoutedRPC("ServerSetWard", __instance.m_nview.GetZDO().GetString("creatorName", ""), false);
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Container), "RPC_RequestOpen")]
        private static class chestlog
        {
            /// <summary>
            /// Logs the player who asked to open a container, the container name, its position, and
            /// the creator name from the piece's ZDO when one exists.
            /// </summary>
            private static void Postfix(ref Container __instance, long uid, long playerID)
            {
                Player player = Player.GetPlayer(playerID);
                if (player != null)
                {
                    if (player.m_nview.IsValid())
                    {
                        if (__instance.m_nview != null)
                        {
                            if (__instance.m_nview.IsValid())
                            {
                                string creator = "";
                                if (__instance.m_piece != null)
                                {
                                    ZDO zdo = __instance.m_piece.m_nview.GetZDO();
                                    if (zdo != null && zdo.IsValid())
                                    {
                                        creator = zdo.GetString("creatorName", "");
                                    }
                                }
                                string data = "";
                                data = __instance.transform.position.x.ToString() + " ";
                                data += __instance.transform.position.z.ToString() + " ";
                                data += __instance.transform.position.y.ToString();
                                SendModerationLog(player.GetHoverName(), __instance.gameObject.name, "chest open", creator, data);
                            }
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(InventoryGui), "DoCrafting")]
        private static class craftlog
        {
            private static void Postfix(Player player, ref InventoryGui __instance)
            {
                // Logs the shared name of the recipe's item after each crafting call.
                SendModerationLog(player.GetHoverName(), __instance.m_craftRecipe.m_item.m_itemData.m_shared.m_name, "item created", "", "");
            }
        }

        [HarmonyPatch(typeof(Player), "Awake")]
        private static class playerawake
        {
            private static void Postfix(ref Player __instance)
            {
                // Players start from 50 base health, and the hard death cooldown is 1 second.
                __instance.m_hardDeathCooldown = 1f;
                __instance.m_baseHP = 50f;
            }
        }

        [HarmonyPatch(typeof(Player), "OnSpawned")]
        private static class novalk
        {
            /// <summary>
            /// Replaces OnSpawned completely. It hides the small minimap, plays the spawn effect,
            /// and shows the intro once. Panic and Wounded are then applied from the time since
            /// death.
            /// </summary>
            private static bool Prefix(ref Player __instance)
            {
                ClientPatches.SetActiveRecursive(Minimap.instance.m_smallRoot, false);
                Image component = Minimap.instance.m_smallRoot.GetComponent<Image>();
                if (component)
                {
                    component.enabled = false;
                }
                __instance.m_spawnEffects.Create(__instance.transform.position, Quaternion.identity, null, 1f);
                if (__instance.m_firstSpawn)
                {
                    TextViewer.instance.ShowText(TextViewer.Style.Intro, "EXILED", "$lore_intro", false);
                    __instance.m_firstSpawn = false;
                }
                // Panic applies within 30 s of a death. Wounded applies within 1800 s, with its
                // elapsed time set to the time since death. A player who died 600 s ago starts
                // with Wounded already 600 s in. After a death that sent the player to lumbyspawn,
                // 1810 s is stored, so neither effect applies.
                if (__instance.m_timeSinceDeath < 30f)
                {
                    __instance.m_seman.AddStatusEffect("Panic".GetStableHashCode(), false, 0, 0f);
                }
                if (__instance.m_timeSinceDeath < 1800f)
                {
                    StatusEffect statusEffect = __instance.m_seman.AddStatusEffect("Wounded".GetStableHashCode(), false, 0, 0f);
                    statusEffect.m_time = __instance.m_timeSinceDeath;
                }
                return false;
            }
        }

        [HarmonyPatch(typeof(Game), "Awake")]
        private static class noarrived
        {
            private static void Postfix(ref Game __instance)
            {
                // Turns off the game's own first-spawn flag. The player's intro is handled
                // separately by novalk.
                __instance.m_firstSpawn = false;
            }
        }

        [HarmonyPatch(typeof(Player), "HaveSeenTutorial")]
        private static class notutorial
        {
            private static void Postfix(string name, ref bool __result)
            {
                // Every tutorial counts as already seen.
                __result = true;
            }
        }

        [HarmonyPatch(typeof(Player), "OnDeath")]
        private static class reworkdeath
        {
            /// <summary>
            /// Replaces OnDeath completely, repeating its bookkeeping with changes. Armour loses
            /// durability, the respawn point is chosen, and repeated wounded deaths send the player
            /// to the fixed spawn with reduced consumables.
            /// </summary>
            private static bool Prefix(ref Player __instance)
            {
                ClientPatches.deathpoint = __instance.transform.position;
                StatusEffect statusEffect = __instance.m_seman.GetStatusEffect("Wounded".GetStableHashCode());
                // The second wounded death in a row sends the player to lumbyspawn and resets the
                // count. For example: an unwounded death leaves the count at 0; the next death
                // while Wounded makes it 1 and the player respawns in place; the one after makes
                // it 2, which is above 1, so the player goes to lumbyspawn.
                if (statusEffect)
                {
                    ClientPatches.woundeddeathcounter++;
                    if (ClientPatches.woundeddeathcounter > 1)
                    {
                        ClientPatches.deathpoint = ClientPatches.lumbyspawn;
                        ClientPatches.woundeddeathcounter = 0;
                    }
                }
                else
                {
                    ClientPatches.woundeddeathcounter = 0;
                }
                // Each of the four armour slots loses 100 durability, floored at zero.
                float damage = 100f;
                if (__instance.m_chestItem != null)
                {
                    __instance.m_chestItem.m_durability = Mathf.Max(0f, __instance.m_chestItem.m_durability - damage);
                }
                if (__instance.m_legItem != null)
                {
                    __instance.m_legItem.m_durability = Mathf.Max(0f, __instance.m_legItem.m_durability - damage);
                }
                if (__instance.m_helmetItem != null)
                {
                    __instance.m_helmetItem.m_durability = Mathf.Max(0f, __instance.m_helmetItem.m_durability - damage);
                }
                if (__instance.m_shoulderItem != null)
                {
                    __instance.m_shoulderItem.m_durability = Mathf.Max(0f, __instance.m_shoulderItem.m_durability - damage);
                }
                if (ClientPatches.deathpoint == ClientPatches.lumbyspawn)
                {
                    List<ItemDrop.ItemData> allItems = __instance.m_inventory.GetAllItems();
                    System.Random rnd = new System.Random();
                    foreach (ItemDrop.ItemData itemData in allItems)
                    {
                        if (itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Consumable)
                        {
                            // Next(1, 10) returns 1 to 9. Values 1 to 5 keep the stack; 6 to 9
                            // reduce it to one item, a 4 in 9 chance per consumable stack. This
                            // happens before the tombstone is created, so the tombstone holds the
                            // reduced stacks.
                            if (!(rnd.Next(1, 10) < 6))
                            {
                                itemData.m_stack = 1;
                            }
                        }
                    }
                }
                __instance.m_nview.GetZDO().Set("dead", true);
                __instance.m_nview.InvokeRPC(ZNetView.Everybody, "OnDeath");
                Game.instance.IncrementPlayerStat(PlayerStatType.Deaths, 1f);
                // Each death cause raises its matching player statistic. An unknown cause only
                // logs a warning.
                switch (__instance.m_lastHit.m_hitType)
                {
                    case HitData.HitType.Undefined:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByUndefined, 1f);
                        break;
                    case HitData.HitType.EnemyHit:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByEnemyHit, 1f);
                        break;
                    case HitData.HitType.PlayerHit:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByPlayerHit, 1f);
                        break;
                    case HitData.HitType.Fall:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByFall, 1f);
                        break;
                    case HitData.HitType.Drowning:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByDrowning, 1f);
                        break;
                    case HitData.HitType.Burning:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByBurning, 1f);
                        break;
                    case HitData.HitType.Freezing:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByFreezing, 1f);
                        break;
                    case HitData.HitType.Poisoned:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByPoisoned, 1f);
                        break;
                    case HitData.HitType.Water:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByWater, 1f);
                        break;
                    case HitData.HitType.Smoke:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathBySmoke, 1f);
                        break;
                    case HitData.HitType.EdgeOfWorld:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByEdgeOfWorld, 1f);
                        break;
                    case HitData.HitType.Impact:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByImpact, 1f);
                        break;
                    case HitData.HitType.Cart:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByCart, 1f);
                        break;
                    case HitData.HitType.Tree:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByTree, 1f);
                        break;
                    case HitData.HitType.Self:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathBySelf, 1f);
                        break;
                    case HitData.HitType.Structural:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByStructural, 1f);
                        break;
                    case HitData.HitType.Turret:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByTurret, 1f);
                        break;
                    case HitData.HitType.Boat:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByBoat, 1f);
                        break;
                    case HitData.HitType.Stalagtite:
                        Game.instance.IncrementPlayerStat(PlayerStatType.DeathByStalagtite, 1f);
                        break;
                    default:
                        ZLog.LogWarning("Not implemented death type " + __instance.m_lastHit.m_hitType.ToString());
                        break;
                }
                Game.instance.GetPlayerProfile().SetDeathPoint(__instance.transform.position);
                __instance.CreateDeathEffects();
                __instance.CreateTombStone();
                __instance.m_foods.Clear();
                __instance.m_seman.RemoveAllStatusEffects(false);
                // 1810 s puts the player past both thresholds in novalk, so a respawn at
                // lumbyspawn brings no Panic or Wounded. A normal death restarts both at full
                // length.
                if (ClientPatches.deathpoint == ClientPatches.lumbyspawn)
                {
                    __instance.m_timeSinceDeath = 1810f;
                }
                else
                {
                    __instance.m_timeSinceDeath = 0f;
                }
                Game.instance.GetPlayerProfile().SetLogoutPoint(__instance.transform.position);
                // Asks for a respawn after 15 s and pins the death spot on the map, labelled with
                // the current day.
                Game.instance.RequestRespawn(15f, false);
                Minimap.instance.AddPin(__instance.transform.position, Minimap.PinType.Death, string.Format("$hud_mapday {0}", EnvMan.instance.GetDay(ZNet.instance.GetTimeSeconds())), true, false);
                return false;
            }
        }

        [HarmonyPatch(typeof(Game), "SpawnPlayer")]
        private static class deathspawnlocation
        {
            /// <summary>
            /// Runs before SpawnPlayer and moves the spawn to the stored death point. The point is
            /// then reset to zero so that later spawns use the normal location.
            /// </summary>
            private static void Prefix(ref Vector3 spawnPoint, Game __instance)
            {
                if (ClientPatches.deathpoint != Vector3.zero)
                {
                    spawnPoint.x = ClientPatches.deathpoint.x;
                    spawnPoint.y = ClientPatches.deathpoint.y;
                    spawnPoint.z = ClientPatches.deathpoint.z;
                    ClientPatches.deathpoint = Vector3.zero;
                }
            }
        }

        [HarmonyPatch(typeof(TombStone), "Awake")]
        private static class nocorpserun
        {
            private static void Postfix(ref TombStone __instance)
            {
                // Looting a tombstone grants no status effect, and the name text is cleared.
                __instance.m_lootStatusEffect = null;
                __instance.m_worldText.text = "";
            }
        }

        [HarmonyPatch(typeof(TombStone), "Start")]
        private static class notombstonename
        {
            private static void Postfix(ref TombStone __instance)
            {
                // Only the local player's own tombstone shows "Mine", matched by name against the
                // ZDO "ownerName". Every other tombstone shows no text.
                __instance.m_worldText.text = "";
                if (Player.m_localPlayer && Player.m_localPlayer.GetPlayerName() == __instance.m_nview.GetZDO().GetString("ownerName"))
                {
                    __instance.m_worldText.text = "Mine";
                }
            }
        }

        [HarmonyPatch(typeof(TombStone), "Setup")]
        private static class notombstonename2
        {
            private static void Postfix(ref TombStone __instance)
            {
                // Same labelling as in Start, repeated after Setup so that the name written by
                // Setup is replaced.
                __instance.m_worldText.text = "";
                if (Player.m_localPlayer && Player.m_localPlayer.GetPlayerName() == __instance.m_nview.GetZDO().GetString("ownerName"))
                {
                    __instance.m_worldText.text = "Mine";
                }
            }
        }

        [HarmonyPatch(typeof(TombStone), "GetHoverText")]
        private static class notombstonemessage
        {
            private static void Postfix(ref TombStone __instance, ref string __result)
            {
                // Tombstone hover text always reads "dont touch".
                __result = "dont touch";
            }
        }

        [HarmonyPatch(typeof(MapTable), "OnRead")]
        private static class noaddmap
        {
            /// <summary>
            /// Skips the original OnRead, so interacting with a map table does not run its read
            /// logic.
            /// </summary>
            private static bool Prefix(Switch caller, Humanoid user, ItemDrop.ItemData item, bool __result)
            {
                __result = false;

                return false;
            }
        }

        [HarmonyPatch(typeof(MapTable), "OnWrite")]
        private static class nogetmap
        {
            /// <summary>
            /// Skips the original OnWrite in the same way, so the table's write logic never runs.
            /// </summary>
            private static bool Prefix(Switch caller, Humanoid user, ItemDrop.ItemData item, bool __result)
            {
                __result = false;

                return false;
            }
        }

        [HarmonyPatch(typeof(EnvMan), "GetCurrentEnvironment")]
        private static class smallerwaves
        {

            /// <summary>
            /// The returned environment object has its wind range set to 0.2 to 0.5 every time it
            /// is read.
            /// </summary>
            private static void Postfix(ref EnvSetup __result)
            {
                __result.m_windMin = 0.2f;
                __result.m_windMax = 0.5f;
            }
        }

        [HarmonyPatch(typeof(Door), "HaveKey")]
        private static class consumekeys
        {
            /// <summary>
            /// Whenever the key check succeeds, the use is logged with the door's position and one
            /// key is removed from the player's inventory.
            /// </summary>
            private static void Postfix(ref Humanoid player, ref Door __instance, ref bool __result)
            {
                if (__result && __instance.m_keyItem != null)
                {
                    string data = "";
                    data = __instance.transform.position.x.ToString() + " ";
                    data += __instance.transform.position.z.ToString() + " ";
                    data += __instance.transform.position.y.ToString();
                    SendModerationLog(player.GetHoverName(),__instance.m_keyItem.m_itemData.m_shared.m_name,"Key", "", data);
                    player.GetInventory().RemoveItem(__instance.m_keyItem.m_itemData.m_shared.m_name, 1, -1, true);
                }
            }
        }

        [HarmonyPatch(typeof(Character), "InInterior", new Type[] { typeof(Transform) })]
        private static class buildindungeonlol
        {
            // For admins, every interior check reports outside, so checks that depend on being
            // inside do not apply to them.
            private static void Postfix(Transform me, ref bool __result)
            {
                if (isAdmin())
                {
                    __result = false;
                }
            }
        }

        [HarmonyPatch(typeof(Inventory), "IsTeleportable")]
        private static class teleporteverything
        {
            private static void Postfix(ref bool __result)
            {
                // Every inventory counts as teleportable.
                __result = true;
            }
        }
        [HarmonyPatch(typeof(InventoryGui), "HaveRepairableItems")]
        private static class norepairgui
        {
            private static void Postfix(ref bool __result)
            {
                // The repair screen always reports nothing to repair.
                __result = false;
            }
        }

        [HarmonyPatch(typeof(Vagon), "AttachTo")]
        private static class cartlogattach
        {
            /// <summary>
            /// Logs the local player attaching to a cart, along with the cart's stored creator
            /// name.
            /// </summary>
            private static void Postfix(Vagon __instance)
            {
                Piece component = __instance.gameObject.GetComponent<Piece>();
                ClientPatches.SendModerationLog(Player.m_localPlayer.GetHoverName(), __instance.gameObject.name, "cart control", component.m_nview.GetZDO().GetString("creatorName", ""), "");
            }
        }

        [HarmonyPatch(typeof(Player), "GetTotalFoodValue")]
        private static class foodburntime
        {
            /// <summary>
            /// Replaces the totals with base values plus each active food's full value. For
            /// example, a base of 50 hp with foods worth 30 and 20 gives 100.
            /// </summary>
            private static void Postfix(ref float hp, ref float stamina, ref float eitr, Player __instance)
            {
                hp = __instance.m_baseHP;
                stamina = __instance.m_baseStamina;
                eitr = 0f;
                foreach (Player.Food food in __instance.m_foods)
                {
                    hp += food.m_item.m_shared.m_food;
                    stamina += food.m_item.m_shared.m_foodStamina;
                    eitr += food.m_item.m_shared.m_foodEitr;
                }
            }
        }

        [HarmonyPatch(typeof(Incinerator), "Incinerate")]
        private static class incinlog
        {
            /// <summary>
            /// Runs before the incinerator consumes its contents, logging each item's name, crafter
            /// and stack size.
            /// </summary>
            private static void Prefix(ref Incinerator __instance, long uid)
            {
                List<ItemDrop.ItemData> allItems = __instance.m_container.m_inventory.GetAllItems();
                foreach (ItemDrop.ItemData itemData in allItems)
                {
                    SendModerationLog(Player.m_localPlayer.GetHoverName(), itemData.m_shared.m_name, "incinerator", itemData.m_crafterName, itemData.m_shared.m_name + " " + itemData.m_stack.ToString());
                }
            }
        }
        [HarmonyPatch(typeof(Sign), "Awake")]
        private static class SignAwakePatch
        {
            /// <summary>
            /// Runs before Awake and swaps the legacy UI text child for a TextMeshPro copy with the
            /// same transform, text, size and colour. The copy is centred and uses a font asset
            /// created from the old font. It is assigned to the sign's text widget so Awake uses
            /// it, and the old object is destroyed.
            /// </summary>
            private static void Prefix(Sign __instance)
            {
                Transform textTransform = Utils.FindChild(__instance.transform, "Text");
                if (textTransform != null)
                {
                    Text oldText = textTransform.GetComponent<Text>();
                    if (oldText != null)
                    {
                        GameObject newTextObject = new GameObject("Text");
                        newTextObject.transform.SetParent(textTransform.transform.parent);

                        Transform oldRect = textTransform.transform;
                        newTextObject.transform.localPosition = oldRect.localPosition;
                        newTextObject.transform.localRotation = oldRect.localRotation;
                        newTextObject.transform.localScale = oldRect.localScale;

                        TextMeshProUGUI newText = newTextObject.AddComponent<TextMeshProUGUI>();
                        newText.text = oldText.text;
                        // A new font asset is built for each sign from the old font.
                        newText.font = TMP_FontAsset.CreateFontAsset(oldText.font);
                        newText.fontSize = oldText.fontSize;
                        newText.color = oldText.color;
                        newText.alignment = TextAlignmentOptions.Center;

                        __instance.m_textWidget = newText;
                        UnityEngine.Object.Destroy(oldText.gameObject);
                    }
                }
            }

            /// <summary>
            /// Re-enables the sign component if it ends Awake disabled.
            /// </summary>
            private static void Postfix(Sign __instance)
            {
                if (!__instance.enabled)
                {
                    __instance.enabled = true;
                }
            }
        }
    }
}
