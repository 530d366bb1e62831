/*
 * Adapts the generic Pool to accessory datasheets. It sets the pool folders ("Accessories" under
 * the database root, "Accessories\xeds" under the TFS root), the "xml" file suffix, and returns
 * true for NeedsSignatureCheck. FilterArticles keeps only released accessories and passes their
 * order codes on for duplicate checking. The other overrides give the base class a sheet's
 * additional-file targets, its order-code substitution file and its order codes, and let it delete
 * accessories by order code across all loaded sheets.
 */
namespace CalreTra.TcDriveBase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using System.IO;


    public class AccessoriesPool : Pool<AccessoriesDataSheet, AccessoriesPool>
    {
        public AccessoriesPool() : base()
        {

        }
        protected override DirectoryInfo ExtendPoolDir(DirectoryInfo dbRoot)
        {
            return new DirectoryInfo(dbRoot.FullName + "\\Accessories");
        }

        protected override DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot)
        {
            return new DirectoryInfo(tfsRoot.FullName + "\\Accessories\\xeds");
        }

        protected override IList<string> GetFileSuffixes()
        {
            return new List<string> { "xml" };
        }
        protected override void AmendInfos(AccessoriesDataSheet ds)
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
        /// Replaces ds.Accessories in place and returns the same instance. For example, three
        /// accessories with one unreleased leave a two-element array. ds.Accessories must be
        /// non-null for the foreach.
        /// </summary>
        protected override AccessoriesDataSheet FilterArticles(AccessoriesDataSheet ds, FileInfo fi)
        {
            var art = new List<AccessoryType>();
            foreach (var v in ds.Accessories)
            {
                if (IsReleased(v.ReleaseDefinition))
                {
                    art.Add(v);
                    CheckAndAddDuplicateOrdeCodes(v.OrderCode, fi);
                }
            }
            ds.Accessories = art.ToArray();
            return ds;
        }

        protected override CalreTra.TcDriveBase.AddFileTypeTargetFile[] GetAddFilesTag(AccessoriesDataSheet ds)
        {
            // Yields null when either AdditionalFiles or its TargetFile is absent, rather than
            // dereferencing a missing element.
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.TargetFile != null)
                return ds.AdditionalFiles.TargetFile;
            else
                return null;
        }
        protected override string GetOrderCodeSubstitutionFile(AccessoriesDataSheet ds)
        {
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.OrderCodeSubstitution != null)
                return ds.AdditionalFiles.OrderCodeSubstitution;
            else
                return null;
        }
        protected override void DeleteArticles(IList<string> orderCodes)
        {
            // Pairs each loaded sheet with every accessory whose order code is listed. Sheets
            // without a match are never touched.
            var toDelete = from ds in DataSheetList
                           from art in ds.Accessories
                           where orderCodes.Contains(art.OrderCode)
                           select new { ds, art };
            // Holds one mutable copy per sheet, so several deletions from the same sheet
            // accumulate before its array is rebuilt once.
            var touched = new Dictionary<AccessoriesDataSheet, List<AccessoryType>>();
            foreach (var d in toDelete)
            {
                List<AccessoryType> list;
                if (!touched.TryGetValue(d.ds, out list))
                {
                    list = d.ds.Accessories.ToList();
                    touched.Add(d.ds, list);
                }
                list.Remove(d.art);
            }
            // The arrays themselves are never modified, so each edited list must be written back
            // to its sheet.
            foreach (var d in touched)
                d.Key.Accessories = d.Value.ToArray();
        }
        protected override void AddOrderCodes(AccessoriesDataSheet ds, ref List<string> list)
        {
            // Appends to the caller's list in array order and keeps any codes already in it.
            list.AddRange(ds.Accessories.Select(art => art.OrderCode));
        }
    }
}
