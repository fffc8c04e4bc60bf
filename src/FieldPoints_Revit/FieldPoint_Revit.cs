using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Data.KeyDefs;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using FieldPoints;

namespace FieldPoints_Revit
{
    /// <summary>
    /// A field point of the model: a generic model instance of the FabPro_FieldPoint family, read
    /// from its BIMPro "FP" parameters (name, description, type, status, owner and point ids) and
    /// its location in internal feet. Its family type names its conversion type (BIMPro or APL).
    /// </summary>
    public class FieldPoint_Revit : IFieldPoint
    {
        internal const string FamilyName = "FabPro_FieldPoint";

        public FieldPoint_Revit(FamilyInstance instance)
        {
            Instance = instance;
            ID = instance.Id.IntegerValue;
            Name = GetValue(instance, BIMPro.FpPointName);
            Description = GetValue(instance, BIMPro.FpPointDescription);
            OwnerId = GetValue(instance, BIMPro.FpOwnerId);
            IDParameter = GetValue(instance, BIMPro.FpPointId);
            Status = GetValue(instance, BIMPro.FpStatus).GetEnum<FieldPointStatus>() ?? FieldPointStatus.None;
            PointType = GetValue(instance, BIMPro.FpPointType).GetEnum<FieldPointType>() ?? FieldPointType.None;
            ConversionType = instance.Symbol?.Name.GetEnum<ConversionType>() ?? ConversionType.BIMPro;
            XYZ point = (instance.Location as LocationPoint)?.Point ?? XYZ.Zero;
            X = new Length(point.X, false);
            Y = new Length(point.Y, false);
            Z = new Length(point.Z, false);
            Nested = instance.SuperComponent != null;
            Element owner = int.TryParse(OwnerId?.Split(',').FirstOrDefault(), out int ownerId) ? instance.Document.GetElement(new ElementId(ownerId)) : null;
            Host = instance.Host?.Name ?? owner?.Name ?? string.Empty;
        }

        public FamilyInstance Instance { get; }

        public override string NameDisplay => Name;

        public override string PointTypeDisplay => PointType.GetDescription();

        public static bool IsFieldPoint(Element element)
            => element is FamilyInstance instance && instance.IsValidObject && instance.Symbol?.FamilyName == FamilyName
            && instance.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel;

        /// <summary>
        /// The field points among the given elements, or of the whole document when none are given,
        /// by element id.
        /// </summary>
        public static Dictionary<int, IFieldPoint> Collect(Document doc, IEnumerable<ElementId> ids = null)
        {
            IEnumerable<Element> elements = ids == null
                ? new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_GenericModel).ToElements()
                : ids.Select(doc.GetElement);
            return elements.Where(IsFieldPoint).Select(e => new FieldPoint_Revit((FamilyInstance)e)).ToDictionary(p => p.ID, p => (IFieldPoint)p);
        }

        /// <summary> The parameter of the key on the instance, by GUID or else by name. </summary>
        public static Parameter GetParameter(Element element, KeyDefinition key)
            => element.get_Parameter(key.GUID) ?? element.LookupParameter(key.PropertyName);

        public static string GetValue(Element element, KeyDefinition key)
        {
            Parameter parameter = GetParameter(element, key);
            return parameter == null ? null : parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
        }

        /// <summary> Sets a text parameter of the key; false when the instance lacks it or it is read-only. </summary>
        public static bool SetValue(Element element, KeyDefinition key, string value)
        {
            Parameter parameter = GetParameter(element, key);
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value ?? string.Empty);
        }

        /// <summary>
        /// Writes a point's name, description, type and status to its instance and moves the
        /// instance to the point's coordinates (internal feet).
        /// </summary>
        public static void Write(FamilyInstance instance, IFieldPoint point)
        {
            SetValue(instance, BIMPro.FpPointName, point.Name);
            SetValue(instance, BIMPro.FpPointDescription, point.Description);
            SetValue(instance, BIMPro.FpStatus, point.Status.GetDescription());
            SetValue(instance, BIMPro.FpPointType, point.PointTypeDisplay);
            if (instance.Location is LocationPoint location)
            {
                XYZ move = new XYZ(point.X.Value, point.Y.Value, point.Z.Value) - location.Point;
                if (!move.IsAlmostEqualTo(XYZ.Zero))
                    instance.Location.Move(move);
            }
        }

        /// <summary> The FabPro_FieldPoint family type of the conversion type (named BIMPro or APL), or the family's first type for BIMPro. </summary>
        public static FamilySymbol FindSymbol(Document doc, ConversionType conversionType = ConversionType.BIMPro)
        {
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(s => s.FamilyName == FamilyName).ToList();
            return symbols.FirstOrDefault(s => s.Name.GetEnum<ConversionType>() == conversionType)
                ?? (conversionType == ConversionType.BIMPro ? symbols.FirstOrDefault(s => s.Name.GetEnum<ConversionType>() == null) : null);
        }

        /// <summary>
        /// Places a field point of the symbol at a point (internal feet) with the setting's type,
        /// status and description (the point's own description supplemented by the setting's when
        /// that is asked for) and the given name. Needs an open transaction.
        /// </summary>
        public static FieldPoint_Revit Place(Document doc, FamilySymbol symbol, XYZ point, IPointPlacementSetting setting, string name, string description = null, string ownerId = null, string pointId = null)
        {
            if (!symbol.IsActive)
                symbol.Activate();
            FamilyInstance instance = doc.Create.NewFamilyInstance(point, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            string fullDescription = setting.SupplementPointDescription && !string.IsNullOrEmpty(description)
                ? string.Join(" ", new[] { description, setting.Description }.Where(d => !string.IsNullOrEmpty(d)))
                : description ?? setting.Description;
            SetValue(instance, BIMPro.FpPointName, name);
            SetValue(instance, BIMPro.FpPointDescription, fullDescription);
            SetValue(instance, BIMPro.FpPointType, setting.Type.GetDescription());
            SetValue(instance, BIMPro.FpStatus, setting.Status);
            SetValue(instance, BIMPro.FpOwnerId, ownerId);
            SetValue(instance, BIMPro.FpPointId, pointId);
            return new FieldPoint_Revit(instance);
        }

        /// <summary>
        /// The next free name of the form prefix + number + suffix: one past the highest number that
        /// names of that form already use, or 1.
        /// </summary>
        public static string NextName(IEnumerable<string> names, string prefix, string suffix)
        {
            prefix = prefix ?? string.Empty;
            suffix = suffix ?? string.Empty;
            int highest = names.Where(n => n != null && n.Length > prefix.Length + suffix.Length && n.StartsWith(prefix) && n.EndsWith(suffix))
                .Select(n => int.TryParse(n.Substring(prefix.Length, n.Length - prefix.Length - suffix.Length), out int number) ? number : 0)
                .DefaultIfEmpty(0).Max();
            return prefix + (highest + 1) + suffix;
        }

        /// <summary> Names the points prefix + number, counting up from number in their order. Needs an open transaction. </summary>
        public static void Rename(IEnumerable<IFieldPoint> points, string prefix, int number)
        {
            foreach (var point in points.OfType<FieldPoint_Revit>())
            {
                point.Name = prefix + number++;
                SetValue(point.Instance, BIMPro.FpPointName, point.Name);
            }
        }

        /// <summary>
        /// Changes the points' instances to the field point type of the conversion type; returns how
        /// many changed, none when the family lacks that type.
        /// </summary>
        public static int Convert(Document doc, IEnumerable<FamilyInstance> points, ConversionType conversionType)
        {
            FamilySymbol symbol = FindSymbol(doc, conversionType);
            if (symbol == null)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Point Converting", $"The {FamilyName} family has no {conversionType} type.");
                return 0;
            }
            int converted = 0;
            using (var transaction = new Transaction(doc, "Convert Points"))
            {
                transaction.Start();
                foreach (var instance in points.Where(i => i != null && i.Symbol.Id != symbol.Id))
                {
                    instance.ChangeTypeId(symbol.Id);
                    converted++;
                }
                transaction.Commit();
            }
            return converted;
        }
    }
}
