// Stand-in for the Valheim dedicated server: only the types and members that ServerRates and
// its example call. It is not the game; the host (example/, tests/) plays the game's part.
using System;
using System.Collections.Generic;
using UnityEngine;

public readonly record struct ZDOID(long UserID, uint ID);

public readonly record struct Vector2i(int x, int y);

// Keys of the values a ZDO keeps.
public static class ZDOVars
{
    public static readonly int s_plantTime = "plantTime".GetHashCode();
    public static readonly int s_seed = "seed".GetHashCode();
    public static readonly int s_startTime = "startTime".GetHashCode();
    public static readonly int s_content = "content".GetHashCode();
    public static readonly int s_bakeTimer = "bakeTimer".GetHashCode();
    public static readonly int s_fuel = "fuel".GetHashCode();
    public static readonly int s_queued = "queued".GetHashCode();
    public static readonly int s_accTime = "accTime".GetHashCode();
}

// One networked object: it keeps the values set on it, by key and type, as the game does.
public sealed class ZDO
{
    public ZDOID m_uid;
    public uint DataRevision { get; set; }
    public long Owner;
    private readonly int _prefab;
    private readonly Vector3 _position;
    private readonly Dictionary<(Type, int), object> _values = new Dictionary<(Type, int), object>();

    public ZDO(ZDOID uid, Vector3 position, int prefab) { m_uid = uid; _position = position; _prefab = prefab; }

    public int GetPrefab() { return _prefab; }
    public Vector3 GetPosition() { return _position; }
    public long GetOwner() { return Owner; }

    public float GetFloat(int key, float fallback) { return Get(key, fallback); }
    public float GetFloat(string key, float fallback) { return Get(key.GetHashCode(), fallback); }
    public int GetInt(int key, int fallback) { return Get(key, fallback); }
    public int GetInt(string key, int fallback) { return Get(key.GetHashCode(), fallback); }
    public long GetLong(int key, long fallback) { return Get(key, fallback); }
    public string GetString(int key, string fallback) { return Get(key, fallback); }
    public string GetString(string key, string fallback) { return Get(key.GetHashCode(), fallback); }

    public void Set<T>(int key, T value) { _values[(typeof(T), key)] = value; }
    public void Set<T>(string key, T value) { Set(key.GetHashCode(), value); }

    private T Get<T>(int key, T fallback)
    {
        object value;
        return _values.TryGetValue((typeof(T), key), out value) ? (T)value : fallback;
    }
}

public sealed class ZDOMan
{
    public static ZDOMan instance;
    private static long s_sessionID;
    // Ids are never used twice, not even by a later ZDOMan.
    private static uint s_nextID;
    private readonly Dictionary<ZDOID, ZDO> _zdos = new Dictionary<ZDOID, ZDO>();

    public ZDOMan(long sessionID) { instance = this; s_sessionID = sessionID; }

    public static long GetSessionID() { return s_sessionID; }

    public ZDO CreateNewZDO(Vector3 position, int prefab)
    {
        ZDO zdo = new ZDO(new ZDOID(s_sessionID, ++s_nextID), position, prefab);
        _zdos[zdo.m_uid] = zdo;
        return zdo;
    }

    public ZDO GetZDO(ZDOID id)
    {
        ZDO zdo;
        return _zdos.TryGetValue(id, out zdo) ? zdo : null;
    }

    public void DestroyZDO(ZDO zdo) { _zdos.Remove(zdo.m_uid); }

    // Adds the ZDOs in the zones up to area zones away from sector; this stand-in has no
    // distant objects.
    public void FindSectorObjects(Vector2i sector, int area, List<ZDO> sectorObjects, List<ZDO> distantSectorObjects)
    {
        foreach (ZDO zdo in _zdos.Values)
        {
            Vector2i zone = ZoneSystem.GetZone(zdo.GetPosition());
            if (Math.Abs(zone.x - sector.x) <= area && Math.Abs(zone.y - sector.y) <= area) sectorObjects.Add(zdo);
        }
    }
}

public static class ZoneSystem
{
    // Zones are 64 m squares centred on multiples of 64.
    public static Vector2i GetZone(Vector3 point) { return new Vector2i((int)Math.Floor((point.x + 32f) / 64f), (int)Math.Floor((point.z + 32f) / 64f)); }
}

public sealed class ZNet
{
    public static ZNet instance;
    // The host sets the game time, the players and the simulated area (in zones).
    public DateTime Time;
    public readonly List<ZNetPeer> Peers = new List<ZNetPeer>();
    public int SimulationDistance = 2;

    public ZNet() { instance = this; }

    public DateTime GetTime() { return Time; }
    public List<ZNetPeer> GetPeers() { return Peers; }
    public int GetSyncedSimulationDistance() { return SimulationDistance; }
}

public sealed class ZNetPeer
{
    public long m_uid;
    public Vector3 m_refPos;
    public bool m_ready = true;

    public bool IsReady() { return m_ready; }
    public Vector3 GetRefPos() { return m_refPos; }
}

public sealed class ZNetScene
{
    public static ZNetScene instance;
    private readonly Dictionary<int, GameObject> _prefabs = new Dictionary<int, GameObject>();

    public ZNetScene() { instance = this; }

    // Registers a prefab under the hash of its name and returns that hash.
    public int AddPrefab(GameObject prefab)
    {
        int hash = prefab.name.GetHashCode();
        _prefabs[hash] = prefab;
        return hash;
    }

    public GameObject GetPrefab(int hash)
    {
        GameObject prefab;
        return _prefabs.TryGetValue(hash, out prefab) ? prefab : null;
    }
}

// Routed calls between the server and the players; it keeps what was sent to each peer and
// hands the host's messages from a peer to the registered handlers.
public sealed class ZRoutedRpc
{
    public static ZRoutedRpc instance;
    public readonly List<(long Target, string Method, object[] Args)> Sent = new List<(long Target, string Method, object[] Args)>();
    private readonly Dictionary<string, List<Action<long, object[]>>> _handlers = new Dictionary<string, List<Action<long, object[]>>>();

    public ZRoutedRpc() { instance = this; }

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters) { Sent.Add((targetPeerID, methodName, parameters)); }

    public void Register<T1, T2, T3, T4>(string name, Action<long, T1, T2, T3, T4> f)
    {
        if (!_handlers.ContainsKey(name)) _handlers[name] = new List<Action<long, object[]>>();
        _handlers[name].Add((sender, p) => f(sender, (T1)p[0], (T2)p[1], (T3)p[2], (T4)p[3]));
    }

    // A routed call from the peer sender, as it reaches the server.
    public void Receive(long sender, string methodName, params object[] parameters)
    {
        List<Action<long, object[]>> handlers;
        if (_handlers.TryGetValue(methodName, out handlers)) foreach (Action<long, object[]> h in handlers) h(sender, parameters);
    }
}

// Who sent a chat message.
public sealed class UserInfo
{
}

public class Plant : MonoBehaviour
{
    public float m_growTime, m_growTimeMax;
}

public class Fermenter : MonoBehaviour
{
    public float m_fermentationDuration;
}

public class Smelter : MonoBehaviour
{
    public int m_maxOre, m_maxFuel;
    public float m_secPerProduct;
}

public class ItemDrop : MonoBehaviour
{
}

public class CookingStation : MonoBehaviour
{
    public sealed class ItemConversion
    {
        public ItemDrop m_from;
        public float m_cookTime;
    }

    public Vector3[] m_slots;
    public List<ItemConversion> m_conversion = new List<ItemConversion>();
}
