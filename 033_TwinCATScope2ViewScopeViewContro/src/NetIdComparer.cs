/*
 * Gives the pool's dictionary of watched targets its key equality: two non-null ids match when
 * AmsNetIdComparer ranks them equal, and hashing uses the id's own hash code.
 */
using System.Collections.Generic;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Class NetIdComparer
    /// </summary>
    class NetIdComparer : IEqualityComparer<AmsNetId>
    {
        /// <summary>
        /// AmsNetId comparer used for the equality check.
        /// </summary>
        private AmsNetIdComparer netComp;

        internal NetIdComparer()
        {
            netComp = new AmsNetIdComparer();
        }

        #region IEqualityComparer<AmsNetId> Members

        public bool Equals(AmsNetId x, AmsNetId y)
        {
            // Null never matches anything, not even another null.
            if (x == null || y == null)
            {
                return false;
            }

            return (netComp.Compare(x, y) == 0);
        }

        public int GetHashCode(AmsNetId obj)
        {
            // Ids that Equals treats as equal must hash alike here, or dictionary lookups miss
            // them.
            return obj.GetHashCode();
        }

        #endregion

    }
}
