// Stand-in for RMUtility.ViewModel.WeakReferenceWrapper<T> (outside library, not available here):
// a weak link from a child model to its owner. Written from its callers in this repository.
using System;

namespace RMUtility.ViewModel
{
    /// <summary>
    /// Holds its target weakly, so a child does not keep its owner alive. Target is null once the
    /// owner has been collected.
    /// </summary>
    public class WeakReferenceWrapper<T> where T : class
    {
        private readonly WeakReference<T> _reference;

        public WeakReferenceWrapper(T target)
        {
            _reference = new WeakReference<T>(target);
        }

        public T Target
        {
            get
            {
                T target;
                return _reference.TryGetTarget(out target) ? target : null;
            }
        }

        public static implicit operator WeakReferenceWrapper<T>(T target)
        {
            return new WeakReferenceWrapper<T>(target);
        }

        public static implicit operator T(WeakReferenceWrapper<T> wrapper)
        {
            return wrapper?.Target;
        }
    }
}
