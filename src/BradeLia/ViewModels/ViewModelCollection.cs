using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BradeLia.ViewModels
{
    /// <summary>
    /// An observable collection over a model list: every change made through it is made to the
    /// model list too, so the model (e.g. a settings class) stays the one kept.
    /// </summary>
    public class ViewModelCollection<T> : ObservableCollection<T>
    {
        private readonly IList<T> _models;

        public ViewModelCollection(IList<T> models) : base(models ?? new List<T>())
        {
            _models = models;
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
                Add(item);
        }

        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _models?.Insert(index, item); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _models?.RemoveAt(index); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); if (_models != null) _models[index] = item; }
        protected override void ClearItems() { base.ClearItems(); _models?.Clear(); }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            if (_models == null) return;
            T item = _models[oldIndex];
            _models.RemoveAt(oldIndex);
            _models.Insert(newIndex, item);
        }
    }

    /// <summary>
    /// An observable collection of view models, each wrapping one item of a model list; adding,
    /// removing or moving a view model does the same to its model in the list.
    /// </summary>
    public class ViewModelCollection<TViewModel, TModel> : ObservableCollection<TViewModel>
        where TViewModel : ViewModel<TModel>
    {
        private readonly IList<TModel> _models;

        public ViewModelCollection(IList<TModel> models, Func<TModel, TViewModel> createViewModel)
            : base((models ?? new List<TModel>()).Select(createViewModel).ToList())
        {
            _models = models;
        }

        protected override void InsertItem(int index, TViewModel item) { base.InsertItem(index, item); _models?.Insert(index, item.Model); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _models?.RemoveAt(index); }
        protected override void SetItem(int index, TViewModel item) { base.SetItem(index, item); if (_models != null) _models[index] = item.Model; }
        protected override void ClearItems() { base.ClearItems(); _models?.Clear(); }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            if (_models == null) return;
            TModel model = _models[oldIndex];
            _models.RemoveAt(oldIndex);
            _models.Insert(newIndex, model);
        }
    }
}
