/*
 * Tests the splinter hotkey in a world with the local player at ground height near the origin,
 * splintering unlocked and a tier-2 axe in the right hand. Splinter clears the player's messages,
 * presses LeftShift + F and returns the one message shown, so null means the hotkey acted without
 * complaint. InWorld lists the live components of a type, which lets a test check which logs,
 * drops, destructibles and lightning effects remain afterwards.
 */
using System.Linq;
using HexRunicArts.Example;
using HexRunicArts.Models;
using HexRunicArts.Services.Lore;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace HexRunicArts.Tests
{
    public class SplinterTests : PluginTest
    {
        private static readonly Vector3 Here = new(0f, StandInWorld.Ground, 0f);
        private readonly Player _player;

        public SplinterTests()
        {
            World = new StandInWorld(Temple);
            _player = World.SpawnPlayer(Here, newCharacter: false);
            // Progress is set straight away, so no rune stone is needed here.
            LoreProgressionService.SetSplinteringProgress(_player, SplinteringProgressModel.Unlocked);
            _player.m_rightItem = StandInWorld.Axe(toolTier: 2);
        }

        private static T[] InWorld<T>() where T : Component => Object.FindObjectsByType<T>(FindObjectsSortMode.None);

        private string Splinter()
        {
            _player.m_messages.Clear();
            StandInWorld.PressSplinterHotkey();
            // Null when no message was shown; SingleOrDefault throws if two or more were.
            return _player.m_messages.SingleOrDefault();
        }

        /// <summary>
        /// The logs sit 3 m and about 4.5 m away, inside the default radius of 10; the third is 30
        /// m away.
        /// </summary>
        [Fact]
        public void HotkeyTurnsEveryLogInReachStraightIntoWood()
        {
            World.AddLog(Here + new Vector3(3f, 0f, 0f));
            World.AddLog(Here + new Vector3(-4f, 0f, 2f));
            TreeLog far = World.AddLog(Here + new Vector3(30f, 0f, 0f));

            Assert.Null(Splinter());
            Assert.Equal(new[] { far }, InWorld<TreeLog>());
            // Each log drops 2 wood and each of its two sub-log points gives a half log dropping 2
            // more: 2 + 2 × 2 = 6 per log, 12 for both.
            Assert.Equal(12, InWorld<ItemDrop>().Count(drop => drop.m_itemData.m_shared.m_name == "$item_wood"));
            // The log at x = 3 lies at z = 0 and its sub-log points at local z of 2i - 1, that is
            // -1 and 1.
            Assert.Equal(new[] { -1f, 0f, 1f }, InWorld<ItemDrop>().Where(drop => drop.transform.position.x == 3f)
                .Select(drop => drop.transform.position.z).Distinct().OrderBy(z => z));
            Assert.Equal(1f, _player.m_skills.m_raised[Skills.SkillType.WoodCutting]);
            // The lightning effect is spawned but has its Aoe and collider off, so it deals no
            // damage.
            Aoe lightning = Assert.Single(InWorld<Aoe>());
            Assert.False(lightning.enabled);
            Assert.False(lightning.GetComponent<Collider>().enabled);
        }

        /// <summary>
        /// Each refusal in turn: locked, no item, an axe with 0 chop, and a tier-2 axe against a
        /// log needing tier 3. None of them removes a log or spawns lightning.
        /// </summary>
        [Fact]
        public void HotkeyRefusesWhenLockedWithoutAnAxeOrWithAWeakOne()
        {
            TreeLog hard = World.AddLog(Here + new Vector3(3f, 0f, 0f), minToolTier: 3);
            LoreProgressionService.SetSplinteringProgress(_player, SplinteringProgressModel.CollectingMaterials);
            Assert.Equal("Splintering has not been unlocked", Splinter());
            LoreProgressionService.SetSplinteringProgress(_player, SplinteringProgressModel.Unlocked);
            _player.m_rightItem = null;
            Assert.Equal("Equip an axe to splinter logs.", Splinter());
            _player.m_rightItem = StandInWorld.Axe(toolTier: 4, chop: 0f);
            Assert.Equal("Equip an axe to splinter logs.", Splinter());
            _player.m_rightItem = StandInWorld.Axe(toolTier: 2);
            Assert.Equal("Your axe is too weak to splinter this wood.", Splinter());
            Assert.Equal(new[] { hard }, InWorld<TreeLog>());
            Assert.Empty(InWorld<Aoe>());
        }

        /// <summary>
        /// With input blocked, or when the pressing player is not the local one, nothing happens
        /// and the log stays.
        /// </summary>
        [Fact]
        public void HotkeyDoesNothingWithoutInputOrForAnotherPlayer()
        {
            World.AddLog(Here + new Vector3(3f, 0f, 0f));
            Player.s_inputBlocked = true;
            Assert.Null(Splinter());
            Player.s_inputBlocked = false;
            Player.m_localPlayer = new GameObject("Other").AddComponent<Player>();
            StandInWorld.PressSplinterHotkey(_player);
            Assert.Empty(_player.m_messages);
            Assert.Single(InWorld<TreeLog>());
        }

        /// <summary>
        /// The log is exactly 3 m away: a radius of 2 misses it and 3 reaches it, so the edge
        /// counts as in reach.
        /// </summary>
        [Fact]
        public void RadiusSettingMovesTheReach()
        {
            World.AddLog(Here + new Vector3(3f, 0f, 0f));
            Plugin.SplinterRadius.Value = 2;
            Assert.Equal("There are no logs in reach to splinter.", Splinter());
            Plugin.SplinterRadius.Value = 3;
            Assert.Null(Splinter());
            Assert.Empty(InWorld<TreeLog>());
        }

        /// <summary>
        /// With stump destroying off, a stump alone gives the no-logs message and all three
        /// destructibles stay. With it on, only the near BeechStub goes and no message is shown;
        /// the rock and the stump 20 m away stay, and with the effect off no lightning is spawned.
        /// </summary>
        [Fact]
        public void StumpsInReachGoWhenEnabledAndOtherDestructiblesStay()
        {
            Destructible rock = World.AddDestructible("rock1", Here + new Vector3(2f, 0f, 0f));
            Destructible farStump = World.AddDestructible("BeechStub", Here + new Vector3(20f, 0f, 0f));
            World.AddDestructible("BeechStub", Here + new Vector3(-2f, 0f, 0f));
            Plugin.EnableStumpDestroy.Value = false;
            Assert.Equal("There are no logs in reach to splinter.", Splinter());
            Assert.Equal(3, InWorld<Destructible>().Length);

            Plugin.EnableStumpDestroy.Value = true;
            Plugin.EnableSplinterEffect.Value = false;
            Assert.Null(Splinter());
            Assert.Equal(new[] { rock, farStump }, InWorld<Destructible>());
            Assert.Empty(InWorld<Aoe>());
        }

        /// <summary>
        /// A plain chop of 100 at tier 2 still splits the log into two half logs at its sub-log
        /// points.
        /// </summary>
        [Fact]
        public void OrdinaryChoppingRunsTheGamesOwnDestroy()
        {
            TreeLog log = World.AddLog(Here + new Vector3(3f, 0f, 0f));
            log.Damage(new HitData { m_damage = { m_chop = 100f }, m_toolTier = 2 });

            Assert.Equal(2, InWorld<TreeLog>().Count(sub => sub.name == "beech_log_half"));
            Assert.DoesNotContain(log, InWorld<TreeLog>());
        }
    }
}
