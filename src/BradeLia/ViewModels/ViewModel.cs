namespace BradeLia.ViewModels
{
    /// <summary> A view model that wraps one model object. </summary>
    public abstract class ViewModel<TModel> : IViewModel
    {
        /// <summary>
        /// The model object this view model wraps.
        /// </summary>
        public virtual TModel Model { get; }

        /// <summary> A view model of the same kind wrapping model; null where a kind makes none. </summary>
        public virtual ViewModel<TModel> GetViewModel(TModel model) => null;
    }
}
