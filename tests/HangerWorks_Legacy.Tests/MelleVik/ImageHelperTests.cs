/*
 * Checks ImageHelper's report pictures. A front view of the example model's first hanger is
 * exported at exactly the asked 300 x 200 pixels, and no 3D-view image is left beside it.
 * FindImageExtents is checked on a plain bitmap with one black box.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.HELPERS;
using Xunit;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> A hanger's picture for the reports: exported from the system 3D view, cropped to what is drawn, padded to the size asked. </summary>
    public class ImageHelperTests
    {
        [Fact]
        public void AnExportedImageIsCroppedAndPaddedToTheAskedSize()
        {
            var document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(Path.GetFullPath("../../../../../stubs/Revit/Example/model.json"));
            var hanger = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).First();

            var path = ImageHelper.ExportTo2DImage(document, new System.Collections.Generic.List<ElementId> { hanger.Id }, false, 300, 200, ImageHelper.Image2DView.Front, DisplayStyle.HLR);

            Assert.EndsWith(" - Front View.png", path);
            using (var image = Image.FromFile(path))
                Assert.Equal(new Size(300, 200), image.Size);
            // The 3D-view image named after the same base path must not exist after the export.
            Assert.False(File.Exists(path.Replace(" - Front View.png", " - 3D View - BRATERIO HangerWorks System.png")));
        }

        [Fact]
        public void TheCropKeepsWhatIsDrawnWithAMarginOfOneStep()
        {
            var path = Path.ChangeExtension(Path.GetTempFileName(), "png");
            using (var image = new Bitmap(100, 80))
            {
                // The black fill covers x 40 to 59 and y 20 to 49.
                using (var g = Graphics.FromImage(image)) { g.Clear(System.Drawing.Color.White); g.FillRectangle(Brushes.Black, 40, 20, 20, 30); }
                image.Save(path);
            }
            // The expected box starts 4 pixels before the fill on each axis and reaches x 67 and y
            // 55. A missing file gives an empty Rectangle instead of throwing.
            Assert.Equal(new Rectangle(36, 16, 31, 39), ImageHelper.FindImageExtents(path));
            Assert.Equal(new Rectangle(), ImageHelper.FindImageExtents(path + ".missing"));
        }
    }
}
