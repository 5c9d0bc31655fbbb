// The start example's client in the game: the screens and prefabs the game has in play, the connection to a
// server that the host plays, the player's spawn, and a player's input read a line at a time.
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace RenrozoHost
{
    public static partial class Host
    {
        public const long ServerID = 4242L;
        public static GameObject s_prefabs;
        public static ZNetPeer s_server;
        private static int s_sent, s_chat, s_hud;
        private static string s_shownText;

        // The screens of the game's main scene, built before it wakes (the plugin's Awake patches read them).
        private static void AddClientScene(GameObject scene)
        {
            var chat = Child(scene, "Chat").AddComponent<Chat>();
            chat.m_input = chat.gameObject.AddComponent<GuiInputField>();
            chat.m_chatWindow = chat.gameObject.AddComponent<RectTransform>();
            Child(chat.gameObject, "Text").AddComponent<Text>();
            Minimap map = Child(scene, "Minimap").AddComponent<Minimap>();
            map.m_smallRoot = Child(map.gameObject, "small");
            map.m_smallRoot.AddComponent<Image>();
            Child(scene, "MessageHud").AddComponent<MessageHud>();
            Child(scene, "TextViewer").AddComponent<TextViewer>();
            Child(scene, "TextInput").AddComponent<TextInput>();
            Child(scene, "EnemyHud").AddComponent<EnemyHud>();
            InventoryGui gui = Child(scene, "InventoryGui").AddComponent<InventoryGui>();
            gui.m_pvp = gui.gameObject.AddComponent<Toggle>();
            GameObject camera = Child(scene, "GameCamera");
            camera.AddComponent<GameCamera>();
            camera.AddComponent<PostProcessingBehaviour>();
            if (!s_prefabs)
            {
                s_prefabs = new GameObject("client prefabs");
                s_prefabs.SetActive(false);
            }
            GameObject player = Prefab("Player", typeof(ZNetView), typeof(Animator), typeof(ZSyncAnimation), typeof(Skills), typeof(Talker), typeof(Player));
            player.GetComponent<Skills>().m_skills = Enum.GetValues(typeof(Skills.SkillType)).Cast<Skills.SkillType>().Select(s => new Skills.SkillDef { m_skill = s }).ToList();
            scene.GetComponent<Game>().m_playerPrefab = player;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        private static GameObject Prefab(string name, params Type[] components)
        {
            Transform have = s_prefabs.transform.Find(name);
            if (have != null)
            {
                return have.gameObject;
            }
            GameObject go = Child(s_prefabs, name);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        // The vanilla items and pieces that the client jobs use, where the game's data has none of that name (made
        // once, then registered with each boot's ZNetScene and ObjectDB).
        private static void AddClientPrefabs()
        {
            GameObject sword = Item("SwordBronze", "$item_sword_bronze", ItemDrop.ItemData.ItemType.OneHandedWeapon);
            Item("Bandage", "Bandage", ItemDrop.ItemData.ItemType.Consumable);
            GameObject key = Item("CryptKey", "$item_cryptkey", ItemDrop.ItemData.ItemType.Utility);
            GameObject bronze = Item("Bronze", "$item_bronze", ItemDrop.ItemData.ItemType.Material);
            GameObject wood = Item("Wood", "$item_wood", ItemDrop.ItemData.ItemType.Material);
            if (!ObjectDB.instance.m_recipes.Exists(r => r.m_item && r.m_item.name == "SwordBronze"))
            {
                Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
                recipe.name = "Recipe_SwordBronze";
                recipe.m_item = sword.GetComponent<ItemDrop>();
                recipe.m_resources = new[] { new Piece.Requirement { m_resItem = bronze.GetComponent<ItemDrop>(), m_amount = 8 }, new Piece.Requirement { m_resItem = wood.GetComponent<ItemDrop>(), m_amount = 2 } };
                ObjectDB.instance.m_recipes.Add(recipe);
            }
            GameObject raft = Piece("Raft", "$ship_raft", typeof(Ship));
            if (raft)
            {
                Child(raft, "rudder").AddComponent<ShipControlls>();
            }
            Piece("sign", "$piece_sign", typeof(Sign));
            Piece("portal_wood", "$piece_portal", typeof(TeleportWorld));
            Piece("guard_stone", "$piece_guardstone", typeof(PrivateArea));
            Piece("piece_chest_wood", "$piece_chestwood", typeof(Container));
            GameObject cart = Piece("Cart", "$tool_cart", typeof(Vagon), typeof(Container));
            if (cart)
            {
                cart.GetComponent<Container>().m_wagon = cart.GetComponent<Vagon>();
            }
            GameObject incinerator = Piece("incinerator", "$piece_incinerator", typeof(Incinerator), typeof(Container));
            if (incinerator)
            {
                incinerator.GetComponent<Incinerator>().m_container = incinerator.GetComponent<Container>();
                incinerator.GetComponent<Incinerator>().m_incinerateSwitch = Child(incinerator, "lever").AddComponent<Switch>();
            }
            GameObject gate = Piece("sunken_crypt_gate", "$piece_cryptgate", typeof(Door));
            if (gate)
            {
                gate.GetComponent<Door>().m_keyItem = ObjectDB.instance.GetItemPrefab("CryptKey").GetComponent<ItemDrop>();
            }
            Piece("wood_door", "$piece_wooddoor", typeof(Door));
        }

        private static GameObject Item(string name, string itemName, ItemDrop.ItemData.ItemType type)
        {
            GameObject have = ObjectDB.instance.GetItemPrefab(name);
            if (have)
            {
                return have;
            }
            GameObject go = Prefab(name, typeof(ItemDrop));
            ItemDrop.ItemData.SharedData shared = go.GetComponent<ItemDrop>().m_itemData.m_shared;
            shared.m_name = itemName;
            shared.m_itemType = type;
            shared.m_maxStackSize = type == ItemDrop.ItemData.ItemType.Material || type == ItemDrop.ItemData.ItemType.Consumable ? 50 : 1;
            ObjectDB.instance.m_items.Add(go);
            return go;
        }

        private static GameObject Piece(string name, string pieceName, params Type[] components)
        {
            if (ZNetScene.instance.GetPrefab(name))
            {
                return null;
            }
            bool made = s_prefabs.transform.Find(name) == null;
            GameObject go = Prefab(name, new[] { typeof(ZNetView), typeof(WearNTear), typeof(Piece) }.Concat(components).ToArray());
            go.GetComponent<Piece>().m_name = pieceName;
            ZNetScene.instance.m_prefabs.Add(go);
            ZNetScene.instance.m_namedPrefabs[name.GetStableHashCode()] = go;
            return made ? go : null;
        }

        // The host plays the server: a connection past its handshake (the server has sent its peer info).
        public static void ConnectServer()
        {
            // No network is opened for this connection: ZNet is handed the new peer, and then the
            // server's peer info package (its id, the current version string and an empty string)
            // is passed straight to RPC_PeerInfo rather than arriving from a server over a socket.
            s_server = new ZNetPeer(new HostSocket("server.example"));
            ZNet.instance.OnNewConnection(s_server);
            var pkg = new ZPackage();
            pkg.Write(ServerID);
            pkg.Write(Version.GetVersionString());
            pkg.Write("");
            ZNet.instance.RPC_PeerInfo(s_server.m_rpc, pkg);
        }

        // The booted client connects and spawns its player (the game's first respawn) with that character's name.
        public static Player EnterGame(string name)
        {
            // What a previous game left in the world goes, as when the game loads its scene.
            foreach (ZNetView view in Object.FindObjectsOfType<ZNetView>().Where(v => v.gameObject.activeInHierarchy && v.transform.parent == null))
            {
                Object.Destroy(view.gameObject);
            }
            AddClientPrefabs();
            AddWorldPrefabs();
            Game.instance.GetPlayerProfile().m_playerName = name;
            ConnectServer();
            Game.instance.RequestRespawn(0f);
            Engine.RunFrame(0.02f);
            return Player.m_localPlayer;
        }

        // The client in the game: behind the plugin's checks (or, with --awake, through ZNet.Awake), connected,
        // the player spawned; then a player's input, a line at a time.
        public static void RunClientGame(string name, bool awake)
        {
            BootClientGame(!awake);
            Console.WriteLine("[host] methods the plugin patches: " + Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains("cyrera.renrozo")));
            EnterGame(name);
            Console.WriteLine("[host] " + Player.m_localPlayer.GetPlayerName() + " is in the game, connection " + ZNet.m_connectionStatus);
            Report();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "end")
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                try
                {
                    Input(line.Trim());
                }
                catch (Exception e)
                {
                    Console.WriteLine("[host] " + e.Message);
                }
                for (int i = 0; i < 5; i++)
                {
                    Engine.RunFrame(0.02f);
                }
                ToMainMenuAfterLogout();
                Report();
            }
        }

        // One line of the player's input (the README lists the commands).
        public static void Input(string line)
        {
            string[] w = line.Split(new[] { ' ' }, 2);
            string rest = w.Length > 1 ? w[1] : "";
            string[] a = rest.Split(' ');
            Player player = Player.m_localPlayer;
            switch (w[0])
            {
                case "chat":
                    Chat.instance.m_input.text = rest;
                    Chat.instance.InputText();
                    Chat.instance.m_input.text = "";
                    break;
                case "rpc":
                    ZRoutedRpc.instance.HandleRoutedRPC(ServerID, a[0], JsonArgs(rest.Substring(a[0].Length)));
                    break;
                case "hear":
                    Hear((Talker.Type)Enum.Parse(typeof(Talker.Type), a[0], true), float.Parse(a[1], CultureInfo.InvariantCulture), string.Join(" ", a.Skip(2)));
                    break;
                case "raise":
                    var skill = (Skills.SkillType)Enum.Parse(typeof(Skills.SkillType), a[0], true);
                    for (int i = 0; i < int.Parse(a[1]); i++)
                    {
                        player.RaiseSkill(skill, 1000f);
                    }
                    Console.WriteLine("[host] " + skill + " level " + player.GetComponent<Skills>().GetSkillLevel(skill));
                    break;
                case "give":
                    ItemDrop.ItemData item = ObjectDB.instance.GetItemPrefab(a[0]).GetComponent<ItemDrop>().m_itemData.Clone();
                    item.m_stack = a.Length > 1 ? int.Parse(a[1]) : 1;
                    item.m_durability = item.m_shared.m_maxDurability;
                    player.GetInventory().AddItem(item);
                    break;
                case "equip":
                    player.EquipItem(Held(rest));
                    break;
                case "unequip":
                    player.UnequipItem(Held(rest));
                    break;
                case "consume":
                    player.ConsumeItem(player.GetInventory(), Held(rest));
                    break;
                case "effect":
                    player.m_seman.AddStatusEffect(rest.GetStableHashCode(), true);
                    break;
                case "build":
                    Vector3 at = player.transform.position + player.transform.forward * (a.Length > 1 ? float.Parse(a[1], CultureInfo.InvariantCulture) : 2f);
                    player.PlacePiece(ZNetScene.instance.GetPrefab(a[0]).GetComponent<Piece>(), at, Quaternion.identity);
                    break;
                case "use":
                    GameObject used = a.Length > 1 ? Utils.FindChild(Nearest(a[0]).transform, a[1]).gameObject : Nearest(a[0]);
                    used.GetComponentsInChildren<Interactable>().First().Interact(player, false, false);
                    break;
                case "text":
                    TextInput.instance.setText(rest);
                    break;
                case "hit":
                    var hit = new HitData { m_point = Nearest(a[0]).transform.position, m_attacker = player.GetZDOID() };
                    hit.m_damage.m_blunt = float.Parse(a[1], CultureInfo.InvariantCulture);
                    Nearest(a[0]).GetComponent<IDestructible>().Damage(hit);
                    break;
                case "store":
                    ItemDrop.ItemData stored = Held(string.Join(" ", a.Skip(1)));
                    Nearest(a[0]).GetComponent<Container>().GetInventory().AddItem(stored.Clone());
                    player.GetInventory().RemoveItem(stored, stored.m_stack);
                    break;
                case "craft":
                    InventoryGui.instance.m_craftRecipe = ObjectDB.instance.m_recipes.First(r => r.m_item && r.m_item.name == a[0]);
                    InventoryGui.instance.OnCraftPressed();
                    break;
                case "intro":
                    player.SetIntro(true);
                    break;
                case "handshake":
                    ZNet.instance.RPC_ClientHandshake(s_server.m_rpc, false);
                    break;
                case "frames":
                    for (int i = 0; i < int.Parse(a[0]); i++)
                    {
                        Engine.RunFrame(0.02f);
                    }
                    break;
                case "status":
                    Status(player);
                    break;
                default:
                    if (!WorldInput(w[0], a, player))
                    {
                        Console.WriteLine("[host] unknown input: " + w[0]);
                    }
                    break;
            }
        }

        // An item the player carries, by prefab name or item name.
        private static ItemDrop.ItemData Held(string name)
        {
            GameObject prefab = ObjectDB.instance.GetItemPrefab(name);
            string itemName = prefab ? prefab.GetComponent<ItemDrop>().m_itemData.m_shared.m_name : name;
            return Player.m_localPlayer.GetInventory().GetAllItems().First(i => i.m_shared.m_name == itemName);
        }

        // The nearest placed piece of that prefab.
        private static GameObject Nearest(string prefab)
        {
            Vector3 me = Player.m_localPlayer.transform.position;
            return ZNetScene.instance.m_instances.Values.Where(v => v && v.gameObject.name == prefab + "(Clone)")
                .OrderBy(v => Vector3.Distance(v.transform.position, me)).First().gameObject;
        }

        // Another player at that distance says the text; a ping comes as the routed chat message it is.
        private static void Hear(Talker.Type type, float distance, string text)
        {
            Vector3 at = Player.m_localPlayer.transform.position + new Vector3(distance, 0f, 0f);
            var other = new UserInfo { Name = "Astrid" };
            if (type == Talker.Type.Ping)
            {
                ZRoutedRpc.instance.HandleRoutedRPC(777L, "ChatMessage", at, (int)type, other, text, "Steam_777");
                return;
            }
            var go = new GameObject("Astrid");
            go.transform.position = at;
            go.AddComponent<ZNetView>();
            go.AddComponent<Talker>();
            go.GetComponent<ZNetView>().InvokeRPC(ZNetView.Everybody, "Say", (int)type, other, text);
            Object.Destroy(go);
        }

        private static void Status(Player player)
        {
            Skills skills = player.GetComponent<Skills>();
            Console.WriteLine("[host] " + player.GetPlayerName() + " at " + player.transform.position + ", connection " + ZNet.m_connectionStatus + ", max carry weight " + player.GetMaxCarryWeight() + ", in bed pose " + player.m_zanim.m_animator.GetBool(ZSyncAnimation.GetHash("attach_bed")));
            Console.WriteLine("[host] skills: " + string.Join(", ", Enum.GetValues(typeof(Skills.SkillType)).Cast<Skills.SkillType>().Where(s => skills.GetSkillLevel(s) > 0f).Select(s => s + " " + skills.GetSkillLevel(s))));
            Console.WriteLine("[host] status effects: " + string.Join(", ", player.m_seman.m_statusEffects.Select(se => se.name + " " + se.m_time.ToString("F0", CultureInfo.InvariantCulture) + "/" + se.m_ttl.ToString("F0", CultureInfo.InvariantCulture) + " s")) + "; time since death " + player.m_timeSinceDeath.ToString("F0", CultureInfo.InvariantCulture) + " s");
            Console.WriteLine("[host] inventory: " + string.Join(", ", player.GetInventory().GetAllItems().Select(i => i.m_shared.m_name + " x" + i.m_stack + (i.m_equipped ? " (equipped)" : ""))));
            Console.WriteLine("[host] talker ranges " + player.GetComponent<Talker>().m_normalDistance + "/" + player.GetComponent<Talker>().m_shoutDistance + ", in-world texts: " + string.Join(" | ", Chat.instance.m_worldTexts.Select(t => t.m_type + " " + t.m_name + ": " + t.m_text)) + ", shout pins on the map: " + Minimap.instance.m_pins.Count(p => p.m_type == Minimap.PinType.Shout));
        }

        // What the client sent to the server, wrote in the chat and showed on the hud since the last report.
        private static void Report()
        {
            var calls = new List<string>();
            foreach ((long target, string method, object[] parameters) in ZRoutedRpc.instance.m_sent.Skip(s_sent))
            {
                calls.Add(method + "(" + string.Join(", ", parameters) + ")");
            }
            foreach (IGrouping<string, string> call in calls.GroupBy(c => c))
            {
                Console.WriteLine("[to server] " + call.Key + (call.Count() > 1 ? " x" + call.Count() : ""));
            }
            s_sent = ZRoutedRpc.instance.m_sent.Count;
            foreach (string text in Chat.instance.m_chatBuffer.Skip(s_chat))
            {
                Console.WriteLine("[chat] " + text);
            }
            s_chat = Chat.instance.m_chatBuffer.Count;
            List<string> shown = MessageHud.instance.m_shown.Skip(s_hud).Select(m => m.text).ToList();
            foreach (string text in shown.Count > 3 ? new[] { shown[0], "... (" + (shown.Count - 2) + " more)", shown.Last() } : shown.ToArray())
            {
                Console.WriteLine("[hud] " + text);
            }
            s_hud = MessageHud.instance.m_shown.Count;
            if (TextViewer.instance.m_text != s_shownText)
            {
                s_shownText = TextViewer.instance.m_text;
                Console.WriteLine("[text viewer] " + TextViewer.instance.m_topic + ": " + s_shownText);
            }
            if (TextInput.instance.m_queuedSign != null)
            {
                Console.WriteLine("[host] the game asks for a text: " + TextInput.instance.m_topic);
            }
        }
    }

    // A connection that the host plays: the client's to the server, or a client's to the dedicated server.
    public partial class HostSocket : ISocket
    {
        private readonly string m_host;

        public HostSocket(string host)
        {
            m_host = host;
        }

        public string GetHostName()
        {
            return m_host;
        }

        public void GetConnectionQuality(out float localQuality, out float remoteQuality, out int ping, out float outByteSec, out float inByteSec)
        {
            // The quality, ping and byte rates are the socket's own fields or fixed numbers, not
            // measured from traffic as a real connection's would be; both byte rates always read
            // 1000.
            localQuality = remoteQuality = m_quality;
            ping = m_ping;
            outByteSec = inByteSec = 1000f;
        }
    }
}
