/*
 * Decides whether a spot is flat and clear enough to place a rune stone. It samples terrain height
 * at the target and at four points 2 m away along the world axes, and rejects the spot if the
 * spread exceeds 1 m. It then overlap-tests a 4 × 3 × 4 m box resting on the ground and rejects
 * any collider that isn't part of a Heightmap. On success it returns the target's x and z with the
 * centre ground height.
 */
using UnityEngine;

namespace HexRunicArts.Core.Services.RuneStone
{
    internal static class RuneStonePlacementService
    {
        private const float SampleDistance = 2f;
        private const float MaximumHeightDifference = 1f;
        private const float ObstacleCheckRadius = 2f;
        private const float ObstacleCheckHeight = 3f;

        internal static bool TryGetValidPosition(
            Vector3 targetPosition,
            out Vector3 validPosition)
        {
            // The out value is set first so that every false return leaves it at zero.
            validPosition = Vector3.zero;

            if (!Heightmap.GetHeight(targetPosition, out float centerHeight))
            {
                return false;
            }

            Vector3 north = targetPosition + Vector3.forward * SampleDistance;
            Vector3 south = targetPosition + Vector3.back * SampleDistance;
            Vector3 east = targetPosition + Vector3.right * SampleDistance;
            Vector3 west = targetPosition + Vector3.left * SampleDistance;

            // The samples are checked with short-circuit evaluation, so the method fails as soon
            // as any point has no heightmap.
            if (!Heightmap.GetHeight(north, out float northHeight) ||
                !Heightmap.GetHeight(south, out float southHeight) ||
                !Heightmap.GetHeight(east, out float eastHeight) ||
                !Heightmap.GetHeight(west, out float westHeight))
            {
                return false;
            }

            float lowestHeight = Mathf.Min(
                centerHeight,
                northHeight,
                southHeight,
                eastHeight,
                westHeight);

            float highestHeight = Mathf.Max(
                centerHeight,
                northHeight,
                southHeight,
                eastHeight,
                westHeight);

            // For example, heights 10.0, 10.4, 9.8, 10.6 and 10.2 give a spread of 0.8 and pass,
            // while a spread of 1.2 is rejected.
            if (highestHeight - lowestHeight > MaximumHeightDifference)
            {
                return false;
            }

            // The box centre is raised by half the box height, so the box spans from centreHeight
            // up to centreHeight + 3.
            Vector3 checkPosition = new(
                targetPosition.x,
                centerHeight + (ObstacleCheckHeight / 2f),
                targetPosition.z);

            Vector3 halfExtents = new(
                ObstacleCheckRadius,
                ObstacleCheckHeight / 2f,
                ObstacleCheckRadius);

            // The mask ~4 clears bit 2, so every layer except layer 2 is tested, and trigger
            // colliders are ignored.
            Collider[] colliders = Physics.OverlapBox(
                checkPosition,
                halfExtents,
                Quaternion.identity,
                ~4,
                QueryTriggerInteraction.Ignore);

            foreach (Collider collider in colliders)
            {
                // The terrain itself overlaps the bottom of the box, so colliders under a
                // Heightmap are allowed, and anything else blocks placement.
                if (collider.GetComponentInParent<Heightmap>() == null)
                {
                    return false;
                }
            }

            validPosition = new Vector3(
                targetPosition.x,
                centerHeight,
                targetPosition.z);

            return true;
        }
    }
}
