/*
 * Names field point statuses, each with spaced Description text such as Stake Out and As Built;
 * None is zero and the default.
 */
using System.ComponentModel;

namespace FieldPoints
{
    public enum FieldPointStatus
    {
        [Description("None")]
        None,
        [Description("Stake Out")]
        StakeOut,
        [Description("Staked")]
        Staked,
        [Description("Verify")]
        Verify,
        [Description("Verified")]
        Verified,
        [Description("As Built")]
        AsBuilt,
        [Description("Existing")]
        Existing,
        [Description("Control Point")]
        ControlPoint,
        [Description("Monument")]
        Monument,
        /// <summary>
        /// Target is the last member, with value 9.
        /// </summary>
        [Description("Target")]
        Target,
    }
}
