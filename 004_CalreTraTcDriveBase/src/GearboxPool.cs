using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;


namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// Pool for Gearbox datasheets
    /// </summary>
    public class GearboxPool : Pool<GearboxesDataSheet, GearboxPool>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GearboxPool()
        {
        }

        /// <summary>
        /// Returns directory object pointing to the gearbox specific "Gearboxes" subdirectory
        /// </summary>
        /// <param name="dbRoot">Directory pointing to the TwinCAT\Drive_3.1.x.x database installation root</param>
        /// <returns>A DirectorObject pointing to "TwinCAT\3.1\Components\Base\3.1.x.x\Drive_3.1.x.x\Addon\Xsd\Gearboxes"</returns>
        protected override DirectoryInfo ExtendPoolDir( DirectoryInfo dbRoot)
        {
            // The subdirectory name is appended with a backslash, so the resulting path follows
            // Windows path syntax.
            return new DirectoryInfo( dbRoot.FullName + "\\Gearboxes");
        }

        /// <summary>
        /// Returns directory object pointing to the gearbox specific "Gearboxes" subdirectory
        /// </summary>
        /// <param name="tfsRoot">Directory pointing to the TwinCAT\Drive_3.1.x.x TFS installation root</param>
        /// <returns>A DirectorObject pointing to "TwinCAT\3.1\Components\Base\3.1.x.x\Exchange\Drive_3.1.x.x\Gearboxes\xeds"</returns>
        protected override DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot)
        {
            return new DirectoryInfo(tfsRoot.FullName + "\\Gearboxes\\xeds");
        }

        /// <summary>
        /// The gearbox database is divided into multiple files. They all have to start with the name prefix defined in GetSetFileNamePrefix()
        /// and have to end with one of the defined filename suffiexes defined here to be considered relevant for the gearbox components.
        /// </summary>
        /// <returns>A list of endings of files with gearbox relevant content</returns>
        protected override IList<string> GetFileSuffixes()
        {
            // Only files ending in "xml" are taken as gearbox datasheets; other files in the pool
            // directory are skipped.
            return new List<string> { "xml"};
        }

        /// <summary>
        /// The gearbox component is installed together with the database files, while the configurator needs to get the 
        /// most recent version. This method is supposed to manipulate the data set information to allow deconflicting
        /// the gearbox database from the installed data sets within the configurator in cases this is not desired.
        /// </summary>
        /// <param name="ds"></param>
        protected override void AmendInfos(GearboxesDataSheet ds)
        {
            // For the gearbox module we do not want to proactively increase the data set count, as we
            // prefer overwriting the shipped installation so that the configuration tool does not have
            // to go through a complicated installation procedure.
        }

        /// <summary>
        /// Returns true as the gearbox data base contains a signature that can be verified 
        /// </summary>
        protected override bool NeedsSignatureCheck
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Method removes all elements from a dataset (see AdditionalFilesDataSheet) that do not fulfill the requirements to be part of the Released database
        /// </summary>
        /// <param name="ds">Unfiltered set</param>
        /// <param name="fi">File the data set is stored in. Used to print useful diagnostic message in case a problem has been detected</param>
        /// <returns>Filtered data set</returns>
        protected override GearboxesDataSheet FilterArticles(GearboxesDataSheet ds, FileInfo fi)
        {
            List<GearboxType> list = new List<GearboxType>();

            foreach( GearboxType article in ds.Gearboxes)
            {
                // Articles whose release definition does not pass IsReleased are left out of the
                // data set, and their order codes are never checked for duplicates.
                if (IsReleased(article.ReleaseDefinition))
                {
                    list.Add(article);
                    // Each released article's order code is passed to the duplicate check, so a
                    // code repeated across data sets or files is reported together with the file
                    // it was found in.
                    CheckAndAddDuplicateOrdeCodes(article.OrderCode, fi);
                }
            }
            // The filtered array replaces the one in the data sheet and the same instance is
            // returned, so the caller's data sheet is changed in place. If no article is released,
            // Gearboxes becomes an empty array rather than null.
            ds.Gearboxes = list.ToArray();

            return ds;
        }

        /// <summary>
        /// Method returns the additional files and paths were components from the Released set are copied to. These
        /// files contain binariers and more elements that are not necessaryly component shards resideing in the main
        /// data base file.
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        protected override AddFileTypeTargetFile[] GetAddFilesTag(GearboxesDataSheet ds)
        {
            // Null is returned when the data sheet has no additional-files section, and also when
            // that section lists no target files.
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.TargetFile != null)
            {
                return ds.AdditionalFiles.TargetFile;
            }
            return null;
        }

        /// <summary>
        /// Method returns a file name that contains the backup of hiostorically released orders and the product elements they are mapped to
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        protected override string GetOrderCodeSubstitutionFile(GearboxesDataSheet ds)
        {
            // Null is returned whenever the data sheet has no substitution file entry.
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.OrderCodeSubstitution != null)
            {
                return ds.AdditionalFiles.OrderCodeSubstitution;
            }
            return null;
        }

        /// <summary>
        /// Method removes all component artciles from the pool with order code included in the supplied collection
        /// </summary>
        /// <param name="orderCodes">list of order codes</param>
        protected override void DeleteArticles(IList<string> orderCodes)
        {
            // Remove gearbox articles from data sets
            var selected = from ds in DataSheetList
                           from art in ds.Gearboxes
                           select new { ds, art } into c
                           where orderCodes.Contains(c.art.OrderCode)
                           select new { c.ds, c.art };

            // Ensure each data set is only modified once
            Dictionary<GearboxesDataSheet, List<GearboxType>> mod = new Dictionary<GearboxesDataSheet, List<GearboxType>>();
            foreach (var c in selected)
            {
                List<GearboxType> articles;
                // A data set may hold several matching articles; its list is built from the
                // original array only once, so that every removal is made on the same copy.
                if (!mod.TryGetValue(c.ds, out articles))
                {
                    articles = c.ds.Gearboxes.ToList();
                    mod.Add(c.ds, articles);
                }
                // Remove takes out only the first reference-equal entry, and each match is handled
                // in its own pass, so an article listed twice in a data set is still removed
                // twice.
                articles.Remove(c.art);
            }

            // Modify data sets
            foreach (var c in mod)
            {
                // The arrays are written back only after the query has been fully enumerated,
                // because the query reads ds.Gearboxes lazily and replacing an array earlier would
                // change what it goes on to yield.
                c.Key.Gearboxes = c.Value.ToArray();
            }
        }

        /// <summary>
        /// Method extracts the enumeration of all order codes from a data set and add it to the supplied list of strings
        /// </summary>
        /// <param name="ds">Dataset</param>
        /// <param name="list">Target list of string</param>
        protected override void AddOrderCodes(GearboxesDataSheet ds, ref List<string> list)
        {
            // Order codes are added in article order without removing duplicates or null codes.
            list.AddRange(ds.Gearboxes.Select(art => art.OrderCode));
        }
    }
}
