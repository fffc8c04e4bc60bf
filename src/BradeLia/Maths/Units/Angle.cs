/*
 * Keeps an angle in radians and converts between radians, degrees and multiples of π through one
 * factor, RadiansPer, which the constructors, ConvertTo, Format and TryParseInternal all share.
 * Reading text splits a trailing unit word off with the base class's TrySplitNumber. A known word
 * picks its own unit, and a bare number is read in Units. Format writes the value in Units with
 * Precision decimals and a °, rad or π suffix.
 */
using System;

namespace BradeLia.Maths.Units
{
    /// <summary> An angle. Value is kept in radians; Units only choose how it is shown and read. </summary>
    public class Angle : Measurement
    {
        public Angle() { }

        public Angle(double value, AngleUnits units = AngleUnits.Degrees)
        {
            Units = units;
            // Degrees become radians here, so Angle(90) stores 90 × π/180 ≈ 1.5708.
            Value = value * RadiansPer(units);
        }

        /// <summary> Reads text such as 2 deg, 2°, 0.5 rad; a bare number is taken in units. </summary>
        public Angle(string displayValue, AngleUnits units = AngleUnits.Degrees)
        {
            // Units is set before parsing because a bare number is read in it.
            Units = units;
            if (!TryParseInternal(displayValue ?? "", out double radians))
                throw new FormatException("Not an angle: " + displayValue);
            Value = radians;
        }

        public AngleUnits Units { get; set; } = AngleUnits.Degrees;

        public double this[AngleUnits units] => ConvertTo(units);

        public double ConvertTo(AngleUnits units) => Value / RadiansPer(units);

        public Angle Clone() => (Angle)MemberwiseClone();

        public static double RadiansPer(AngleUnits units)
        {
            switch (units)
            {
                case AngleUnits.Radians: return 1;
                case AngleUnits.PiRadians: return Math.PI;
                // Degrees and any other unit value fall here.
                default: return Math.PI / 180;
            }
        }

        protected override string Format(double radians)
        {
            double value = radians / RadiansPer(Units);
            switch (Units)
            {
                case AngleUnits.Radians: return FormatDecimal(value, " rad");
                case AngleUnits.PiRadians: return FormatDecimal(value, "π");
                default: return FormatDecimal(value, "°");
            }
        }

        protected override bool TryParseInternal(string text, out double radians)
        {
            radians = 0;
            if (!TrySplitNumber(text, out double number, out string unit)) return false;
            // Units is only the fallback, so with Units = Radians, "30 deg" stores 30 × π/180 and
            // Units stays Radians.
            AngleUnits units = Units;
            switch (unit)
            {
                case "": break;
                case "°": case "deg": case "degrees": units = AngleUnits.Degrees; break;
                case "rad": case "radians": units = AngleUnits.Radians; break;
                case "π": case "pi": units = AngleUnits.PiRadians; break;
                // Any other word fails, so the string constructor throws and the DisplayValue
                // setter leaves Value unchanged.
                default: return false;
            }
            radians = number * RadiansPer(units);
            return true;
        }
    }
}
