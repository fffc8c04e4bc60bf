using System;

namespace SydeNor.Extensions
{
    public static class DoubleExtensions
    {

        /// <summary>
        /// Rounds the value up to the nearest multiple of roundto.
        /// </summary>
        public static double RoundUpToNearest(this Double passednumber, Double roundto)
        {
            // A zero step returns the value unchanged instead of dividing by zero; for example 7.2
            // with step 0.5 gives 7.5.
            if (roundto == 0)
                return passednumber;
            return (Math.Ceiling(passednumber / roundto) * roundto);
        }

    }
}
