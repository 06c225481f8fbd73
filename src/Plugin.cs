/*
 * BepInEx entry point that depends on Jotunn and requires every client to have the mod at a
 * matching minor version. Awake loads the asset bundle and items, binds the config entries and
 * initializes the quest tracker GUI. Only then does it apply all Harmony patches in this assembly,
 * so Log and the config entries exist before patched code reads them. OnDestroy removes the GUI
 * and patches and clears the static references.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using HexRunicArts.Assets;
using HexRunicArts.Core.GUI;
using HexRunicArts.Core.Services;
using Jotunn.Utils;
using UnityEngine;

namespace HexRunicArts
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    public class Plugin : BaseUnityPlugin
    {
        private const string PluginGuid = "com.hex.runicarts";
        private const string PluginName = "HexRunicArts";
        private const string PluginVersion = "1.0.1";

        /// <summary>
        /// The instance is keyed by the plugin GUID, and UnpatchSelf later removes only patches
        /// made through it.
        /// </summary>
        private Harmony _harmonyInstance;
        internal static ConfigEntry<KeyboardShortcut> SplinterHotkey;
        internal static ConfigEntry<int> SplinterRadius;
        internal static ConfigEntry<bool> EnableSplinterEffect;
        internal static ConfigEntry<bool> EnableStumpDestroy;
        internal static ManualLogSource Log;
        internal static Plugin Instance;

        private void Awake()
        {
            Instance = this;
            Log = Logger;
            AssetBundleHelper.LoadAssetBundle();
            ItemManagerService.Init();
            // The default shortcut is Left Shift + F.
            SplinterHotkey = Config.Bind(
                "Splinter",
                "SplinterHotkey",
                new KeyboardShortcut(KeyCode.F, KeyCode.LeftShift),
                "Hotkey to activate Splinter ability.");

            // The acceptable range limits the radius to whole metres from 1 to 50.
            SplinterRadius = Config.Bind(
                "Splinter",
                "SplinterRadius",
                10,
                new ConfigDescription(
                    "Radius within which logs will be splintered. Measured in meters.",
                    new AcceptableValueRange<int>(1, 50)));

            EnableSplinterEffect = Config.Bind(
                "Splinter",
                "EnableSplinterEffect",
                true,
                "Enable or disable the visual effect when logs are splintered.");

            // The stored key name differs from the field name, and renaming it would orphan
            // existing config values.
            EnableStumpDestroy = Config.Bind(
                "Splinter",
                "EnableTreeTrunkDestroy",
                true,
                "Enable or disable the destruction of tree trunks.");

            RunicQuestTrackerGui.Init();

            Assembly assembly = Assembly.GetExecutingAssembly();
            _harmonyInstance = new Harmony(PluginGuid);
            _harmonyInstance.PatchAll(assembly);

            Log.LogInfo($"{PluginName} v{PluginVersion} loaded.");
        }

        private void OnDestroy()
        {
            Log.LogInfo($"{PluginName} v{PluginVersion} unloaded.");

            RunicQuestTrackerGui.Destroy();

            // The null-conditional covers the case where Awake stopped before the Harmony instance
            // was created.
            _harmonyInstance?.UnpatchSelf();
            _harmonyInstance = null;
            Instance = null;
            Log = null;
        }
    }
}
