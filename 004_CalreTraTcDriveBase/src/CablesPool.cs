/*
 * Configures the generic Pool for cable data sheets. The pool sits in a Cables folder of the
 * database root and in Cables\xeds of the other root, lists only the xml suffix, requires a
 * signature check and leaves AmendInfos empty. FilterArticles trims each loaded sheet to released
 * cables and reports their order codes together with the source file. DeleteArticles and
 * AddOrderCodes work on order codes across DataSheetList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalreTra.TcDriveBase
{
    public class CablesPool : Pool<CablesDataSheet, CablesPool>
    {
        public CablesPool() : base()
        {
        }

        protected override DirectoryInfo ExtendPoolDir(DirectoryInfo dbRoot)
        {
            return new DirectoryInfo(dbRoot.FullName + @"\Cables");
        }

        protected override DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot)
        {
            return new DirectoryInfo(tfsRoot.FullName + @"\Cables\xeds");
        }

        protected override IList<string> GetFileSuffixes()
        {
            return new List<string>(new string[] { "xml" });
        }

        protected override void AmendInfos(CablesDataSheet ds)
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
        /// Rebuilds ds.Cables in place and returns the same sheet. Unreleased cables are dropped
        /// and never reach the duplicate order-code check. ds.Cables must be non-null here.
        /// </summary>
        protected override CablesDataSheet FilterArticles(CablesDataSheet ds, FileInfo fi)
        {
            var articles = new List<CableType>();
            foreach (var art in ds.Cables)
            {
                if (IsReleased(art.ReleaseDefinition))
                {
                    articles.Add(art);
                    CheckAndAddDuplicateOrdeCodes(art.OrderCode, fi);
                }
            }
            ds.Cables = articles.ToArray();
            return ds;
        }

        protected override AddFileTypeTargetFile[] GetAddFilesTag(CablesDataSheet ds)
        {
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.TargetFile != null)
                return ds.AdditionalFiles.TargetFile;
            else
                return null;
        }

        protected override string GetOrderCodeSubstitutionFile(CablesDataSheet ds)
        {
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.OrderCodeSubstitution != null)
                return ds.AdditionalFiles.OrderCodeSubstitution;
            else
                return null;
        }

        protected override void DeleteArticles(IList<string> orderCodes)
        {
            // Pairs each sheet in DataSheetList with each of its cables whose order code is in
            // orderCodes. The query is lazy, so it runs during the loop below.
            var toBeModified = DataSheetList.SelectMany(ds => ds.Cables, (ds, art) => new { ds, art }).Where(c => orderCodes.Contains(c.art.OrderCode)).Select(c => new { c.ds, c.art });
            var dataSheetNewArtLists = new Dictionary<CablesDataSheet, List<CableType>>();
            foreach (var toBeModifiedPair in toBeModified)
            {
                List<CableType> newArtList;
                if (!dataSheetNewArtLists.TryGetValue(toBeModifiedPair.ds, out newArtList))
                {
                    // Each affected sheet's cables are copied to a list once, on the sheet's first
                    // match, and every later match removes from that same copy.
                    newArtList = toBeModifiedPair.ds.Cables.ToList();
                    dataSheetNewArtLists.Add(toBeModifiedPair.ds, newArtList);
                }
                newArtList.Remove(toBeModifiedPair.art);
            }

            // Arrays are replaced only after the loop, so the running query never sees a changed
            // array, and sheets without a match keep theirs. Example: cables A, B, C with codes
            // {B} become A, C.
            foreach (var dsListPair in dataSheetNewArtLists)
            {
                dsListPair.Key.Cables = dsListPair.Value.ToArray();
            }
        }

        protected override void AddOrderCodes(CablesDataSheet ds, ref List<string> list)
        {
            list.AddRange(ds.Cables.Select(art => art.OrderCode));
        }

    }
}
