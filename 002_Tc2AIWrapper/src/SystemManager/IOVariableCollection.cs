/*
 * Typed CollectionBase wrapper for IOVariable objects. The indexer casts back to IOVariable, and
 * Dispose disposes each variable, which recursively disposes its elements, leaving the list
 * entries in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tc2AIWrapper.SystemManager
{
    public class IOVariableCollection : CollectionBase, IDisposable
    {
        public IOVariableCollection()
        {
        }
        public IOVariable this[int index]
        {
            get { return (IOVariable)(List[index]); }
            set { List[index] = value; }
        }

        public int Add(IOVariable item)
        {
            return List.Add(item);
        }

        public void Dispose()
        {
            foreach (IOVariable item in List)
            {
                item.Dispose();
            }
        }
    }
}
