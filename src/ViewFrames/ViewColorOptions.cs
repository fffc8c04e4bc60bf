/*
 * Lists view coloring choices; None (0) and NoColor (1) are separate members with separate labels.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace ViewFrames
{
    public enum ViewColorOptions
    {
        [Description("<None>")]
        None,
        [Description("<No Color>")]
        NoColor,
        [Description("By Service")]
        ByService,
        [Description("By Spool")]
        BySpool
    }
}
