/*
 * Typed CollectionBase wrapper for IOChannel objects. The indexer casts items back to IOChannel,
 * and Dispose disposes every channel it holds without emptying the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tc2AIWrapper.SystemManager
{
    public class IOChannelCollection : CollectionBase, IDisposable
    {
        public IOChannelCollection()
        {
        }
        public IOChannel this[int index]
        {
            get { return (IOChannel)(List[index]); }
            set { List[index] = value; }
        }

        public int Add(IOChannel item)
        {
            return List.Add(item);
        }
        public void Dispose()
        {
            foreach (IOChannel item in List)
            {
                item.Dispose();
            }
        }
    }
}
