using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;

namespace Dimensions.Common.Interfaces
{
    /// <summary>
    /// DimensionType is a settable string, while BradeLiaDimension is read-only and fixed by the
    /// implementing type.
    /// </summary>
    internal interface IDimensionOptions
    {
        string DimensionType { get; set; }
        BradeLiaDimensions BradeLiaDimension { get; }
    }
}
