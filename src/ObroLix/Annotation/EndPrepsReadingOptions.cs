/*
 * Ways to obtain end preps: keep the existing value, calculate from content, or use a custom one;
 * None is zero.
 */
using System.ComponentModel;

namespace ObroLix.Annotation
{
    public enum EndPrepsReadingOptions
    {
        [Description("<None>")]
        None = 0,
        [Description("Use Existing Value")]
        UseExistingEndPreps = 1,
        [Description("Calculate From Content")]
        CalculateEndPrepsFromContent = 2,
        [Description("Custom")]
        UseCustomEndPrep = 3,
    }
}
