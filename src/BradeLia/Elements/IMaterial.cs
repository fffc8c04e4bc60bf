/*
 * Exposes a material's name as a read-only string.
 */
namespace BradeLia.Elements
{
    public interface IMaterial
    {
        string Name { get; }
    }
}
