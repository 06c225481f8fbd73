// Stand-in for HarmonyX's Harmony.UnpatchSelf: hands on to Lib.Harmony's UnpatchAll with the instance's id.
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
