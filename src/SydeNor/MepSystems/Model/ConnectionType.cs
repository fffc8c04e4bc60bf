/*
 * Connection kinds: Unspecified, which is the default zero value, or Tap.
 */
namespace SydeNor.MepSystems.Model
{
    public enum ConnectionType
    {
        Unspecified,
        Tap
    }
}
