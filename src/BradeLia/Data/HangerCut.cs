namespace BradeLia.Data
{
    /// <summary> A hanger, the owner of its cuts. </summary>
    public class Hanger
    {
    }

    /// <summary> A cut of a hanger, of the kind Type names; Index is its place among the hanger's cuts. </summary>
    public abstract class HangerCut
    {
        public abstract string Type { get; }

        public Hanger Hanger { get; set; }

        public int Index { get; set; }
    }
}
