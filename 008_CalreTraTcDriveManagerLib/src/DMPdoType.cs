using Privalix.TcDriveCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Pdo in a dictionary class.
    /// </summary>
    public class DMPdoType : DMReportable
    {
        private int smId;
        private TcBaseData.PdoTypeEnum pdoTypeEnum;
        private ParaDataManager paraManager;
        private TcBaseData.EtherCATModuleType moduleInESI;
        private TcBaseData.EtherCATSlavePdoType pdo;
        private int? nSlotGroupId;
        private bool excludeIfHasCrc32 = true;   // default: a PDO with CRC32 gets no entries

        public TcBaseData.PdoTypeEnum PdoType { get { return this.pdoTypeEnum; } }

        /// <summary>
        /// Refrenced slot if we are in a modular device. The pdo data is initialized in this slot.
        /// </summary>
        public TcBaseData.EtherCATSlaveSlot Slot { get; private set; }


        /// <summary>
        /// Instance constructor
        /// </summary>
        /// <param name="smId">Sync manager id used when the PDO is included.</param>
        /// <param name="pdoTypeEnum">Pdo type.</param>
        /// <param name="pdo">The ESI pdo.</param>
        /// <param name="paraManager">The parameter data manager of the device.</param>
        /// <param name="slot">Referenced slot in a modular device, or null.</param>
        /// <param name="reporter">Reporter for errors.</param>
        public DMPdoType(int smId, TcBaseData.PdoTypeEnum pdoTypeEnum, TcBaseData.EtherCATSlavePdoType pdo,
                            ParaDataManager paraManager, TcBaseData.EtherCATSlaveSlot slot, ITcDriveReporter reporter) :
            base(reporter)
        {
            this.smId = smId;
            this.pdoTypeEnum = pdoTypeEnum;
            this.pdo = pdo;             // ESI pdo types
            this.paraManager = paraManager;
            this.Slot = slot;            
            
            if (slot != null)
            {
                if(!string.IsNullOrEmpty(slot.SlotGroup))
                {
                    this.nSlotGroupId = TcBaseData.Extra.ParseHexDecStringToInt(slot.SlotGroup);
                }

                uint? nMouduleIndent;
                // Null when the slot has no module or no ModuleIdent; a null ident then only
                // matches ESI modules whose own ident is also null.
                nMouduleIndent = slot.Module?.ModuleIdent == null ? default(uint?) : TcBaseData.Extra.ParseHexDecStringToUint(slot.Module.ModuleIdent);

                // Compares module idents as parsed unsigned values, so differing string spellings
                // of the same ident still match.
                this.moduleInESI = paraManager?.ESIData?.Descriptions?.Modules?.FirstOrDefault(m => m.Type != null 
                                                                                        && (m.Type.ModuleIdent == null ? default(uint?) : TcBaseData.Extra.ParseHexDecStringToUint(m.Type.ModuleIdent)) == nMouduleIndent);
            }

            // Check if the PDO has a CRC list (if it is possible to have a crc sum on the PDO)
            if (!String.IsNullOrEmpty(moduleInESI?.Crc32))
            {
                this.HasCrc32 = true;
            }
        }

        public bool HasCrc32 { get; private set; }

        public TcBaseData.EtherCATSlavePdoType Pdo { get { return this.pdo; } }

        /// <summary>
        /// Function to lookup the exlcudes list of a certain PDO and return it.
        /// </summary>
        /// <returns>An array of exculde PDOs. Null or an array with the length = 0 if no excludes found.</returns>
        internal TcBaseData.PdoTypeExclude[] GetExcludes()
        {
            TcBaseData.PdoTypeExclude[] returnExcludes = null;
            // A PDO without an index never gets excludes, and null is returned.
            if (!String.IsNullOrEmpty(this.pdo?.Index?.Value))  // excludes defined in PDO
            {
                if(this.pdo.Exclude != null)
                {
                    returnExcludes = this.pdo.Exclude;
                }
                else if(paraManager.ProductCode == 0X1B7D3050 || paraManager.ProductCode == 0X1B873050 )
                {
                    if (paraManager.EtherCatDevice != null) // sometimes there is no ESI list
                    {
                        if(this.moduleInESI != null)
                        {
                            // Input PDOs are matched against the Tx list and output PDOs against
                            // the Rx list; a CoE-type PDO matches neither and gets no excludes.
                            if (this.moduleInESI.TxPdo != null && this.PdoType == TcBaseData.PdoTypeEnum.Tx)
                            {
                                var moduleILTxPdo = this.moduleInESI.TxPdo.FirstOrDefault(p => p.Index?.Value != null &&
                                                TcBaseData.Extra.ParseHexDecStringToInt(p.Index.Value) == TcBaseData.Extra.ParseHexDecStringToInt(this.pdo.Index.Value));
                                if ( moduleILTxPdo != null)
                                {
                                    returnExcludes = moduleILTxPdo.Exclude;
                                }
                            }
                            else if (this.moduleInESI.RxPdo != null && this.PdoType == TcBaseData.PdoTypeEnum.Rx)
                            {
                                var moduleILRxPdo = this.moduleInESI.RxPdo.FirstOrDefault(p => p.Index?.Value != null &&
                                                TcBaseData.Extra.ParseHexDecStringToInt(p.Index.Value) == TcBaseData.Extra.ParseHexDecStringToInt(this.pdo.Index.Value));
                                if (moduleILRxPdo != null)
                                {
                                    returnExcludes = moduleILRxPdo.Exclude;
                                }
                            }
                        }
                        else
                        {
                            if (paraManager.EtherCatDevice.TxPdo != null && this.PdoType == TcBaseData.PdoTypeEnum.Tx)
                            {
                                var mainDeviceTxPdo = paraManager.EtherCatDevice.TxPdo.FirstOrDefault(p => p.Index?.Value != null &&
                                                TcBaseData.Extra.ParseHexDecStringToInt(p.Index.Value) == TcBaseData.Extra.ParseHexDecStringToInt(this.pdo.Index.Value));
                                if (mainDeviceTxPdo != null)
                                {
                                    returnExcludes = mainDeviceTxPdo.Exclude;
                                }
                            }
                            else if (paraManager.EtherCatDevice.RxPdo != null && this.PdoType == TcBaseData.PdoTypeEnum.Rx)
                            {
                                var mainDeviceRxPdo = paraManager.EtherCatDevice.RxPdo.FirstOrDefault(p => p.Index?.Value != null && 
                                                TcBaseData.Extra.ParseHexDecStringToInt(p.Index.Value) == TcBaseData.Extra.ParseHexDecStringToInt(this.pdo.Index.Value));   
                                if (mainDeviceRxPdo != null)
                                {
                                    returnExcludes = mainDeviceRxPdo.Exclude;
                                }
                            }
                        }
                    }
                    // copy this exlude to list of PDO
                    if( returnExcludes != null && returnExcludes.Length != 0)
                    {
                        // Deep copies are cached on the PDO, so later calls take the first branch
                        // and skip this lookup. An empty result is not cached and is looked up
                        // again each time.
                        this.pdo.Exclude = new TcBaseData.PdoTypeExclude[returnExcludes.Length];
                        for (int i = 0; i < returnExcludes.Length; i++)
                        {
                            this.pdo.Exclude[i] = returnExcludes[i].Clone();
                        }
                    }
                }
            }
            return returnExcludes;
        }

        /// <summary>
        /// Should this PDO be included - or always be included.
        /// </summary>
        public bool IsFixed
        {
            // True only when Fixed is both specified and set; an unspecified Fixed counts as
            // false.
            get { return this.pdo != null && this.pdo.FixedSpecified && this.pdo.Fixed; }
        }

        /// <summary>
        /// Is this PDO mandatory.
        /// </summary>
        public bool IsMandatory
        {
            get { return this.pdo != null && this.pdo.MandatorySpecified && this.pdo.Mandatory; }
        }


        public int? SlotGroupId { get { return this.nSlotGroupId; } }

        /// <summary>
        /// Is this PDO included in the device setting.
        /// Setting this property to true or false will result in adding or removing the
        /// pdo from the device settings.
        /// </summary>
        public bool IsIncluded
        {
            get
            {
                // A PDO counts as included whenever its sync manager number is positive; Sm 0
                // means not assigned.
                return pdo.Sm > 0;
            }
            set
            {
                // Setting the current state again is a no-op, so Sm is not overwritten with smId
                // if it already holds another positive value.
                if ((pdo.Sm > 0) == value)
                {
                    return;
                }

                if (value == true)
                {
                     //Add to device settings
                    this.pdo.SmSpecified = true;
                    // The constructor's smId is written here, so the sync manager chosen at
                    // construction decides where the PDO lands.
                    this.pdo.Sm = smId;
                }
                else  
                    // remove from excluded device settings
                {
                    this.pdo.SmSpecified = false;
                    this.pdo.Sm = 0;
                }
            }
        }

        /// <summary>
        /// Maximum number of entries that could be assigned to this PDO.
        /// null means no limit.
        /// </summary>
        public int? MaxEntryNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Function to fill this PDO map with the objects of the provided list.
        /// </summary>
        /// <param name="paralist">List of ALL devicedescriptions of the current device.</param>
        public void Update(List<ParaData> paralist)
        {
            try
            {
                // Cleared first so that an early return or an exception leaves an empty list
                // rather than stale entries.
                this.allEntries.Clear();
                // excludeIfHasCrc32 is true by default and nothing in this class changes it, so
                // every PDO with a CRC32 module gets no entries.
                if (this.HasCrc32 && this.excludeIfHasCrc32)
                {
                    // normally with CRC32, no entries could be found,
                    return;       // if Checksum is true, do not further check into the PDO content
                }
                else if (pdo != null && paraManager != null)  //add entries to  DMPdoType
                {
                    // Checked in the opposite order from IsFixed, with the same result: both flags
                    // must be set.
                    if (pdo.Fixed && pdo.FixedSpecified)
                    {
                        if (pdo.Entry != null)
                        {
                            foreach (var entry in pdo.Entry)
                            {
                                // Entries with index 0 are skipped. They are treated as padding
                                // rather than mappable objects.
                                if(entry.Index != null && TcBaseData.Extra.ParseHexDecStringToInt(entry.Index.Value) != 0)
                                {
                                    var newentry = entry.Clone();
                                    // Clones are marked fixed so ExcludeEntry can never remove
                                    // them.
                                    newentry.Fixed = pdo.Fixed;
                                    this.allEntries.Add(newentry);
                                }
                            }
                        }
                    }
                    else
                    {
                        // check all available entries
                        if (!String.IsNullOrEmpty(pdo.Index?.Value))
                        {
                            int nIndex = TcBaseData.Extra.ParseHexDecStringToInt(pdo.Index.Value);
                            TcBaseData.PropertyType propertyInPdoMapping = null;

                            // Relies on the enum order: every protocol from CoE up to, but not
                            // including, FoE is handled as CoE.
                            if(paraManager.ProtocalType >= EcProtocolType.CoE_DS402 && paraManager.ProtocalType < EcProtocolType.FoE )  // CoE
                            {
                                var indexdatapdo = paralist.FirstOrDefault(p => p.Index == nIndex);

                                if ( indexdatapdo != null)
                                {
                                    // One item of the mapping object is taken to be the entry
                                    // count rather than an entry. For example, 9 items give a
                                    // maximum of 8 entries. When no object matches, MaxEntryNumber
                                    // keeps its previous value.
                                    MaxEntryNumber = indexdatapdo.Items.Count - 1;
                                }

                                var coepdo = indexdatapdo as CoEData;
                                if (coepdo != null)
                                {
                                    // Takes the first property whose name begins with "PdoMap",
                                    // and passes its name on as the mapping filter.
                                    propertyInPdoMapping = coepdo.Properties?.FirstOrDefault(p => p.Name.StartsWith("PdoMap"));   // Lookup pdo properties of the current pdo 

                                    // This replaces the list instance, so a reference taken
                                    // earlier from AllEntries no longer sees the new entries.
                                    allEntries = ProcessDataManager.LookupAllAvaiibleEntries(paraManager, paralist, this.PdoType, this.Slot,
                                        coepdo.SlotId, coepdo.ModuleIndent, propertyInPdoMapping?.Name, Reporter);

                                    // lookup in ESI data and copy “Fixed“ attribute to all available entries.
                                    foreach (var entry in allEntries)
                                    {
                                        var entryInPdoESI = LookupEntryInPdo(entry);
                                        if (entryInPdoESI != null)
                                        {
                                            var eisEntry = entryInPdoESI.FirstOrDefault();
                                            if (eisEntry != null)
                                            {
                                                // Copies Fixed from the first matching ESI entry
                                                // onto the available entry, so fixed entries stay
                                                // protected from removal.
                                                entry.Fixed = eisEntry.Fixed;
                                            }
                                        }
                                    }
                                }

                            }
                            else if(paraManager.ProtocalType == EcProtocolType.SoE)   // SoE
                            {
                                allEntries = ProcessDataManager.LookupAllAvaiibleEntries(paraManager, paralist, this.PdoType, this.Slot, null, null, null, Reporter);

                                foreach (var entry in allEntries)
                                {
                                    var entryInPdoESI = LookupEntryInPdo(entry);
                                    if (entryInPdoESI != null)
                                    {
                                        var eisEntry = entryInPdoESI.FirstOrDefault();
                                        if (eisEntry != null)
                                        {
                                            entry.Fixed = eisEntry.Fixed;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Any failure is reported rather than thrown, and allEntries may then be left
                // partly filled.
                WriteReport(x);
            }
        }

        private List<TcBaseData.EtherCATSlavePdoEntryType> allEntries = new List<TcBaseData.EtherCATSlavePdoEntryType>(); // Entry include fixed and flexible entries
        public List<TcBaseData.EtherCATSlavePdoEntryType> AllEntries
        {
            get { return this.allEntries;  }
        }

        public event EventHandler ContentChanged;
        /// <summary>
        /// Function to send event indicate some information has changed.
        /// </summary>
        public void NotifyContentChanged()
        {
            if (ContentChanged != null)
                ContentChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Function to lookup the PDO for the entry
        /// </summary>
        /// <param name="dmentry">An existing dm object</param>
        /// <returns>An enmerable, containing all entries that are available in the PDO and be a comparable to dmntry.</returns>
        private IEnumerable<TcBaseData.EtherCATSlavePdoEntryType> LookupEntryInPdo(TcBaseData.EtherCATSlavePdoEntryType dmentry)
        {
            // Returns null when the PDO has no entry list, and callers treat null as no match. The
            // query is lazy and is evaluated against the current list.
            if (dmentry != null && pdo.Entry != null)
            {
                IEnumerable<TcBaseData.EtherCATSlavePdoEntryType> matches =  pdo.Entry.Where(
                        e=>TcBaseData.Extra.ParseHexDecStringToInt(e.Index.Value) == TcBaseData.Extra.ParseHexDecStringToInt(dmentry.Index.Value) &&
                        ((string.IsNullOrEmpty(e.SubIndex) && string.IsNullOrEmpty(dmentry.SubIndex) ||       // zero and zero
                        (!string.IsNullOrEmpty(e.SubIndex) && !string.IsNullOrEmpty(dmentry.SubIndex) &&
                        TcBaseData.Extra.ParseHexDecStringToInt(e.SubIndex) == TcBaseData.Extra.ParseHexDecStringToInt(dmentry.SubIndex))))); // not empty and are equal
                return matches;
            }
            return null;
        }

        /// <summary>
        /// Function to lookup the PDO entries for an index and subindex.
        /// </summary>
        /// <param name="nIndex">Integer value of the index to lookup.</param>
        /// <param name="nSubIndex">Integer value of the subindex to lookup.</param>
        /// <returns>All matching entries of the PDO, or null if the PDO has no entry list.</returns>
        internal IEnumerable<TcBaseData.EtherCATSlavePdoEntryType> LookupEntryInPdo(int nIndex, int nSubIndex)
        {
            if (pdo.Entry != null)
            {
                IEnumerable<TcBaseData.EtherCATSlavePdoEntryType> matches = pdo.Entry.Where(
                        e => e.Index != null && TcBaseData.Extra.ParseHexDecStringToInt(e.Index.Value) == nIndex &&
                        (!string.IsNullOrEmpty(e.SubIndex) && TcBaseData.Extra.ParseHexDecStringToInt(e.SubIndex) == nSubIndex));   // not empty and are equal
                return matches;
            }
            return null;
        }

        /// <summary>
        /// Function to check the number of PDO entrie
        /// </summary>
        /// <param name="dmentry">Created DM Object to test,</param>
        /// <returns>True if one more entry may be added to the PDO.</returns>
        public bool CheckSumEntryNumber(TcBaseData.EtherCATSlavePdoEntryType dmentry)
        {
            if (pdo.Entry != null)
            {
                // if Max entry number is null, means no limit
                if (!this.MaxEntryNumber.HasValue)
                {
                    return true;
                }
                else if ((pdo.Entry.Count + 1) <= this.MaxEntryNumber.Value)
                {
                    return true;
                }
                return false;
            }
            // A PDO without an entry list is never limited here.
            return true;
        }
        /// <summary>
        /// Function to lookup the DM object in the current PDO.
        /// </summary>
        /// <param name="dmentry">A created DM Object to lookup in.</param>
        /// <returns>True if one object in the list is comparable to the provided one.</returns>
        public bool IsEntryIncluded(TcBaseData.EtherCATSlavePdoEntryType dmentry)
        {
            IEnumerable<TcBaseData.EtherCATSlavePdoEntryType> entries = this.LookupEntryInPdo(dmentry);
            if (entries == null)
            {
                return false;
            }
            return ((entries.Count() > 0));
        }
        /// <summary>
        /// Include an element in the list of dm elements.
        /// if the element exists, this function will not duplicate the element.
        /// </summary>
        /// <param name="dmentry">A new dm element.</param>
        /// <returns>True if on element was added, false if the process failed.</returns>
        public bool IncludeEntry(TcBaseData.EtherCATSlavePdoEntryType dmentry)
        {
            bool bentryAdded = false;

            IEnumerable<TcBaseData.EtherCATSlavePdoEntryType> entries = this.LookupEntryInPdo(dmentry);
            // Adds only when no matching entry exists, so repeated calls never duplicate an entry.
            // When the entry list is null, entries is null and the list is created before the Add.
            if ((entries == null) || (entries != null && entries.Count() == 0))
            {
                if (CheckSumEntryNumber(dmentry))
                {
                    if (this.pdo.Entry == null)
                    {
                        this.pdo.Entry = new List<TcBaseData.EtherCATSlavePdoEntryType>();
                    }
                    this.pdo.Entry.Add(dmentry);
                    bentryAdded = true;
                }
            }
            return bentryAdded;
        }

        /// <summary>
        /// Exclude (remove) an entry from the list of entries.
        /// </summary>
        /// <param name="dmentry">The DM Entry to exclude (or remove) from the PDO entry list.</param>
        /// <returns>True if the entry was available and could be removed.</returns>
        public bool ExcludeEntry(TcBaseData.EtherCATSlavePdoEntryType dmentry)
        {
            bool bentryRemoved = false;

            int i = 0;
            // The index advances only when nothing is removed, because removing shifts the next
            // entry into slot i. This way every matching non-fixed entry is removed, including
            // duplicates.
            while (i < this.pdo.Entry.Count)
            {
                var entry = this.pdo.Entry[i];
                if ((!entry.Fixed)   // can not remove the fixed entries
                    && TcBaseData.Extra.ParseHexDecStringToInt(entry.Index.Value) == TcBaseData.Extra.ParseHexDecStringToInt(dmentry.Index.Value) &&
                     ((string.IsNullOrEmpty(entry.SubIndex) && string.IsNullOrEmpty(dmentry.SubIndex) ||       
                        (!string.IsNullOrEmpty(entry.SubIndex) && !string.IsNullOrEmpty(dmentry.SubIndex) &&
                        TcBaseData.Extra.ParseHexDecStringToInt(entry.SubIndex) == TcBaseData.Extra.ParseHexDecStringToInt(dmentry.SubIndex))))) // zero and zero are nesessary, otherwise, more than one entries will be removed
                {
                    this.pdo.Entry.Remove(entry);
                    bentryRemoved = true;
                }
                else
                {
                    i++;
                }
            }
            return bentryRemoved;
        }

        /// <summary>
        /// Exclude (remove) all entries that comply to the provided index, subindex combination.
        /// </summary>
        /// <param name="nIndex">Integer value of the index.</param>
        /// <param name="nSubIndex">Integer value of the subindex.</param>
        public bool ExcludeEntry(int nIndex, int nSubIndex)
        {
            bool bentryRemoved = false;

            int i = 0;
            while (i < this.pdo.Entry.Count)
            {
                var entry = this.pdo.Entry[i];
                // Fixed entries are never removed, and an empty sub-index never matches an integer
                // sub-index.
                if ((!entry.Fixed) && TcBaseData.Extra.ParseHexDecStringToInt(entry.Index.Value) == nIndex &&
                        (!string.IsNullOrEmpty(entry.SubIndex) && TcBaseData.Extra.ParseHexDecStringToInt(entry.SubIndex) == nSubIndex)) // not empty and are equal
                {
                    this.pdo.Entry.Remove(entry);
                    bentryRemoved = true;
                }
                else
                {
                    i++;
                }
            }
            return bentryRemoved;
        }
    }
}
