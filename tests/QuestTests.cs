/*
 * Tests the rune stone quest from the temple onward. A world whose saved temple location is given
 * is expected to place the site 15 m north; generating the heightmap around the site is what leads
 * to a tagged location proxy there, and LoadRuneStone then builds a stone from that proxy.
 * Interacting with the stone moves the player's progress from NotStarted through
 * CollectingMaterials to unlocked once the heart of Eikthyr is carried, and the quest panel is
 * expected to follow each stage.
 */
using System.Linq;
using HexRunicArts.Assets;
using HexRunicArts.Core.Services;
using HexRunicArts.Example;
using HexRunicArts.Models;
using HexRunicArts.Services.Lore;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace HexRunicArts.Tests
{
    public class QuestTests : PluginTest
    {
        /// <summary>
        /// ZDO string key that the site's proxy is expected to carry with the value
        /// "StartTempleRuneStone".
        /// </summary>
        private const string Tag = "HexRunicArts_RuneStoneId";

        /// <summary>
        /// The heightmap must come before LoadRuneStone, which returns null when no proxy is near.
        /// The player is not a new character, so no Valkyrie is involved.
        /// </summary>
        private (RuneStone, Player) StartAtTheRuneStone()
        {
            World = new StandInWorld(Temple);
            World.GenerateHeightmap(Site);
            return (World.LoadRuneStone(Site), World.SpawnPlayer(Site, newCharacter: false));
        }

        /// <summary>
        /// Awake has already run once in the StandInWorld constructor, so this second call checks
        /// the heart drop is not added twice.
        /// </summary>
        [Fact]
        public void EikthyrHoldsTheHeartOnceAfterEachAwake()
        {
            World = new StandInWorld(Temple);
            ZNetScene.instance.Awake();

            CharacterDrop.Drop heart = Assert.Single(World.Eikthyr.GetComponent<CharacterDrop>().m_drops,
                drop => drop.m_prefab == AssetBundleHelper.EikthyrHeart);
            // Exactly one heart, at a chance of 1.
            Assert.Equal((1, 1, 1f), (heart.m_amountMin, heart.m_amountMax, heart.m_chance));
        }

        [Fact]
        public void StartTempleGivesTheSiteFifteenMetresNorthAtGroundHeight()
        {
            // Height is x/10 + z/5; at the site (200, -85) that gives 20 - 17 = 3.
            World = new StandInWorld(Temple, (x, z) => x / 10f + z / 5f);

            Assert.Equal(new Vector3(200f, 3f, -85f), StartTempleService.RuneStonePosition);
        }

        [Fact]
        public void FlatClearSiteGetsOneTaggedRuneStoneProxy()
        {
            World = new StandInWorld(Temple);
            // Two heightmaps are generated, yet a single proxy is expected, so a second generation
            // must not add another.
            World.GenerateHeightmap(new Vector3(192f, 0f, -64f));
            World.GenerateHeightmap(new Vector3(192f, 0f, -128f));

            ZDO proxy = Assert.Single(StandInWorld.Proxies(Site));
            Assert.Equal(Site, proxy.GetPosition());
            Assert.Equal("Runestone_Meadows".GetStableHashCode(), proxy.GetInt(ZDOVars.s_location, 0));
            Assert.Equal("StartTempleRuneStone", proxy.GetString(Tag, ""));
        }

        /// <summary>
        /// "steep" makes height equal z, a slope of 1; "blocked" puts a collider 1.5 m east and 1 m
        /// up from the site; "client" builds a world that is not the server; "far" generates ground
        /// only around the origin.
        /// </summary>
        [Theory]
        [InlineData("steep")]
        [InlineData("blocked")]
        [InlineData("client")]
        [InlineData("far")]
        public void SiteGetsNoRuneStoneWhenSteepBlockedOnAClientOrOutOfReach(string site)
        {
            World = new StandInWorld(Temple, site == "steep" ? (x, z) => z : null, isServer: site != "client");
            if (site == "blocked")
            {
                new GameObject("Tree").AddComponent<Collider>().transform.position = Site + new Vector3(1.5f, 1f, 0f);
            }
            World.GenerateHeightmap(site == "far" ? new Vector3(0f, 0f, 0f) : Site);

            Assert.Empty(StandInWorld.Proxies(Site));
        }

        /// <summary>
        /// A proxy already carrying the Runestone_Meadows location 2 m east of the site is expected
        /// to be tagged and reused, not joined by a second one.
        /// </summary>
        [Fact]
        public void UntaggedProxyAtTheSiteIsTaggedNotDoubled()
        {
            World = new StandInWorld(Temple);
            ZDO untagged = ZDOMan.instance.CreateNewZDO(Site + new Vector3(2f, 0f, 0f), StandInWorld.ProxyName.GetStableHashCode());
            untagged.Set(ZDOVars.s_location, "Runestone_Meadows".GetStableHashCode(), false);
            World.GenerateHeightmap(Site);

            Assert.Same(untagged, Assert.Single(StandInWorld.Proxies(Site)));
            Assert.Equal("StartTempleRuneStone", untagged.GetString(Tag, ""));
        }

        /// <summary>
        /// After leaving one world, a new world with another temple must get its own site; the
        /// heightmap at that temple spans 64 m, so it covers the site 15 m north.
        /// </summary>
        [Fact]
        public void SecondWorldGetsItsOwnRuneStone()
        {
            World = new StandInWorld(Temple);
            World.GenerateHeightmap(Site);
            World.Dispose();
            var otherTemple = new Vector3(-500f, 0f, 300f);
            World = new StandInWorld(otherTemple);
            World.GenerateHeightmap(otherTemple);

            Assert.Single(StandInWorld.Proxies(otherTemple + new Vector3(0f, StandInWorld.Ground, 15f)));
        }

        /// <summary>
        /// Each Read interacts once and returns the text shown. The first read starts the quest,
        /// the second shows 0 of 1 hearts, the one after DefeatEikthyr takes the heart and stores
        /// progress "2", and the last shows the finished text.
        /// </summary>
        [Fact]
        public void RuneStoneQuestTakesTheHeartAndUnlocksSplintering()
        {
            (RuneStone stone, Player player) = StartAtTheRuneStone();
            string Read()
            {
                // The quest stone is expected to report false from Interact while still showing
                // its own topic and text.
                Assert.False(stone.Interact(player, false));
                Assert.Equal("The First Rune", TextViewer.instance.m_topic);
                return TextViewer.instance.m_text;
            }

            Assert.StartsWith("The stone hums beneath your hand.", Read());
            Assert.Equal(SplinteringProgressModel.CollectingMaterials, LoreProgressionService.GetSplinteringProgress(player));
            Assert.Equal("The rune waits for its offering. Heart of Eikthyr: 0/1", Read());
            World.DefeatEikthyr();
            Assert.Contains("press LeftShift + F to splinter", Read());
            Assert.Equal(0, player.GetInventory().CountItems("$item_hexrunicarts_eikthyrheart"));
            Assert.Equal("2", player.m_customData["HexRunicArts_SplinteringProgress"]);
            Assert.Equal("The rune of Splintering is already yours. Hold an axe and press LeftShift + F to use it.", Read());
        }

        /// <summary>
        /// A hold interaction and a player who is not the local one leave no text and no progress;
        /// a stone named otherwise keeps the game's own result and text.
        /// </summary>
        [Fact]
        public void HoldingOrAnotherPlayerDoesNothingAndOtherRuneStonesKeepTheGamesText()
        {
            (RuneStone stone, Player player) = StartAtTheRuneStone();
            Player other = new GameObject("Other").AddComponent<Player>();

            Assert.False(stone.Interact(player, true));
            Assert.False(stone.Interact(other, false));
            Assert.Null(TextViewer.instance.m_text);
            Assert.Equal(SplinteringProgressModel.NotStarted, LoreProgressionService.GetSplinteringProgress(other));
            Assert.Equal(SplinteringProgressModel.NotStarted, LoreProgressionService.GetSplinteringProgress(player));

            RuneStone plain = new GameObject("Runestone_Greydwarfs").AddComponent<RuneStone>();
            plain.m_text = "Old words";
            Assert.True(plain.Interact(player, false));
            Assert.Equal("Old words", TextViewer.instance.m_text);
        }

        /// <summary>
        /// A new character's panel stays hidden until the Valkyrie drops the player, then follows
        /// the quest text.
        /// </summary>
        [Fact]
        public void QuestPanelFollowsTheStagesAndCollapses()
        {
            World = new StandInWorld(Temple);
            World.GenerateHeightmap(Site);
            RuneStone stone = World.LoadRuneStone(Site);
            var body = new GameObject("Player");
            Player player = body.AddComponent<Player>();
            Player.m_localPlayer = player;
            player.OnSpawned(true);
            Assert.False(Panel.activeSelf);
            Object.FindObjectsByType<Valkyrie>(FindObjectsSortMode.None).Single().DropPlayer();
            Assert.True(Panel.activeSelf);
            Assert.Equal("Find the rune stone north of the sacrificial stones.", PanelText);

            stone.Interact(player, false);
            Assert.Equal("Retrieve the heart of Eikthyr.\nHeart of Eikthyr: 0/1\nReturn to the rune stone.", PanelText);
            World.DefeatEikthyr();
            Assert.Contains("Heart of Eikthyr: 1/1", PanelText);

            Button button = Panel.GetComponentsInChildren<Button>()[0];
            button.onClick.Invoke();
            // Rebuilding the GUI keeps the collapsed state: 48 high with "+", and clicking again
            // restores 140 with "-".
            GUIManager.StartGameScene();
            button = Panel.GetComponentsInChildren<Button>()[0];
            Assert.Equal((48f, "+"), (Panel.GetComponent<RectTransform>().sizeDelta.y, button.GetComponentInChildren<Text>().text));
            button.onClick.Invoke();
            Assert.Equal((140f, "-"), (Panel.GetComponent<RectTransform>().sizeDelta.y, button.GetComponentInChildren<Text>().text));

            // Finishing the quest hides the panel; resetting progress and respawning shows it
            // again, and destroying the player's body hides it.
            stone.Interact(player, false);
            Assert.False(Panel.activeSelf);
            LoreProgressionService.SetSplinteringProgress(player, SplinteringProgressModel.NotStarted);
            player.OnSpawned(false);
            Assert.True(Panel.activeSelf);
            Object.Destroy(body);
            Assert.False(Panel.activeSelf);
        }
    }
}
