/*
 * Typed CollectionBase wrapper for IODevice objects. The indexer casts back to IODevice, and
 * Dispose disposes each device in turn while leaving it stored in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tc2AIWrapper.SystemManager
{
    public class IODeviceCollection : CollectionBase, IDisposable
    {
        public IODeviceCollection()
        {
        }
        public IODevice this[int index]
        {
            get { return (IODevice)(List[index]); }
            set { List[index] = value; }
        }

        public int Add(IODevice item)
        {
            return List.Add(item);
        }
        public void Dispose()
        {
            foreach (IODevice device in List)
            {
                device.Dispose();
            }
        }
    }
}
