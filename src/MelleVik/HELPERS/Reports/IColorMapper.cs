/*
 * Maps an ItemRecord to a color, returned as a string in an implementer-chosen format.
 */
namespace MelleVik.HELPERS.Reports
{
    public interface IColorMapper
    {
        string GetColor(ItemRecord itemRecord);
    }
}
