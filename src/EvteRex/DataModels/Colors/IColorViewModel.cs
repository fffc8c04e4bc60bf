using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalraVel;

namespace EvteRex.DataModels.Colors
{
    /// <summary>
    /// This interface unifies the functionality envelope which a ViewModel for Colors needs to have.
    /// </summary>
    internal interface IColorViewModel
    {
        /// <summary>
        /// This property holds all color selections to be displayed and edited.
        /// </summary>
        ObservableCollection<ColorSelection_ViewModel> ColorSelections { get; set; }

        /// <summary>
        /// This property holds all color selections to be set after controlled saving
        /// </summary>
        List<ColorSelection> ColorSelectionsFromSettings { get; set; }
    }
}
