/*
 * View model for model maintenance: boolean options chosen by the user decide which controller
 * actions Update runs, and two status flags report whether families and parameters are up to date.
 * Property values go through the base class's Get and SetNotify. Each status setter passes
 * SetNotify the names of the icon text and brush derived from it. The constructor reads the
 * starting status from the controller, and Update re-reads it after each family or parameter
 * update.
 */
using System.Collections.Generic;
using System.IO.Packaging;
using System.Windows.Media;

namespace EvteRex.Utilities.ModelMaintenance
{
    public class ModelMaintenance_ViewModel : BradeLia.ViewModels.IViewModel
    {
        #region BIM_RES_STRINGS
        public const string ToolTipParam = "This tool automatically identifies and updates outdated parameters in your model, ensuring that your project stays up-to-date and accurate.";
        /// <summary>
        /// No tooltip text is given for the active state.
        /// </summary>
        public const string UpdateActiveTooltip = null;
        public const string UpdateParametersNotFoundTooltip = "Required parameters were not found, update BRADELIA parameters before using this feature";
        public const string UpdatePartNotFoundTooltip = "Fabrication Parts, which could be updated with this feature were not found";
        #endregion

        private IModelMaintenanceController ModelMaintenanceController { get; set; }

        public bool ParametersUpToDate
        {
            get => Get<bool>();
            set => SetNotify(value, new[] { nameof(UpToDateText_Parameter),
                nameof(UpToDateBrush_Parameter) }, nameof(ParametersUpToDate));
        }

        public string UpToDateText_Parameter
        {
            // Returns the CompleteSolidCheckMark glyph when parameters are up to date and
            // StatusErrorFull otherwise; the brush below pairs these with green and red.
            get => ParametersUpToDate
                ? CydeVio.Icons.CompleteSolidCheckMark
                : CydeVio.Icons.StatusErrorFull;
        }

        public Brush UpToDateBrush_Parameter => ParametersUpToDate
            ? Brushes.Green
            : Brushes.Red;

        public bool FamiliesUpToDate
        {
            get => Get<bool>();
            set => SetNotify(value,
                new[] { nameof(UpToDateText_Families),
                nameof(UpToDateBrush_Families) },
                nameof(FamiliesUpToDate));
        }

        public string UpToDateText_Families
        {
            get => FamiliesUpToDate
                ? CydeVio.Icons.CompleteSolidCheckMark
                : CydeVio.Icons.StatusErrorFull;
        }

        public Brush UpToDateBrush_Families => FamiliesUpToDate
            ? Brushes.Green
            : Brushes.Red;

        /// <summary>
        /// The option flags pass no dependent names to SetNotify, because nothing is derived from
        /// them.
        /// </summary>
        public bool CleanupWeightParam { get => Get<bool>(); set => SetNotify(value, (List<string>)null, nameof(CleanupWeightParam)); }

        public bool CleanupFPFormType { get => Get<bool>(); set => SetNotify(value, (List<string>)null, nameof(CleanupFPFormType)); }
        public bool CleanupMarkParam { get => Get<bool>(); set => SetNotify(value, (List<string>)null, nameof(CleanupMarkParam)); }
        public bool UpdateLengthWeightDimensions { get => Get<bool>(); set => SetNotify(value, (List<string>)null, nameof(UpdateLengthWeightDimensions)); }
        public bool UpdateBradeliaParam { get => Get<bool>(); set => SetNotify(value, (List<string>)null, nameof(UpdateBradeliaParam)); }
        public bool UpdateBradeliaFam { get => Get<bool>(); set => SetNotify(value, (List<string>)null, nameof(UpdateBradeliaFam)); }

        /// <summary>
        /// This value is not stored; it is read from the controller on every get, and each read
        /// also raises a change for UploadLengthWeightTooltip.
        /// </summary>
        public bool IsUpdateAvaliable
        {
            get
            {
                var value = ModelMaintenanceController.IsUpdateAvaliable;
                NotifyPropertyChanged(nameof(UploadLengthWeightTooltip));
                return value;
            }
        }

        public string UploadLengthWeightTooltip
        {
            get
            {
                // Maps the controller's ITMCheckboxState to a message; any state other than the
                // two listed gives a null tooltip.
                var state = ModelMaintenanceController.ITMCheckboxState;
                switch (state)
                {
                    case UpdateITMCheckboxState.FabPartsNotFound: return UpdatePartNotFoundTooltip;
                    case UpdateITMCheckboxState.ParameterNotFound: return UpdateParametersNotFoundTooltip;
                }
                return null;
            }
        }
        public ModelMaintenance_ViewModel(IModelMaintenanceController modelMaintenanceController)
        {
            this.ModelMaintenanceController = modelMaintenanceController;
            // The setters are used here, so the derived icon text and brush are notified along
            // with the starting status.
            this.FamiliesUpToDate = modelMaintenanceController.FamiliesUpToDate();
            this.ParametersUpToDate = modelMaintenanceController.ParametersUpToDate();
        }

        /// <summary>
        /// Runs the selected actions in a fixed order: family update, parameter update, mark
        /// cleanup, form-type cleanup, weight cleanup, then the shared parameter update.
        /// </summary>
        public void Update()
        {
            if (UpdateBradeliaFam)
            {
                ModelMaintenanceController.FamiliesUpdateIsSuccessful();
                // The status is read back from the controller after the update instead of being
                // assumed.
                FamiliesUpToDate = ModelMaintenanceController.FamiliesUpToDate();
            }

            if (UpdateBradeliaParam)
            {
                ModelMaintenanceController.ParametersUpdateIsSuccessful();
                ParametersUpToDate = ModelMaintenanceController.ParametersUpToDate();
                // IsUpdateAvaliable comes from the controller, so a change is raised after the
                // parameter update; reading it again refreshes the tooltip too.
                NotifyPropertyChanged(nameof(IsUpdateAvaliable));
            }

            if (CleanupMarkParam)
            {
                ModelMaintenanceController.MarkParamCleanupIsSuccessful();
            }
            if (CleanupFPFormType)
            {
                ModelMaintenanceController.FPFormTypeParamCleanupIsSuccessful();
            }
            if (CleanupWeightParam)
            {
                ModelMaintenanceController.WeightParamCleanupIsSuccessful();
            }
            if (UpdateLengthWeightDimensions) 
            {
                ModelMaintenanceController.UpdateSharedParameters();
            }
        }
    }
}
