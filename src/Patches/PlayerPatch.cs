/*
 * Adds Harmony hooks on Player that act only for the local player. The TakeInput postfix watches
 * the splinter hotkey and runs the ability once splintering is unlocked. OnSpawned attaches an
 * inventory-change handler and shows the quest tracker unless the player arrives by Valkyrie;
 * OnDestroy detaches the handler and hides the tracker. One static field records which inventory
 * holds the handler, so it is attached at most once and removed from the right instance.
 */
using HarmonyLib;
using HexRunicArts.Core.Features;
using HexRunicArts.Core.GUI;
using HexRunicArts.Models;
using HexRunicArts.Services.Lore;

namespace HexRunicArts.Patches
{
    [HarmonyPatch]
    internal static class PlayerPatch
    {
        private static Inventory _subscribedInventory;

        [HarmonyPatch(typeof(Player), nameof(Player.TakeInput))]
        [HarmonyPostfix]
        private static void TakeInputPostfix(Player __instance, bool __result)
        {
            // The postfix does nothing when the original TakeInput returned false or the player
            // isn't the local one.
            if (!__result || __instance != Player.m_localPlayer)
            {
                return;
            }

            if (Plugin.SplinterHotkey.Value.IsDown())
            {
                // The player only gets a centre-screen message, and the ability does not run,
                // unless progress is exactly Unlocked.
                if (LoreProgressionService.GetSplinteringProgress(__instance) != SplinteringProgressModel.Unlocked)
                {
                    __instance.Message(MessageHud.MessageType.Center, "Splintering has not been unlocked");

                    return;
                }
                TreeSplinterFeature.ActivateSplinterAbility(__instance);
            }
        }

        [HarmonyPatch(typeof(Player), nameof(Player.OnSpawned), new[] { typeof(bool) })]
        [HarmonyPostfix]
        private static void OnSpawnedPostfix(Player __instance, bool spawnValkyrie)
        {
            if (__instance != Player.m_localPlayer)
            {
                return;
            }

            SubscribeToInventory(__instance);

            // On a Valkyrie arrival the tracker is shown later, by ValkyriePatch when the player
            // is dropped.
            if (spawnValkyrie)
            {
                return;
            }

            RunicQuestTrackerGui.Show();
        }

        [HarmonyPatch(typeof(Player), nameof(Player.OnDestroy))]
        [HarmonyPrefix]
        private static void OnDestroyPrefix(Player __instance)
        {
            if (__instance != Player.m_localPlayer)
            {
                return;
            }

            UnsubscribeFromInventory();
            RunicQuestTrackerGui.Hide();
        }

        private static void SubscribeToInventory(Player player)
        {
            Inventory inventory = player.GetInventory();

            // If the same inventory is already subscribed, the method returns so the handler isn't
            // added twice.
            if (inventory == null || _subscribedInventory == inventory)
            {
                return;
            }

            // The handler is detached from any earlier inventory before the new one is stored.
            UnsubscribeFromInventory();

            _subscribedInventory = inventory;
            _subscribedInventory.m_onChanged += OnInventoryChanged;
        }

        private static void UnsubscribeFromInventory()
        {
            if (_subscribedInventory == null)
            {
                return;
            }

            _subscribedInventory.m_onChanged -= OnInventoryChanged;
            _subscribedInventory = null;
        }

        private static void OnInventoryChanged()
        {
            Player player = Player.m_localPlayer;

            // Events from an inventory that no longer belongs to the local player are ignored.
            if (player == null || _subscribedInventory != player.GetInventory())
            {
                return;
            }

            // The tracker is refreshed on inventory changes only while materials are being
            // collected.
            if (LoreProgressionService.GetSplinteringProgress(player) !=
                SplinteringProgressModel.CollectingMaterials)
            {
                return;
            }

            RunicQuestTrackerGui.UpdateQuest(player);
        }
    }
}
