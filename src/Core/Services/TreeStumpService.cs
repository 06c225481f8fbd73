/*
 * Finds tree stump prefabs and damages stumps near a player. Init reads the scene's named prefab
 * table through reflection and records the stable name hash of every tree's stump prefab.
 * DestroyNearbyStumps then checks each loaded Destructible's ZDO prefab hash against that set, so
 * Init must run first or nothing matches.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace HexRunicArts.Core.Services
{
    internal static class TreeStumpService
    {
        internal static HashSet<int> StumpPrefabHashKeys { get; private set; } = new();
        
        private static readonly FieldInfo NamedPrefabsField =
            AccessTools.Field(typeof(ZNetScene), "m_namedPrefabs");
    
        internal static void Init(ZNetScene zNetScene)
        {
            // Cleared first so that calling Init again with a new scene does not keep hashes from
            // the previous one.
            StumpPrefabHashKeys.Clear();

            if (NamedPrefabsField == null)
            {
                return;
            }

            // If the private field is absent or holds some other type, the method returns with the
            // set left empty.
            if (NamedPrefabsField.GetValue(zNetScene) is not Dictionary<int, GameObject> namedPrefabs)
            {
                return;
            }

            foreach (GameObject prefab in namedPrefabs.Values)
            {
                if (prefab == null)
                {
                    continue;
                }

                TreeBase treeBase = prefab.GetComponent<TreeBase>();

                if (treeBase == null)
                {
                    continue;
                }

                if (treeBase.m_stubPrefab == null)
                {
                    continue;
                }

                // Name hashes are stored because DestroyNearbyStumps compares them against the
                // prefab hash kept in each ZDO.
                StumpPrefabHashKeys.Add(
                    treeBase.m_stubPrefab.name.GetStableHashCode());
            }
        }
        
        internal static int DestroyNearbyStumps(Player player, short toolTier)
        {
            int count = 0;
            Vector3 position = player.transform.position;

            Destructible[] destructibles =
                Object.FindObjectsByType<Destructible>(
                    FindObjectsSortMode.None);

            foreach (Destructible destructible in destructibles)
            {
                ZNetView nview = destructible.GetComponent<ZNetView>();

                if (nview == null || !nview.IsValid())
                {
                    continue;
                }

                ZDO zdo = nview.GetZDO();

                if (zdo == null ||
                    !StumpPrefabHashKeys.Contains(zdo.GetPrefab()))
                {
                    continue;
                }

                foreach (Collider collider in destructible.GetComponentsInChildren<Collider>())
                {
                    if (!collider.enabled || collider.isTrigger)
                    {
                        continue;
                    }

                    // Distance is measured to the nearest collider surface, not to the object's
                    // centre. With a radius of 5, a stump whose nearest point is 3.2 away is hit
                    // even if its centre is farther.
                    Vector3 point =
                        collider.ClosestPoint(position);

                    float distance =
                        Vector3.Distance(position, point);

                    if (distance >= Plugin.SplinterRadius.Value)
                    {
                        continue;
                    }

                    if (toolTier < destructible.m_minToolTier)
                    {
                        // A tool tier below the stump's minimum skips that stump entirely instead
                        // of testing its remaining colliders.
                        break;
                    }

                    HitData hit = new();
                    // Sets a large chop value along with the caller's tool tier. Each stump is
                    // damaged and counted once, because the loop breaks after the first qualifying
                    // collider.
                    hit.m_damage.m_chop = 10000f;
                    hit.m_toolTier = toolTier;
                    hit.m_point = point;
                    hit.SetAttacker(player);

                    destructible.Damage(hit);

                    count++;

                    break;
                }
            }

            return count;
        }
    }
}
