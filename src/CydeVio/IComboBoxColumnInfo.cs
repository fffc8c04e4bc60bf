/*
 * Describes what a combo-box column needs: an items source, value and display member paths, a
 * relational flag, and a way to build display text from a list of earlier values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CydeVio.UserControls.MultiEditDataGridColumns;

namespace CydeVio
{
    public interface IComboBoxColumnInfo
    {
        IEnumerable ItemsSource { get; set; }

        bool IsRelational { get; }

        string SelectedValuePath { get; }

        string DisplayMemberPath { get; }

        string GetDisplayValueByPreviousValues(List<object> previousValues);
    }
}
