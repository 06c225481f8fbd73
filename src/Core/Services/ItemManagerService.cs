/*
 * Registers a custom item built from a prefab loaded by AssetBundleHelper. The item takes its name
 * and description from ItemIdentifiers. Init does nothing when that prefab is null, so no item is
 * added in that case.
 */
using HexRunicArts.Assets;
using HexRunicArts.Core.Constants;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace HexRunicArts.Core.Services
{
    internal static class ItemManagerService
    {
        internal static void Init()
        {
            if (AssetBundleHelper.EikthyrHeart == null)
            {
                return;
            }

            CustomItem eikthyrHeart = new(
                AssetBundleHelper.EikthyrHeart,
                true,
                new ItemConfig
                {
                    Name = ItemIdentifiers.EikthyrHeart,
                    Description = ItemIdentifiers.EikthyrHeartDescription
                }
            );
            
            ItemManager.Instance.AddItem(eikthyrHeart);
        }
    }
}
