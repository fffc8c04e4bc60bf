/*
 * Formats and parses lengths for the IFeetAndInchesConverter interface. It uses the held Revit
 * document's length units when one is set and three fixed decimals otherwise. SetDocument swaps
 * the document used by later calls.
 */
using System;
using ObroLix.HELPERS.Extensions;
using Autodesk.Revit.DB;
using SydeNor.Converters;

namespace ObroLix.BRATERIO.Revit.Views
{
    class FeetAndInchesConverter : IFeetAndInchesConverter
    {
        private Document document;
        public FeetAndInchesConverter(Document document)
        {
            this.document = document;
        }

        public void SetDocument(Document document)
        {
            this.document = document;
        }

        public string Convert(object value, bool ignoreZeros)
        {
            double v = System.Convert.ToDouble(value);
            // With ignoreZeros set, an exact zero becomes empty text instead of a formatted zero.
            if (v == 0 & ignoreZeros)
            {
                return string.Empty;
            }
            if (this.document != null)
            {
                return this.document.GetUnits().Format(RevitUnitType.Length, v);
            }
            return v.ToString("F3");
        }

        public double ConvertBack(object value)
        {
            // Without a document, or with null input, parsing is skipped and 0 is returned.
            double temp = 0;
            if (this.document != null && value != null)
            {
                UnitFormatUtils.TryParse(this.document.GetUnits(), RevitUnitExtensions.GetUnitType(RevitUnitType.Length), value.ToString(), out temp);
            }
            return temp;
        }
    }
}
