/*
 * Records an attachment component's capacity, demand, DCR and gravity load. The element
 * constructor reads the first three from parameters and gets the gravity load by asking
 * HangerFamilyDetailsHelpers for the parent hanger's point loads, then summing the list under key
 * 1. The value constructor computes DCR from demand and capacity. ApplyTo writes demand, capacity
 * and DCR back to an element; GravityLoad is not written.
 */
#region Namespaces
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Logging;
using SydeNor.Data;
using MelleVik.Common;
using MelleVik.HELPERS.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
#endregion Namespaces
namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    class AttachmentInfo : ComponentInfoBase
    {
        #region Properties
        public double Capacity { get; private set; }
        public double DCR { get; private set; }
        public double Demand { get; private set; }
        public double GravityLoad { get; private set; }
        public override double MaxDCR { get { return DCR; } }
        #endregion // Properties
        #region Constructors
        /// <summary>
        /// GravityLoad stays 0 when the instance is not a FamilyInstance, has no super component,
        /// or the load dictionary has no entry for key 1. Whenever the loads are calculated, the
        /// static EngineeringReportProcessor.AppliedPointLoads flag is set to true as a side
        /// effect.
        /// </summary>
        public AttachmentInfo(AssemblyInfoBase hangerInfo, Element componentInstance, HangerComponent hangerComponent, string hangerAssemblyID, RayTracer rayTracer) : base(hangerInfo, componentInstance, hangerComponent, hangerAssemblyID)
        {
            this.Capacity = this.GetParameterValueAsWeight(componentInstance, ParameterName.Capacity);
            this.DCR = this.GetParameterValueAsDCR(componentInstance);
            this.Demand = this.GetParameterValueAsWeight(componentInstance, ParameterName.Demand);
            // For Gravity Load...
            FamilyInstance componentFamilyInstance = componentInstance as FamilyInstance;
            if ( componentFamilyInstance != null )
            {
                Element hangerInstance = componentFamilyInstance.SuperComponent  ;
                if (hangerInstance != null)
                {
                    Dictionary< int, List< PointLoad > > gravityLoadsDict = HangerFamilyDetailsHelpers.CalculateHangerGravityLoads(hangerInstance, rayTracer, 0);
                    EngineeringReportProcessor.AppliedPointLoads = true;

                    if ( gravityLoadsDict.ContainsKey( 1 ) )
                        this.GravityLoad = gravityLoadsDict[1].Sum(l => l.Load);
                }
            }
        }
        /// <summary>
        /// Leaves Parent, Component and HangerAssemblyID null.
        /// </summary>
        public AttachmentInfo(double capacity, double gravityLoad, double demand)
        {
            this.Capacity = capacity;
            this.DCR = double.MaxValue;
            this.Demand = demand;
            this.GravityLoad = gravityLoad;
            // Zero demand gives DCR 0 even when capacity is 0. Otherwise zero capacity keeps
            // double.MaxValue, and any other case is demand over capacity, e.g. 300 / 1200 = 0.25.
            if (this.Demand.Equals(0))
            {
                this.DCR = 0;
            }
            else if (capacity != 0)
            {
                this.DCR = this.Demand / capacity;
            }
        }
        #endregion // Constructors
        #region Methods
        public override void ApplyTo(Element element, string componentId)
        {
            this.ApplyParameterWeightValueTo(ParameterName.Demand, this.Demand, element, componentId);
            this.ApplyParameterWeightValueTo(ParameterName.Capacity, this.Capacity, element, componentId);
            this.ApplyParameterDoubleValueTo(ParameterName.DCR, this.DCR, element, componentId);
        }
        #endregion // Methods
    }
}
