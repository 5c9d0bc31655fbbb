// Stand-in for the game Valheim's main menu and server list: FejdStartup, ZSteamMatchmaking, ServerStatus,
// ServerJoinData(Dedicated), GameVersion, Version, UserInfo, PrivilegeManager.
using System.Collections.Generic;
using UnityEngine;

public partial class FejdStartup : MonoBehaviour
{
    private static FejdStartup s_instance;

    public int m_minimumPasswordLength = 5;
    public ServerJoinData m_queuedJoinServer;
    public ServerJoinData m_joinServer;
    public GameObject m_objectDBPrefab;

    public static FejdStartup instance => s_instance;

    private void Awake()
    {
        s_instance = this;
        SetupObjectDB();
        // In this stub, Initialize only makes a plain instance with an empty server list; the
        // game's ZSteamMatchmaking works through Steam's matchmaking instead.
        ZSteamMatchmaking.Initialize();
    }

    // The menu's ObjectDB: a new one that copies the game's ObjectDB prefab.
    private void SetupObjectDB()
    {
        ObjectDB db = gameObject.AddComponent<ObjectDB>();
        db.CopyOtherDB(m_objectDBPrefab.GetComponent<ObjectDB>());
    }

    public void Start()
    {
        ZLog.Log("Main menu");
    }

    // A join asked for from outside the menu (a server queued to join) opens the character selection.
    private void Update()
    {
        if (ZSteamMatchmaking.instance.GetJoinHost(out ServerJoinData joinData))
        {
            m_queuedJoinServer = joinData;
            ShowCharacterSelection();
        }
    }

    public void ShowCharacterSelection()
    {
        // This stub only logs here; the game's FejdStartup opens its character selection screen at
        // this point.
        ZLog.Log("Character selection");
    }

    public void OnCharacterStart()
    {
        if (m_queuedJoinServer != null)
        {
            m_joinServer = m_queuedJoinServer;
            m_queuedJoinServer = null;
            // This stub only takes over the queued join and logs it; the game goes on from the
            // character selection to load its world scene and connect to that server.
            ZLog.Log("Joining server " + m_joinServer);
        }
    }

    public bool IsPublicPasswordValid(string password, World world)
    {
        string lower = password.ToLowerInvariant();
        return password.Length >= m_minimumPasswordLength && !lower.Contains(world.m_name.ToLowerInvariant()) && !lower.Contains(world.m_seedName.ToLowerInvariant());
    }
}

public partial class ZSteamMatchmaking
{
    private static ZSteamMatchmaking s_instance;
    private ServerJoinData m_joinData;

    public List<ServerStatus> m_dedicatedServers = new List<ServerStatus>();

    public static ZSteamMatchmaking instance => s_instance;

    public static void Initialize()
    {
        if (s_instance == null)
        {
            s_instance = new ZSteamMatchmaking();
        }
    }

    public void QueueServerJoin(string addr)
    {
        m_joinData = new ServerJoinDataDedicated(addr);
    }

    public bool GetJoinHost(out ServerJoinData joinData)
    {
        joinData = m_joinData;
        m_joinData = null;
        return joinData != null;
    }

    public void GetServers(List<ServerStatus> allServers)
    {
        allServers.AddRange(m_dedicatedServers);
    }
}

public abstract partial class ServerJoinData
{
    public string m_serverName = "";
}

public partial class ServerJoinDataDedicated : ServerJoinData
{
    public string m_host;
    public ushort m_port = 2456;

    // "host" or "host:port".
    public ServerJoinDataDedicated(string address)
    {
        string[] parts = address.Split(':');
        m_host = parts[0];
        if (parts.Length > 1)
        {
            m_port = ushort.Parse(parts[1]);
        }
        m_serverName = ToString();
    }

    public override string ToString()
    {
        return m_host + ":" + m_port;
    }
}

public partial class ServerStatus
{
    public ServerJoinData m_joinData;
    public uint m_playerCount;

    public ServerStatus(ServerJoinData joinData)
    {
        m_joinData = joinData;
    }
}

public partial struct GameVersion
{
    public int m_major;
    public int m_minor;
    public int m_patch;

    public GameVersion(int major, int minor, int patch)
    {
        m_major = major;
        m_minor = minor;
        m_patch = patch;
    }

    public static bool operator ==(GameVersion lhs, GameVersion rhs) => lhs.m_major == rhs.m_major && lhs.m_minor == rhs.m_minor && lhs.m_patch == rhs.m_patch;
    public static bool operator !=(GameVersion lhs, GameVersion rhs) => !(lhs == rhs);

    public override bool Equals(object other) => other is GameVersion v && this == v;
    public override int GetHashCode() => m_major << 20 ^ m_minor << 10 ^ m_patch;

    public override string ToString()
    {
        return m_major + "." + m_minor + "." + m_patch;
    }
}

public partial class Version
{
    public static GameVersion CurrentVersion { get; } = new GameVersion(0, 217, 46);

    public static string GetVersionString()
    {
        return CurrentVersion.ToString();
    }
}

public partial class UserInfo
{
    public string Name = "";

    public static UserInfo GetLocalUser()
    {
        return new UserInfo { Name = Game.instance ? Game.instance.GetPlayerProfile().GetName() : "" };
    }
}

public partial class PrivilegeManager
{
    // The platform's id of the local user (Steam's), given by the platform at start.
    public static ulong m_platformUserId;

    public static string GetNetworkUserId()
    {
        return "Steam_" + m_platformUserId;
    }
}
