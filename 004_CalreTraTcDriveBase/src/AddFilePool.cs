using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// Building a pool where the files identified by the xml file in data directory of application
    /// are stored.
    /// </summary>
    public class AddFilePool
    {
        private static AddFilePool instance = null;
        private Dictionary<Type, HashSet<string>> fileList = new Dictionary<Type, HashSet<string>>();
        private HashSet<AddFileSet> addFileSets = new HashSet<AddFileSet>();

        /// <summary>
        /// Constructor.
        /// </summary>
        private AddFilePool()
        {
        }

        /// <summary>
        /// Implementation of singleton pattern: creates always one instance of the AddFilePool class at first call,
        /// always return the same instance of this pool.
        /// </summary>
        public static AddFilePool Instance
        {
            get
            {
                // The instance is created on the first access to Instance and reused afterwards.
                if (instance == null)
                {
                    instance = new AddFilePool();
                }

                return instance;
            }
        }

        /// <summary>
        /// File all additional files with the type AssemblyType T to the pool.
        /// </summary>
        /// <param name="typ">Assembly type to identify the belonging xml file.</param>
        /// <param name="fileDef">Xml files with that the additional files are described.</param>
        /// <param name="dir">Directory where the AssemblyType T starts searching for additional files.</param>
        public void FillPool(Type typ, AddFileTypeTargetFile[] fileDef, DirectoryInfo dir)
        {
            if (fileDef == null || fileDef.Length == 0)
            {
                return;
            }

            // The lock covers fileList as well as addFileSets, because both are updated together
            // for one type.
            lock (addFileSets)
            {
                HashSet<string> alreadyLoadesFiles;
                bool newType = !this.fileList.TryGetValue(typ, out alreadyLoadesFiles);

                if (newType)
                {
                    alreadyLoadesFiles = new HashSet<string>();
                }

                foreach (AddFileTypeTargetFile addFileTypeTargetFile in fileDef)
                {
                    // Add returns false for an XML name this type has already loaded, so repeated
                    // calls never add the same description twice. A name is marked loaded even
                    // when its file is missing, so later calls do not retry it.
                    if (alreadyLoadesFiles.Add(addFileTypeTargetFile.Name))
                    {
                        // When UseTfs is set, no XML is read from disk. The descriptions come
                        // straight from the File entries already in fileDef.
                        if (!RegKeys.UseTfs)
                        {
                            string fname = dir.ToString() + "\\" + addFileTypeTargetFile.Name;

                            if (File.Exists(fname))
                            {
                                AddFiles files = AddFiles.LoadXML(fname);
                                foreach (AddFilesFile file in files.File)
                                {
                                    addFileSets.Add(new AddFileSet(typ, addFileTypeTargetFile.Name, file, dir));
                                }
                            }
                            else
                            {
                                // The full path of the missing description is recorded so that
                                // FilesNotExisting can report it.
                                AddFiles.filesNotExisting.Add(fname);
                            }
                        }
                        else
                        {
                            foreach (AddFileTypeTargetFileFile fileTFile in addFileTypeTargetFile.File)
                            {
                                AddFilesFile file = new AddFilesFile(fileTFile);
                                addFileSets.Add(new AddFileSet(typ, addFileTypeTargetFile.Name, file, dir));
                            }
                        }
                    }
                }

                // The type's set is stored only after the loop. For a known type, the set taken
                // from fileList was changed in place and needs no second Add.
                if (newType)
                {
                    this.fileList.Add(typ, alreadyLoadesFiles);
                }
            }
        }


        /// <summary>
        /// Get saved additional files.
        /// </summary>
        public HashSet<AddFileSet> AddFileSets
        {
            // This is the live set, not a copy, so later FillPool calls show up in it.
            get { return addFileSets; }
        }

        /// <summary>
        /// If one or more of the files specified in the specified xml files do not exist, their names 
        /// will be reported here at runtime.
        /// </summary>
        static public IReadOnlyList<string> FilesNotExisting
        {
            get
            {
                return AddFiles.FilesNotExisting;
            }
        }

        /// <summary>
        /// If the signature of one or more of the files specified in the specified xml files is corrupt, their 
        /// names will be reported here at runtime.
        /// </summary>
        static public IReadOnlyList<string> FilesSignError
        {
            get
            {
                return AddFiles.FilesSignError;
            }
        }

        /// <summary>
        /// If there were errors with reading the xml file it's name will appear here.
        /// </summary>
        static public IReadOnlyList<string> FilesParseError
        {
            get
            {
                return AddFiles.FilesParseError;
            }
        }

        /// <summary>
        /// Getting the default file extension filter for saving a file of a specific type in filesystem.
        /// </summary>
        /// <param name="type">Type of the file.</param>
        /// <returns>File extension filter.</returns>
        public static string GetDefaultFileExt(FileTypeType type)
        {
            // For example, PDF gives "PDF|*.pdf". A type with an empty extension, such as
            // UNDEFINED, makes Substring(1) throw.
            return GetFileExtension(type).Substring(1).ToUpper() + "|*" + GetFileExtension(type);
        }

        /// <summary>
        /// Getting the file extension that is uses for saving a file of a specific type in filesystem.
        /// </summary>
        /// <param name="type">Type of the file.</param>
        /// <returns>File extension.</returns>
        public static string GetFileExtension(FileTypeType type)
        {
            switch (type)
            {
                case FileTypeType.PDF: return ".pdf";
                case FileTypeType.PNG: return ".png";
                case FileTypeType.STEP: return ".step";
                case FileTypeType.SVG: return ".svg";
                case FileTypeType.XAML: return ".xaml";
                case FileTypeType.ZIP: return ".zip";
                default: return "";
            }
        }

        /// <summary>
        /// Getting the right additional file type for the specified file.
        /// </summary>
        /// <param name="filename">File name of a some additional file.</param>
        /// <returns>Type of the file.</returns>
        public static FileTypeType GetFileType(string filename)
        {
            // A name with no extension gives an empty extension, which stays UNDEFINED. For
            // example, "manual.pdf" gives "PDF".
            String ext = Path.GetExtension(filename).TrimStart('.').ToUpper();
            FileTypeType fileType = FileTypeType.UNDEFINED;

            try
            {
                // Enum.Parse is case-sensitive, so the upper-cased extension must match a member
                // name exactly. An unknown extension throws, and the result stays UNDEFINED.
                fileType = (FileTypeType)Enum.Parse(typeof(FileTypeType), ext);
            }
            catch (Exception)
            {
            }

            // STEP issue: STEP files packed in a ZIP container have the ZIP extension, but should be recognized as STEP
            if ((ext.Equals("ZIP") && Path.GetFileNameWithoutExtension(filename).ToUpper().EndsWith("STP")))
            {

                fileType = FileTypeType.STEP;
            }

            return fileType;
        }

        /// <summary>
        /// Removing all the invalid characters from a string that should be used as the name of a file that will be stored in filesystem.
        /// </summary>
        /// <param name="fname">The string to be converted to a valid file name.</param>
        /// <returns>A valid file name.</returns>
        public static string RemoveInvalidCharsFromFilename(String fname)
        {
            StringBuilder sb = new StringBuilder(fname);

            char[] invalidChars = Path.GetInvalidFileNameChars();

            foreach (char c in invalidChars)
            {
                // Every invalid character becomes '_', so the length never changes. For example,
                // "a:b?c" gives "a_b_c".
                sb = sb.Replace(c, '_');
            }

            return sb.ToString();
        }

        /// <summary>
        /// Getting the file with that id and of that type from the pool.
        /// </summary>
        /// <param name="id">Id of the file.</param>
        /// <param name="dsType">Type of datasheet that is suitable to the file.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <returns>The file found in the pool, or null.</returns>
        public AddFileSet GetFile(String id, DSType dsType, FileTypeType fileType)
        {
            // DatasheetType is a flag set, so a file matches when it shares any bit with dsType,
            // and DSType.All matches any file that has a bit set. If several files match, the one
            // returned depends on the set's enumeration order. Returns null when nothing matches.
            return this.AddFileSets.FirstOrDefault(x => x.FileType == fileType && x.ID == id && (x.DatasheetType & dsType) != 0);
        }

        private IEnumerable<AddFileSet> GetAllFiles(DSType dsType, FileTypeType fileType)
        {
            return this.AddFileSets.Where(x => x.FileType == fileType && (x.DatasheetType & dsType) != 0);
        }

        /// <summary>
        /// Get all pdf additional files.
        /// </summary>
        /// <param name="dsType">Select as which type of datasheets the additional files can be used as.</param>
        /// <returns>PDF type of additional files.</returns>
        public IEnumerable<AddFileSet> GetAllPdfFiles(DSType dsType = DSType.All) { return this.GetAllFiles(dsType, FileTypeType.PDF); }

        /// <summary>
        /// Get a pdf file with the specified id.
        /// </summary>
        /// <param name="id">ID of the file.</param>
        /// <param name="dsType">Select as which datasheets the file can be used as.</param>
        /// <returns>A PDF file found in the pool with the specified ID.</returns>
        public AddFileSet GetPdfFile(String id, DSType dsType = DSType.All) { return this.GetFile(id, dsType, FileTypeType.PDF); }

        /// <summary>
        /// Get all png additional files.
        /// </summary>
        /// <param name="dsType">Select as which type of datasheets the additional files can be used as.</param>
        /// <returns>PNG type of additional files.</returns>
        public IEnumerable<AddFileSet> GetAllPngFiles(DSType dsType = DSType.All) { return this.GetAllFiles(dsType, FileTypeType.PNG); }

        /// <summary>
        /// Get a Png file with the specified id.
        /// </summary>
        /// <param name="id">Id of the file.</param>
        /// <param name="dsType">Select as which type of datasheets the file can be used as.</param>
        /// <returns>A PNG file found in the pool with the specified ID.</returns>
        public AddFileSet GetPngFile(String id, DSType dsType = DSType.All) { return this.GetFile(id, dsType, FileTypeType.PNG); }

        /// <summary>
        /// Get all Step additional files.
        /// </summary>
        /// <param name="dsType">Select as which type of datasheets the additional files can be used as.</param>
        /// <returns>STEP type of additional files.</returns>
        public IEnumerable<AddFileSet> GetAllStepFiles(DSType dsType = DSType.All) { return this.GetAllFiles(dsType, FileTypeType.STEP); }

        /// <summary>
        /// Get a Step file with the specified id.
        /// </summary>
        /// <param name="id">Id of the file.</param>
        /// <param name="dsType">Select as which type of datasheets the file can be used as.</param>
        /// <returns>A STEP file found in the pool with the specified ID.</returns>
        public AddFileSet GetStepFile(String id, DSType dsType = DSType.All) { return this.GetFile(id, dsType, FileTypeType.STEP); }

        /// <summary>
        /// Get all zip additional files.
        /// </summary>
        /// <param name="dsType">Select as which type of datasheets the additional files can be used as.</param>
        /// <returns>ZIP type of additional files.</returns>
        public IEnumerable<AddFileSet> GetAllZipFiles(DSType dsType = DSType.All) { return this.GetAllFiles(dsType, FileTypeType.ZIP); }

        /// <summary>
        /// Get a Zip file with the specified id.
        /// </summary>
        /// <param name="id">Id of the file.</param>
        /// <param name="dsType">Select as which type of datasheets the file can be used as.</param>
        /// <returns>A ZIP file found in the pool with the specified ID.</returns>
        public AddFileSet GetZipFile(String id, DSType dsType = DSType.All) { return this.GetFile(id, dsType, FileTypeType.ZIP); }

        /// <summary>
        /// Get all Xaml additional files.
        /// </summary>
        /// <param name="dsType">Select as which type of datasheets the additional files can be used as</param>
        /// <returns>XAML type of additional files.</returns>
        public IEnumerable<AddFileSet> GetAllXamlFiles(DSType dsType = DSType.All) { return this.GetAllFiles(dsType, FileTypeType.XAML); }

        /// <summary>
        /// Get a Xaml file with the specified id.
        /// </summary>
        /// <param name="id">Id of the file.</param>
        /// <param name="dsType">Select as which type of datasheets the file can be used as.</param>
        /// <returns>A XAML file found in the pool with the specified ID.</returns>
        public AddFileSet GetXamlFile(String id, DSType dsType = DSType.All) { return this.GetFile(id, dsType, FileTypeType.XAML); }

        /// <summary>
        /// Class representing the additional file all necessary attributes taken from the main xml file, as well from the file itself extracted.
        /// </summary>
        public class AddFileSet
        {
            public Dictionary<int, string> titleDict;
            private string filePath;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="dsType">Type of datasheet where this file fits in.</param>
            /// <param name="fName">File name of the xml file.</param>
            /// <param name="file">Description of the additional file.</param>
            /// <param name="dir">DIrectory of the AssemblyType T to which dsType belongs to.</param>
            public AddFileSet(Type dsType, string fName, AddFilesFile file, DirectoryInfo dir)
            {
                // The datasheet kind comes from the assembly type the pool was filled for, not
                // from the file description.
                this.DatasheetType = DSTypeUtil.Convert(dsType);
                this.FileName = fName;
                this.ID = file.ID;
                this.FileType = file.FileType;

                // Without a FileName in the description, filePath stays null, so DataAvailable is
                // false and Data is null.
                if (file.FileName != null)
                {
                    this.filePath = Path.Combine(dir.ToString(), file.FileName);
                }
                else
                {
                    this.filePath = null;
                }

                titleDict = new Dictionary<int, string>();

                if (file.Title != null)
                {
                    int lcid;

                    foreach (NameType title in file.Title)
                    {
                        // A title whose LcId is not a number is filed under en-US (LCID 1033). Two
                        // titles ending on the same LCID make Dictionary.Add throw, and so does a
                        // second unparsable LcId.
                        if (int.TryParse(title.LcId, out lcid))
                        {
                            titleDict.Add(lcid, title.Value);
                        }
                        else
                        {
                            // en-US is the fallback key that GetTitle checks when nothing closer
                            // matches.
                            titleDict.Add(CultureInfo.GetCultureInfo("en-US").LCID, title.Value);
                        }
                    }
                }
            }



            /// <summary>
            /// Type of the assembly type T that the additional files are loaded for.
            /// </summary>
            public DSType DatasheetType { get; private set; }

            /// <summary>
            /// Identifies the file xml file, where the attributes of this additional file are taken from.
            /// </summary>
            public String FileName { get; private set; }

            /// <summary>
            /// File ID.
            /// </summary>
            public String ID { get; private set; }

            /// <summary>
            /// Type of the additional file.
            /// </summary>
            public FileTypeType FileType { get; private set; }

            /// <summary>
            /// File extension of this additional file.
            /// </summary>
            public String FileTypeExtension { get { return AddFilePool.GetFileExtension(this.FileType); } }

            /// <summary>
            /// Default file extension needed by filesystem.
            /// </summary>
            public String DefaultFileExt { get { return AddFilePool.GetDefaultFileExt(this.FileType); } }

            /// <summary>
            /// The byte content of the file.
            /// </summary>
            public byte[] Data { get { return GetData(); } }

            /// <summary>
            /// Flag if the file data is available.
            /// </summary>
            public bool DataAvailable
            {
                get
                {
                    return this.filePath != null && File.Exists(this.filePath);
                }
            }

            /// <summary>
            /// Storing the file in the temporary file.
            /// </summary>
            /// <returns>Path to the temporary file where it was saved in.</returns>
            public String StoreTemporaryFile() { return StoreFile(Path.GetTempPath()); }

            /// <summary>
            /// Storing the file in a filesystem at the specified path and file name.
            /// </summary>
            /// <param name="path">File path where to store this file.</param>
            /// <param name="filename">File name</param>
            /// <returns>Path to the file where it was saved in.</returns>
            public String StoreFile(String path, String filename = null)
            {
                // Data reads, and for ".dat" files inflates, the file again on each access.
                // Without a readable file, "" is returned and nothing is written.
                if (Data == null)
                {
                    return "";
                }

                // The default name is the current-culture title with invalid characters replaced,
                // plus the type's extension. For example, "Motor A/B" with PDF gives "Motor
                // A_B.pdf".
                if (filename == null)
                {
                    filename = AddFilePool.RemoveInvalidCharsFromFilename(this.CurrentCultTitle) + AddFilePool.GetFileExtension(this.FileType);
                }

                String tempFile = Path.Combine(path, filename);

                // If the directory does not exist, nothing is written, but the combined path is
                // still returned.
                if (Directory.Exists(path))
                {
                    File.WriteAllBytes(tempFile, Data);
                }

                return tempFile;
            }

            /// <summary>
            /// Lookup order: the exact LCID; for the invariant culture (127), en-US; then the
            /// current UI-independent CurrentCulture; then en-US; and finally the file ID. For
            /// example, with only a German (1031) title and an en-US current culture, asking for
            /// French returns the ID.
            /// </summary>
            public String GetTitle(CultureInfo cult)
            {
                String title;

                if (titleDict.TryGetValue(cult.LCID, out title))
                {
                    return title;
                }
                else
                {
                    // if invariant culture (127), check if this title is available in en-US
                    if (cult.LCID == 127 && titleDict.TryGetValue(CultureInfo.GetCultureInfo("en-US").LCID, out title))
                    {
                        return title;
                    }
                    if (titleDict.TryGetValue(CultureInfo.CurrentCulture.LCID, out title))
                    {
                        return title;
                    }
                    else
                    {
                        if (titleDict.TryGetValue(CultureInfo.GetCultureInfo("en-US").LCID, out title))
                        {
                            return title;
                        }

                    }
                }

                return this.ID;
            }

            /// <summary>
            /// Title in the current culture.
            /// </summary>
            public string CurrentCultTitle
            {
                get
                {
                    return GetTitle(CultureInfo.CurrentCulture);
                }
            }


            /// <summary>
            /// Loading the byte content of the additional file from file system.
            /// </summary>
            /// <returns>Byte array containing a loaded additional file.</returns>
            private byte[] GetData()
            {
                // Returns null when there is no path or the file is gone, matching DataAvailable.
                if (this.filePath == null || !File.Exists(this.filePath))
                {
                    return null;
                }

                byte[] data = null;

                // Files ending in ".dat" hold raw deflate data with no zlib or gzip header, and
                // are inflated in memory. All other files are returned byte for byte.
                if (filePath.EndsWith(".dat"))
                {
                    using (FileStream inp = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        using (MemoryStream outp = new MemoryStream())
                        {
                            Decompress(inp, outp);
                            data = outp.ToArray();
                        }
                    }
                }
                else
                {
                    data = File.ReadAllBytes(this.filePath);
                }

                return data;

            }

            private static long Decompress(Stream inp, Stream outp)
            {
                byte[] buffer = new byte[1024];
                int len;
                long count = 0;

                // DeflateStream is created without leaveOpen, so disposing it also disposes inp.
                // The caller's using block then disposes inp a second time, which FileStream
                // tolerates.
                using (DeflateStream dstream = new DeflateStream(inp, CompressionMode.Decompress))
                {

                    // Read returns 0 only at the end of the compressed data. Each chunk is at most
                    // 1024 bytes.
                    while ((len = dstream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        outp.Write(buffer, 0, len);
                        count += len;
                    }
                }

                return count;
            }
        }
    }
}
