using System;
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using ObroLix.HELPERS.Creation;
using KeyDefs = BradeLia.Data.KeyDefs;
using FieldPointType = global::FieldPoints.FieldPointType;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// A field point as the point dialogs list it: a FabPro_FieldPoint instance of the model, read
    /// from its FP parameters, or a point read from an imported file. Coordinates are model
    /// coordinates in internal feet. How points are reported (coordinate system, units and
    /// precision) is shared by all points and set by the reporting dialog.
    /// </summary>
    public class FieldPoint
    {
        private readonly FamilyInstance _instance;

        #region Reporting (shared by all points)

        private static readonly Func<XYZ, string, bool, XYZ> _modelCoordinates = (point, coordinateSystem, toModel) => point;

        /// <summary>
        /// Turns a point between model coordinates and the named coordinate system, both in the
        /// report's units: with toModel false a model point gives its coordinates in the system,
        /// with true coordinates in the system give the model point. Until one is set, every
        /// system is the model's.
        /// </summary>
        public static Func<XYZ, string, bool, XYZ> CoordGetter { get; private set; } = _modelCoordinates;

        /// <summary> The name of the coordinate system points are reported in. </summary>
        public static string CoordinateSystem { get; set; }

        /// <summary> Report units per foot: 1 for decimal feet, 12 for decimal inches. </summary>
        public static double ConversionFactor { get; private set; } = 1;

        /// <summary> Decimal places of reported coordinates. </summary>
        public static int Precision { get; private set; } = 8;

        public static void SetCoordGetter(Func<XYZ, string, bool, XYZ> coordGetter)
        {
            CoordGetter = coordGetter ?? _modelCoordinates;
        }

        /// <summary> None (or an unknown unit) reports decimal feet. </summary>
        public static void SetConversionFactor(PointReportUnits units)
        {
            ConversionFactor = GetConversionFactor(units);
        }

        public static double GetConversionFactor(PointReportUnits units)
        {
            LengthUnits lengthUnits;
            switch (units)
            {
                case PointReportUnits.DecimalInches:
                    lengthUnits = LengthUnits.DecimalInches;
                    break;
                case PointReportUnits.DecimalMeters:
                    lengthUnits = LengthUnits.Meters;
                    break;
                case PointReportUnits.SurveyFeet:
                    lengthUnits = LengthUnits.SurveyFeet;
                    break;
                default:
                    return 1;
            }
            return new Length(1, LengthUnits.DecimalFeet).ConvertTo(lengthUnits);
        }

        /// <summary> Negative precisions count as 0. </summary>
        public static void SetPrecision(int precision)
        {
            Precision = Math.Max(0, Math.Min(15, precision));
        }

        #endregion

        private FieldPoint()
        {
        }

        /// <summary> The field point of a FabPro_FieldPoint instance of the model. </summary>
        public FieldPoint(FamilyInstance instance)
        {
            _instance = instance ?? throw new ArgumentNullException(nameof(instance));
            Name = getValue(KeyDefs.BIMPro.FpPointName);
            Description = getValue(KeyDefs.BIMPro.FpPointDescription);
            OwnerId = getValue(KeyDefs.BIMPro.FpOwnerId);
            PointId = getValue(KeyDefs.BIMPro.FpPointId);
            Status = getValue(KeyDefs.BIMPro.FpStatus) ?? string.Empty;
            PointType = getValue(KeyDefs.BIMPro.FpPointType).GetEnum<FieldPointType>() ?? FieldPointType.None;
            ConversionType = instance.Symbol?.Name.GetEnum<ConversionType>() ?? ConversionType.BIMPro;
            XYZ location = (instance.Location as LocationPoint)?.Point ?? XYZ.Zero;
            X = location.X;
            Y = location.Y;
            Z = location.Z;
        }

        /// <summary>
        /// A point that is not in the model (an imported one), at model coordinates in feet.
        /// </summary>
        public static FieldPoint Create(double x, double y, double z, string ownerId, string description, string name,
            FieldPointType pointType, string taskName, string sittingNumber)
        {
            return new FieldPoint()
            {
                X = x,
                Y = y,
                Z = z,
                OwnerId = ownerId ?? string.Empty,
                Description = description ?? string.Empty,
                Name = name ?? string.Empty,
                PointType = pointType,
                Status = string.Empty,
                TaskName = taskName ?? string.Empty,
                SittingNumber = sittingNumber ?? string.Empty,
            };
        }

        private string getValue(BradeLia.Data.KeyDefinition key)
        {
            Parameter parameter = key.GetPotentiallyDepricatedFamilyParameter(_instance);
            if (parameter == null)
                return null;
            return parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.GetParameterDisplayValue();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public FieldPointType PointType { get; set; }

        /// <summary> The point type as shown (its description). </summary>
        public string Type => PointType.GetDescription();

        public string Status { get; set; }
        public string OwnerId { get; set; }
        public string PointId { get; set; }
        public string TaskName { get; set; }
        public string SittingNumber { get; set; }
        public ConversionType ConversionType { get; set; } = ConversionType.BIMPro;

        /// <summary> Model coordinates, internal feet. </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public XYZ Location => new XYZ(X, Y, Z);

        /// <summary> Ticked in a dialog's list. </summary>
        public bool Selection { get; set; }

        /// <summary> The model instance of the point; null for an imported point. </summary>
        public FamilyInstance GetFamilyInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The point's coordinates as reported: in the report's coordinate system and units,
        /// rounded to its precision.
        /// </summary>
        public XYZ GetReportedCoordinates()
        {
            XYZ inUnits = Location * ConversionFactor;
            XYZ inSystem = CoordGetter(inUnits, CoordinateSystem, false) ?? inUnits;
            return new XYZ(Math.Round(inSystem.X, Precision), Math.Round(inSystem.Y, Precision), Math.Round(inSystem.Z, Precision));
        }
    }
}
