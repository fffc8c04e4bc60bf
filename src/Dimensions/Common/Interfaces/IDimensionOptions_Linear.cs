/*
 * Adds an AddBelowText switch to the shared dimension options.
 */
namespace Dimensions.Common.Interfaces
{
    internal interface IDimensionOptions_Linear : IDimensionOptions
    {
        bool AddBelowText { get; set; }
    }
}
