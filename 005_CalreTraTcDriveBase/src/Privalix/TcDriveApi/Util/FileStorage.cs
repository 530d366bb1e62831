using System.Collections.Generic;
using System.IO;

using Privalix.TcDriveCommon.Culture;
using System.Net;
using System.Globalization;
using static CalreTra.TcDriveBase.Models.FeedbackDict;

#if TC_BUILD_DLL
namespace Privalix.TcDriveApi.Util
#else
namespace CalreTra.TcDriveBase.Util
#endif
{
    public class DocumentationStorage : FileStorage
    {
        public DocumentationStorage() : base(DocFileDef) { }

        public DocumentationStorage(DataTableType[] table) : base(table, DocFileDef) { }

        FileDefinition GetDocTuple(CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            var retVal = GetFileDefinition(cult.LCID);
            if (retVal == null)
            {
                retVal = GetFileDefinition(CultureInfo.InvariantCulture.LCID);
            }
            return retVal;
        }

        public string GetLink(CultureInfo cult = null)
        {
            var tuple = GetDocTuple(cult);
            if (tuple != null)
                return tuple.URL;
            return null;
        }

        public string GetDocID(CultureInfo cult = null)
        {
            var tuple = GetDocTuple(cult);
            if (tuple != null)
                return tuple.FileID;
            return null;
        }

        public string StoreFile(string filename, DSType dsType, CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            return StoreFile(cult.LCID, filename, dsType);
        }

        public string StoreFileToDirectory(string dir, DSType dsType, CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            return StoreFileToDirectory(cult.LCID, dir, dsType);
        }
    }

    public abstract class FileStorage
    {
        public const FileTypeType StepFileDef = FileTypeType.STEP;
        public const FileTypeType DocFileDef = FileTypeType.PDF;

        public FileStorage(FileTypeType fType)
        {
            FileType = fType;
        }
        public FileStorage(DataTableType[] table, FileTypeType fType) : this(fType)
        {
            if (table == null || table.Length != 3 || table[0].item == null
                || table[0].item.Length == 0)
                return;

            int[] lcid = table[0].itemAsInt;
            if ((table[1].item != null && lcid.Length != table[1].item.Length)
                || ((table[2].item != null && lcid.Length != table[2].item.Length))
                || (table[1].item == null && table[2].item == null))
            {
                return;
            }

            Storage = new Dictionary<int, FileDefinition>();
            for (int i = 0; i < lcid.Length; i++)
            {
                string url = null;
                string fileID = null;
                if (table[1].item != null)
                    url = table[1].item[i];
                if (table[2].item != null)
                    fileID = table[2].item[i];
                Storage.Add(lcid[i], new FileDefinition(url, fileID));
            }
        }

        protected FileTypeType FileType
        {
            get;
            private set;
        }

        protected Dictionary<int, FileDefinition> Storage
        {
            get;
            private set;
        }

        public bool HasItems
        {
            get
            {
                return Storage != null && Storage.Count >= 1;
            }
        }

        protected FileDefinition GetFileDefinition(int idx)
        {
            if (Storage == null)
                return null;
            FileDefinition fileDefinition = null;
            Storage.TryGetValue(idx, out fileDefinition);
            return fileDefinition;
        }

        protected string StoreFile(int idx, string filename, DSType dsType)
        {
            return GetFileDefinition(idx)?.StoreFile(filename, dsType, FileType);
        }

        protected string StoreFileToDirectory(int idx, string directory, DSType dsType)
        {
            var tuple = GetFileDefinition(idx);
            return tuple?.StoreFileToDirectory(directory, dsType, FileType);
        }

        public static string StoreFile(string url, string fileID, string filename, DSType dsType, FileTypeType fType)
        {
            FileDefinition tmp = new FileDefinition(url, fileID);
            return tmp.StoreFile(filename, dsType, fType);
        }
        public static string StoreFileToDirectory(string url, string fileID, string dir, DSType dsType, FileTypeType fType)
        {
            FileDefinition tmp = new FileDefinition(url, fileID);
            return tmp.StoreFileToDirectory(dir, dsType, fType);
        }

        protected class FileDefinition
        {
            public FileDefinition()
            {
            }

            public FileDefinition(string url, string id)
            {
                FileID = id;
                URL = url != null ? url.Replace("http:", "https:") : null;
            }

            public string FileID
            {
                get;
                private set;
            }

            public string URL
            {
                get;
                private set;
            }

            public string GetFilename()
            {
                string fname = null;
                if (!string.IsNullOrEmpty(FileID))
                {
                    fname = FileID;
                }
                if (!string.IsNullOrEmpty(URL))
                {
                    fname = URL;
                }
                if (fname != null)
                {
                    fname = Path.GetFileName(fname);
                }
                return fname;
            }

            public string StoreFileToDirectory(string directory, DSType dsType, FileTypeType fType)
            {
                string fname = GetFilename();
                if (fname == null)
                    return null;
                fname = Path.Combine(directory, fname);
                return StoreFile(fname, dsType, fType);
            }

            public string StoreFile(string filename, DSType dsType, FileTypeType FileType)
            {
                if (Directory.Exists(filename))
                {
                    return filename;
                }
                if (!string.IsNullOrEmpty(FileID))
                {
                    AddFilePool.AddFileSet file = null;
                    foreach (FileTypeType val in System.Enum.GetValues(typeof(FileTypeType)))
                    {
                        if (FileType.HasFlag(val))
                        {
                            file = AddFilePool.Instance.GetFile(FileID, dsType, FileType);
                            break;
                        }
                    }
                    if (file != null)
                    {
                        file.StoreFile(Path.GetDirectoryName(Path.GetFullPath(filename)), Path.GetFileName(filename));
                        return filename;
                    }
                }
                if (!string.IsNullOrEmpty(URL))
                {
                    using (var wc = new WebClient())
                    {
                        {
                            try
                            {
                                ServicePointManager.Expect100Continue = true;
                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                wc.Headers.Add(HttpRequestHeader.UserAgent, "Other");
                                wc.DownloadFile(URL, filename);
                                return filename;
                            }
                            catch (System.Exception)
                            {
                                return null;
                            }
                        }
                    }
                }
                return null;
            }
        }
    }
}
