/*
 * Holds the localization tokens for the heart item's name and description.
 */
namespace HexRunicArts.Core.Constants
{
    internal static class ItemIdentifiers
    {
        internal const string EikthyrHeart = "$item_hexrunicarts_eikthyrheart";
        internal const string EikthyrHeartDescription = "$item_hexrunicarts_eikthyrheart_desc";
    }
}
