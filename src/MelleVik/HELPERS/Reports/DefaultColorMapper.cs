/*
 * Maps every item record, even null, to one fixed color string.
 */
namespace MelleVik.HELPERS.Reports
{
    public class DefaultColorMapper : IColorMapper
    {
        public string GetColor(ItemRecord itemRecord)
        {

            return "000000";
        }
    }
}
