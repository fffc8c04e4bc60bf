/*
 * Turns a list of hanger item records into a Word label report. WordHangerLabelProcessor picks a
 * color mapper once, from the report definition, when it is constructed. ProcessItemReport then
 * builds the output path and converts each record into a ReportItem whose parameters hold
 * formatted text and whose border color comes from that mapper. It hands the single Default group
 * to the label grid processor. ItemRecord keeps its lengths in feet and rounds them up to an inch
 * precision taken from project settings.
 */
using System;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS.Extensions;
using SydeNor.Data;
using Autodesk.Revit.UI;
using MelleVik.HELPERS.Reports.Models;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using SydeNor.Reporting;
using SydeNor.MepSystems.Geometry;

namespace MelleVik.HELPERS.Reports
{
    /// <summary>
    /// Size, rod length and elevation are in feet, since each rounding helper divides its inch
    /// precision by 12 before rounding.
    /// </summary>
    public class ItemRecord
    {
        #region ... Properties ...
        public string Mark { get; set; }
        public double? RodDiameter { get; set; }
        public double? RodLength { get; set; }
        public double? Size { get; set; }
        public string PrefabID { get; set; }
        public SydeNor.MepSystems.Geometry.Point PositionAnchorRodA { get; set; }
        public SydeNor.MepSystems.Geometry.Point PositionAnchorRodB { get; set; }
        public double Elevation { get; set; }
        public string Attachment { get; set; }
        public string Tiers { get; set; }
        public string Service { get; set; }
        public string Level { get; set; }
        public string SupportName { get; set; }
        public double? SupportSpacing { get; set; }
        public int? SupportQuantity { get; set; }
        #endregion ... Properties ...

        #region ... Functions ...
        public double? RoundedRodLength(double precisionInInches)
        {
            // Null stays null. Otherwise, for example, 2.03 ft at 0.5 in uses a step of 0.041667
            // ft: 2.03 / 0.041667 = 48.72, the ceiling is 49, and the result is 2.0417 ft.
            return RodLength == null ? null : (double?)RoundUpToNearest(RodLength.Value, (precisionInInches / 12.0));
        }
        public double? RoundedSize(double precisionInInches)
        {
            return Size == null ? null : (double?)RoundUpToNearest(Size.Value, (precisionInInches / 12.0));
        }
        public double RoundedElevation(double precisionInInches)
        {
            // Ceiling moves toward positive infinity, so a negative elevation rounds toward zero.
            // For example, -1.03 ft at 0.5 in is -24.72 steps, the ceiling is -24, and the result
            // is -1.0 ft.
            return RoundUpToNearest(Elevation, (precisionInInches / 12.0));
        }
        public static double RoundUpToNearest(double passednumber, double roundto)
        {
            // 105.5 up to nearest 1 = 106
            // 105.5 up to nearest 10 = 110
            // 105.5 up to nearest 7 = 112
            // 105.5 up to nearest 100 = 200
            // passednumber = the original number you want to round up
            // roundto = the number you want to round to

            if (roundto == 0)
            {
                // A zero step returns the input unchanged, so the division below never runs with a
                // zero divisor, which would yield infinity or NaN for doubles.
                return passednumber;
            }

            return (Math.Ceiling(passednumber / roundto)) * roundto;

        }
        #endregion ... Functions ...

    }

    /// <summary>
    /// Colors a label by its record's Level, using only the first mapping whose mode is Section.
    /// </summary>
    public class ItemSectionColorMapper : IColorMapper
    {
        #region ... Properties ...

        private List<ColorMapping> ColorMappings { get; set; }
        
        #endregion ... Properties ...

        #region ... Constructor ...
        public ItemSectionColorMapper(List<ColorMapping> colorMappings)
        {
            ColorMappings = colorMappings;
        }
        #endregion ... Constructor ...

        public string GetColor(ItemRecord itemRecord)
        {
            var colorFilter = ColorMappings.FirstOrDefault(x => x.ColorMappingMode == ColorMappingMode.Section);
            if (colorFilter != null)
            {
                // The key match is plain string equality, so a Level with no entry, or one
                // differing only in case, gets the fallback color.
                var itemColor = colorFilter.Map.FirstOrDefault(x => x.Key == itemRecord.Level);
                if (itemColor != null)
                {
                    return itemColor.Value;
                }
            }

            // Returned when there is no Section mapping or no entry for the Level.
            return "000000";
        }
    }

    /// <summary>
    /// Same lookup as the section mapper, but restricted to Service-mode mappings and keyed on the
    /// record's Service.
    /// </summary>
    public class ItemServiceColorMapper : IColorMapper
    {
        #region ... Properties ...

        private List<ColorMapping> ColorMappings { get; set; }

        #endregion ... Properties ...

        #region ... Constructor ...
        public ItemServiceColorMapper(List<ColorMapping> colorMappings)
        {
            ColorMappings = colorMappings;
        }

        #endregion ... Constructor ...

        public string GetColor(ItemRecord itemRecord)
        {
            var colorFilter = ColorMappings.FirstOrDefault(x => x.ColorMappingMode == ColorMappingMode.Service);
            if (colorFilter != null)
            {
                var itemColor = colorFilter.Map.FirstOrDefault(x => x.Key == itemRecord.Service);
                if (itemColor != null)
                {
                    return itemColor.Value;
                }
            }

            return "000000";
        }
    }

    public class WordHangerLabelProcessor
    {

        #region ... Constructor ...
        /// <summary>
        /// A null reportDefinition is rejected before anything else, because the color mapper and
        /// the copy count are both read from it here.
        /// </summary>
        public WordHangerLabelProcessor(Document document, ReportDefinition reportDefinition)
        {
            if (reportDefinition == null)
            {
                throw new ArgumentNullException(nameof(reportDefinition));
            }

            _ReportDefinition = reportDefinition;
            _ColorMapper = GetColorMapper(document, reportDefinition);
            // Only a copy count of exactly 2 doubles the labels. Any other count, including 3,
            // gives one label per record.
            _PrintDuplicateLabels = reportDefinition.ItemCopyCount == 2;
        }

        #endregion ... Constructor ...

        #region ... Fields ...
        private ReportDefinition _ReportDefinition;
        private bool _PrintDuplicateLabels;
        private IColorMapper _ColorMapper;

        #endregion ... Fields ...

        #region ... Processors ...

        /// <summary>
        /// Builds the label document and returns its full path. Records may be empty but not null,
        /// and an empty output folder throws ArgumentNullException just like a null one.
        /// </summary>
        public string ProcessItemReport(List<ItemRecord> records, Document doc, string outputFolderPath)
        {
            if (records == null)
            {
                throw new ArgumentNullException(nameof(records));
            }

            if (string.IsNullOrEmpty(outputFolderPath))
            {
                throw new ArgumentNullException(nameof(outputFolderPath));
            }

            // set up output file path
            var fileSavePath = PathHelper.BuildAndValidateReportFullPath(outputFolderPath, doc, _ReportDefinition.Name, "docx");

            // prepare data and process each page
            var reportPages = GetReportItemSet(records, doc);
            var labelGridProcessor = new WordLabelGridProcessor();
            // The out value from the grid processor is discarded, and only the path built above is
            // returned.
            labelGridProcessor.ProcessReportTemplateFile(_ReportDefinition.TemplatePath, fileSavePath, reportPages, out var _);
            return fileSavePath;
        }

        /// <summary>
        /// Formats a feet value as an imperial length string. A null value gives an empty string
        /// rather than a formatted zero.
        /// </summary>
        private string FormatFraction(double? value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var formattedValue = RevitUnitExtensions.Format(new Units(UnitSystem.Imperial), RevitUnitType.Length, value.Value, true, false, null);
            // The pattern is anchored at the start, so only a leading 0' - is removed and values
            // under a foot show just inches. Trimming zeros then spaces turns a remainder such as
            // 0 1/2" into 1/2".
            return Regex.Replace(formattedValue, @"^0' - ", string.Empty).TrimStart('0').TrimStart(' ');
        }

        #endregion ... Processors ...

        #region ... Utilities ...

        /// <summary>
        /// Called once from the constructor. Section and Service modes read the color mappings from
        /// the project settings of the given document, and any other mode uses DefaultColorMapper.
        /// </summary>
        private IColorMapper GetColorMapper(Document document, ReportDefinition reportDefinition)
        {
            IColorMapper colorMapper;
            switch (reportDefinition.ColorMappingMode)
            {
                case ColorMappingMode.Section:
                    colorMapper = new ItemSectionColorMapper(ProjectSettings.Instance(document).ColorMappings);
                    break;
                case ColorMappingMode.Service:
                    colorMapper = new ItemServiceColorMapper(ProjectSettings.Instance(document).ColorMappings);
                    break;
                default:
                    colorMapper = new DefaultColorMapper();
                    break;
            }

            return colorMapper;
        }
        /// <summary>
        /// Sorts records by Mark with the default string comparer and builds one ReportItem per
        /// record, or two identical ones in a row when duplicates are on. It returns them all under
        /// the single key Default.
        /// </summary>
        public Dictionary<string, List<ReportItem>> GetReportItemSet(List<ItemRecord> records, Document doc)
        {
            var returnValue = new Dictionary<string, List<ReportItem>>();
            var reportItems = new List<ReportItem>();

            // Read once for all records. It is an inch value that the rounding helpers convert to
            // feet.
            var precision = ProjectSettings.Instance(doc).CutLengthPrecision;
            foreach (var record in records.OrderBy(x => x.Mark))
            {
                var reportItem = new ReportItem
                {
                    BorderRgbColor = _ColorMapper.GetColor(record)
                };
                reportItem.Parameters["[Mark]"] = record.Mark;
                reportItem.Parameters["[PrefabID]"] = record.PrefabID;
                reportItem.Parameters["[Size]"] = FormatFraction(record.RoundedSize(precision));
                // RodDiameter is formatted as stored, without the rounding applied to size, rod
                // length and elevation.
                reportItem.Parameters["[RodDia]"] = FormatFraction(record.RodDiameter);
                reportItem.Parameters["[RodLen]"] = FormatFraction(record.RoundedRodLength(precision));
                reportItem.Parameters["[Level]"] = record.Level;
                reportItem.Parameters["[Service]"] = record.Service;
                reportItem.Parameters["[Elevation]"] = FormatFraction(record.RoundedElevation(precision));
                reportItem.Parameters["[Attachment]"] = record.Attachment;
                reportItem.Parameters["[Tiers]"] = record.Tiers;
                reportItems.Add(reportItem);

                if (_PrintDuplicateLabels)
                {
                    // The copy is a new ReportItem rather than the first one added twice, so the
                    // two labels don't share one Parameters object.
                    reportItem = new ReportItem
                    {
                        BorderRgbColor = _ColorMapper.GetColor(record)
                    };
                    reportItem.Parameters["[Mark]"] = record.Mark;
                    reportItem.Parameters["[PrefabID]"] = record.PrefabID;
                    reportItem.Parameters["[Size]"] = FormatFraction(record.RoundedSize(precision));
                    reportItem.Parameters["[RodDia]"] = FormatFraction(record.RodDiameter);
                    reportItem.Parameters["[RodLen]"] = FormatFraction(record.RoundedRodLength(precision));
                    reportItem.Parameters["[Level]"] = record.Level;
                    reportItem.Parameters["[Service]"] = record.Service;
                    reportItem.Parameters["[Elevation]"] = FormatFraction(record.RoundedElevation(precision));
                    reportItem.Parameters["[Attachment]"] = record.Attachment;
                    reportItem.Parameters["[Tiers]"] = record.Tiers;
                    reportItems.Add(reportItem);
                }
            }

            // Every label lands in this one group, whatever its level or service.
            returnValue["Default"] = reportItems;

            return returnValue;
        }


        #endregion ... Utilities ...
    }
}
