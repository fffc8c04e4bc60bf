/*
 * Lists the coloring and spool commands, each with a Description text for display.
 */
namespace Revit_Core.Controllers
{
    public enum ColorCommand
    {
        /// <summary>
        /// Members take the values 0 to 8 in declaration order, so an unset field holds
        /// ColorSpools.
        /// </summary>
        [System.ComponentModel.Description("Color Spools")]
        ColorSpools,
        [System.ComponentModel.Description("Color Services")]
        ColorServices,
        [System.ComponentModel.Description("Spool Sheet - Color Spools")]
        SpoolSheetColorSpools,
        [System.ComponentModel.Description("Spool Sheet - Color Services")]
        SpoolSheetColorServices,
        [System.ComponentModel.Description("Spool Map")]
        SpoolMap,
        [System.ComponentModel.Description("Manage Spools")]
        ManageSpools,
        [System.ComponentModel.Description("Spool Creator - Color Spools")]
        SpoolCreator,
        [System.ComponentModel.Description("Auto Spool - Color Spools")]
        AutoSpool,
        [System.ComponentModel.Description("Convert Spools")]
        ConvertSpools
    }
}
