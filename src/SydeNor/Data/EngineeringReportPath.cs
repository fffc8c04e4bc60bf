/*
 * Builds file paths to the report resources under one resource folder, which is passed to the
 * constructor and fixed for the object's life. Each getter joins that folder with "Templates" and
 * a fixed file name: .png images go in the "Images" subfolder and .docx section templates sit
 * directly in "Templates". A lazily built dictionary maps each ReportComponent value except None
 * to its section template path, so callers can look up a template by component instead of by
 * property. Paths are only composed, never checked for existence.
 */
using System.Collections.Generic;
using System.IO;
namespace SydeNor.Data
{
    /// <summary>
    /// Paths are recomputed on every property read; only the component-to-template dictionary is
    /// cached.
    /// </summary>
    public class EngineeringReportPath
    {
        
        /// <summary>
        /// Returns the cached dictionary, building it on the first read. The same instance is
        /// handed out each time, so a caller's changes persist; if a caller empties it, the next
        /// read rebuilds it.
        /// </summary>
        public Dictionary<ReportComponent, string> ReportComponentPathMappings
        {
            get
            {
                // The field starts as an empty dictionary rather than null, so the Count test is
                // what triggers the first build; the null test covers the field being cleared.
                if(_reportComponentPathMappings == null || _reportComponentPathMappings.Count == 0)
                {
                    _reportComponentPathMappings = getReportComponentPathMappings();
                }
                return _reportComponentPathMappings;
            }
        }

        /// <summary>
        /// Pairs 24 of the 25 ReportComponent members with the matching Section property. None has
        /// no entry, so indexing with None throws KeyNotFoundException, while TryGetValue returns
        /// false.
        /// </summary>
        private Dictionary<ReportComponent, string> getReportComponentPathMappings()
        {
            // Each Section getter runs once here, and the resulting strings are cached with the
            // dictionary. Entry order has no effect on lookup.
            return new Dictionary<ReportComponent, string>()
            {
                { ReportComponent.SER_TitlePageHeaderFooter               ,SectionTitlePage },
                { ReportComponent.SER_SystemGeometry                      ,SectionSystemGeometry },
                { ReportComponent.SER_SystemGeometry_SeismicBrace         ,SectionSystemGeometry_SeismicBrace },
                { ReportComponent.SER_SystemGeometry_Anchor               ,SectionSystemGeometry_Anchor },
                { ReportComponent.SER_SeismicForceCalculation             ,SectionSeismicForceCalculation },
                { ReportComponent.SER_ComponentSummary                    ,SectionComponentSummary },
                { ReportComponent.SER_ComponentSummary_Seismic            ,SectionComponentSummarySeismic },
                { ReportComponent.SER_SupportSpacingCalculation           ,SectionSupportSpacingCalculation },
                { ReportComponent.SER_TributaryWeightForEachHangerOrBrace ,SectionTributaryWeightForEachHangerOrBrace },
                { ReportComponent.SER_ClevisCalculation                   ,SectionClevisCalculation },
                { ReportComponent.SER_StrutCalculation                    ,SectionStrutCalculation },
                { ReportComponent.SER_ThreadedRodOrCableCalculation       ,SectionThreadedRodOrCableCalculation },
                { ReportComponent.SER_ThreadedRodOrCableCalculation_SinglePerp     ,SectionThreadedRodOrCableCalculationSHP },
                { ReportComponent.SER_ThreadedRodOrCableCalculation_TrapezePerp    ,SectionThreadedRodOrCableCalculationTP },
                { ReportComponent.SER_ThreadedRodOrCableCalculation_SingleSplayed  ,SectionThreadedRodOrCableCalculationSHS },
                { ReportComponent.SER_ThreadedRodOrCableCalculation_TrapezeSplayed ,SectionThreadedRodOrCableCalculationTS },
                { ReportComponent.SER_MemberCheckCalculation                       ,SectionMemberCheckCalculationHeading },
                { ReportComponent.SER_MemberCheckCalculation_HangerRodBuckling     ,SectionMemberCheckCalculationHangerRodBuckling },
                { ReportComponent.SER_MemberCheckCalculation_HangerRodTension      ,SectionMemberCheckCalculationHangerRodTension },
                { ReportComponent.SER_MemberCheckCalculation_MemberBuckling        ,SectionMemberCheckCalculationMemberBuckling },
                { ReportComponent.SER_MemberCheckCalculation_MemberTension         ,SectionMemberCheckCalculationMemberTension },
                { ReportComponent.SER_Anchor_ACI_318_14_TensionSeismic         ,SectionAnchorConcreteSeismicTension },
                { ReportComponent.SER_Anchor_ACI_318_14_ShearSeismic           ,SectionAnchorConcreteSeismicShear },
                { ReportComponent.SER_Anchor_ShotFiredPin                      ,SectionShotPinAnchorConcrete }
                
            };
        }
        /// <summary>
        /// Nested in this class, so outside code names it EngineeringReportPath.ReportComponent.
        /// Apart from None, each member has a template path in the dictionary.
        /// </summary>
        public enum ReportComponent
        {
            /// <summary>
            /// First member, value 0, so it is the default for an unset ReportComponent; it has no
            /// template path.
            /// </summary>
            None,
            SER_TitlePageHeaderFooter,
            SER_SystemGeometry,
            SER_SystemGeometry_SeismicBrace,
            SER_SystemGeometry_Anchor,
            SER_SeismicForceCalculation,
            SER_ComponentSummary,
            SER_ComponentSummary_Seismic,
            SER_SupportSpacingCalculation,
            SER_TributaryWeightForEachHangerOrBrace,
            SER_ClevisCalculation,
            SER_StrutCalculation,
            SER_ThreadedRodOrCableCalculation,
            SER_ThreadedRodOrCableCalculation_SinglePerp,
            SER_ThreadedRodOrCableCalculation_TrapezePerp,
            SER_ThreadedRodOrCableCalculation_SingleSplayed,
            SER_ThreadedRodOrCableCalculation_TrapezeSplayed,
            /// <summary>
            /// Maps to SectionMemberCheckCalculationHeading, whose file is
            /// SER_MemberCheckCalculation.docx; the four members after it each have their own
            /// template.
            /// </summary>
            SER_MemberCheckCalculation,
            SER_MemberCheckCalculation_HangerRodBuckling,
            SER_MemberCheckCalculation_HangerRodTension,
            SER_MemberCheckCalculation_MemberBuckling,
            SER_MemberCheckCalculation_MemberTension,
            /// <summary>
            /// This member and the next map to SectionAnchorConcreteSeismicTension and
            /// SectionAnchorConcreteSeismicShear respectively.
            /// </summary>
            SER_Anchor_ACI_318_14_TensionSeismic,
            SER_Anchor_ACI_318_14_ShearSeismic,
            SER_Anchor_ShotFiredPin
        }
        /// <summary>
        /// Initialized empty, not null, so the first read of ReportComponentPathMappings sees Count
        /// 0 and fills it.
        /// </summary>
        private Dictionary<ReportComponent, string> _reportComponentPathMappings =new Dictionary<ReportComponent, string>();
        /// <summary>
        /// The folder is stored without validation. With null, every path getter throws
        /// ArgumentNullException from Path.Combine; with an empty string, the paths come out
        /// relative, starting at "Templates".
        /// </summary>
        public EngineeringReportPath(string resourceFolderPath)
        {
            _ResourceFolderPath = resourceFolderPath;

        }
        /// <summary>
        /// Assigned only in the constructor, so every path from one instance shares the same root.
        /// </summary>
        private string _ResourceFolderPath;
        /// <summary>
        /// Image getters combine folder, "Templates", "Images" and a file name. For a folder
        /// "C:\Res" on Windows this gives "C:\Res\Templates\Images\" followed by the .png name.
        /// </summary>
        public string ImageAnchorBangItDetail
        {
            // The string is one file name, dots included, not nested folders; Path.Combine treats
            // it as a single segment.
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.PDA_details_bangit.png"); }
        }
        public string ImageAnchorDdiDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.DDI_detail.png"); }
        }
        public string ImageAnchorHangermateInteriorDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.hangermate_female_detail.png"); }
        }
        public string ImageAnchorHangermateExteriorDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.hangermate_male_detail.png"); }
        }
        public string ImageAnchorMiniUndercutDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.miniundercut_detail.png"); }
        }
        public string ImageAnchorPowerStudDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.PDA_details_SD1_SD2_SD4_SD6.png"); }
        }
        public string ImageAnchorScrewBoltDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.screw_bolt_detail.png"); }
        }
        /// <summary>
        /// Named without the "Anchor" prefix used by the other anchor detail images; it is separate
        /// from the SectionShotPinAnchorConcrete template.
        /// </summary>
        public string ImageShotFiredPinDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.shot_fired_pin_detail.png"); }
        }
        public string ImageAnchorSnakeDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.PDA_details_snake.png"); }
        }
        public string ImageAnchorVertigoDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.PDA_details_vertigo.png"); }
        }
        public string ImageAnchorWoodKnockerIIDetail
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.wkII_detail.png"); }
        }
        /// <summary>
        /// The cross-section images, this one and the next four, follow the same Templates/Images
        /// pattern; none of the images appear in the component dictionary.
        /// </summary>
        public string ImageComponentCrossSectionCableTray
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.ComponentCrossSectionCableTray.png"); }
        }
        public string ImageComponentCrossSectionCircularPipe
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.ComponentCrossSectionCircularPipe.png"); }
        }
        public string ImageComponentCrossSectionCircularDuct
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.ComponentCrossSectionCircularDuct.png"); }
        }
        public string ImageComponentCrossSectionFlatOvalDuct
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.ComponentCrossSectionFlatOvalDuct.png"); }
        }
        public string ImageComponentCrossSectionRectangularDuct
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "Images", "BIM_Resources_HW.Properties.Resources.ComponentCrossSectionRectangularDuct.png"); }
        }
        /// <summary>
        /// Section getters combine only folder and "Templates" with a .docx name, one level
        /// shallower than the images. Each is the value for one ReportComponent key.
        /// </summary>
        public string SectionTitlePage
        {
            // For a folder "C:\Res" on Windows this yields "C:\Res\Templates\" followed by the
            // SER_TitlePageHeaderFooter .docx name.
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_TitlePageHeaderFooter.docx"); }
        }
        public string SectionSystemGeometry
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_SystemGeometry.docx"); }
        }
        public string SectionSystemGeometry_SeismicBrace
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_SystemGeometry_SeismicBrace.docx"); }
        }
        public string SectionSystemGeometry_Anchor
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_SystemGeometry_Anchor.docx"); }
        }
        public string SectionComponentSummary
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_ComponentSummary.docx"); }
        }
        public string SectionComponentSummarySeismic
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_ComponentSummary_Seismic.docx"); }
        }
        /// <summary>
        /// Declared after the component summaries, while in the enum it comes before them; the
        /// dictionary pairs them by key, so the declaration order has no effect.
        /// </summary>
        public string SectionSeismicForceCalculation
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_SeismicForceCalculation.docx"); }
        }
        public string SectionSupportSpacingCalculation
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_SupportSpacingCalculation.docx"); }
        }
        public string SectionTributaryWeightForEachHangerOrBrace
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_TributaryWeightForEachHangerOrBrace.docx"); }
        }
        public string SectionClevisCalculation
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_ClevisCalculation.docx"); }
        }
        public string SectionStrutCalculation
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_StrutCalculation.docx"); }
        }
        
        /// <summary>
        /// General threaded-rod template; the four properties after it are variants, each keyed by
        /// its own ReportComponent member.
        /// </summary>
        public string SectionThreadedRodOrCableCalculation
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_ThreadedRodOrCableCalculation.docx"); }
        }
        /// <summary>
        /// The dictionary pairs this property with SER_ThreadedRodOrCableCalculation_SinglePerp,
        /// the same suffix its file name carries.
        /// </summary>
        public string SectionThreadedRodOrCableCalculationSHP
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_ThreadedRodOrCableCalculation_SinglePerp.docx"); }
        }
        /// <summary>
        /// Paired with SER_ThreadedRodOrCableCalculation_TrapezePerp in the dictionary.
        /// </summary>
        public string SectionThreadedRodOrCableCalculationTP
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_ThreadedRodOrCableCalculation_TrapezePerp.docx"); }
        }
        /// <summary>
        /// Paired with SER_ThreadedRodOrCableCalculation_SingleSplayed in the dictionary.
        /// </summary>
        public string SectionThreadedRodOrCableCalculationSHS
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_ThreadedRodOrCableCalculation_SingleSplayed.docx"); }
        }
        /// <summary>
        /// Paired with SER_ThreadedRodOrCableCalculation_TrapezeSplayed in the dictionary.
        /// </summary>
        public string SectionThreadedRodOrCableCalculationTS
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_ThreadedRodOrCableCalculation_TrapezeSplayed.docx"); }
        }
        /// <summary>
        /// Its file name lacks the "Heading" suffix; it is the value for
        /// SER_MemberCheckCalculation.
        /// </summary>
        public string SectionMemberCheckCalculationHeading
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_MemberCheckCalculation.docx"); }
        }
        public string SectionMemberCheckCalculationHangerRodBuckling
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_MemberCheckCalculation_HangerRodBuckling.docx"); }
        }
        public string SectionMemberCheckCalculationHangerRodTension
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_MemberCheckCalculation_HangerRodTension.docx"); }
        }
        public string SectionMemberCheckCalculationMemberBuckling
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_MemberCheckCalculation_MemberBuckling.docx"); }
        }
        public string SectionMemberCheckCalculationMemberTension
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_MemberCheckCalculation_MemberTension.docx"); }
        }
        /// <summary>
        /// The two anchor seismic templates take their file names from the enum members, not from
        /// the property names.
        /// </summary>
        public string SectionAnchorConcreteSeismicTension
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_Anchor_ACI_318_14_TensionSeismic.docx"); }
        }
        public string SectionAnchorConcreteSeismicShear
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_Anchor_ACI_318_14_ShearSeismic.docx"); }
        }
        /// <summary>
        /// Last template, keyed by SER_Anchor_ShotFiredPin; the dictionary ends with this entry.
        /// </summary>
        public string SectionShotPinAnchorConcrete
        {
            get { return System.IO.Path.Combine(_ResourceFolderPath, "Templates", "BIM_Resources_HW.Properties.Resources.SER_Anchor_ShotFiredPin.docx"); }
        }
    }
}
