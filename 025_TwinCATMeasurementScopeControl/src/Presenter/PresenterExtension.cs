/*
 * Extension methods that dispose each presenter in a list that is not already disposed, optionally
 * emptying the list afterwards so it holds no disposed items.
 */
using System.Collections.Generic;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    public static class PresenterExtension
    {
        internal static void DisposeAll<T>(this IList<T> list) where T : BasePresenter
        {
            foreach (var item in list)
            {
                if (!item.Disposed)
                    item.Dispose();
            }
        }
        internal static void DisposeAllAndClear<T>(this IList<T> list) where T : BasePresenter
        {
            list.DisposeAll();
            list.Clear();
        }
    }
}
