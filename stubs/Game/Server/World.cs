// Stand-in for the game Valheim's networked objects: ZDOMan, ZDO, ZDOID, ZNetView, ZNetScene.
// Every object lives in this process: its view is the owner, and the RPCs it is sent are delivered here.
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ZDOMan
{
    private static ZDOMan s_instance;
    private static readonly long s_sessionID = new System.Random().Next(1, int.MaxValue);
    private uint m_nextUid = 1;

    public int m_width;
    public long m_myid;
    public List<ZNetPeer> m_peers = new List<ZNetPeer>();
    public Dictionary<ZDOID, ZDO> m_objectsByID = new Dictionary<ZDOID, ZDO>();

    public ZDOMan(int width)
    {
        s_instance = this;
        m_width = width;
        m_myid = s_sessionID;
    }

    public static ZDOMan instance => s_instance;

    public static long GetSessionID()
    {
        return s_sessionID;
    }

    public ZDO CreateNewZDO(Vector3 position)
    {
        var zdo = new ZDO { m_uid = new ZDOID(m_myid, m_nextUid++), m_position = position, m_owner = m_myid };
        m_objectsByID.Add(zdo.m_uid, zdo);
        return zdo;
    }

    public ZDO GetZDO(ZDOID id)
    {
        m_objectsByID.TryGetValue(id, out ZDO zdo);
        return zdo;
    }

    public void AddPeer(ZNetPeer netPeer)
    {
        m_peers.Add(netPeer);
    }

    public void RemovePeer(ZNetPeer netPeer)
    {
        m_peers.Remove(netPeer);
    }
}

public partial class ZDO
{
    private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    public ZDOID m_uid;
    public Vector3 m_position;
    public long m_owner;

    public bool IsValid()
    {
        return !m_uid.IsNone();
    }

    public bool IsOwner()
    {
        return m_owner == ZDOMan.GetSessionID();
    }

    public void Set(string name, bool value)
    {
        m_values[name] = value;
    }

    public void Set(string name, int value)
    {
        m_values[name] = value;
    }

    public void Set(string name, long value)
    {
        m_values[name] = value;
    }

    public void Set(string name, float value)
    {
        m_values[name] = value;
    }

    public void Set(string name, string value)
    {
        m_values[name] = value;
    }

    public bool GetBool(string name, bool defaultValue = false)
    {
        return Get(name, defaultValue);
    }

    public int GetInt(string name, int defaultValue = 0)
    {
        return Get(name, defaultValue);
    }

    public long GetLong(string name, long defaultValue = 0L)
    {
        return Get(name, defaultValue);
    }

    public float GetFloat(string name, float defaultValue = 0f)
    {
        return Get(name, defaultValue);
    }

    public string GetString(string name, string defaultValue = "")
    {
        return Get(name, defaultValue);
    }

    private T Get<T>(string name, T defaultValue)
    {
        return m_values.TryGetValue(name, out object value) && value is T t ? t : defaultValue;
    }
}

public partial struct ZDOID : IEquatable<ZDOID>
{
    public static readonly ZDOID None = new ZDOID(0L, 0u);

    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public long UserID { get; }

    public uint ID { get; }

    public bool IsNone()
    {
        return UserID == 0L && ID == 0u;
    }

    public static bool operator ==(ZDOID a, ZDOID b) => a.UserID == b.UserID && a.ID == b.ID;
    public static bool operator !=(ZDOID a, ZDOID b) => !(a == b);

    public bool Equals(ZDOID other) => this == other;
    public override bool Equals(object other) => other is ZDOID id && this == id;
    public override int GetHashCode() => UserID.GetHashCode() ^ ID.GetHashCode();
    public override string ToString() => UserID + ":" + ID;
}

public partial class ZNetView : MonoBehaviour
{
    public const long Everybody = 0L;

    private ZDO m_zdo;
    private readonly RoutedMethods m_functions = new RoutedMethods();

    // A view made while a world runs gets its ZDO (a prefab outside the world has none).
    private void Awake()
    {
        if (ZDOMan.instance != null)
        {
            m_zdo = ZDOMan.instance.CreateNewZDO(transform.position);
            if (ZNetScene.instance)
            {
                ZNetScene.instance.m_instances[m_zdo] = this;
            }
        }
    }

    private void OnDestroy()
    {
        if (m_zdo != null && ZNetScene.instance)
        {
            ZNetScene.instance.m_instances.Remove(m_zdo);
        }
    }

    public ZDO GetZDO()
    {
        return m_zdo;
    }

    public bool IsValid()
    {
        return m_zdo != null && m_zdo.IsValid();
    }

    public bool IsOwner()
    {
        return IsValid() && m_zdo.IsOwner();
    }

    public void Register<T>(string name, Action<long, T> f)
    {
        m_functions.Add(name, f);
    }

    public void Register<T, U, V>(string name, Action<long, T, U, V> f)
    {
        m_functions.Add(name, f);
    }

    // To the owner.
    public void InvokeRPC(string method, params object[] parameters)
    {
        InvokeRPC(m_zdo.m_owner, method, parameters);
    }

    public void InvokeRPC(long targetID, string method, params object[] parameters)
    {
        // A call aimed at any other peer id is silently dropped in this stub, whereas the game's
        // ZNetView routes it through ZRoutedRpc to that peer.
        if (targetID == Everybody || targetID == ZDOMan.GetSessionID())
        {
            m_functions.Invoke(method, ZDOMan.GetSessionID(), parameters);
        }
    }
}

public partial class ZNetScene : MonoBehaviour
{
    private static ZNetScene s_instance;

    public List<GameObject> m_prefabs = new List<GameObject>();
    public Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();
    public Dictionary<ZDO, ZNetView> m_instances = new Dictionary<ZDO, ZNetView>();

    public static ZNetScene instance => s_instance;

    private void Awake()
    {
        s_instance = this;
        foreach (GameObject prefab in m_prefabs)
        {
            m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        }
    }

    public GameObject GetPrefab(string name)
    {
        m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out GameObject prefab);
        return prefab;
    }

    public int NrOfInstances()
    {
        return m_instances.Count;
    }
}
