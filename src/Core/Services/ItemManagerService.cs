using HexRunicArts.Assets;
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
                    Name = "$item_hexrunicarts_eikthyrheart",
                    Description = "$item_hexrunicarts_eikthyrheart_desc"
                }
            );
            
            ItemManager.Instance.AddItem(eikthyrHeart);
        }
    }
}
