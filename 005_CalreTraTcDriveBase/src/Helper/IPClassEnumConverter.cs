/*
 * Maps each IP protection class enum value to its display string, supplying a static lookup table
 * to the localized enum converter base class.
 */
using System.Collections.Generic;
using Privalix.TcDriveCommon.Culture;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveBase.Helper
{
    public class IPClassEnumConverter : LocalizedEnumConverter<IPClassEnumType>
    {
        /// <summary>
        /// Every instance points at the same static dictionary instead of building its own.
        /// </summary>
        protected override IReadOnlyDictionary<IPClassEnumType, string> ConversionTable { get; } = table;

        /// <summary>
        /// The _691 member maps to "IP69K", so display text can't be derived from member names
        /// alone.
        /// </summary>
        private static Dictionary<IPClassEnumType, string> table = new Dictionary<IPClassEnumType, string> {
            { IPClassEnumType._20, "IP20" },
            { IPClassEnumType._54, "IP54" },
            { IPClassEnumType._64, "IP64" },
            { IPClassEnumType._65, "IP65" },
            { IPClassEnumType._69, "IP69" },
            { IPClassEnumType._691, "IP69K" },
        };
    }
}
