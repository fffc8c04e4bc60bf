/*
 * Anchor installation types; each member except None has Description text and a ToolTip attribute
 * string with a one-line explanation.
 */
using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace HangerWorksPro.AnchorPlacement
{
    public enum AnchorType
    {
        None,
		[Description("Post Installed")]
		[ToolTip("Installed into existing concrete")]
		PostInstalled,
		[Description("Cast In Place")]
		[ToolTip("Installed prior to pouring concrete")]
		CastInPlace,
		[Description("Weld Lug")]
		[ToolTip("Welded to structural steal")]
		WeldLug
	}
}
