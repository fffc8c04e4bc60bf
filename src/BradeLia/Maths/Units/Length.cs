/*
 * Keeps a length in decimal feet and uses FeetPer as the only conversion factor for construction,
 * ConvertTo, Format and parsing. Format writes the two fractional units by rounding the inches to
 * whole steps of 1/2^Precision inch and reducing the fraction. Every other unit is written as a
 * decimal. TryParseInternal accepts three shapes: a foot mark with optional inches after it, an
 * inch mark or "in", or a number with an optional ft/m/cm/mm/usft word. A mixed number such as 3
 * 1/2 with no word is read in Units. A leading minus is stripped first and applied to the whole
 * result at the end.
 */
using System;
using System.Globalization;

namespace BradeLia.Maths.Units
{
    /// <summary>
    /// A length. Value is kept in decimal feet (Revit's internal unit); Units only choose how it
    /// is shown and how bare numbers in DisplayValue are read.
    /// </summary>
    public class Length : Measurement, IComparable<Length>
    {
        public Length() { }

        /// <param name="value">the length in units, or in decimal feet when convertFromUnits is false</param>
        public Length(double value, LengthUnits units = LengthUnits.FractionalFootInches, bool convertFromUnits = true, int precision = DefaultPrecision)
        {
            Units = units;
            Precision = precision;
            // With convertFromUnits false the value is taken as feet and only Units and Precision
            // are set.
            Value = convertFromUnits ? value * FeetPer(units) : value;
        }

        public Length(double value, bool convertFromUnits) : this(value, LengthUnits.FractionalFootInches, convertFromUnits) { }

        /// <summary> Reads text such as 4' - 3 1/2", 40', 4'', 12.5 mm; a bare number is taken in units. </summary>
        public Length(string displayValue, LengthUnits units = LengthUnits.FractionalFootInches)
        {
            // Units is set before parsing because bare numbers are read in it.
            Units = units;
            if (!TryParseInternal(displayValue ?? "", out double feet))
                throw new FormatException("Not a length: " + displayValue);
            Value = feet;
        }

        public LengthUnits Units { get; set; } = LengthUnits.FractionalFootInches;

        public double this[LengthUnits units] => ConvertTo(units);

        /// <summary> False for a value that is no number (NaN or infinite). </summary>
        public bool IsValid => !double.IsNaN(Value) && !double.IsInfinity(Value);

        /// <summary>
        /// For example, 1.5 ft in DecimalInches is 1.5 / (1/12) = 18.
        /// </summary>
        public double ConvertTo(LengthUnits units) => Value / FeetPer(units);

        public Length Clone() => (Length)MemberwiseClone();

        /// <summary>
        /// A null other sorts before any length.
        /// </summary>
        public int CompareTo(Length other) => other == null ? 1 : Value.CompareTo(other.Value);

        public static double FeetPer(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.FractionalInches:
                case LengthUnits.DecimalInches: return 1 / 12.0;
                case LengthUnits.Meters: return 1 / 0.3048;
                case LengthUnits.Centimeters: return 1 / 30.48;
                case LengthUnits.Millimeters: return 1 / 304.8;
                // A US survey foot is 1200/3937 m, and dividing by 0.3048 turns that into
                // international feet.
                case LengthUnits.SurveyFeet: return 1200 / 3937.0 / 0.3048;
                // FractionalFootInches, DecimalFeet and any other value use a factor of 1.
                default: return 1;
            }
        }

        protected override string Format(double feet)
        {
            double value = feet / FeetPer(Units);
            switch (Units)
            {
                case LengthUnits.FractionalFootInches:
                    {
                        // With Precision 4 the step is 1/16 inch: 4.2917 ft is 51.5 in, which is
                        // 824 steps; 824 / 192 gives 4 feet, and the remainder 56 gives 3 1/2
                        // inches, shown as 4' - 3 1/2".
                        long steps = roundToSteps(Math.Abs(feet) * 12, out int denominator);
                        long perFoot = 12L * denominator;
                        // The sign comes from feet but is written only when the rounded magnitude
                        // is not zero, so a tiny negative value does not show as a negative zero.
                        return (feet < 0 && steps != 0 ? "-" : "") + (steps / perFoot) + "' - " + fraction(steps % perFoot, denominator, true) + "\"";
                    }
                case LengthUnits.FractionalInches:
                    {
                        long steps = roundToSteps(Math.Abs(value), out int denominator);
                        return (value < 0 && steps != 0 ? "-" : "") + fraction(steps, denominator, false) + "\"";
                    }
                case LengthUnits.DecimalFeet: return FormatDecimal(value, "'");
                case LengthUnits.DecimalInches: return FormatDecimal(value, "\"");
                case LengthUnits.Meters: return FormatDecimal(value, " m");
                case LengthUnits.Centimeters: return FormatDecimal(value, " cm");
                case LengthUnits.Millimeters: return FormatDecimal(value, " mm");
                case LengthUnits.SurveyFeet: return FormatDecimal(value, " USft");
                default: return FormatDecimal(value, "");
            }
        }

        private long roundToSteps(double inches, out int denominator)
        {
            // Precision is clamped to 0..8, so the denominator runs from 1 to 256.
            denominator = 1 << Math.Min(8, Math.Max(0, Precision));
            // Half steps round away from zero, so the magnitude goes up.
            return (long)Math.Round(inches * denominator, MidpointRounding.AwayFromZero);
        }

        private static string fraction(long steps, int denominator, bool wholeAlways)
        {
            long whole = steps / denominator, numerator = steps % denominator, den = denominator;
            // The denominator is a power of two, so halving while the numerator is even reaches
            // lowest terms: 8/16 becomes 1/2.
            while (numerator != 0 && numerator % 2 == 0) { numerator /= 2; den /= 2; }
            // With no remainder only the whole number is written, such as "3" or "0".
            if (numerator == 0) return whole.ToString(CultureInfo.InvariantCulture);
            string frac = numerator + "/" + den;
            // Feet-inches always keeps the whole inches ("0 1/2"), while fractional inches alone
            // writes just "1/2".
            return whole == 0 && !wholeAlways ? frac : whole + " " + frac;
        }

        protected override bool TryParseInternal(string text, out double feet)
        {
            feet = 0;
            // Two single quotes and the typographic marks are turned into plain " and ' so the
            // checks below see a single form.
            string s = text.Trim().Replace("''", "\"").Replace("”", "\"").Replace("’", "'");
            if (s.Length == 0) return false;
            bool negative = s[0] == '-';
            if (negative) s = s.Substring(1).Trim();
            int footMark = s.IndexOf('\'');
            if (footMark >= 0)
            {
                // The text after the foot mark, with the separating dash dropped: "4' - 3 1/2\""
                // leaves "3 1/2\"".
                string inchPart = s.Substring(footMark + 1).Trim().TrimStart('-').Trim();
                if (!double.TryParse(s.Substring(0, footMark).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double ft)) return false;
                double inches = 0;
                // An empty inch part means zero inches, so "40'" is 40 ft.
                if (inchPart.Length > 0 && !tryParseInches(inchPart.TrimEnd('"').Trim(), out inches)) return false;
                feet = ft + inches / 12;
            }
            else if (s.EndsWith("\"") || s.EndsWith("in"))
            {
                // Trailing ", n and i are trimmed in that order, so "3 1/2in" leaves "3 1/2".
                if (!tryParseInches(s.TrimEnd('"').TrimEnd('n').TrimEnd('i').Trim(), out double inches)) return false;
                feet = inches / 12;
            }
            else
            {
                LengthUnits units = Units;
                // TrySplitNumber fails on "3 1/2" because the text before the last digit is not
                // one number, so the mixed-number reader is tried instead.
                if (!TrySplitNumber(s, out double number, out string unit))
                {
                    // a bare mixed number such as 3 1/2
                    if (!tryParseInches(s, out number)) return false;
                    unit = "";
                }
                switch (unit)
                {
                    case "": break;
                    // TrySplitNumber has already lowercased the unit word.
                    case "ft": units = LengthUnits.DecimalFeet; break;
                    case "m": units = LengthUnits.Meters; break;
                    case "cm": units = LengthUnits.Centimeters; break;
                    case "mm": units = LengthUnits.Millimeters; break;
                    case "usft": units = LengthUnits.SurveyFeet; break;
                    default: return false;
                }
                // For example, "12.5 mm" gives 12.5 / 304.8 ≈ 0.041 ft.
                feet = number * FeetPer(units);
            }
            if (negative) feet = -feet;
            return true;
        }

        /// <summary> Reads 3, 3.5, 1/2 or 3 1/2. </summary>
        private static bool tryParseInches(string s, out double value)
        {
            value = 0;
            // Space-separated parts are added together: "3 1/2" gives 3 + 0.5.
            foreach (string part in s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int slash = part.IndexOf('/');
                if (slash < 0)
                {
                    if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out double whole)) return false;
                    value += whole;
                }
                else
                {
                    if (!double.TryParse(part.Substring(0, slash), NumberStyles.Float, CultureInfo.InvariantCulture, out double n)
                        || !double.TryParse(part.Substring(slash + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) || d == 0)
                        return false;
                    value += n / d;
                }
            }
            // Empty or all-space text gives false, since no part was read.
            return s.Trim().Length > 0;
        }
    }
}
