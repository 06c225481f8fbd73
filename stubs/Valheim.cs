// Stand-in for Valheim (assembly_valheim): the game's data and the behaviour the mod meets, no more.
// Heights come from the height function the host gives WorldGenerator; ZDOs are kept by 64 m zone;
// messages and shown texts are kept for the host to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

public static class StringExtensionMethods
{
    /// <summary>FNV-1a: the same hash for the same text in every run.</summary>
    public static int GetStableHashCode(this string str)
    {
        // Hashes here are FNV-1a, a different function from the game's own GetStableHashCode, so
        // any hash made here will not match the hash the game gives the same name.
        uint hash = 2166136261;
        foreach (char c in str)
        {
            hash = (hash ^ c) * 16777619;
        }
        return (int)hash;
    }
}

public struct Vector2i
{
    public int x, y;

    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class Localization
{
    private static Localization _instance;
    private readonly Dictionary<string, string> _words = new();

    /// <summary>Reads every Translations/English/*.json beside the loaded mods, as Jotunn does.</summary>
    public static Localization instance => _instance ??= Load();

    private static Localization Load()
    {
        var localization = new Localization();
        string folder = Path.Combine(AppContext.BaseDirectory, "Translations", "English");
        foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json") : Array.Empty<string>())
        {
            foreach (var word in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)))
            {
                localization._words[word.Key] = word.Value;
            }
        }
        return localization;
    }

    public string Localize(string text) =>
        Regex.Replace(text, @"\$(\w+)", m => _words.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);
}

public class Skills
{
    public enum SkillType { None, Axes, WoodCutting }

    public readonly Dictionary<SkillType, float> m_raised = new();
}

public class MessageHud
{
    public enum MessageType { Center }
}

public class HitData
{
    public struct DamageTypes
    {
        public float m_chop;
    }

    public DamageTypes m_damage;
    public short m_toolTier;
    public Vector3 m_point;
    public int m_variant;
    public Character m_attacker;

    public void SetAttacker(Character attacker) => m_attacker = attacker;

    /// <summary>A hit whose tool meets the tier wears the health down by its chop; true once it is gone.</summary>
    internal bool Breaks(ref float health, int minToolTier)
    {
        if (m_toolTier < minToolTier)
        {
            return false;
        }
        health -= m_damage.m_chop;
        return health <= 0f;
    }
}

public class Character : MonoBehaviour
{
    public readonly List<string> m_messages = new();
    public readonly Skills m_skills = new();

    public void Message(MessageHud.MessageType type, string msg) => m_messages.Add(msg);

    public void RaiseSkill(Skills.SkillType skill, float value) =>
        m_skills.m_raised[skill] = (m_skills.m_raised.TryGetValue(skill, out float raised) ? raised : 0f) + value;
}

public class Humanoid : Character
{
    public ItemDrop.ItemData m_rightItem;

    public ItemDrop.ItemData GetRightItem() => m_rightItem;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    /// <summary>A menu, chat or text box holds the keyboard.</summary>
    public static bool s_inputBlocked;
    public readonly Dictionary<string, string> m_customData = new();
    private readonly Inventory m_inventory = new();

    public Inventory GetInventory() => m_inventory;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TakeInput() => !s_inputBlocked;

    /// <summary>A new character is first carried in by a Valkyrie.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned(bool spawnValkyrie)
    {
        if (spawnValkyrie)
        {
            new GameObject("Valkyrie").AddComponent<Valkyrie>();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy()
    {
        if (m_localPlayer == this)
        {
            m_localPlayer = null;
        }
    }
}

public class Valkyrie : MonoBehaviour
{
    /// <summary>Sets the player down and flies off.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DropPlayer() => Object.Destroy(gameObject);
}

public class Inventory
{
    public Action m_onChanged;
    private readonly List<ItemDrop.ItemData> m_inventory = new();

    public void AddItem(ItemDrop.ItemData item)
    {
        m_inventory.Add(item);
        m_onChanged?.Invoke();
    }

    /// <summary>
    /// The quality and world-level arguments are ignored, and every stack whose shared name matches
    /// is counted. The game uses these arguments to leave out items of another quality or world
    /// level.
    /// </summary>
    public int CountItems(string name, int quality = -1, bool matchWorldLevel = true) =>
        m_inventory.Where(item => item.m_shared.m_name == name).Sum(item => item.m_stack);

    public void RemoveItem(string name, int amount, int itemQuality = -1, bool worldLevelBased = true)
    {
        foreach (ItemDrop.ItemData item in m_inventory.Where(item => item.m_shared.m_name == name).ToList())
        {
            int taken = Math.Min(amount, item.m_stack);
            amount -= taken;
            if (taken == item.m_stack) m_inventory.Remove(item);
            else item.m_stack -= taken;
        }
        m_onChanged?.Invoke();
    }
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public Skills.SkillType m_skillType;
            public HitData.DamageTypes m_damages;
            public int m_toolTier;
        }

        public SharedData m_shared = new();
        public int m_stack = 1;
    }

    public ItemData m_itemData = new();

    /// <summary>A dropped copy gets item data of its own.</summary>
    public static void OnCreateNew(GameObject go, bool cheatedTool)
    {
        ItemDrop drop = go.GetComponent<ItemDrop>();
        if (drop != null)
        {
            drop.m_itemData = new ItemData { m_shared = drop.m_itemData.m_shared, m_stack = drop.m_itemData.m_stack };
        }
    }
}

public class DropTable
{
    public class DropData
    {
        public GameObject m_item;
        public int m_stackMin = 1;
        public int m_stackMax = 1;
    }

    public List<DropData> m_drops = new();

    /// <summary>
    /// Every entry drops, each with a stack between m_stackMin and m_stackMax inclusive, since
    /// Unity's integer Random.Range leaves out its upper bound. The game's DropTable also applies a
    /// drop chance, a minimum and maximum number of drops, weighted picks and one-of-each; none of
    /// these are modelled here.
    /// </summary>
    public List<GameObject> GetDropList() =>
        m_drops.SelectMany(drop => Enumerable.Repeat(drop.m_item, UnityEngine.Random.Range(drop.m_stackMin, drop.m_stackMax + 1))).ToList();
}

public class Game
{
    public static Game instance;

    public Game() => instance = this;

    /// <summary>Nothing converts here: a drop comes out as its own stack.</summary>
    public GameObject CheckDropConversion(HitData hitData, ItemDrop itemDrop, GameObject dropPrefab, ref int stackSize)
    {
        stackSize = itemDrop.m_itemData.m_stack;
        return dropPrefab;
    }
}

public class CharacterDrop : MonoBehaviour
{
    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_onePerPlayer;
        public bool m_levelMultiplier = true;
        public bool m_dontScale;
    }

    public List<Drop> m_drops = new();
}

public class Aoe : MonoBehaviour
{
}

public class TreeBase : MonoBehaviour
{
    public GameObject m_stubPrefab;
}

public class TreeLog : MonoBehaviour
{
    public float m_health = 60f;
    public int m_minToolTier;
    public DropTable m_dropWhenDestroyed = new();
    public float m_spawnDistance = 2f;
    public GameObject m_subLogPrefab;
    public Transform[] m_subLogPoints = Array.Empty<Transform>();

    public void Damage(HitData hit)
    {
        // Health falls by the hit's raw chop value as soon as the tier check passes. No damage
        // modifiers are applied and no network call is made, whereas the game runs a log's damage
        // through its modifiers on the object's owner.
        if (hit.Breaks(ref m_health, m_minToolTier))
        {
            Destroy(hit, false);
        }
    }

    /// <summary>The game's own end of a log: its drops fall and a sub-log spawns at each point.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Destroy(HitData hitData, bool cheatedTool)
    {
        foreach (GameObject drop in m_dropWhenDestroyed.GetDropList())
        {
            ItemDrop.OnCreateNew(Instantiate(drop, transform.position, Quaternion.identity), cheatedTool);
        }
        foreach (Transform point in m_subLogPrefab == null ? Array.Empty<Transform>() : m_subLogPoints)
        {
            Instantiate(m_subLogPrefab, point.position, point.rotation);
        }
        ZNetScene.instance.Destroy(gameObject);
    }
}

public class Destructible : MonoBehaviour
{
    public float m_health = 10f;
    public int m_minToolTier;

    public void Damage(HitData hit)
    {
        if (hit.Breaks(ref m_health, m_minToolTier))
        {
            ZNetScene.instance.Destroy(gameObject);
        }
    }
}

public class RuneStone : MonoBehaviour
{
    public string m_name = "$piece_lore";
    public string m_text = "";

    /// <summary>The game's own reading of a rune stone.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool hold)
    {
        if (hold)
        {
            return false;
        }
        TextViewer.instance.ShowText(TextViewer.Style.Rune, m_name, m_text, true);
        return true;
    }
}

public class TextViewer
{
    public enum Style { Rune }

    public static TextViewer instance;
    public string m_topic;
    public string m_text;

    public TextViewer() => instance = this;

    public void ShowText(Style style, string topic, string text, bool autoHide)
    {
        m_topic = Localization.instance.Localize(topic);
        m_text = Localization.instance.Localize(text);
    }
}

public class ZDOVars
{
    public static readonly int s_location = "location".GetStableHashCode();
    public static readonly int s_seed = "seed".GetStableHashCode();
}

public class ZDO
{
    public enum ObjectType { Default, Solid }

    private readonly Dictionary<int, object> m_values = new();
    private readonly Vector3 m_position;
    private int m_prefab;

    public ZDO(Vector3 position, int prefab)
    {
        m_position = position;
        m_prefab = prefab;
    }

    public bool Persistent { get; set; }
    public bool Distant { get; set; }
    public ObjectType Type { get; set; }
    public Quaternion Rotation { get; private set; } = Quaternion.identity;

    public int GetPrefab() => m_prefab;
    public void SetPrefab(int prefab) => m_prefab = prefab;
    public Vector3 GetPosition() => m_position;
    public void SetRotation(Quaternion rotation) => Rotation = rotation;
    public void Set(string name, string value) => m_values[name.GetStableHashCode()] = value;
    public void Set(int hash, int value, bool okForNotOwner) => m_values[hash] = value;
    public string GetString(string name, string defaultValue) => m_values.TryGetValue(name.GetStableHashCode(), out object v) ? (string)v : defaultValue;
    public int GetInt(int hash, int defaultValue) => m_values.TryGetValue(hash, out object v) ? (int)v : defaultValue;
}

public class SimulationDistance
{
    public readonly int m_area;
    public readonly int m_distantArea;
    public readonly bool m_includeDistant;

    public SimulationDistance(int area, int distantArea, bool includeDistant)
    {
        m_area = area;
        m_distantArea = distantArea;
        m_includeDistant = includeDistant;
    }
}

public class ZDOMan
{
    public static ZDOMan instance;
    private readonly Dictionary<Vector2i, List<ZDO>> m_objectsBySector = new();

    public ZDOMan() => instance = this;

    public ZDO CreateNewZDO(Vector3 position, int prefabHash)
    {
        var zdo = new ZDO(position, prefabHash);
        Vector2i sector = ZoneSystem.GetZone(position);
        if (!m_objectsBySector.TryGetValue(sector, out List<ZDO> objects))
        {
            m_objectsBySector[sector] = objects = new List<ZDO>();
        }
        objects.Add(zdo);
        return zdo;
    }

    /// <summary>The ZDOs of the zones within the area around the sector; the distant list is left to its caller.</summary>
    public void FindSectorObjects(Vector2i sector, SimulationDistance distance, List<ZDO> sectorObjects, List<ZDO> distantSectorObjects)
    {
        for (int x = sector.x - distance.m_area; x <= sector.x + distance.m_area; x++)
        {
            for (int y = sector.y - distance.m_area; y <= sector.y + distance.m_area; y++)
            {
                if (m_objectsBySector.TryGetValue(new Vector2i(x, y), out List<ZDO> objects))
                {
                    sectorObjects.AddRange(objects);
                }
            }
        }
    }
}

public class ZNet
{
    public static ZNet instance;
    private readonly bool m_isServer;

    public ZNet(bool isServer)
    {
        m_isServer = isServer;
        instance = this;
    }

    public bool IsServer() => m_isServer;
}

public class ZNetView : MonoBehaviour
{
    public ZDO m_zdo;

    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new();
    private readonly Dictionary<int, GameObject> m_namedPrefabs = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        foreach (GameObject prefab in m_prefabs)
        {
            m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        }
    }

    public GameObject GetPrefab(string name) => m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out GameObject prefab) ? prefab : null;

    /// <summary>
    /// Only the Unity object is destroyed here. The game's ZNetScene.Destroy also destroys the
    /// object's ZDO when this peer owns it, but this stub leaves any ZDO in ZDOMan.
    /// </summary>
    public new void Destroy(GameObject go) => Object.Destroy(go);
}

public class WorldGenerator
{
    public static WorldGenerator instance;
    private readonly Func<float, float, float> m_height;

    public WorldGenerator(Func<float, float, float> height)
    {
        m_height = height;
        instance = this;
    }

    public float GetHeight(Vector3 position) => m_height(position.x, position.z);
}

/// <summary>The ground of one 64 m zone around its position.</summary>
public class Heightmap : MonoBehaviour
{
    private bool m_generated;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Generate()
    {
        m_generated = WorldGenerator.instance != null;
        return m_generated;
    }

    public static bool GetHeight(Vector3 worldPos, out float height)
    {
        height = 0f;
        foreach (Heightmap heightmap in Object.FindObjectsByType<Heightmap>(FindObjectsSortMode.None))
        {
            Vector3 center = heightmap.transform.position;
            if (heightmap.m_generated && Mathf.Abs(worldPos.x - center.x) <= 32f && Mathf.Abs(worldPos.z - center.z) <= 32f)
            {
                // The height comes straight from the function given to WorldGenerator for any
                // point within 32 m of a generated zone's centre on x and z. The game instead
                // samples the zone's own height data, so terrain changes would show up there but
                // not here.
                height = WorldGenerator.instance.GetHeight(worldPos);
                return true;
            }
        }
        return false;
    }
}

public class ZoneSystem : MonoBehaviour
{
    public class ZoneLocation
    {
        /// <summary>The location's asset, "Name.prefab".</summary>
        public string m_prefab;

        public string m_prefabName => Path.GetFileNameWithoutExtension(m_prefab);
    }

    public class LocationInstance
    {
        public ZoneLocation m_location;
        public Vector3 m_position;
    }

    public static ZoneSystem instance;
    public GameObject m_locationProxyPrefab;
    public List<ZoneLocation> m_locations = new();
    /// <summary>Where the world file put each location; known once loaded.</summary>
    public List<LocationInstance> m_savedLocationInstances = new();
    private readonly List<LocationInstance> m_locationInstances = new();

    public void Awake() => instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Load() => m_locationInstances.AddRange(m_savedLocationInstances);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public List<LocationInstance> GetLocationList() => m_locationInstances;

    public ZoneLocation GetLocation(int hash) => m_locations.FirstOrDefault(l => l.m_prefabName.GetStableHashCode() == hash);

    public static Vector2i GetZone(Vector3 point) =>
        new((int)Math.Floor((point.x + 32f) / 64f), (int)Math.Floor((point.z + 32f) / 64f));
}
