/*
 * Replaces TreeLog.Destroy for hits that carry the splintering damage variant. Drops for the log
 * and for every sub-log point are spawned directly, then the log is removed through ZNetScene and
 * the original method is skipped. All other hits go through the game's own Destroy.
 */
using HarmonyLib;
using HexRunicArts.Core.Constants;
using HexRunicArts.Core.Services;
using UnityEngine;

namespace HexRunicArts.Patches
{
    [HarmonyPatch(typeof(TreeLog), nameof(TreeLog.Destroy))]
    internal static class TreeLogPatch
    {
        internal const float SkillExperiencePerLog = 0.5f;

        [HarmonyPrefix]
        private static bool DestroyPrefix(
            TreeLog __instance,
            HitData hitData,
            bool cheatedTool)
        {
            // Returning true lets the original method run for null hit data or for any other
            // damage variant.
            if (hitData == null || hitData.m_variant != DamageIdentifiers.SplinteringDamageID)
            {
                return true;
            }

            SpawnDropService.SpawnDrops(
                __instance.m_dropWhenDestroyed,
                __instance.transform.position,
                __instance.transform,
                hitData,
                cheatedTool,
                __instance.m_spawnDistance);

            if (__instance.m_subLogPrefab != null && __instance.m_subLogPoints != null)
            {
                // Sub-logs are never instantiated. Only the sub-log prefab's drop table and spawn
                // distance are used, once per non-null point, so all drops appear immediately.
                TreeLog sub = __instance.m_subLogPrefab.GetComponent<TreeLog>();

                if (sub != null)
                {
                    foreach (Transform trans in __instance.m_subLogPoints)
                    {
                        if (trans == null)
                        {
                            continue;
                        }
                    
                        SpawnDropService.SpawnDrops(
                            sub.m_dropWhenDestroyed,
                            trans.position,
                            trans,
                            hitData,
                            cheatedTool,
                            sub.m_spawnDistance);
                    }
                }
            }

            ZNetScene.instance.Destroy(__instance.gameObject);

            return false;
        }
    }
}
