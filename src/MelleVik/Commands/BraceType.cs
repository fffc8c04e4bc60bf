/*
 * Lists brace kinds, None, Cable or Rigid, each described by its own name.
 */
using System.ComponentModel;

namespace MelleVik.Commands
{
    public enum BraceType
    {
        [Description("None")]
        None,
        [Description("Cable")]
        Cable,
        [Description("Rigid")]
        Rigid
    }
}
