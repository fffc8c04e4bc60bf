/*
 * Exposes a command's identifying strings, its BradeLiaProduct, model name and year, plus
 * ModelInfo and NetworkInfo, all read-only for logging.
 */
using BradeLia.Logging.Analytics;

namespace BradeLia.Logging.Commands
{
    public interface IMSuiteCommand
    {
        string ProductPrefix { get; }
        BradeLia.Common.Products.BradeLiaProduct BradeLiaProduct { get; }
        string Product { get; }
        string SubGroup { get; }   
        string Name { get; }
        string ModelName { get; }
        string ModelYear { get; }
        
        ModelInfo ModelInfo { get; }
        NetworkInfo NetworkInfo { get; }
    }
}
