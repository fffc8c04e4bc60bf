namespace CydeVio.UserControls.Settings
{
    /// <summary>
    /// One piece of a generated name: fixed text or a property's value, followed by its delimiter,
    /// placed by Order.
    /// </summary>
    public class NamingPart_Settings
    {
        public bool IsTextEntry { get; set; }
        public string TextEntryValue { get; set; }
        public string Property { get; set; }
        public string Delimiter { get; set; }
        public int Order { get; set; }

        public NamingPart_Settings Clone() => (NamingPart_Settings)MemberwiseClone();
    }
}
