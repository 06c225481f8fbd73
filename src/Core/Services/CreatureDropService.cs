/*
 * Adds the asset-bundle heart item as a guaranteed single drop on a creature prefab's
 * CharacterDrop list, used here for Eikthyr. AddDrop does nothing if either prefab or the
 * CharacterDrop component is missing. It also does nothing if the item is already listed, so
 * repeated registration keeps one entry.
 */
using HexRunicArts.Assets;
using UnityEngine;

namespace HexRunicArts.Core.Services
{
    internal static class CreatureDropService
    {
        internal static void RegisterEikthyrDrops(GameObject eikthyrPrefab)
        {
            AddDrop(
                eikthyrPrefab,
                AssetBundleHelper.EikthyrHeart);
        }

        private static void AddDrop(GameObject creaturePrefab, GameObject itemPrefab)
        {
            if (creaturePrefab == null || itemPrefab == null)
            {
                return;
            }

            CharacterDrop characterDrop = creaturePrefab.GetComponent<CharacterDrop>();

            if (characterDrop == null)
            {
                return;
            }

            // The drops are matched by prefab reference, which makes a second call on the same
            // prefab a no-op instead of a duplicate drop.
            foreach (CharacterDrop.Drop drop in characterDrop.m_drops)
            {
                if (drop.m_prefab == itemPrefab)
                {
                    return;
                }
            }

            // The amount is fixed at one with chance 1, and the per-player, level-multiplier and
            // scaling options are all turned off.
            characterDrop.m_drops.Add(new CharacterDrop.Drop
            {
                m_prefab = itemPrefab,
                m_amountMin = 1,
                m_amountMax = 1,
                m_chance = 1f,
                m_onePerPlayer = false,
                m_levelMultiplier = false,
                m_dontScale = true
            });
        }
    }
    
}
