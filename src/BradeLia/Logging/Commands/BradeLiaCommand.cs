using System.Collections.Generic;
using BradeLia.Common.Products;
using BradeLia.Logging.Analytics;

namespace BradeLia.Logging.Commands
{
    /// <summary>
    /// A command of a product described by hand, for a ResultTracker of a window or a dialog's
    /// action that no Revit command stands behind.
    /// </summary>
    public class BradeLiaCommand : IMSuiteCommand
    {
        public BradeLiaCommand(BradeLiaProduct product)
        {
            BradeLiaProduct = product;
        }

        public string ProductPrefix => BradeLiaProduct?.Prefix ?? BradeLiaProducts.Unknown.Prefix;
        public BradeLiaProduct BradeLiaProduct { get; }
        public string Product => BradeLiaProduct?.Name ?? BradeLiaProducts.Unknown.Name;
        public string SubGroup { get; set; }
        public string Name { get; set; }
        public string ModelName { get; set; }
        public string ModelYear { get; set; }
        public ModelInfo ModelInfo => null;
        public NetworkInfo NetworkInfo => null;

        /// <summary> Further values kept with the command, e.g. a window's click count. </summary>
        public Dictionary<string, object> AdditionalProperties { get; set; } = new Dictionary<string, object>();
    }
}
