using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace BradeLia.ViewModels
{
    /// <summary>
    /// An observable collection of T whose items BaseCollection shows as TBase, for controls that
    /// bind to the base type. Changes made here are repeated there.
    /// </summary>
    public class ObservableCollectionWithBase<T, TBase> : ObservableCollection<T> where T : TBase
    {
        public ObservableCollectionWithBase() : this(Enumerable.Empty<T>()) { }

        public ObservableCollectionWithBase(IEnumerable<T> items) : base(items)
        {
            BaseCollection = new ObservableCollection<TBase>(this.Cast<TBase>());
        }

        public ObservableCollection<TBase> BaseCollection { get; }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        BaseCollection.Insert(e.NewStartingIndex + i, (TBase)e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                        BaseCollection.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    BaseCollection[e.NewStartingIndex] = (TBase)e.NewItems[0];
                    break;
                case NotifyCollectionChangedAction.Move:
                    BaseCollection.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                default:
                    BaseCollection.Clear();
                    foreach (T item in this)
                        BaseCollection.Add(item);
                    break;
            }
            base.OnCollectionChanged(e);
        }
    }
}
