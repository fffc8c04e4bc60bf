using System.ComponentModel;

namespace SelectAllLike
{
    /// <summary>
    /// A selection extension filter type. This contains all the possible types of selection extensions, which are enough
    /// to create intersections (AND filtering) into more specialised queries.
    /// </summary>
    public enum SelectionFilterType
    {
        [Description("None")] None,
        [Description("Categories")]  ByCategory,
        [Description("Fabrication Custom Data")] ByCustomData,
        [Description("Fabrication Part Properties")] ByFabPartProperties,
        [Description("ITM Dimensions")] ByITMDimensions,
        [Description("Levels")]  ByLevel,
        [Description("Parameters")] ByParameter,
        [Description("Scope Boxes")]  ByScopeBox,
        [Description("Trades")]  ByTrade,
        /// <summary>
        /// ByHangerProperties is 9. Values follow declaration order, so members added at the end
        /// leave earlier values unchanged.
        /// </summary>
        [Description("Hanger Properties")] ByHangerProperties,
    }
}
