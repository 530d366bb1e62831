// Stand-in for WPF's PresentationFramework at run time under Mono, which has no WPF (the projects compile
// against the real one): the collection synchronisation that the comment window's view models (025) turn on
// for their lists. It keeps each list's lock; no binding reads the lists here.
using System.Collections;
using System.Runtime.CompilerServices;

namespace System.Windows.Data
{
    public static class BindingOperations
    {
        private static readonly ConditionalWeakTable<IEnumerable, object> locks = new ConditionalWeakTable<IEnumerable, object>();

        public static void EnableCollectionSynchronization(IEnumerable collection, object lockObject)
        {
            lock (locks)
            {
                locks.Remove(collection);
                locks.Add(collection, lockObject);
            }
        }
    }
}
