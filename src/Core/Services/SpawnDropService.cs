/*
 * Rolls a DropTable and instantiates each result near an origin, scattering items randomly along
 * the given transform's up axis and raising each successive item by index. Each prefab with an
 * ItemDrop goes through Game.CheckDropConversion, which may replace the prefab and change the
 * stack count. Every clone is passed to ItemDrop.OnCreateNew with the cheated-tool flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HexRunicArts.Core.Services
{
    internal static class SpawnDropService
    {
        internal static void SpawnDrops(
            DropTable dropTable,
            Vector3 origin,
            Transform direction,
            HitData hitData,
            bool cheatedTool,
            float spawnDistance)
        {
            List<GameObject> drops = dropTable.GetDropList();

            for (int i = 0; i < drops.Count; i++)
            {
                // For example, with i = 2 and spawnDistance 0.5, the item lands up to ±0.5 along
                // direction.up and 0.6 m higher in world space.
                Vector3 spawnPosition =
                    origin +
                    direction.up *
                    Random.Range(-spawnDistance, spawnDistance) +
                    Vector3.up * (0.3f * i);

                // The integer Range excludes its maximum, so yaw is a whole degree from 0 to 359.
                Quaternion rotation =
                    Quaternion.Euler(0f, Random.Range(0, 360), 0f);

                GameObject dropPrefab = drops[i];

                ItemDrop itemDrop =
                    dropPrefab.GetComponent<ItemDrop>();

                // The count stays 1 for prefabs without an ItemDrop. Otherwise the conversion call
                // may change it by ref, and all copies share one position and rotation.
                int stackSize = 1;

                if (itemDrop != null)
                {
                    dropPrefab =
                        Game.instance.CheckDropConversion(
                            hitData,
                            itemDrop,
                            dropPrefab,
                            ref stackSize);
                }

                for (int j = 0; j < stackSize; j++)
                {
                    GameObject clone =
                        Object.Instantiate(
                            dropPrefab,
                            spawnPosition,
                            rotation);

                    ItemDrop.OnCreateNew(
                        clone,
                        cheatedTool);
                }
            }
        }   
    }
}
