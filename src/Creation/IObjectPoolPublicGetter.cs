/*
 * Declares a getter that returns a T for a caller-supplied identifier of any type.
 */
namespace Creation
{
    public interface IObjectPoolPublicGetter<T>
    {
        T Get(object uniqueId);
    }
}
