/*
 * Loads motor data sheets from XML or encrypted files into a lazily built pool, one instance per
 * pool type, and answers queries over the motors those sheets list. The generic Pool base walks
 * the data directories, decrypts or parses each file and calls the subclass hooks in a fixed
 * order: AmendInfos fills derived motor fields, FilterArticles records order codes, then the sheet
 * is stored and its substitution and add-file data are gathered. Order codes that occur more than
 * once are collected while loading and removed from all sheets after each directory pass.
 * MotorPool derives vendor, AC flag, brake type and shaft type per motor, and offers vendor lists,
 * filtered motor lists and lookup by order code.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Reflection;
using Microsoft.Win32;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// Passes itself as the second type argument, so the base class's static Instance returns a
    /// MotorPool and the base's static fields exist separately for this pool type.
    /// </summary>
    public class MotorPool:Pool<MotorDataSheet, MotorPool>
    {
        public MotorPool()
          : base()
          {
        }

        /// <summary>
        /// Built on the first GetThirdVendorList call and returned as the same collection on every
        /// later call.
        /// </summary>
        ObservableCollection<DSVendorType> vendorList;

        protected override DirectoryInfo ExtendPoolDir(DirectoryInfo dbRoot)
        {
            // Motors subfolder under a database root; FillDataSheetList calls this for the
            // program-data, assembly and app-data roots.
            return new DirectoryInfo(dbRoot.FullName + "\\Motors");
        }

        protected override DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot)
        {
            // Used instead of ExtendPoolDir when RegKeys.UseTfs is set; unlike the other paths
            // this one keeps a trailing backslash.
            return new DirectoryInfo(tfsRoot.FullName + "\\Motors and Feedbacks\\xeds_schema1.0\\Standard\\");
        }

        protected override IList<string>GetFileSuffixes()
        {
            // Only *.xeds files are enumerated; each may be plain XML or encrypted, which
            // FillDataSheetList tells apart per file.
            return new List<string>() { "xeds" };
        }

        /// <summary>
        /// Called for each loaded sheet before FilterArticles. Each electric-motor parameter set
        /// passes its construction type and brake data to every motor whose ElectricMotorType
        /// equals the set's type; a motor matched by several sets keeps the values of the last one,
        /// except MotorbrakeType, which only the first non-empty value sets.
        /// </summary>
        protected override void AmendInfos(MotorDataSheet ds)
        {
            if (ds != null && ds.Parametersets != null && ds.Parametersets.ElectricMotorParameterset != null)
            {
                foreach (DSParametersetType paraSet in ds.Parametersets.ElectricMotorParameterset)
                {
                    // Stays empty when the sheet has no vendor element, so the vendor-specific
                    // shaft decoding below is then skipped.
                    string vendor = "";
                    if (ds.Vendor != null)
                    {
                        vendor = ds.Vendor.Name;                                            
                    }
                    bool hasBrake = false;
                    string motorbrakeTypePostfix = "";

                    // A missing ConstrType parameter yields 0 from GetIntFromParameterlist, which
                    // falls in the AC range below.
                    ConstrTypeType constrType = (ConstrTypeType)GetIntFromParameterlist(
                        paraSet.Parameter, DataNameType.ConstrType);
                    // A brake is assumed only when BrakeType parses as a nonzero number; a missing
                    // or unparsable value leaves hasBrake false. For a set of type X with
                    // BrakeType "1", the postfix becomes "X-brake".
                    DSParameterType brakeItem = paraSet.Parameter.FirstOrDefault(p => p.Name == DataNameType.BrakeType);

                    if (brakeItem != null)
                    {
                        double value = 0;
                        if (double.TryParse(brakeItem.Data.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                        {
                            hasBrake = (value != 0);
                            if (hasBrake)
                            {
                                motorbrakeTypePostfix = paraSet.ElectricMotorType + "-brake";
                            }
                        }


                    }                    

                    foreach (DSMotorType m in ds.Motors.Where(m => m.ElectricMotorType == paraSet.ElectricMotorType))
                    {
                        m.SchemaVersion = ds.SchemaVersion;
                        m.DataVersion = ds.DataVersion;
                        m.VendorName = vendor;
                        // AC holds for the construction types numbered 0 to 3 and for
                        // SyncLinActuator; every other value, including unknown numbers cast from
                        // the parameter, gives false.
                        m.IsAc = ((int)constrType >= 0 && (int)constrType <= 3) || constrType == ConstrTypeType.SyncLinActuator;
                        m.ConstructType = constrType;

                        // A MotorbrakeType given in the file is kept; the derived name only fills
                        // an empty one.
                        if(hasBrake && string.IsNullOrEmpty(m.MotorbrakeType))
                        {
                            m.MotorbrakeType = motorbrakeTypePostfix;
                        }

                        // Shaft decoding applies only to the vendor named here, compared
                        // case-insensitively.
                        if (string.Compare(m.VendorName, "Privalix", true) == 0)
                        {
                            // speaStartIdx 0 means no known order-code prefix matched, and then
                            // nothing is parsed.
                            int motorShaft = 100;
                            bool speaParseSuc = false;
                            int speaStartIdx = 0;

                            // Each prefix pattern fixes the index of the single character that
                            // encodes the shaft variant: 7 for AM or AS followed by four digits, 9
                            // for AMP8, 13 for AMI8.
                            if (Regex.IsMatch(m.OrderCode, @"^AM\d\d\d\d") || Regex.IsMatch(m.OrderCode, @"^AS\d\d\d\d")) //AM8500 2 (3->0->5)
                            {
                                speaStartIdx = 7;
                            }
                            else if (Regex.IsMatch(m.OrderCode, @"^AMP8\d\d\d")) //AMP8050
                            {
                                speaStartIdx = 9;
                            }
                            else if (Regex.IsMatch(m.OrderCode, @"^AMI8\d\d\d")) //AMI8050
                            {
                                speaStartIdx = 13;
                            }

                            // The length check keeps short order codes from indexing out of range;
                            // a non-digit at that index leaves speaParseSuc false and the motor
                            // unchanged. For example, an AMP8 code whose character at index 9 is
                            // '3' yields SealingRingFeatherKeyGroove.
                            if (speaStartIdx > 0 && speaStartIdx < m.OrderCode.Length)
                            {
                                speaParseSuc = int.TryParse(m.OrderCode[speaStartIdx].ToString(), out motorShaft);
                            }

                            if (speaParseSuc)
                            {
                                // Digits 6 to 9 match no case, so ShaftType keeps its earlier
                                // value while the specified flag below is still set.
                                switch (motorShaft)
                                {
                                    case 0:
                                        m.ShaftType = PrivalixMotorShaft.SmoothShaft;
                                        break;
                                    case 1:
                                        m.ShaftType = PrivalixMotorShaft.FeatherKeyGroove;
                                        break;
                                    case 2:
                                        m.ShaftType = PrivalixMotorShaft.SealingRingSmoothShaft;
                                        break;
                                    case 3:
                                        m.ShaftType = PrivalixMotorShaft.SealingRingFeatherKeyGroove;
                                        break;
                                    case 4:
                                        m.ShaftType = PrivalixMotorShaft.SealingRingSmoothShaftSealingAir;
                                        break;
                                    case 5:
                                        m.ShaftType = PrivalixMotorShaft.SealingRingFeatherKeySealingAir;
                                        break;
                                }
                                m.IsPrivalixMotorShaftSpeicified = true;
                            }
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Removes nothing here: each order code is registered with its source file so duplicates
        /// across files are found, and the sheet is returned unchanged. The first file seen for a
        /// code becomes its reference entry, so results depend on loading order.
        /// </summary>
        protected override MotorDataSheet FilterArticles(MotorDataSheet ds, FileInfo fi)
        {
            foreach (var m in ds.Motors)
            {
                CheckAndAddDuplicateOrdeCodes(m.OrderCode, fi);                
            }
            return ds;                      
        }

        protected override AddFileTypeTargetFile[] GetAddFilesTag(MotorDataSheet ds)
        {            
            // Motor sheets supply no add-file tags, so FillPool receives null for them.
            return null;
        }

        protected override string GetOrderCodeSubstitutionFile(MotorDataSheet ds)
        {
            // No order-code substitution file is named for motor sheets.
            return null;
        }

        /// <summary>
        /// Returns the pool's own list object, not a copy, so changes to it change the pool.
        /// </summary>
        public List<MotorDataSheet> MotorDataSheetList
        {
            get { return DataSheetList; }
        }

        /// <summary>
        /// Returns 0 when the list is null or holds no parameter of that name; otherwise parses the
        /// text with the invariant culture and truncates toward zero, so "2.7" yields 2 and "-2.7"
        /// yields -2. Text that is not a number makes double.Parse throw.
        /// </summary>
        public static int GetIntFromParameterlist(DSParameterType[] paramList, DataNameType nametype)
        {
            int retVal = 0;
            if (paramList != null)
            {
                DSParameterType typeItem = paramList.FirstOrDefault(p => (p.Name == nametype));
                if (typeItem != null)
                {
                    retVal = (int)(double.Parse(typeItem.Data.Value, CultureInfo.InvariantCulture));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Lists the vendors of all sheets other than the vendor named here, one entry per name.
        /// The exclusion compares case-insensitively, but the duplicate check compares
        /// case-sensitively, so two names differing only in case both appear.
        /// </summary>
        public ObservableCollection<DSVendorType> GetThirdVendorList()
        {
            if (vendorList == null)
            {
                vendorList = new ObservableCollection<DSVendorType>();
                foreach (MotorDataSheet ds in DataSheetList)
                {
                    if (ds.Vendor != null && string.Compare(ds.Vendor.Name, "Privalix", true) != 0)
                    {
                        if (vendorList.FirstOrDefault(v => (v.Name == ds.Vendor.Name)) == null)
                        {
                            vendorList.Add(ds.Vendor);
                        }
                    }                    
                }
            }            
            return vendorList;
        }
        
        /// <summary>
        /// Collects motors from every sheet whose vendor name matches case-insensitively and that
        /// pass Filter; the result is an empty list, not null, when nothing matches.
        /// </summary>
        public List<DSMotorType> GetRequiredMotors(string vendorName, ConstrTypeType constrType, bool? hasBrake, PrivalixMotorShaft shaft)
        {
            List<DSMotorType> list = new List<DSMotorType>();

            foreach (MotorDataSheet ds in DataSheetList)
            {
                if (ds.Vendor != null && string.Compare(ds.Vendor.Name, vendorName, true) == 0)
                {
                    IEnumerable<DSMotorType> filteredArticles = ds.Motors.Where(m => Filter(m, vendorName, constrType, hasBrake, shaft));

                    if (filteredArticles != null && filteredArticles.Count() > 0)
                    {
                        list.AddRange(filteredArticles);
                    }
                }                
            }
            return list;
        }

        /// <summary>
        /// The construction type must be equal, and a null hasBrake accepts motors with or without
        /// brake. For the vendor named here, a shaft other than Unknown also requires an equal
        /// ShaftType; for other vendors the shaft argument is ignored.
        /// </summary>
        private bool Filter(DSMotorType m, string vendorName, ConstrTypeType constrType, bool? hasBrake, PrivalixMotorShaft shaft)
        {            
            bool rv = false;
            
            if (string.Compare(vendorName, "Privalix", true) == 0)
            {
                rv = (m.ConstructType == constrType
                    && ((hasBrake == null) || (m.HasBrake == hasBrake.Value)));
                if (rv)
                {
                    rv = (shaft != null && shaft != PrivalixMotorShaft.Unknown) ? m.ShaftType == shaft : true;
                }                
            }
            else
            {
                rv = (m.ConstructType == constrType
                    && ((hasBrake == null) || (m.HasBrake == hasBrake.Value)));
            }            
            
            return rv;
        }

        /// <summary>
        /// A null motor gives null; otherwise the lookup goes by its order code.
        /// </summary>
        public MotorDataSheet LookupMotorDataSheet(DSMotorType dsMotor)
        {
            if (dsMotor != null)
            {
                return LookupMotorDataSheet(dsMotor.OrderCode);
            }
            else
            {
                return null;
            }
        }

        public MotorDataSheet LookupMotorDataSheet(string orderCode)
        {
            // Matches the order code exactly and case-sensitively, returning the first sheet that
            // holds such a motor, or null.
            return DataSheetList.Where(ds => ds.Motors.FirstOrDefault(m => (m.OrderCode == orderCode)) != null).FirstOrDefault();
        }

        protected override void DeleteArticles(IList<string> orderCodes)
        {
            //remove the articles with the given order codes from the data sheets holding them
            var dictOfMotorDsToTheirMotorList = new Dictionary<MotorDataSheet, List<DSMotorType>>();

            // Pairs each motor with its sheet and keeps the pairs whose code is listed. The query
            // is lazy and reads the Motors arrays while the loop runs, which is why the new arrays
            // are written back only after the loop.
            var affectedArticles =
                DataSheetList.SelectMany(ds => ds.Motors, (ds, art) => new { ds, art })                
                .Where(c => orderCodes.Contains(c.art.OrderCode))
                .Select(c => new { c.ds, c.art });

            foreach (var entry in affectedArticles)
            {
                List<DSMotorType> motorList;
                // Each sheet's Motors array is copied to a list once, so several removals from the
                // same sheet add up in one list.
                if (!dictOfMotorDsToTheirMotorList.TryGetValue(entry.ds, out motorList))
                {
                    motorList = entry.ds.Motors.ToList();
                    dictOfMotorDsToTheirMotorList.Add(entry.ds, motorList);
                }
                motorList.Remove(entry.art);
            }

            foreach(var ds in dictOfMotorDsToTheirMotorList)
            {
                // Motors is an array, so the trimmed list is stored as a new array; sheets without
                // an affected motor keep their arrays.
                ds.Key.Motors = ds.Value.ToArray();
            }
        }

        protected override void AddOrderCodes(MotorDataSheet ds, ref List<string> list)
        {
            // Called only for sheets from the app-data folder; it appends to the list rather than
            // replacing it.
            list.AddRange(ds.Motors.Select(art => art.OrderCode));
        }
    }

    /// <summary>
    /// POOL_TYPE is the concrete subclass itself. Each static field below exists once per closed
    /// generic type, so every pool type has its own instance and its own error lists.
    /// </summary>
    public abstract class Pool<DS_TYPE, POOL_TYPE> where POOL_TYPE : Pool<DS_TYPE, POOL_TYPE>
    {
        private static POOL_TYPE instance = null;

        /// <summary>
        /// Created and filled on first access; later reads return the same object.
        /// </summary>
        public static POOL_TYPE Instance
        {
            get
            {
                if (instance == null)
                {
                    CreateInstance();
                }
                return instance;
            }
        }

        public POOL_TYPE GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Double-checked lock on the type-name string. The new pool is fully filled before it is
        /// stored, so a thread that reads a non-null instance never sees a half-loaded list.
        /// Activator here needs a public parameterless constructor on POOL_TYPE.
        /// </summary>
        private static void CreateInstance()
        {
            lock (PoolTypeName)
            {
                if (instance == null)
                {
                    POOL_TYPE hlpInst = (POOL_TYPE)Activator.CreateInstance(typeof(POOL_TYPE));
                    hlpInst.FillDataSheetList();
                    instance = hlpInst;
                }
            }
        }

        protected Pool()
        {
        }

        /// <summary>
        /// Switched to PeripheralsTFS when RegKeys.UseTfs selects the alternate root; that turns
        /// off signature checks and makes IsReleased accept everything.
        /// </summary>
        private DataSourceEnum dataSource = DataSourceEnum.Database;
        List<string> orderCodesFromAppDataFolder = new List<string>();
        /// <summary>
        /// First file seen for each order code.
        /// </summary>
        Dictionary<string, FileInfo> orderCodesAddedDict = new Dictionary<string, FileInfo>();
        /// <summary>
        /// Order codes found more than once, mapped to every file that held them, the first file
        /// listed first.
        /// </summary>
        Dictionary<string, List<FileInfo>> duplicateOrderCodesDict = new Dictionary<string, List<FileInfo>>();
        OrderCodeSubstitutes orderCodeSubstitute = new OrderCodeSubstitutes();
        protected List<DS_TYPE>dataSheetList;

        private static string PoolTypeName = typeof(POOL_TYPE).ToString();
        private static List<string> filesWithSignErrors = new List<string>();
        private static List<string> filesWithParseErrors = new List<string>();

        /// <summary>
        /// Loads only once per pool object; the null check makes repeated calls from the
        /// DataSheetList getter return at once.
        /// </summary>
        private void FillDataSheetList()
        {
            if (dataSheetList == null) //lookup if already created one
            {
                dataSheetList = new List<DS_TYPE>();

                List<DirectoryInfo> dirList = new List<DirectoryInfo>();

                List<DirectoryInfo> appDataDirList = new List<DirectoryInfo>();                

                // By default the program-data database, the database next to the assembly and then
                // the per-user app-data database are searched in that order, which sets which file
                // is listed first for a duplicated order code.
                if (!RegKeys.UseTfs)
                {
                    DirectoryInfo dbRoot = ProgramDataDatabasePath();
                    dirList.Add(ExtendPoolDir(dbRoot));

                    DirectoryInfo dbRootDevl = AssemblyDatabasePath();
                    DirectoryInfo motorDir = ExtendPoolDir(dbRootDevl);
                    dirList.Add(motorDir);

                    DirectoryInfo appData = AppDataDatabasePath();
                    DirectoryInfo appDataMotors = ExtendPoolDir(appData);                    
                    appDataDirList.Add(appDataMotors);

                    dirList.AddRange(appDataDirList);
                }
                else
                {
                    string tfsRoot = RegKeys.PeripheralsRootPath;
                    if (tfsRoot == null)
                    {
                        tfsRoot = "";
                    }
                    DirectoryInfo tfsDir = new DirectoryInfo(tfsRoot);
                    dirList.Add(ExtendTfsPoolDir(tfsDir));

                    dataSource = DataSourceEnum.PeripheralsTFS;
                }

                foreach (DirectoryInfo d in dirList)
                {
                    // Missing directories are skipped without error.
                    if (d.Exists)
                    {
                        List<FileInfo> files = new List<FileInfo>();
                        foreach (string suffix in GetFileSuffixes())
                        {
                            files.AddRange(d.GetFiles("*." + suffix));
                        }

                        foreach (FileInfo fi in files)
                        {
                            DS_TYPE ds = default(DS_TYPE);

                            // Any file that is not XML is treated as encrypted.
                            if (!XmlUtil.IsXmlFile(fi.FullName))
                            {
                                ds = LoadEncryptedDataSheet(fi.FullName);
                            }
                            else
                            {
                                ds = LoadDataSheet(fi.FullName);
                            }

                            // A null sheet, from a skipped root element, a failed signature or a
                            // parse error, is dropped without running the hooks.
                            if (ds != null)
                            {
                                AmendInfos(ds);

                                // Registers order codes for duplicate detection; the returned
                                // sheet is the one that gets stored.
                                ds = FilterArticles(ds, fi);

                                dataSheetList.Add(ds);

                                // A named substitution file is looked up in the sheet's own
                                // directory and merged into the shared substitutes.
                                string pubSubPropFile = GetOrderCodeSubstitutionFile(ds);
                                pubSubPropFile = Path.Combine(d.ToString(), pubSubPropFile ?? "BLUB.BLUB");

                                if (pubSubPropFile != null && File.Exists(pubSubPropFile))
                                {
                                    orderCodeSubstitute.mergeXml(pubSubPropFile);
                                }

                                AddFilePool.Instance.FillPool(typeof(DS_TYPE), GetAddFilesTag(ds), d);

                                // Order codes from the app-data directory are also tracked for
                                // OrderCodesFromAppDataFolder.
                                if (appDataDirList.Contains(d))
                                {
                                    AddOrderCodes(ds, ref orderCodesFromAppDataFolder);
                                }
                            }
                        }
                    }

                    // Runs after every directory, including missing ones. Every copy of a
                    // duplicated code is removed from all loaded sheets, the first occurrence as
                    // well.
                    if(duplicateOrderCodesDict.Count > 0)
                    {
                        DeleteArticles(duplicateOrderCodesDict.Keys.ToList());
                    }
                }
            }
        }

        protected abstract void AddOrderCodes(DS_TYPE ds, ref List<string> list);

        protected abstract void DeleteArticles(IList<string> orderCodes);

        /// <summary>
        /// The file holds a 16-byte IV followed by AES ciphertext, decrypted with the aes object's
        /// default mode and padding. The plain text is written as UTF-8 to a temporary file, so the
        /// normal LoadDataSheet path with its root-name and signature checks can read it; the
        /// temporary file is then deleted.
        /// </summary>
        private DS_TYPE LoadEncryptedDataSheet(string filename)
        {
            DS_TYPE retVal = default(DS_TYPE);

            //read file - remove encryption - assign filename until load
            using (Aes aes = new AesCryptoServiceProvider())
            {
                byte[] key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                aes.Key = key;

                byte[] fileData = File.ReadAllBytes(filename);
                byte[] iv = new byte[16];
                Array.Copy(fileData, iv, iv.Length);

                byte[] decData;

                using (MemoryStream stream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(stream, aes.CreateDecryptor(aes.Key, iv), CryptoStreamMode.Write))
                    {
                        using (BinaryWriter writer = new BinaryWriter(cryptoStream))
                        {
                            writer.Write(fileData, iv.Length, fileData.Length - iv.Length);
                        }
                    }

                    // Read only after the CryptoStream is disposed, because disposing it flushes
                    // the final padded block into the memory stream.
                    decData = stream.ToArray();
                }

                string decrStr = Encoding.UTF8.GetString(decData);

                string tempFilename = Path.GetTempFileName();

                File.WriteAllText(tempFilename, decrStr);

                retVal = LoadDataSheet(tempFilename);

                File.Delete(tempFilename);
            }

            return retVal;
        }

        /// <summary>
        /// Returns default for files whose root node is an add-files or substitution document, for
        /// files failing the signature check and for files that fail to deserialize; the last two
        /// cases are recorded in the static error lists.
        /// </summary>
        private DS_TYPE LoadDataSheet(string filename)
        {
            DS_TYPE retVal = default(DS_TYPE);
                       
            string firstNodeName = XmlUtil.GetFirstNodeNameFromFile(filename);
            if (firstNodeName.StartsWith("AddFiles") || firstNodeName.StartsWith("OrderCodeSubstitute"))
            {
                return retVal;
            }

            // Signatures are checked only when a subclass turns on NeedsSignatureCheck and the
            // data comes from the database folders; MotorPool does not override it, so motor files
            // are not checked.
            if (NeedsSignatureCheck && (dataSource == DataSourceEnum.Database) && !CheckSignature(filename))
            {
                filesWithSignErrors.Add(filename);
                return retVal;
            }

            XmlReader reader = null;

            try
            {
                // Comments, processing instructions and whitespace are skipped before
                // deserializing.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;
                settings.IgnoreWhitespace = true;

                reader = XmlReader.Create(filename, settings);

                XmlSerializer serializer = new XmlSerializer(typeof(DS_TYPE));
                retVal = (DS_TYPE)serializer.Deserialize(reader);
            }
            //protect from dll errors everywhere in all environments
            catch (Exception)
            {
                filesWithParseErrors.Add(filename);                
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
                        
            return retVal;
        }

        /// <summary>
        /// Whitespace is kept while loading because it is part of the signed content. Exactly one
        /// Signature element must exist anywhere in the document; none or several return false. The
        /// call to SignedXml.CheckSignature without arguments verifies against the key information
        /// carried inside that Signature element.
        /// </summary>
        public static bool CheckSignature(string filename)
        {
            // Instantiate xmlDocument and load motors.
            XmlDocument xmlDoc = new XmlDocument() { PreserveWhitespace = true };
            xmlDoc.Load(filename);

            // Instantiate new SignedXml instance and load the <Signature> node.
            SignedXml signedXml = new SignedXml(xmlDoc);
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Signature");

            if (nodeList.Count != 1)
            {
                return false;
            }

            signedXml.LoadXml((XmlElement)nodeList[0]);

            // Check the signature and return the result.
            return signedXml.CheckSignature();
        }

        /// <summary>
        /// Data from the alternate source always counts as released. Otherwise the first release
        /// entry for the current program decides: any release or deprecated state passes and other
        /// states fail. A null array or no entry for the program counts as released.
        /// </summary>
        protected bool IsReleased(ReleaseType[] rel)
        {
            if (dataSource == DataSourceEnum.PeripheralsTFS)
            {
                return true;
            }

            if (rel != null)
            {
                foreach (ReleaseType r in rel)
                {
                    if (r.Program == GetProgram())
                    {
                        return (r.ReleaseState == ReleaseEnumType.release
                            || r.ReleaseState == ReleaseEnumType.releaseCustomerSpecific
                            || r.ReleaseState == ReleaseEnumType.releaseInternal
                            || r.ReleaseState == ReleaseEnumType.deprecated
                            || r.ReleaseState == ReleaseEnumType.deprecatedCustomerSpecific
                            || r.ReleaseState == ReleaseEnumType.deprecatedInternal);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the Database folder beside the executing assembly, or the one in its parent
        /// folder when the first is absent; the parent path is returned even if it does not exist
        /// either.
        /// </summary>
        private static DirectoryInfo AssemblyDatabasePath()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            if (assembly != null)
            {
                DirectoryInfo current = new DirectoryInfo(Path.GetDirectoryName(assembly.Location));

                if (current.Exists)
                {
                    DirectoryInfo dbRoot = new DirectoryInfo(current.FullName + "\\Database");
                    if (!dbRoot.Exists)  //try parent on devops folder structure (ms dll here and ds one subfolder up)
                    {
                        dbRoot = new DirectoryInfo(current.Parent.FullName + "\\Database");
                    }

                    return dbRoot;
                }
            }

            return null;
        }

        /// <summary>
        /// Machine-wide common application data root for the base database.
        /// </summary>
        private static DirectoryInfo ProgramDataDatabasePath()
        {
            string dbPath = "";

            dbPath = "\\Privalix\\TE5950-Drive-Manager-2\\BasicDatabase";

            DirectoryInfo programData = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                      + dbPath);

            return programData;
        }

        /// <summary>
        /// Per-user roaming application data root; sheets loaded from here are tracked in
        /// OrderCodesFromAppDataFolder.
        /// </summary>
        private static DirectoryInfo AppDataDatabasePath()
        {
            string dbPath = "";

            dbPath = "\\Privalix\\TcDriveManager2\\Database";

            DirectoryInfo appData = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                      + dbPath);

            return appData;
        }

        /// <summary>
        /// On the first call the program value is stored in a static field; every later call
        /// returns that stored value.
        /// </summary>
        public static ProgramEnumType GetProgram()
        {
            if (usedProgram != null)
            {
                return usedProgram.Value;
            }

            if (usedProgram == null)
            {
                usedProgram = ProgramEnumType.TwinCAT_Drive_Manager;
            }

            if (usedProgram == null)
            {
                usedProgram = ProgramEnumType.TwinCAT_Motion_Designer;
            }

            return usedProgram.Value;
        }

        protected abstract IList<string> GetFileSuffixes();

        protected abstract DirectoryInfo ExtendPoolDir(DirectoryInfo dbRoot);
        protected abstract DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot);

        /// <summary>
        /// Static lists shared by all instances of the same pool type; entries are only ever added.
        /// </summary>
        public static IReadOnlyList<string> FilesSignError
        {
            get
            {
                return filesWithSignErrors;
            }
        }

        public static IReadOnlyList<string> FilesParseError
        {
            get
            {
                return filesWithParseErrors;
            }
        }
        
        /// <summary>
        /// Order codes recorded while loading, before duplicates are removed, so a code listed here
        /// may no longer exist in any sheet.
        /// </summary>
        public IReadOnlyList<string> OrderCodesFromAppDataFolder
        {
            get
            {
                return orderCodesFromAppDataFolder;
            }
        }

        protected virtual bool NeedsSignatureCheck
        {
            get { return false; }
        } 

        private static ProgramEnumType? usedProgram = null;

        /// <summary>
        /// Keys are the codes DeleteArticles removed; values list every file that held them.
        /// </summary>
        public IReadOnlyDictionary<string, List<FileInfo>> DuplicateOrderCodes
        {
            get
            {
                return duplicateOrderCodesDict;
            }
        }

        
        /// <summary>
        /// Example: code C in files A, B and D gives orderCodesAddedDict[C] = A and
        /// duplicateOrderCodesDict[C] = [A, B, D]. The same code appearing twice in one file also
        /// counts as a duplicate and lists that file twice.
        /// </summary>
        protected void CheckAndAddDuplicateOrdeCodes(string orderCode, FileInfo fi)
        {
            if(orderCodesAddedDict.ContainsKey(orderCode))
            {
                List<FileInfo> list = null;
                if (duplicateOrderCodesDict.ContainsKey(orderCode))
                {
                    list = duplicateOrderCodesDict[orderCode];
                }

                if(list == null)
                {
                    list = new List<FileInfo> { orderCodesAddedDict[orderCode] };
                    duplicateOrderCodesDict.Add(orderCode, list);
                }

                list.Add(fi);
            }
            else
            {
                orderCodesAddedDict.Add(orderCode, fi);
            }
        }

        /// <summary>
        /// Merged from all substitution files found while loading.
        /// </summary>
        public OrderCodeSubstitutes OrderCodeSubstitutes
        {
            get
            {
                return this.orderCodeSubstitute;
            }
        }
                

        /// <summary>
        /// Every read calls FillDataSheetList, which loads the sheets only on the first call.
        /// </summary>
        public List<DS_TYPE> DataSheetList
        {
            get
            {
                FillDataSheetList();

                return dataSheetList;
            }
        }

        /// <summary>
        /// Called once per loaded sheet, before FilterArticles.
        /// </summary>
        protected abstract void AmendInfos(DS_TYPE ds);

        protected abstract DS_TYPE FilterArticles(DS_TYPE ds, FileInfo fi);

        /// <summary>
        /// The result is passed to AddFilePool.Instance.FillPool together with the sheet's
        /// directory.
        /// </summary>
        protected abstract AddFileTypeTargetFile[] GetAddFilesTag(DS_TYPE ds);

        /// <summary>
        /// A file name relative to the sheet's directory, or null.
        /// </summary>
        protected abstract string GetOrderCodeSubstitutionFile(DS_TYPE ds);
    }
}
