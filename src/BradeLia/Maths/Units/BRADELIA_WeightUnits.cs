/*
 * Weight units with Description labels; None is zero, and PoundsMass displays as Pounds.
 */
namespace BradeLia.Maths.Units
{
    public enum BRADELIA_WeightUnits
    {
        [System.ComponentModel.Description("<None>")]
        None = 0,
        [System.ComponentModel.Description("Kilograms")]
        Kilograms = 1,
        [System.ComponentModel.Description("Pounds")]
        PoundsMass = 2
    }
}
