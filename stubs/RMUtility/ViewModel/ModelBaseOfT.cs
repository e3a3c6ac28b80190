// Stand-in for RMUtility.ViewModel.ModelBase<T> (outside library, not available here): a bindable
// model over a plain, serializable backing store. Written from its callers in this repository.
namespace RMUtility.ViewModel
{
    /// <summary>
    /// The model's properties read and write BackingStore; BackingStore is the object that is
    /// persisted.
    /// </summary>
    public abstract class ModelBase<T> : ModelBase
    {
        protected ModelBase()
        {
        }

        protected ModelBase(T backingStore)
        {
            BackingStore = backingStore;
        }

        public T BackingStore { get; protected set; }

        /// <summary>
        /// Pushes any state held only in the model into BackingStore. Models that write every
        /// change straight through have nothing to push.
        /// </summary>
        public virtual void UpdateBackingStore()
        {
        }
    }
}
