/*
 * Builds the localized splintering lore messages. Each property localizes its key on every read.
 * The unlock messages insert the configured splinter hotkey as format argument 0.
 */
using HexRunicArts.Core.Constants;

namespace HexRunicArts.Services.Lore
{
    internal static class LoreTextService
    {
        internal static string SplinteringIntroduction =>
            Localization.instance.Localize(
                "$hexrunicarts_lore_splintering_introduction");

        internal static string SplinteringUnlocked =>
            string.Format(Localization.instance.Localize(
                "$hexrunicarts_lore_splintering_unlocked"), Plugin.SplinterHotkey.Value);
    
        internal static string SplinteringAlreadyUnlocked =>
            string.Format(Localization.instance.Localize(
                "$hexrunicarts_lore_splintering_already_unlocked"), Plugin.SplinterHotkey.Value);

        internal static string GetSplinteringCollectionText(Player player)
        {
            var progress = LoreObjectiveService.GetSplinteringMaterialProgress(player);

            var heart = progress[ItemIdentifiers.EikthyrHeart];

            // The item identifier is itself localized. The format string then receives the item
            // name, the held count and the required count as arguments 0, 1 and 2.
            string itemName = Localization.instance.Localize(ItemIdentifiers.EikthyrHeart);

            return string.Format(
                Localization.instance.Localize(
                    "$hexrunicarts_lore_splintering_collection"),
                itemName,
                heart.current,
                heart.required);
        }
    }
}
