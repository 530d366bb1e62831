using Privalix.TcDriveCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Manage A List Of PDOs By Their Pdo Type (In, Out, CoE) So They Can Be Filtered 
    /// And Easily To Be Added To A UI List And Viewed For Selections.
    /// </summary>
    public class DMPdoList
    {
        /// <summary>
        /// Stored at construction and never changed afterwards.
        /// </summary>
        private TcBaseData.PdoTypeEnum pdoTypeEnum;    //input, output, or CoE pdo, for creating all sub DMpdos

        private List<DMPdoType> allPdos = new List<DMPdoType>();    // all available mapped pdos no matter if they are configured or not

        private List<DMPdoType> configuredPdos = new List<DMPdoType>();   //Only Pdos That Are Configured

        /// <summary>
        /// Instance Constructor.
        /// </summary>
        public DMPdoList(TcBaseData.PdoTypeEnum pdoTypeEnum)
        {
            this.pdoTypeEnum = pdoTypeEnum;
        }

        /// <summary>
        /// A List Of All Pdos. 
        /// No matter configured or not.
        /// </summary>
        public List<DMPdoType> AllPdos
        {
            get { return this.allPdos; }
        }

        /// <summary>
        /// A List Of PDOs That Are Committed.
        /// </summary>
        public List<DMPdoType> ConfiguredPdos                       
        {
            get
            {
                // fliter by "IsIncluded"
                configuredPdos = this.allPdos.FindAll(p => p.IsIncluded);
                return configuredPdos;
            }
        }

        /// <summary>
        /// Function To Lookup Exclud Pdo Type Of A Certain DM Pdo Type.
        /// </summary>
        /// <param name="dmpdo">A (working) DM Pdo Type To Lookup The Observed Elements.</param>
        /// <returns>The First Included Element In The Lookup Result.</returns>
        public DMPdoType GetExcludedByDMPdoType(DMPdoType dmpdo)
        {
            // Returns null when the argument is null, when it has no excludes, or when none of its
            // excluded PDOs is currently included.
            if (dmpdo != null)
            {
                TcBaseData.PdoTypeExclude[] excludes = dmpdo.GetExcludes();
                if (excludes != null)
                {
                    foreach (var exclude in excludes)                     // one exclude is a pdo index only (no subindex allowed)
                    {
                        var excludedPdoIndex = TcBaseData.Extra.ParseHexDecStringToInt(exclude.Value);
                        // Indexes are compared as parsed integers, so a hex and a decimal spelling
                        // of the same index match. Only the first PDO with that index is checked.
                        var excludePdo = allPdos.FirstOrDefault(p => TcBaseData.Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == excludedPdoIndex);
                        if ( excludePdo != null && excludePdo.IsIncluded)    // Lookup configured exclude Pdo
                        {
                            return excludePdo;
                        }
                    }
                }
            }
            return null;
        }      
    }
}
