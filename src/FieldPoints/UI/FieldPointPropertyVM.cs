/*
 * Wraps a CustomColumn as a view model whose Source, Header, PropertyKey and IsSelected setters
 * write through to the wrapped column inside NotifyPropertyChanged. Equality and hashing use only
 * PropertyKey, so two wrappers with the same key count as the same column whatever their headers
 * or selection.
 */
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;

namespace FieldPoints.UI
{
    public class FieldPointPropertyVM : ViewModel<CustomColumn>, IEquatable<FieldPointPropertyVM>
    {
        public PropertyKey PropertyKey { get => CustomColumn.PropertyKey; set => NotifyPropertyChanged(() => CustomColumn.PropertyKey = value); }
        public string Source { get => CustomColumn.Source; set => NotifyPropertyChanged(() => CustomColumn.Source = value); }
        public string Header { get => CustomColumn.Header; set => NotifyPropertyChanged(() => CustomColumn.Header = value); }

        /// <summary>
        /// Reads through PropertyKey, so the wrapped column and its key must be set before Id is
        /// used.
        /// </summary>
        public string Id => CustomColumn.PropertyKey.Key;

        public bool IsSelected { get => CustomColumn.IsSelected; set => NotifyPropertyChanged(() => CustomColumn.IsSelected = value); }
        public CustomColumn CustomColumn { get; set; }

        /// <summary>
        /// Returns the wrapped object itself, so changes made through this view model show up in
        /// that CustomColumn.
        /// </summary>
        public override CustomColumn Model => CustomColumn;

        public FieldPointPropertyVM(CustomColumn customColumn)
        {
            CustomColumn = customColumn;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FieldPointPropertyVM);
        }

        /// <summary>
        /// Header, Source and IsSelected play no part, so Distinct, Contains or a set holding these
        /// treats columns with the same key as duplicates.
        /// </summary>
        public bool Equals(FieldPointPropertyVM other)
        {
            return other != null &&
                   EqualityComparer<PropertyKey>.Default.Equals(PropertyKey, other.PropertyKey);
        }

        public override int GetHashCode()
        {
            // Built from PropertyKey alone, so it stays consistent with Equals.
            return -1811062449 + EqualityComparer<PropertyKey>.Default.GetHashCode(PropertyKey);
        }
    }
}
