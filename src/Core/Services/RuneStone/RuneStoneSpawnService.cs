/*
 * Places, or finds, a single tagged Runestone_Meadows location proxy in the world's object data at
 * a given position. TrySpawn runs only on the server. It reads ZoneSystem's private proxy prefab
 * and GetLocation through reflection, then searches the objects around the position's zone for a
 * proxy of that location within 5 units. It either reuses that proxy or creates a new persistent
 * one. Both methods mark or recognise their proxy by a custom string key on the ZDO, and Exists
 * repeats the same search without changing anything.
 */
using HarmonyLib;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HexRunicArts.Core.Services.RuneStone
{
    internal static class RuneStoneSpawnService
    {
        private static readonly FieldInfo LocationProxyPrefabField =
            AccessTools.Field(typeof(ZoneSystem), "m_locationProxyPrefab");

        private static readonly MethodInfo GetLocationMethod =
            AccessTools.Method(typeof(ZoneSystem), "GetLocation", new[] { typeof(int) });

        private const string LocationName = "Runestone_Meadows";
        private const float DuplicateDistance = 5f;

        private const string RuneStoneIdentifierKey = "HexRunicArts_RuneStoneId";
        private const string RuneStoneIdentifier = "StartTempleRuneStone";

        internal static bool TrySpawn(Vector3 position)
        {
            if (ZoneSystem.instance == null ||
                ZDOMan.instance is null ||
                ZNet.instance == null ||
                LocationProxyPrefabField is null ||
                GetLocationMethod is null)
            {
                return false;
            }

            if (!ZNet.instance.IsServer())
            {
                return false;
            }

            var prefab = LocationProxyPrefabField.GetValue(ZoneSystem.instance) as GameObject;
            if (prefab == null)
            {
                return false;
            }

            // The location is looked up by the stable hash of its name; if the world has no such
            // location, the spawn is refused.
            var locationHash = LocationName.GetStableHashCode();

            var location = GetLocationMethod.Invoke(
                ZoneSystem.instance,
                new object[] { locationHash });

            if (location is null)
            {
                return false;
            }

            var objects = new List<ZDO>();
            var zone = ZoneSystem.GetZone(position);

            ZDOMan.instance.FindSectorObjects(
                zone,
                new SimulationDistance(1, 0, false),
                objects,
                null);

            var prefabHash = prefab.name.GetStableHashCode();

            // The first proxy that matches prefab, location and the 5-unit distance decides the
            // result; any later matches are never looked at.
            foreach (var existing in objects)
            {
                if (existing.GetPrefab() != prefabHash)
                    continue;

                if (existing.GetInt(ZDOVars.s_location, 0) != locationHash)
                    continue;

                if (Vector3.Distance(existing.GetPosition(), position) > DuplicateDistance)
                    continue;

                string existingId = existing.GetString(RuneStoneIdentifierKey, "");

                // An untagged proxy at this spot is claimed by writing the identifier and counts
                // as success without creating another. Example: a runestone proxy 3 units away
                // with no tag gets tagged and reused.
                if (string.IsNullOrEmpty(existingId))
                {
                    existing.Set(
                        RuneStoneIdentifierKey,
                        RuneStoneIdentifier);
                }
                else
                {
                    // A proxy tagged with another identifier makes the spawn fail rather than add
                    // a second proxy beside it.
                    if (existingId != RuneStoneIdentifier)
                    {
                        return false;
                    }

                    Plugin.Log.LogInfo(
                        $"RuneStone | Existing proxy found | ID: {existingId} | Position: {existing.GetPosition()}");
                }

                return true;
            }

            // With no match, a new persistent proxy ZDO is created with the location hash, a zero
            // seed and no rotation. It is then tagged so later searches find it.
            var zdo = ZDOMan.instance.CreateNewZDO(position, prefabHash);
            zdo.Persistent = true;
            zdo.Type = ZDO.ObjectType.Solid;
            zdo.Distant = false;
            zdo.SetPrefab(prefabHash);
            zdo.SetRotation(Quaternion.identity);
            zdo.Set(ZDOVars.s_location, locationHash, false);
            zdo.Set(ZDOVars.s_seed, 0, false);

            zdo.Set(
                RuneStoneIdentifierKey,
                RuneStoneIdentifier);

            return true;
        }

        /// <summary>
        /// Runs the same search as TrySpawn, but only a proxy already carrying this identifier
        /// counts. Untagged proxies are skipped and left unchanged, and no server check is made.
        /// </summary>
        internal static bool Exists(Vector3 position)
        {
            if (ZoneSystem.instance == null ||
                ZDOMan.instance is null ||
                LocationProxyPrefabField is null)
            {
                return false;
            }

            var prefab = LocationProxyPrefabField.GetValue(ZoneSystem.instance) as GameObject;
            if (prefab == null)
            {
                return false;
            }

            var objects = new List<ZDO>();
            var zone = ZoneSystem.GetZone(position);

            ZDOMan.instance.FindSectorObjects(
                zone,
                new SimulationDistance(1, 0, false),
                objects,
                null);

            var prefabHash = prefab.name.GetStableHashCode();
            var locationHash = LocationName.GetStableHashCode();

            foreach (var existing in objects)
            {
                if (existing.GetPrefab() != prefabHash)
                    continue;

                if (existing.GetInt(ZDOVars.s_location, 0) != locationHash)
                    continue;

                if (Vector3.Distance(existing.GetPosition(), position) > DuplicateDistance)
                    continue;

                string existingId = existing.GetString(RuneStoneIdentifierKey, "");

                if (existingId != RuneStoneIdentifier)
                {
                    continue;
                }

                return true;
            }

            return false;
        }
    }
}
