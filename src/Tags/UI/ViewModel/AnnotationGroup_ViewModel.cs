using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.BRADELIA.WPF.Controls.DataGridCustomCells;
using GridLoaderEntities;
using SelectAllLike.Model;
using SelectAllLike.Commands;
using BulkTool.Excel.Model;
using BulkTool.Model;
using BradeLia.Common.Structures;
using BradeLia.Common.Interfaces;
using BradeLia.Controls.Excel;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using BradeLia.Net.Utilities.Extensions;
using EvteRex.Extensions;
using EvteRex.ObroLix.DynamicGridSettings;
using EvteRex.Layouts;
using EvteRex.Presenters;
using EvteRex.UIUtilities;
using BradeLia.ViewModels;
using BradeLia.ViewModels.Extensions;
using BradeLia.ViewModels.SettingsWindow;
using System.Windows;
using System.Windows.Controls;
using Tags.Model;
using Tags.UI.Helpers;
using SelectAllLike.ViewModel;
using SelectAllLike.Dependent.ViewModel;
using SelectAllLike.Dependent.Model;
using ObroLix.HELPERS.Views;
using BradeLia.Net.Extensions.Collections;
using BulkTool.UIView.BulkTool.UI.Control.SearchConfiguration;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.Enumerations;

namespace Tags.UI.ViewModel
{
    /// <summary>
    /// Wraps an AnnotationGroup value for display, using its description as the shown name.
    /// </summary>
    public class AnnotationGroup_ViewModel : ViewModel<AnnotationGroup>
    {
        public AnnotationGroup_ViewModel(AnnotationGroup annotationGroup)
        {
            Model = annotationGroup;
            Name = annotationGroup.GetDescription();
        }

        public string Name { get; }

        public new AnnotationGroup Model { get; }


        /// <summary>
        /// Two wrappers are equal when they hold the same group, so selection in bound lists
        /// survives new wrapper instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is AnnotationGroup_ViewModel search_ViewModel &&
                Model == search_ViewModel.Model;
        }

        /// <summary>
        /// Hash depends only on Model, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return -2126970621 + Model.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
