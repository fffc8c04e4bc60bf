using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Maths
{
    public static class ToleranceExtensions
    {
        /// <summary> True when one of values lies within tolerance of value. </summary>
        public static bool ContainsWithTolerance(this IEnumerable<double> values, double value, double tolerance)
            => values.Any(x => Math.Abs(x - value) <= tolerance);
    }
}
