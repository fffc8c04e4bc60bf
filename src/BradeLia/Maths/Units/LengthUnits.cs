/*
 * Length units with Description labels. None is 0 and the rest take values implicitly from 1 in
 * declared order, so reordering the members changes their integer values.
 */
namespace BradeLia.Maths.Units
{
    public enum LengthUnits
    {
        [System.ComponentModel.Description("<None>")]
        None = 0,
        /// <summary>
        /// Takes 1 implicitly.
        /// </summary>
        [System.ComponentModel.Description("Feet and Fractional Inches")]
        FractionalFootInches,
        [System.ComponentModel.Description("Fractional Inches")]
        FractionalInches,
        [System.ComponentModel.Description("Decimal Inches")]
        DecimalInches,
        [System.ComponentModel.Description("Decimal Feet")]
        DecimalFeet,
        [System.ComponentModel.Description("Meters")]
        Meters,
        [System.ComponentModel.Description("Millimeters")]
        Millimeters,
        [System.ComponentModel.Description("Centimeters")]
        Centimeters,
        [System.ComponentModel.Description("Survey Feet")]
        SurveyFeet

    }
}
