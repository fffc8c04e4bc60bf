/*
 * Structure types an anchor goes into; None is zero and has no Description, while the rest show
 * spaced text.
 */
using System.ComponentModel;

namespace HangerWorksPro.AnchorPlacement
{
    public enum AnchorStructureType
    {
        None,
		[Description("Wood Formed")]
		WoodFormed,
		[Description("Pan Deck")]
		PanDeck,
		[Description("Metal Deck")]
		MetalDeck,
		[Description("Metal Deck with Bridge")]
		MetalDeckBridge,
		[Description("Structural Steel")]
		StructuralSteel,
	}
}
