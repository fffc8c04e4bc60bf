/*
 * Read-only description of a dimension type: name, text offset and size, and line arrangement.
 */
using Dimensions.Common.Enumerations;

namespace Dimensions.Common.Interfaces
{

    public interface IMSUITE_DimensionType
    {
        string TypeName { get; }
        double TextOffset { get; }
        double TextSize { get; }
        BRADELIA_DimensionLineType LineType { get; }
    }
}
