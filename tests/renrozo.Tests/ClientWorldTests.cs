/*
 * Checks the client patches that act on the world: wards and their decay, access inside another
 * player's ward, death and respawn, server portals, the anti-cheat checks, and tuning of players
 * and objects. Each test boots a client player through TestHost.ClientGame and moves time forward
 * with Frames, which runs 20 ms engine frames. Place builds a piece either through the local
 * player or by instantiating the prefab and setting a creator hash. Hit makes blunt damage
 * credited to the local player, and Logged reads the action of every JSON moderation log sent so
 * far.
 */
using HarmonyLib;
using renrozo.Patches;
using RenrozoHost;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace renrozo.Tests
{
    // The client jobs on wards, death, server portals, the anti-cheat and the gameplay tweaks: a client in the game's
    // main scene (behind the plugin's checks on ZNet.Awake and the handshake), its player spawned; others' pieces are
    // placed as the world holds them.
    public class ClientWorldTests
    {
        // The actions of the JSON moderation logs sent to the server.
        private static List<string> Logged()
        {
            // Unlike Sent in the client tests, this takes every sent call whose first parameter is
            // a JSON string, whatever its method or target.
            return ZRoutedRpc.instance.m_sent.Select(s => s.parameters.FirstOrDefault() as string).Where(j => j != null && j.StartsWith("{"))
                .Select(j => SimpleJson.SimpleJson.DeserializeObject<DbLog>(j).a).ToList();
        }

        private static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                // Each frame advances 0.02 s, so 50 frames make one second and 700 frames make 14
                // s.
                Engine.RunFrame(0.02f);
            }
        }

        // A piece placed by the local player, or by another (as the world holds it).
        private static T Place<T>(string prefab, Vector3 at, string creator = null) where T : Component
        {
            GameObject go;
            if (creator == null)
            {
                Player.m_localPlayer.PlacePiece(ZNetScene.instance.GetPrefab(prefab).GetComponent<Piece>(), at, Quaternion.identity);
                // The clone is found by name and exact position, so two pieces of one prefab
                // placed at different points are told apart.
                go = ZNetScene.instance.m_instances.Values.First(v => v.name == prefab + "(Clone)" && v.transform.position == at).gameObject;
            }
            else
            {
                go = Spawn(prefab, at);
                // The creator is stored as the stable hash of the name.
                go.GetComponent<Piece>().SetCreator(creator.GetStableHashCode());
            }
            // GetComponentInChildren also checks the root object, so it finds a component on the
            // piece itself or on one of its children.
            return go.GetComponentInChildren<T>();
        }

        private static GameObject Spawn(string prefab, Vector3 at)
        {
            return Object.Instantiate(ZNetScene.instance.GetPrefab(prefab), at, Quaternion.identity);
        }

        private static HitData Hit(float damage, HitData.HitType type = HitData.HitType.EnemyHit)
        {
            // The hit lands two units in front of the player and names the local player as the
            // attacker.
            var hit = new HitData { m_point = Player.m_localPlayer.transform.position + Vector3.forward * 2f, m_attacker = Player.m_localPlayer.GetZDOID(), m_hitType = type };
            hit.m_damage.m_blunt = damage;
            return hit;
        }

        [Fact]
        public void WardRangeToggleFloamRechargeAndDecay()
        {
            Player player = TestHost.ClientGame("Bjorn");
            var ward = Place<PrivateArea>("guard_stone", Vector3.forward * 2f);
            // A standard ward has radius 25, and the admin ward has radius 100.
            Assert.Equal(25f, ward.m_radius);
            Assert.Equal(100f, Place<PrivateArea>("renrozo_ward_admin", Vector3.forward * 4f).m_radius);
            Frames(1);
            ward.Interact(player, false, false);
            Assert.True(ward.IsEnabled());
            // Once enabled, the hover text ends with the time left before decay and the floam
            // hint.
            Assert.Matches(@"\[<color=purple><b>.+</b></color>\] until decay\r?\nuse floam on this ward to recharge it$", ward.GetHoverText());

            // The decay timer is set 9.9 days back, still inside 10 days. Recharging uses 10
            // floam, leaving 2 of the 12 given.
            ward.m_nview.GetZDO().Set("decaytimer", DateTime.Now.AddDays(-9.9).Ticks);
            Assert.True(ward.UseItem(player, TestHost.Give(player, "Floam", 12)));
            Assert.Equal(2, player.GetInventory().CountItems("Floam"));
            Assert.Equal("the ward is recharged", MessageHud.instance.m_shown.Last().text);
            Frames(100);
            Assert.True(ward.IsEnabled());

            // The decay timer is set 10.01 days back, just past 10 days, and the ward turns off
            // within 50 frames, one second.
            ward.m_nview.GetZDO().Set("decaytimer", DateTime.Now.AddDays(-10.01).Ticks);
            Frames(50);
            Assert.False(ward.IsEnabled());
            // Both placed wards log "new ward", and the decay then logs its deactivation.
            Assert.Equal(new[] { "new ward", "new ward", "ward timer deactivate!" }, Logged().Where(a => a.Contains("ward")));
        }

        // Inside another's enabled ward: an admin has access (damage, item stands, containers, toggling); others
        // are refused, and damage to chests and wards is logged either way. The permitted toggle a ward too.
        [Theory]
        [InlineData("Bjorn", false)]
        [InlineData("Staff 03", true)]
        public void WardAccess(string name, bool admin)
        {
            Player player = TestHost.ClientGame(name);
            Vector3 at = Vector3.forward * 2f;
            var ward = Place<PrivateArea>("guard_stone", at, "Astrid");
            ward.SetEnabled(true);
            var chest = Place<WearNTear>("piece_chest_private", at, "Astrid");
            var stand = Place<ItemStand>("itemstand", at, "Astrid");
            stand.m_nview.GetZDO().Set("item", "SwordBronze");
            // A bare destructible parented to the scene, standing inside the ward.
            var rock = new GameObject("rock");
            rock.transform.position = at;
            rock.transform.SetParent(Host.s_scene.transform);
            rock.AddComponent<Destructible>();

            Assert.Equal(admin, PrivateArea.CheckAccess(at));
            chest.Damage(Hit(10f));
            // A 10-point hit takes the chest from 100 to 90 for an admin; for anyone else its
            // health stays at 100. The damage is logged either way.
            Assert.Equal(admin ? 90f : 100f, chest.m_nview.GetZDO().GetFloat("health", 100f));
            Assert.Equal(new[] { "damaged" }, Logged().Where(a => a == "damaged"));
            rock.GetComponent<Destructible>().Damage(Hit(10f));
            // A destroyed Unity object compares equal to null, so !rock is true only once the hit
            // has removed it.
            Assert.Equal(admin, !rock);
            Assert.Equal(admin, stand.Interact(player, false, false));
            Assert.Equal(admin, chest.GetComponent<Container>().CheckAccess(player.GetPlayerID()));
            // This first interaction turns the ward off only for an admin.
            ward.Interact(player, false, false);
            Assert.Equal(!admin, ward.IsEnabled());
            if (!admin)
            {
                // For others, the ward is turned off in code, so that the next interaction adds
                // them to its permitted list.
                ward.SetEnabled(false);
                ward.Interact(player, false, false); // a disabled ward: the player is added to its permitted
            }
            ward.Interact(player, false, false);
            Assert.True(ward.IsEnabled()); // toggled by the admin, or by the permitted
        }

        [Fact]
        public void DeathWearsArmour_Tombstone_RespawnAtTheDeathPointWoundedAndPanicked()
        {
            Player player = TestHost.ClientGame("Bjorn");
            // The death point that the respawn is expected to return to.
            player.transform.position = new Vector3(30f, 0f, 40f);
            ItemDrop.ItemData armour = TestHost.Give(player, "ArmorLeatherChest");
            armour.m_durability = 500f;
            player.EquipItem(armour);
            player.Damage(Hit(40f));
            Assert.False(player.IsDead()); // base health 50
            player.Damage(Hit(40f, HitData.HitType.Fall));

            // The death wears 100 off the armour's durability: 500 becomes 400.
            Assert.Equal(400f, armour.m_durability);
            Assert.Equal(new[] { 1f, 1f }, new[] { PlayerStatType.Deaths, PlayerStatType.DeathByFall }.Select(s => Game.instance.GetPlayerProfile().m_playerStats[s]));
            Assert.Equal(Minimap.PinType.Death, Minimap.instance.m_pins.Single().m_type);
            TombStone tomb = Object.FindObjectOfType<TombStone>();
            // The tombstone holds only the armour.
            Assert.Equal(armour, tomb.GetComponent<Container>().GetInventory().GetAllItems().Single());
            Assert.Equal("Mine", tomb.m_worldText.text);
            Assert.Equal("dont touch", tomb.GetHoverText());
            Assert.Null(tomb.m_lootStatusEffect);

            // 700 frames are 14 s, short of the 15 s wait. Sixty more frames bring the total to
            // 15.2 s.
            Frames(700);
            Assert.Same(player, Player.m_localPlayer); // the respawn waits 15 s
            Frames(60);
            Player spawned = Player.m_localPlayer;
            Assert.Equal(new Vector3(30f, 0f, 40f), spawned.transform.position);
            Assert.Equal(new[] { "Panic", "Wounded" }, spawned.m_seman.m_statusEffects.Select(se => se.name));
            // The wound's timer is checked against a range rather than a single value.
            Assert.InRange(spawned.m_seman.GetStatusEffect("Wounded".GetStableHashCode()).m_time, 15f, 16.5f);
        }

        // A death while wounded counts; the second in a row sends the respawn to the far spawn point, cuts
        // consumable stacks and spares the wounds.
        [Fact]
        public void DeathCounter()
        {
            TestHost.ClientGame("Bjorn");
            // Trace: the first death is unwounded and respawns at the death point wounded. The
            // second, while wounded, counts once and still respawns there. The third, again while
            // wounded, is the second in a row, so it respawns at the far point without the wound.
            for (int death = 1; death <= 3; death++)
            {
                Player.m_localPlayer.transform.position = new Vector3(death, 0f, 0f);
                TestHost.Give(Player.m_localPlayer, "Raspberry", 20);
                Player.m_localPlayer.Damage(Hit(100f));
                Frames(760);
                Assert.Equal(death < 3 ? new Vector3(death, 0f, 0f) : new Vector3(4700f, 40f, -4700f), Player.m_localPlayer.transform.position);
                Assert.Equal(death < 3, Player.m_localPlayer.m_seman.GetStatusEffect("Wounded".GetStableHashCode()) != null);
            }
            // One tombstone for each death, each holding the 20 raspberries given before it.
            int[] stacks = Object.FindObjectsOfType<TombStone>().Select(t => t.GetComponent<Container>().GetInventory().GetAllItems().Single().m_stack).ToArray();
            Assert.Equal(new[] { 20, 20 }, stacks.Take(2));
            // Only the first two stacks are fixed at 20; the third may be 1 or 20.
            Assert.Contains(stacks[2], new[] { 1, 20 });
        }

        private static string ServerToJoin
        {
            // Reads the plugin's static servertojoin field by type name through Harmony's
            // Traverse; the setter lets a test clear it.
            get => Traverse.CreateWithType("renrozo.Patches.TeleportPatches").Field<string>("servertojoin").Value;
            set => Traverse.CreateWithType("renrozo.Patches.TeleportPatches").Field<string>("servertojoin").Value = value;
        }

        [Fact]
        public void ServerPortalLogsOutAndTheMainMenuJoinsItsServer()
        {
            Player player = TestHost.ClientGame("Bjorn");
            var portal = Place<TeleportWorld>("portal_wood", Vector3.forward * 2f);
            Assert.True(portal.Interact(player, false, false));
            // Interacting opens the tag input with the portal's topic and a 50-character limit.
            Assert.Equal(("$piece_portal_tag", 50), (TextInput.instance.m_topic, TextInput.instance.m_charLimit));
            TextInput.instance.setText("server|192.0.2.7:2457");
            TestHost.Give(player, "CopperOre"); // teleports anyway
            // A tag of the form server|host:port makes the teleport shut the game down.
            portal.Teleport(player);
            Assert.True(Game.instance.m_shuttingDown);
            Assert.Equal(new Vector3(-2f, 0f, -2f), player.transform.position);

            // A fresh client boot, after which the main menu is expected to join the stored
            // server.
            TestHost.Client();
            // Polls up to 100 times, 20 ms apart with one frame each, for about two seconds until
            // the menu's join server is set.
            for (int i = 0; i < 100 && FejdStartup.instance.m_joinServer == null; i++)
            {
                Thread.Sleep(20);
                Frames(1);
            }
            Assert.Equal("192.0.2.7:2457", FejdStartup.instance.m_joinServer.ToString());
            // The stored server is cleared once the menu has used it.
            Assert.Equal("", ServerToJoin);
        }

        /// <summary>
        /// A host with no port, or with a port that is not a number, gets 2456. Another prefix
        /// works too when a host follows it. A bare tag joins nothing, and the game keeps running.
        /// </summary>
        [Theory]
        [InlineData("server|192.0.2.7", "192.0.2.7:2456")]
        [InlineData("server|192.0.2.7:2458", "192.0.2.7:2458")]
        [InlineData("server|fjord.example:abc", "fjord.example:2456")] // no number: the default port
        [InlineData("myserver|192.0.2.7|b", "192.0.2.7:2456")]
        [InlineData("server", "")]
        public void PortalTag(string tag, string join)
        {
            Player player = TestHost.ClientGame("Bjorn");
            var portal = Place<TeleportWorld>("portal_wood", Vector3.forward * 2f);
            portal.SetText(tag);
            try
            {
                portal.Teleport(player);
                Assert.Equal(join, ServerToJoin);
                Assert.Equal(join != "", Game.instance.m_shuttingDown);
            }
            finally
            {
                // Cleared in finally so that a failed case cannot leave a server to join for the
                // next test.
                ServerToJoin = "";
            }
        }

        // Other players' huds show to admins only, the rest's within 10 m; cheats, building inside and high instance
        // counts, pings or low quality are for admins only.
        [Theory]
        [InlineData("Bjorn", false)]
        [InlineData("Admin", true)]
        public void AntiCheatKicksCheatsAndHudsForAdminsOnly(string name, bool admin)
        {
            Player player = TestHost.ClientGame(name);
            // Greylings at 9 and 11 units away: only the nearer one is within 10 m.
            var near = Spawn("Greyling", Vector3.forward * 9f).GetComponent<Character>();
            Spawn("Greyling", Vector3.forward * 11f);
            // Another player right in front, whose hud only an admin sees.
            var other = Spawn("Player", Vector3.forward).GetComponent<Character>();
            var boss = Spawn("Eikthyr", Vector3.forward * 90f).GetComponent<Character>();
            Frames(1);
            Assert.Equal(admin ? new[] { near, other } : new[] { near }, Object.FindObjectOfType<EnemyHud>().m_huds);
            player.transform.position = Vector3.forward * 45f; // the boss sees the player (bosses show when alerted)
            Frames(2);
            Assert.Equal(new[] { boss }, Object.FindObjectOfType<EnemyHud>().m_huds);

            Chat.instance.m_input.text = "/god";
            Chat.instance.InputText();
            // God mode, and placing a piece while standing at height 4000, work only for an admin.
            Assert.Equal(admin, player.m_godMode);
            player.transform.position = new Vector3(0f, 4000f, 0f);
            Assert.Equal(admin, player.PlacePiece(ZNetScene.instance.GetPrefab("sign").GetComponent<Piece>(), Vector3.zero, Quaternion.identity));

            var socket = (HostSocket)Host.s_server.m_socket;
            (socket.m_ping, socket.m_quality) = (700, 0.3f);
            for (int i = 0; i < 15001; i++)
            {
                Object.Instantiate(ZNetScene.instance.GetPrefab("Haldor"), Host.s_scene.transform);
            }
            DateTime due = DateTime.Now.AddSeconds(-301);
            ClientPatches.checkcheattime = due; // the tasklist check is due: cmd.exe fails here, the rest is skipped
            // 19.99 s plus two 0.02 s frames comes to 20.03 s, within the frames in which the
            // check is expected to run.
            ClientPatches.cheattimer = 19.99f;
            Frames(2);
            // The due time is left as it was and nobody is kicked.
            Assert.Equal(due, ClientPatches.checkcheattime);
            Assert.False(Game.instance.m_shuttingDown);

            ClientPatches.checkcheattime = DateTime.Now; // as right after the game's tasklist check
            ClientPatches.cheattimer = 19.99f;
            Frames(2);
            Assert.Equal("RENROZO WARNING: INSTANCE COUNT OVER 11k!", MessageHud.instance.m_shown.Last().text);
            Assert.Equal(!admin, Game.instance.m_shuttingDown);
            // Non-admins are kicked and logged for instance count, ping and quality, in that
            // order; admins only get the warning.
            Assert.Equal(admin ? new string[0] : new[] { "instance count kicked", "ping kicked", "quality kicked" }, Logged().Where(a => a.EndsWith("kicked")));
        }

        [Fact]
        public void PlayerAndWorldTweaks()
        {
            Player player = TestHost.ClientGame("Bjorn");
            ZNet.instance.SetNetTime(1500.0); // midday, when the game lets nobody sleep
            Assert.True(EnvMan.instance.CanSleep());
            // The day lasts 3600 s.
            Assert.Equal(3600L, EnvMan.instance.m_dayLengthSec);
            Assert.Equal(0.5f, EnvMan.instance.GetCurrentEnvironment().m_windMax);
            Assert.False(Game.instance.m_firstSpawn);
            Assert.StartsWith("Violent storms", TextViewer.instance.m_text);
            Assert.True(player.HaveSeenTutorial("temple1"));
            TestHost.Give(player, "CopperOre");
            // Carrying ore still allows teleporting.
            Assert.True(player.IsTeleportable());
            TestHost.Give(player, "SwordBronze").m_durability = 10f;
            // The damaged sword does not count as a repairable item.
            Assert.False(Traverse.Create(InventoryGui.instance).Method("HaveRepairableItems").GetValue<bool>());
            player.ConsumeItem(player.GetInventory(), TestHost.Give(player, "Raspberry"));
            // Eating one raspberry brings max health to 58, 8 above the base 50.
            Assert.Equal((50f, 1f, 58f), (player.m_baseHP, player.m_hardDeathCooldown, player.GetMaxHealth()));

            // PvP is turned off here, yet after one frame it is on again and the toggle shows it.
            player.SetPVP(false);
            player.m_seman.AddStatusEffect("Poozy".GetStableHashCode());
            player.m_seman.AddStatusEffect("Wounded".GetStableHashCode());
            Frames(1);
            Assert.True(player.IsPVPEnabled() && InventoryGui.instance.m_pvp.isOn);
            Assert.Equal(20f, player.m_swimDepth);
            // With the two effects added, the camera's vignette is on at intensity 0.6.
            var vignette = GameCamera.instance.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().m_Vignette.model;
            Assert.Equal((true, 0.6f), (vignette.enabled, vignette.m_Settings.intensity));

            ClientPatches.checkcheattime = DateTime.Now; // as right after the game's tasklist check (which fails here)
            TestHost.Client();
            var servers = new List<ServerStatus>();
            ZSteamMatchmaking.instance.GetServers(servers);
            // The server list holds one entry, written as its name, join address and player count.
            Assert.Equal("RENROZO Season 10 203.0.113.10:2456 69", string.Join(" ", servers.Select(s => s.m_joinData.m_serverName + " " + s.m_joinData + " " + s.m_playerCount)));
        }

        [Fact]
        public void ObjectTweaks()
        {
            Player player = TestHost.ClientGame("Bjorn");
            // A raft far out at sea. After 150 frames, 3 s, its health lies between 97 and 99.
            var raft = Place<Ship>("Raft", new Vector3(100f, 0f, -100f)); // in the ocean
            Assert.Equal(100f, raft.m_minWaterImpactForce);
            Frames(150);
            Assert.InRange(raft.m_nview.GetZDO().GetFloat("health", 0f), 97f, 99f);
            // The containers are placed one unit apart along x, and each size reads as width x
            // height.
            var sizes = new[] { "piece_chest_wood", "piece_chest_private", "Cart", "VikingShip" }.Select((p, i) => Place<Container>(p, new Vector3(i, 0f, 0f))).Select(c => c.m_width + "x" + c.m_height);
            Assert.Equal(new[] { "5x4", "5x3", "6x4", "6x4" }, sizes);

            var fire = Place<Fireplace>("fire_pit", Vector3.forward * 8f);
            Assert.Equal(15f, fire.m_secPerFuel);
            var table = Place<MapTable>("piece_cartographytable", Vector3.forward * 5f);
            // Neither switch of the map table can be used.
            Assert.False(table.m_readSwitch.Interact(player, false, false) || table.m_writeSwitch.Interact(player, false, false));
            Assert.IsType<TMPro.TextMeshProUGUI>(Place<Sign>("sign", Vector3.forward * 3f).m_textWidget);
            GameObject trader = Spawn("Haldor", Vector3.zero);
            var fish = Spawn("Fish1", Vector3.zero).GetComponent<Fish>();
            Assert.Equal(20f, Spawn("FishingFloat", Vector3.zero).GetComponent<FishingFloat>().m_range);
            // 800 frames are 16 s; by then the fire is expected to be gone and the trader
            // deactivated.
            Frames(800);
            Assert.False(fire); // burnt out: removed
            Assert.False(trader.activeSelf);
            Assert.Equal(0.8f, fish.m_baseHookChance);
            // Interacting with the fish puts it into the inventory.
            Assert.True(fish.Interact(player, false, false));
            Assert.Equal(1, player.GetInventory().CountItems("$animal_fish1"));
        }
    }
}
