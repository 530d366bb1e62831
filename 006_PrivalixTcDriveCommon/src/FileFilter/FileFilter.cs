using Privalix.TcDriveCommon.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Privalix.TcDriveCommon.FileFilter
{
    /// <summary>
    /// Lists files in a folder whose extension is in the filter set, optionally recursing; results
    /// are cached until a setting changes.
    /// </summary>
    public class FileFilter
    {
        private HashSet<string> suffixFilter;
        private string directory;
        protected bool hasChanges = true;

        private List<string> fullFilenames;
        private List<string> onlyFilenames;
        

        public FileFilter(string dir, string suffixFilter, bool incSubDirs = false)
        {
            // Extensions are separated by '|' and compared with the leading dot and exact case,
            // e.g. ".xml|.XML".
            var filter = new List<string>(suffixFilter.Split('|'));
            Init(filter, dir);
            IncludeSubdirectories = incSubDirs;
        }



        public FileFilter(string dir, List<string> suffixFilter = null, bool incSubDirs = false)
        {
            Init(suffixFilter, dir);
            IncludeSubdirectories = incSubDirs;
        }


        private void Init(List<string> filter, string dir)
        {
            // Passing null as the filter list gives an empty suffix set.
            suffixFilter = new HashSet<string>(filter ?? new List<string>());
            directory = dir;

            if (!System.IO.Directory.Exists(directory))
                throw new Exceptions.FileNotFoundException("Cannot find directory " + dir, 0, "Utilities", "Init");
        }

        /// <summary>
        /// changing of the list is not supported, a copy of the suffix filter is returned
        /// </summary>
        public IList<string> SuffixFilterList
        {
            get
            {
                // Marks the cache stale even though only a copy is returned.
                hasChanges = true;
                return suffixFilter.ToList();
            }

        }

        public string Directory
        {
            get { return directory; }
            set { if (directory != value) { hasChanges = true; directory = value; } }
        }

        public DirectoryInfo DirInfo { get { return new DirectoryInfo(directory); } }

        private bool includeSubdirectories;

        public bool IncludeSubdirectories
        {
            get { return includeSubdirectories; }
            set { if (includeSubdirectories != value) { hasChanges = true; includeSubdirectories = value; } }
        }

        private void UpdateFilteredFiles()
        {
            // A folder removed after construction makes both lists null instead of throwing.
            if (System.IO.Directory.Exists(directory))
            {
                fullFilenames = new List<string>();
                onlyFilenames = new List<string>();

                UpdateFilteredFileInDirectory(Directory);
            }
            else
            {
                fullFilenames = null;
                onlyFilenames = null;
            }

            // Cached lists stay until a setting change marks them stale.
            hasChanges = false;
        }

        private void UpdateFilteredFileInDirectory(string actDir)
        {
            // get data from actual directory:
            foreach (string file in System.IO.Directory.GetFiles(actDir))
            {
                if (CheckFilter(file))
                {
                    fullFilenames.Add(file);
                    // Names are made relative to the root folder, so files in subfolders keep
                    // their subfolder prefix.
                    onlyFilenames.Add(GetRelativePath(Directory, file));
                }
            }

            // go on with sub-directories
            if (IncludeSubdirectories)
            {
                foreach (string subDir in System.IO.Directory.GetDirectories(actDir))
                {
                    UpdateFilteredFileInDirectory(subDir);
                }
            }
        }

        /// <summary>
        /// Returns path2 relative to path1 with backslashes, e.g. "C:\a" and "C:\a\b\f.xml" give
        /// "b\f.xml".
        /// </summary>
        public static string GetRelativePath(string path1, string path2)
        {
            // both paths have to been given as a directory, not a file
            if (System.IO.Directory.Exists(path1))
                path1 = Path.Combine(path1, ".");
            if (System.IO.Directory.Exists(path2))
                path2 = Path.Combine(path2, ".");

            Uri uri1 = new Uri(path1);
            Uri uri2 = new Uri(path2);

            // Unescaping turns sequences such as %20 back into the original characters.
            return Uri.UnescapeDataString(uri1.MakeRelativeUri(uri2).OriginalString).Replace('/', '\\');
        }



        /// <summary>
        /// virtual function to allow overrides to define their own filter methods (more sophisticated than suffix-based)
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        protected virtual bool CheckFilter(string fname)
        {
            return suffixFilter.Contains(Path.GetExtension(fname));
        }

        /// <summary>
        /// returns list of filtered files with absolute filenames in the given directory with subdirs included (if set to true)
        /// </summary>
        public IList<string> FullFilenames
        {
            get
            {
                if (hasChanges)
                    UpdateFilteredFiles();
                return fullFilenames;
            }
        }


        /// <summary>
        /// returns list of filtered files with relative filenames in the given directory with subdirs included (if set to true)
        /// </summary>
        public IList<string> Filenames
        {
            get
            {
                if (hasChanges)
                    UpdateFilteredFiles();
                return onlyFilenames;
            }
        }
    }
}
