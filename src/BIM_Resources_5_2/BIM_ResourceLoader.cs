namespace BIM_Resources_5_2
{
    /// <summary>
    /// Marks the resource assembly BIM_Resources_5_2: callers take typeof(BIM_ResourceLoader).Assembly
    /// to read its embedded files. The family files under Resources/Families are placeholders that
    /// hold only the family's name, not families Revit could load.
    /// </summary>
    public class BIM_ResourceLoader
    {
    }
}
