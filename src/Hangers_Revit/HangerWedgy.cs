namespace Hangers_Revit
{
    /// <summary>
    /// Hanger cut of type "Wedgy".
    /// </summary>
    class HangerWedgy : BradeLia.Data.HangerCut
    {
        #region Getters and Setters

        /// <summary>
        /// Fixed type name that identifies this cut kind.
        /// </summary>
        public override string Type { get => "Wedgy"; }

        #endregion

        #region Contructors

        /// <summary>
        /// Generic constructor.
        /// </summary>
        /// <param name="hanger">The Hanger object.</param>
        /// <param name="index">The index of the cut.</param>
        public HangerWedgy(BradeLia.Data.Hanger hanger, int index)
        {
            Hanger = hanger;
            Index = index;
        }

        #endregion
    }
}
