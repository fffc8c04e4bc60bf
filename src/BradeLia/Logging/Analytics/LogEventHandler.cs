using BradeLia.Common.Products;
using BradeLia.Logging.Commands;

namespace BradeLia.Logging.Analytics
{
    /// <summary>
    /// Stands for an event handler of the add-in (startup, a document event, an idle tick) where a
    /// <see cref="ResultTracker"/> expects a command.
    /// </summary>
    public class LogEventHandler : IMSuiteCommand
    {
        public LogEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product)
        {
            Name = name;
            ModelName = modelName;
            ModelYear = modelYear;
            BradeLiaProduct = product;
        }

        public string ProductPrefix => BradeLiaProduct?.Prefix ?? BradeLiaProducts.Unknown.Prefix;
        public BradeLiaProduct BradeLiaProduct { get; }
        public string Product => BradeLiaProduct?.Name ?? BradeLiaProducts.Unknown.Name;
        public string SubGroup => "Event";
        public string Name { get; }
        public string ModelName { get; }
        public string ModelYear { get; }
        public ModelInfo ModelInfo => null;
        public NetworkInfo NetworkInfo => null;
    }
}
