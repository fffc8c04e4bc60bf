using System.Collections.Generic;
using System.Drawing;
using ZalraVel;

namespace EvteRex.DataModels.Colors
{
    /// <summary>
    /// This interface unifies the functionality envelope which a Controller for Colors needs to have.
    /// </summary>
    public interface IColorController
    {
        /// <summary>
        /// Property which holds all color selections
        /// </summary>
        List<ColorSelection> ColorSelections { set; get; }

        /// <summary>
        /// Method that retrieves the color for a given color selection
        /// </summary>
        Color GetSelectedColor(ColorSelection colorSelection);

        /// <summary>
        /// Method that returns the transparency value to be used for a given transparency value
        /// </summary>
        int GetTransparencyValue(int transparencyValue);

        /// <summary>
        /// Method that applies the selected colors
        /// </summary>
        bool ApplyColor();
    }
}
