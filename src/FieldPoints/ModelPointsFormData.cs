/*
 * Builds the option lists that the points form offers for names, coordinates, types, statuses,
 * descriptions, nesting, hosts and custom columns, each wrapped in a ListCollectionView. The
 * constructor fills everything except X, Y and Z, which stay empty until UpdateCollections is
 * called. UpdateCollections takes a new point set plus the current display settings and rebuilds
 * the lists that depend on the points. On every call it makes new view objects instead of editing
 * the existing ones, so anything bound to the old views must read the properties again to see the
 * new lists.
 */
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Numerics;
using System.Windows.Data;

namespace FieldPoints
{
    public class ModelPointsFormData : IViewModel
    {
        /// <summary>
        /// None is left out so it cannot be picked as a point type or status.
        /// </summary>
        public List<FieldPointType> PointTypes { get; } = EnumExtensions.GetEnumValues<FieldPointType>().Where(x => x != FieldPointType.None).ToList();
        /// <summary>
        /// Holds the status descriptions rather than the enum values themselves, unlike PointTypes.
        /// </summary>
        public List<string> PointStatuses { get; } = EnumExtensions.GetEnumValues<FieldPointStatus>().Where(x => x != FieldPointStatus.None).Select(x => x.GetDescription()).ToList();

        public Dictionary<int, IFieldPoint> Points { get; set; }
        public List<PointReportCoordinateSystem> CoordinateSystems { get; set; }


        public ListCollectionView NamesUnique { get; set; }
        public ListCollectionView XUnique { get; set; }
        public ListCollectionView YUnique { get; set; }
        public ListCollectionView ZUnique { get; set; }
        public ListCollectionView TypesUnique { get; set; }
        public ListCollectionView StatusUnique { get; set; }
        public ListCollectionView DescriptionsUnique { get; set; }
        public ListCollectionView NestedOptions { get; set; }
        public ListCollectionView HostsUnique { get; set; }
        public ListCollectionView AvailableCustomColumns { get; set; }

        public DataTable Table { get; set; }

        public ModelPointsFormData(List<PointReportCoordinateSystem> coordinateSystems, Dictionary<int, IFieldPoint> points,List<UI.FieldPointPropertyVM> availableCustomColumns)
        {
            this.Points = points;

            this.CoordinateSystems = coordinateSystems;
            AvailableCustomColumns = new ListCollectionView(availableCustomColumns);
            // Distinct compares the names as strings, so two points with the same name give a
            // single entry.
            this.NamesUnique = new ListCollectionView(this.Points.Values.Select(x => x.Name).Distinct().ToList());
            this.XUnique = new ListCollectionView(new List<string>());
            this.YUnique = new ListCollectionView(new List<string>());
            this.ZUnique = new ListCollectionView(new List<string>());
            // Taken from the full description map without the None filter that PointTypes applies.
            this.TypesUnique = new ListCollectionView(EnumExtensions.GetDescriptionMap<FieldPointType>().Values.ToList());
            this.StatusUnique = new ListCollectionView(EnumExtensions.GetEnumDescriptionMap<FieldPointStatus>().Values.ToList());
            this.DescriptionsUnique = new ListCollectionView(this.Points.Values.Select(x => x.Description).Distinct().ToList());
            // Gives the strings "True" and "False", matching bool.ToString, for the nested column.
            this.NestedOptions = new ListCollectionView(new List<string>() { bool.TrueString, bool.FalseString });
            this.HostsUnique = new ListCollectionView(this.Points.Values.Select(x => x.Host).Distinct().ToList());
        }

        public void UpdateCollections(Dictionary<int, IFieldPoint> points, UI.PointReportingSettingsViewModel settingsViewModel)
        {
            Points = points;
            NamesUnique = new ListCollectionView(this.Points.Values.Select(x => x.Name).Distinct().ToList());
            List<string> Xs = new List<string>();
            List<string> Ys = new List<string>();
            List<string> Zs = new List<string>();


            foreach (var pair in points)
            {
                var FieldPoint = pair.Value;
                // Coordinates are first converted to decimal feet, because that is the unit the
                // coordinate-system transform and the Length values below use. Each value passes
                // through float, so only about seven significant digits go into the transform.
                Vector3 input = new Vector3((float)FieldPoint.X.ConvertTo(LengthUnits.DecimalFeet), (float)FieldPoint.Y.ConvertTo(LengthUnits.DecimalFeet), (float)FieldPoint.Z.ConvertTo(LengthUnits.DecimalFeet));
                var vector = settingsViewModel.CoordinateSystem.GetTransformedPoint(input);

                // The Length is built in decimal feet with the chosen precision, and only then are
                // its Units switched, so DisplayValue shows the transformed value in the user's
                // units.
                var x = new Length(vector.X, LengthUnits.DecimalFeet, false, settingsViewModel.Precision);
                var y = new Length(vector.Y, LengthUnits.DecimalFeet, false, settingsViewModel.Precision);
                var z = new Length(vector.Z, LengthUnits.DecimalFeet, false, settingsViewModel.Precision);
                x.Units = settingsViewModel.Units;
                y.Units = settingsViewModel.Units;
                z.Units = settingsViewModel.Units;
                Xs.Add(x.DisplayValue);
                Ys.Add(y.DisplayValue);
                Zs.Add(z.DisplayValue);
            }

            // Duplicates are removed on the display text, so points whose coordinates show the
            // same text after rounding share one entry.
            this.XUnique = new ListCollectionView(Xs.Distinct().ToList());
            this.YUnique = new ListCollectionView(Ys.Distinct().ToList());
            this.ZUnique = new ListCollectionView(Zs.Distinct().ToList());

            // Descriptions and hosts are rebuilt from the new points, while types and statuses
            // come from the enums and are kept from the constructor.
            this.DescriptionsUnique = new ListCollectionView(this.Points.Values.Select(x => x.Description).Distinct().ToList());
            this.HostsUnique = new ListCollectionView(this.Points.Values.Select(x => x.Host).Distinct().ToList());

        }

    }

}
