/*
 * Checks the sheet steps without calling the WPF-bound Run. Step invokes private instance methods
 * by reflection. The test first resolves a family's detail image path and then computes the
 * image's reference point from a layout. Last, inside a transaction, it places that image on a new
 * sheet and resizes it to the layout.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelleVik.Commands;
using MelleVik.HELPERS.Reports.Models;
using SydeNor.Data;
using Xunit;
using static HangerWorks_Legacy.Tests.MelleVik.EngineeringCalculationsTests;

namespace HangerWorks_Legacy.Tests.Commands
{
    /// <summary>
    /// CreateSheets.Run names WPF (its progress dialog and message boxes), so its steps are called one by one.
    /// </summary>
    [Collection(StartedApp)]
    public class SheetCommandTests
    {
        /// <summary>
        /// Each call builds a new CreateSheets, so a step cannot see fields set by an earlier one.
        /// A misspelt name makes GetMethod return null, and the Invoke call then throws.
        /// </summary>
        static object Step(string name, params object[] args) =>
            typeof(CreateSheets).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new CreateSheets(), args);

        /// <summary>
        /// Each hanger type's sheet gets the detail image of its family, fitted into half the layout box
        /// on its tighter side, placed a quarter into the box from the detail offset.
        /// </summary>
        [Fact]
        public void CreateSheetsIsRefusedWithoutLoginAndPlacesTheFamilysDetailImageFittedToTheLayout()
        {
            Assert.Equal(Result.Cancelled, new HW.Commands.Create.RunCreateSheets().ExecuteManually());
            StartApp();

            var doc = Models.Open(@"{ 'families': [ { 'name': 'BRATERIO RT-02', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'RT-1' } ] },
                                                    { 'name': 'Other', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'O-1' } ] } ] }");
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).ToElements();
            string pathOf(string family) => (string)Step("GetHangerDetailPath", symbols.First(x => ((FamilySymbol)x).FamilyName == family), null);
            // A family without a detail image gets an empty string, not null. The second argument
            // is passed as null.
            Assert.Equal("", pathOf("Other"));
            string path = pathOf("BRATERIO RT-02");
            Assert.Equal(GlobalSettings.Instance.HangerDetailTrapeze2TierFilePath, path);
            Assert.True(File.Exists(path));

            var layout = new HangerDetailSheet { IsometricImageOffsetX = 0, IsometricImageOffsetY = 0, DetailImageOffsetX = 8, DetailImageOffsetY = 5, ScheduleOffsetY = 4 };
            var at = (XYZ)Step("GetRefPoint", layout, false);
            // For this layout, with both isometric offsets at zero, the reference point is (6, 6,
            // 0).
            Assert.True(at.IsAlmostEqualTo(new XYZ(6, 6, 0)));
            using (var t = new Transaction(doc, "sheet"))
            {
                t.Start();
                var sheet = ViewSheet.Create(doc, ElementId.InvalidElementId);
                var type = global::ObroLix.HELPERS.DrawingUtils.GetImageType(doc, path, false);
                // The image's top-left corner is put at the reference point before resizing, so
                // the resize starts from that anchor.
                var image = ImageInstance.Create(doc, sheet, type.Id, new ImagePlacementOptions { PlacementPoint = BoxPlacement.TopLeft, Location = at });
                Step("ResizeImage", image, layout);
                // The tuple is height then width, so the fitted image is 2 high and 1 wide.
                Assert.Equal((2.0, 1.0), (image.Height, image.Width));
                t.Commit();
            }
        }
    }
}
