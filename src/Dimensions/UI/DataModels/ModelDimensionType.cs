/*
 * Combo box item for a dimension type, whose name serves as both the displayed and the selected
 * value, paired with a style type.
 */
using System;
using Dimensions.Common.Enumerations;
using ObroLix.BRADELIA.WPF;

namespace Dimensions.UI.DataModels
{
    public class ModelDimensionType : ComboBoxViewItem
    {
        public ModelDimensionType(String name, BradeliaDimensionStyleType dimensionStyleType) : base()
        {
            DisplayValue = name;
            SelectedValue = name;
            DimensionStyleType = dimensionStyleType;
        }

        public String Name
        {
            // Reads DisplayValue each time rather than keeping its own copy of the name.
            get { return DisplayValue; }
        }

        public BradeliaDimensionStyleType DimensionStyleType { get; }

    }
}
