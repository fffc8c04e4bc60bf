using System;
using System.Globalization;
using System.Xml.Serialization;

namespace BradeLia.Maths.Units
{
    /// <summary>
    /// A value kept in internal units (decimal feet, radians, kilograms) and shown as text in the
    /// display units of the derived class. MeasurementTextBox edits it through DisplayValue.
    /// </summary>
    public abstract class Measurement : IDisplayValueParsible
    {
        public const int DefaultPrecision = 4;

        /// <summary> The value in internal units. </summary>
        public double Value { get; set; }

        /// <summary> Decimal places shown; for fractional units, the fraction step is 1/2^Precision (at most 1/256). </summary>
        public int Precision { get; set; } = DefaultPrecision;

        [XmlIgnore] public double MinValue { get; set; } = double.MinValue;
        [XmlIgnore] public double MaxValue { get; set; } = double.MaxValue;
        [XmlIgnore] public double MinExpectedValue { get; set; } = double.MinValue;
        [XmlIgnore] public double MaxExpectedValue { get; set; } = double.MaxValue;

        public bool IsInExpectedRange => Value >= MinExpectedValue && Value <= MaxExpectedValue;

        /// <summary> Text parsed in the display units; text that does not parse leaves Value as it was. </summary>
        [XmlIgnore]
        public string DisplayValue
        {
            get => ApplyFormattingTo(Value);
            set
            {
                if (value != null && TryParseInternal(value, out double parsed))
                    Value = Math.Min(MaxValue, Math.Max(MinValue, parsed));
            }
        }

        /// <summary> Formats an internal value as this measurement shows it; null for an unbounded value. </summary>
        public string ApplyFormattingTo(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value) || Math.Abs(value) >= double.MaxValue / 4)
                return null;
            return Format(value);
        }

        protected abstract string Format(double internalValue);

        protected abstract bool TryParseInternal(string text, out double internalValue);

        public override string ToString() => DisplayValue;

        protected string FormatDecimal(double value, string suffix)
            => value.ToString("F" + Math.Max(0, Precision), CultureInfo.InvariantCulture) + suffix;

        /// <summary> Splits a number from a unit word at its end ("12.5 mm" gives 12.5 and "mm"). </summary>
        internal static bool TrySplitNumber(string text, out double number, out string unit)
        {
            text = text.Trim();
            int end = text.Length;
            while (end > 0 && !char.IsDigit(text[end - 1]) && text[end - 1] != '.')
                end--;
            unit = text.Substring(end).Trim().ToLowerInvariant();
            return double.TryParse(text.Substring(0, end).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}
