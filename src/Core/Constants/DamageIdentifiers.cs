/*
 * Holds the hit variant id that marks splintering damage.
 */
namespace HexRunicArts.Core.Constants
{
    internal static class DamageIdentifiers
    {
        internal const short SplinteringDamageID = 12345;
    }
}
