/*
 * Settable conduit bend fields keyed by RevitItemId. They mirror IConduitBend's bend members, with
 * BendAngle_1 spelled with an underscore, and unlike IConduitBend every member here is settable.
 */
namespace ZalraVel.Data
{
    internal interface IConduitBendData
    {
        int? RevitItemId { get; set; }
        int? TypeId { get; set; }

        double? BendAngle_1 { get; set; }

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

        string BendBenderType { get; set; }
    }
}
