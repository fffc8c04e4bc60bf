/*
 * Carrier kinds for a feeder, with Unspecified as the default zero value.
 */
namespace SydeNor.MepSystems.FeederSchedule
{
    public enum CarrierType
    {
        Unspecified,
        CableTray,
        Conduit,
        Flex
    }
}
