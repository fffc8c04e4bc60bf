namespace ObroLix.Creation
{
    /// <summary>
    /// How a FabProObjectFactory reads the model into item records: which parts that are not bought
    /// out count as cuts, whether calculated values and interpreted end preps are used.
    /// </summary>
    internal class FabProObjectSettings
    {
        public bool TreatNonBoughtOutCapsAsCuts { get; set; }
        public bool TreatNonBoughtOutNipplesAsCuts { get; set; }
        public bool TreatNonBoughtOutOLetsAsCuts { get; set; }
        public bool UseCalculatedValues { get; set; }
        public bool UseInterpretedEndPreps { get; set; }
    }
}
