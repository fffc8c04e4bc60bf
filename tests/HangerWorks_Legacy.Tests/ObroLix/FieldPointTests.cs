using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.XMLSettings;
using FieldPoints;
using global::ObroLix.FieldPoints;
using global::ObroLix.FieldPoints.Views;
using Xunit;
using FieldPoint = global::ObroLix.FieldPoints.FieldPoint;
using ConversionType = global::ObroLix.FieldPoints.ConversionType;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> The points the field point dialogs list, compare and place (their report settings are shared, so these run one at a time). </summary>
    public class FieldPointTests
    {
        public FieldPointTests()
        {
            FieldPoint.SetCoordGetter(null);
            FieldPoint.CoordinateSystem = null;
            FieldPoint.SetConversionFactor(PointReportUnits.DecimalFeet);
            FieldPoint.SetPrecision(4);
        }

        static FieldPoint[] modelPoints(Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == "FabPro_FieldPoint").Select(x => new FieldPoint(x)).OrderBy(x => x.Name).ToArray();

        /// <summary> A model point is read from its FP parameters and location, and reported in the report's units. </summary>
        [Fact]
        public void ModelPointsAreReadFromTheirParameters()
        {
            Document doc = Models.Open(Models.Points);
            FieldPoint point = modelPoints(doc).Single(x => x.Name == "L1");

            Assert.Equal(("Corner", FieldPointType.Layout, "Stake Out", ConversionType.BIMPro), (point.Description, point.PointType, point.Status, point.ConversionType));
            Assert.True(new XYZ(1, 2, 3).IsAlmostEqualTo(point.Location));
            Assert.Equal("FabPro_FieldPoint", point.GetFamilyInstance().Symbol.FamilyName);

            FieldPoint.SetConversionFactor(PointReportUnits.DecimalInches);
            Assert.Equal(new[] { 12.0, 24.0, 36.0 }, new[] { new FieldPointView(point).X, new FieldPointView(point).Y, new FieldPointView(point).Z });
        }

        /// <summary>
        /// Imported points are matched to model points by name: unmatched ones are added or removed,
        /// matched ones are updated when they moved (as reported) or their description changed.
        /// </summary>
        [Fact]
        public void ComparisonsTellWhatAnUpdateWouldChange()
        {
            Document doc = Models.Open(Models.Points);
            FieldPoint[] model = modelPoints(doc);
            FieldPoint h1 = model[0], l1 = model[1];

            FieldPoint same = FieldPoint.Create(1.00001, 2, 3, "", "Corner", "L1", FieldPointType.Survey, "", "");
            FieldPoint moved = FieldPoint.Create(10, 0.5, 0, "", "", "H1", FieldPointType.Survey, "", "");
            FieldPoint renamed = FieldPoint.Create(1, 2, 3, "", "Edge", "L1", FieldPointType.Survey, "", "");

            Assert.Equal(FieldPointChangeType.NoChange, FieldPointComparison.Create(l1, same).ChangeType);
            Assert.Equal(FieldPointChangeType.Update, FieldPointComparison.Create(l1, renamed).ChangeType);
            var move = new FieldPointComparisonView(FieldPointComparison.Create(h1, moved));
            Assert.Equal(("Update", 0.0, 0.5, true), (move.ChangeType, move.DeltaX, move.DeltaY, move.Selected));
            Assert.Equal("Not in Import", new FieldPointComparisonView(FieldPointComparison.Create(h1, null)).ChangeType);
            Assert.Equal("Added in Import", new FieldPointComparisonView(FieldPointComparison.Create(null, moved)).ChangeType);
            Assert.Null(FieldPointComparison.Create(null, null));
            Assert.False(new FieldPointComparisonView(FieldPointComparison.Create(l1, same)).Selected);
        }

        /// <summary> Placement settings hold one setting per type a point can be placed as; edits are kept when the settings are saved and read again. </summary>
        [Fact]
        public void PlacementSettingsKeepOneEditedSettingPerType()
        {
            string folder = Path.Combine(Path.GetTempPath(), "obrolix-points-" + System.Guid.NewGuid().ToString("N"));
            var xml = new SettingsXML<PointPlacementSettings>(folder);
            var view = new PointPlacementSettingsView(xml.XMLSettings);
            Assert.Equal(new[] { "Control", "Layout", "Hanger", "Slab", "Sleeve", "Penetration" }, view.Settings.Select(x => x.PointTypeDisplay));

            view.Settings.Single(x => x.Type == FieldPointType.Hanger).Prefix = "HGR-";
            xml.SerializeToXML();

            var reread = new PointPlacementSettingsView(new SettingsXML<PointPlacementSettings>(folder).XMLSettings);
            Assert.Equal(6, reread.Settings.Count);
            Assert.Equal("HGR-", reread.Settings.Single(x => x.Type == FieldPointType.Hanger).Prefix);
            Directory.Delete(folder, true);
        }
    }
}
