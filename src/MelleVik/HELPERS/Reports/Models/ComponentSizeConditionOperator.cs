/*
 * Size comparison operators; None is zero, and the explicit int base is the default anyway.
 */
namespace MelleVik.HELPERS.Reports.Models
{
    public enum ComponentSizeConditionOperator : int
    {
        None,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo
    }
}
