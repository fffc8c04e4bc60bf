/*
 * Wire arrangement shapes, with Unknown as the default zero value.
 */
using System;

namespace SydeNor.MepSystems.Model
{
    public enum WireConfigurationType
    {
        Unknown,
        Single,
        Triangular,
        Cradled,
        Diamond,
        Complex
    }
}
