/*
 * Runs the plugin's client patches inside a hosted game client. The tests check what the patches
 * do by reading the calls the client sends from ZRoutedRpc.instance.m_sent, and they play the
 * server's answers through ZRoutedRpc.instance.HandleRoutedRPC. Each test starts with
 * TestHost.ClientGame, which boots a client whose player has the given name. Sent filters the
 * calls aimed at the server by method, Logs turns the JSON moderation logs into compact strings,
 * SetClass plays the server's class answer, and Build places a piece in front of the player and
 * returns its instance.
 */
using HarmonyLib;
using renrozo.Patches;
using RenrozoHost;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace renrozo.Tests
{
    // The client jobs on the plugin's checks, the spawn, skills, chat and the moderation log: a client in the game's
    // main scene (behind the plugin's checks on ZNet.Awake and the handshake), its player spawned, the server played
    // by the test.
    public class ClientTests
    {
        private static List<(string method, object[] parameters)> Sent(string method)
        {
            // Keeps only calls aimed at the server's id, in the order they were sent. The target
            // is dropped so tests compare only method and parameters.
            return ZRoutedRpc.instance.m_sent.Where(s => s.method == method && s.target == Host.ServerID).Select(s => (s.method, s.parameters)).ToList();
        }

        // The JSON moderation logs sent to the server, as "action|item|player|creator".
        private static List<string> Logs()
        {
            // Plain-text logs, which do not start with a brace, are skipped. Each JSON log is read
            // into DbLog and joined from its action, item, player and creator fields, so an empty
            // creator leaves a trailing bar, as in "chat_text|/help|name|".
            return Sent("ServerModerationLog").Select(s => (string)s.parameters[0]).Where(j => j.StartsWith("{"))
                .Select(SimpleJson.SimpleJson.DeserializeObject<DbLog>).Select(l => l.a + "|" + l.i + "|" + l.p + "|" + l.c).ToList();
        }

        private static void SetClass(string groups, string recipes = "[]")
        {
            // Plays the server's answer as if it came from the server id: a comma list of groups,
            // then a JSON array of recipes.
            ZRoutedRpc.instance.HandleRoutedRPC(Host.ServerID, "ClientSetClass", groups, recipes);
        }

        private static GameObject Build(Player player, string prefab)
        {
            // Places the piece two units in front of the player. The instance is then found by its
            // clone name, and Last takes the final match in the scene's instance table.
            player.PlacePiece(ZNetScene.instance.GetPrefab(prefab).GetComponent<Piece>(), player.transform.position + Vector3.forward * 2f, Quaternion.identity);
            return ZNetScene.instance.m_instances.Values.Last(v => v.name == prefab + "(Clone)").gameObject;
        }

        // An assembly whose type derives from a type of an assembly that is not there: its GetTypes throws.
        private static void LoadAssemblyWithAnUnloadableType()
        {
            // The first assembly is only built in memory and never saved. When the second, saved
            // assembly is loaded, its base type's assembly cannot be found.
            var missing = new PersistedAssemblyBuilder(new AssemblyName("renrozo.Tests.Missing"), typeof(object).Assembly);
            TypeBuilder gone = missing.DefineDynamicModule("Missing").DefineType("Missing.Base", TypeAttributes.Public);
            gone.CreateType();
            var broken = new PersistedAssemblyBuilder(new AssemblyName("renrozo.Tests.Broken"), typeof(object).Assembly);
            broken.DefineDynamicModule("Broken").DefineType("Broken.Mod", TypeAttributes.Public, gone).CreateType();
            var image = new MemoryStream();
            broken.Save(image);
            // Loading the image leaves the broken assembly in the process, so any code that walks
            // the types of all loaded assemblies meets this exception.
            Assert.Throws<ReflectionTypeLoadException>(() => Assembly.Load(image.ToArray()).GetTypes());
        }

        [Fact]
        public void HandshakeKicksWithoutTheRequiredPlugins_AwakeUnpatchesWithoutModifyDataRate()
        {
            TestHost.ClientGame("Bjorn");
            // A handshake answer from the server without the required plugins must leave the
            // client kicked.
            ZNet.instance.RPC_ClientHandshake(Host.s_server.m_rpc, false);
            Assert.Equal(ZNet.ConnectionStatus.ErrorKicked, ZNet.m_connectionStatus);

            // The scene is destroyed and the client is booted again, this time without the checks,
            // after the broken assembly has been loaded.
            Object.Destroy(Host.s_scene);
            LoadAssemblyWithAnUnloadableType();
            Host.BootClientGame(behindChecks: false);
            // After that boot, no method may still carry a Harmony patch owned by the plugin's
            // Harmony id.
            Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m).Owners.Contains("cyrera.renrozo"));
            Host.Stop(); // the next boot loads the plugin again
        }

        [Fact]
        public void SpawnAsksForClassAndWard_KeepsGroupsAndRecipesNotDeleted()
        {
            TestHost.ClientGame("Bjorn");
            // Spawning sends one class request and one ward request, each with the player name as
            // its only parameter.
            Assert.Equal("Bjorn", Sent("ServerGetClass").Single().parameters.Single());
            Assert.Equal("Bjorn", Sent("ServerGetWard").Single().parameters.Single());

            // Recipes marked deleted are dropped when the answer is taken in, so only the "Sword"
            // recipe is kept.
            SetClass("Laborer,Blades", "[{\"id\":1,\"recipeName\":\"Sword\",\"deleted\":false},{\"id\":2,\"recipeName\":\"Axe\",\"deleted\":true}]");
            ZRoutedRpc.instance.HandleRoutedRPC(Host.ServerID, "ClientSetWard", false);
            Assert.Equal(new[] { "Laborer", "Blades" }, ClientPatches.groups);
            Assert.Equal(new[] { "Sword" }, ClientPatches.recipes.Select(r => r.recipeName));
            Assert.False(ClientPatches.canWard);

            SetClass("Bows", "null"); // no recipes in the answer: the ones kept stay
            Assert.Equal(new[] { "Sword" }, ClientPatches.recipes.Select(r => r.recipeName));
        }

        [Fact]
        public void SkillsCapAt25Or50ByGroup_LaborerCarries100More()
        {
            Player player = TestHost.ClientGame("Bjorn");
            SetClass("Laborer");
            // Sixty raises of 1000 each go far past either cap, so the levels show the caps
            // themselves: 25 for a skill outside the player's groups, 50 for one inside.
            for (int i = 0; i < 60; i++)
            {
                player.RaiseSkill(Skills.SkillType.Swords, 1000f);
                player.RaiseSkill(Skills.SkillType.Pickaxes, 1000f);
            }
            Assert.Equal(25f, player.GetComponent<Skills>().GetSkillLevel(Skills.SkillType.Swords));
            Assert.Equal(50f, player.GetComponent<Skills>().GetSkillLevel(Skills.SkillType.Pickaxes));
            // Carry weight follows each class answer: 400 with the labor group, and 300 once the
            // class is changed to another group.
            Assert.Equal(400f, player.GetMaxCarryWeight());
            SetClass("Blades");
            Assert.Equal(300f, player.GetMaxCarryWeight());
        }

        // The cap table: each skill goes to 50 with its group only.
        [Theory]
        [InlineData(Skills.SkillType.Swords, "Blades")]
        [InlineData(Skills.SkillType.Knives, "Blades")]
        [InlineData(Skills.SkillType.Axes, "Axes")]
        [InlineData(Skills.SkillType.Clubs, "Blunt")]
        [InlineData(Skills.SkillType.Bows, "Bows")]
        [InlineData(Skills.SkillType.Polearms, "Stakes")]
        [InlineData(Skills.SkillType.Spears, "Stakes")]
        [InlineData(Skills.SkillType.Blocking, "Strong")]
        [InlineData(Skills.SkillType.Unarmed, "Strong")]
        [InlineData(Skills.SkillType.WoodCutting, "Laborer")]
        [InlineData(Skills.SkillType.Pickaxes, "Laborer")]
        public void SkillCapTable(Skills.SkillType skill, string group)
        {
            TestHost.ClientGame("Bjorn");
            // The other six groups are sent as one comma list, so the skill must stay at 25 even
            // with every group except its own.
            string[] all = { "Blades", "Axes", "Blunt", "Bows", "Stakes", "Strong", "Laborer" };
            Assert.Equal(50f, Raised(skill, group));
            Assert.Equal(25f, Raised(skill, string.Join(",", all.Where(g => g != group))));
        }

        /// <summary>
        /// Raises a fresh Skill object rather than the player's, so the result depends only on the
        /// groups in the class answer just set.
        /// </summary>
        private static float Raised(Skills.SkillType type, string groups)
        {
            SetClass(groups);
            var skill = new Skills.Skill(new Skills.SkillDef { m_skill = type });
            for (int i = 0; i < 60; i++)
            {
                skill.Raise(1000f);
            }
            return skill.m_level;
        }

        [Fact]
        public void ChatLogsTheLine_AdminCommands_LocalShouts_PingText_Ranges()
        {
            Player player = TestHost.ClientGame("Staff 02");
            Chat chat = Chat.instance;
            // Each line is typed into the chat input and submitted, as the player would do it.
            foreach (string line in new[] { "/bc reboot soon", "/resetglobalkeys", "/sleepers", "/s anyone?" })
            {
                chat.m_input.text = line;
                chat.InputText();
            }
            // Every line is logged as chat text, including the admin commands.
            Assert.Equal(new[] { "chat_text|/bc reboot soon|Staff 02|", "chat_text|/resetglobalkeys|Staff 02|", "chat_text|/sleepers|Staff 02|", "chat_text|/s anyone?|Staff 02|" }, Logs());
            Assert.Equal("reboot soon", Sent("ServerBroadcast").Single().parameters.Single());
            Assert.Single(Sent("ServerResetKeys"));
            // The sleepers command puts the local player's animator into the bed pose.
            Assert.True(player.m_zanim.m_animator.GetBool(ZSyncAnimation.GetHash("attach_bed")));
            Assert.DoesNotContain(ZRoutedRpc.instance.m_sent, s => s.method == "ChatMessage"); // the shout is said here only
            // The shout shows as a single world text without its command prefix.
            Assert.Equal("anyone?", chat.m_worldTexts.Single().m_text);

            // Plays a ping from another peer whose text holds markup; the angle brackets come back
            // as spaces.
            ZRoutedRpc.instance.HandleRoutedRPC(777L, "ChatMessage", Vector3.zero, (int)Talker.Type.Ping, new UserInfo { Name = "Astrid" }, "<b>here</b>", "Steam_777");
            Assert.Equal(" b here /b ", chat.m_worldTexts.Last().m_text);
            var shouts = new List<Chat.WorldTextInstance>();
            // None of the world texts counts as a shout.
            chat.GetShoutWorldTexts(shouts);
            Assert.Empty(shouts);
            // The talk and shout ranges and the chat input limit are the values the plugin sets.
            Assert.Equal(25f, player.GetComponent<Talker>().m_normalDistance);
            Assert.Equal(150f, player.GetComponent<Talker>().m_shoutDistance);
            Assert.Equal(300, chat.m_input.characterLimit);
        }

        [Fact]
        public void BroadcastAndKeyResetAreForAdminsOnly()
        {
            TestHost.ClientGame("Bjorn");
            foreach (string line in new[] { "/bc reboot soon", "/resetglobalkeys" })
            {
                Chat.instance.m_input.text = line;
                Chat.instance.InputText();
            }
            // Both lines are still logged for a non-admin, but neither command reaches the server.
            Assert.Equal(2, Logs().Count);
            Assert.Empty(Sent("ServerBroadcast"));
            Assert.Empty(Sent("ServerResetKeys"));
        }

        [Theory]
        [InlineData("ADMIN", true)]
        [InlineData("unknown", true)]
        [InlineData("Staff 21", true)]
        [InlineData("STAFF 22", false)]
        [InlineData("STAFF 1", false)]
        [InlineData("STAFF01", false)]
        public void AdminNames(string name, bool admin)
        {
            // The check on the name alone and the check on the spawned player must give the same
            // answer for each name.
            Assert.Equal(admin, ClientPatches.isAdmin(name));
            TestHost.ClientGame(name);
            Assert.Equal(admin, ClientPatches.isAdmin());
        }

        [Fact]
        public void PlayerActionsAreLogged()
        {
            Player player = TestHost.ClientGame("Bjorn");
            ItemDrop.ItemData sword = TestHost.Give(player, "SwordBronze");
            player.EquipItem(sword);
            player.UnequipItem(sword);
            // Unequipping sends a plain-text log, not JSON, which Logs skips, so it is checked
            // here directly.
            Assert.Contains(Sent("ServerModerationLog"), s => (string)s.parameters[0] == "Bjorn is unequiping an uncrafted $item_sword_bronze");

            // A wound effect lasting 1800 s, already 200 s in, and 200 s since death. Using a
            // bandage sets both timers to 1000.
            var wounded = ScriptableObject.CreateInstance<SE_Stats>();
            wounded.name = "Wounded";
            wounded.m_ttl = 1800f;
            player.m_seman.AddStatusEffect(wounded).m_time = 200f;
            player.m_timeSinceDeath = 200f;
            player.ConsumeItem(player.GetInventory(), TestHost.Give(player, "Bandage"));
            Assert.Equal(1000f, player.m_seman.GetStatusEffect("Wounded".GetStableHashCode()).m_time);
            Assert.Equal(1000f, player.m_timeSinceDeath);

            player.SetIntro(true);
            Build(player, "sign").GetComponent<Sign>().SetText("hello");
            Build(player, "portal_wood").GetComponent<TeleportWorld>().SetText("home");
            Build(player, "Cart").GetComponent<Vagon>().Interact(player, false, false);
            // Crafting the bronze sword through the inventory panel logs it as "item created".
            InventoryGui.instance.m_craftRecipe = ObjectDB.instance.m_recipes.First(r => r.m_item.name == "SwordBronze");
            InventoryGui.instance.OnCraftPressed();
            Chat.instance.m_input.text = "/help";
            Chat.instance.InputText();
            GameObject raft = Build(player, "Raft");
            raft.GetComponentInChildren<ShipControlls>().Interact(player, false, false);
            // Enough blunt damage destroys the raft, which logs both "piece destroyed" and "ship
            // destroyed".
            raft.GetComponent<WearNTear>().Damage(new HitData { m_damage = new DamageTypes { m_blunt = 1000f } });
            Build(player, "piece_chest_wood").GetComponent<Container>().Interact(player, false, false);
            TestHost.Give(player, "CryptKey");
            // Opening the crypt gate uses up the key, so none is left afterwards.
            Build(player, "sunken_crypt_gate").GetComponent<Door>().Interact(player, false, false);
            Assert.Equal(0, player.GetInventory().CountItems("$item_cryptkey"));
            GameObject door = Build(player, "wood_door"); // no key
            door.GetComponent<Door>().Interact(player, false, false);
            // The door opens without a key, so its state goes to 1.
            Assert.Equal(1, door.GetComponent<ZNetView>().GetZDO().GetInt("state", 0));
            GameObject incinerator = Build(player, "incinerator");
            // The sword is put into the incinerator's container, and using its switch logs the
            // burnt item.
            incinerator.GetComponent<Container>().GetInventory().AddItem(sword);
            incinerator.GetComponentInChildren<Switch>().Interact(player, false, false);
            // With the cheat-fly flag cleared and fly mode on, the next frame is expected to log a
            // fly cheat.
            ClientPatches.cheatFly = false;
            player.m_debugFly = true;
            Engine.RunFrame(0.02f);

            // The expected logs, in order. Equip and unequip each give an "equip" entry. Of the
            // cheat logs, only the fly one is compared.
            Assert.Equal(new[]
            {
                "equip|$item_sword_bronze|Bjorn| | uncrafted | ", "equip|$item_sword_bronze|Bjorn| | uncrafted | ",
                "consume|Bandage|Bjorn| | uncrafted | ", "Fresh||Bjorn|", "piece created|sign(Clone)|Bjorn|", "sign_text|hello|Bjorn|",
                "piece created|portal_wood(Clone)|Bjorn|", "teleport_text|home|Bjorn|", "piece created|Cart(Clone)|Bjorn|",
                "cart control|Cart(Clone)|Bjorn|Bjorn", "item created|$item_sword_bronze|Bjorn|", "CHEAT COMMAND|help|Bjorn|", "chat_text|/help|Bjorn|",
                "piece created|Raft(Clone)|Bjorn|", "ship created|Raft(Clone)||Bjorn", "ship controlled|Raft(Clone)|Bjorn|Bjorn",
                "piece destroyed|Raft(Clone)|Bjorn|Bjorn", "ship destroyed|Raft(Clone)|Bjorn|Bjorn",
                "piece created|piece_chest_wood(Clone)|Bjorn|", "chest open|piece_chest_wood(Clone)|Bjorn|Bjorn",
                "piece created|sunken_crypt_gate(Clone)|Bjorn|", "Key|$item_cryptkey|Bjorn|", "piece created|wood_door(Clone)|Bjorn|",
                "piece created|incinerator(Clone)|Bjorn|", "incinerator|$item_sword_bronze|Bjorn|", "cheat|fly|Bjorn|",
            }, Logs().Where(l => !l.StartsWith("cheat|") || l == "cheat|fly|Bjorn|"));
            Assert.Empty(Sent("ServerSetWard")); // the raft is no ward
        }

        // Only printable ASCII reaches the server: item and raw text as ASCII ('?' for the rest), then every
        // other character dropped from the JSON.
        [Fact]
        public void ModerationLogKeepsPrintableAscii()
        {
            TestHost.ClientGame("Bjorn");
            // Example: "Sköld" becomes "Sk?ld" and "Åsa" becomes "sa". The tab in the raw text
            // survives as the JSON escape, a backslash followed by t.
            ClientPatches.SendModerationLog("Bjørn", "Sköld", "equip", "Åsa", "tab\there");
            Assert.Equal("{\"p\":\"Bjrn\",\"i\":\"Sk?ld\",\"a\":\"equip\",\"c\":\"sa\",\"r\":\"tab\\there\"}", Sent("ServerModerationLog").Single().parameters.Single());
        }
    }
}
