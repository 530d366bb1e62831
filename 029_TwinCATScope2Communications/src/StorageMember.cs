using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Represents a Storage member with it's creation time. 
    /// </summary>
    class StorageMember : IComparable
    {

        DateTime _CreatedTimestamp;
        List<string> _Paths;

        /// <summary>
        /// Creates a new storage member.
        /// </summary>
        /// <param name="createdTimestamp">The timestamp the storage member was created.</param>
        /// <param name="paths">The location(s) of the storage member (includes path to file).</param>
        internal StorageMember(DateTime createdTimestamp, params string[] paths)
        {
            this.CreatedTimestamp = createdTimestamp;
            this.Paths = new List<string>(paths);
        }

        /// <summary>
        /// Represents the timestamp the storage member was created.
        /// </summary>
        internal DateTime CreatedTimestamp
        {
            get
            {
                return _CreatedTimestamp;
            }
            set
            {
                if (_CreatedTimestamp != value)
                {
                    _CreatedTimestamp = value;
                }
            }
        }

        /// <summary>
        /// Represents the location(s) of the storage member (includes path to file)
        /// </summary>
        internal List<string> Paths
        {
            get
            {
                return _Paths;
            }
            set
            {
                if (_Paths != value)
                {
                    _Paths = value;
                }
            }
        }

        #region IComparable
        /// <summary>
        /// Compares the storage member to another obj. 
        /// </summary>
        /// <param name="obj">The IComparable obj to compare to.</param>
        /// <returns>The comparison value. 0 if they are equal.</returns>
        public int CompareTo(object obj)
        {
            // Any object that is not a StorageMember compares as smaller, including null.
            StorageMember cp = obj as StorageMember;
            if (cp != null)
            {
                // Members with the same timestamp are ordered by their paths, so the sorted set
                // keeps both.
                int byTime = this.CreatedTimestamp.CompareTo(cp.CreatedTimestamp);
                return byTime != 0 ? byTime : string.CompareOrdinal(string.Join("|", this.Paths), string.Join("|", cp.Paths));
            }

            return -1;
        }
        #endregion
    }
}
