/*
 * Clears the tree logs around the player in one action, but only when the right hand holds an axe
 * with chop damage. Each TreeLog in the scene is tested by the nearest point of its enabled,
 * non-trigger colliders against the configured radius. A log in range takes a tagged chop hit, and
 * woodcutting skill is raised once for it. When enabled, stumps removed by TreeStumpService add to
 * the count. The count and the weak-axe flag then decide which message is shown and whether the
 * effect spawns.
 */
using HarmonyLib;
using HexRunicArts.Core.Constants;
using HexRunicArts.Core.Services;
using HexRunicArts.Patches;
using System.Reflection;
using UnityEngine;

namespace HexRunicArts.Core.Features
{
    internal static class TreeSplinterFeature
    {
        private static readonly MethodInfo GetRightItemMethod =
            AccessTools.Method(typeof(Humanoid), "GetRightItem");

        internal static void ActivateSplinterAbility(Player player)
        {
            var item = GetRightItemMethod?.Invoke(player, null) as ItemDrop.ItemData;

            if (item is null ||
                item.m_shared.m_skillType != Skills.SkillType.Axes ||
                item.m_shared.m_damages.m_chop <= 0f)
            {
                player.Message(
                    MessageHud.MessageType.Center,
                    Localization.instance.Localize("$hexrunicarts_splinter_equip_axe"));
                return;
            }

            var toolTier = (short)item.m_shared.m_toolTier;
            var playerPosition = player.transform.position;

            var hitLogs = 0;
            var hitWeakAxe = false;

            foreach (var log in Object.FindObjectsByType<TreeLog>(FindObjectsSortMode.None))
            {
                foreach (var collider in log.GetComponentsInChildren<Collider>())
                {
                    if (!collider.enabled || collider.isTrigger)
                    {
                        continue;
                    }

                    // Measures to the closest point on the collider rather than to the log's
                    // pivot. With a radius of 5, a log whose end is 3 units away is hit even if
                    // its centre is 10 away.
                    var pointOnCollider = collider.ClosestPoint(playerPosition);

                    if (Vector3.Distance(playerPosition, pointOnCollider) >= Plugin.SplinterRadius.Value)
                    {
                        continue;
                    }

                    // A log that needs a higher tier sets the flag and stops checking that log's
                    // colliders, but the outer loop still goes on to the other logs.
                    if (toolTier < log.m_minToolTier)
                    {
                        hitWeakAxe = true;
                        break;
                    }

                    var hit = new HitData
                    {
                        m_variant = DamageIdentifiers.SplinteringDamageID,
                        m_damage = { m_chop = 10000f },
                        m_toolTier = toolTier,
                        m_point = pointOnCollider
                    };

                    hit.SetAttacker(player);
                    log.Damage(hit);
                    player.RaiseSkill(Skills.SkillType.WoodCutting, TreeLogPatch.SkillExperiencePerLog);
                    hitLogs++;
                    // Stops after the first in-range collider, so each log is damaged and rewarded
                    // at most once.
                    break;
                }
            }

            if (Plugin.EnableStumpDestroy.Value)
            {
                hitLogs += TreeStumpService.DestroyNearbyStumps(player, toolTier);
            }

            // The weak-axe message wins even when some logs or stumps were hit. The no-logs
            // message shows only when nothing at all was hit.
            if (hitWeakAxe)
            {
                player.Message(
                    MessageHud.MessageType.Center,
                    Localization.instance.Localize(
                        "$hexrunicarts_splinter_weak_axe"));
            }
            else if (hitLogs == 0)
            {
                player.Message(
                    MessageHud.MessageType.Center,
                    Localization.instance.Localize(
                        "$hexrunicarts_splinter_no_logs"));
            }

            if (hitLogs > 0 && Plugin.EnableSplinterEffect.Value)
            {
                EffectService.Spawn(playerPosition);
            }
        }
    }
}
