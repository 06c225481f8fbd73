// Stand-in for Jotunn: the GUI builders make the GameObjects they name, the custom GUI event is raised
// when the host starts the game scene, and CustomItem names the prefab's item from its ItemConfig.
using System;
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { NotEnforced, EveryoneMustHaveMod }

    public enum VersionStrictness { None, Major, Minor, Patch }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel enforce, VersionStrictness strictness)
        {
            EnforceModOnClients = enforce;
            EnforceSameVersion = strictness;
        }

        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }
    }
}

namespace Jotunn.Configs
{
    public class ItemConfig
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}

namespace Jotunn.Entities
{
    public class CustomItem
    {
        /// <summary>
        /// fixReference is ignored here, and only the name and description are copied onto the
        /// prefab's item; Jotunn's CustomItem also applies the rest of the config, such as its
        /// recipe.
        /// </summary>
        public CustomItem(GameObject itemPrefab, bool fixReference, ItemConfig itemConfig)
        {
            ItemPrefab = itemPrefab;
            ItemDrop = itemPrefab.GetComponent<ItemDrop>();
            ItemDrop.m_itemData.m_shared.m_name = itemConfig.Name;
            ItemDrop.m_itemData.m_shared.m_description = itemConfig.Description;
        }

        public GameObject ItemPrefab { get; }
        public ItemDrop ItemDrop { get; }
    }
}

namespace Jotunn.Managers
{
    public class ItemManager
    {
        public static ItemManager Instance { get; } = new();

        public List<CustomItem> Items { get; } = new();

        public bool AddItem(CustomItem customItem)
        {
            if (Items.Exists(item => item.ItemDrop.m_itemData.m_shared.m_name == customItem.ItemDrop.m_itemData.m_shared.m_name))
            {
                return false;
            }
            Items.Add(customItem);
            return true;
        }
    }

    public class GUIManager
    {
        public static GUIManager Instance { get; } = new();

        /// <summary>A dedicated server has no screen.</summary>
        public static bool Headless { get; set; }

        public static GameObject CustomGUIFront { get; private set; }

        public static event Action OnCustomGUIAvailable;

        public Font AveriaSerif { get; } = new() { name = "AveriaSerifLibre-Regular" };
        public Font AveriaSerifBold { get; } = new() { name = "AveriaSerifLibre-Bold" };
        public Color ValheimOrange { get; } = new(1f, 0.631f, 0.235f);

        public static bool IsHeadless() => Headless;

        /// <summary>The game scene started: a new front canvas, and the event for the mods.</summary>
        public static void StartGameScene()
        {
            CustomGUIFront = new GameObject("CustomGUIFront");
            OnCustomGUIAvailable?.Invoke();
        }

        public GameObject CreateWoodpanel(Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width, float height) =>
            Create("Woodpanel", parent, width, height);

        /// <summary>
        /// Anchors, position, font, colour, outline and the size fitter are ignored here; only a
        /// sized RectTransform and a Text are made, while Jotunn applies them all.
        /// </summary>
        public GameObject CreateText(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, Font font,
            int fontSize, Color color, bool outline, Color outlineColor, float width, float height, bool addContentSizeFitter)
        {
            GameObject textObject = Create("Text", parent, width, height);
            textObject.AddComponent<Text>().text = text;
            return textObject;
        }

        public GameObject CreateButton(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width, float height)
        {
            GameObject button = Create("Button", parent, width, height);
            button.AddComponent<Button>();
            CreateText(text, button.transform, anchorMin, anchorMax, default, AveriaSerifBold, 16, Color.white, false, Color.black, width, height, false);
            return button;
        }

        private static GameObject Create(string name, Transform parent, float width, float height)
        {
            var created = new GameObject(name);
            created.transform.parent = parent;
            created.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            return created;
        }
    }
}
