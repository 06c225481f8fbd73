/*
 * Base for the xunit tests that share static game state such as Player.m_localPlayer and the
 * Plugin settings, which is why test parallelization is turned off for the assembly. The Manager
 * field initializer loads the plug-in before any derived constructor runs, so a test or
 * constructor can build a StandInWorld with the mod already active. Dispose then undoes a test in
 * a fixed order: the world is left first, then the plug-in's manager is destroyed, then the static
 * input block is cleared.
 */
using System;
using System.Linq;
using HexRunicArts.Assets;
using HexRunicArts.Core.Services;
using HexRunicArts.Example;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HexRunicArts.Tests
{
    /// <summary>Each test loads the mod as BepInEx does and leaves the world, then unloads the mod.</summary>
    public abstract class PluginTest : IDisposable
    {
        /// <summary>
        /// The Site is the Temple moved 15 m along z and raised to StandInWorld.Ground, which is
        /// 30.
        /// </summary>
        protected static readonly Vector3 Temple = new(200f, 0f, -100f);
        protected static readonly Vector3 Site = new(200f, StandInWorld.Ground, -85f);
        /// <summary>
        /// Base-class field initializers run before every constructor body, including
        /// SplinterTests' own.
        /// </summary>
        protected readonly GameObject Manager = StandInWorld.LoadPlugin();
        protected StandInWorld World;

        /// <summary>
        /// The first RectTransform under the custom GUI front, inactive ones included; null once
        /// nothing is left there.
        /// </summary>
        protected static GameObject Panel => GUIManager.CustomGUIFront.GetComponentsInChildren<RectTransform>(true).FirstOrDefault()?.gameObject;

        /// <summary>
        /// The third Text found in the panel, inactive ones included.
        /// </summary>
        protected static string PanelText => Panel.GetComponentsInChildren<Text>(true)[2].text;

        public void Dispose()
        {
            // World is null in a test that never built one.
            World?.Dispose();
            Object.Destroy(Manager);
            // Reset here because a test can set this static flag and fail before restoring it.
            Player.s_inputBlocked = false;
        }
    }

    public class PluginTests : PluginTest
    {
        /// <summary>
        /// Checks defaults and clamping (80 becomes 50, 0 becomes 1), the registered heart item,
        /// and that after the manager goes the hotkey adds no message and the panel is gone.
        /// </summary>
        [Fact]
        public void LoadBindsSettingsRegistersHeartAndPatches_UnloadRemovesPatchesAndPanel()
        {
            Assert.Equal("LeftShift + F", Plugin.SplinterHotkey.Value.ToString());
            Assert.Equal(10, Plugin.SplinterRadius.Value);
            Assert.True(Plugin.EnableSplinterEffect.Value);
            Assert.True(Plugin.EnableStumpDestroy.Value);
            Plugin.SplinterRadius.Value = 80;
            Assert.Equal(50, Plugin.SplinterRadius.Value);
            Plugin.SplinterRadius.Value = 0;
            Assert.Equal(1, Plugin.SplinterRadius.Value);
            Assert.Equal("$item_hexrunicarts_eikthyrheart", AssetBundleHelper.EikthyrHeart.GetComponent<ItemDrop>().m_itemData.m_shared.m_name);
            Assert.Contains(ItemManager.Instance.Items, item => item.ItemPrefab.name == "EikthyrHeart");

            World = new StandInWorld(Temple);
            Player player = World.SpawnPlayer(Temple, newCharacter: false);
            Assert.True(Panel.activeSelf);
            StandInWorld.PressSplinterHotkey();
            Assert.Equal(new[] { "Splintering has not been unlocked" }, player.m_messages);

            Object.Destroy(Manager);
            StandInWorld.PressSplinterHotkey();
            Assert.Single(player.m_messages);
            Assert.Null(Panel);
            World.Dispose();
            StartTempleService.Reset(); // the world was left after the mod was gone
        }
    }
}
