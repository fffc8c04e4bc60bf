/*
 * Pairs a label color, held as a string, with a WPF ICommand for choosing it.
 */
using System.Windows.Input;

namespace MelleVik.HELPERS.Reports.Models
{
    internal interface ILabelColorContainer
    {
        string LabelColor { get; set; }
        ICommand SelectLabelColorCommand { get; set; }
    }
}
