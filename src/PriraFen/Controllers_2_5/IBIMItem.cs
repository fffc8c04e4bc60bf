/*
 * Describes one BIM item as a flat set of settable properties: text identifiers and names, numeric
 * ids, measurements and flags. Nearly every number is nullable, so null marks an absent value as
 * distinct from zero. Geometry is held as CoordinateModel values, a list plus a single tag end
 * point.
 */
using Elements;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public interface IBIMItem
    {
        // Public member(s).	
        #region Properties and Backing Fields

        string Alias { get; set; }

        string Area { get; set; }

        string BIMFileName { get; set; }

        string BIMFilePath { get; set; }

        /// <summary>
        /// This flag is a nullable int rather than a bool; null means unset, and any integer can be
        /// stored.
        /// </summary>
        int? BoughtOutFlag { get; set; }

        string CategoryName { get; set; }

        int? CID { get; set; }

        /// <summary>
        /// GUID-like identifiers here, including CloudProjectGuid, GloballyUniqueId, PartGuid and
        /// UniqueId, are held as strings rather than Guid values.
        /// </summary>
        string CloudModelGuid { get; set; }

        string CloudProjectGuid { get; set; }


        string ContentName { get; set; }

        /// <summary>
        /// Can hold any number of points; TagEndCoordinate is kept separately.
        /// </summary>
        List<CoordinateModel> Coordinates { get; set; }

        string Description { get; set; }

        string DrawingColorArgb { get; set; }

        int? DrawingId { get; set; }

        string DrawingName { get; set; }


        /// <summary>
        /// ElementId is a string, while Id, CID, JobId, PackageId and DrawingId are nullable ints.
        /// </summary>
        string ElementId { get; set; }

        string ElementType { get; set; }

        string FormType { get; set; }


        double? Gauge { get; set; }

        string GloballyUniqueId { get; set; }

        int? Id { get; set; }


        string Insulation { get; set; }

        double? InsulationArea { get; set; }

        double? InsulationGauge { get; set; }

        string InsulationSpecification { get; set; }

        /// <summary>
        /// Like BoughtOutFlag, the IsBomable, IsCut and IsJoint flags are nullable ints.
        /// </summary>
        int? IsBomableFlag { get; set; }

        int? IsCutFlag { get; set; }

        int? IsJointFlag { get; set; }

        int? JobId { get; set; }


        double? Length { get; set; }

        string Manufacturer { get; set; }

        string MaterialAbbrv { get; set; }

        /// <summary>
        /// An int, unlike the double Gauge and InsulationGauge.
        /// </summary>
        int? MaterialGauge { get; set; }

        string MaterialName { get; set; }

        double? MaterialThickness { get; set; }

        string MepType { get; set; }

        string Notes { get; set; }

        int? PackageId { get; set; }

        string PartGuid { get; set; }

        string ProductCode { get; set; }

        string ServiceAbbreviation { get; set; }

        string ServiceName { get; set; }

        string ServiceType { get; set; }

        string Size { get; set; }

        string SourceName { get; set; }

        string Specification { get; set; }

        string SpecificationAbbreviation { get; set; }

        string Status { get; set; }
        CoordinateModel TagEndCoordinate { get; set; }

        string TagNumber { get; set; }

        string UniqueId { get; set; }

        string VersionNumber { get; set; }

        double? Weight { get; set; }

        #endregion Properties and Backing Fields
    }
}
