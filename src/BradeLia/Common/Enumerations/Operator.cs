/*
 * Lists operator choices numbered 0 to 3, with None (shown as <None>) the zero default.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum Operator
    {
        [Description("<None>")]
        None = 0,
        [Description("Concatenate")]
        Concatenate = 1,
        [Description("Multiply")]
        Multiply = 2,
        [Description("Sum")]
        Sum = 3,
    }
}
