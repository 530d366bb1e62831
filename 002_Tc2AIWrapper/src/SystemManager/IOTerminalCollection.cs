/*
 * Typed CollectionBase wrapper for IOTerminal objects. The indexer casts back to IOTerminal, and
 * Dispose disposes every terminal in the list without removing any of them from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tc2AIWrapper.SystemManager
{
    public class IOTerminalCollection : CollectionBase, IDisposable
    {
        public IOTerminalCollection()
        {
        }
        public IOTerminal this[int index]
        {
            get { return (IOTerminal)(List[index]); }
            set { List[index] = value; }
        }

        public int Add(IOTerminal item)
        {
            return List.Add(item);
        }
        public void Dispose()
        {
            foreach (IOTerminal term in List)
            {
                term.Dispose();
            }
        }
    }
}
