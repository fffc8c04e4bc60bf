/*
 * Pairs a display name with tooltip text; the item shows, compares and hashes by its name alone.
 */
namespace Calrerel.BRATERIO.Revit.UserControls
{
    public class ComboBoxItemWithTooltip
    {


        public string Name { get; set; }

        public string ToolTip { get; set; }

        public ComboBoxItemWithTooltip(string name, string tooltip)
        {
            Name = name;
            ToolTip = tooltip;
        }



        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            // Matches any object whose ToString equals Name, so a plain string with the same text
            // counts as equal.
            return obj != null && Name == obj.ToString();
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

    }
}
