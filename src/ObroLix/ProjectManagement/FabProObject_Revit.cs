using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Geometry;
using Creation;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// A FabPro item read from the Revit element it stands for (its BimProElement); a joint reads
    /// its data from its JointDataElement. A missing item's record is filled by the factory, and
    /// the Set methods leave what they can't read as it is.
    /// </summary>
    internal class FabProObject_Revit : FabProObject
    {
        private Element element => (BimProElement as BIMProElement_Revit)?.Element;
        private Element dataElement => (JointDataElement as BIMProElement_Revit)?.Element ?? element;

        private string text(string parameterName)
        {
            string value = dataElement?.GetParameterValue(parameterName, true)?.ToString();
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        /// <summary> The family and type name (the element's name for a part with no family). </summary>
        public override void SetDescription()
        {
            if (dataElement == null)
                return;
            Description = dataElement is FamilyInstance instance ? instance.Symbol?.FamilyName + " " + instance.Name : dataElement.Name;
            SourceName = SourceName ?? Description;
        }

        /// <summary> A run's length along its curve; other parts their Length parameter. </summary>
        public override void SetLength()
        {
            if (element?.Location is LocationCurve curve)
                Length = curve.Curve.Length;
            else if (element?.GetParameterValue("Length") is double length)
                Length = length;
        }

        public override void SetMaterial() => MaterialName = text("Material") ?? MaterialName;

        public override void SetServiceName() => ServiceName = text("Service Name") ?? text("System Name") ?? ServiceName;

        public override void SetInsulation()
        {
            string type = text("Insulation Type");
            double thickness = dataElement?.GetParameterValue("Insulation Thickness") as double? ?? 0;
            Insulation = type ?? (thickness > 0 ? thickness.ToString() : Insulation);
        }

        /// <summary> The Size parameter; else the connectors' sizes (feet), largest first, joined with " x ". </summary>
        public override void SetSize()
        {
            List<double> sizes = ConnectorDatas.Select(x => x.Diameter ?? x.Width ?? 0).Where(x => x > 0).Distinct().OrderByDescending(x => x).ToList();
            Size = text("Size") ?? (sizes.Count > 0 ? string.Join(" x ", sizes) : Size);
        }

        public override void SetWeight()
        {
            if (dataElement?.GetParameterValue("Weight") is double weight)
                Weight = weight;
        }

        /// <summary> The drawing (spool) the element is assembled in. </summary>
        public override void SetSpoolName()
        {
            if (element != null && element.AssemblyInstanceId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                DrawingName = (element.Document.GetElement(element.AssemblyInstanceId) as AssemblyInstance)?.AssemblyTypeName ?? DrawingName;
        }

        /// <summary>
        /// The end preps of the connectors, in order: a connector's name, or with interpreted end
        /// preps the name of the connector it is joined to; Plain End when neither names one.
        /// </summary>
        public override void SetPipeEndPreps(ObjectPool<ITraversable> elementPool, bool useInterpretedEndPreps)
            => setEndPreps(x => x.Name ?? (useInterpretedEndPreps ? x.ConnectedConnector?.Name : null));

        public override void SetDuctEndPreps() => setEndPreps(x => x.Name);

        private void setEndPreps(Func<ConnectorData, string> name)
        {
            List<string> preps = ConnectorDatas.Take(4).Select(x => string.IsNullOrWhiteSpace(name(x)) ? "Plain End" : name(x)).ToList();
            EndPrep1 = preps.ElementAtOrDefault(0);
            EndPrep2 = preps.ElementAtOrDefault(1);
            EndPrep3 = preps.ElementAtOrDefault(2);
            EndPrep4 = preps.ElementAtOrDefault(3);
        }
    }
}
