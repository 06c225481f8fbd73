/*
 * Splintering quest stages in order: not started, collecting materials, unlocked.
 */
namespace HexRunicArts.Models
{
    internal enum SplinteringProgressModel
    {
        NotStarted,
        CollectingMaterials,
        Unlocked
    }
}
