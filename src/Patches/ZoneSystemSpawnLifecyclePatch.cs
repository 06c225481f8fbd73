/*
 * Ties the cached start-temple data to the ZoneSystem's lifetime. The temple is searched after
 * Load and cleared on OnDestroy together with HeightmapLifecyclePatch's state, so each world
 * session starts fresh.
 */
using HarmonyLib;
using HexRunicArts.Core.Services;

namespace HexRunicArts.Patches
{
    [HarmonyPatch]
    internal static class ZoneSystemSpawnLifecyclePatch
    {
        [HarmonyPatch(typeof(ZoneSystem), nameof(ZoneSystem.Load))]
        [HarmonyPostfix]
        private static void LoadPostfix()
        {
            StartTempleService.FindStartTemple();
        }

        [HarmonyPatch(typeof(ZoneSystem), nameof(ZoneSystem.OnDestroy))]
        [HarmonyPostfix]
        private static void OnDestroyPostfix()
        {
            StartTempleService.Reset();
            HeightmapLifecyclePatch.Reset();
        }
    }
}
