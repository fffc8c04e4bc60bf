/*
 * Internal choice of None, Height or Width, with no Description attributes.
 */
namespace BradeLia.Common.Enumerations
{
    internal enum OuterPointsCalcOption
    {
        None = 0,
        Height = 1,
        Width = 2
    }
}
