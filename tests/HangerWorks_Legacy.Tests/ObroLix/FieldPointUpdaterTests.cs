using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS.Updaters;
using Xunit;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> The field point updater: points follow the element they were placed on, and go when it is deleted. </summary>
    public class FieldPointUpdaterTests
    {
        static FamilyInstance point(Document doc, string name)
            => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Single(x => x.get_Parameter(FpPointName.GUID).AsString() == name);

        static void update(Document doc, ICollection<ElementId> deleted, ICollection<ElementId> modified)
        {
            FieldPoint_UpdaterAction action = FieldPoint_UpdaterAction.Create(new List<ElementId>(), deleted, modified);
            action.Doc = doc;
            Assert.True(action.isUpdateNeeded());
            Models.InTransaction(doc, () => action.performUpdate(doc));
        }

        static void own(Document doc, FamilyInstance fp, string owner, string pointId)
            => Models.InTransaction(doc, () => { fp.get_Parameter(FpOwnerId.GUID).Set(owner); fp.get_Parameter(FpPointId.GUID).Set(pointId); });

        /// <summary> A layout point placed on a pipe's second end moves to that end when the pipe changes; a point id past the pipe's ends stays. </summary>
        [Fact]
        public void LayoutPointsMoveWithTheirPipeEnd()
        {
            Document doc = Models.Open(Models.Points);
            Pipe pipe = null;
            Models.InTransaction(doc, () => pipe = Pipe.Create(doc, ElementId.InvalidElementId, ElementId.InvalidElementId, new FilteredElementCollector(doc).OfClass(typeof(Level)).FirstElementId(), new XYZ(0, 5, 1), new XYZ(8, 5, 1)));
            own(doc, point(doc, "L1"), pipe.Id.ToString(), "2");
            own(doc, point(doc, "H1"), pipe.Id.ToString(), "3");

            update(doc, new List<ElementId>(), new List<ElementId> { pipe.Id });

            Assert.True(new XYZ(8, 5, 1).IsAlmostEqualTo(((LocationPoint)point(doc, "L1").Location).Point));
            Assert.True(new XYZ(10, 0, 0).IsAlmostEqualTo(((LocationPoint)point(doc, "H1").Location).Point));
        }

        /// <summary> A control point owned by a level and two grids moves to the grids' crossing on the level when a grid moves. </summary>
        [Fact]
        public void ControlPointsMoveToTheirGridCrossing()
        {
            Document doc = Models.Open(Models.Points);
            Level level = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().First();
            Grid a = null, b = null;
            Models.InTransaction(doc, () => { a = Grid.Create(doc, Line.CreateBound(new XYZ(0, 4, 0), new XYZ(20, 4, 0))); b = Grid.Create(doc, Line.CreateBound(new XYZ(7, -5, 0), new XYZ(7, 20, 0))); });
            own(doc, point(doc, "L1"), $"{level.Id},{a.Id},{b.Id}", "");

            update(doc, new List<ElementId>(), new List<ElementId> { b.Id });

            Assert.True(new XYZ(7, 4, level.Elevation).IsAlmostEqualTo(((LocationPoint)point(doc, "L1").Location).Point));
        }

        /// <summary> A control point that names grids but no level, or a level but no grids, stays where it is when these move. </summary>
        [Fact]
        public void ControlPointsWithoutLevelOrGridsStay()
        {
            Document doc = Models.Open(Models.Points);
            Level level = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().First();
            Grid a = null, b = null;
            Models.InTransaction(doc, () => { a = Grid.Create(doc, Line.CreateBound(new XYZ(0, 4, 0), new XYZ(20, 4, 0))); b = Grid.Create(doc, Line.CreateBound(new XYZ(7, -5, 0), new XYZ(7, 20, 0))); });
            own(doc, point(doc, "L1"), $"{a.Id},{b.Id}", "");
            own(doc, point(doc, "H1"), level.Id.ToString(), "");

            update(doc, new List<ElementId>(), new List<ElementId> { b.Id, level.Id });

            Assert.True(new XYZ(1, 2, 3).IsAlmostEqualTo(((LocationPoint)point(doc, "L1").Location).Point));
            Assert.True(new XYZ(10, 0, 0).IsAlmostEqualTo(((LocationPoint)point(doc, "H1").Location).Point));
        }

        /// <summary> A deletion leaves control points, whose owner is a list of ids, and points with no owner in place. </summary>
        [Fact]
        public void DeletionLeavesControlAndUnownedPoints()
        {
            Document doc = Models.Open(Models.Points);
            own(doc, point(doc, "L1"), "90001,90002,90003", "");

            update(doc, new List<ElementId> { new ElementId(90002) }, new List<ElementId>());

            Assert.Equal(2, new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).GetElementCount());
        }

        /// <summary> Deleting an element deletes the points it owns, and no other. </summary>
        [Fact]
        public void PointsGoWithTheirDeletedOwner()
        {
            Document doc = Models.Open(Models.Points);
            own(doc, point(doc, "L1"), "90001", "1");
            own(doc, point(doc, "H1"), "90002", "1");

            update(doc, new List<ElementId> { new ElementId(90001) }, new List<ElementId>());

            Assert.Equal(new[] { "H1" }, new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Select(x => x.get_Parameter(FpPointName.GUID).AsString()));
        }
    }
}
