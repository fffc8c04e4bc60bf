/*
 * Keys naming component properties. Its Size members cover ALRMC, EMT, IMC, PVC, RMC and SSRMC,
 * the conduit codes of ConduitSpreadsheetType, where PVC instead splits into PVCR40 and PVCR80.
 */
namespace MelleVik.HELPERS.Reports.Models
{
    public enum PropertyNameType
    {
        Capacity,
        ConstructionType,
        DeckType,
        DoubleStrut,
        Diameter,
        FullName,
        Gauge,
        GrossArea,
        HoleDiameter,
        HoleSpacing,
        HoleWidth,
        MaterialThickness,
        MaxBendingMoment,
        ModulusOfElasticity,
        MomentOfInertia,
        MomentOfInertia2,
        NetArea,
        RodDiameter,
        SizeALRMC,
        SizeEMT,
        SizeIMC,
        SizePVC,
        SizeRMC,
        SizeSSRMC,
        SteelType,
        StressArea,
        Style,
        TradeSize,
        UltimateStrength,
        Width,
        YieldStrength
    }
}
