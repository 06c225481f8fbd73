/*
 * After ZNetScene.Awake, initializes the tree-stump service with the scene and registers Eikthyr's
 * heart drop when the Eikthyr prefab exists. The drop registration ignores duplicates if Awake
 * runs again.
 */
using HarmonyLib;
using HexRunicArts.Core.Services;
using UnityEngine;

namespace HexRunicArts.Patches
{
    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
    internal static class ZNetScenePatch
    {
        [HarmonyPostfix]
        private static void Postfix(ZNetScene __instance)
        {
            if (__instance == null)
            {
                return;
            }

            TreeStumpService.Init(__instance);

            GameObject eikthyrPrefab = __instance.GetPrefab("Eikthyr");

            if (eikthyrPrefab != null)
            {
                CreatureDropService.RegisterEikthyrDrops(eikthyrPrefab);
            }
        }
    }
}
