// Stand-in for the game Valheim's session and world classes: Game, PlayerProfile, PlayerStatType, ZoneSystem,
// ZoneVegetation, Heightmap, EnvMan, EnvSetup, World.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Game : MonoBehaviour
{
    private static Game s_instance;
    private bool m_requestRespawn;
    private bool m_respawnAfterDeath;
    private float m_respawnWait;

    public GameObject m_playerPrefab;
    public PlayerProfile m_playerProfile = new PlayerProfile();
    public bool m_firstSpawn = true;
    public bool m_shuttingDown;

    public static Game instance => s_instance;

    public void Awake()
    {
        s_instance = this;
    }

    private void Update()
    {
        if (m_requestRespawn)
        {
            m_respawnWait -= Time.deltaTime;
            if (m_respawnWait <= 0f)
            {
                m_requestRespawn = false;
                if (Player.m_localPlayer)
                {
                    // The dead player is saved and its body goes.
                    m_playerProfile.SavePlayerData(Player.m_localPlayer);
                    Destroy(Player.m_localPlayer.gameObject);
                }
                SpawnPlayer(m_respawnAfterDeath ? Vector3.zero : m_playerProfile.m_logoutPoint);
            }
        }
    }

    public PlayerProfile GetPlayerProfile()
    {
        return m_playerProfile;
    }

    public Player SpawnPlayer(Vector3 spawnPoint)
    {
        Player player = Instantiate(m_playerPrefab, spawnPoint, Quaternion.identity).GetComponent<Player>();
        player.SetLocalPlayer();
        m_playerProfile.LoadPlayerData(player);
        player.OnSpawned();
        return player;
    }

    public void RequestRespawn(float delay, bool afterDeath = false)
    {
        m_requestRespawn = true;
        m_respawnAfterDeath = afterDeath;
        m_respawnWait = delay;
    }

    public void IncrementPlayerStat(PlayerStatType stat, float amount = 1f)
    {
        m_playerProfile.m_playerStats.TryGetValue(stat, out float value);
        m_playerProfile.m_playerStats[stat] = value + amount;
    }

    public void ServerLog()
    {
        ZLog.Log(" Connections " + ZNet.instance.m_peers.Count + " ZDOS:" + ZDOMan.instance.m_objectsByID.Count);
    }

    // Back to the main menu (the start scene).
    public void Logout(bool save = true, bool changeToStartScene = true)
    {
        // In this stub Logout only logs and hands save on to Shutdown; changeToStartScene is
        // ignored and no scene is loaded, whereas the game's Logout returns to the start scene.
        ZLog.Log("Logout");
        Shutdown(save);
    }

    public void Shutdown(bool save = true)
    {
        // This stub only logs once and sets m_shuttingDown, and the save argument is ignored,
        // whereas the game's Shutdown saves the player and world data when save is true.
        if (!m_shuttingDown)
        {
            ZLog.Log("Shutdown");
            m_shuttingDown = true;
        }
    }
}

public partial class PlayerProfile
{
    public string m_playerName = "Stranger";
    public long m_playerID = new System.Random().Next(1, int.MaxValue);
    public Vector3 m_logoutPoint;
    public Vector3 m_deathPoint;
    public Dictionary<PlayerStatType, float> m_playerStats = new Dictionary<PlayerStatType, float>();

    public string GetName()
    {
        return m_playerName;
    }

    public void LoadPlayerData(Player player)
    {
        player.SetPlayerID(m_playerID, m_playerName);
        LoadSaved(player);
    }

    public void SetLogoutPoint(Vector3 point)
    {
        m_logoutPoint = point;
    }

    public void SetDeathPoint(Vector3 point)
    {
        m_deathPoint = point;
    }
}

public enum PlayerStatType
{
    Deaths,
    DeathByUndefined,
    DeathByEnemyHit,
    DeathByPlayerHit,
    DeathByFall,
    DeathByDrowning,
    DeathByBurning,
    DeathByFreezing,
    DeathByPoisoned,
    DeathBySmoke,
    DeathByWater,
    DeathByEdgeOfWorld,
    DeathByImpact,
    DeathByCart,
    DeathByTree,
    DeathBySelf,
    DeathByStructural,
    DeathByTurret,
    DeathByBoat,
    DeathByStalagtite
}

public partial class World
{
    public string m_name = "";
    public string m_seedName = "";
}

public partial class ZoneSystem : MonoBehaviour
{
    private static ZoneSystem s_instance;

    public HashSet<string> m_globalKeys = new HashSet<string>();
    public List<ZoneVegetation> m_vegetation = new List<ZoneVegetation>();

    public static ZoneSystem instance => s_instance;

    private void Awake()
    {
        s_instance = this;
        SetupLocations();
    }

    // The world's locations and vegetation are set up here (the stand-in has no locations).
    public void SetupLocations()
    {
    }

    public void ResetGlobalKeys()
    {
        m_globalKeys.Clear();
        ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "GlobalKeys", m_globalKeys.ToList());
    }

    // The ground under the point; the stand-in's ground is its heightmaps (flat), else none (height 0).
    public bool FindFloor(Vector3 p, out float height)
    {
        Heightmap heightmap = Heightmap.FindHeightmap(p);
        height = heightmap ? heightmap.transform.position.y : 0f;
        return heightmap;
    }
}

// A plant or tree that the world generator spreads over the zones.
[Serializable]
public partial class ZoneVegetation
{
    public string m_name = "veg";
    public GameObject m_prefab;
    public bool m_enable = true;
}

// A square of ground around its position, m_width * m_scale wide, with a biome in each corner.
public partial class Heightmap : MonoBehaviour
{
    [Flags]
    public enum Biome
    {
        None = 0,
        Meadows = 1,
        Ocean = 256
    }

    private static readonly List<Heightmap> s_heightmaps = new List<Heightmap>();

    public int m_width = 32;
    public float m_scale = 1f;
    public Biome[] m_cornerBiomes = { Biome.Meadows, Biome.Meadows, Biome.Meadows, Biome.Meadows };

    private void Awake()
    {
        s_heightmaps.Add(this);
    }

    private void OnDestroy()
    {
        s_heightmaps.Remove(this);
    }

    public static Heightmap FindHeightmap(Vector3 point)
    {
        return s_heightmaps.Find(h => Math.Abs(point.x - h.transform.position.x) <= h.m_width * h.m_scale / 2f && Math.Abs(point.z - h.transform.position.z) <= h.m_width * h.m_scale / 2f);
    }

    public static Biome FindBiome(Vector3 point)
    {
        Heightmap heightmap = FindHeightmap(point);
        return heightmap ? heightmap.GetBiome(point) : Biome.None;
    }

    public Biome GetBiome(Vector3 point)
    {
        return m_cornerBiomes[(point.x > transform.position.x ? 1 : 0) + (point.z > transform.position.z ? 2 : 0)];
    }
}

public partial class EnvMan : MonoBehaviour
{
    private static EnvMan s_instance;
    private readonly EnvSetup m_currentEnv = new EnvSetup();

    public long m_dayLengthSec = 1200L;

    public static EnvMan instance => s_instance;

    public void Awake()
    {
        s_instance = this;
    }

    // In the afternoon and at night.
    public bool CanSleep()
    {
        float fraction = (float)(ZNet.instance.GetTimeSeconds() % m_dayLengthSec / m_dayLengthSec);
        return fraction > 0.5f || fraction <= 0.25f;
    }

    public EnvSetup GetCurrentEnvironment()
    {
        return m_currentEnv;
    }

    public int GetDay(double time)
    {
        return (int)(time / m_dayLengthSec);
    }
}

[Serializable]
public partial class EnvSetup
{
    public float m_windMin;
    public float m_windMax = 1f;
}
