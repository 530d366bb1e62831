/*
 * Narrows the suffix-based file listing of FileFilter to XML files whose root element has a given
 * name. Only the per-file check is overridden, so the base class still walks the directory and
 * caches the results. Changing the expected root name marks that cache stale.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Privalix.TcDriveCommon.FileFilter
{
    public class XmlFileFilter : FileFilter
    {
        private string xmlBaseNode;

        public XmlFileFilter(string dir, string suffixFilter, string xmlBaseNode, bool incSubDir = false) : base(dir, suffixFilter, incSubDir)
        {
            this.xmlBaseNode = xmlBaseNode;
        }
        public XmlFileFilter(string dir, List<string> suffixFilter, string xmlBaseNode, bool incSubDir = false) : base(dir, suffixFilter, incSubDir)
        {
            this.xmlBaseNode = xmlBaseNode;
        }

        /// <summary>
        /// virtual function to allow overrides to define their own filter methods (more sophisticated than suffix-based)
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        protected override bool CheckFilter(string fname)
        {
            // The suffix test runs first, so only files with a listed extension are opened and
            // parsed.
            bool res = base.CheckFilter(fname);

            if (!res)
                return res;

            try
            {
                using (XmlReader xmlReader = XmlReader.Create(fname))
                {
                    // Only the first element, the root, is compared, by exact case-sensitive name,
                    // and reading stops there.
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            res = xmlReader.Name == XmlBaseNode;
                            break;
                        }
                    }

                }
            }
            catch (XmlException)
            {
                // Malformed XML excludes the file, while other exceptions, such as I/O errors, are
                // not caught here.
                res = false;
            }
            return res;
        }

        public string XmlBaseNode
        {
            get { return xmlBaseNode; }
            // Marking hasChanges makes the next FullFilenames or Filenames read rebuild the lists
            // with the new root name.
            set { if (xmlBaseNode != value) { xmlBaseNode = value; hasChanges = true; } }
        }
    }
}
