/*
 * Typed CollectionBase wrapper for IOModule objects. The indexer casts back to IOModule, and
 * Dispose disposes each contained module without removing any entry from the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tc2AIWrapper.SystemManager
{
    public class IOModuleCollection : CollectionBase, IDisposable
    {
        public IOModuleCollection()
        {
        }
        public IOModule this[int index]
        {
            get { return (IOModule)(List[index]); }
            set { List[index] = value; }
        }

        public int Add(IOModule item)
        {
            return List.Add(item);
        }
        public void Dispose()
        {
            foreach (IOModule module in List)
            {
                module.Dispose();
            }
        }
    }
}
