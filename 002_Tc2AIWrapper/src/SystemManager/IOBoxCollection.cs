/*
 * Typed CollectionBase wrapper for IOBox objects. The indexer casts stored items back to IOBox,
 * and Dispose disposes each box while leaving it in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tc2AIWrapper.SystemManager
{
    public class IOBoxCollection : CollectionBase, IDisposable
    {
        public IOBoxCollection()
        {
        }
        public IOBox this[int index]
        {
            get { return (IOBox)(List[index]); }
            set { List[index] = value; }
        }

        public int Add(IOBox item)
        {
            return List.Add(item);
        }
        public void Dispose()
        {
            foreach (IOBox box in List)
            {
                box.Dispose();
            }
        }
    }
}
