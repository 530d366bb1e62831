/*
 * Holds the display groups and serializes changes and bulk passes over them by locking a private
 * object, so Add, Remove, ForEach, Clear and the broadcast methods don't interleave. Each bulk
 * method holds the lock for its whole pass. StopAllDisplays and GetAllTimes forward a call to the
 * groups, and Clear releases, disposes and removes every group. DisposeAllGroups disposes the
 * groups but leaves them in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// List of DisplayGroup, that handles Thread-Synchonization
    /// </summary>
    public class DisplayGroupCollection
    {
        private List<DisplayGroup> _groups;
        private object SyncRoot;

        public DisplayGroupCollection()
        {
            this.SyncRoot = new object();
            this._groups = new List<DisplayGroup>();
        }

        /// <summary>
        /// read-only view of the groups
        /// </summary>
        public ReadOnlyCollection<DisplayGroup> AsReadOnly()
        {
            return this._groups.AsReadOnly();
        }

        /// <summary>
        /// find a group by its client handle
        /// </summary>
        /// <param name="groupHandle"></param>
        /// <returns></returns>
        public DisplayGroup FindByHandle(int groupHandle)
        {
            // Returns null when no group has the handle; if several do, the first in list order
            // wins.
            return this._groups.Find(tg => tg.ClientHandle == groupHandle);
        }

        internal void Add(DisplayGroup group)
        {
            lock (SyncRoot)
            {
                this._groups.Add(group);
            }
        }

        internal void Remove(DisplayGroup group)
        {
            lock (SyncRoot)
            {
                this._groups.Remove(group);
            }
        }

        /// <summary>
        /// The action runs while the lock is held and inside a foreach, so it must not add or
        /// remove groups of this collection; a change during the loop makes the enumerator throw.
        /// </summary>
        internal void ForEach(Action<DisplayGroup> action)
        {
            lock (SyncRoot)
            {
                foreach (var item in this._groups)
                {
                    action(item);
                }
            }
        }

        internal void Clear()
        {
            lock (SyncRoot)
            {
                // Walks backwards so RemoveAt never shifts indices still to be visited. The
                // finally removes the entry even when releasing or disposing throws, but the
                // exception then ends the loop, leaving the lower-indexed groups in place.
                for (int x = this._groups.Count - 1; x >= 0; x--)
                {
                    try
                    {
                        this._groups[x].ReleaseAllBindings();
                        this._groups[x].Dispose();
                    }
                    finally
                    {
                        // Keeps RemoveAt in range if the calls above shrank the list; the lock is
                        // re-entrant on the same thread, so such calls can reach Remove here.
                        if (this._groups.Count > x)
                        {
                            this._groups.RemoveAt(x);
                        }
                    }
                }
            }
        }

        internal void StopAllDisplays()
        {
            lock (SyncRoot)
            {
                foreach (var item in this._groups)
                {
                    item.StopDisplay();
                }
            }
        }

        internal void GetAllTimes()
        {
            lock (SyncRoot)
            {
                foreach (var item in this._groups)
                {
                    // Groups with no connected channels are skipped.
                    if (item.ConnectedChannels == 0) { continue; }
                    item.GetTimes();
                }
            }
        }

        /// <summary>
        /// Each failing Dispose is passed to ErrorHandler and the loop goes on to the next group;
        /// all groups stay in the list afterwards.
        /// </summary>
        internal void DisposeAllGroups(Action<Exception> ErrorHandler)
        {
            lock (SyncRoot)
            {
                foreach (var item in this._groups)
                {
                    try { item.Dispose(); }
                    catch (Exception ex)
                    {
                        ErrorHandler.Invoke(ex);
                    }
                }
            }
        }
    }
}
