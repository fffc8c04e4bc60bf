/*
 * Anchor geometry shapes with Description text and, on most members, an embedded image resource
 * name. None and Pyramid carry no image attribute.
 */
using System.ComponentModel;
using BradeLia.UI.Extensions;

namespace HangerWorksPro.AnchorPlacement
{
    public enum AnchorShape
    {
        None,
        [EmbeddedResourceImage("AnchorShape_WeldLug")]
		[Description("Cube")]
		Cube,
        [EmbeddedResourceImage("AnchorShape_PostInstalled")]
		[Description("Cylinder")]
		Cylinder,
		[Description("Pyramid")]
		Pyramid,
        [EmbeddedResourceImage("AnchorShape_EmbedMetal")]
		[Description("Triple Cylinder")]
		TripleCylinder,
        /// <summary>
        /// TrapRevolve shows as Revolve Trapezoid.
        /// </summary>
        [EmbeddedResourceImage("AnchorShape_EmbedWood")]
		[Description("Revolve Trapezoid")]
		TrapRevolve
    }
}
