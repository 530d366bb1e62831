using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// Pool of brake-resistor data sheets read from the BrakeResistances folder of the product
    /// database; each loaded sheet keeps only its released brake resistors.
    /// </summary>
    public class BrakeResistancePool : Pool<BrakeResistancesDataSheet, BrakeResistancePool>
    {
        public BrakeResistancePool() : base()
        {
        }

        protected override DirectoryInfo ExtendPoolDir(DirectoryInfo dbRoot)
        {
            return new DirectoryInfo(dbRoot.FullName + @"\BrakeResistances");
        }

        protected override DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot)
        {
            // The repository layout adds an xeds subfolder that the database layout does not have.
            return new DirectoryInfo(tfsRoot.FullName + @"\BrakeResistances\xeds");
        }

        protected override IList<string> GetFileSuffixes()
        {
            return new List<string> { "xml" };
        }

        protected override void AmendInfos(BrakeResistancesDataSheet ds)
        {
        }

        protected override bool NeedsSignatureCheck
        {
            get { return true; }
        }

        protected override BrakeResistancesDataSheet FilterArticles(BrakeResistancesDataSheet ds, FileInfo fi)
        {
            var articles = new List<BrakeResistanceType>();
            // A sheet without brake resistors ends with an empty array, never null.
            foreach (var art in ds.BrakeResistances ?? new BrakeResistanceType[0])
            {
                if (IsReleased(art.ReleaseDefinition))
                {
                    articles.Add(art);
                    // Only released articles are checked for duplicate order codes; unreleased
                    // ones are dropped first.
                    CheckAndAddDuplicateOrdeCodes(art.OrderCode, fi);
                }
            }
            // The sheet is changed in place and returned as the same object.
            ds.BrakeResistances = articles.ToArray();
            return ds;
        }

        protected override AddFileTypeTargetFile[] GetAddFilesTag(BrakeResistancesDataSheet ds)
        {
            // Null when the sheet has no AdditionalFiles element.
            return ds.AdditionalFiles?.TargetFile;
        }

        protected override string GetOrderCodeSubstitutionFile(BrakeResistancesDataSheet ds)
        {
            return ds.AdditionalFiles?.OrderCodeSubstitution;
        }

        protected override void DeleteArticles(IList<string> orderCodes)
        {
            foreach (var ds in DataSheetList)
            {
                // Removes the listed order codes from every loaded sheet, not from one sheet only.
                ds.BrakeResistances = ds.BrakeResistances.Where(art => !orderCodes.Contains(art.OrderCode)).ToArray();
            }
        }

        protected override void AddOrderCodes(BrakeResistancesDataSheet ds, ref List<string> list)
        {
            list.AddRange(ds.BrakeResistances.Select(art => art.OrderCode));
        }
    }
}
