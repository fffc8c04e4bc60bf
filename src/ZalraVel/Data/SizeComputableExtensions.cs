using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;

namespace ZalraVel.Data
{
    public static class SizeComputableExtensions
    {
        /// <summary>
        /// The size of a part as its connectors give it, in inches: each end's sizes joined with
        /// " x " (a rectangle as width x height), and ends of different sizes joined with " - "
        /// in connector order, e.g. 4" or 12" x 6" - 8" x 6". Empty when no connector has a size.
        /// </summary>
        public static string GetSize(this ISizeComputable computable)
        {
            IEnumerable<string> ends = (computable?.ConnectorDatas ?? Enumerable.Empty<BradeLia.Geometry.ConnectorData>())
                .Where(x => x?.Sizes != null && x.Sizes.Count > 0)
                .Select(x => string.Join(" x ", (x.Diameter.HasValue ? new[] { x.Diameter.Value } : x.Width.HasValue && x.Length.HasValue ? new[] { x.Width.Value, x.Length.Value } : x.Sizes.ToArray())
                                                .Select(inches)))
                .Distinct();
            return string.Join(" - ", ends);
        }

        private static string inches(double feet)
            => new Length(feet, LengthUnits.FractionalInches, convertFromUnits: false, precision: 4) { Units = LengthUnits.FractionalInches }.DisplayValue;
    }

    public static class MaterialComputableExtensions
    {
        /// <summary> The initials of a material's words, upper case ("Carbon Steel" gives "CS"); empty for none. </summary>
        public static string GetAbbreviationFromMaterial(string materialName)
            => string.Concat((materialName ?? string.Empty)
                .Split(new[] { ' ', '-', '_', '/' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(word => char.IsDigit(word[0]) ? word : char.ToUpperInvariant(word[0]).ToString()));
    }
}
