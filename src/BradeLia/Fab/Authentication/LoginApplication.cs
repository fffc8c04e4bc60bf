/*
 * Lists login application kinds with fixed values, each carrying a Description string that can
 * serve as its label.
 */
namespace BradeLia.Fab.Authentication
{
    public enum LoginApplication
    {
        [System.ComponentModel.Description("<None>")]
        None = 0,
        [System.ComponentModel.Description("Default")]
        Default = 1,
        [System.ComponentModel.Description("Revit")]
        Revit = 2,
        /// <summary>
        /// Its description is the lowercase token fabcadmep rather than a readable label.
        /// </summary>
        [System.ComponentModel.Description("fabcadmep")]
        FabricationCADmep = 3,
    }
}
