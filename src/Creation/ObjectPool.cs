using System.Collections.Generic;

namespace Creation
{
    /// <summary> A pool that gives the one object made for each key. </summary>
    public interface IObjectPool<T> : IObjectPoolPublicGetter<T>
    {
    }

    /// <summary>
    /// Makes each object once, the first time its key (e.g. an element id) is asked for, and
    /// gives the same object afterwards. Derived pools say how an object is made.
    /// </summary>
    public abstract class ObjectPool<T> : IObjectPool<T>
    {
        private readonly Dictionary<object, T> _objects = new Dictionary<object, T>();

        /// <summary> The object of uniqueId; default when none can be made for it (nothing is kept then). </summary>
        public T Get(object uniqueId)
        {
            if (uniqueId == null)
                return default(T);
            if (_objects.TryGetValue(uniqueId, out T value))
                return value;
            value = Create(uniqueId);
            if (value != null)
                _objects[uniqueId] = value;
            return value;
        }

        public T this[object uniqueId] => Get(uniqueId);

        /// <summary> The objects made so far. </summary>
        public ICollection<T> Objects => _objects.Values;

        protected abstract T Create(object uniqueId);
    }
}
