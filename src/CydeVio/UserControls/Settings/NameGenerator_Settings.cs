using System.Collections.Generic;
using System.Linq;

namespace CydeVio.UserControls.Settings
{
    /// <summary>
    /// How names are generated: the naming pieces, then a running number of NumberOfDigits digits
    /// from StartingNumber, counted up per name when AutoIncrement is on.
    /// </summary>
    public class NameGenerator_Settings
    {
        public List<NamingPart_Settings> NamingParts { get; set; } = new List<NamingPart_Settings>();
        public bool AutoIncrement { get; set; } = true;
        public int StartingNumber { get; set; } = 1;
        public int NumberOfDigits { get; set; } = 3;

        /// <summary> A new instance each time, so rules do not share one. </summary>
        public static NameGenerator_Settings Default => new NameGenerator_Settings();

        public NameGenerator_Settings Clone() => new NameGenerator_Settings
        {
            NamingParts = NamingParts?.Select(x => x.Clone()).ToList(),
            AutoIncrement = AutoIncrement,
            StartingNumber = StartingNumber,
            NumberOfDigits = NumberOfDigits,
        };
    }
}
