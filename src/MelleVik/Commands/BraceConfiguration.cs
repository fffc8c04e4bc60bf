/*
 * Lists brace layouts; each value has a Description attribute equal to its own name, for use as
 * display text.
 */
using System.ComponentModel;

namespace MelleVik.Commands
{
    public enum BraceConfiguration
    {
        [Description("None")]
        None,
        [Description("Lateral")]
        Lateral,
        [Description("Longitudinal")]
        Longitudinal,
        [Description("Splayed")]
        Splayed,        
    }
}
