/*
 * A prefix on RuneStone.Interact that takes over only for the rune stone whose ZDO carries this
 * mod's identifier, while other stones run the original. For that stone it drives the splintering
 * quest: NotStarted becomes CollectingMaterials with an intro text, and CollectingMaterials
 * becomes Unlocked once the materials are consumed, otherwise it shows progress text. It refreshes
 * the tracker and shows the text, and whenever the stone matches, the original is skipped with a
 * false result.
 */
using HarmonyLib;
using HexRunicArts.Core.GUI;
using HexRunicArts.Models;
using HexRunicArts.Services.Lore;

namespace HexRunicArts.Patches
{
    [HarmonyPatch(typeof(RuneStone), nameof(RuneStone.Interact))]
    internal static class RuneStoneInteractionPatch
    {
        private const string RuneStoneIdentifierKey = "HexRunicArts_RuneStoneId";
        private const string RuneStoneIdentifier = "StartTempleRuneStone";

        [HarmonyPrefix]
        private static bool InteractPrefix(
            RuneStone __instance,
            Humanoid character,
            bool hold,
            ref bool __result)
        {
            // This patch only applies to our spawned rune stone.
            ZNetView nview = __instance.GetComponentInParent<ZNetView>();

            // Returning true lets the original Interact run.
            if (nview == null || !nview.IsValid())
            {
                return true;
            }

            ZDO zdo = nview.GetZDO();

            // A missing key reads as an empty string, which never equals the identifier.
            if (zdo == null || zdo.GetString(RuneStoneIdentifierKey, "") !=
                RuneStoneIdentifier)
            {
                return true;
            }

            // Hold interactions on this stone are swallowed without any quest change.
            if (hold)
            {
                __result = false;
                
                return false;
            }

            // Non-player humanoids and remote players are blocked without running the original.
            if (!(character is Player player) || player != Player.m_localPlayer)
            {
                __result = false;
                
                return false;
            }

            SplinteringProgressModel progress =
                LoreProgressionService.GetSplinteringProgress(player);

            // The message stays empty for any progress value not matched below.
            string message = "";

            if (progress == SplinteringProgressModel.NotStarted)
            {
                LoreProgressionService.SetSplinteringProgress(
                    player,
                    SplinteringProgressModel.CollectingMaterials);

                message = LoreTextService.SplinteringIntroduction;
            }
            else if (progress == SplinteringProgressModel.CollectingMaterials)
            {
                // Progress advances only when the consume call reports success.
                if (LoreObjectiveService.TryConsumeSplinteringMaterials(player))
                {
                    LoreProgressionService.SetSplinteringProgress(
                        player,
                        SplinteringProgressModel.Unlocked);

                    message = LoreTextService.SplinteringUnlocked;
                }
                else
                {
                    message = LoreTextService.GetSplinteringCollectionText(player);
                }
            }
            else if (progress == SplinteringProgressModel.Unlocked)
            {
                message = LoreTextService.SplinteringAlreadyUnlocked;
            }

            // The tracker is refreshed after any state change so it shows the new stage.
            RunicQuestTrackerGui.UpdateQuest(player);

            TextViewer.instance.ShowText(
                TextViewer.Style.Rune,
                "The First Rune",
                message,
                true);

            __result = false;
            
            return false;
        }
    }
}
