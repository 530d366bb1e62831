namespace CalreTra.TcDriveBase
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class AddFiles
    {
        private AddFilesFile[] fileField;

        private SignatureType signatureField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("File")]
        public AddFilesFile[] File
        {
            get
            {
                return this.fileField;
            }
            set
            {
                this.fileField = value;
            }
        }

        /// <remarks/>
        public SignatureType Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
            }
        }

            public static AddFiles LoadXML(string filename)
    {
        var result = new AddFiles();
        if (!Pool<GearboxesDataSheet, GearboxPool>.CheckSignature(filename))
        {
            filesWithSignErrors.Add(filename);
            return result;
        }
        System.Xml.XmlReader xmlReader = null;
        try
        {
            var xmlSettings = new System.Xml.XmlReaderSettings();
            xmlSettings.IgnoreComments = true;
            xmlSettings.IgnoreProcessingInstructions = true;
            xmlSettings.IgnoreWhitespace = true;
            xmlReader = System.Xml.XmlReader.Create(filename, xmlSettings);
            var ser = new System.Xml.Serialization.XmlSerializer(typeof(AddFiles));
            result = (AddFiles)ser.Deserialize(xmlReader);
        }
        catch (System.Exception)
        {
            filesWithParseErrors.Add(filename);
        }
        finally
        {
            if (xmlReader != null)
                xmlReader.Close();
            }
            return result;
        }

        internal static System.Collections.Generic.List<string> filesNotExisting = new System.Collections.Generic.List<string>();

        private static System.Collections.Generic.List<string> filesWithSignErrors = new System.Collections.Generic.List<string>();

        private static System.Collections.Generic.List<string> filesWithParseErrors = new System.Collections.Generic.List<string>();

        public static System.Collections.Generic.IReadOnlyList<string> FilesNotExisting
        {
            get
            {
                return filesNotExisting;
            }
        }

        public static System.Collections.Generic.IReadOnlyList<string> FilesSignError
        {
            get
            {
                return filesWithSignErrors;
            }
        }

        public static System.Collections.Generic.IReadOnlyList<string> FilesParseError
        {
            get
            {
                return filesWithParseErrors;
            }
        }
        
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AddFilesFile
    {
        private string idField;

        private NameType[] titleField;

        private FileTypeType fileTypeField;

        private string fileNameField;

        /// <remarks/>
        public string ID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Title")]
        public NameType[] Title
        {
            get
            {
                return this.titleField;
            }
            set
            {
                this.titleField = value;
            }
        }

        /// <remarks/>
        public FileTypeType FileType
        {
            get
            {
                return this.fileTypeField;
            }
            set
            {
                this.fileTypeField = value;
            }
        }

        /// <remarks/>
        public string FileName
        {
            get
            {
                return this.fileNameField;
            }
            set
            {
                this.fileNameField = value;
            }
        }
        public AddFilesFile()
        {
        }

        public AddFilesFile(AddFileTypeTargetFileFile f)
        {
            ID = f.ID;
            int len = f.Title.Length;
            Title = new NameType[len];
            for (int i=0;i<len;++i)
            {
                Title[i] = new NameType(f.Title[i]);
            }
            FileType = AddFilePool.GetFileType(f.SourceFile);
            FileName = null;
            var searchAndReplace = new System.Collections.Generic.List< System.Tuple<string, string>>();

            string s = RegKeys.AddFilesCacheDataPath;
            if (s != null)
            {   //if cachedata is used to store the additional files we have to propose this additional path
                searchAndReplace.Add(new System.Tuple<string,string>("$LOCAL_NETWORK$",s+"\\LocalNet"));

            }
            s = RegKeys.AddFilesLocalNetworkPath;
            if (s!=null)
            {
                searchAndReplace.Add(new System.Tuple<string,string>("$LOCAL_NETWORK$",s));
            }
            foreach(var sr in searchAndReplace)
            {
                s=f.SourceFile.Replace(sr.Item1, sr.Item2);
                if (System.IO.File.Exists(s))
                {
                    FileName = s;
                            return;
                }
            }
        }
    }

}
