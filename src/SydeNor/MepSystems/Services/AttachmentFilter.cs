/*
 * Which attachments to keep: no hangers, all hangers, or only centered hangers.
 */
namespace SydeNor.MepSystems.Services
{
    public enum AttachmentFilter
    {
        NoHangers,
        AllHangers,
        OnlyCenteredHangers
    }
}
