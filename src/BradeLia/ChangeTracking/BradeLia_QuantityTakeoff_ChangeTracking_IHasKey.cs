/*
 * Declares two contracts: one exposes a string key, the other a parent key.
 */
namespace BradeLia.ChangeTracking
{
    public interface IHasKey
    {
        string Key { get; }

        string GetKey();
    }
    public interface IHasParentKey
    {
        string GetParentKey();
    }
}
