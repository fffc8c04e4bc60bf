/*
 * Holds a load value with an offset and an above flag. All three are set only by the constructor,
 * and ToString formats them for display.
 */
namespace MelleVik.MepSystems {
    public class PointLoad {
        public PointLoad(bool isAbove, double load, double offset) {
            IsAbove = isAbove;
            Load = load;
            Offset = offset;
        }

        public bool IsAbove { get; private set; }

        public double Load { get; private set; }

        public double Offset { get; private set; }

        /// <summary>
        /// Load and Offset use double.ToString() without a culture, so the decimal separator
        /// follows the current culture.
        /// </summary>
        public override string ToString() {
            return "name: " + GetType().FullName + "; " +
                   "bool IsAbove = " + IsAbove.ToString() + "; " +
                   "double Load = " + Load.ToString() + "; " +
                   "double Offset = " + Offset.ToString();
        }
    }
}
