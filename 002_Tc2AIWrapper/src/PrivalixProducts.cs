using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Linq;
using System.Linq;

using System.Windows.Forms;

using Tc2AIWrapper.EtherCAT;
using Tc2AIWrapper;

using CalreTra.TcBaseData;
using System.Text.RegularExpressions;

namespace Tc2AIWrapper
{
    /// <summary>
    /// Serializable and the Xml attributes below let XmlSerializer write the public state (version
    /// stamp, CheckFiles, LatestEtherCATList) to the cache file and read it back.
    /// </summary>
    [Serializable]
    public class PrivalixProducts
    {

        public const string EtherCAT_TYPE = "ETHERCAT";

        /// <summary>
        /// Stamped with the executing assembly's version just before saving; _LoadPrivalixProducts
        /// rejects a cache whose stamp differs from the running assembly's.
        /// </summary>
        [XmlAttribute]
        public string TcEcadImportVersion;

        //having to convert product code to string
        //ty<0007, 0008, 0009>[x1 x2 x3 d1 d2 d3]
        const uint nMask_ty = 0x0F;
        /// <summary>
        /// Bit masks over the packed product code and revision number. Counting bits from 0, this
        /// one covers bits 0–5 and the following ones cover bits 6–15, 4–9, 10–15, 0–15, 16–31,
        /// 16–21 and 22–31. The low four bits of a product code select the layout, and each layout
        /// reads its fields through a different subset of these masks.
        /// </summary>
        const uint nMask_1_to_6 = 0x3F;
        const uint nMask_7_to_16 = 0xFFC0;
        const uint nMask_5_to_10 = 0x03F0;
        const uint nMask_11_to_16 = 0xFC00;
        const uint nMask_1_to_16 = 0xFFFF;
        const uint nMask_17_to_32 = 0xFFFF0000;
        const uint nMask_17_to_22 = 0x003F0000;
        const uint nMask_22_to_32 = 0xFFC00000;

        /// <summary>
        /// Empty until the first call of GetTcEcadImportAppDataPath, which then keeps the resolved
        /// folder for all later calls.
        /// </summary>
        string appPath = "";
        /// <summary>
        /// Returns the application-data subfolder used for the cache and creates it if absent. If
        /// creation throws IOException, the bare ApplicationData folder is used instead and the
        /// cache lands there; other exception types are not caught and reach the caller.
        /// </summary>
        public string GetTcEcadImportAppDataPath()
        {
            if (appPath == "")
            {
                appPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Privalix\TcEcadImport";
                var di = new DirectoryInfo(appPath);
                if (!di.Exists)
                {
                    try
                    {
                        di.Create();

                    }
                    catch (IOException)
                    {
                        appPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    }
                }
            }
            return appPath;
        }

        //Profibus
        Dictionary<string, string> ht = new Dictionary<string, string>();
        /// <summary>
        /// Filled lazily by GetEtherCATPath.
        /// </summary>
        string etherCATPath = "";

        /// <summary>
        /// Finds the description file for a Profibus product name: first an exact key in ht, then
        /// the first key, in dictionary enumeration order, that IsProduct accepts for the name,
        /// else an empty string.
        /// </summary>
        public string GetProfibusBoxGsdFullpath(string productName)
        {
            // Fills ht only on the first call; later calls reuse the map, so description files
            // added afterwards are not seen by this instance.
            GetTwinCATProfibusModuleNames();

            //long address vs short productName

            if (ht.Keys.Contains(productName))
            {
                return ht[productName];
            }

            foreach (string modelName in ht.Keys)
            {
                if (IsProduct(modelName, productName))
                {
                    return ht[modelName];
                }
            }
            return "";

        }


        /// <summary>
        /// Decides whether productName begins with modelName, comparing case-insensitively position
        /// by position over the model name's length, so a longer product name such as AB1234-0010
        /// still matches model AB1234. In wildcard mode each 'X' in the model name matches any
        /// character. Names starting with IL always use wildcard mode; for other names it is on
        /// only when the model's first 'X' lies after its first digit. For example, model AB12X0
        /// (digit at 2, X at 4) matches AB1230, while in XY1200 the X at 0 comes first and is
        /// compared literally.
        /// </summary>
        bool IsProduct(string modelName, string productName)
        {

            //IL2308
            bool IsIL = productName.ToUpper().StartsWith("IL");

            if (IsIL == false)
            {
                //XXX-DDDD-XXX
                //-->convert productName
                //XXXX-DDDD-XXX

                int indexOfModelName_D_OPT = -1;
                int indexOfProductName_X = -1;
                // One pass records the positions of the first digit and the first 'X' (either
                // case) in the model name; -1 means not found.
                for (int i = 0; i < modelName.Length; i++)
                {
                    if ((indexOfModelName_D_OPT == -1) && (Char.IsNumber(modelName[i])))
                    {
                        indexOfModelName_D_OPT = i;
                    }

                    if (indexOfProductName_X == -1)
                    {
                        if (modelName[i].ToString().ToUpper() == "X")
                        {
                            indexOfProductName_X = i;
                        }
                    }
                }
                // With no digit in the model the digit index stays -1, so any 'X' turns wildcard
                // mode on; with no 'X' it stays off.
                IsIL = (indexOfProductName_X == -1) ? false : (indexOfProductName_X > indexOfModelName_D_OPT);
            }

            // A model name longer than the product name can never match.
            if (modelName.Length <= productName.Length)
            {
                for (int i = 0; i < modelName.Length; i++)
                {
                    if (IsIL)
                    {
                        if (modelName[i].ToString().ToUpper() == "X")
                        {
                            continue;
                        }
                    }
                    if (modelName[i].ToString().ToUpper() != productName[i].ToString().ToUpper()) return false;
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// Builds ht once per instance, mapping each model name to the path of the *.gs* file under
        /// the install path's Io\Profibus folder that declares it. Only the first Model_Name line
        /// of each file is used, and when two files declare the same name, the file listed first by
        /// Directory.GetFiles keeps it.
        /// </summary>
        void GetTwinCATProfibusModuleNames()
        {
            if (ht.Count == 0)
            {
                // The Io\Profibus folder must exist; Directory.GetFiles throws if it does not.
                string[] searchFilePath = Directory.GetFiles(TcRegistry.Tc2InstallPath + @"\Io\Profibus", "*.gs*");
                for (int i = 0; i < searchFilePath.Length; i++)
                {
                    StreamReader sr1 = new StreamReader(searchFilePath[i]);
                    string sLine = "";
                    while ((sLine = sr1.ReadLine()) != null)
                    {
                        if (sLine.StartsWith("Model_Name"))
                        {
                            // Strips the keyword, the one separator character after it and the
                            // surrounding blanks: Model_Name = "AB1234" becomes "AB1234", whose
                            // split on quotes yields an empty string, AB1234 and an empty string,
                            // so sb[1] is the quoted text.
                            string modelName = sLine.Remove(0, "Model_Name".Length).Trim().Remove(0, 1).Trim();
                            var sb = modelName.Split('\"');
                            // Empty names and names already present are skipped.
                            if ((sb[1] != "") && (!ht.Keys.Contains(sb[1])))
                            {
                                ht.Add(sb[1], searchFilePath[i]);
                            }
                            // Stops reading this file after its first Model_Name line.
                            break;
                        }
                    }
                    sr1.Close();
                }
            }
        }

        /// <summary>
        /// Derives the EtherCAT description folder from the install path once and caches it.
        /// </summary>
        public string GetEtherCATPath()
        {
            if (etherCATPath == "")
            {
                etherCATPath = TcRegistry.Tc2InstallPath + @"\Io\EtherCAT";
            }
            return etherCATPath;
        }

        /// <summary>
        /// Static, so the device files are loaded at most once per process even if more than one
        /// PrivalixProducts is created; any later instance starts with empty lists.
        /// </summary>
        static bool _isloaded = false;

        /// <summary>
        /// Path and timestamp of every *.xml file seen in the EtherCAT folder at load time, the
        /// exception file included; _CompareFiles checks the folder against this list to decide
        /// whether the cache is current.
        /// </summary>
        [XmlArrayItem("File", IsNullable = false)]
        public List<CheckFile> CheckFiles = new List<CheckFile>();

        /// <summary>
        /// A file with this name is recorded in CheckFiles but never parsed as a device
        /// description.
        /// </summary>
        readonly String etherCATexceptionXmlFileName = @"Privalix EtherCAT Terminals.xml";
        /// <summary>
        /// All parsed boxes, every revision included; filled only when the device files are read,
        /// not when the cache is adopted.
        /// </summary>
        List<EtherCATBox> etherCatBoxList = new List<EtherCATBox>();
        /// <summary>
        /// The reduced list built by SetLatestEtherCATBoxList or taken from the cache; every lookup
        /// method searches this list.
        /// </summary>
        List<EtherCATBox> latestEtherCATList = new List<EtherCATBox>();

        static PrivalixProducts instance = null;
        readonly String PrivalixProductsFileName = @"PrivalixProducts.xml";

        /// <summary>
        /// Created by the first read; every caller then shares this one instance and its catalogue.
        /// </summary>
        public static PrivalixProducts Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PrivalixProducts();
                }
                return instance;
            }
        }

        /// <summary>
        /// Runs the load only while the static flag is clear, so only the first instance pays for
        /// scanning the files.
        /// </summary>
        private PrivalixProducts()
        {
            if (!_isloaded)
            {
                _LoadAllEtherCATBox();
            }
        }
        /// <summary>
        /// Fills the catalogue either from the cache or from the device files. A fresh parse
        /// happens only when the EtherCAT folder exists; if the folder is missing and the cache is
        /// unusable, the lists stay empty and nothing is saved.
        /// </summary>
        void _LoadAllEtherCATBox()
        {

            // Set before anything is read, so that any PrivalixProducts built while deserializing
            // the cache does not start a second load.
            _isloaded = true;
            etherCatBoxList.Clear();
            latestEtherCATList.Clear();
            CheckFiles.Clear();

            // The device XML files are parsed only when the cached PrivalixProducts.xml is
            // missing, stamped with another version, or out of step with the folder.
            if (!_LoadPrivalixProducts())
            {

                DirectoryInfo di = new DirectoryInfo(GetEtherCATPath());
                if (di.Exists)
                {
                    // Every *.xml file is recorded, so the count later compared by _CompareFiles
                    // equals the folder's file count.
                    foreach (FileInfo fi in di.GetFiles("*.xml"))
                    {
                        CheckFiles.Add(new CheckFile(fi.FullName, fi.LastWriteTime.ToString()));

                        if (fi.Name != etherCATexceptionXmlFileName)
                        {
                            int vendorId = 0;
                            // Vendor/Id is read from the root element; the value is parsed with
                            // ParseHexDecStringToInt and stays 0 when empty.
                            XDocument xdoc = XDocument.Load(fi.FullName);
                            string vid = xdoc.Root.Element("Vendor").Element("Id").Value;
                            if ((vid != null) && (vid != ""))
                            {
                                vendorId = vid.ParseHexDecStringToInt();
                            }

                            if (IsEtherCATInfoSchema(xdoc))
                            {
                                IEnumerable<XElement> q = xdoc.Root.Element("Descriptions").Element("Devices").Elements("Device");
                                foreach (XElement node in q)
                                {
                                    EtherCATBox ebox = new EtherCATBox();
                                    // Each box reads its own Device node; the vendor id comes from
                                    // the file, so all boxes of one file share it.
                                    ebox.ReadXml(xdoc, node);
                                    ebox.VendorId = vendorId;

                                    etherCatBoxList.Add(ebox);
                                }
                            }
                        }
                    }
                    // Reduces etherCatBoxList to the latest boxes; this call also writes the
                    // cache.
                    SetLatestEtherCATBoxList();
                }
            }


        }

        /// <summary>
        /// Read-only property exposing the same list instance; XmlSerializer writes it as Device
        /// elements and, when reading, fills the existing list instead of replacing it.
        /// </summary>
        [XmlArrayItem("Device", IsNullable = false)]
        public List<EtherCATBox> LatestEtherCATList
        {
            get
            {
                return latestEtherCATList;
            }
        }

        /// <summary>
        /// Groups etherCatBoxList by product code, or by Type.Text when the product code is 0, and
        /// orders each group highest revision first. It drops every box whose revision appears as a
        /// HideType revision on another box of the group, handing that box's hide types and, when
        /// needed, its ports to the hiding box; the survivors form latestEtherCATList. Each
        /// surviving HideType then gets any missing product code, revision or product-revision text
        /// filled in, and the result is saved as the new cache.
        /// </summary>
        void SetLatestEtherCATBoxList()
        {
            latestEtherCATList.Clear();

            // Works on a copy, so groups can be removed as they are handled while etherCatBoxList
            // stays intact.
            List<EtherCATBox> list1 = etherCatBoxList.ToList();
            // list1[0] always belongs to its own group, so every pass removes at least one box and
            // the loop ends.
            while (list1.Count > 0)
            {
                int productCode = list1[0].Type.ProductCode;

                IOrderedEnumerable<EtherCATBox> sorted = null;
                if (productCode != 0)
                {
                    // Example: boxes with product code 0x1234 and revisions 1, 3 and 2 form one
                    // group ordered 3, 2, 1.
                    sorted = list1.Where(p => p.Type.ProductCode == productCode).OrderByDescending(p => p.Type.RevisionNo);
                }
                else
                {
                    string type = list1[0].Type.Text;
                    // Boxes without a product code are grouped by exact Type.Text.
                    sorted = list1.Where(p => p.Type.Text == type).OrderByDescending(p => p.Type.RevisionNo);
                }

                if ((sorted != null) && (sorted.Count() > 0))
                {
                    List<EtherCATBox> sortedList = sorted.ToList();
                    // i advances only when the current box stays; after a removal the next box has
                    // shifted into position i.
                    for (int i = 0; i < sortedList.Count; )
                    {
                        EtherCATBox ebox = sortedList[i];
                        int revisionNo = ebox.Type.RevisionNo;
                        bool bMove = false;
                        // Looks for another box in the group that lists this box's revision among
                        // its HideTypes. Example: if revision 3 lists a HideType with revision 2,
                        // box 2 is merged into box 3 and removed.
                        foreach (EtherCATBox nextBox in sortedList)
                        {
                            if (nextBox != ebox)
                            {
                                foreach (HideTypeType htypeNext in nextBox.HideTypes)
                                {
                                    if (htypeNext.RevisionNo == revisionNo)
                                    {
                                        // The hiding box inherits the hidden box's own hide types,
                                        // so chains collapse. If 3 hides 2 and 2 hides 1, box 3
                                        // takes 2's entries, and box 1 then finds revision 1 among
                                        // box 3's hide types and is merged too.
                                        nextBox.HideTypes.AddRange(ebox.HideTypes);

                                        // Ports are copied only when the hiding box has none of
                                        // its own and the hidden box has some.
                                        if ((nextBox.IsPortInfoSet == false) && (ebox.IsPortInfoSet == true))
                                        {
                                            nextBox.Ports = ebox.Ports;
                                        }

                                        sortedList.Remove(ebox);
                                        // Leaves both loops right after the removal, so neither
                                        // enumeration continues over a list that has just changed.
                                        bMove = true; break;
                                    }
                                }
                                if (bMove == true)
                                {
                                    break;
                                }
                            }
                        }

                        if (bMove == false)
                        {
                            i++;
                        }
                    }


                    latestEtherCATList.AddRange(sortedList);
                }
                //Remove All Older file..

                foreach (EtherCATBox ebox in sorted)
                {
                    // OrderByDescending buffers its source when enumerated, so removing the group
                    // from list1 does not disturb this loop. Folded boxes are removed here as
                    // well, because sorted still yields the whole group.
                    list1.Remove(ebox);
                }


            }

            // A second pass over the survivors completes each HideType from its owner box.
            foreach (EtherCATBox en in latestEtherCATList)
            {
                foreach (HideTypeType ht in en.HideTypes)
                {
                    // A HideType without a product code takes the owner's.
                    if (ht.ProductCode == 0)
                    {
                        ht.ProductCode = en.Type.ProductCode;
                    }

                    // A missing revision number is recovered from the ProductRevision text through
                    // ConvertStringToProductCode with the owner's vendor id. Only the revision
                    // part is used, and a failed parse leaves it 0.
                    if ((ht.RevisionNo == 0) && (ht.ProductRevision != ""))
                    {
                        long prodCode;
                        long revNo;
                        if (ConvertStringToProductCode(en.VendorId, ht.ProductRevision, out prodCode, out revNo))
                        {
                            ht.RevisionNo = (int)revNo;
                        }
                    }

                    // A missing ProductRevision text is generated from the numbers; for vendors
                    // other than 2, ConvertProductCodeToString returns an empty string, so the
                    // field stays empty.
                    if (ht.ProductRevision == "")
                    {
                        ht.ProductRevision = ConvertProductCodeToString(ht.ProductCode, ht.RevisionNo, 0, en.VendorId);
                    }

                }
            }

            // Saves on every rebuild, so the next start can skip parsing.
            _SavePrivalixProducts();
        }

        /// <summary>
        /// Tries to adopt the cache, which is used only when the file exists, its version stamp
        /// equals the running assembly's version and _CompareFiles finds the EtherCAT folder
        /// unchanged. On success, CheckFiles and latestEtherCATList are taken from the deserialized
        /// object and true is returned. Otherwise this instance is left as it was, and false makes
        /// the caller parse the device files.
        /// </summary>
        private bool _LoadPrivalixProducts()
        {
            bool bIsLoaded = false;

            string filePath = GetTcEcadImportAppDataPath() + "\\" + PrivalixProductsFileName;
            if (File.Exists(filePath))
            {
                XmlSerializer serializer = new XmlSerializer(GetType());
                XmlReaderSettings xrs = new XmlReaderSettings();
                xrs.IgnoreComments = true;
                xrs.IgnoreProcessingInstructions = true;
                xrs.IgnoreWhitespace = true;
                XmlReader xw = XmlReader.Create(filePath, xrs);

                PrivalixProducts p = (PrivalixProducts)serializer.Deserialize(xw);

                // The version strings must be equal, so any change of the assembly version
                // invalidates the cache.
                bIsLoaded = (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() == p.TcEcadImportVersion);
                if (bIsLoaded)
                {
                    bIsLoaded = _CompareFiles(p.CheckFiles);
                    if (bIsLoaded)
                    {
                        this.CheckFiles = p.CheckFiles;
                        this.latestEtherCATList = p.latestEtherCATList;
                    }
                }

                xw.Close();
            }

            return bIsLoaded;
        }

        /// <summary>
        /// The cache counts as current when the number of *.xml files equals the number of entries
        /// and every entry still matches a file's path and timestamp.
        /// </summary>
        private bool _CompareFiles(List<CheckFile> list)
        {
            // When the EtherCAT folder does not exist, the cache is accepted as it is.
            DirectoryInfo di = new DirectoryInfo(GetEtherCATPath());
            if (di.Exists)
            {
                FileInfo[] fileInfos = di.GetFiles("*.xml");
                // A file added or deleted changes the count and rejects the cache at once.
                if (fileInfos.Length != list.Count) return false;

                // Pairs every entry with every file that has the same full path and the same
                // LastWriteTime text. Paths in one folder are unique, so a match count equal to
                // the entry count means every entry found its file unchanged. Example: three
                // entries with one file touched since gives two pairs, so the cache is stale.
                var selected = from c in list from fileInfo in fileInfos where c.Path == fileInfo.FullName && c.Modified == fileInfo.LastWriteTime.ToString() select new
                {
                    c,
                    fileInfo
                };

                if (selected.Count() != list.Count)
                {
                    return false;
                }

                // With an empty folder and an empty list, both counts above are 0 and this check
                // returns false, so an empty cache is never accepted for an existing folder.
                if (selected.Where(s => s.c.Modified == s.fileInfo.LastWriteTime.ToString()).Count() == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One cache entry: a file's full path and its last-write time as text. Timestamps are
        /// compared as DateTime.ToString() output, which follows the current culture, so a change
        /// of culture settings also makes every entry look modified.
        /// </summary>
        public class CheckFile
        {
            [XmlAttribute]
            public string Path = "";

            [XmlAttribute]
            public string Modified = "";

            /// <summary>
            /// Parameterless constructor used by XmlSerializer when reading entries back.
            /// </summary>
            public CheckFile() { }
            public CheckFile(string path, string modified) { this.Path = path; this.Modified = modified; }
        }

        /// <summary>
        /// Writes this instance to PrivalixProducts.xml in the application-data folder, replacing
        /// any earlier file. The name is written out here rather than taken from
        /// PrivalixProductsFileName, so the two must stay equal for the load to find the file. Any
        /// failure is shown in a message box and swallowed, and the catalogue in memory stays
        /// usable.
        /// </summary>
        private void _SavePrivalixProducts()
        {

            try
            {
                // The stamp must be set before serializing, so that the next _LoadPrivalixProducts
                // sees an equal version.
                this.TcEcadImportVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

                string filePath = GetTcEcadImportAppDataPath() + "\\PrivalixProducts.xml";
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                TextWriter textWriter = new StreamWriter(filePath);
                XmlSerializer serializer = new XmlSerializer(this.GetType());
                serializer.Serialize(textWriter, this);
                textWriter.Close();
            }
            catch (Exception excep)
            {
                System.Windows.Forms.MessageBox.Show(excep.ToString());
            }


        }

        /// <summary>
        /// Returns true for any document, so no device file is filtered out by schema.
        /// </summary>
        private bool IsEtherCATInfoSchema(XDocument xdoc)
        {
            return true;
        }

        //-----------------------------------------------------
        #region product code to string..

        const string nTyMatchPatternXXDDD = @"^[a-zA-Z]{2}\d{4}$";
        /// <summary>
        /// String layouts accepted for vendor 2, keyed in nTyMatchPatternDict by the layout number
        /// that ends up in the low four bits of the product code. A string such as AB1234-5678-9012
        /// fits both layout 2 and layout 5 because \w also matches digits;
        /// ConvertStringToProductCode takes the first match it enumerates.
        /// </summary>
        const string nTyMatchPatternXXDDDDDD = @"^[a-zA-Z]{2}\d{4}-\d{4}$";
        const string nTyMatchPatternXXDDDDDDDDD = @"^[a-zA-Z]{2}\d{4}-\d{4}-\d{4}$";
        const string nTyMatchPatternXXDXDD = @"^[a-zA-Z]{2}\d{4}-[a-zA-Z]\d{3}$";
        const string nTyMatchPatternXXDXDDDD = @"^[a-zA-Z]{2}\d{4}-[a-zA-Z]\d{3}-\d{4}$";
        const string nTyMatchPatternXXDDXD = @"^[a-zA-Z]{2}\d{4}-\d{4}-\w{1}\d{3}$";
        const string nTyMatchPatternXXDXDXD = @"^[a-zA-Z]{2}\d{4}-[a-zA-Z]\d{3}-[a-zA-Z]\d{3}$";
        const string nTyMatchPatternXXXDQDQD = @"^[A-Z]{3}\d{4}$";
        const string nTyMatchPatternXXXDQDQDDQDQD = @"^[A-Z]{3}\d{4}-\w{1}\d{3}$";
        const string nTyMatchPatternXXXDQDQDDQDQDDQDQD = @"^[A-Z]{3}\d{4}-\w{1}\d{3}-\w{1}\d{3}$";

        /// <summary>
        /// Maps each layout number to its pattern; ConvertStringToProductCode enumerates it to
        /// classify a string.
        /// </summary>
        static Dictionary<ushort, string> nTyMatchPatternDict = new Dictionary<ushort, string>()
    {
        {0x00 , nTyMatchPatternXXDDD},
        {0x01 , nTyMatchPatternXXDDDDDD},
        {0x02 , nTyMatchPatternXXDDDDDDDDD},
        {0x03 , nTyMatchPatternXXDXDD},
        {0x04 , nTyMatchPatternXXDXDDDD},
        {0x05 , nTyMatchPatternXXDDXD},
        {0x06 , nTyMatchPatternXXDXDXD},
        {0x07 , nTyMatchPatternXXXDQDQD},
        {0x08 , nTyMatchPatternXXXDQDQDDQDQD},
        {0x09 , nTyMatchPatternXXXDQDQDDQDQDDQDQD}
    };

        /// <summary>
        /// The UTF-16 code of '@' (64 on a little-endian machine), so letters are stored as
        /// offsets: 'A' becomes 1 and 'Z' 26, and a stored 0 prints as '@' or, for the optional
        /// first letter, is left out.
        /// </summary>
        static ushort nPC_CHAR_START = BitConverter.ToUInt16(Encoding.Unicode.GetBytes("@"), 0);
        //---------------------------------------------------
        internal bool ContainsEtherCATBox(string typeStr)
        {

            //ProductRevision
            var result = from ebox in latestEtherCATList
                         where (ebox.Type.ProductRevision == typeStr) || (from child in ebox.HideTypes where child.ProductRevision == typeStr select child).Count() > 0
                         select ebox;

            // True when some latest box, or one of its hide types, has exactly this
            // ProductRevision text. Otherwise the text is parsed by GetProductCodeFromString, and
            // a box must then match vendor, product code and its own revision; unlike
            // LookupLatestEtherCATBox, this numeric check ignores hide-type revisions.
            if (result.Count() > 0)
            {
                return true;
            }
            else
            {
                long vendorCode, prodCode, revNo;
                if (GetProductCodeFromString(typeStr, out vendorCode, out prodCode, out revNo))
                {
                    return (from ebox in latestEtherCATList where ebox.VendorId == vendorCode && ebox.Type.ProductCode == prodCode && ebox.Type.RevisionNo == revNo select ebox).Count() > 0;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Finds the box for a type string: first a case-insensitive match on Type.Text, then, if
        /// the string parses, the first box whose product code matches and whose revision or any
        /// hide-type revision equals the parsed one. A box without a product code matches when the
        /// string starts with its Type.Text, e.g. AB1234-0010 against ab1234, but this check is
        /// reached only when the string also parses. Returns null when nothing fits.
        /// </summary>
        internal EtherCATBox LookupLatestEtherCATBox(string prodRevStr)
        {
            foreach (EtherCATBox ebox in this.latestEtherCATList)
            {
                if (prodRevStr.ToUpper() == ebox.Type.Text.ToUpper())
                {
                    return ebox;
                }
            }

            long vendorCode, prodCode, revNo;
            if (GetProductCodeFromString(prodRevStr, out vendorCode, out prodCode, out revNo))
            {
                foreach (EtherCATBox ebox in this.latestEtherCATList)
                {
                    if(ebox.Type.ProductCode != 0)
                    {
                        if (ebox.Type.ProductCode == prodCode)
                        {
                            if (ebox.Type.RevisionNo == revNo) return ebox;

                            foreach(var htype in ebox.HideTypes)
                            {
                                if (htype.RevisionNo == revNo) return ebox;
                            }
                        }

                    }
                    else
                    {
                        if (prodRevStr.ToUpper().StartsWith(ebox.Type.Text.ToUpper()))
                        {
                            return ebox;
                        }

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// convert product code from string to productrevision(x-uint32)
        /// vendId	nTyMatchPatternDictIdx	nty	bits
        /// XXDDD	0	0	XX,D[16],C[2]
        /// XXDDDDDD	1	1	XX,D[16],C[2],D[16]
        /// XXDDDDDDDDD	2	2	XX,D[16],C[2],D[16],D[16]
        /// XXDXDD	3	3	XX,D[16],L[1],D[10]
        /// XXDXDDDD	4	4	XX,D[16],L[1],D[10],D[16]
        /// XXDDXD	5	5	XX,D[16],D[16],L[1],D[10]
        /// XXDXDXD	6	6	XX,D[16],L[1],D[10],L[1],D[10]
        /// XXXDQDQD	7	7	XXX,D[16]
        /// XXXDQDQDDQDQD	8	8	XXX,D[16],D[11]
        /// XXXDQDQDDQDQDDQDQD	9	9	XXX,D[16],D[11],D[11]
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="exactProdRevStr"></param>
        /// <param name="prodCode"></param>
        /// <param name="revNo"></param>
        /// <returns></returns>
        public static bool ConvertStringToProductCode(int vendorId, string exactProdRevStr, out long prodCode, out long revNo)
        {
            // Both outputs start at 0; a false return from layouts 7–9 can leave prodCode already
            // holding the layout number.
            prodCode = 0;
            revNo = 0;

            ushort IndexOfMatchPattern = 0;

            // vendor id division

            if (vendorId == 2)
            {
                // Only vendor id 2 has these layouts; any other vendor returns false with both
                // outputs 0.
                bool bMatched = false;
                foreach (var kv in nTyMatchPatternDict)
                {
                    if (Regex.IsMatch(exactProdRevStr, kv.Value))
                    {
                        IndexOfMatchPattern = kv.Key;
                        bMatched = true;
                        break;
                    }
                }

                // A string that fits no layout is rejected; otherwise the layout number itself
                // becomes the low four bits of prodCode.
                if (!bMatched)
                {
                    return false;
                }
                // ty
                prodCode = IndexOfMatchPattern;

                int dlim_1_idx, dlim_2_idx;
                // Positions of the first and second '-', or -1 if absent; in AB1234-5678-9012 they
                // are 6 and 11.
                dlim_1_idx = exactProdRevStr.IndexOf('-', 0);
                dlim_2_idx = -1;
                if (dlim_1_idx != -1)
                {
                    dlim_2_idx = exactProdRevStr.IndexOf('-', dlim_1_idx + 1);
                }

                // Two-letter layouts 0–6 share the product code: letter offsets in bits 4–9 and
                // 10–15, and the four-digit number in bits 16–31. Example AB1234-5678: layout 1,
                // 'A' gives 1<<4 = 16, 'B' gives 2<<10 = 2048 and 1234<<16 = 80871424, so prodCode
                // = 80873489 and revNo = 5678. Lowercase letters give offsets 33–58, which still
                // fit six bits and print back as lowercase.
                if ((IndexOfMatchPattern >= 0x00) && (IndexOfMatchPattern <= 0x06))
                {
                    ushort x1 = 0, x2 = 0, x3 = 0, x4 = 0, x5 = 0, x6 = 0, x7 = 0;

                    x1 = (ushort)(exactProdRevStr[0] - nPC_CHAR_START);
                    x2 = (ushort)(exactProdRevStr[1] - nPC_CHAR_START);
                    // The pattern guarantees four digits at positions 2–5, so this parse always
                    // succeeds.
                    ushort.TryParse(exactProdRevStr.Substring(2, 4), out x5);

                    prodCode += x1 << 4;
                    prodCode += x2 << 10;
                    prodCode += x5 << 16;

                    // B[2][6] - PCODE_VALUE::RES[1][1]
                    // D[10] - PCODE_VALUE::RES[2][1]
                    // D[6] - PCODE_VALUE::RES[2][2]
                    // B[4] - PCODE_VALUE::RES[3][1]
                    // B[4] - PCODE_VALUE::RES[3][2]
                    // B[6] - PCODE_VALUE::RES[4][1]
                    // B[6] - PCODE_VALUE::RES[4][2]

                    if (IndexOfMatchPattern <= 0x02)
                    {
                        // Layouts 0–2 store up to two four-digit groups, the first in the low 16
                        // bits of revNo and the second in the high 16 bits; layout 0 leaves revNo
                        // 0.
                        switch (IndexOfMatchPattern)
                        {

                            case 0x0: //nTyMatchPatternXXDDD
                                break;
                            case 0x1: //nTyMatchPatternXXDDDDDD
                                ushort.TryParse(exactProdRevStr.Substring(dlim_1_idx + 1, 4), out x6);
                                break;
                            case 0x2: //nTyMatchPatternXXDDDDDDDDD
                                ushort.TryParse(exactProdRevStr.Substring(dlim_1_idx + 1, 4), out x6);
                                if (IndexOfMatchPattern == 0x00002)
                                {
                                    // The second group must be exactly four characters long,
                                    // otherwise a FormatException is thrown instead of returning
                                    // false.
                                    int dlim_2_len = dlim_2_idx - dlim_1_idx - 1;
                                    if (dlim_2_len != 4) throw new FormatException(string.Format("'{0}' has no correct format like 'XXDDDD, XXDDDD-DDDD, XXDDDD-DDDD-DDDD'", exactProdRevStr));
                                    ushort.TryParse(exactProdRevStr.Substring(dlim_2_idx + 1, dlim_2_len), out x7);
                                }
                                break;
                        }

                        revNo = x6;
                        revNo += x7 << 16;
                        return true;
                    }
                    else if ((IndexOfMatchPattern >= 0x03) && (IndexOfMatchPattern <= 0x04))
                    {
                        // Layouts 3 and 4 put the letter after the first '-' into bits 0–5 and its
                        // three digits into bits 6–15; AB1234-C567 gives 3 + (567<<6) = 36291.
                        // Layout 4 adds its last four-digit group in bits 16–31.
                        x3 = (ushort)(exactProdRevStr[dlim_1_idx + 1] - nPC_CHAR_START);
                        ushort.TryParse(exactProdRevStr.Substring(dlim_1_idx + 2, 3), out x6);

                        revNo = x3;
                        revNo += x6 << 6;

                        if (IndexOfMatchPattern == 0x0004)
                        {

                            //DLIM_1_POS+5
                            if (dlim_2_idx - dlim_1_idx - 1 != 4)
                            {
                                throw new FormatException(string.Format("'{0}' has no correct format like 'XXDDDD, XXDDDD-DDDD, XXDDDD-DDDD-DDDD'", exactProdRevStr));
                            }
                            ushort.TryParse(exactProdRevStr.Substring(dlim_2_idx + 1, 4), out x7);

                        }

                        revNo += x7 << 16;

                        return true;
                    }
                    else if (IndexOfMatchPattern == 0x0005)
                    {
                        // Layout 5 puts the four digits after the first '-' in bits 0–15, the
                        // letter after the second '-' in bits 16–21 and its three digits from bit
                        // 22 up; AB1234-5678-C012 gives 5678 + (3<<16) + (12<<22) = 50533934.
                        ushort.TryParse(exactProdRevStr.Substring(dlim_1_idx + 1, 4), out x6);
                        x3 = (ushort)(exactProdRevStr[dlim_2_idx + 1] - nPC_CHAR_START);
                        ushort.TryParse(exactProdRevStr.Substring(dlim_2_idx + 2, 3), out x7);

                        revNo = x6;
                        revNo += x3 << 16;
                        revNo += x7 << 22;

                    }
                    else if (IndexOfMatchPattern == 0x0006)
                    {
                        // Layout 6 combines two letter-and-three-digit groups: the first fills
                        // bits 0–15 as in layout 3, the second bits 16–31 as in layout 5.
                        x3 = (ushort)(exactProdRevStr[dlim_1_idx + 1] - nPC_CHAR_START);
                        ushort.TryParse(exactProdRevStr.Substring(dlim_1_idx + 2, 3), out x6);
                        x4 = (ushort)(exactProdRevStr[dlim_2_idx + 1] - nPC_CHAR_START);
                        ushort.TryParse(exactProdRevStr.Substring(dlim_2_idx + 2, 3), out x7);

                        revNo = x3;
                        revNo += x6 << 6;
                        revNo += x4 << 16;
                        revNo += x7 << 22;
                    }
                    // Layouts 5 and 6 reach this return after their branch.
                    return true;

                }
                else if ((IndexOfMatchPattern >= 0x07) && (IndexOfMatchPattern <= 0x09))
                {

                    // C[1] - PCODE_VALUE::RES[1][1]
                    // C[1] - PCODE_VALUE::RES[1][2]
                    // C[1] - PCODE_VALUE::RES[1][3]

                    // D[10] - PCODE_VALUE::RES[1][4]
                    char x1 = exactProdRevStr[0];
                    // Layouts 7–9 pack three uppercase letters and four digits into one number via
                    // XXXDDDD2UINT and store it above the layout nibble. Example ABC0012: 12 +
                    // 1·260000 + 2·6760000 = 13780012, so prodCode = 7 + (13780012<<4) =
                    // 220480199.
                    char x2 = exactProdRevStr[1];
                    char x3 = exactProdRevStr[2];

                    // D[10] - PCODE_VALUE::RES[2][1]
                    ushort x4;
                    ushort x5 = 0;
                    ushort x6 = 0;


                    if (!ushort.TryParse(exactProdRevStr.Substring(3, 4), out x4))
                    {
                        return false;
                    }

                    uint u;
                    if (!XXXDDDD2UINT(x1, x2, x3, x4, out u))
                    {
                        return false;
                    }
                    prodCode += u << 4;

                    if ((IndexOfMatchPattern == 0x08) || (IndexOfMatchPattern == 0x09))
                    {

                        // A zero char tells QDDD2USHORT the group is four plain digits; a leading
                        // letter makes the group a letter plus three digits, so -B123 gives 11123
                        // and -5678 gives 5678.
                        char pos0 = '\0';

                        if (char.IsLetter(exactProdRevStr[dlim_1_idx + 1]))
                        {
                            pos0 = exactProdRevStr[dlim_1_idx + 1];
                            if (!ushort.TryParse(exactProdRevStr.Substring(dlim_1_idx + 2, 3), out x5)) return false;
                        }
                        else
                        {
                            if (!ushort.TryParse(exactProdRevStr.Substring(dlim_1_idx + 1, 4), out x5)) return false;
                        }

                        //C[1] - PCODE_VALUE::RES[3][1]
                        //D[11] - PCODE_VALUE::RES[3][2]

                        //C[1] - PCODE_VALUE::RES[4][1]
                        //D[11] - PCODE_VALUE::RES[4][2]

                        ushort output1_1;

                        if (!QDDD2USHORT(pos0, x5, out output1_1)) return false;

                        // The first group fills the low 16 bits of revNo; a second group (layout
                        // 9) fills the high 16 bits.
                        revNo = output1_1;
                        if (IndexOfMatchPattern == 0x09)
                        {
                            char pos1 = '\0';

                            if (char.IsLetter(exactProdRevStr[dlim_2_idx + 1]))
                            {
                                pos1 = exactProdRevStr[dlim_2_idx + 1];
                                if (!ushort.TryParse(exactProdRevStr.Substring(dlim_2_idx + 2, 3), out x6)) return false;
                            }
                            else
                            {
                                if (!ushort.TryParse(exactProdRevStr.Substring(dlim_2_idx + 1, 4), out x6)) return false;
                            }

                            ushort output1_2;
                            if (!QDDD2USHORT(pos1, x6, out output1_2)) return false;

                            revNo += output1_2 << 16;
                        }
                    }
                    return true;
                }
            }

            // Reached only for vendors other than 2, since every matched layout returns above.
            return false;
        }

        /// <summary>
        /// Compares only the low 24 bits of the vendor id, so 0x01000002 also passes.
        /// </summary>
        internal static bool CheckVendorId(EcBoxIdentity stSlaveIdentity)
        {
            return (stSlaveIdentity.VendorId & 0x00FFFFFF) == 2; // 0x2 is the Privalix vendor id
        }

        /// <summary>
        /// Packs the four ints into an EcBoxIdentity; the casts reinterpret negative values as
        /// large uints.
        /// </summary>
        public static string ConvertProductCodeToString(int productCode, int revisionNo, int serialNumber, int vendorId)
        {
            return ConvertProductCodeToString(new EcBoxIdentity()
            {
                ProductCode = (uint)productCode,
                RevisionNumber = (uint)revisionNo,
                SerialNumber = (uint)serialNumber,
                VendorId = (uint)vendorId
            });
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="u">u &lt; 26 * 26 * 26 * 10000</param>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <param name="x3"></param>
        /// <param name="d"></param>
        private static bool UINT2XXXDDDD(uint u, ref char x1, ref char x2, ref char x3, ref ushort d)
        {

            // Inverse of XXXDDDD2UINT: the lowest four decimal digits are the number, then
            // successive base-26 digits give the first, second and third letter. Rejecting values
            // of 26·26·26·10000 or more keeps the third letter within 'A'–'Z'; 13780012 gives d =
            // 12, then 1378 % 26 = 0 for 'A', 53 % 26 = 1 for 'B' and 2 for 'C'.
            if (u >= 26 * 26 * 26 * 10000) return false;

            d = (ushort)(u % 10000);

            u /= 10000;
            x1 = (char)((u % 26) + 'A');

            u /= 26;
            x2 = (char)((u % 26) + 'A');

            u /= 26;
            x3 = (char)((u) + 'A');

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <param name="x3"></param>
        /// <param name="d"></param>
        /// <param name="u"></param>
        private static bool XXXDDDD2UINT(char x1, char x2, char x3, ushort d, out uint u)
        {
            // Each letter must be 'A'–'Z' and d at most 9999. The result is d + 10000·(x1 + 26·x2
            // + 676·x3) with letters counted from 'A' = 0, so it stays below 175760000, and
            // shifted left by four it still fits a uint.
            u = 0;
            if ((x1 < 'A') || (x1 > 'Z'))
            {
                return false;
            }
            if ((x2 < 'A') || (x2 > 'Z'))
            {
                return false;
            }
            if ((x3 < 'A') || (x3 > 'Z'))
            {
                return false;
            }
            if ((d > 9999))
            {
                return false;
            }

            u = d;
            u += (((uint)x1) - 'A') * 10000;
            u += (((uint)x2) - 'A') * 10000 * 26;
            u += (((uint)x3) - 'A') * 10000 * 26 * 26;
            return true;
        }

        /// <summary>
        /// Output [0-9999] -> -D[4] , [10000 - 35999] -> -Q[1]D[3], otherwise string.Empty
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        private static string USHORT2QDDD(ushort u)
        {
            string str = string.Empty;
            if (u < 10000)
            {
                str = string.Format("-{0:D4}", u);
            }
            else if (u < 10000 + 26000)
            {
                // Values 10000–35999 encode a letter: u/1000 − 10 is 0 for 'A', so 11123 gives 'B'
                // and 123, printed as -B123. Values of 36000 or more give an empty string and the
                // group vanishes.
                str = string.Format("-{0}{1:D3}", (char)((u / 1000) - 10 + 'A'), u % 1000);
            }

            return str;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="x"> Q position char or 0 </param>
        /// <param name="d"></param>
        /// <param name="u"></param>
        /// <returns></returns>
        private static bool QDDD2USHORT(char x, ushort d, out ushort u)
        {
            // Inverse of USHORT2QDDD. With no letter the number is kept as is; with a letter
            // 'A'–'Z' and at most 999, it becomes (letter − 'A' + 10)·1000 + d, so 'B' with 123
            // gives 11123. The two forms do not overlap while the plain number stays below 10000.
            u = 0;

            if (x == 0)
            {
                u = d;
            }
            else
            {
                if (x < 'A' || x > 'Z')
                {
                    return false;
                }
                if (d > 999)
                {
                    return false;
                }

                u = d;
                u += (ushort)(((ushort)(x - 'A' + 10)) * 1000);
            }
            return true;
        }

        /// <summary>
        /// Value type holding the four identity numbers of a device; equality compares all four,
        /// serial number included.
        /// </summary>
        internal struct EcBoxIdentity //EtherCAT Identity
        {
            public uint VendorId;
            public uint ProductCode;
            public uint RevisionNumber;
            public uint SerialNumber;
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                else if (this.GetType() != obj.GetType())
                {
                    return false;
                }
                else
                {
                    EcBoxIdentity me = (EcBoxIdentity)obj;
                    if (this.SerialNumber != me.SerialNumber) return false;
                    if (this.ProductCode != me.ProductCode) return false;
                    if (this.RevisionNumber != me.RevisionNumber) return false;
                    if (this.VendorId != me.VendorId) return false;
                    return true;
                }
            }
            public static bool operator ==(EcBoxIdentity o1, EcBoxIdentity o2)
            {
                // For a struct, Object.Equals(o1, null) sees a boxed value that is never null, so
                // this always ends in Equals.
                if (Object.Equals(o1, null))
                {
                    if (Object.Equals(o2, null))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return o1.Equals(o2);
                }
            }
            public static bool operator !=(EcBoxIdentity o1, EcBoxIdentity o2)
            {
                return !(o1 == o2);
            }
            /// <summary>
            /// Combines the same four fields that Equals compares, starting at 10 with multiplier
            /// 91, so equal identities hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 10;
                hash = hash * 91 + (int)this.ProductCode;
                hash = hash * 91 + (int)this.RevisionNumber;
                hash = hash * 91 + (int)this.SerialNumber;
                hash = hash * 91 + (int)this.VendorId;

                return hash;
            }

        }

        /// <summary>
        /// Unpacks layouts 0–2 and prints them, reversing ConvertStringToProductCode: prodCode
        /// 80873489 with revNo 5678 gives c1 = 1, c2 = 2 and d1 = 1234, and prints AB1234-5678.
        /// </summary>
        internal struct ST_TPCTYPE_CODE_XXDDD
        {
            public ushort ty;
            public ushort c1;
            public ushort c2;
            public ushort d1;
            public ushort d2;
            public ushort d3;

            /// <summary>
            /// Throws InvalidDataException for any other layout; ConvertProductCodeToString calls
            /// it only for layouts 0–2 and swallows exceptions in any case.
            /// </summary>
            public ST_TPCTYPE_CODE_XXDDD(UInt64 nProdCode, UInt64 nRevNo)
            {
                ty = (ushort)(nProdCode & nMask_ty);

                //XXDDDDDDDDD (5 character)
                //Max :ZZ 65535 65535 
                if (ty <= 0x2)
                {
                    // GetPCodeBaseString
                    c1 = (ushort)((nProdCode & nMask_5_to_10) >> 4);
                    // PCODE_VALUE::RES[1][2] ish;
                    c2 = (ushort)((nProdCode & nMask_11_to_16) >> 10);
                    d1 = (ushort)((nProdCode & nMask_17_to_32) >> 16);

                    d2 = (ushort)(nRevNo & nMask_1_to_16);
                    d3 = (ushort)((nRevNo & nMask_17_to_32) >> 16);
                }
                else
                {
                    throw new InvalidDataException("ty in nProdCode has to be 0, 1, or 2.");
                }
            }

            public override string ToString()
            {
                if (ty <= 0x2)
                {
                    StringBuilder sb = new StringBuilder();
                    // A zero first letter is left out, giving a one-letter prefix; the second
                    // letter is always printed.
                    if (c1 != 0) sb.Append((char)(c1 + nPC_CHAR_START));
                    sb.Append((char)(c2 + nPC_CHAR_START));
                    sb.Append(d1.ToString("D4"));
                    // Layout 0 prints no revision group, layout 1 prints one and layout 2 prints
                    // two.
                    if (ty == 0x1)
                    {
                        sb.AppendFormat("-{0:D4}", d2);
                    }
                    if (ty == 0x2)
                    {
                        sb.AppendFormat("-{0:D4}-{1:D4}", d2, d3);
                    }
                    return sb.ToString();
                }
                else
                {
                    return base.ToString();
                }
            }
        }

        /// <summary>
        /// Layouts 3 and 4: revision bits 0–5 hold a letter, bits 6–15 a three-digit number and,
        /// for layout 4, bits 16–31 a four-digit group; revNo 36291 prints -C567.
        /// </summary>
        internal struct ST_TPCTYPE_CODE_XXDXDD
        {
            public byte ty;
            public ushort c1;
            public ushort c2;
            public ushort d1;
            public ushort d2;
            public ushort c3;
            public ushort d3;

            public ST_TPCTYPE_CODE_XXDXDD(UInt64 nProdCode, UInt64 nRevNo)
            {
                ty = (byte)(nProdCode & nMask_ty);

                // Revision Format
                // ty Product Code Revision Code
                //	0 DDTTDDDD
                //	1 DDTTDDDD-DDDD
                //	2 DDTTDDDD-DDDD-DDDD
                //3	DD-TDDD							
                //4	DD-TDDD-DDDD

                // Valid range is 63･65535･65535, displayed in ESI format as ZZ-D999･DDDD･DDDD.
                if (ty == 0x3 || ty == 0x4)
                {
                    //GetPCodeBaseString
                    c1 = (ushort)((nProdCode & nMask_5_to_10) >> 4);
                    c2 = (ushort)((nProdCode & nMask_11_to_16) >> 10);
                    d1 = (ushort)((nProdCode & nMask_17_to_32) >> 16);
                    c3 = (ushort)(nRevNo & nMask_1_to_6);
                    d2 = (ushort)((nRevNo & nMask_7_to_16) >> 6);
                    d3 = (ushort)((nRevNo & nMask_17_to_32) >> 16);
                }
                else
                {
                    throw new InvalidDataException("ty in nProdCode has to be 3 or 4.");
                }

            }

            public override string ToString()
            {
                if (ty == 0x3 || ty == 0x4)
                {
                    StringBuilder sb = new StringBuilder();
                    if (c1 != 0) sb.Append((char)(c1 + nPC_CHAR_START));
                    sb.Append((char)(c2 + nPC_CHAR_START));
                    sb.Append(d1.ToString("D4"));

                    sb.Append('-');

                    sb.Append((char)(c3 + nPC_CHAR_START));
                    sb.Append(d2.ToString("D3"));
                    if (ty == 0x4)
                    {
                        sb.AppendFormat("-{0:D4}", d3);
                    }
                    return sb.ToString();
                }
                else
                {
                    return base.ToString();
                }

            }
        }


        /// <summary>
        /// Layout 5: revision bits 0–15 print as a four-digit group, bits 16–21 as a letter and
        /// bits 22–31 as three digits; after the prefix AB1234, revNo 50533934 prints -5678-C012.
        /// </summary>
        internal struct ST_TPCTYPE_CODE_XXDDXD
        {
            public ushort ty;
            public ushort c1;
            public ushort c2;
            public ushort d1;

            public ushort d2;
            public ushort c3;
            public ushort d3;
            public ST_TPCTYPE_CODE_XXDDXD(UInt64 nProdCode, UInt64 nRevNo)
            {
                ty = (byte)(nProdCode & nMask_ty);

                // Revision Format
                // ty Product Code Revision Code
                //	5 DDTTDDDD-DDDD-TDDD

                // Valid range is 63･65535･65535, displayed in ESI format as ZZ-D999･DDDD･DDDD.

                if (ty == 0x5)
                {
                    //GetPCodeBaseString
                    c1 = (ushort)((nProdCode & nMask_5_to_10) >> 4);
                    c2 = (ushort)((nProdCode & nMask_11_to_16) >> 10);
                    d1 = (ushort)((nProdCode & nMask_17_to_32) >> 16);

                    // GetPRevisionNumberBaseString
                    d2 = (ushort)((nRevNo & nMask_1_to_16));
                    c3 = (ushort)((nRevNo & nMask_17_to_22) >> 16);
                    d3 = (ushort)((nRevNo & nMask_22_to_32) >> 22);

                }
                else
                {
                    throw new InvalidDataException("ty in nProdCode has to be 5.");
                }
            }


            public override string ToString()
            {
                if (ty == 0x5)
                {
                    StringBuilder sb = new StringBuilder();
                    //GetPCodeBaseString
                    if (c1 != 0) sb.Append((char)(c1 + nPC_CHAR_START));
                    sb.AppendFormat("{0}{1:D4}-{2:D4}-{3}{4:D3}",
                        (char)(c2 + nPC_CHAR_START),
                        d1,
                        d2,
                        (char)(c3 + nPC_CHAR_START),
                        d3
                        );
                    return sb.ToString();
                }
                else
                {
                    return base.ToString();
                }
            }
        }

        /// <summary>
        /// Layout 6: two letter-plus-three-digit groups, taken from revision bits 0–5 and 6–15 and
        /// from bits 16–21 and 22–31.
        /// </summary>
        internal struct ST_TPCTYPE_CODE_XXDXDXD
        {
            public byte ty;
            public ushort c1;
            public ushort c2;
            public ushort d1;

            public ushort c3;
            public ushort d2;
            public ushort c4;
            public ushort d3;
            public ST_TPCTYPE_CODE_XXDXDXD(UInt64 nProdCode, UInt64 nRevNo)
            {
                ty = (byte)(nProdCode & nMask_ty);

                // Revision Format
                // ty Product Code Revision Code
                //	6 DDTTDDDD-TDDD-TDDD

                // Valid range is 63･65535･65535, displayed in ESI format as ZZ-D999･DDDD･DDDD.

                if (ty == 0x6)
                {

                    //GetPCodeBaseString
                    c1 = (ushort)((nProdCode & nMask_5_to_10) >> 4);
                    // GetPCodeBaseString_A
                    c2 = (ushort)((nProdCode & nMask_11_to_16) >> 10);
                    d1 = (ushort)((nProdCode & nMask_17_to_32) >> 16);

                    //GetPRevisionNumberBaseString
                    c3 = (ushort)(nRevNo & nMask_1_to_6);
                    d2 = (ushort)((nRevNo & nMask_7_to_16) >> 6);
                    c4 = (ushort)((nRevNo & nMask_17_to_22) >> 16);
                    d3 = (ushort)((nRevNo & nMask_22_to_32) >> 22);
                }
                else
                {
                    throw new InvalidDataException("ty in nProdCode has to be 6.");
                }

            }
            public override string ToString()
            {
                if (ty == 0x6)
                {
                    StringBuilder sb = new StringBuilder();
                    //GetPCodeBaseString
                    if (c1 != 0) sb.Append((char)(c1 + nPC_CHAR_START));
                    //GetPCodeBaseString_A
                    sb.AppendFormat("{0}{1:D4}-{2}{3:D3}-{4}{5:D3}",
                        (char)(c2 + nPC_CHAR_START),
                        d1,
                        (char)(c3 + nPC_CHAR_START),
                        d2,
                        (char)(c4 + nPC_CHAR_START),
                        d3
                        );

                    return sb.ToString();
                }
                else
                {
                    return base.ToString();
                }

            }
        }


        /// <summary>
        /// Layouts 7–9: everything above the layout nibble is the packed letters-and-digits value,
        /// and the revision's low and high 16 bits are the optional groups printed by USHORT2QDDD.
        /// </summary>
        internal struct ST_TPCTYPE_CODE_XXXDQDQD
        {
            public byte ty;
            public uint x1;
            public ushort x2;
            public ushort x3;

            public ST_TPCTYPE_CODE_XXXDQDQD(UInt64 nProdCode, UInt64 nRevNo)
            {
                // Revision Format
                // ty Product Code Revision Code
                //	7 XXXDDDD
                //	8 XXXDDDD-TDDD
                //	9 XXXDDDD-TDDD-TDDD 						

                // Valid range of XXX is AAA - ZZZ, range of D is 0000-9999.

                ty = (byte)(nProdCode & nMask_ty);
                if ((ty == 0x7) || (ty == 0x8) || (ty == 0x9))
                {
                    //GetPCodeBaseString
                    x1 = (uint)(nProdCode >> 4);
                    x2 = (ushort)(nRevNo & nMask_1_to_16);
                    x3 = (ushort)((nRevNo & nMask_17_to_32) >> 16);
                }
                else
                {
                    throw new InvalidDataException("ty in nProdCode has to be 7, 8 or 9.");
                }
            }

            public override string ToString()
            {
                if ((ty == 0x7) || (ty == 0x8) || (ty == 0x9))
                {
                    StringBuilder sb = new StringBuilder();
                    char x1 = '\0', x2 = '\0', x3 = '\0';
                    ushort d = 0;
                    // prodCode 220480199 yields x1 = 13780012 and prints ABC0012. An out-of-range
                    // packed value falls back to base.ToString().
                    if (UINT2XXXDDDD(this.x1, ref x1, ref x2, ref x3, ref d))
                    {
                        sb.AppendFormat("{0}{1}{2}{3:D4}", x1, x2, x3, d);
                        if ((ty == 0x8) || (ty == 0x9)) sb.Append(USHORT2QDDD(this.x2));
                        if (ty == 0x9) sb.Append(USHORT2QDDD(this.x3));
                        return sb.ToString();
                    }
                }
                return base.ToString();

            }
        }
        #endregion

        #region Static Method
        /// <summary>
        /// Turns a device identity into a product string. Vendors other than 2 and layouts 10–14
        /// give an empty string, layout 15 (all four low bits set) goes to
        /// LookupPrivalixProductTable, and layouts 0–9 go through their struct. Any exception from
        /// a struct is swallowed, and the caller gets an empty string.
        /// </summary>
        internal static string ConvertProductCodeToString(EcBoxIdentity stSlaveIdentity)
        {
            string returnStr = string.Empty;

            try
            {
                if (CheckVendorId(stSlaveIdentity))
                {
                    returnStr = "";

                    const ushort XXDDD = 0;
                    const ushort XXDDDDDD = 1;
                    const ushort XXDDDDDDDD = 2;
                    const ushort XXDXDD = 3;
                    const ushort XXDXDDDD = 4;
                    const ushort XXDDXD = 5;
                    const ushort XXDXDXD = 6;
                    const ushort XDQDQD = 7;
                    const ushort XXXDQDQD_ONE_HIDE = 8;
                    const ushort XXXDQDQD_TWO_HIDES = 9;

                    //produce code
                    switch (stSlaveIdentity.ProductCode & nMask_ty)
                    {
                        case XXDDD:
                        case XXDDDDDD:
                        case XXDDDDDDDD:
                            ST_TPCTYPE_CODE_XXDDD type000 = new ST_TPCTYPE_CODE_XXDDD(stSlaveIdentity.ProductCode, stSlaveIdentity.RevisionNumber);
                            returnStr = type000.ToString();
                            break;
                        case XXDXDD:
                        case XXDXDDDD:
                            ST_TPCTYPE_CODE_XXDXDD type0000 = new ST_TPCTYPE_CODE_XXDXDD(stSlaveIdentity.ProductCode, stSlaveIdentity.RevisionNumber);
                            returnStr = type0000.ToString();
                            break;
                        case XXDDXD:
                            ST_TPCTYPE_CODE_XXDDXD type00000 = new ST_TPCTYPE_CODE_XXDDXD(stSlaveIdentity.ProductCode, stSlaveIdentity.RevisionNumber);
                            returnStr = type00000.ToString();
                            break;
                        case XXDXDXD:
                            ST_TPCTYPE_CODE_XXDXDXD type000000 = new ST_TPCTYPE_CODE_XXDXDXD(stSlaveIdentity.ProductCode, stSlaveIdentity.RevisionNumber);
                            returnStr = type000000.ToString();
                            break;
                        case XDQDQD:
                        case XXXDQDQD_ONE_HIDE:
                        case XXXDQDQD_TWO_HIDES:
                            ST_TPCTYPE_CODE_XXXDQDQD type0000000 = new ST_TPCTYPE_CODE_XXXDQDQD(stSlaveIdentity.ProductCode, stSlaveIdentity.RevisionNumber);
                            returnStr = type0000000.ToString();
                            break;
                        // nMask_ty serves as the case label for layout 15.
                        case nMask_ty:

                            returnStr = LookupPrivalixProductTable(stSlaveIdentity.ProductCode, stSlaveIdentity.RevisionNumber);

                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return returnStr;
        }

        /// <summary>
        /// Builds a label for layout-15 identities. Bits 16–31 pick a family prefix for values 1–5
        /// (none for other values), followed by both numbers in hex, so productCode 0x0002000F with
        /// revision 0x10 gives RM1xxx0x0002000F / 0x0010. Returns null only for identities outside
        /// layout 15.
        /// </summary>
        static string LookupPrivalixProductTable(uint productCode, uint revisionNumber)
        {
            uint profile_nr_digital_io = (productCode & nMask_17_to_32) >> 16;
            if ((productCode & nMask_ty) == nMask_ty)
            {
                StringBuilder sb = new StringBuilder();

                if (profile_nr_digital_io == 0x0001)
                {
                    sb.Append("MO72xx");
                }
                else if (profile_nr_digital_io == 0x0002)
                {
                    sb.Append("RM1xxx");
                }
                else if (profile_nr_digital_io == 0x0003)
                {
                    sb.Append("AMI8xxx");
                }
                else if (profile_nr_digital_io == 0x0004)
                {
                    sb.Append("APS42xx");
                }
                else if (profile_nr_digital_io == 0x0005)
                {
                    sb.Append("ASI8xxx");
                }
                sb.Append(string.Format("0x{0:X4} / 0x{1:X4}", productCode, revisionNumber));

                return sb.ToString();
            }
            return null;
        }
        #endregion Static Method 

        /// <summary>
        /// Parses a type string into vendor, product code and revision. A string starting with 'V'
        /// and containing _P is read as hexadecimal pieces: V2_P1234_R5 gives vendor 2, product
        /// 0x1234 = 4660 and revision 5. Pieces that are empty or not hex stay 0, and this form
        /// always returns true. Any other string is taken as vendor 2 and handed to
        /// ConvertStringToProductCode.
        /// </summary>
        internal bool GetProductCodeFromString(string strCode, out long vendorCode, out long prodCode, out long revNo)
        {

            vendorCode = 0;
            prodCode = 0;
            revNo = 0;

            int INDEX_POS_VENDOR_CODE = 0;

            // support 'V(VVVV)_P(PPPP)_R(RRRR)_S(SSSS)', 'MX4 E', 'EL5032-0020', 'BK9000 1F1A0001', 'Hex format'

            // check relating industrial device profile support 'V(HHHHHHHH)MM.mmRRRR'
            int posVendorCode = strCode.IndexOf('V');
            // _R and _S are optional; each piece runs up to the next marker or to the end of the
            // string.
            int posProdCode = strCode.IndexOf("_P");
            int posRevCode = strCode.IndexOf("_R");
            int posSerCode = strCode.IndexOf("_S");

            if ((posVendorCode == INDEX_POS_VENDOR_CODE) && (posProdCode > 0))
            {
                //"V(HHHHHHHH)[AT]MM.mmRRRR"

                int len = strCode.Length;
                string sVendorid = strCode.Substring(posVendorCode + 1, posProdCode - (posVendorCode + 1));

                string sProdCode = "";
                string sRevCode = "";
                if (posRevCode > 0)
                {
                    sProdCode = strCode.Substring(posProdCode + 2, posRevCode - (posProdCode + 2));
                    if (posSerCode > 0)
                    {
                        sRevCode = strCode.Substring(posRevCode + 2, posSerCode - (posRevCode + 2));
                        string sSerCode = strCode.Substring(posSerCode + 2, len - (posSerCode + 2));
                    }
                    else
                    {
                        sRevCode = strCode.Substring(posRevCode + 2, len - (posRevCode + 2));
                    }
                }
                else
                {
                    if (posSerCode > 0)
                    {
                        sProdCode = strCode.Substring(posProdCode + 2, posSerCode - (posProdCode + 2));
                        string sSerCode = strCode.Substring(posProdCode + 2, len - (posSerCode + 2));
                    }
                    else
                    {
                        sProdCode = strCode.Substring(posProdCode + 2, len - (posProdCode + 2));
                    }
                }

                long output = 0;

                if ((sVendorid != "") && (Int64.TryParse(sVendorid, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out output)))
                {
                    vendorCode = output;
                }

                if ((sProdCode != "") && (Int64.TryParse(sProdCode, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out output)))
                {
                    prodCode = output;
                }

                if ((sRevCode != "") && (Int64.TryParse(sRevCode, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out output)))
                {
                    revNo = output;
                }

                return true;

            }

            // vendorCode stays 2 even when the conversion then returns false.
            vendorCode = 2;
            return ConvertStringToProductCode((int)vendorCode, strCode, out prodCode, out revNo);

        }
    }
}
