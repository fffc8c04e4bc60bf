/*
 * Holds an anchor's shear and tension demand, capacity and demand-to-capacity ratios (DCR), either
 * read from a Revit component instance or computed from four given loads. The element constructor
 * reads each value through the ComponentInfoBase getters. The value constructor passes the loads
 * to EngineeringCalculations.GetAnchorDCRs and keeps the largest of the three ratios as DCR.
 * ApplyTo later writes all eight values to a target element under names prefixed with a component
 * id, and MaxDCR exposes DCR to the owning assembly.
 */
#region Namespaces
using Autodesk.Revit.DB;
using BradeLia.Logging;
using SydeNor.Data;
using MelleVik.Common;
using MelleVik.MepSystems;
using System;
#endregion Namespaces
namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    /// <summary>
    /// Anchor component record; its MaxDCR is DCR, so this is the value AssemblyInfoBase.SetMaxDCR
    /// compares against the other components.
    /// </summary>
    internal class AnchorInfoBase : ComponentInfoBase
    {
        /// <summary>
        /// Selects which single ratio GetMaxDCR returns.
        /// </summary>
        public enum DCRType
        {
            Interaction,
            Shear,
            Tension,
        }
        #region Properties
        public double DCR { get; private set; }
        public override double MaxDCR { get { return DCR; } }
        public double InteractionDCR { get; private set; }
        public double ShearDemand { get; private set; }
        public double ShearCapacity { get; private set; }
        public double ShearDCR { get; private set; }
        public double TensionDemand { get; private set; }
        public double TensionCapacity { get; private set; }
        public double TensionDCR { get; private set; }
        /// <summary>
        /// Empty when there is no catalog component, as after the value or parameterless
        /// constructor.
        /// </summary>
        public string ComponentName { get { return this.Component != null ? this.Component.Name : ""; } }
        public string ComponentDescription { get { return this.Component != null ? this.Component.Description : ""; } }
        public bool IsSeismic
        {
            get
            {
                // False whenever Parent is null, since both type tests fail on null; this is the
                // case for anchors built from values.
                if (this.Parent is SeismicSupportInfoBase
                    || (this.Parent is HangerInfo && ((HangerInfo)this.Parent).IsSeismic))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion // Properties
        #region Constructors
        /// <summary>
        /// Demands and capacities are read as weights, while ratios are read as plain doubles; DCR
        /// comes from GetParameterValueAsDCR, which may read from the hanger (super component)
        /// rather than from the anchor itself.
        /// </summary>
        public AnchorInfoBase(AssemblyInfoBase hangerInfo, Element componentInstance, HangerComponent hangerComponent, string hangerAssemblyID) : base(hangerInfo, componentInstance, hangerComponent, hangerAssemblyID)
        {
            this.DCR = this.GetParameterValueAsDCR(componentInstance);
            this.InteractionDCR = this.GetParameterValueAsDouble(componentInstance, ParameterName.InteractionDCR);
            this.ShearDemand = this.GetParameterValueAsWeight(componentInstance, ParameterName.ShearDemand);
            this.ShearCapacity = this.GetParameterValueAsWeight(componentInstance, ParameterName.ShearCapacity);
            this.ShearDCR = this.GetParameterValueAsDouble(componentInstance, ParameterName.ShearDCR);
            this.TensionDemand = this.GetParameterValueAsWeight(componentInstance, ParameterName.TensionDemand);
            this.TensionCapacity = this.GetParameterValueAsWeight(componentInstance, ParameterName.TensionCapacity);
            this.TensionDCR = this.GetParameterValueAsDouble(componentInstance, ParameterName.TensionDCR);
        }
        /// <summary>
        /// Chains to the parameterless constructor, so Parent, Component and HangerAssemblyID stay
        /// null. For example, with interaction 0.4, shear 0.7 and tension 0.9, DCR becomes 0.9.
        /// </summary>
        public AnchorInfoBase(double shearDemand, double shearCapacity, double tensionDemand, double tensionCapacity)
        : this()
        {
            double interactionDCR = 0, shearDCR = 0, tensionDCR = 0;
            EngineeringCalculations.GetAnchorDCRs(shearCapacity, shearDemand, tensionCapacity, tensionDemand
                , out interactionDCR, out shearDCR, out tensionDCR);
            this.ShearDemand = shearDemand;
            this.ShearCapacity = shearCapacity;
            this.ShearDCR = shearDCR;
            this.TensionDemand = tensionDemand;
            this.TensionCapacity = tensionCapacity;
            this.TensionDCR = tensionDCR;
            this.InteractionDCR = interactionDCR;
            this.DCR = Math.Max(interactionDCR, Math.Max(shearDCR, tensionDCR));
        }
        public AnchorInfoBase() : base() { }
        #endregion // Constructors
        #region Methods
        /// <summary>
        /// Demand values are written under ParameterName.Shear and ParameterName.Tension, not under
        /// the ShearDemand/TensionDemand names they are read from. Each ratio goes through
        /// ApplyParameterDoubleValueTo, which may write 0 instead when calculations are disabled.
        /// </summary>
        public override void ApplyTo(Element element, string componentId)
        {
            this.ApplyParameterWeightValueTo(ParameterName.Shear, this.ShearDemand, element, componentId);
            this.ApplyParameterWeightValueTo(ParameterName.ShearCapacity, this.ShearCapacity, element, componentId);
            this.ApplyParameterDoubleValueTo(ParameterName.ShearDCR, this.ShearDCR, element, componentId);
            this.ApplyParameterWeightValueTo(ParameterName.Tension, this.TensionDemand, element, componentId);
            this.ApplyParameterWeightValueTo(ParameterName.TensionCapacity, this.TensionCapacity, element, componentId);
            this.ApplyParameterDoubleValueTo(ParameterName.TensionDCR, this.TensionDCR, element, componentId);
            this.ApplyParameterDoubleValueTo(ParameterName.InteractionDCR, this.InteractionDCR, element, componentId);
            this.ApplyParameterDoubleValueTo(ParameterName.DCR, this.DCR, element, componentId);
        }
        /// <summary>
        /// Despite its name, returns just the chosen ratio rather than a maximum; an enum value
        /// outside the three cases gives 0.
        /// </summary>
        public double GetMaxDCR(DCRType dcrType)
        {
            double dcr = 0;
            switch (dcrType)
            {
                case DCRType.Interaction: dcr = this.InteractionDCR; break;
                case DCRType.Shear: dcr = this.ShearDCR; break;
                case DCRType.Tension: dcr = this.TensionDCR; break;
                default: break;
            }
            return dcr;
        }
        /// <summary>
        /// Evaluates IsSeismic and the name properties, so it also works on instances without a
        /// parent or component.
        /// </summary>
        public override string ToString()
        {
            return "name: " + this.GetType().FullName
                + "; double DCR = " + DCR.ToString()
                + "; double MaxDCR = " + MaxDCR.ToString()
                + "; double InteractionDCR = " + InteractionDCR.ToString()
                + "; double ShearDemand = " + ShearDemand.ToString()
                + "; double ShearCapacity = " + ShearCapacity.ToString()
                + "; double ShearDCR = " + ShearDCR.ToString()
                + "; double TensionDemand = " + TensionDemand.ToString()
                + "; double TensionCapacity = " + TensionCapacity.ToString()
                + "; double TensionDCR = " + TensionDCR.ToString()
                + "; string ComponentName = " + ComponentName
                + "; string ComponentDescription = " + ComponentDescription
                + "; bool IsSeismic = " + IsSeismic.ToString();
        }
        #endregion // Methods
    }
}
