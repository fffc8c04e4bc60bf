/*
 * Defines the maintenance checks and updates a model controller offers; each method reports
 * success or up-to-date state as a bool.
 */
namespace EvteRex.Utilities.ModelMaintenance
{
    /// <summary>
    /// State of the ITM checkbox: Active, or blocked because fab parts or a parameter were not
    /// found.
    /// </summary>
    public enum UpdateITMCheckboxState
    {
        Active,
        FabPartsNotFound,
        ParameterNotFound
    }
    public interface IModelMaintenanceController
    {
        UpdateITMCheckboxState ITMCheckboxState { get; set; }
        bool ParametersUpdateIsSuccessful();
        bool FamiliesUpdateIsSuccessful();
        bool WeightParamCleanupIsSuccessful();
        bool FPFormTypeParamCleanupIsSuccessful();
        bool MarkParamCleanupIsSuccessful();
        bool UpdateSharedParameters();
        bool FamiliesUpToDate();
        bool ParametersUpToDate();
        bool IsUpdateAvaliable { get; }
    }
}
