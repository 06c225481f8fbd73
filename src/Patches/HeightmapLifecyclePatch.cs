/*
 * Spawns the start temple's rune stone once terrain near it exists. Each successful
 * Heightmap.Generate within 64 units on both x and z of the stored position triggers a check. If a
 * stone already exists, or a valid spot is found and a stone spawns there, a flag is set that
 * stops further attempts until Reset.
 */
using HarmonyLib;
using HexRunicArts.Core.Services;
using HexRunicArts.Core.Services.RuneStone;
using UnityEngine;

namespace HexRunicArts.Patches
{
    [HarmonyPatch]
    internal static class HeightmapLifecyclePatch
    {
        private static bool _placementValidated;

        internal static void Reset()
        {
            _placementValidated = false;
        }

        [HarmonyPatch(typeof(Heightmap), nameof(Heightmap.Generate))]
        [HarmonyPostfix]
        private static void HeightmapGeneratePostfix(
            Heightmap __instance,
            bool __result)
        {
            if (!__result || _placementValidated || !StartTempleService.IsInitialized)
            {
                return;
            }

            Vector3 heightmapPosition = __instance.transform.position;
            Vector3 preferredPosition = StartTempleService.RuneStonePosition;

            // This is a square test, not a circle. A heightmap at x=100 against a stone at x=170
            // differs by 70 and is skipped.
            if (Mathf.Abs(heightmapPosition.x - preferredPosition.x) > 64f ||
                Mathf.Abs(heightmapPosition.z - preferredPosition.z) > 64f)
            {
                return;
            }

            if (RuneStoneSpawnService.Exists(preferredPosition))
            {
                _placementValidated = true;

                return;
            }

            if (!RuneStonePlacementService.TryGetValidPosition(
                    preferredPosition,
                    out Vector3 validPosition))
            {
                // The flag stays false here, so a heightmap generated later retries the placement.
                return;
            }

            if (RuneStoneSpawnService.TrySpawn(validPosition))
            {
                _placementValidated = true;
            }
        }
    }
}
