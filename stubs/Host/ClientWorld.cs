// The start example's client in the game, its world: the objects that wards, death, portals, the anti-cheat and
// the gameplay tweaks meet, and the player's input for them (the README lists the commands).
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace RenrozoHost
{
    public static partial class Host
    {
        // The vanilla objects these jobs meet, where the game's data has none of that name; the ground: meadows, and
        // ocean east of x 0 and south of z 0.
        private static void AddWorldPrefabs()
        {
            Item("Floam", "Floam", ItemDrop.ItemData.ItemType.Consumable);
            Item("CopperOre", "$item_copperore", ItemDrop.ItemData.ItemType.Material).GetComponent<ItemDrop>().m_itemData.m_shared.m_teleportable = false;
            Player player = Game.instance.m_playerPrefab.GetComponent<Player>();
            if (!player.m_tombstone)
            {
                player.m_tombstone = Prefab("Player_tombstone", typeof(ZNetView), typeof(Container), typeof(TombStone));
                player.m_tombstone.GetComponent<TombStone>().m_worldText = Child(player.m_tombstone, "text").AddComponent<TextMeshProUGUI>();
            }
            Spawnable(Game.instance.m_playerPrefab);
            GameObject sign = ZNetScene.instance.GetPrefab("sign");
            if (sign && !Utils.FindChild(sign.transform, "Text"))
            {
                Child(sign, "Text").AddComponent<Text>().font = new Font { name = "AveriaSerifLibre-Bold" };
            }
            Piece("fire_pit", "$piece_firepit", typeof(Fireplace));
            Piece("itemstand", "$piece_itemstand", typeof(ItemStand));
            GameObject chest = Piece("piece_chest_private", "$piece_chestprivate", typeof(Container));
            if (chest)
            {
                chest.GetComponent<Container>().m_privacy = Container.PrivacySetting.Private;
            }
            GameObject ship = Piece("VikingShip", "$ship_longship", typeof(Ship));
            if (ship)
            {
                Child(ship, "storage").AddComponent<Container>();
            }
            GameObject table = Piece("piece_cartographytable", "$piece_cartographytable", typeof(MapTable));
            if (table)
            {
                table.GetComponent<MapTable>().m_readSwitch = Child(table, "read").AddComponent<Switch>();
                table.GetComponent<MapTable>().m_writeSwitch = Child(table, "write").AddComponent<Switch>();
            }
            Spawnable(Prefab("Haldor", typeof(ZNetView), typeof(Trader)));
            Spawnable(Prefab("Fish1", typeof(ZNetView), typeof(ItemDrop), typeof(Fish))).GetComponent<ItemDrop>().m_itemData.m_shared.m_name = "$animal_fish1";
            Spawnable(Prefab("FishingFloat", typeof(ZNetView), typeof(FishingFloat)));
            Spawnable(Prefab("Greyling", typeof(ZNetView), typeof(BaseAI), typeof(Character)));
            Spawnable(Prefab("Eikthyr", typeof(ZNetView), typeof(BaseAI), typeof(Character))).GetComponent<Character>().m_boss = true;
            var ground = Child(s_scene, "ground").AddComponent<Heightmap>();
            ground.m_width = 20000;
            ground.m_cornerBiomes = new[] { Heightmap.Biome.Meadows, Heightmap.Biome.Ocean, Heightmap.Biome.Meadows, Heightmap.Biome.Meadows };
        }

        private static GameObject Spawnable(GameObject prefab)
        {
            ZNetScene.instance.m_namedPrefabs[prefab.name.GetStableHashCode()] = ZNetScene.instance.GetPrefab(prefab.name) ?? prefab;
            return ZNetScene.instance.GetPrefab(prefab.name);
        }

        // The player's input for these jobs; false for what is none of it.
        private static bool WorldInput(string command, string[] a, Player player)
        {
            Vector3 ahead = player ? player.transform.position + player.transform.forward * 2f : Vector3.zero;
            switch (command)
            {
                case "hurt":
                    var hit = new HitData { m_point = player.transform.position, m_hitType = a.Length > 1 ? (HitData.HitType)Enum.Parse(typeof(HitData.HitType), a[1], true) : HitData.HitType.Undefined };
                    hit.m_damage.m_blunt = float.Parse(a[0], CultureInfo.InvariantCulture);
                    player.Damage(hit);
                    break;
                case "placed": // a piece that another player placed before (a ward: enabled, its timer set that many days ago)
                    GameObject placed = Object.Instantiate(ZNetScene.instance.GetPrefab(a[0]), ahead, Quaternion.identity);
                    placed.GetComponent<Piece>().SetCreator(a[1].GetStableHashCode());
                    placed.GetComponent<ZNetView>().GetZDO().Set("creatorName", a[1]);
                    if (placed.TryGetComponent(out PrivateArea area))
                    {
                        area.m_nview.GetZDO().Set("decaytimer", DateTime.Now.AddDays(-double.Parse(a.Length > 2 ? a[2] : "0", CultureInfo.InvariantCulture)).Ticks);
                        area.SetEnabled(true);
                    }
                    break;
                case "offer":
                    Nearest(a[0]).GetComponent<PrivateArea>().UseItem(player, Held(a[1]));
                    break;
                case "enter":
                    Nearest(a[0]).GetComponent<TeleportWorld>().Teleport(player);
                    break;
                case "goto":
                    player.transform.position = new Vector3(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture));
                    break;
                case "spawn":
                    for (int i = 0; i < (a.Length > 1 ? int.Parse(a[1]) : 1); i++)
                    {
                        Object.Instantiate(ZNetScene.instance.GetPrefab(a[0]), player.transform.position + player.transform.forward * (a.Length > 2 ? float.Parse(a[2], CultureInfo.InvariantCulture) : 2f), Quaternion.identity);
                    }
                    break;
                case "wait": // in real time, at the game's 50 frames a second
                    for (int i = 0; i < float.Parse(a[0], CultureInfo.InvariantCulture) * 50f; i++)
                    {
                        Engine.RunFrame(0.02f);
                        Thread.Sleep(20);
                    }
                    break;
                case "time": // the server's time of day, in seconds
                    ZNet.instance.SetNetTime(double.Parse(a[0], CultureInfo.InvariantCulture));
                    break;
                case "net":
                    ((HostSocket)s_server.m_socket).m_ping = int.Parse(a[0]);
                    ((HostSocket)s_server.m_socket).m_quality = float.Parse(a[1], CultureInfo.InvariantCulture);
                    break;
                case "servers": // the main menu's server list
                    var servers = new List<ServerStatus>();
                    ZSteamMatchmaking.instance.GetServers(servers);
                    servers.ForEach(s => Console.WriteLine("[server list] " + s.m_joinData.m_serverName + " " + s.m_joinData + " players " + s.m_playerCount));
                    break;
                case "look":
                    if (a[0].Length > 0)
                    {
                        Look(Nearest(a[0]));
                    }
                    else
                    {
                        Look(player);
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        // A logout ends the game: the main menu (the start scene) loads.
        private static void ToMainMenuAfterLogout()
        {
            if (s_scene.TryGetComponent(out Game game) && game.m_shuttingDown)
            {
                Object.Destroy(s_scene);
                BootClient();
                Console.WriteLine("[host] logged out: the main menu loads");
            }
        }

        // What the game shows of the nearest object of a prefab, or of the player and the world.
        private static void Look(Player player)
        {
            player.GetTotalFoodValue(out float hp, out float stamina, out float eitr);
            PostProcessingBehaviour post = GameCamera.instance.GetComponent<PostProcessingBehaviour>();
            EnvSetup env = EnvMan.instance.GetCurrentEnvironment();
            Console.WriteLine("[host] world: day length " + EnvMan.instance.m_dayLengthSec + " s, can sleep " + EnvMan.instance.CanSleep() + ", wind " + env.m_windMin + "-" + env.m_windMax + ", objects " + ZNetScene.instance.NrOfInstances() + ", stats " + string.Join(" ", Game.instance.GetPlayerProfile().m_playerStats.Select(s => s.Key + " " + s.Value)) + ", death pins " + Minimap.instance.m_pins.Count(p => p.m_type == Minimap.PinType.Death) + ", huds shown: " + string.Join(" ", Object.FindObjectOfType<EnemyHud>().m_huds.Select(c => c.name)));
            Console.WriteLine("[host] player: health " + player.GetHealth() + "/" + player.GetMaxHealth() + " (base " + player.m_baseHP + ", food stamina " + stamina + "), pvp " + player.IsPVPEnabled() + ", swim depth " + player.m_swimDepth + ", vignette " + post.m_Vignette.model.enabled + " " + post.m_Vignette.model.m_Settings.intensity
                + ", tutorial seen " + player.HaveSeenTutorial("temple1") + ", inventory teleportable " + player.IsTeleportable() + ", repairable items " + Traverse.Create(InventoryGui.instance).Method("HaveRepairableItems").GetValue<bool>());
        }

        private static void Look(GameObject go)
        {
            var seen = new List<string> { go.name + (go.activeSelf ? "" : " (inactive)") };
            if (go.TryGetComponent(out PrivateArea area))
            {
                seen.Add("radius " + area.m_radius + ", enabled " + area.IsEnabled() + ", hover: " + area.GetHoverText().Replace("\n", " / "));
            }
            if (go.TryGetComponent(out WearNTear wnt))
            {
                seen.Add("health " + wnt.m_nview.GetZDO().GetFloat("health", wnt.m_health));
            }
            foreach (Container c in go.GetComponentsInChildren<Container>())
            {
                seen.Add("container " + c.m_width + "x" + c.m_height + (InventoryGui.instance.m_currentContainer == c ? " (open)" : "") + ": " + string.Join(", ", c.GetInventory().GetAllItems().Select(i => i.m_shared.m_name + " x" + i.m_stack + " " + i.m_durability + "/" + i.m_shared.m_maxDurability)));
            }
            if (go.TryGetComponent(out Fireplace fire))
            {
                seen.Add("fuel " + fire.m_nview.GetZDO().GetFloat("fuel", 0f) + ", " + fire.m_secPerFuel + " s a fuel");
            }
            if (go.TryGetComponent(out Ship ship))
            {
                seen.Add("min water impact force " + ship.m_minWaterImpactForce + ", in " + Heightmap.FindBiome(go.transform.position));
            }
            if (go.TryGetComponent(out TombStone tomb))
            {
                seen.Add("text \"" + tomb.m_worldText.text + "\", hover \"" + tomb.GetHoverText() + "\", loot effect " + (tomb.m_lootStatusEffect ? tomb.m_lootStatusEffect.name : "none"));
            }
            if (go.TryGetComponent(out Sign sign))
            {
                seen.Add("text widget " + sign.m_textWidget?.GetType().Name);
            }
            if (go.TryGetComponent(out Fish fish))
            {
                seen.Add("hook chance " + fish.m_baseHookChance);
            }
            if (go.TryGetComponent(out FishingFloat fishingFloat))
            {
                seen.Add("range " + fishingFloat.m_range);
            }
            Console.WriteLine("[host] " + string.Join(", ", seen));
        }
    }

    public partial class HostSocket
    {
        public int m_ping = 40;
        public float m_quality = 1f;
    }
}
