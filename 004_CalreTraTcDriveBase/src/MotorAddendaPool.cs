/*
 * Supplies the hooks the generic Pool base uses for motor addendum data sheets: folders below the
 * internal and TFS roots, the file suffixes to look for, and always-on signature checking. After a
 * sheet is loaded, FilterArticles keeps only released articles. GetAddFilesTag and
 * GetOrderCodeSubstitutionFile read a sheet's extra-file and substitution entries. DeleteArticles
 * and AddOrderCodes work on the articles of every sheet held in DataSheetList.
 */
namespace CalreTra.TcDriveBase
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Motorenergänzungsdatenbank
    /// </summary>
    public class MotorAddendaPool
        : Pool<MotorAddendaDataSheet, MotorAddendaPool>
    {
        /// <summary>
        /// Motorenbibliothek
        /// </summary>
        public MotorAddendaPool()
            : base()
        {
        }

        /// <summary>
        /// Datentresor für ePLAN
        /// </summary>
        /// <param name="dbRoot">Interner Root</param>
        /// <returns></returns>
        protected override DirectoryInfo ExtendPoolDir(DirectoryInfo dbRoot)
        {
            // The result is a subfolder of the given root; for a root of C:\Db this gives
            // C:\Db\MotorAddData.
            return new DirectoryInfo( dbRoot.FullName + @"\MotorAddData");
        }

        /// <summary>
        /// Datentresor für ePLAN
        /// </summary>
        /// <param name="tfsRoot"></param>
        /// <returns></returns>
        protected override DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot)
        {
            return new DirectoryInfo( tfsRoot.FullName + @"\MotorPriceList\xeds");
        }

        /// <summary>
        /// Welche Dateien werden gesucht
        /// </summary>
        /// <returns></returns>
        protected override IList<string> GetFileSuffixes()
        {
            // Both plain XML and the xmldat variant are listed, each without a leading dot.
            return new List<string>() { "xml", "xmldat" };
        }

        /// <summary>
        /// Zusätze setzen
        /// </summary>
        /// <param name="ds"></param>
        protected override void AmendInfos(MotorAddendaDataSheet ds)
        {
        }

        /// <summary>
        /// Artikelfilterung
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="fi">Dateiinfos</param>
        /// <returns></returns>
        protected override MotorAddendaDataSheet FilterArticles(MotorAddendaDataSheet ds, FileInfo fi)
        {
            // A new list is filled instead of removing items in place, so a sheet with no released
            // article ends with an empty array, not null.
            var remainingArticles = new List<MotorAddendumType>();

            foreach (var art in ds.MotorAddenda)
            {
                if (IsReleased(art.ReleaseDefinition) == true)
                {
                    remainingArticles.Add(art);
                }
            }

            ds.MotorAddenda = remainingArticles.ToArray();
            return ds;
        }

        /// <summary>
        /// Anzulegende Zusätze
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        protected override AddFileTypeTargetFile[] GetAddFilesTag(MotorAddendaDataSheet ds)
        {
            // Null is returned both when the AdditionalFiles block is missing and when it has no
            // target files, so both cases give the caller the same result.
            if (ds.AdditionalFiles != null &&
                ds.AdditionalFiles.TargetFile != null)
            {
                return ds.AdditionalFiles.TargetFile;
            }

            return null;
        }

        /// <summary>
        /// Ersetzungsliste
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        protected override string GetOrderCodeSubstitutionFile(MotorAddendaDataSheet ds)
        {
            // As with the target files, a missing block and a missing entry both give null.
            if (ds.AdditionalFiles != null &&
                ds.AdditionalFiles.OrderCodeSubstitution != null)
            {
                return ds.AdditionalFiles.OrderCodeSubstitution;
            }

            return null;
        }

        /// <summary>
        /// Existiert eine Signatur
        /// </summary>
        protected override bool NeedsSignatureCheck
        {
            // This pool always asks for the signature check, whatever the sheet.
            get { return true; }
        }

        /// <summary>
        /// Artikel entfernen
        /// </summary>
        /// <param name="orderCodes"></param>
        protected override void DeleteArticles(IList<string> orderCodes)
        {
            // Each affected sheet gets one editable copy of its articles, and the arrays are
            // replaced only after the query ends, so the arrays the query is still reading are not
            // changed under it.
            Dictionary<MotorAddendaDataSheet, List<MotorAddendumType>> temp = new Dictionary<MotorAddendaDataSheet, List<MotorAddendumType>>();
            foreach (var parts in from ds in this.DataSheetList
                                  from art in ds.MotorAddenda
                                  select new
                                  {
                                      ds,
                                      art
                                  } into c
                                  where orderCodes.Contains(c.art.OrderCode)
                                  select c)
            {
                List<MotorAddendumType> motorList;
                // The copy is made on a sheet's first match; later matches in the same sheet
                // remove from that same list.
                if (!temp.TryGetValue(parts.ds, out motorList))
                {
                    motorList = parts.ds.MotorAddenda.ToList();
                    temp.Add(parts.ds, motorList);
                }

                motorList.Remove(parts.art);
            }

            foreach (var tempPair in temp)
            {
                // Only sheets with at least one matching order code get a new array; all other
                // sheets keep theirs.
                tempPair.Key.MotorAddenda = tempPair.Value.ToArray();
            }
        }

        /// <summary>
        /// Artikelnummerliste
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="list"></param>
        protected override void AddOrderCodes(MotorAddendaDataSheet ds, ref List<string> list)
        {
            // Codes are appended without clearing or removing duplicates, so codes added by
            // earlier calls stay in the list.
            list.AddRange(ds.MotorAddenda.Select((art) => art.OrderCode));
        }
    }
}
