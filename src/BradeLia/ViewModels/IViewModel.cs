using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BradeLia.ViewModels
{
    /// <summary>
    /// Base class of the view models and settings that bind to WPF (an abstract class despite the
    /// I). Properties keep their values in a bag keyed by property name: Get reads, SetNotify
    /// writes and raises PropertyChanged.
    /// </summary>
    public abstract class IViewModel : INotifyPropertyChanged
    {
        private Dictionary<string, object> _fields = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> The stored value, or default(T) when none was set. </summary>
        protected T Get<T>([CallerMemberName] string propertyName = null)
            => Get<T>(propertyName, null, default(T));

        /// <summary> The stored value, or the default (from defaultFactory when given) which is then stored. </summary>
        protected T Get<T>(Func<T> defaultFactory, T defaultValue = default(T), [CallerMemberName] string propertyName = null)
            => Get(propertyName, defaultFactory, defaultValue);

        /// <summary> The stored value, or ifNull which is then stored. </summary>
        protected T Get<T>(T ifNull, [CallerMemberName] string propertyName = null)
            => Get(propertyName, null, ifNull);

        protected T Get<T>(string propertyName, Func<T> defaultFactory, T defaultValue = default(T))
        {
            if (_fields.TryGetValue(propertyName, out object value))
                return (T)value;
            T initial = defaultFactory != null ? defaultFactory() : defaultValue;
            _fields[propertyName] = initial;
            return initial;
        }

        /// <summary> Stores value under the calling property's name and notifies it, then alsoNotify (a dependent property). </summary>
        protected void SetNotify<T>(T value, string alsoNotify = null, [CallerMemberName] string propertyName = null)
            => SetNotify(value, alsoNotify == null ? null : new[] { alsoNotify }, propertyName);

        protected void SetNotify<T>(T value, IEnumerable<string> alsoNotify, [CallerMemberName] string propertyName = null)
        {
            _fields[propertyName] = value;
            NotifyPropertyChanged(propertyName);
            foreach (string name in alsoNotify ?? Enumerable.Empty<string>())
                NotifyPropertyChanged(name);
        }

        /// <summary> Like SetNotify, but stores and notifies only when the value differs from the stored one. </summary>
        protected void SetNotifyValidate<T>(T value, string alsoNotify = null, [CallerMemberName] string propertyName = null)
            => SetNotifyValidate(value, alsoNotify == null ? null : new[] { alsoNotify }, propertyName);

        protected void SetNotifyValidate<T>(T value, IEnumerable<string> alsoNotify, [CallerMemberName] string propertyName = null)
        {
            if (_fields.TryGetValue(propertyName, out object old) && EqualityComparer<T>.Default.Equals((T)old, value))
                return;
            SetNotify(value, alsoNotify, propertyName);
        }

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary> Notifies propertyName, then runs afterNotify. </summary>
        public void NotifyPropertyChanged(string propertyName, Action afterNotify)
        {
            NotifyPropertyChanged(propertyName);
            afterNotify?.Invoke();
        }

        /// <summary> Runs setter (which writes through to a model), then notifies the calling property. </summary>
        public void NotifyPropertyChanged(Action setter, [CallerMemberName] string propertyName = null)
        {
            setter?.Invoke();
            NotifyPropertyChanged(propertyName);
        }

        /// <summary> A new, empty collection that reports its changes to collectionChanged. </summary>
        protected ObservableCollection<T> InitializeCollection<T>(NotifyCollectionChangedEventHandler collectionChanged)
        {
            var collection = new ObservableCollection<T>();
            collection.CollectionChanged += collectionChanged;
            return collection;
        }

        /// <summary> A new, empty rule collection that reports its changes to collectionChanged. </summary>
        protected BIMProSettingsCollection<T> InitializeSettingsCollection<T>(NotifyCollectionChangedEventHandler collectionChanged)
            where T : UI.Extensions.IBIMProSettingsRuleBase
        {
            var collection = new BIMProSettingsCollection<T>();
            collection.CollectionChanged += collectionChanged;
            return collection;
        }

        /// <summary> A new T holding a copy of this instance's stored values. </summary>
        protected T CloneFields<T>() where T : IViewModel, new()
            => new T { _fields = new Dictionary<string, object>(_fields) };
    }
}
