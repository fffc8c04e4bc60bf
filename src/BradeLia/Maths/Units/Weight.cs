/*
 * Keeps a weight in kilograms and uses KilogramsPer as the only conversion factor for
 * construction, ConvertTo, Format and parsing. Reading text splits a trailing unit word off with
 * TrySplitNumber. kg, lb, lbs or # pick their own unit, and a bare number is read in Units. Format
 * shows lb or kg with Precision decimals.
 */
using System;

namespace BradeLia.Maths.Units
{
    /// <summary> A weight (mass). Value is kept in kilograms; Units only choose how it is shown and read. </summary>
    public class Weight : Measurement
    {
        /// <summary>
        /// This is the exact international pound.
        /// </summary>
        public const double KilogramsPerPound = 0.45359237;

        public Weight() { }

        public Weight(double value, BRADELIA_WeightUnits units = BRADELIA_WeightUnits.Kilograms)
        {
            Units = units;
            // Weight(10, PoundsMass) stores 4.5359237 kg.
            Value = value * KilogramsPer(units);
        }

        public BRADELIA_WeightUnits Units { get; set; } = BRADELIA_WeightUnits.Kilograms;

        public double this[BRADELIA_WeightUnits units] => ConvertTo(units);

        public double ConvertTo(BRADELIA_WeightUnits units) => Value / KilogramsPer(units);

        public Weight Clone() => (Weight)MemberwiseClone();

        public static double KilogramsPer(BRADELIA_WeightUnits units)
            => units == BRADELIA_WeightUnits.PoundsMass ? KilogramsPerPound : 1;

        protected override string Format(double kilograms)
            => Units == BRADELIA_WeightUnits.PoundsMass ? FormatDecimal(kilograms / KilogramsPerPound, " lb") : FormatDecimal(kilograms, " kg");

        protected override bool TryParseInternal(string text, out double kilograms)
        {
            kilograms = 0;
            if (!TrySplitNumber(text, out double number, out string unit)) return false;
            BRADELIA_WeightUnits units = Units;
            switch (unit)
            {
                case "": break;
                case "kg": units = BRADELIA_WeightUnits.Kilograms; break;
                case "lb": case "lbs": case "#": units = BRADELIA_WeightUnits.PoundsMass; break;
                // Any other word fails, so the DisplayValue setter leaves Value unchanged.
                default: return false;
            }
            kilograms = number * KilogramsPer(units);
            return true;
        }
    }
}
