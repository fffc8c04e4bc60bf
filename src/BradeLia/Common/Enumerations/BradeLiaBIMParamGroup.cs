using System;
using System.ComponentModel;


namespace BradeLia.Common.Enumerations
{
    /// <summary>
    /// Kept only so existing callers compile; new code should use BradeLiaSharedParamGroup, and the
    /// compiler warns on each use.
    /// </summary>
    [Obsolete("This enum to be phased out in place for BradeLiaSharedParamGroup")]
    public enum BradeLiaBIMParamGroup
    {
        [Description("BradeLia Common")]
        BradeLiaCommon = 1,
        [Description("Hangers")]
        Hangers = 2
    }
}
