namespace BradeLia.ViewModels
{
    public interface ViewModel<TModel>
    {
        /// <summary>
        /// The model object this view model wraps.
        /// </summary>
        TModel Model { get; }
    }
}
