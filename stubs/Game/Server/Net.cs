// Stand-in for the game Valheim's network classes: ZNet, ZNetPeer, ISocket, ZRpc, ZPackage, ZRoutedRpc.
// No transport: the host plays the connections (OnNewConnection, the RPC_ handlers); what is sent is recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ZNet : MonoBehaviour
{
    public enum ConnectionStatus
    {
        None,
        Connecting,
        Connected,
        ErrorVersion,
        ErrorDisconnected,
        ErrorConnectFailed,
        ErrorPassword,
        ErrorAlreadyConnected,
        ErrorBanned,
        ErrorFull,
        ErrorPlatformExcluded,
        ErrorCrossplayPrivilege,
        ErrorKicked
    }

    private static ZNet s_instance;

    // Set by the boot before the game scene loads (a dedicated server, or a client).
    public static bool m_isServer = true;
    public static ConnectionStatus m_connectionStatus = ConnectionStatus.None;

    public int m_zdoSectorsWidth = 512;
    public List<ZNetPeer> m_peers = new List<ZNetPeer>();
    public ZDOMan m_zdoMan;
    public ZRoutedRpc m_routedRpc;
    public SyncedList m_bannedList;
    public SyncedList m_permittedList;
    private double m_netTime;
    private float m_banlistTimer;

    public static ZNet instance => s_instance;

    public void Awake()
    {
        Setup();
    }

    // Stand-in only: what Awake does, for a start that begins behind the plugin's checks on ZNet.Awake.
    public void Setup()
    {
        s_instance = this;
        m_routedRpc = new ZRoutedRpc(m_isServer);
        m_zdoMan = new ZDOMan(m_zdoSectorsWidth);
        if (m_isServer)
        {
            m_bannedList = new SyncedList(Utils.GetSaveDataPath(FileHelpers.FileSource.Local) + "/bannedlist.txt", "List banned players ID  ONE per line");
            m_permittedList = new SyncedList(Utils.GetSaveDataPath(FileHelpers.FileSource.Local) + "/permittedlist.txt", "List permitted players ID ONE per line");
        }
    }

    public void Update()
    {
        float dt = Time.deltaTime;
        m_netTime += dt;
        if (IsServer())
        {
            m_banlistTimer += dt;
            if (m_banlistTimer > 5f)
            {
                m_banlistTimer = 0f;
                CheckWhiteList();
            }
        }
    }

    public bool IsServer()
    {
        return m_isServer;
    }

    public bool IsSaving()
    {
        return false; // the stand-in's world is not saved
    }

    public double GetTimeSeconds()
    {
        return m_netTime;
    }

    public ZNetPeer GetPeerByPlayerName(string name)
    {
        return m_peers.FirstOrDefault(peer => peer.IsReady() && peer.m_playerName == name);
    }

    public ZNetPeer GetPeer(long uid)
    {
        return m_peers.FirstOrDefault(peer => peer.m_uid == uid);
    }

    // The connection quality of the server (a client's first peer); all zero without one.
    public void GetNetStats(out float localQuality, out float remoteQuality, out int ping, out float outByteSec, out float inByteSec)
    {
        localQuality = remoteQuality = outByteSec = inByteSec = 0f;
        ping = 0;
        if (!IsServer() && m_peers.Count > 0)
        {
            m_peers[0].m_socket.GetConnectionQuality(out localQuality, out remoteQuality, out ping, out outByteSec, out inByteSec);
        }
    }

    public void OnNewConnection(ZNetPeer peer)
    {
        m_peers.Add(peer);
    }

    // A client hears that the server takes it: it sends its peer info.
    public void RPC_ClientHandshake(ZRpc rpc, bool needPassword)
    {
        SendPeerInfo(rpc);
    }

    private void SendPeerInfo(ZRpc rpc)
    {
        var pkg = new ZPackage();
        pkg.Write(ZDOMan.GetSessionID());
        pkg.Write(Version.GetVersionString());
        pkg.Write(Game.instance ? Game.instance.GetPlayerProfile().GetName() : "");
        rpc.Invoke("PeerInfo", pkg);
    }

    // A peer's info: uid, version string and player name. The server checks the version and admission.
    public void RPC_PeerInfo(ZRpc rpc, ZPackage pkg)
    {
        ZNetPeer peer = m_peers.First(p => p.m_rpc == rpc);
        long uid = pkg.ReadLong();
        string version = pkg.ReadString();
        string playerName = pkg.ReadString();
        if (IsServer())
        {
            if (version != Version.GetVersionString())
            {
                ZLog.Log("Peer " + rpc.m_socket.GetHostName() + " has incompatible version " + version);
                rpc.Invoke("Error", (int)ConnectionStatus.ErrorVersion);
                return;
            }
            if (!IsAllowed(rpc.m_socket.GetHostName(), playerName))
            {
                ZLog.Log("Player " + playerName + " : " + rpc.m_socket.GetHostName() + " is blacklisted or not in whitelist.");
                rpc.Invoke("Error", (int)ConnectionStatus.ErrorBanned);
                return;
            }
        }
        else
        {
            m_connectionStatus = ConnectionStatus.Connected;
        }
        peer.m_uid = uid;
        peer.m_playerName = playerName;
        m_zdoMan.AddPeer(peer);
        m_routedRpc.AddPeer(peer);
        if (IsServer())
        {
            SendPeerInfo(rpc);
        }
    }

    public bool IsAllowed(string hostName, string playerName)
    {
        return !m_bannedList.Contains(hostName) && !m_bannedList.Contains(playerName) && (m_permittedList.Count() == 0 || m_permittedList.Contains(hostName));
    }

    public void CheckWhiteList()
    {
        if (m_permittedList.Count() == 0)
        {
            return;
        }
        foreach (ZNetPeer peer in m_peers.ToList())
        {
            if (peer.IsReady() && !m_permittedList.Contains(peer.m_socket.GetHostName()))
            {
                ZLog.Log("Kicking player not in permitted list " + peer.m_playerName + " host: " + peer.m_socket.GetHostName());
                InternalKick(peer);
            }
        }
    }

    public void InternalKick(ZNetPeer peer)
    {
        if (peer.IsReady())
        {
            ZLog.Log("Kicking " + peer.m_playerName);
            peer.m_rpc.Invoke("Error", (int)ConnectionStatus.ErrorKicked);
            Disconnect(peer);
        }
    }

    public void Disconnect(ZNetPeer peer)
    {
        m_peers.Remove(peer);
        m_zdoMan.RemovePeer(peer);
        m_routedRpc.RemovePeer(peer);
    }
}

// The other end of a connection, as the transport knows it.
public partial interface ISocket
{
    string GetHostName();

    void GetConnectionQuality(out float localQuality, out float remoteQuality, out int ping, out float outByteSec, out float inByteSec);
}

public partial class ZNetPeer
{
    public ISocket m_socket;
    public ZRpc m_rpc;
    public long m_uid;
    public string m_playerName = "";
    public ZDOID m_characterID = ZDOID.None;

    public ZNetPeer(ISocket socket)
    {
        m_socket = socket;
        m_rpc = new ZRpc(socket);
    }

    public bool IsReady()
    {
        return m_uid != 0L;
    }
}

public partial class ZRpc
{
    public ISocket m_socket;

    // Stand-in only: the calls sent to the other end, in order.
    public readonly List<(string method, object[] parameters)> m_invoked = new List<(string, object[])>();

    public ZRpc(ISocket socket)
    {
        m_socket = socket;
    }

    public void Invoke(string method, params object[] parameters)
    {
        m_invoked.Add((method, parameters));
    }
}

// Values written are read back in the same order; SetPos(0) reads from the start again.
public partial class ZPackage
{
    private readonly List<object> m_values = new List<object>();
    private int m_readPos;

    public void Write(long data)
    {
        m_values.Add(data);
    }

    public void Write(string data)
    {
        m_values.Add(data);
    }

    public long ReadLong()
    {
        return (long)m_values[m_readPos++];
    }

    public string ReadString()
    {
        return (string)m_values[m_readPos++];
    }

    public void SetPos(int pos)
    {
        m_readPos = pos;
    }
}

public partial class ZRoutedRpc
{
    public const long Everybody = 0L;

    private static ZRoutedRpc s_instance;
    private readonly RoutedMethods m_functions = new RoutedMethods();

    public bool m_server;
    public long m_id;
    public List<ZNetPeer> m_peers = new List<ZNetPeer>();

    // Stand-in only: the calls routed to other peers (or to everybody), in order.
    public readonly List<(long target, string method, object[] parameters)> m_sent = new List<(long, string, object[])>();

    public ZRoutedRpc(bool server)
    {
        s_instance = this;
        m_server = server;
        m_id = ZDOMan.GetSessionID();
    }

    public static ZRoutedRpc instance => s_instance;

    public void AddPeer(ZNetPeer peer)
    {
        m_peers.Add(peer);
    }

    public void RemovePeer(ZNetPeer peer)
    {
        m_peers.Remove(peer);
    }

    public void Register(string name, Action<long> f)
    {
        m_functions.Add(name, f);
    }

    public void Register<T>(string name, Action<long, T> f)
    {
        m_functions.Add(name, f);
    }

    public void Register<T, U>(string name, Action<long, T, U> f)
    {
        m_functions.Add(name, f);
    }

    // To the server.
    public void InvokeRoutedRPC(string methodName, params object[] parameters)
    {
        InvokeRoutedRPC(m_server ? m_id : m_peers.Count > 0 ? m_peers[0].m_uid : Everybody, methodName, parameters);
    }

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        if (targetPeerID != m_id)
        {
            m_sent.Add((targetPeerID, methodName, parameters));
        }
        if (targetPeerID == m_id || targetPeerID == Everybody)
        {
            HandleRoutedRPC(m_id, methodName, parameters);
        }
    }

    // A call that reached this peer (from itself, or from the sender peer).
    public void HandleRoutedRPC(long senderPeerID, string methodName, params object[] parameters)
    {
        m_functions.Invoke(methodName, senderPeerID, parameters);
    }
}

// Stand-in only: the RPC handlers of a ZRoutedRpc or a ZNetView by name (the first one registered under a name
// is kept), called with the sender's id first.
internal class RoutedMethods
{
    private readonly Dictionary<string, Delegate> m_functions = new Dictionary<string, Delegate>();

    public void Add(string name, Delegate f)
    {
        if (!m_functions.ContainsKey(name))
        {
            m_functions.Add(name, f);
        }
    }

    public void Invoke(string name, long sender, object[] parameters)
    {
        if (m_functions.TryGetValue(name, out Delegate f))
        {
            f.DynamicInvoke(new object[] { sender }.Concat(parameters).ToArray());
        }
    }
}
