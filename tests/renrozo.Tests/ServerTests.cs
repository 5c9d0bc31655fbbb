/*
 * Drives the plugin's server patches against a separate whitelist API process, each test working
 * in its own temporary save folder. The constructor patches DateTime.Now to a settable clock,
 * copies the example API state into that folder, points the save path at it and starts the API;
 * Dispose undoes each step and resets the plugin's static schedule state. Start builds a server
 * scene by hand and fetches the API data, after which tests connect peers, handle routed RPCs and
 * check errors sent to peers, messages sent out and the logs the API writes into its state file.
 */
using RenrozoHost;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace renrozo.Tests
{
    // The server jobs. Each test starts the whitelist API replacement on a copy of its example state:
    // Astrid new, Bjorn bound to steam id ...02, Grim banned, the admin Admin bound to ...05.
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// The version string connecting peers report; a peer with a different string is refused.
        /// </summary>
        private const string V = "0.217.46-renrozo10.1.0renrozo";
        private const string BjornId = "76561198000000002";
        private const string AdminId = "76561198000000005";
        /// <summary>
        /// The plugin's static fields are read and reset by name through this type.
        /// </summary>
        private static readonly Type Patches = typeof(Mod).Assembly.GetType("renrozo.Patches.ServerPatches");
        /// <summary>
        /// Read before the constructor changes the save path, so Dispose can put it back.
        /// </summary>
        private readonly string m_saveDir = Utils.GetSaveDataPath();
        /// <summary>
        /// xunit makes a new instance for each fact, so every test gets its own empty folder.
        /// </summary>
        private readonly string m_dir = Directory.CreateTempSubdirectory("renrozo-server").FullName;
        private readonly Process m_api;
        /// <summary>
        /// A separate Harmony id, so Dispose removes only the clock patch and leaves the plugin's
        /// patches alone.
        /// </summary>
        private readonly HarmonyLib.Harmony m_clock = new HarmonyLib.Harmony("renrozo.Tests.clock");
        private static DateTime s_now = new DateTime(2026, 1, 1, 12, 0, 0);

        // The system clock, set by the tests: noon, away from the reboot schedule, unless a test sets it.
        private static bool Clock(ref DateTime __result)
        {
            // As a Harmony prefix, setting __result and returning false skips the original getter,
            // so every DateTime.Now in the process returns s_now.
            __result = s_now;
            return false;
        }

        public ServerTests()
        {
            m_clock.Patch(HarmonyLib.AccessTools.PropertyGetter(typeof(DateTime), nameof(DateTime.Now)), new HarmonyLib.HarmonyMethod(typeof(ServerTests), nameof(Clock)));
            // The API works on and rewrites this copy, so the shipped example stays unchanged.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "whitelist.json"), State);
            // Set before the API and the server start, so wardlist.txt and moderation.txt land in
            // the test's folder.
            Utils.SetSaveDataPath(m_dir);
            // Another run's API replacement may hold the port a while.
            for (int i = 0; (m_api = StartApi(State)) == null; i++)
            {
                // Up to 30 attempts one second apart before the test gives up.
                Assert.True(i < 30, "the API replacement did not start on port 3333");
                Thread.Sleep(1000);
            }
        }

        private static Process StartApi(string state)
        {
            Process api = Run("dotnet", "WhitelistApi.dll", state);
            var first = new TaskCompletionSource<string>();
            // Completes on the first output line; when the stream closes without output, Data is
            // null and the attempt counts as failed.
            api.OutputDataReceived += (sender, e) => first.TrySetResult(e.Data);
            api.BeginOutputReadLine();
            // Returns the process only if it printed a line within 30 seconds; otherwise null, and
            // the constructor tries again.
            return first.Task.Wait(30000) && first.Task.Result != null ? api : null;
        }

        public void Dispose()
        {
            m_clock.UnpatchAll(m_clock.Id);
            // Back to noon so the next test starts away from the reboot schedule.
            s_now = new DateTime(2026, 1, 1, 12, 0, 0);
            m_api.Kill();
            // Waiting for exit lets the port free before the next test starts its API.
            m_api.WaitForExit();
            Fresh();
            Utils.SetSaveDataPath(m_saveDir);
        }

        private string State => Path.Combine(m_dir, "state.json");

        /// <summary>
        /// Parses the state file again on each call, so it sees what the API has written since.
        /// </summary>
        private JsonElement Api(string list) => JsonDocument.Parse(File.ReadAllText(State)).RootElement.GetProperty(list);

        /// <summary>
        /// Each log entry's text is in its "r" property.
        /// </summary>
        private string[] Logs() => Api("logs").EnumerateArray().Select(l => l.GetProperty("r").GetString()).ToArray();

        private static object Get(string field) => Patches.GetField(field).GetValue(null);

        private static Process Run(params string[] args)
        {
            // Input is redirected and closed at once, so the child sees end of input instead of
            // waiting on the console.
            var info = new ProcessStartInfo(args[0]) { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
            // Each remaining argument is passed as its own ArgumentList entry, so no quoting is
            // needed.
            args.Skip(1).ToList().ForEach(info.ArgumentList.Add);
            Process p = Process.Start(info);
            p.StandardInput.Close();
            return p;
        }

        // The plugin's schedule flags and timers as a new server process has them.
        private static void Fresh()
        {
            foreach (string flag in new[] { "iswarning", "iswarning2", "iskicking", "isrebooting" })
            {
                Patches.GetField(flag).SetValue(null, false);
            }
            ((IDictionary)Get("timers")).Clear();
            // The API refetch runs 66 s after the timer's zero, so starting at 13 lets one 54 s
            // frame reach it: 13 + 54 = 67.
            Patches.GetField("apiupdatetimer").SetValue(null, 13f);
        }

        private static void Fetch()
        {
            foreach (string routine in new[] { "ServerGetWhitelist", "ServerGetGroups", "ServerGetRecipes" })
            {
                // Each routine is a public static method of the plugin's Api class returning an
                // IEnumerator, run as a coroutine on the current ZNet, so ZNet must exist first.
                ZNet.instance.StartCoroutine((IEnumerator)typeof(Mod).Assembly.GetType("renrozo.Api").GetMethod(routine).Invoke(null, null));
            }
        }

        // A server begun behind the host check on ZNet.Awake (ZNet set up without its Awake), where its start
        // leaves it: the API data fetched, the wardlist made.
        private static void Start()
        {
            // Plugins are loaded once per test process and kept across tests.
            if (!Host.s_manager)
            {
                Host.LoadPlugins(AppContext.BaseDirectory);
            }
            // The previous scene is destroyed so each Start begins with new game singletons.
            UnityEngine.Object.Destroy(Host.s_scene);
            // Set before the scene loads so its components start as a server.
            ZNet.m_isServer = true;
            Host.s_scene = Host.LoadScene("_GameMain", typeof(ZNetScene), typeof(ObjectDB), typeof(ZoneSystem), typeof(EnvMan), typeof(Game));
            // Unity defers Awake for components added to an inactive object, so ZNet can be set up
            // before it is activated.
            Host.s_scene.SetActive(false);
            ZNet net = Host.s_scene.AddComponent<ZNet>();
            net.Setup();
            Engine.SkipAwake(net);
            Host.s_scene.SetActive(true);
            // Schedule state is cleared before fetching, so flags or timers left by an earlier
            // test cannot act on this one.
            Fresh();
            Fetch();
            Patches.GetField("wardlist").SetValue(null, new SyncedList(Utils.GetSaveDataPath() + "/wardlist.txt", "a list of characters with a ward"));
        }

        // A connected peer whose character is in the world.
        private static ZNetPeer Spawned(string steamId, string name)
        {
            ZNetPeer peer = Host.Connect(steamId, name, V);
            // Gives the peer a character ZDO at the origin, so checks that read character state,
            // such as the dead flag, find one.
            peer.m_characterID = ZDOMan.instance.CreateNewZDO(Vector3.zero).m_uid;
            return peer;
        }

        /// <summary>
        /// Handles the RPC as if it came routed from the given peer.
        /// </summary>
        private static void Rpc(ZNetPeer from, string method, params object[] args) => ZRoutedRpc.instance.HandleRoutedRPC(from.m_uid, method, args);

        /// <summary>
        /// The first parameter of the last Error call made to the peer, which is a connection
        /// status number.
        /// </summary>
        private static object LastError(ZNetPeer peer) => peer.m_rpc.m_invoked.Last(c => c.method == "Error").parameters[0];

        [Fact]
        public void StartLogsFetchesAndMakesTheWardlist()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                TestHost.Server();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("RENROZO SERVER 10.1.0", output.ToString());
            Assert.Contains("CYRERA.RENROZO", output.ToString());
            // With this host's machine name the plugin reports an invalid server and asks the
            // engine to quit.
            Assert.Contains("INVALID RENROZO SERVER " + Dns.GetHostName(), output.ToString());
            Assert.True(Engine.QuitRequested);
            Assert.EndsWith(" server started", Assert.Single(Logs()));
            Assert.Equal(4, ((IList)Get("whitelist")).Count);
            Assert.Equal(2, ((IList)Get("groups")).Count); // Astrid's deleted group left out
            Assert.Contains("renrozo_transmute0", (string)Get("recipesraw"));
            Assert.True(File.Exists(Path.Combine(m_dir, "wardlist.txt")));
        }

        [Fact]
        public void NewCharacterIsBoundToTheSteamIdItFirstComesWith()
        {
            Start();
            // A new character is admitted, and the API state then binds it to steam id 111 and no
            // longer marks it new.
            Assert.True(Host.Connect("111", "Astrid", V).IsReady());
            JsonElement astrid = Api("whitelist")[0];
            Assert.Equal(("111", false), (astrid.GetProperty("steamid").GetString(), astrid.GetProperty("isnew").GetBoolean()));

            Start(); // the next start fetches the whitelist again
            ZNetPeer other = Host.Connect("222", "Astrid", V);
            // The same name from another steam id is refused as banned.
            Assert.Equal((false, (int)ZNet.ConnectionStatus.ErrorBanned), (other.IsReady(), LastError(other)));
            // Admitted with its bound steam id despite the lower-case name.
            Assert.True(Host.Connect("111", "astrid", V).IsReady());
        }

        [Fact]
        public void AdmissionRulesAndTheirLog()
        {
            Start();
            ZNet net = ZNet.instance;
            // The upper-case name still matches the bound character.
            Assert.True(net.IsAllowed(BjornId, "BJORN"));
            // A bound character coming with another steam id is refused.
            Assert.False(net.IsAllowed("999", "Bjorn"));
            Assert.False(net.IsAllowed("76561198000000003", "Grim")); // banned, with its own steam id
            Assert.False(net.IsAllowed("999", "Nobody"));
            Assert.False(net.IsAllowed("999", "Björn☃"));
            // The game's ban list refuses a steam id even for its bound character.
            net.m_bannedList.Add(BjornId);
            Assert.False(net.IsAllowed(BjornId, "Bjorn"));
            // Refusals are logged; the log keeps printable ASCII only.
            Assert.Equal(new[] { "999|Bjorn", "76561198000000003|Grim", "999|Nobody", "999|Bjrn", BjornId + "|Bjorn" }, Logs().Select(r => r.Replace("IsAllowed failed: ", "")));
        }

        [Fact]
        public void CheckWhiteListKicksWhoIsNotOnItAndEverybodyAtRebootKicking()
        {
            Start();
            ZNetPeer first = Spawned("111", "Astrid");
            ZNetPeer second = Spawned("222", "Astrid"); // while new, both are admitted; the API binds the last
            // Fetches again so the plugin sees the API's binding to 222 and finds 111 off the
            // list.
            Fetch();
            ZNet.instance.CheckWhiteList();
            // Only the peer with the outdated steam id is kicked.
            Assert.Equal((int)ZNet.ConnectionStatus.ErrorKicked, LastError(first));
            Assert.Equal(new[] { second }, ZNet.instance.m_peers);
            Assert.Contains("Kicking player not in whitelist 111|ASTRID", Logs());

            Patches.GetField("iskicking").SetValue(null, true); // as the schedule sets it at 05:09 and 17:09
            // While kicking is set every peer is dropped, whitelisted or not.
            ZNet.instance.CheckWhiteList();
            Assert.Empty(ZNet.instance.m_peers);
        }

        [Fact]
        public void DeadCharacterIsLoggedOnceWhileItsTimerRuns()
        {
            Start();
            ZNetPeer bjorn = Spawned(BjornId, "Bjorn");
            ZDOMan.instance.GetZDO(bjorn.m_characterID).Set("dead", true);
            // Six checks while the timer runs log the death once, and the seventh below logs it a
            // second time.
            for (int i = 0; i < 6; i++)
            {
                ZNet.instance.CheckWhiteList();
            }
            Assert.Single(Logs(), r => r == BjornId + "|BJORN DEAD");
            ZNet.instance.CheckWhiteList(); // the timer has run out
            Assert.Equal(2, Logs().Count(r => r.EndsWith(" DEAD")));
            // A dead character is logged but not kicked.
            Assert.Contains(bjorn, ZNet.instance.m_peers);
        }

        [Fact]
        public void ModerationLogRpcAndConnectionsGoToTheApiAndModerationTxt()
        {
            Start();
            ZNetPeer bjorn = Host.Connect(BjornId, "Bjorn", V);
            // The RPC carries JSON with player, item, action, creator and raw fields.
            Rpc(bjorn, "ServerModerationLog", "{\"p\":\"Bjorn\",\"i\":\"Torch\",\"a\":\"equip\",\"c\":\"\",\"r\":\"\"}");
            ZNet.instance.Disconnect(bjorn);
            string peer = BjornId + "|Bjorn ";
            // The middle entry is the RPC's own empty raw field.
            Assert.Equal(new[] { peer + "Connected", "", peer + "Disconnected" }, Logs());
            Assert.Equal("Torch", Api("logs")[1].GetProperty("i").GetString());
            string[] file = File.ReadAllLines(Path.Combine(m_dir, "moderation.txt"));
            // Only connections and disconnections reach moderation.txt, not the RPC entry; each
            // line is cut to start at the steam id.
            Assert.Equal(new[] { peer + "Connected", peer + "Disconnected" }, file.Select(l => l.Substring(l.IndexOf(BjornId))));
        }

        [Fact]
        public void GetClassAnswersWithTheCharactersGroupsAndTheRecipes()
        {
            Start();
            ZNetPeer bjorn = Host.Connect(BjornId, "bjorn", V);
            ZNetPeer astrid = Host.Connect("111", "Astrid", V);
            Rpc(bjorn, "ServerGetClass", "bjorn");
            Rpc(astrid, "ServerGetClass", "Astrid");
            var sent = ZRoutedRpc.instance.m_sent;
            // Groups are joined with commas in stored order, and the second parameter is a JSON
            // array with as many entries as the API has recipes.
            Assert.Equal((bjorn.m_uid, "ClientSetClass", "Laborer,Blades"), (sent[0].target, sent[0].method, sent[0].parameters[0]));
            Assert.Equal(Api("recipes").GetArrayLength(), JsonDocument.Parse((string)sent[0].parameters[1]).RootElement.GetArrayLength());
            Assert.Equal((astrid.m_uid, ""), (sent[1].target, sent[1].parameters[0])); // her only group is deleted
        }

        [Fact]
        public void SetWardKeepsTheWardlistAndAnswersWhetherAWardIsLeft()
        {
            Start();
            ZNetPeer bjorn = Host.Connect(BjornId, "Bjorn", V);
            string wardlist = Path.Combine(m_dir, "wardlist.txt");
            Rpc(Host.Connect("76561198000000001", "Astrid", V), "ServerSetWard", "Bjorn", true);
            // A request from another character about Bjorn's ward produces no answer.
            Assert.Empty(ZRoutedRpc.instance.m_sent); // only Bjorn or an admin sets Bjorn's
            Rpc(bjorn, "ServerSetWard", "Bjorn", true);
            Assert.Contains("Bjorn", File.ReadAllLines(wardlist));
            Rpc(bjorn, "ServerGetWard", "Bjorn");
            Rpc(bjorn, "ServerSetWard", "Bjorn", false);
            Assert.DoesNotContain("Bjorn", File.ReadAllLines(wardlist));
            // Each of Bjorn's three calls answers Bjorn once, in order.
            Assert.All(ZRoutedRpc.instance.m_sent, s => Assert.Equal((bjorn.m_uid, "ClientSetWard"), (s.target, s.method)));
            Assert.Equal(new object[] { false, false, true }, ZRoutedRpc.instance.m_sent.Select(s => s.parameters[0]));
        }

        [Fact]
        public void BroadcastAndResetOfGlobalKeys()
        {
            Start();
            ZNetPeer bjorn = Host.Connect(BjornId, "Bjorn", V);
            ZNetPeer admin = Host.Connect(AdminId, "Admin", V);
            ZoneSystem.instance.m_globalKeys.Add("defeated_eikthyr");
            Rpc(bjorn, "ServerBroadcast", "Hail");
            Rpc(bjorn, "ServerResetKeys");
            // Neither RPC from a non-admin sends anything.
            Assert.Empty(ZRoutedRpc.instance.m_sent); // admins only
            Rpc(admin, "ServerBroadcast", "Hail");
            Rpc(admin, "ServerResetKeys");
            var sent = ZRoutedRpc.instance.m_sent;
            // The fourth chat parameter is the text.
            Assert.Equal((ZRoutedRpc.Everybody, "ChatMessage", "Hail"), (sent[0].target, sent[0].method, sent[0].parameters[3]));
            Assert.Equal((ZRoutedRpc.Everybody, "GlobalKeys"), (sent[1].target, sent[1].method));
            Assert.Empty(ZoneSystem.instance.m_globalKeys);
            Assert.Equal(new[] { BjornId + "|Bjorn Connected", AdminId + "|Admin Connected", "Reset global keys" }, Logs());
        }

        [Fact]
        public void ApiDataIsFetchedAgainAfter66SecondsOfFrames()
        {
            Start();
            Assert.True(ZNet.instance.IsAllowed("111", "Astrid")); // new: the API binds her to 111
            Engine.RunFrame(54f); // the timer starts at 13 s
            // After the refetch the plugin knows her binding to 111, so another steam id is
            // refused.
            Assert.False(ZNet.instance.IsAllowed("222", "Astrid"));
            Assert.True(ZNet.instance.IsAllowed("111", "Astrid"));
        }

        [Fact]
        public void RebootScheduleFollowsTheClock()
        {
            Start();
            foreach (int minute in new[] { 10, 0, 1, 5, 9, 10 }) // the first 05:10 is before any warning
            {
                // Half a minute past each minute of hour 5, one short frame each.
                s_now = new DateTime(2026, 1, 1, 5, minute, 30);
                Engine.RunFrame(0.02f);
            }
            Assert.Equal(new[] { "reboot warning", "reboot warning 2", "reboot warning 3", "rebooting now" }, Logs());
            string[] said = { " IN 10 MINUTES!", "! LOG OFF NOW!", "! ALL PLAYERS WILL BE KICKED NOW! YOU HAD 2 WARNINGS!", " NOW!" };
            Assert.Equal(said.Select(m => "SCHEDULED SERVER REBOOT" + m), ZRoutedRpc.instance.m_sent.Select(c => c.parameters[3]));
            // The final step shuts the game down.
            Assert.True(Game.instance.m_shuttingDown);
        }

        [Fact]
        public void VersionStringsAndThePeerVersionCheck()
        {
            Start();
            Assert.Equal(V, Version.GetVersionString());
            // The three-part game version prints as dotted numbers.
            Assert.Equal("0.216.0", new GameVersion(0, 216, 0).ToString());
            ZNetPeer old = Host.Connect("999", "Bjorn", "0.217.46");
            // A peer without the plugin's version suffix is refused with a version error, which is
            // logged.
            Assert.Equal((false, (int)ZNet.ConnectionStatus.ErrorVersion), (old.IsReady(), LastError(old)));
            Assert.Equal(new[] { "Client 999 renrozo version error: 0.217.46" }, Logs());
            Assert.True(Host.Connect(BjornId, "Bjorn", V).IsReady());
        }

        [Fact]
        public void AnyPublicPasswordIsValid()
        {
            TestHost.Client();
            // A client checks a public password for a dedicated world and is told it is valid.
            Assert.True(FejdStartup.instance.IsPublicPasswordValid("dedicated", new World { m_name = "Dedicated" }));
        }
    }
}
