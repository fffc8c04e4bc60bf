/*
 * Conduit bend data whose numeric fields are nullable, so absent values stay null. PreSpoolingId
 * is read-only, and every other member is settable.
 */
namespace PriraFen.Controllers_2_5
{
    public interface IConduitBend
    {
        #region Properties

        int? PreSpoolingId { get; }
        int? TypeId { get; set; }

        /// <summary>
        /// The only angle, alongside dimensions A to E and marks 1 to 4.
        /// </summary>
        double? BendAngle1 { get; set; }

        double? BendDeduct { get; set; }

        double? BendDimA { get; set; }

        double? BendDimB { get; set; }

        double? BendDimC { get; set; }

        double? BendDimD { get; set; }

        double? BendDimE { get; set; }

        double? BendMark1 { get; set; }

        double? BendMark2 { get; set; }

        double? BendMark3 { get; set; }

        double? BendMark4 { get; set; }

        /// <summary>
        /// The only text field.
        /// </summary>
        string BendBenderType { get; set; }

        #endregion Properties
    }
}
