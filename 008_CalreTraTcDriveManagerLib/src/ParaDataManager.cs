/*
 * Loads the EtherCAT description (ESI) for one drive, picked by protocol type, product code,
 * revision and file path, and gathers its dictionaries, diagnostics, module definitions and unit
 * types into lists that other library code reads. InitReset is the entry point: when any key
 * changes it clears the lists, refills the built-in unit table, then calls Load, which asks the
 * shared EtherCATDevicePool for the parsed files. Referenced dictionary, diagnostics and module
 * files are resolved relative to the folder of the file that names them. Parse and lookup problems
 * are passed to WriteReport rather than thrown, except a missing description file.
 */
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.ComponentModel;
using System;
using System.IO;
using System.IO.Compression;
using Privalix.TcDriveCommon;
using Tc2AIWrapper;
using TwinCAT.Ads;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Holds the description data for one drive at a time; the four key fields decide when it must
    /// be reloaded.
    /// </summary>
    public class ParaDataManager : DMReportable
    {
        #region Private field members
        /// <summary>
        /// Stored and compared in InitReset but not used when loading.
        /// </summary>
        private EcProtocolType protocalType;
        /// <summary>
        /// Matched against each device's ProductCode in Load to select the device entry.
        /// </summary>
        private UInt64 nProdCode;
        /// <summary>
        /// Matched against each device's RevisionNo together with the product code.
        /// </summary>
        private UInt64 nRevNo;
        private string productionVersion;  // e.g. "AM8121-0000-0011"
        /// <summary>
        /// Folder of this path is the base for every dictionary, diagnostics and module reference
        /// named in the description file.
        /// </summary>
        private string drvDescripFilePath;

        /// <summary>
        /// Parsed description returned by EtherCATDevicePool; replaced on each Load.
        /// </summary>
        private EtherCATInfo etherCatInfo;
        /// <summary>
        /// First device in the description whose product code and revision both equal the stored
        /// keys; null when none matches.
        /// </summary>
        private EtherCATInfoDescriptionsDevice etherCatDevice;

        /// <summary>
        /// Dictionaries from the device profiles, either inline or loaded from referenced files, in
        /// profile order.
        /// </summary>
        private List<DictionaryType> basicDictionaryTypeList = new List<DictionaryType>();

        /// <summary>
        /// One entry per distinct module ident that resolved a dictionary or diagnostics; filled
        /// only for devices with slots.
        /// </summary>
        private List<ModuleContent> moduleContentList = new List<ModuleContent>();

        private List<DiagnosticsType> basicDiagnosticTypeList = new List<DiagnosticsType>();

        /// <summary>
        /// Built-in units come first after Reset, so lookups that take the first match prefer them
        /// over dictionary units.
        /// </summary>
        private List<UnitTypeType> unitTypeList = new List<UnitTypeType>();
        #endregion

        public ParaDataManager(ITcDriveReporter reporter)
            : base(reporter)
        {
            // LCID 1033 is en-US; the culture is only stored here for callers to read or change.
            this.CurrentCulture = new CultureInfo(1033);
        }

        public CultureInfo CurrentCulture { get; set; }

        public EcProtocolType ProtocalType
        {
            get
            {
                return protocalType;
            }
        }

        internal UInt64 ProductCode
        {
            get
            {
                return nProdCode; ;
            }
        }

        internal UInt64 RevisionCode
        {
            get
            {
                return nRevNo;
            }
        }

        internal string DeviceDescriptionFilePath
        {
            get
            {
                return drvDescripFilePath;
            }
        }

        public EtherCATInfo ESIData
        {
            get
            {
                return etherCatInfo;
            }
        }

        public EtherCATInfoDescriptionsDevice EtherCatDevice
        {
            get
            {
                return etherCatDevice;
            }
        }


        internal List<DictionaryType> BasicDictionaryTypeList
        {
            get
            {
                return basicDictionaryTypeList;
            }
        }

        internal List<ModuleContent> ModuleContentList
        {
            get
            {
                return moduleContentList;
            }
        }

        /// <summary>
        /// Returns the first module whose ident, parsed with ParseHexDecStringToUint, equals
        /// moduleIndex; modules with an empty ident never match, and null means no match.
        /// </summary>
        internal ModuleType LookupModuleType(uint moduleIndex)
        {
            return moduleContentList?.FirstOrDefault(p => !String.IsNullOrEmpty(p.Module?.Type?.ModuleIdent) && p.Module.Type.ModuleIdent.ParseHexDecStringToUint() == moduleIndex)?.Module;
        }

        internal List<DiagnosticsType> BasicDiagnosticsTypeList
        {
            get
            {
                return basicDiagnosticTypeList;
            }
        }

        public List<UnitTypeType> UnitTypeList
        {
            get
            {
                return unitTypeList;
            }
        }

        /// <summary>
        /// Decodes a packed unit value: bits 8-15 are the denominator notation index, bits 16-23
        /// the numerator notation index and bits 24-31 the prefix, returned raw in nPrefix; bits
        /// 0-7 are not read. Example: 0x00010300 gives denominator 3 (s) and numerator 1 (m), so
        /// unitStr is "m/s" and nPrefix is 0.
        /// </summary>
        public void GetDisplayUnitAndDecimalPlaces(Int32 unitValue, out string unitStr, out Int32 nPrefix)
        {
            int nDeno = (UInt16)(unitValue & 0xffff) >> 8 & 0xFF;  // "Denominator"
            UInt16 nDecimal = (UInt16)(unitValue >> 16 & 0xFFFF);  // "Decimal"
            int nNumerator = (Byte)(nDecimal & 0xff); // "Numerator"
            // The prefix is passed back undecoded; scaling it is up to the caller.
            nPrefix = (Byte)(nDecimal >> 8 & 0xFF);
            // Stays empty when neither index resolves to a known unit or both are zero.
            unitStr = "";
            UnitTypeType notationUt = LookupUnitTypePerNotationIndex(nNumerator);
            UnitTypeType denominatorUt = LookupUnitTypePerNotationIndex(nDeno);
            // A zero denominator counts as none even if some unit type has notation index 0.
            if (denominatorUt != null && nDeno != 0)
            {
                // Eg. Velocity:  m/s
                if (notationUt != null)
                {
                    unitStr = notationUt.Symbol + "/" + denominatorUt.Symbol;
                }
                else  // Eg. wave_length: s^-1
                {
                    // Reached when the numerator is 0 and no unit type has notation index 0, which
                    // is the case for the built-in table because "none" keeps 0x400 as its
                    // notation index; 0x00000300 gives "1/s".
                    unitStr = "1/" + denominatorUt.Symbol;
                }
            }
            else
            {
                if (notationUt != null && nNumerator != 0)  // Eg. Frequency: s^-1
                {
                    unitStr = notationUt.Symbol;
                }
            }
        }

        #region UnitType
        /// <summary>
        /// Fills the built-in unit table; indices start at 0x400 and the notation index is the
        /// offset from 0x400, so metre at 0x401 gets notation index 1. Reset calls this after
        /// clearing the list, so these entries always precede dictionary units.
        /// </summary>
        private void InitUnitTypeList()
        {
            AddUnitType(0x400, "none", "1");

            AddUnitType(0x401, "metre", "m");
            AddUnitType(0x402, "kilogram", "kg");
            AddUnitType(0x403, "second", "s");
            AddUnitType(0x404, "ampere", "A");
            AddUnitType(0x405, "kelvin", "K");
            AddUnitType(0x406, "mole", "mol");
            AddUnitType(0x407, "candela", "cd");

            AddUnitType(0x410, "radian", "rad");
            AddUnitType(0x411, "steradin", "sr");

            AddUnitType(0x420, "hertz", "Hz");
            AddUnitType(0x421, "newton", "N");
            AddUnitType(0x422, "pascal", "Pa");

            AddUnitType(0x423, "joule", "J");
            AddUnitType(0x424, "watt", "W");
            AddUnitType(0x425, "coulomb", "C");
            AddUnitType(0x426, "volt", "V");
            AddUnitType(0x427, "farad", "F");
            AddUnitType(0x428, "ohm", "Ω");
            AddUnitType(0x429, "siemens", "S");
            AddUnitType(0x42A, "weber", "Wb");
            AddUnitType(0x42B, "tesla", "T");
            AddUnitType(0x42C, "henry", "H");
            AddUnitType(0x42D, "degree Celsius", "°C");
            AddUnitType(0x42E, "lumen", "lm");
            AddUnitType(0x42F, "lux", "lx");
            AddUnitType(0x430, "becquerel", "Bq");
            AddUnitType(0x431, "gray", "Gy");
            AddUnitType(0x432, "sievert", "Sv");

            AddUnitType(0x440, "grade (angle)", "g(s)*");
            AddUnitType(0x441, "degree (angle)", "°");
            AddUnitType(0x442, "minute (angle)", "’");
            AddUnitType(0x443, "second (angle)", "’’");

            AddUnitType(0x444, "litre", "l**");
            AddUnitType(0x445, "are", "a");
            AddUnitType(0x446, "hectare", "ha");

            AddUnitType(0x447, "minute (time)", "min");
            AddUnitType(0x448, "hour", "h");
            AddUnitType(0x449, "day", "d");
            AddUnitType(0x44A, "year", "a");

            AddUnitType(0x44B, "gram", "g");
            AddUnitType(0x44C, "tonne", "t");

            AddUnitType(0x44E, "bar", "bar");

            AddUnitType(0x44F, "poise", "P");
            AddUnitType(0x450, "stokes", "St");
            AddUnitType(0x451, "electronvolt", "eV");
            AddUnitType(0x452, "atomic mass unit", "u");
            AddUnitType(0x453, "astronomic unit", "AU");
            AddUnitType(0x454, "parsec", "pc");
            AddUnitType(0x455, "meter per square second", "m/s²");
            AddUnitType(0x456, "newton metre", "Nm");
            AddUnitType(0x457, "square second", "s²");
            AddUnitType(0x458, "square metre", "m²");
            AddUnitType(0x459, "cubic metre", "m³");
            AddUnitType(0x45A, "dynamic viscosity", "Pa s");
            AddUnitType(0x45B, "specific heat capacity", "J/(kg K)");
            AddUnitType(0x45C, "thermal conductivity", "W/(m K)");
            AddUnitType(0x45D, "molar heat capacity", "J/(mol K)");
            AddUnitType(0x45E, "radiance", "W/(m² sr)");
            AddUnitType(0x45F, "catalytic concentration", "kat/m³");
        }

        /// <summary>
        /// Adds a built-in unit only if no entry with the same index exists yet. Index and notation
        /// index are stored as decimal strings and compared later through
        /// Extra.ParseHexDecStringToInt.
        /// </summary>
        private void AddUnitType(int index, string name, string symbol)
        {
            if (LookupUnitTypePerIndex(index) == null)
            {
                UnitTypeType ut = new UnitTypeType();
                ut.Index = index.ToString();

                int notationIndex = index;
                // The base index 0x400 itself is not offset, so "none" gets notation index 1024
                // rather than 0.
                if (index > 0x400)
                {
                    notationIndex = index - 0x400;
                }
                ut.NotationIndex = notationIndex.ToString();
                ut.Name = name;
                ut.Symbol = symbol;
                unitTypeList.Add(ut);
            }

        }

        /// <summary>
        /// Adds a unit from outside; it is dropped when null, when its Index is empty, or when a
        /// unit with the same parsed index is already present, so the entry already present wins.
        /// </summary>
        internal void AddUnitType(UnitTypeType unitTpye)
        {
            if (unitTpye != null)
            {
                if (!String.IsNullOrEmpty(unitTpye.Index))
                {
                    if (LookupUnitTypePerIndex(Extra.ParseHexDecStringToInt(unitTpye.Index)) == null)
                    {
                        unitTypeList.Add(unitTpye);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first unit whose parsed Index equals the argument, or null; entries with an
        /// empty Index are skipped.
        /// </summary>
        public UnitTypeType LookupUnitTypePerIndex(Int32 index)
        {
            return unitTypeList.FirstOrDefault(u => !String.IsNullOrEmpty(u.Index) && Extra.ParseHexDecStringToInt(u.Index) == index);
        }

        /// <summary>
        /// Returns the first unit whose parsed NotationIndex equals the argument, or null; if a
        /// dictionary unit shares a notation index with a built-in one, the built-in one is found.
        /// </summary>
        public UnitTypeType LookupUnitTypePerNotationIndex(Int32 nNotationIndex)
        {
            return unitTypeList.FirstOrDefault(u => !String.IsNullOrEmpty(u.NotationIndex) && Extra.ParseHexDecStringToInt(u.NotationIndex) == nNotationIndex);
        }

        #endregion

        #region InitReset/Load

        /// <summary>
        /// Raised synchronously from InitReset after a successful Load, with no error and not
        /// cancelled.
        /// </summary>
        public event AsyncCompletedEventHandler LoadCompleted;

        //Don't use "Reset()" method directly. For semphore purpose call "InitReset()" instead.
        public void InitReset(EcProtocolType protocalType, UInt64 nProdCode, UInt64 nRevNo, string drvDescripFilePath)
        {
            // When all four keys equal the stored ones nothing happens: no reload, no event and
            // IsReady is left as it is.
            if (this.protocalType != protocalType
                || this.nProdCode != nProdCode || this.nRevNo != nRevNo
                || this.drvDescripFilePath != drvDescripFilePath)
            {
                // Reset runs before the new keys are stored. If the file is missing, the stored
                // path is cleared so that a later identical call loads again.
                Reset();
                this.protocalType = protocalType;
                this.nProdCode = nProdCode;
                this.nRevNo = nRevNo;
                this.drvDescripFilePath = drvDescripFilePath;
                // Built from the new product code and revision, so it must follow the assignments
                // above.
                this.productionVersion = GetProductRevString();  // e.g. "AM8121-0000-0011"
                // When the file is missing an exception is thrown rather than reported. IsReady
                // becomes false in that case.
                if (File.Exists(drvDescripFilePath))
                {
                    // The tracer is created with the product string and not kept.
                    new DM2PerfermanceTracer("TcDriveManagerLib.ParaDataManager.InitReset @" + productionVersion);
                    // Load reports its own exceptions instead of throwing, so IsReady is set to
                    // true here even when parsing reported an error.
                    Load();
                    IsReady = true;
                    if (this.LoadCompleted != null)
                    {
                        this.LoadCompleted(this, new AsyncCompletedEventArgs(null, false, null));
                    }
                }
                else
                {
                    IsReady = false;
                    this.drvDescripFilePath = null;
                    // The message carries the requested path, because the stored one was cleared
                    // just before.
                    throw new Exception(String.Format("Description file '{0}' can not be found.", drvDescripFilePath));
                }
            }
        }

        /// <summary>
        /// Casts both 64-bit codes to int before converting them to the product string.
        /// </summary>
        internal string GetProductRevString()
        {
            return PrivalixProducts.ConvertProductCodeToString( (int)nProdCode, (int)nRevNo, 0, 2);
        }

        /// <summary>
        /// Sets IsReady from the async result and raises LoadCompleted, marking it cancelled when
        /// the result is not completed; nothing happens when no handler is attached.
        /// </summary>
        private void LoadCompletedCallback(IAsyncResult result)
        {
            if (this.LoadCompleted != null)
            {
                this.IsReady = result.IsCompleted;
                this.LoadCompleted(this, new AsyncCompletedEventArgs(null, !result.IsCompleted, result.AsyncState));
            }
        }

        public bool IsReady { get; private set; }

        /// <summary>
        /// True when the matched device has a Sci element; set only when Load finds a device list.
        /// </summary>
        public bool IsSciDescribed { get; private set; }

        /// <summary>
        /// Clears the gathered lists and restores the built-in unit table; the parsed description
        /// and matched device are left to be overwritten by Load.
        /// </summary>
        private void Reset()
        {
            this.basicDictionaryTypeList.Clear();
            this.moduleContentList.Clear();
            this.basicDiagnosticTypeList.Clear();

            this.unitTypeList.Clear();
            InitUnitTypeList();
        }

        public void Load()
        {
            try
            {
                // The pool is a shared singleton that returns the parsed description for a path.
                etherCatInfo = EtherCATDevicePool.Instance.GetEtherCATInfo(drvDescripFilePath);
                if (etherCatInfo?.Descriptions?.Devices != null)
                {
                    // Both codes are parsed with Extra.ParseHexDecStringToInt and compared as
                    // Int64; devices with a missing Type or empty codes are skipped, and the first
                    // match is taken.
                    etherCatDevice = etherCatInfo.Descriptions.Devices.FirstOrDefault(d => d.Type != null
                        && !String.IsNullOrEmpty(d.Type.ProductCode)
                        && !String.IsNullOrEmpty(d.Type.RevisionNo)
                        && Extra.ParseHexDecStringToInt(d.Type.ProductCode) == (Int64)nProdCode && Extra.ParseHexDecStringToInt(d.Type.RevisionNo) == (Int64)nRevNo);
                    IsSciDescribed = etherCatDevice?.Sci != null;
                    // Runs even when no device matched; the method then does nothing because it
                    // checks etherCatDevice.
                    GetherInfoFromEtherCatDeviceType();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported with the description path and not rethrown, so callers
                // get no error signal from Load.
                WriteReport(ex, drvDescripFilePath, false);
            }
        }

        /// <summary>
        /// Walks each profile of the matched device: its dictionary, inline or file-based, goes
        /// into the dictionary list and its new unit types into the unit list, and every
        /// diagnostics item goes into the diagnostics list. Modules are collected only when the
        /// device has slots.
        /// </summary>
        private void GetherInfoFromEtherCatDeviceType()
        {
            if (etherCatInfo != null && etherCatDevice != null)
            {
                if (etherCatDevice.Profile != null)
                {
                    foreach (DeviceTypeProfile profile in etherCatDevice.Profile)
                    {
                        if (profile.DictionaryItem != null)
                        {
                            if (profile.DictionaryItem is DictionaryType)
                            {
                                DictionaryType dic = (DictionaryType)profile.DictionaryItem;
                                // Added even when another profile already supplied a dictionary;
                                // no check for repeats is made here.
                                basicDictionaryTypeList.Add(dic);

                                if (dic.UnitTypes != null)
                                {
                                    foreach (var ut in dic.UnitTypes)
                                    {
                                        //Should be case insensitive
                                        if (!String.IsNullOrEmpty(ut.Index) && unitTypeList.FirstOrDefault(u => Extra.ParseHexDecStringToInt(u.Index) == Extra.ParseHexDecStringToInt(ut.Index)) == null)
                                        {
                                            // A dictionary unit is added only when no unit with
                                            // the same parsed index exists, so built-in units and
                                            // earlier dictionaries take precedence.
                                            unitTypeList.Add(ut);
                                        }
                                    }
                                }
                            }
                            else if (profile.DictionaryItem is string)
                            {
                                // The string is a file name relative to the folder of the
                                // description file, joined with a backslash.
                                string dictFilePath = Path.GetDirectoryName(this.drvDescripFilePath) + "\\" + (string)profile.DictionaryItem;
                                if (File.Exists(dictFilePath))
                                {
                                    // Returns null after reporting if the pool cannot read the
                                    // file, in which case nothing is added.
                                    DictionaryType dic = GetDictionaryType(dictFilePath);
                                    if (dic != null)
                                    {
                                        basicDictionaryTypeList.Add(dic);
                                        if (dic.UnitTypes != null)
                                        {
                                            foreach (var ut in dic.UnitTypes)
                                            {
                                                //Should be case insensitive
                                                if (!String.IsNullOrEmpty(ut.Index) && unitTypeList.FirstOrDefault(u => Extra.ParseHexDecStringToInt(u.Index) == Extra.ParseHexDecStringToInt(ut.Index)) == null)
                                                {
                                                    unitTypeList.Add(ut);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing dictionary file is reported and loading goes on
                                    // with the next profile item.
                                    WriteReport(String.Format(@"Dictionary file '{0}' can not be found.", dictFilePath), ReportType.Error);
                                }
                            }
                        }

                        if (profile.DiagItems != null)
                        {
                            // Each item may be a file name to load or an inline diagnostics
                            // object; every resolved one is appended.
                            foreach (object diagItem in profile.DiagItems)
                            {
                                if (diagItem is string)
                                {
                                    string diagFilePath = Path.GetDirectoryName(this.drvDescripFilePath) + "\\" + (string)diagItem;
                                    if (File.Exists(diagFilePath))
                                    {
                                        DiagnosticsType diag = GetDiagMessages(diagFilePath);
                                        if (diag != null)
                                        {
                                            basicDiagnosticTypeList.Add(diag);
                                        }
                                    }
                                    else
                                    {
                                        // A missing diagnostics file is reported and the remaining
                                        // items are still processed.
                                        WriteReport(String.Format(@"Diagnostics file '{0}' can not be found.", diagFilePath), ReportType.Error);
                                    }
                                }
                                else if (diagItem is DiagnosticsType)
                                {
                                    DiagnosticsType diag = (DiagnosticsType)diagItem;
                                    basicDiagnosticTypeList.Add(diag);
                                }
                            }
                        }
                    }
                }

                if (etherCatDevice.Slots != null)
                {
                    // Modules defined in the description file itself are added first, so on a
                    // duplicate ident they win over modules from referenced files.
                    FillModuleContentList(etherCatInfo.Descriptions?.Modules, this.drvDescripFilePath);
                    // InfoReference lists further files holding module definitions, resolved
                    // relative to the description file's folder.
                    if (etherCatInfo.InfoReference?.Length > ((int)0))
                    {
                        foreach (string moduleRefFileName in etherCatInfo.InfoReference)
                        {
                            String module_FilePath = Path.GetDirectoryName(this.drvDescripFilePath) + "\\" + moduleRefFileName;
                            // Unlike dictionary and diagnostics files, a missing module file is
                            // skipped without a report.
                            if (File.Exists(module_FilePath))
                            {
                                EtherCATModule ecatMoudle = GetEtherCATModuleType(module_FilePath);
                                if (ecatMoudle != null)
                                {
                                    FillModuleContentList(ecatMoudle.Modules, module_FilePath);
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Turns module definitions into ModuleContent entries, resolving each module's dictionary
        /// and diagnostics relative to the folder of whereIsModuleDefined. A module whose ident
        /// already appears in the list is reported and skipped, and a module that resolves neither
        /// a dictionary nor diagnostics is not added.
        /// </summary>
        private void FillModuleContentList(EtherCATModuleType[] modules, string whereIsModuleDefined)
        {
            if (modules?.Length > 0)
            {
                foreach (EtherCATModuleType ethercatModule in modules)
                {
                    ModuleContent content = null;

                    // Modules without a Type are skipped silently.
                    if (ethercatModule?.Type != null)
                    {
                        ModuleContent prevContent = null;
                        if (!String.IsNullOrEmpty(ethercatModule.Type.ModuleIdent))
                        {
                            //Should be case insensitive
                            prevContent = moduleContentList?.FirstOrDefault(p => !String.IsNullOrEmpty(p.Module?.Type?.ModuleIdent) && p.Module.Type.ModuleIdent.ParseHexDecStringToUint() == ethercatModule.Type.ModuleIdent.ParseHexDecStringToUint());
                            if (prevContent != null)
                            {
                                // The earlier definition is kept; the report names both files.
                                WriteReport("The module type with '" + ethercatModule.Type.ModuleIdent + " is mutilple defined in '" + prevContent.ModuleFilePath + "' and '" + whereIsModuleDefined + "'", ReportType.Error);
                            }

                        }

                        // A module with an empty ident is never treated as a duplicate, but
                        // LookupModuleType cannot find it later.
                        if (prevContent == null && ethercatModule.Profile != null)
                        {
                            content = new ModuleContent { Module = ethercatModule, ModuleFilePath = whereIsModuleDefined };

                            if (ethercatModule.Profile.DictionaryItem != null)
                            {
                                if (ethercatModule.Profile.DictionaryItem is string)
                                {
                                    // The path is relative to the file that defined the module,
                                    // which may be a referenced module file rather than the
                                    // description file.
                                    string dictFilePath = Path.GetDirectoryName(whereIsModuleDefined) + "\\" + (string)ethercatModule.Profile.DictionaryItem;
                                    if (File.Exists(dictFilePath))
                                    {
                                        DictionaryType dic = GetDictionaryType(dictFilePath);
                                        if (dic != null)
                                        {
                                            content.Dictionary = dic;
                                            // The path is set only for file-based dictionaries;
                                            // for inline ones it stays null.
                                            content.DictionaryFilePath = dictFilePath;
                                        }
                                    }
                                    else
                                    {
                                        WriteReport(String.Format(@"Dictionary file '{0}' can not be found", dictFilePath), ReportType.Error);
                                    }
                                }
                                else if (ethercatModule.Profile.DictionaryItem is DictionaryType)
                                {
                                    DictionaryType dic = ethercatModule.Profile.DictionaryItem as DictionaryType;
                                    if (dic != null)
                                    {
                                        // Inline dictionaries leave DictionaryFilePath null.
                                        content.Dictionary = dic;
                                    }
                                }
                            }

                            if (ethercatModule.Profile.DiagItems != null)
                            {
                                // Only one diagnostics object is kept per module: each resolved
                                // item replaces the previous one, so the last one wins.
                                foreach (object diagItem in ethercatModule.Profile.DiagItems)
                                {
                                    if (diagItem is string)
                                    {
                                        string diagFilePath = Path.GetDirectoryName(whereIsModuleDefined) + "\\" + (string)diagItem;
                                        if (File.Exists(diagFilePath))
                                        {
                                            DiagnosticsType diag = GetDiagMessages(diagFilePath);
                                            if (diag != null)
                                            {
                                                content.Diagnostics = diag;
                                                // DiagnosticsFilePath follows the last file-based
                                                // diagnostics; a later inline item replaces
                                                // Diagnostics but leaves this path as it was.
                                                content.DiagnosticsFilePath = diagFilePath;
                                            }
                                        }
                                        else
                                        {
                                            WriteReport(String.Format(@"Diagnostics file '{0}' can not be found.", diagFilePath), ReportType.Error);
                                        }
                                    }
                                    else if (diagItem is DiagnosticsType)
                                    {
                                        DiagnosticsType diag = diagItem as DiagnosticsType;
                                        if (diag != null)
                                        {
                                            content.Diagnostics = diag;
                                        }
                                    }
                                }
                            }
                        }

                        // Covers a null content too: a duplicate or a module without a profile
                        // leaves content null and is not added.
                        if(content?.Dictionary != null || content?.Diagnostics != null)
                        {
                            moduleContentList.Add(content);  // New Module
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Reads the diagnostics file through the shared pool and returns its messages; read errors
        /// are reported with the path and give null, as does a null result from the pool.
        /// </summary>
        private DiagnosticsType GetDiagMessages(string diagFilePath)
        {
            try
            {
                EtherCATDiag etherCatDiag = EtherCATDevicePool.Instance.GetEtherCATDiag(diagFilePath);
                if (etherCatDiag != null) return etherCatDiag.DiagMessages;
            }
            catch (Exception ex)
            {
                WriteReport(ex, diagFilePath, false);
            }

            return null;
        }

        /// <summary>
        /// Reads a dictionary file through the shared pool; errors are reported and give null, so
        /// callers only have to check for null.
        /// </summary>
        private DictionaryType GetDictionaryType(string dictFilePath)
        {
            try
            {
                EtherCATDict etherCatDict = EtherCATDevicePool.Instance.GetEtherCATDict(dictFilePath);
                if (etherCatDict != null) return etherCatDict.Dictionary;
            }
            catch (Exception ex)
            {
                WriteReport(ex, dictFilePath, false);
            }

            return null;
        }

        /// <summary>
        /// Reads a module definition file through the shared pool, reporting errors and returning
        /// null on failure.
        /// </summary>
        private EtherCATModule GetEtherCATModuleType(string moduleFilePath)
        {
            try
            {
                EtherCATModule ecModule = EtherCATDevicePool.Instance.GetEtherCATModule(moduleFilePath);
                if (ecModule != null) return ecModule;
            }
            catch (Exception ex)
            {
                WriteReport(ex, moduleFilePath, false);
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Pairs a module definition with the dictionary and diagnostics resolved for it and the
        /// files they came from; a path is null when the data was inline or could not be loaded.
        /// </summary>
        internal class ModuleContent
        {
            #region Members
            internal ModuleType Module;
            /// <summary>
            /// File in which the module was defined; it is the base folder for the module's
            /// referenced files and is named in duplicate reports.
            /// </summary>
            internal string ModuleFilePath;
            internal DictionaryType Dictionary;
            internal string DictionaryFilePath;
            internal DiagnosticsType Diagnostics;
            internal string DiagnosticsFilePath;
            #endregion
        }
    }
}
