/*
 * Equality comparer for AmsNetId values that calls AmsNetIdComparer.Compare for equality and
 * returns false when either argument is null.
 */
using System.Collections.Generic;
using TwinCAT.Ads;

namespace TwinCAT.Measurement.Scope.API
{
    class NetIdComparer : IEqualityComparer<AmsNetId>
    {
        AmsNetIdComparer netComp;

        internal NetIdComparer()
        {
            netComp = new AmsNetIdComparer();
        }

        public bool Equals(AmsNetId x, AmsNetId y)
        {
            // Both null also returns false here, so a null id never equals anything, not even
            // another null.
            if (x == null || y == null)
            {
                return false;
            }
            else
            {
                return netComp.Compare(x, y) == 0;
            }
        }

        public int GetHashCode(AmsNetId obj)
        {
            return obj.GetHashCode();
        }
    }
}
