/*
 * Configures the generic Pool for drive data sheets. The pool sits in a Drives folder of the
 * database root and in Drives\xeds of the other root, lists only the xml suffix, requires a
 * signature check and leaves sheets unchanged in AmendInfos. FilterArticles keeps released drives
 * and reports their order codes with their source file. DeleteArticles and AddOrderCodes work on
 * order codes over every sheet in DataSheetList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalreTra.TcDriveBase
{
    public class DrivePool : Pool<DrivesDataSheet, DrivePool>
    {
        public DrivePool() : base()
        {
        }

        protected override DirectoryInfo ExtendPoolDir(DirectoryInfo dbRoot)
        {
            return new DirectoryInfo(dbRoot.FullName + @"\Drives");
        }

        protected override DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot)
        {
            return new DirectoryInfo(tfsRoot.FullName + @"\Drives\xeds");
        }

        protected override IList<string> GetFileSuffixes()
        {
            return new List<string>(new string[] { "xml" });
        }

        protected override void AmendInfos(DrivesDataSheet ds)
        {
        }

        protected override bool NeedsSignatureCheck
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Replaces ds.Drives with a new array of released drives and returns the same instance.
        /// Only the kept drives are passed, with fi, to the duplicate order-code check. Expects
        /// ds.Drives to be non-null.
        /// </summary>
        protected override DrivesDataSheet FilterArticles(DrivesDataSheet ds, FileInfo fi)
        {
            var articles = new List<DriveType>();
            foreach (var art in ds.Drives)
            {
                if (IsReleased(art.ReleaseDefinition))
                {
                    articles.Add(art);
                    CheckAndAddDuplicateOrdeCodes(art.OrderCode, fi);
                }
            }
            ds.Drives = articles.ToArray();
            return ds;
        }

        protected override AddFileTypeTargetFile[] GetAddFilesTag(DrivesDataSheet ds)
        {
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.TargetFile != null)
                return ds.AdditionalFiles.TargetFile;
            else
                return null;
        }

        protected override string GetOrderCodeSubstitutionFile(DrivesDataSheet ds)
        {
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.OrderCodeSubstitution != null)
                return ds.AdditionalFiles.OrderCodeSubstitution;
            else
                return null;
        }

        protected override void DeleteArticles(IList<string> orderCodes)
        {
            // Lazy query of (sheet, drive) pairs whose order code is in orderCodes. It is
            // evaluated while the loop below runs over it.
            var toBeModified = DataSheetList.SelectMany(ds => ds.Drives, (ds, art) => new { ds, art }).Where(c => orderCodes.Contains(c.art.OrderCode)).Select(c => new { c.ds, c.art });
            var dataSheetNewArtLists = new Dictionary<DrivesDataSheet, List<DriveType>>();
            foreach (var toBeModifiedPair in toBeModified)
            {
                List<DriveType> newArtList;
                if (!dataSheetNewArtLists.TryGetValue(toBeModifiedPair.ds, out newArtList))
                {
                    // The copy is made on a sheet's first match only, so several matches in one
                    // sheet all come out of the same list.
                    newArtList = toBeModifiedPair.ds.Drives.ToList();
                    dataSheetNewArtLists.Add(toBeModifiedPair.ds, newArtList);
                }
                newArtList.Remove(toBeModifiedPair.art);
            }

            // Writing back after the loop keeps the replaced arrays out of the running query.
            // Example: drives D1, D2, D3 with codes {D2, D3} leave only D1, and unmatched sheets
            // are untouched.
            foreach (var dsListPair in dataSheetNewArtLists)
            {
                dsListPair.Key.Drives = dsListPair.Value.ToArray();
            }
        }

        protected override void AddOrderCodes(DrivesDataSheet ds, ref List<string> list)
        {
            // Appends every drive's order code, duplicates included, to the caller's list.
            list.AddRange(ds.Drives.Select(art => art.OrderCode));
        }

    }
}
