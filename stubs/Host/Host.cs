// The start example: the host's part and no more. It plays BepInEx (loads the plugins of a plugins folder and
// creates each [BepInPlugin] class on a game object, so that its Awake runs) and the game's boot (a dedicated
// server, or a client at its main menu), then runs frames until the game quits or is stopped.
using BepInEx;
using BepInEx.Bootstrap;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RenrozoHost
{
    public static partial class Host
    {
        public static GameObject s_manager;
        public static GameObject s_scene;

        public static int Main(string[] args)
        {
            if (args.Length < 1 || args[0] != "server" && args[0] != "client" && args[0] != "client-game")
            {
                Console.Error.WriteLine("usage: renrozo-host server|client|client-game [--frames N] [--plugins DIR] [--name NAME] [--awake]");
                return 2;
            }
            int frames = -1;
            string plugins = AppContext.BaseDirectory;
            string name = "Bjorn";
            for (int i = 1; i + 1 < args.Length; i++)
            {
                if (args[i] == "--frames")
                {
                    frames = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--plugins")
                {
                    plugins = args[i + 1];
                }
                else if (args[i] == "--name")
                {
                    name = args[i + 1];
                }
            }
            bool stop = false;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop = true;
            };
            LoadPlugins(plugins);
            if (args[0] == "client-game")
            {
                RunClientGame(name, args.Contains("--awake"));
                Stop();
                return 0;
            }
            if (args[0] == "server")
            {
                if (StartDedicated())
                {
                    BootServer();
                    s_scene.AddComponent<Clients>();
                }
            }
            else
            {
                BootClient();
            }
            // As in Unity, a quit asked for during a frame takes effect after that frame.
            for (int n = 0; n != frames && !stop; n++)
            {
                Engine.RunFrame(0.02f);
                if (Engine.QuitRequested)
                {
                    break;
                }
                Thread.Sleep(20);
            }
            Stop();
            return 0;
        }

        // BepInEx: every [BepInPlugin] class of the folder's assemblies, dependencies first, on one game object.
        public static void LoadPlugins(string folder)
        {
            Paths.PluginPath = folder;
            var found = new List<Type>();
            foreach (string dll in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    found.AddRange(Assembly.LoadFrom(dll).GetTypes().Where(t => t.IsDefined(typeof(BepInPlugin), false)));
                }
                catch (Exception)
                {
                }
            }
            s_manager = new GameObject("BepInEx_Manager");
            while (found.Count > 0)
            {
                Type next = found.First(t => t.GetCustomAttributes<BepInDependency>().All(d => !found.Any(o => o.GetCustomAttribute<BepInPlugin>().GUID == d.DependencyGUID)));
                found.Remove(next);
                BepInPlugin meta = next.GetCustomAttribute<BepInPlugin>();
                Console.WriteLine("[host] loading plugin " + meta.Name + " " + meta.Version);
                Chainloader.PluginInfos[meta.GUID] = new PluginInfo { Metadata = meta };
                s_manager.AddComponent(next);
            }
        }

        // The game's main scene as a dedicated server boots it, through the start scene.
        public static void BootServer()
        {
            ZNet.m_isServer = true;
            PassStartScene();
            s_scene = LoadScene("_GameMain", typeof(ZNetScene), typeof(ObjectDB), typeof(ZNet), typeof(ZoneSystem), typeof(EnvMan), typeof(Game));
        }

        // The game's start scene: the main menu (FejdStartup with the menu's ObjectDB, ZNetScene).
        public static void BootClient()
        {
            ZNet.m_isServer = false;
            s_scene = LoadScene("_StartScene", typeof(FejdStartup), typeof(ZNetScene));
        }

        // A client in the game's main scene, begun behind the plugin's checks on ZNet.Awake (MyPatches'
        // mod check unpatches a client without ModifyDataRate there): ZNet is set up without its Awake
        // (behindChecks false: with its Awake, as the game boots it).
        public static void BootClientGame(bool behindChecks = true)
        {
            ZNet.m_isServer = false;
            PassStartScene();
            s_scene = LoadScene("_GameMain", typeof(ZNetScene), typeof(ObjectDB), typeof(ZoneSystem), typeof(EnvMan), typeof(Game));
            s_scene.SetActive(false);
            ZNet net = s_scene.AddComponent<ZNet>();
            if (behindChecks)
            {
                net.Setup();
                Engine.SkipAwake(net);
            }
            AddClientScene(s_scene);
            s_scene.SetActive(true);
        }

        public static GameObject LoadScene(string name, params Type[] components)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            foreach (Type type in components)
            {
                SetSceneData(root.AddComponent(type));
            }
            root.SetActive(true);
            return root;
        }

        // The host stops: the scene and the plugins are destroyed (their OnDestroy runs); a new start loads the
        // game's data anew.
        public static void Stop()
        {
            Object.Destroy(s_scene);
            Object.Destroy(s_manager);
            s_vanilla = null;
            Console.WriteLine("[host] stopped after frame " + Engine.Frame);
        }
    }
}
