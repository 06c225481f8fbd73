/*
 * Finds the start temple among the zone system's locations and caches its position plus a
 * rune-stone spot 15 m north, placed at generated ground height. The state is static:
 * FindStartTemple works once until Reset clears it, and they are called on ZoneSystem load and
 * destroy. The location's m_prefab field is read by reflection and matched on its string form.
 */
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace HexRunicArts.Core.Services
{
    internal static class StartTempleService
    {
        /// <summary>
        /// This stays null if the field can't be found, which turns FindStartTemple into a no-op.
        /// </summary>
        private static readonly FieldInfo PrefabField =
            AccessTools.Field(typeof(ZoneSystem.ZoneLocation), "m_prefab");

        private const float RuneStoneDistance = 15f;

        internal static bool IsInitialized { get; private set; }

        internal static Vector3 TemplePosition { get; private set; }

        internal static Vector3 RuneStonePosition { get; private set; }

        internal static void Reset()
        {
            IsInitialized = false;
            TemplePosition = Vector3.zero;
            RuneStonePosition = Vector3.zero;
        }

        internal static void FindStartTemple()
        {
            if (IsInitialized)
                return;

            // IsInitialized is left false here, so a later call can retry once these are
            // available.
            if (ZoneSystem.instance == null ||
                PrefabField == null ||
                WorldGenerator.instance == null)
                return;

            var locations = ZoneSystem.instance.GetLocationList();

            foreach (var location in locations)
            {
                if (location.m_location == null)
                    continue;

                object value = PrefabField.GetValue(location.m_location);

                if (value == null)
                    continue;

                // The first location whose value string begins with the temple prefix wins, and
                // the rest are not examined.
                string prefabName = value.ToString();

                if (!prefabName.StartsWith("StartTemple.prefab"))
                    continue;

                TemplePosition = location.m_position;

                // North = Forward
                RuneStonePosition =
                    TemplePosition + (Vector3.forward * RuneStoneDistance);

                // Snap to ground
                RuneStonePosition = new Vector3(
                    RuneStonePosition.x,
                    WorldGenerator.instance.GetHeight(RuneStonePosition),
                    RuneStonePosition.z);

                // The flag is set only on a match, so a location list without a temple leaves
                // later calls searching again.
                IsInitialized = true;
                return;
            }
        }
    }
}
