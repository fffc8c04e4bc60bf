// The typed resources of BIM_Resources_HW (as a .resx designer class gives them): the pictures as
// bitmaps and the report templates as bytes, read from this assembly's embedded files.
using System.Drawing;
using System.IO;

namespace BIM_Resources_HW.Properties
{
    /// <summary>
    /// Every property re-reads its embedded file on each access: a byte property returns a fresh
    /// array and an image property a fresh Bitmap, so callers get separate instances and repeated
    /// reads repeat the copy.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Builds the full manifest name from the fixed prefix, e.g. Report gives
        /// "BIM_Resources_HW.Resources.Templates.Report.xlsx"; a name that matches no embedded file
        /// gives a null stream, and CopyTo then throws.
        /// </summary>
        private static byte[] Bytes(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("BIM_Resources_HW.Resources." + name))
            using (var memory = new MemoryStream())
            {
                // Copies into memory so the manifest stream can be closed when the method returns
                // while the bytes live on in the returned array.
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        // The bitmap keeps its stream, as GDI+ requires.
        private static Bitmap Image(string name) => new Bitmap(new MemoryStream(Bytes("Images." + name + ".png")));

        /// <summary>
        /// The .xlsx template's bytes, read from the Templates folder of the embedded files.
        /// </summary>
        public static byte[] Report => Bytes("Templates.Report.xlsx");
        /// <summary>
        /// The two .docx label templates; the text after "Templates." must match the embedded file
        /// name exactly.
        /// </summary>
        public static byte[] LargeLabel2x5Template => Bytes("Templates.LargeLabel2x5Template.docx");
        public static byte[] SmallLabel2x10Template => Bytes("Templates.SmallLabel2x10Template.docx");

        /// <summary>
        /// Image names come from nameof, so each property's name is also its file name: this one
        /// reads "BIM_Resources_HW.Resources.Images.ComponentCrossSectionCableTray.png", and
        /// renaming a property changes the file it looks for.
        /// </summary>
        public static Bitmap ComponentCrossSectionCableTray => Image(nameof(ComponentCrossSectionCableTray));
        public static Bitmap ComponentCrossSectionCircularPipe => Image(nameof(ComponentCrossSectionCircularPipe));
        public static Bitmap ComponentCrossSectionCircularDuct => Image(nameof(ComponentCrossSectionCircularDuct));
        public static Bitmap ComponentCrossSectionFlatOvalDuct => Image(nameof(ComponentCrossSectionFlatOvalDuct));
        public static Bitmap ComponentCrossSectionRectangularDuct => Image(nameof(ComponentCrossSectionRectangularDuct));
        /// <summary>
        /// These names keep the files' own casing and underscores, since the manifest lookup is by
        /// exact, case-sensitive name.
        /// </summary>
        public static Bitmap PDA_details_bangit => Image(nameof(PDA_details_bangit));
        public static Bitmap DDI_detail => Image(nameof(DDI_detail));
        public static Bitmap hangermate_female_detail => Image(nameof(hangermate_female_detail));
        public static Bitmap hangermate_male_detail => Image(nameof(hangermate_male_detail));
        public static Bitmap miniundercut_detail => Image(nameof(miniundercut_detail));
        public static Bitmap PDA_details_SD1_SD2_SD4_SD6 => Image(nameof(PDA_details_SD1_SD2_SD4_SD6));
        public static Bitmap screw_bolt_detail => Image(nameof(screw_bolt_detail));
        public static Bitmap shot_fired_pin_detail => Image(nameof(shot_fired_pin_detail));
        public static Bitmap PDA_details_snake => Image(nameof(PDA_details_snake));
        public static Bitmap PDA_details_vertigo => Image(nameof(PDA_details_vertigo));
        public static Bitmap wkII_detail => Image(nameof(wkII_detail));
        public static Bitmap HangerDetailClamp => Image(nameof(HangerDetailClamp));
        public static Bitmap HangerDetailClevis => Image(nameof(HangerDetailClevis));
        public static Bitmap HangerDetailDoubleStrap => Image(nameof(HangerDetailDoubleStrap));
        public static Bitmap HangerDetailDoubleVerticalSupport => Image(nameof(HangerDetailDoubleVerticalSupport));
        public static Bitmap HangerDetailRollerClevis => Image(nameof(HangerDetailRollerClevis));
        public static Bitmap HangerDetailSingleStrap => Image(nameof(HangerDetailSingleStrap));
        public static Bitmap HangerDetailTeardrop => Image(nameof(HangerDetailTeardrop));
        /// <summary>
        /// Each trapeze tier count has its own picture, from one tier up to five.
        /// </summary>
        public static Bitmap HangerDetailTrapeze1Tier => Image(nameof(HangerDetailTrapeze1Tier));
        public static Bitmap HangerDetailTrapeze2Tier => Image(nameof(HangerDetailTrapeze2Tier));
        public static Bitmap HangerDetailTrapeze3Tier => Image(nameof(HangerDetailTrapeze3Tier));
        public static Bitmap HangerDetailTrapeze4Tier => Image(nameof(HangerDetailTrapeze4Tier));
        public static Bitmap HangerDetailTrapeze5Tier => Image(nameof(HangerDetailTrapeze5Tier));
        public static Bitmap SeismicDetailRodSupport => Image(nameof(SeismicDetailRodSupport));
        public static Bitmap SeismicDetailGrippleSupport => Image(nameof(SeismicDetailGrippleSupport));
    }
}
