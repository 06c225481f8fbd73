/*
 * Spawns the game's lightning area-effect prefab at a position for its visuals only. After
 * instantiating, it disables every Aoe component in the hierarchy along with the trigger colliders
 * on those objects. It returns silently when there is no ZNetScene or the prefab isn't registered.
 */
using UnityEngine;

namespace HexRunicArts.Core.Services
{
    internal static class EffectService
    {
        private const string LightningPrefabName = "lightningAOE";

        internal static void Spawn(Vector3 position)
        {
            if (ZNetScene.instance == null)
            {
                return;
            }

            GameObject lightningPrefab =
                ZNetScene.instance.GetPrefab(LightningPrefabName);

            if (lightningPrefab == null)
            {
                return;
            }

            GameObject lightning =
                Object.Instantiate(
                    lightningPrefab,
                    position,
                    Quaternion.identity);

            // Passing true includes inactive children, so Aoe parts that would activate later are
            // disabled too.
            Aoe[] aoes = lightning.GetComponentsInChildren<Aoe>(true);

            foreach (Aoe aoe in aoes)
            {
                // Only trigger colliders on the Aoe's own object are switched off, and non-trigger
                // colliders keep working.
                Collider[] colliders = aoe.GetComponents<Collider>();

                foreach (Collider collider in colliders)
                {
                    if (collider.isTrigger)
                    {
                        collider.enabled = false;
                    }
                }

                aoe.enabled = false;
            }
        }
    }
}
