/*
 * Checks, reports and removes the items needed to unlock splintering. All three methods read one
 * table that maps an item name to its required count. A null player counts as having no materials
 * and gets an empty progress map.
 */
using System.Collections.Generic;
using HexRunicArts.Core.Constants;

namespace HexRunicArts.Services.Lore
{
    internal static class LoreObjectiveService
    {
        /// <summary>
        /// Holds one entry: a single Eikthyr heart. Any entry added here is checked, reported and
        /// consumed by all three methods.
        /// </summary>
        private static readonly Dictionary<string, int> SplinteringMaterials = new()
        {
            { ItemIdentifiers.EikthyrHeart, 1 }
        };

        internal static bool HasRequiredMaterials(Player player)
        {
            if (player == null)
            {
                return false;
            }

            Inventory inventory = player.GetInventory();

            foreach (KeyValuePair<string, int> entry in SplinteringMaterials)
            {
                // Fails on the first item that is held in fewer than its required count.
                if (inventory.CountItems(entry.Key, -1, false) < entry.Value)
                {
                    return false;
                }
            }

            return true;
        }

        internal static Dictionary<string, (int current, int required)>
            GetSplinteringMaterialProgress(Player player)
        {
            Dictionary<string, (int current, int required)> progress = new();

            if (player == null)
            {
                return progress;
            }

            Inventory inventory = player.GetInventory();

            foreach (KeyValuePair<string, int> entry in SplinteringMaterials)
            {
                int current = inventory.CountItems(entry.Key, -1, false);
                
                // For example, a player holding no heart gets (0, 1) for that key.
                progress[entry.Key] = (current, entry.Value);
            }

            return progress;
        }

        internal static bool TryConsumeSplinteringMaterials(Player player)
        {
            // Every count is checked before anything is removed, so a player who is short of any
            // item loses nothing.
            if (!HasRequiredMaterials(player))
            {
                return false;
            }

            Inventory inventory = player.GetInventory();

            foreach (KeyValuePair<string, int> entry in SplinteringMaterials)
            {
                inventory.RemoveItem(entry.Key, entry.Value, -1, false);
            }

            return true;
        }
    }
}
