/*
 * Exposes the dimension data model behind a settings window.
 */
using System.Windows;

namespace Dimensions_Revit.UI
{
    public interface IDimensionSettingsWindow
    {
        IDimensionDataModel DimensionDataModel { get; }
    }
}
