using System;
using System.Collections.Generic;
using System.Linq;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace HexRunicArts.Example
{
    /// <summary>
    /// The host's part: a small stand-in world, built and played in the order the game does.
    /// </summary>
    public sealed class StandInWorld : IDisposable
    {
        public const float Ground = 30f;
        public const string ProxyName = "LocationProxy";

        public readonly GameObject Eikthyr;
        public readonly GameObject Wood;
        private readonly GameObject _halfLog;

        /// <summary>Loads the plug-in as BepInEx does: on a manager object that outlives every scene.</summary>
        public static GameObject LoadPlugin()
        {
            var manager = new GameObject("BepInEx_Manager");
            Object.DontDestroyOnLoad(manager);
            manager.AddComponent<Plugin>();
            return manager;
        }

        /// <summary>Starts a world: ZNetScene.Awake, the custom GUI, then ZoneSystem.Load with the temple where it is given.</summary>
        public StandInWorld(Vector3 templePosition, Func<float, float, float> height = null, bool isServer = true)
        {
            new ZDOMan();
            new ZNet(isServer);
            new Game();
            new TextViewer();
            new WorldGenerator(height ?? ((x, z) => Ground));

            Wood = Prefab("Wood", "$item_wood");
            Eikthyr = Prefab("Eikthyr");
            Eikthyr.AddComponent<CharacterDrop>().m_drops.Add(
                new CharacterDrop.Drop { m_prefab = Prefab("TrophyEikthyr", "$item_trophy_eikthyr") });
            GameObject stump = Prefab("BeechStub");
            GameObject tree = Prefab("Beech1");
            tree.AddComponent<TreeBase>().m_stubPrefab = stump;
            GameObject lightning = Prefab("lightningAOE");
            lightning.AddComponent<Aoe>();
            lightning.AddComponent<Collider>().isTrigger = true;
            _halfLog = Log(Prefab("beech_log_half"), 0, 0);

            ZNetScene scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
            scene.m_prefabs = new List<GameObject> { Wood, Eikthyr, stump, tree, lightning, _halfLog };
            scene.Awake();

            GUIManager.StartGameScene();

            ZoneSystem zones = new GameObject("_ZoneSystem").AddComponent<ZoneSystem>();
            zones.m_locationProxyPrefab = Prefab(ProxyName);
            var temple = new ZoneSystem.ZoneLocation { m_prefab = "StartTemple.prefab" };
            zones.m_locations.Add(temple);
            zones.m_locations.Add(new ZoneSystem.ZoneLocation { m_prefab = "Runestone_Meadows.prefab" });
            zones.m_savedLocationInstances.Add(new ZoneSystem.LocationInstance { m_location = temple, m_position = templePosition });
            zones.Load();
        }

        /// <summary>The ground of the zone around a position is built; its terrain collider tops the ground.</summary>
        public Heightmap GenerateHeightmap(Vector3 position)
        {
            var zone = new GameObject("Heightmap");
            zone.transform.position = new Vector3(position.x, 0f, position.z);
            Collider terrain = zone.AddComponent<Collider>();
            terrain.center = new Vector3(0f, Ground - 0.5f, 0f);
            terrain.size = new Vector3(64f, 1f, 64f);
            Heightmap heightmap = zone.AddComponent<Heightmap>();
            heightmap.Generate();
            return heightmap;
        }

        /// <summary>The location proxies in the zones around a position.</summary>
        public static List<ZDO> Proxies(Vector3 near)
        {
            var zdos = new List<ZDO>();
            ZDOMan.instance.FindSectorObjects(ZoneSystem.GetZone(near), new SimulationDistance(1, 0, false), zdos, null);
            return zdos.FindAll(zdo => zdo.GetPrefab() == ProxyName.GetStableHashCode());
        }

        /// <summary>The game builds the location of the first location proxy near a position: a rune stone under its ZNetView.</summary>
        public RuneStone LoadRuneStone(Vector3 near)
        {
            ZDO proxy = Proxies(near).FirstOrDefault();
            if (proxy == null)
            {
                return null;
            }
            var location = new GameObject(ProxyName);
            location.transform.position = proxy.GetPosition();
            location.AddComponent<ZNetView>().m_zdo = proxy;
            var stone = new GameObject("Runestone_Meadows");
            stone.transform.parent = location.transform;
            return stone.AddComponent<RuneStone>();
        }

        /// <summary>The local player spawns; a new character is first set down by the Valkyrie.</summary>
        public Player SpawnPlayer(Vector3 position, bool newCharacter)
        {
            var body = new GameObject("Player");
            body.transform.position = position;
            Player player = body.AddComponent<Player>();
            Player.m_localPlayer = player;
            player.OnSpawned(newCharacter);
            foreach (Valkyrie valkyrie in Object.FindObjectsByType<Valkyrie>(FindObjectsSortMode.None))
            {
                valkyrie.DropPlayer();
            }
            return player;
        }

        /// <summary>Eikthyr falls and the local player picks up all it drops.</summary>
        public void DefeatEikthyr()
        {
            foreach (CharacterDrop.Drop drop in Eikthyr.GetComponent<CharacterDrop>().m_drops)
            {
                Player.m_localPlayer.GetInventory().AddItem(drop.m_prefab.GetComponent<ItemDrop>().m_itemData);
            }
        }

        public static ItemDrop.ItemData Axe(int toolTier, float chop = 20f) => new()
        {
            m_shared = new ItemDrop.ItemData.SharedData
            {
                m_name = "$item_axe_bronze",
                m_skillType = Skills.SkillType.Axes,
                m_damages = { m_chop = chop },
                m_toolTier = toolTier
            }
        };

        /// <summary>A beech log lying along z, with two sub-log points.</summary>
        public TreeLog AddLog(Vector3 position, int minToolTier = 0) =>
            Log(new GameObject("beech_log") { transform = { position = position } }, minToolTier, 2).GetComponent<TreeLog>();

        /// <summary>A destructible of a prefab (a stump, a rock) with its ZDO.</summary>
        public Destructible AddDestructible(string prefabName, Vector3 position)
        {
            var body = new GameObject(prefabName) { transform = { position = position } };
            body.AddComponent<ZNetView>().m_zdo = ZDOMan.instance.CreateNewZDO(position, prefabName.GetStableHashCode());
            body.AddComponent<Collider>();
            return body.AddComponent<Destructible>();
        }

        /// <summary>The splinter hotkey (LeftShift + F) is pressed and the game asks a player, the local one by default, for the input.</summary>
        public static bool PressSplinterHotkey(Player player = null)
        {
            Input.Held.Add(KeyCode.LeftShift);
            Input.Pressed.Add(KeyCode.F);
            bool taken = (player ?? Player.m_localPlayer).TakeInput();
            Input.Held.Clear();
            Input.Pressed.Clear();
            return taken;
        }

        /// <summary>Leaves the world: the scene goes, and all in it is destroyed.</summary>
        public void Dispose() => SceneManager.LoadScene("start");

        private static GameObject Prefab(string name, string itemName = null)
        {
            var prefab = new GameObject(name);
            prefab.SetActive(false);
            if (itemName != null)
            {
                prefab.AddComponent<ItemDrop>().m_itemData.m_shared.m_name = itemName;
            }
            return prefab;
        }

        private GameObject Log(GameObject body, int minToolTier, int subLogs)
        {
            TreeLog log = body.AddComponent<TreeLog>();
            log.m_minToolTier = minToolTier;
            log.m_dropWhenDestroyed.m_drops.Add(new DropTable.DropData { m_item = Wood, m_stackMin = 2, m_stackMax = 2 });
            log.m_subLogPrefab = _halfLog;
            log.m_subLogPoints = Enumerable.Range(0, subLogs)
                .Select(i => new GameObject("SubLogPoint") { transform = { parent = body.transform, localPosition = new Vector3(0f, 0f, 2f * i - 1f) } }.transform)
                .ToArray();
            body.AddComponent<Collider>().size = new Vector3(1f, 1f, 4f);
            return body;
        }
    }
}
