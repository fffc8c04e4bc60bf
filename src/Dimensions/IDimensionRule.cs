using System.Collections.ObjectModel;
using Dimensions.Common.Enumerations;

namespace Dimensions
{
    /// <summary>
    /// A rule saying which dimensions (BradeLiaDimension) a view gets, and in which dimension type.
    /// </summary>
    public interface IDimensionRule
    {
        BradeLiaDimensions BradeLiaDimension { get; }
        string DimensionType { get; set; }
    }

    /// <summary>
    /// A dimension rule of the spool sheet dimension settings: which dimensions, in which dimension
    /// type, and whether it is applied.
    /// </summary>
    public interface IDimensionRule_4_4_2_2
    {
        BradeLiaDimensions BradeLiaDimension { get; }
        string DimensionType { get; set; }
        bool IsEnabled { get; set; }
    }

    /// <summary> The dimension rules being edited. </summary>
    public interface IDimensionDataModel_4_4_2_2
    {
        ObservableCollection<IDimensionRule_4_4_2_2> Rules { get; set; }
    }
}
