/*
 * Read-only settings for placing a field point: type, prefix, suffix, description and status.
 */
namespace FieldPoints
{
    public interface IPointPlacementSetting
    {
        FieldPointType Type { get; }
        string Prefix { get; }
        string Suffix { get; }
        bool SupplementPointDescription { get; }
        string Description { get; }
        string Status { get; }
    }
}
