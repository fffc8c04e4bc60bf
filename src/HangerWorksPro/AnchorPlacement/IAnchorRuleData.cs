/*
 * Rule values for an anchor; AnchorShape uses its enum, while type, structure and connection are
 * strings.
 */
namespace HangerWorksPro.AnchorPlacement
{
    internal interface IAnchorRuleData
    {
        AnchorShape AnchorShape { get; }
        string AnchorType { get; }
        string AnchorDescription { get; }
        string AnchorStructureType { get; }
        string AnchorConnectionType { get; }
        double AnchorRodExtension { get; }
    }
}
