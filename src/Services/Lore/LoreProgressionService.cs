/*
 * Stores the player's splintering stage in Player.m_customData as an integer string under one key.
 * Reads return NotStarted for a null player, a missing key, a non-numeric value or a number that
 * isn't a defined enum value. Reset removes the key, which then reads as NotStarted.
 */
using System;
using HexRunicArts.Models;

namespace HexRunicArts.Services.Lore
{
    internal static class LoreProgressionService
    {
        private const string SplinteringProgressKey = "HexRunicArts_SplinteringProgress";

        internal static SplinteringProgressModel GetSplinteringProgress(Player player)
        {
            if (player == null)
            {
                return SplinteringProgressModel.NotStarted;
            }

            if (!player.m_customData.TryGetValue(SplinteringProgressKey, out string value))
            {
                return SplinteringProgressModel.NotStarted;
            }

            // For example, "abc" fails to parse, and a number with no matching enum member fails
            // IsDefined, so both fall through to NotStarted.
            if (int.TryParse(value, out int parsed) &&
                Enum.IsDefined(typeof(SplinteringProgressModel), parsed))
            {
                return (SplinteringProgressModel)parsed;
            }

            return SplinteringProgressModel.NotStarted;
        }

        internal static void SetSplinteringProgress(
            Player player,
            SplinteringProgressModel progress)
        {
            if (player == null)
            {
                return;
            }

            // Stages are saved by numeric value, so renumbering the enum would change the meaning
            // of stored progress.
            player.m_customData[SplinteringProgressKey] = ((int)progress).ToString();
        }

        internal static void ResetSplinteringProgress(Player player)
        {
            if (player == null)
            {
                return;
            }

            player.m_customData.Remove(SplinteringProgressKey);
        }
    }
}
