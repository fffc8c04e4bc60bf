/*
 * Angle units with fixed values and Description labels; None is zero, so an unset value reads as
 * None.
 */
namespace BradeLia.Maths.Units
{
    /// <summary> Values that represent AngleUnits. </summary>
    public enum AngleUnits
    {
        [System.ComponentModel.Description("<None>")]
        None = 0,
        [System.ComponentModel.Description("Degrees")]
        Degrees = 1,         
        [System.ComponentModel.Description("Radians")]
        Radians = 2,
        [System.ComponentModel.Description("Pi Radians")]
        PiRadians = 3
    }
}
