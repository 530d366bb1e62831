/*
 * Defines one contract: a type that exposes its child items as a non-generic sequence.
 */
using System.Collections;

namespace CalreTra.TcDriveManagerUI.Helper
{
    public interface ITree
    {
        IEnumerable GetItems();
    }

}
