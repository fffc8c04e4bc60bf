/*
 * Bundles the parts of one seismic brace (anchor, upper hardware, support and lower hardware),
 * their engineering results and the family symbol that places them. Instances are built by two
 * factory methods. One factory asks the standards code to pick everything at once. The other
 * selects the anchor, sizes the support from its length, picks the hardware, and then reuses a
 * matching family symbol or creates one. Both return null when any step finds nothing, so callers
 * must check the result.
 */
using System;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;

namespace MelleVik.HELPERS {
    class SeismicSupportInfo {
        
        #region Properties

        public HangerComponent AnchorComponent { get; set; }

        public AnchorInfoBase AnchorInfo { get; set; }

        /// <summary>
        /// Typed as object; both factories store a FamilySymbol here.
        /// </summary>
        public object FamilySymbol { get; set; }

        /// <summary>
        /// Neither factory sets this, so it stays 0 unless a caller assigns it.
        /// </summary>
        public double HorizontalAngle { get; set; }

        public HangerComponent LowerHardwareComponent { get; set; }

        public HangerComponent SupportComponent { get; set; }

        public SupportInfo SupportInfo { get; set; }

        public HangerComponent UpperHardwareComponent { get; set; }

        public double VerticalAngle { get; set; }
        #endregion

        #region Static Methods

        /// <summary>
        /// Delegates the whole selection to Standards.GetSeismicSupportSymbol, passing the hanger's
        /// location Z and its first support diameter along with the forces, elevations, plane and
        /// angle.
        /// </summary>
        public static SeismicSupportInfo Create(ProjectSettings projectSettings, Autodesk.Revit.DB.Document document, HangerDefinition hangerDefinition, double anchorShear,
            double anchorTension, double hangerAttachmentElevation, double hangerRodDiameter, double supportCompression, double supportTension,
            double anchorElevation, double attachmentElevation, Autodesk.Revit.DB.Reference planeReference, double verticalSupportAngle) {

            HangerComponent anchorComponent = null;
            HangerComponent hardwareComponent1 = null;
            HangerComponent seismicSupportComponent = null;
            HangerComponent hardwareComponent2 = null;
            AnchorInfoBase anchorInfo = null;
            SupportInfo supportInfo = null;
            
            var familySymbol = Standards.GetSeismicSupportSymbol(projectSettings, document, anchorShear, anchorTension, hangerDefinition.Location.Z,
                hangerDefinition.SupportDiameter1, supportCompression, supportTension, 
                anchorElevation, attachmentElevation, planeReference, verticalSupportAngle, 
                out anchorComponent, out hardwareComponent1, out seismicSupportComponent, out hardwareComponent2,
                out anchorInfo, out supportInfo);

            // Comparing with default is a null test: without a symbol no brace info is returned,
            // even if some of the out components were filled.
            if (familySymbol == default(Autodesk.Revit.DB.FamilySymbol)) {
                return null;
            }
            return new SeismicSupportInfo {
                FamilySymbol = familySymbol,
                AnchorComponent = anchorComponent,
                UpperHardwareComponent = hardwareComponent1,
                SupportComponent = seismicSupportComponent,
                LowerHardwareComponent = hardwareComponent2,
                AnchorInfo = anchorInfo,
                SupportInfo = supportInfo,
                VerticalAngle = verticalSupportAngle
            };
        }

        /// <summary>
        /// Runs the selection step by step and returns null at the first failure. The steps fail
        /// when no anchor is found, when either hardware piece or the support is missing, or when
        /// no symbol is obtained.
        /// </summary>
        public static SeismicSupportInfo Create(HangerFamilySymbolManager hangerFamilySymbolManager, ProjectSettings projectSettings, 
            Autodesk.Revit.DB.Document document, HangerDefinition hangerDefinition, double anchorShear, double anchorTension, 
            double hangerAttachmentElevation, double hangerRodDiameter, double supportCompression, double supportTension,
            double anchorElevation, double attachmentElevation, Autodesk.Revit.DB.Reference planeReference, double verticalSupportAngle) {

            HangerComponent anchorComponent = null;
            HangerComponent hardwareComponent1 = null;
            HangerComponent seismicSupportComponent = null;
            HangerComponent hardwareComponent2 = null;
            AnchorInfoBase anchorInfo = null;
            SupportInfo supportInfo = null;

            var anchorElementId = Autodesk.Revit.DB.ElementId.InvalidElementId;
            var isAnchorSingle = true;

            anchorElementId = HangerFamilySymbolManager.GetAnchorElementId(projectSettings, document,
                anchorShear, anchorTension, hangerAttachmentElevation, hangerRodDiameter,
                out anchorComponent, out isAnchorSingle, out anchorInfo
                );
            if (anchorElementId == Autodesk.Revit.DB.ElementId.InvalidElementId) {
                return null;
            }

            var hardwareElementId1 = Autodesk.Revit.DB.ElementId.InvalidElementId;
            var seismicSupportElementId = Autodesk.Revit.DB.ElementId.InvalidElementId;
            var hardwareElementId2 = Autodesk.Revit.DB.ElementId.InvalidElementId;

            // The support and both hardware pieces are sized against this length, computed from
            // the two elevations, the plane reference and the angle.
            var supportLength = HangerFamilySymbolManager.GetSeismicSupportLength(document, anchorElevation, attachmentElevation,
                planeReference, verticalSupportAngle);
            HangerFamilySymbolManager.GetSeismicSupportElementIds(projectSettings, document, supportCompression, supportTension, 
                supportLength, hangerRodDiameter,
                out hardwareComponent1, out seismicSupportComponent, out hardwareComponent2,
                out supportInfo, out hardwareElementId1, out seismicSupportElementId, out hardwareElementId2
                );

            if ((hardwareElementId1.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId)) ||
                (hardwareElementId2.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId)) ||
                (seismicSupportElementId.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId))) {
                return null;
            }

            // A positive compression force selects the symbol kind made for compression supports.
            // Zero compression selects the kit symbol, which is also keyed by the support
            // component's name. In both cases an existing symbol for the same element IDs is
            // reused, and a new one is created only when none exists.
            var familySymbol = supportCompression > 0 ?
                hangerFamilySymbolManager.GetExistingBraterioSeismicSupportSymbol(anchorElementId, hardwareElementId1, hardwareElementId2, seismicSupportElementId)
                    ??
                    hangerFamilySymbolManager.CreateNewBraterioSeismicSupportSymbol(anchorElementId, hardwareElementId1, hardwareElementId2, seismicSupportElementId)
                    :
                    hangerFamilySymbolManager.GetExistingGrippleSeismicKitSymbol(anchorElementId, hardwareElementId1, hardwareElementId2,
                    seismicSupportElementId, seismicSupportComponent.Name)
                    ??
                    hangerFamilySymbolManager.CreateNewGrippleSeismicKitSymbol(anchorElementId, hardwareElementId1, hardwareElementId2,
                    seismicSupportElementId, seismicSupportComponent.Name);
            if (familySymbol == default(Autodesk.Revit.DB.FamilySymbol)) {
                return null;
            }

            return new SeismicSupportInfo {
                FamilySymbol = familySymbol,
                AnchorComponent = anchorComponent,
                UpperHardwareComponent = hardwareComponent1,
                SupportComponent = seismicSupportComponent,
                LowerHardwareComponent = hardwareComponent2,
                AnchorInfo = anchorInfo,
                SupportInfo = supportInfo,
                VerticalAngle = verticalSupportAngle
            };
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Private, so instances come only from the Create methods.
        /// </summary>
        SeismicSupportInfo() {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Null members print as empty text, because ?. yields null and string concatenation treats
        /// null as empty.
        /// </summary>
        public override string ToString() {
            return "name: " + this.GetType().FullName +
                "; HangerComponent AnchorComponent = " + this.AnchorComponent?.ToString() +
                "; AnchorInfoBase AnchorInfo = " + this.AnchorInfo?.ToString() +
                "; object FamilySymbol = " + this.FamilySymbol?.ToString() +
                "; double HorizontalAngle = " + this.HorizontalAngle.ToString() +
                "; HangerComponent LowerHardwareComponent = " + this.LowerHardwareComponent?.ToString() +
                "; HangerComponent SupportComponent = " + this.SupportComponent?.ToString() +
                "; SupportInfo SupportInfo = " + this.SupportInfo?.ToString() +
                "; HangerComponent UpperHardwareComponent = " + this.UpperHardwareComponent?.ToString() +
                "; double VerticalAngle = " + this.VerticalAngle.ToString();
        }
        #endregion
    }
}
