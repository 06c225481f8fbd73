/*
 * Loads an asset bundle embedded in the mod's own assembly and pulls the heart prefab out of it
 * into a shared static field. LoadAssetBundle must run before anything reads EikthyrHeart. On any
 * failure it logs an error and leaves the field null, so readers need their own null check.
 */
using Jotunn.Managers;
using Jotunn.Utils;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace HexRunicArts.Assets
{
    internal static class AssetBundleHelper
    {
        private const string AssetBundleName = "hexrunicarts";
        private static AssetBundle HexRunicArtsAssetBundle;

        private const string HeartPrefabPath =
            "Assets/_CustomItems/HexRunicArts/EikthyrHeart.prefab";

        internal static GameObject EikthyrHeart;

        internal static void LoadAssetBundle()
        {
            HexRunicArtsAssetBundle = GetAssetBundleFromResources(AssetBundleName);

            if (HexRunicArtsAssetBundle == null)
            {
                Plugin.Log.LogError("AssetBundle | Failed to load: " + AssetBundleName);
                return;
            }

            // Loads the prefab by its full path inside the bundle; a path that does not match
            // yields null rather than an exception.
            EikthyrHeart = HexRunicArtsAssetBundle.LoadAsset<GameObject>(HeartPrefabPath);

            if (EikthyrHeart == null)
            {
                Plugin.Log.LogError(
                    "AssetBundle | Prefab not found: " +
                    HeartPrefabPath);
                return;
            }
        }

        /// <summary>
        /// Finds the manifest resource whose name ends with the given file name, so the namespace
        /// prefix on embedded resource names need not be known. More than one match makes
        /// SingleOrDefault throw, and no match logs and returns null.
        /// </summary>
        private static AssetBundle GetAssetBundleFromResources(string fileName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = assembly.GetManifestResourceNames()
                .SingleOrDefault(name => name.EndsWith(fileName));

            if (resourceName == null)
            {
                Plugin.Log.LogError(
                    $"AssetBundle | Embedded resource not found: {fileName}");
                return null;
            }

            using var stream = assembly.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                Plugin.Log.LogError(
                    $"AssetBundle | Failed to open resource: {resourceName}");
                return null;
            }

            return AssetBundle.LoadFromStream(stream);
        }
    }
}
