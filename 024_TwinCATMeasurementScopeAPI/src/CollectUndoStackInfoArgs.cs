/*
 * Event args with one settable string, UndoRedoNamespace, which starts null until a handler fills
 * it in.
 */
using System;

namespace TwinCAT.Measurement.Scope.API
{
    public class CollectUndoStackInfoArgs : EventArgs
    {
        public CollectUndoStackInfoArgs()
        {
        }

        public string UndoRedoNamespace
        {
            get;
            set;
        }
    }
}
