/*
 * Base for per-component engineering results. It keeps the owning assembly, the component
 * element's id, its hanger assembly ID and its catalog entry. It also supplies helpers that read
 * typed parameter values and write values back under the name componentId + " " + parameterName.
 * Subclasses fill their values in constructors through the Get helpers and implement ApplyTo with
 * the Apply helpers, exposing their governing ratio as MaxDCR. Read helpers default to 0, and
 * write helpers skip missing parameters.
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
    abstract class ComponentInfoBase
    {
        #region Properties
        /// <summary>
        /// The single ratio an assembly compares across its components, as in HasFailingComponent
        /// and SetMaxDCR.
        /// </summary>
        public abstract double MaxDCR { get; }
        public AssemblyInfoBase Parent { get; private set; }
        public int ElementId { get; private set; }
        public string HangerAssemblyID { get; private set; }
        public HangerComponent Component { get; private set; }
        /// <summary>
        /// Gives "catalog - part", or empty if the component, its sheet or its catalog is missing.
        /// </summary>
        public string ComponentFullName
        {
            get
            {
                if (this.Component != null && this.Component.Sheet != null && this.Component.Sheet.Catalog != null)
                    return this.Component.Sheet.Catalog.Name + " - " + this.Component.Name;
                return "";
            }
        }
        #endregion // Properties
        #region Constructors
        /// <summary>
        /// componentInstance must be non-null, since its Id is read directly.
        /// </summary>
        public ComponentInfoBase(AssemblyInfoBase hangerInfo, Element componentInstance, HangerComponent hangerComponent, string hangerAssemblyID)
        {
            this.Parent = hangerInfo;
            this.ElementId = componentInstance.Id.IntegerValue;
            this.Component = hangerComponent;
            this.HangerAssemblyID = hangerAssemblyID;
        }
        /// <summary>
        /// Used by value-built subclasses; leaves all references null and ElementId 0.
        /// </summary>
        public ComponentInfoBase() { }
        #endregion // Constructors
        #region Methods
        public abstract void ApplyTo(Element element, string componentId);
        /// <summary>
        /// Exceptions from SetWeight are logged and not rethrown, so one failing parameter does not
        /// stop the remaining writes in ApplyTo.
        /// </summary>
        protected void ApplyParameterWeightValueTo(string parameterName, double parameterValue, Element element, string componentId, bool wantProjectParameter = false)
        {
            string s = componentId + " " + parameterName;
            Parameter p = ParameterHelper.LookupParameterAssert(element, s, wantProjectParameter);
            if (p != null)
                try
                {
                    p.SetWeight(parameterValue);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
        }
        protected void ApplyParameterBendingMomentValueTo(string parameterName, double parameterValue, Element element, string componentId, bool wantProjectParameter = false)
        {
            string s = componentId + " " + parameterName;
            Parameter p = ParameterHelper.LookupParameterAssert(element, s, wantProjectParameter);
            if (p != null)
                try
                {
                    p.SetBendingMoment(parameterValue);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
        }
        protected void ApplyParameterDoubleValueTo(string parameterName, double parameterValue, Element element, string componentId, bool wantProjectParameter = false)
        {
            string s = componentId + " " + parameterName;
            // Any parameter whose name contains the DCR name is forced to 0 while calculations are
            // disabled. Unlike the other branch, this write has no try/catch around it.
            if ((parameterName.Contains(ParameterName.DCR)) && GlobalSettings.Instance.IsCalculationEnabled == false)
            {
                Parameter p = ParameterHelper.LookupParameterAssert(element, s, wantProjectParameter);
                if (p == null) return;
                ParameterHelper.SetParameterValueWithRetry(p, 0);
            }
            else
            {
                Parameter p = ParameterHelper.LookupParameterAssert(element, s, wantProjectParameter);
                if (p != null)
                    try
                    {
                        ParameterHelper.SetParameterValueWithRetry(p, parameterValue);
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                    }

            }

        }
        protected void ApplyParameterIntegerValueTo(string parameterName, int parameterValue, Element element, string componentId, bool wantProjectParameter = false)
        {
            string s = componentId + " " + parameterName;
            Parameter p = ParameterHelper.LookupParameterAssert(element, s, wantProjectParameter);
            if (p != null)
                try
                {
                    ParameterHelper.SetParameterValueWithRetry(p, parameterValue);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
        }
        /// <summary>
        /// Uses the non-asserting lookup, so it can probe for optional parameters.
        /// </summary>
        protected bool DoesParameterExist(Element componentInstance, string parameterName, bool wantProjectParameter = false)
        {
            if (ParameterHelper.LookupParameter(componentInstance, parameterName, wantProjectParameter) != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns 0 for a null element or an empty name; otherwise returns whatever the lookup
        /// writes to its out value.
        /// </summary>
        protected double GetParameterValueAsWeight(Element componentInstance, string parameterName, bool wantProjectParameter = false)
        {
            double value = 0;
            if (componentInstance != null && !string.IsNullOrEmpty(parameterName))
            {
                ParameterHelper.LookupParameterValueAsWeight(componentInstance, parameterName, wantProjectParameter, out value);
            }
            return value;
        }
        protected double GetParameterValueAsBendingMoment(Element componentInstance, string parameterName, bool wantProjectParameter = false)
        {
            double value = 0;
            if (componentInstance != null && !string.IsNullOrEmpty(parameterName))
            {
                ParameterHelper.LookupParameterValueAsBendingMoment(componentInstance, parameterName, wantProjectParameter, out value);
            }
            return value;
        }
        protected double GetParameterValueAsDouble(Element componentInstance, string parameterName, bool wantProjectParameter = false)
        {
            double value = 0;
            if (componentInstance != null && !string.IsNullOrEmpty(parameterName))
            {
                ParameterHelper.LookupParameterValueAsDouble(componentInstance, parameterName, wantProjectParameter, out value);
            }
            return value;
        }
        /// <summary>
        /// If the component has no hanger assembly ID parameter, it reads its own DCR. Otherwise it
        /// reads "&lt;assemblyID&gt; &lt;DCR name&gt;" from its super component (the hanger), e.g.
        /// an ID "Attachment1" looks up "Attachment1 " followed by the DCR name on the hanger. It
        /// returns 0 when there is no super component.
        /// </summary>
        protected double GetParameterValueAsDCR(Element componentInstance, bool wantProjectParameter = false)
        {
            string dcrParameter = ParameterName.DCR;
            var assemblyParameter = ParameterHelper.LookupParameter(componentInstance, ParameterName.HangerAssemblyID, wantProjectParameter);
            if (assemblyParameter == null)
            {
                return this.GetParameterValueAsDouble(componentInstance, dcrParameter, wantProjectParameter);
            }
            if (componentInstance is FamilyInstance componentFi)
            {
                var superComponentFamilyInstance = componentFi.SuperComponent;
                if (superComponentFamilyInstance != null)
                {
                    string assemblyID = assemblyParameter.AsString();
                    var dcrParameterName = $"{assemblyID} {dcrParameter}";
                    return this.GetParameterValueAsDouble(superComponentFamilyInstance, dcrParameterName, wantProjectParameter);
                }
            }
            return 0;
        }

        /// <summary>
        /// Same defaults as the other Get helpers: 0 for a null element or an empty name.
        /// </summary>
        protected int GetParameterValueAsInteger(Element componentInstance, string parameterName, bool wantProjectParameter = false)
        {
            int value = 0;
            if (componentInstance != null && !string.IsNullOrEmpty(parameterName))
            {
                ParameterHelper.LookupParameterValueAsInteger(componentInstance, parameterName, wantProjectParameter, out value);
            }
            return value;
        }
        #endregion // Methods
    }
}
