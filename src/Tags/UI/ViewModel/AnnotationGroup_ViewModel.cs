/*
 * Wraps an AnnotationGroup for display and stores its description as Name, which ToString returns,
 * so list controls show the description. Equality and hash code depend only on the wrapped group,
 * so two wrappers around the same group count as equal in lookups and selections.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.BRADELIA.WPF.Controls;
using SelectAllLike.Model;
using BradeLia.Common.Interfaces;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using EvteRex.Extensions;
using BradeLia.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Tags.Model;
using SelectAllLike.ViewModel;
using ObroLix.HELPERS.Views;
using BradeLia.Common.Enumerations;

namespace Tags.UI.ViewModel
{
    public class AnnotationGroup_ViewModel : ViewModel<AnnotationGroup>
    {
        public AnnotationGroup_ViewModel(AnnotationGroup annotationGroup)
        {
            Model = annotationGroup;
            Name = annotationGroup.GetDescription();
        }

        public string Name { get; }

        /// <summary>
        /// This hides the base class Model; the constructor assigns this get-only property, so code
        /// holding a ViewModel&lt;AnnotationGroup&gt; reference reads the base member instead.
        /// </summary>
        public new AnnotationGroup Model { get; }


        public override bool Equals(object obj)
        {
            return obj is AnnotationGroup_ViewModel search_ViewModel &&
                Model == search_ViewModel.Model;
        }

        public override int GetHashCode()
        {
            // The hash is derived only from Model, matching Equals, so equal wrappers hash alike.
            return -2126970621 + Model.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
