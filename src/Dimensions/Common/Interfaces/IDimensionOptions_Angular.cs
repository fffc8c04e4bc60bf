/*
 * Adds an Include45s switch to the shared dimension options.
 */
using Dimensions.Common.Interfaces;

namespace Dimensions.Common.Interfaces
{
    internal interface IDimensionOptions_Angular : IDimensionOptions
    {
        bool Include45s { get; set; }
    }
}
