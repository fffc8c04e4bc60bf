/*
 * Minimal grid-column contract: a settable header text and a settable visibility flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace CydeVio
{
    public interface IManagedDataGridColumn
    {
        string Header { set; get; }

        bool IsVisible { set; get; }
    }
}
