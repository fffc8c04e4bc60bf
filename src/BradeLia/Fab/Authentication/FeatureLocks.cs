/*
 * Names feature locks by fixed integer codes that are not contiguous.
 */
namespace BradeLia.Fab.Authentication
{
    public enum FeatureLocks
    {
        None = 0,
        ForgeDimensionsV2 = 29,
        MovedRevitVerticesUpdateDimensions = 31,
        /// <summary>
        /// Implicitly 32, one past the member above.
        /// </summary>
        SimplifiedPreSpoolingGraphingEdges,
        SendConduitBendsWithRevitItems = 37,
        /// <summary>
        /// Implicitly 38.
        /// </summary>
        SendConduitBendsWithPreSpoolingData,
    }
}
