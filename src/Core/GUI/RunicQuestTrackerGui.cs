/*
 * Builds and drives a small corner panel that shows the player's current step in the splintering
 * quest. Init hooks panel creation onto Jotunn's custom-GUI event. That event can fire more than
 * once, so CreatePanel rebuilds only when the panel is missing or sits under an older GUI root.
 * UpdateQuest reads the quest stage from LoreProgressionService and either hides the panel or
 * fills in the objective text and shows it; Show re-runs it for the local player. The collapsed
 * flag is a static that survives rebuilds and Destroy, while the panel, text and button references
 * are always cleared together.
 */
using HexRunicArts.Core.Constants;
using HexRunicArts.Models;
using HexRunicArts.Services.Lore;
using Jotunn.Managers;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace HexRunicArts.Core.GUI
{
    internal static class RunicQuestTrackerGui
    {
        private static GameObject _panel;
        private static Text _objectiveText;
        private static Button _collapseButton;
        private static bool _collapsed;

        private const float ExpandedHeight = 140f;
        private const float CollapsedHeight = 48f;

        internal static void Init()
        {
            // A headless server never gets a GUI, so no handler is registered.
            if (GUIManager.IsHeadless())
            {
                return;
            }

            GUIManager.OnCustomGUIAvailable += CreatePanel;
        }

        internal static void Destroy()
        {
            // Unsubscribing first stops a later GUI event from recreating the panel after
            // teardown.
            GUIManager.OnCustomGUIAvailable -= CreatePanel;

            if (_panel != null)
            {
                UnityEngine.Object.Destroy(_panel);
            }

            _panel = null;
            _objectiveText = null;
            _collapseButton = null;
        }

        internal static void UpdateQuest(Player player)
        {
            // Does nothing until the panel has been built, so calls made before the GUI exists are
            // dropped rather than queued.
            if (player == null || _panel == null || _objectiveText == null)
            {
                return;
            }

            var progress = LoreProgressionService.GetSplinteringProgress(player);

            switch (progress)
            {
                case SplinteringProgressModel.Unlocked:
                    Hide();
                    break;
                case SplinteringProgressModel.NotStarted:
                    _objectiveText.text = Localization.instance.Localize("$hexrunicarts_quest_not_started");
                    _panel.SetActive(true);
                    break;
                case SplinteringProgressModel.CollectingMaterials:
                    // The heart entry's current and required counts fill the localized progress
                    // format as arguments 0 and 1. That line sits between the retrieve line and
                    // the return line.
                    var materialProgress = LoreObjectiveService.GetSplinteringMaterialProgress(player);
                    var heartProgress = materialProgress[ItemIdentifiers.EikthyrHeart];

                    var retrieveText = Localization.instance.Localize("$hexrunicarts_quest_retrieve_heart");
                    var progressFormat = Localization.instance.Localize("$hexrunicarts_quest_heart_progress");
                    var returnText = Localization.instance.Localize("$hexrunicarts_quest_return_runestone");

                    _objectiveText.text =
                        $"{retrieveText}\n" +
                        $"{string.Format(progressFormat, heartProgress.current, heartProgress.required)}\n" +
                        $"{returnText}";

                    _panel.SetActive(true);
                    break;
            }
        }
        
        internal static void Show()
        {
            if (_panel == null || Player.m_localPlayer == null)
            {
                return;
            }

            UpdateQuest(Player.m_localPlayer);
        }

        internal static void Hide()
        {
            if (_panel != null)
            {
                _panel.SetActive(false);
            }
        }

        private static void CreatePanel()
        {
            if (GUIManager.Instance is null || GUIManager.CustomGUIFront == null)
            {
                return;
            }

            // A panel already attached to the live GUI root is kept. One under an older root is
            // destroyed below and rebuilt.
            if (_panel != null &&
                _panel.transform.parent == GUIManager.CustomGUIFront.transform)
            {
                return;
            }

            if (_panel != null)
            {
                UnityEngine.Object.Destroy(_panel);
            }

            _panel = null;
            _objectiveText = null;
            _collapseButton = null;

            // Anchored to the top-right corner and placed 150 left and 380 down from it. It is 280
            // wide and starts at the expanded height.
            _panel = GUIManager.Instance.CreateWoodpanel(
                GUIManager.CustomGUIFront.transform,
                new Vector2(1f, 1f),
                new Vector2(1f, 1f),
                new Vector2(-150f, -380f),
                280f,
                ExpandedHeight);

            _panel.name = "HexRunicArts_QuestTracker";

            var title = GUIManager.Instance.CreateText(
                Localization.instance.Localize("$hexrunicarts_quest_title"),
                _panel.transform,
                new Vector2(0.5f, 1f),
                new Vector2(0.5f, 1f),
                new Vector2(0f, -20f),
                GUIManager.Instance.AveriaSerifBold,
                14,
                GUIManager.Instance.ValheimOrange,
                true,
                Color.black,
                250f,
                75f,
                false);

            title.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;

            var button = GUIManager.Instance.CreateButton(
                "-",
                _panel.transform,
                new Vector2(1f, 1f),
                new Vector2(1f, 1f),
                new Vector2(-24f, -24f),
                28f,
                28f).GetComponent<Button>();

            button.onClick.AddListener(ToggleCollapsed);
            _collapseButton = button;

            var objective = GUIManager.Instance.CreateText(
                Localization.instance.Localize("$hexrunicarts_quest_not_started"),
                _panel.transform,
                new Vector2(0.5f, 0.5f),
                new Vector2(0.5f, 0.5f),
                new Vector2(0f, -10f),
                GUIManager.Instance.AveriaSerif,
                14,
                Color.white,
                true,
                Color.black,
                290f,
                85f,
                false);

            objective.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;

            _objectiveText = objective.GetComponent<Text>();

            // Created hidden; only UpdateQuest decides whether the panel shows.
            _panel.SetActive(false);
            
            // Reapplies a collapse saved from an earlier panel. Clearing the flag first lets
            // ToggleCollapsed flip it back to true and shrink the new panel.
            if (_collapsed)
            {
                _collapsed = false;
                ToggleCollapsed();
            }

            if (Player.m_localPlayer != null)
            {
                UpdateQuest(Player.m_localPlayer);
            }
        }

        /// <summary>
        /// Flips the panel between 140 and 48 units tall, hides the objective text while collapsed,
        /// and swaps the button label between minus and plus. It needs all three references, so it
        /// does nothing before CreatePanel has run.
        /// </summary>
        private static void ToggleCollapsed()
        {
            if (_panel == null || _objectiveText == null || _collapseButton == null)
            {
                return;
            }

            _collapsed = !_collapsed;

            var rect = _panel.GetComponent<RectTransform>();
            rect.SetSizeWithCurrentAnchors(
                RectTransform.Axis.Vertical,
                _collapsed ? CollapsedHeight : ExpandedHeight);

            _objectiveText.gameObject.SetActive(!_collapsed);
            _collapseButton.GetComponentInChildren<Text>(true).text = _collapsed ? "+" : "-";
        }
    }
}
