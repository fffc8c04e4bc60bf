/*
 * Converts Generic Model instances of the family FabPro_MissingItem into FabProObject records.
 * GetMissingItemRalriNoObjects reads each instance's parameters, including CID, serialized
 * connectors and dimensions, names, material and weight. From these it derives a form type, a size
 * list sorted largest first, and a GUID-shaped identifier. It then passes the values to one of
 * three static builders, chosen by whether the form type is a straight, a joint or neither. Each
 * builder creates connector data, copies the shared values and logs failures instead of rethrowing
 * them. The caller then sets identity, status and fixed text fields on each object it gets back.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Fab;
using BradeLia.Fab.Authentication;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using ZalraVel.Data;
using Revit_Core.Controllers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using ObroLix.Hangers;
using ObroLix.Creation;
using static ZalraVel.Data.MaterialComputableExtensions;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// Instances only hold hanger attachment data loaded at construction; converting missing items
    /// is static and needs no factory instance.
    /// </summary>
    internal class FabProObjectFactory : IFabProObjectFactory
    {
        /// <summary>
        /// Wraps the document in a new BIMProElementPool, passing null as its second argument, and
        /// hands off to the pool-based constructor, so attachments are loaded on either path.
        /// </summary>
        public FabProObjectFactory(Document doc, FabProObjectSettings settings) : this(new BIMProElementPool(doc, null), settings) { }
        /// <summary>
        /// Hanger attachment family instances keyed by string, as returned by
        /// HangerHelpers.GetHangerAttachments; the constructor replaces the empty initial
        /// dictionary.
        /// </summary>
        internal Dictionary<string, FamilyInstance> AttachmentFamilies { get; private set; } = new Dictionary<string, FamilyInstance>();
        public FabProObjectFactory(BIMProElementPool elementPool, FabProObjectSettings settings) : base(elementPool, settings)
        {
            // The as-cast yields null when ElementPool is not a BIMProElementPool, and the helper
            // then receives null in place of the data pool.
            AttachmentFamilies = HangerHelpers.GetHangerAttachments(elementPool.Doc, (ElementPool as BIMProElementPool)?.ElementDataPool);
        }
        /// <summary>
        /// Returns one FabProObject per qualifying instance. Items that fail the filter, or whose
        /// builder returns null, are left out, so the result can be shorter than the input and is
        /// empty for an empty list.
        /// </summary>
        internal static List<FabProObject> GetMissingItemRalriNoObjects(List<FamilyInstance> missingItems)
        {
            List<FabProObject> ralriNoObjects = new List<FabProObject>();
            foreach (FamilyInstance missingItem in missingItems)
            {
                // Only Generic Model instances of FabPro_MissingItem are converted. The null
                // checks come first, so Category.Id is never read on a null category.
                if (missingItem == null || missingItem.Category == null || missingItem.Category.Id.IntegerValue != (int)BuiltInCategory.OST_GenericModel || missingItem.Symbol.FamilyName != "FabPro_MissingItem")
                {
                    continue;
                }
                // Every parameter read below keeps its default when the named parameter is absent,
                // so an instance lacking parameters still yields an object with -1, empty lists,
                // empty strings, false or zero.
                int cadTypeId = -1;
                Parameter cidParam = missingItem.LookupParameter("CID");
                if (cidParam != null)
                {
                    cadTypeId = cidParam.AsInteger();
                }
                List<CadConnectorModel> ralriNoConnectors = new List<CadConnectorModel>();
                Parameter connectorsParam = missingItem.LookupParameter("Connectors");
                if (connectorsParam != null)
                {
                    // Connectors and dimensions are stored on the instance as serialized strings
                    // and rebuilt here; the connector count later feeds the form type lookup.
                    ralriNoConnectors = CadConnectorModel.DeSerializeMany(connectorsParam.AsString());
                }
                List<ValueModel> dimensions = new List<ValueModel>();
                Parameter dimensionParam = missingItem.LookupParameter("Dimensions");
                if (dimensionParam != null)
                {
                    dimensions = ValueModel.DeSerializeMany(dimensionParam.AsString());
                }
                string specName = string.Empty;
                Parameter specParam = missingItem.LookupParameter("Gauge Specification");
                if (specParam != null)
                {
                    specName = specParam.AsString();
                }
                bool isStraight = false;
                Parameter straightParam = missingItem.LookupParameter("Is A Straight");
                if (straightParam != null)
                {
                    isStraight = Convert.ToBoolean(straightParam.AsInteger());
                }
                string cadMatName = string.Empty;
                Parameter cadMatNameParam = missingItem.LookupParameter("CAD Material Name");
                if (cadMatNameParam != null)
                {
                    cadMatName = cadMatNameParam.AsString();
                }
                string name = string.Empty;
                Parameter nameParam = missingItem.LookupParameter("Name");
                if (nameParam != null)
                {
                    name = nameParam.AsString();
                }
                string size = string.Empty;
                Parameter sizeParam = missingItem.LookupParameter("Source Name");
                if (sizeParam != null)
                {
                    size = sizeParam.AsString();
                }
                string drawingName = string.Empty;
                // The drawing name comes from the assembly type name when the instance belongs to
                // an assembly; otherwise it stays empty.
                if (missingItem.AssemblyInstanceId != ElementId.InvalidElementId)
                {
                    AssemblyInstance asinst = missingItem.Document.GetElement(missingItem.AssemblyInstanceId) as AssemblyInstance;
                    if (asinst != null)
                    {
                        drawingName = asinst.AssemblyTypeName;
                    }
                }
                string partGuid = string.Empty;
                Parameter guidParam = missingItem.LookupParameter("Unique ID");
                if (guidParam != null)
                {
                    partGuid = guidParam.AsString();
                }
                double weight = 0;
                Parameter weightParam = missingItem.LookupParameter("CAD Weight");
                if (weightParam != null)
                {
                    weight = weightParam.AsDouble();
                }

                // String concatenation treats a null name or source name as empty, so the
                // description is at least a single space.
                string description = name + " " + size;
                // The form type is resolved from connector count, element id, CID and description,
                // and it alone decides which builder runs below.
                FormType formType = Elements.FormTypes.GetFormType(string.Empty, ralriNoConnectors.Count, missingItem.Id.IntegerValue, cadTypeId, description,
                                                                    RevitElementType.FabricationPart.ToString(), PartType.Undefined.ToString(), "Default");
                // Dimension names are matched case-insensitively and only the first match counts.
                // Each value is divided by 12, so a stored length of 18 becomes 1.5.
                ValueModel lengthModel = dimensions.FirstOrDefault(p => p.Name.ToLower() == "length");
                double length = 0;
                if (lengthModel != null)
                    length = lengthModel.Value / 12;
                ValueModel diameterModel = dimensions.FirstOrDefault(p => p.Name.ToLower() == "diameter");
                double diameter = 0;
                if (diameterModel != null)
                    diameter = diameterModel.Value / 12;
                // A positive diameter is the only size. Width, height and depth are collected only
                // when the diameter is zero or missing, and only their positive values are kept.
                List<double> sizes = new List<double>();
                if (diameter > 0) { sizes.Add(diameter); }
                else
                {
                    ValueModel widthModel = dimensions.FirstOrDefault(p => p.Name.ToLower() == "width");
                    double width = 0;
                    if (widthModel != null)
                        width = widthModel.Value / 12;
                    if (width > 0) { sizes.Add(width); }
                    ValueModel heightModel = dimensions.FirstOrDefault(p => p.Name.ToLower() == "height");
                    double height = 0;
                    if (heightModel != null)
                        height = heightModel.Value / 12;
                    if (height > 0) { sizes.Add(height); }

                    ValueModel depthModel = dimensions.FirstOrDefault(p => p.Name.ToLower() == "depth");
                    double depth = 0;
                    if (depthModel != null)
                        depth = depthModel.Value / 12;
                    if (depth > 0) { sizes.Add(depth); }
                }
                // A zero is added when no dimension is positive, so Size and connector creation
                // always get at least one entry.
                if (sizes.Count == 0)
                {
                    sizes.Add(0);
                }
                // Sorted largest first: a width of 6 and a height of 24 become 2 and 0.5, and Size
                // later reads "2 x 0.5".
                sizes = sizes.OrderByDescending(p => p).ToList();

                string uniqueId = missingItem.UniqueId;
                // UniqueId must be at least 38 characters, or Substring throws and the whole call
                // fails, since nothing here catches it. The hex after position 37 is XORed with
                // the eight hex digits at positions 28 to 35, and the result replaces those
                // digits. For example, digits 12345678 with a suffix of 0001a2b3 give 1235f4cb.
                int e1 = int.Parse(uniqueId.Substring(37), NumberStyles.AllowHexSpecifier);
                int e2 = int.Parse(uniqueId.Substring(28, 8), NumberStyles.AllowHexSpecifier) ^ e1;
                string globallyUniqueId = uniqueId.Substring(0, 28) + e2.ToString("x8");
                FabProObject ralriNoObject = null;

                // Straight form types go to the cut builder, joints to the joint builder, and
                // every other form type to the material builder; all three receive the same
                // arguments.
                if (Elements.FormTypes.IsStraight(formType))
                {
                    ralriNoObject = CreateMissingItemCut(missingItem, ralriNoConnectors, length, sizes, description, cadMatName, weight);
                }
                else if (Elements.FormTypes.IsJoint(formType))
                {
                    ralriNoObject = CreateMissingItemJoint(missingItem, ralriNoConnectors, length, sizes, description, cadMatName, weight);
                }
                else
                {
                    ralriNoObject = CreateMissingItemMaterial(missingItem, ralriNoConnectors, length, sizes, description, cadMatName, weight);
                }
                // Fields shared by all kinds are set here rather than in the builders. An object a
                // builder returned after logging a mid-way exception still gets these fields.
                if (ralriNoObject != null)
                {
                    ralriNoObject.UniqueId = uniqueId;
                    ralriNoObject.GloballyUniqueId = globallyUniqueId;
                    ralriNoObject.PartGuid = partGuid;
                    ralriNoObject.DrawingName = drawingName;
                    ralriNoObject.FormType = formType;
                    // VersionNumber stays null when LoginData.Instance returns null.
                    ralriNoObject.VersionNumber = LoginData.Instance(LoginApplication.Revit)?.VersionNumber;
                    // CID is read again as a nullable value: null when the parameter is absent,
                    // unlike cadTypeId, which falls back to -1.
                    ralriNoObject.CID = missingItem.LookupParameter("CID")?.AsInteger();
                    ralriNoObject.MaterialAbbrv = GetAbbreviationFromMaterial(cadMatName);
                    ralriNoObject.MepType = MepType.MissingItem;
                    ralriNoObject.ProductCode = "None";
                    ralriNoObject.RevitElementType = RevitElementType.FabricationPart;
                    ralriNoObject.ServiceName = missingItem.LookupParameter("Service Name")?.AsString();
                    ralriNoObject.ServiceType = "None";
                    // Every collected dimension is joined with " x ", in the descending order set
                    // above.
                    ralriNoObject.Size = string.Join(" x ", sizes);
                    ralriNoObject.Specification = "None";
                    ralriNoObject.SpecificationAbbreviation = "N";
                    ralriNoObject.Status = "Spooled";
                    if (ralriNoObject != null)
                    {
                        ralriNoObjects.Add(ralriNoObject);
                    }
                }
            }
            return ralriNoObjects;
        }
        /// <summary>
        /// Builds a joint record with one connector per serialized connector, skipping any that
        /// ConnectorData_Revit returns null for. Returns null only for a null instance or when
        /// construction itself throws. A later exception is logged and the partly filled object is
        /// returned.
        /// </summary>
        internal static FabProObject_Revit CreateMissingItemJoint(FamilyInstance missingItem, List<CadConnectorModel> connectors, double length, List<double> sizes, string description, string material, double weight)
        {
            {
                if (missingItem == null)
                {
                    return null;
                }
                FabProObject_Revit joint = null;
                try
                {
                    joint = new FabProObject_Revit();
                    joint.ConnectorDatas = new List<ConnectorData>();
                    foreach (var ralriNoConnector in connectors)
                    {
                        // Each connector gets the full size list, a false flag and
                        // RevitConnectorType.Invalid, plus the index, coordinates and info fields
                        // from its serialized model.
                        var connector = ConnectorData_Revit.CreateForMissingElement(missingItem, ralriNoConnector.Index, sizes, ralriNoConnector.CoordinateXYZ, ralriNoConnector.InfoName, ralriNoConnector.InfoLibraryType, ralriNoConnector.InfoDomainType, false, RevitConnectorType.Invalid);
                        if (connector != null)
                        {
                            joint.ConnectorDatas.Add(connector);
                        }
                    }
                    joint.Length = length;
                    joint.Description = description;
                    // SourceName mirrors Description, the combined name and source-name text built
                    // by the caller.
                    joint.SourceName = joint.Description;
                    joint.MaterialName = material;
                    joint.Weight = weight;
                    // Only the file name part of the document's path is kept, not its folder.
                    joint.RevitFileName = Path.GetFileName(missingItem.Document.PathName);
                    joint.ElementId = missingItem.Id.ToString();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "Failed to Create Joint. ");
                }
                return joint;
            }
        }
        /// <summary>
        /// Same steps as the joint builder, differing only in the logged message; used for form
        /// types that are neither straight nor joint.
        /// </summary>
        internal static FabProObject_Revit CreateMissingItemMaterial(FamilyInstance missingItem, List<CadConnectorModel> connectors, double length, List<double> sizes, string description, string material, double weight)
        {
            {
                if (missingItem == null)
                {
                    return null;
                }
                FabProObject_Revit ralriNoObject = null;
                try
                {
                    ralriNoObject = new FabProObject_Revit();
                    ralriNoObject.ConnectorDatas = new List<ConnectorData>();
                    foreach (var ralriNoConnector in connectors)
                    {
                        var connector = ConnectorData_Revit.CreateForMissingElement(missingItem, ralriNoConnector.Index, sizes, ralriNoConnector.CoordinateXYZ, ralriNoConnector.InfoName, ralriNoConnector.InfoLibraryType, ralriNoConnector.InfoDomainType, false, RevitConnectorType.Invalid);
                        if (connector != null)
                        {
                            ralriNoObject.ConnectorDatas.Add(connector);
                        }
                    }
                    ralriNoObject.Length = length;
                    ralriNoObject.Description = description;
                    ralriNoObject.SourceName = ralriNoObject.Description;
                    ralriNoObject.MaterialName = material;
                    ralriNoObject.Weight = weight;
                    ralriNoObject.RevitFileName = Path.GetFileName(missingItem.Document.PathName);
                    ralriNoObject.ElementId = missingItem.Id.ToString();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "Failed to Create Material. ");
                }
                return ralriNoObject;
            }
        }
        /// <summary>
        /// Builds a straight record. Unlike the other builders, it also fills EndPrep1 and EndPrep2
        /// from the first two connectors.
        /// </summary>
        internal static FabProObject_Revit CreateMissingItemCut(FamilyInstance missingItem, List<CadConnectorModel> connectors, double length, List<double> sizes, string description, string material, double weight)
        {
            {
                if (missingItem == null)
                {
                    return null;
                }
                FabProObject_Revit ralriNoObject = null;
                try
                {
                    ralriNoObject = new FabProObject_Revit();
                    ralriNoObject.ConnectorDatas = new List<ConnectorData>();
                    foreach (var ralriNoConnector in connectors)
                    {
                        var connector = ConnectorData_Revit.CreateForMissingElement(missingItem, ralriNoConnector.Index, sizes, ralriNoConnector.CoordinateXYZ, ralriNoConnector.InfoName, ralriNoConnector.InfoLibraryType, ralriNoConnector.InfoDomainType, false, RevitConnectorType.Invalid);
                        // End preps are filled in connector order: the first connector sets
                        // EndPrep1, the second sets EndPrep2, and later ones change neither. A
                        // null connector or blank name still takes its slot as Plain End, so
                        // connectors Groove, null and Weld give Groove and Plain End.
                        if (string.IsNullOrWhiteSpace(ralriNoObject.EndPrep1))
                        {
                            ralriNoObject.EndPrep1 = connector?.Name;
                            if (string.IsNullOrWhiteSpace(ralriNoObject.EndPrep1))
                            {
                                ralriNoObject.EndPrep1 = "Plain End";
                            }
                        }
                        else if (string.IsNullOrWhiteSpace(ralriNoObject.EndPrep2))
                        {
                            ralriNoObject.EndPrep2 = connector?.Name;
                            if (string.IsNullOrWhiteSpace(ralriNoObject.EndPrep2))
                            {
                                ralriNoObject.EndPrep2 = "Plain End";
                            }
                        }
                        // A null connector is left out of ConnectorDatas even though it already
                        // took an end prep slot above, so the two counts can differ.
                        if (connector != null)
                        {
                            ralriNoObject.ConnectorDatas.Add(connector);
                        }
                    }
                    ralriNoObject.Length = length;
                    ralriNoObject.Description = description;
                    ralriNoObject.SourceName = ralriNoObject.Description;
                    ralriNoObject.MaterialName = material;
                    ralriNoObject.Weight = weight;
                    ralriNoObject.RevitFileName = Path.GetFileName(missingItem.Document.PathName);
                    ralriNoObject.ElementId = missingItem.Id.ToString();
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed; the caller receives whatever was set
                    // before the failure.
                    Log.Instance.Error(ex, "Failed to Create Cut. ");
                }
                return ralriNoObject;
            }
        }
    }
}
