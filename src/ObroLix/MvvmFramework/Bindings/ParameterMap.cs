namespace ObroLix.MvvmFramework.Bindings
{
    /// <summary> A BIMPro property (by name and source) and the model parameter it is written to on a spool sheet. </summary>
    public class ParameterMap
    {
        public string BIMProName { get; set; }
        public string BIMProSource { get; set; }
        public string ParameterName { get; set; }
    }
}
