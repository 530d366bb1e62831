using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// .NET <see cref="ObservableCollection{T}"/> should allow the observer to ask for the changes.
    /// </summary>
    /// <typeparam name="T"><see cref="ObservableCollection{T}"/> type</typeparam>
    public class ScopeObservableCollection<T> : ObservableCollection<T>
    {
        public ScopeObservableCollection()
            : base()
        {
        }

        public ScopeObservableCollection(IEnumerable<T> Items)
            : base(Items)
        {
        }

        /// <summary>
        /// this changes the notification reference
        /// </summary>
        protected override void ClearItems()
        {
            // The old items are copied before clearing, so observers get a Replace event naming
            // what was removed instead of the bare Reset that the base class raises.
            NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                                                                                              new List<T>() { },
                                                                                              new List<T>((IEnumerable<T>)this/*no recursion!*/));
            // The base class still raises its own Reset notification here, before the Replace
            // event follows.
            base.ClearItems();
            OnCollectionChanged(eventArgs);
        }
    }
}
