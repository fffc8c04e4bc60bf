using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Net.Extensions.Primitives;
using Elements;
using ObroLix.Spools;
using PriraFen.Controllers_2_5;

namespace ObroLix.HELPERS.PCF
{
    /// <summary>
    /// A spool as a piping component file: the header (units in inches and pounds, the spool as
    /// pipeline reference, the job and package) and a component for each part of the spool, its
    /// end, centre and branch points from the part's connectors.
    /// </summary>
    internal class PcfFile
    {
        internal string Name { get; private set; }
        internal List<string> Headers { get; } = new List<string>();
        internal List<PcfItem> Items { get; } = new List<PcfItem>();

        /// <summary> The file of spool; null when the spool holds no part a PCF describes. </summary>
        internal static PcfFile Create(SpoolAssembly spool, Job job, Package package)
        {
            string spoolName = spool.Assembly?.AssemblyTypeName ?? spool.AssemblyId.ToString();
            var file = new PcfFile { Name = string.Concat(spoolName.Split(Path.GetInvalidFileNameChars())) + ".pcf" };
            file.Headers.AddRange(new[] { "ISOGEN-FILES ISOGEN.FLS", "UNITS-BORE INCH", "UNITS-CO-ORDS INCH", "UNITS-WEIGHT LBS", "PIPELINE-REFERENCE " + spoolName });
            if (job != null)
                file.Headers.Add("    PROJECT-IDENTIFIER " + (string.IsNullOrEmpty(job.JobNumber) ? job.JobName : job.JobNumber));
            if (!string.IsNullOrEmpty(package?.PackageName))
                file.Headers.Add("    AREA " + package.PackageName);

            foreach (BIMProElement_Revit element in spool.SpoolElements ?? new List<BIMProElement_Revit>())
            {
                PcfItem item = PcfItem.Create(element, spoolName);
                if (item != null)
                    file.Items.Add(item);
            }
            return file.Items.Count == 0 ? null : file;
        }
    }

    /// <summary> A component of a PCF: its keyword and points, and the data lines under them. </summary>
    internal class PcfItem
    {
        internal string Name { get; set; }
        internal List<PcfCoord> EndPoints { get; set; }
        internal PcfCoord CenterPoint { get; set; }
        internal List<PcfCoord> BranchPoints { get; set; }
        internal string SKey { get; set; }
        internal string ItemCode { get; set; }
        internal string ItemDescription { get; set; }
        internal string PcfElementType { get; set; }
        internal string PipingSpec { get; set; }
        internal string SpoolIdentifier { get; set; }
        internal string UniqueComponentIdentifier { get; set; }
        internal string Weight { get; set; }

        private static readonly Dictionary<FormTypeGroup, string> keywords = new Dictionary<FormTypeGroup, string>
        {
            { FormTypeGroup.Straight, "PIPE" }, { FormTypeGroup.Elbow, "ELBOW" }, { FormTypeGroup.Bend, "BEND" },
            { FormTypeGroup.TeeOrWye, "TEE" }, { FormTypeGroup.Cross, "CROSS" }, { FormTypeGroup.Flange, "FLANGE" },
            { FormTypeGroup.ReducerConcentric, "REDUCER-CONCENTRIC" }, { FormTypeGroup.ReducerEccentric, "REDUCER-ECCENTRIC" },
            { FormTypeGroup.Coupling, "COUPLING" }, { FormTypeGroup.Cap, "CAP" }, { FormTypeGroup.OLet, "OLET" },
            { FormTypeGroup.OLetOrTap, "OLET" }, { FormTypeGroup.Tap, "OLET" }, { FormTypeGroup.AngledTap, "OLET" },
        };

        /// <summary> The SKEY's component letters; the end type of the first end follows them. </summary>
        private static readonly Dictionary<FormTypeGroup, SKEYComponentType> skeys = new Dictionary<FormTypeGroup, SKEYComponentType>
        {
            { FormTypeGroup.Elbow, SKEYComponentType.EL }, { FormTypeGroup.Bend, SKEYComponentType.BE },
            { FormTypeGroup.TeeOrWye, SKEYComponentType.TE }, { FormTypeGroup.ReducerConcentric, SKEYComponentType.RC },
        };

        /// <summary>
        /// The component of a part: pipework by its form type group (other fittings as
        /// MISC-COMPONENT); hangers, supports, joints, welds and ignorable parts are no component.
        /// A run's two opposite ends are its end points, the other connectors its branches.
        /// </summary>
        internal static PcfItem Create(BIMProElement_Revit element, string spoolName)
        {
            FormTypeGroup group = element.FormType.GetFormTypeGroup();
            if (group == FormTypeGroup.Hanger || group == FormTypeGroup.Support || group == FormTypeGroup.Joint || group == FormTypeGroup.Weld
                || group == FormTypeGroup.Ignorable || group == FormTypeGroup.Point || element.MepType != MepType.Pipe)
                return null;

            List<ConnectorData> connectors = element.ConnectorDatas.Where(x => x.X.HasValue && x.Y.HasValue && x.Z.HasValue).ToList();
            List<ConnectorData> ends = runEnds(connectors);
            bool isOlet = keywords.TryGetValue(group, out string keyword) && keyword == "OLET";
            if (isOlet)
                ends = new List<ConnectorData>();
            Element revitElement = element.Element;
            var item = new PcfItem
            {
                Name = keyword ?? "MISC-COMPONENT",
                EndPoints = ends.Select(PcfCoord.From).ToList(),
                BranchPoints = connectors.Except(ends).Select(PcfCoord.From).ToList(),
                ItemCode = revitElement.Name,
                ItemDescription = (revitElement is FamilyInstance instance ? instance.Symbol?.FamilyName + " " : string.Empty) + revitElement.Name,
                PcfElementType = (element.RevitElementType == RevitElementType.FabricationPart ? PCF.PcfElementType.FabricationItem : PCF.PcfElementType.None).GetDescription(),
                PipingSpec = text(revitElement.LookupParameter("Specification")),
                SpoolIdentifier = spoolName,
                UniqueComponentIdentifier = revitElement.UniqueId,
            };
            double? weight = revitElement.LookupParameter("Weight")?.AsDouble();
            if (weight > 0)
                item.Weight = Math.Round(weight.Value, 3).ToString();
            if (group != FormTypeGroup.Straight && (item.BranchPoints.Count > 0 || group == FormTypeGroup.Elbow || group == FormTypeGroup.Bend))
                item.CenterPoint = PcfCoord.From(element.GetCenter());
            if (skeys.TryGetValue(group, out SKEYComponentType skey))
                item.SKey = skey.ToString() + (item.EndPoints.FirstOrDefault()?.EndType is string end && end != EndType.None.ToString() ? end : string.Empty);
            return item;
        }

        /// <summary> The two connectors that face away from each other (a run's ends); all of them when there are two or fewer. </summary>
        private static List<ConnectorData> runEnds(List<ConnectorData> connectors)
        {
            if (connectors.Count <= 2)
                return connectors;
            for (int i = 0; i < connectors.Count; i++)
                for (int j = i + 1; j < connectors.Count; j++)
                    if (Vector3.Dot(connectors[i].VectorDirection, connectors[j].VectorDirection) < -0.99f)
                        return new List<ConnectorData> { connectors[i], connectors[j] };
            return connectors.Take(2).ToList();
        }

        private static string text(Parameter parameter)
        {
            string value = parameter?.StorageType == StorageType.String ? parameter.AsString() : parameter?.AsValueString();
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }
    }

    /// <summary> A point of a component in inches, with the bore and end type of the connector there. </summary>
    internal class PcfCoord
    {
        internal double X { get; set; }
        internal double Y { get; set; }
        internal double Z { get; set; }
        internal double Size { get; set; }
        internal string EndType { get; set; } = PCF.EndType.None.ToString();

        /// <summary>
        /// The connector's place and bore (feet to inches), and its end type by the connector's
        /// name ("Butt Weld": BW); an unnamed connector is a plain end, as the FabPro records take it.
        /// </summary>
        internal static PcfCoord From(ConnectorData connector)
        {
            PCF.EndType endType = string.IsNullOrWhiteSpace(connector.Name) ? PCF.EndType.PL : Enum.GetValues(typeof(PCF.EndType)).Cast<PCF.EndType>()
                .FirstOrDefault(x => string.Equals(x.GetDescription(), connector.Name.Trim(), StringComparison.OrdinalIgnoreCase));
            return new PcfCoord
            {
                X = inches(connector.X), Y = inches(connector.Y), Z = inches(connector.Z),
                Size = inches(connector.Diameter ?? connector.Width),
                EndType = endType.ToString(),
            };
        }

        internal static PcfCoord From(CoordinateModel point) => new PcfCoord { X = inches(point.X), Y = inches(point.Y), Z = inches(point.Z) };

        private static double inches(double? feet) => Math.Round((feet ?? 0) * 12, 3);
    }
}
