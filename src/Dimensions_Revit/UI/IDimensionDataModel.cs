using System.Collections.ObjectModel;
using Dimensions;

namespace Dimensions_Revit.UI
{
    /// <summary> The dimension rules a dimension settings window edits. </summary>
    public interface IDimensionDataModel
    {
        ObservableCollection<IDimensionRule> Rules { get; set; }
    }
}
