/*
 * Names annotation groups with Description text; None is 0, the default value.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum AnnotationGroup
    {
		[Description("None")]
		None,
		[Description("Cuts")]
		Cuts,
		[Description("Non-Material Joints")]
		Joints,
		[Description("Material Joints")]
		JointsAsMaterials,
		[Description("Materials")]
		Materials,
		/// <summary>
		/// MaterialsAsCuts shows as Cut Materials.
		/// </summary>
		[Description("Cut Materials")]
		MaterialsAsCuts,
		[Description("O-Lets and Taps")]
		OLetsOrTaps,
		[Description("Hangers")]
		Hangers,
	}
}
