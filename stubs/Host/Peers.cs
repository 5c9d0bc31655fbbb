// The start example's part of the network for a dedicated server: the dedicated start (FejdStartup reads the
// server's command line), and clients' connections played from the standard input, one line each:
//   connect <steam id> <character name> <version>    a connection and its peer info (ZNet.OnNewConnection, RPC_PeerInfo)
//   rpc <steam id> <method> <JSON array of arguments>  a routed RPC from that peer (ZRoutedRpc.HandleRoutedRPC)
//   disconnect <steam id>                            the connection closes (ZNet.Disconnect)
// What the server sends to peers is printed as "[net] -> <peer> <method>(<arguments>)".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RenrozoHost
{
    public static partial class Host
    {
        private static readonly Dictionary<string, ZNetPeer> s_connected = new Dictionary<string, ZNetPeer>();
        private static readonly Dictionary<ZNetPeer, int> s_printed = new Dictionary<ZNetPeer, int>();
        private static int s_printedSent;

        // A dedicated server starts in the game's start scene too; its main scene loads only if it goes on.
        public static bool StartDedicated()
        {
            BootClient();
            bool ok = s_scene.GetComponent<FejdStartup>().ParseServerArguments();
            Object.Destroy(s_scene);
            s_scene = null;
            return ok;
        }

        // A client connects with its steam id (the socket's host name) and sends its peer info.
        public static ZNetPeer Connect(string steamId, string name, string version)
        {
            var peer = new ZNetPeer(new HostSocket(steamId));
            ZNet.instance.OnNewConnection(peer);
            var pkg = new ZPackage();
            pkg.Write((long)new System.Random().Next(1, int.MaxValue));
            pkg.Write(version);
            pkg.Write(name);
            ZNet.instance.RPC_PeerInfo(peer.m_rpc, pkg);
            return peer;
        }

        public static void Play(string line)
        {
            string[] w = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (w[0] == "connect" && w.Length == 4)
            {
                s_connected[w[1]] = Connect(w[1], w[2], w[3]);
            }
            else if (w[0] == "rpc" && w.Length >= 3 && s_connected.ContainsKey(w[1]))
            {
                ZRoutedRpc.instance.HandleRoutedRPC(s_connected[w[1]].m_uid, w[2], JsonArgs(w.Length > 3 ? w[3] : "[]"));
            }
            else if (w[0] == "disconnect" && w.Length == 2 && s_connected.ContainsKey(w[1]))
            {
                ZNet.instance.Disconnect(s_connected[w[1]]);
            }
            else
            {
                Console.WriteLine("[net] not understood: " + line);
            }
        }

        // A routed call's arguments written as a JSON array of strings and booleans.
        public static object[] JsonArgs(string json)
        {
            return JsonSerializer.Deserialize<JsonElement[]>(json)
                .Select(e => e.ValueKind == JsonValueKind.String ? e.GetString() : (object)e.GetBoolean()).ToArray();
        }

        // What the server sent since the last print: routed calls, and calls on each connection.
        public static void PrintSent()
        {
            List<(long target, string method, object[] parameters)> sent = ZRoutedRpc.instance.m_sent;
            for (; s_printedSent < sent.Count; s_printedSent++)
            {
                long target = sent[s_printedSent].target;
                ZNetPeer peer = s_connected.Values.FirstOrDefault(p => p.m_uid == target);
                Print(target == ZRoutedRpc.Everybody ? "everybody" : peer != null ? peer.m_playerName : target.ToString(), sent[s_printedSent].method, sent[s_printedSent].parameters);
            }
            foreach (KeyValuePair<string, ZNetPeer> c in s_connected)
            {
                s_printed.TryGetValue(c.Value, out int n);
                foreach ((string method, object[] parameters) in c.Value.m_rpc.m_invoked.Skip(n))
                {
                    Print(c.Key, method, parameters);
                }
                s_printed[c.Value] = c.Value.m_rpc.m_invoked.Count;
            }
        }

        private static void Print(string to, string method, object[] parameters)
        {
            Console.WriteLine("[net] -> " + to + " " + method + "(" + string.Join(", ", parameters.Select(a => Show(method, a))) + ")");
        }

        private static string Show(string method, object a)
        {
            switch (a)
            {
                case string s:
                    return "\"" + s + "\"";
                case int status when method == "Error":
                    return status + " " + (ZNet.ConnectionStatus)status;
                case ZPackage pkg: // peer info: uid, version, name
                    pkg.SetPos(0);
                    string info = pkg.ReadLong() + ", \"" + pkg.ReadString() + "\", \"" + pkg.ReadString() + "\"";
                    pkg.SetPos(0);
                    return info;
                case UserInfo user:
                    return "\"" + user.Name + "\"";
                case IEnumerable list:
                    return "[" + string.Join(", ", list.Cast<object>()) + "]";
                default:
                    return a.ToString();
            }
        }
    }

    // The clients' data reaches the server during its frames: each line of the standard input (when it is
    // redirected) is played in the first frame, after the game's own updates.
    public class Clients : MonoBehaviour
    {
        private void Update()
        {
            Host.PrintSent();
            string line;
            while (Console.IsInputRedirected && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && !line.StartsWith("#"))
                {
                    Console.WriteLine("[net] <- " + line);
                    Host.Play(line);
                    Host.PrintSent();
                }
            }
        }

        private void LateUpdate()
        {
            Host.PrintSent();
        }
    }
}
