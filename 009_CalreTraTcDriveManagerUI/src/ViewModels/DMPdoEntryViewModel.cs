/*
 * Presents one EtherCAT PDO entry in a list owned by a DMPdoViewModel, with its selection, enabled
 * state, sort order and oversampling. On construction it looks in the owning PDO for entries with
 * the same index and subindex. The first match becomes the entry used throughout, and more than
 * one match marks the entry as oversampled. IsIncluded reads and writes the selection kept by the
 * owner, and SetOversampling rewrites the owner's PDO entry list and then recomputes the owner's
 * IsIncluded.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMPdoEntryViewModel : ObservableObject, IComparable<DMPdoEntryViewModel>
    {
        /// <summary>
        /// The entry used for selection, display and sorting; it can differ from the entry given to
        /// the constructor.
        /// </summary>
        private EtherCATSlavePdoEntryType agentPdoEntry;
        private DMPdoViewModel dmpdoVM;

        internal EtherCATSlavePdoEntryType PdoEntry { get { return this.agentPdoEntry; } }

        internal DMPdoViewModel DMPdoVM { get { return this.dmpdoVM; } }

        public DMPdoEntryViewModel(EtherCATSlavePdoEntryType pdoEntry, DMPdoViewModel dmpdoVM)
        {
            this.Init(pdoEntry, dmpdoVM);
        }

        private DMPdoEntryViewModel()
        {
        }

        private void Init(EtherCATSlavePdoEntryType pdoEntry, DMPdoViewModel dmpdoVM)
        {
            this.dmpdoVM = dmpdoVM;

            EtherCATSlavePdoEntryType adsInfoPdoEntry = pdoEntry;
            IEnumerable<EtherCATSlavePdoEntryType> otherPdoEntries = null;
            // Indices and subindices are compared after parsing, so hex and decimal spellings of
            // the same number match. Example: four entries with index 0x6064 and subindex 0 give
            // OversampleFactor 4 and switch on the PDO's DetectOversampling.
            if (dmpdoVM?.DMPdoModel?.Pdo != null && pdoEntry != null)
            {
                try
                {
                    // The query is deferred, so it runs again on each Count and FirstOrDefault
                    // call.
                    otherPdoEntries = from e in dmpdoVM.DMPdoModel.Pdo.Entry
                                      where e.Index.Value.ParseHexDecStringToInt() == pdoEntry.Index.Value.ParseHexDecStringToInt()
                                            && e.SubIndex.ParseHexDecStringToInt() == pdoEntry.SubIndex.ParseHexDecStringToInt()
                                      select e;

                    if (otherPdoEntries != null && otherPdoEntries.Count() > 0)
                    {
                        adsInfoPdoEntry = otherPdoEntries.FirstOrDefault();
                        if (otherPdoEntries.Count() > 1)
                        {
                            this.OversampleFactor = otherPdoEntries.Count();
                            this.IsOversampled = true;
                            if (!dmpdoVM.DMPdoModel.Pdo.DetectOversampling)
                            {
                                dmpdoVM.DMPdoModel.Pdo.DetectOversampling = true;
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            // If the owner or the entry is missing, or parsing throws, the given entry is kept and
            // the oversampling properties keep their defaults.
            this.agentPdoEntry = adsInfoPdoEntry;

            // Info names the owning PDO and marks fixed entries; with no owner it holds only the
            // prefix.
            this.Info = "PDO: " + dmpdoVM?.DisplayName;
            if (pdoEntry != null && pdoEntry.Fixed)
            {
                this.Info += " (fixed)";
            }
        }

        /// <summary>
        /// The selection is owned by the DMPdoViewModel. SetProperty on a local copy reports a
        /// change and writes back only when the new value differs from the stored one.
        /// </summary>
        public bool IsIncluded
        {
            get { return this.dmpdoVM.GetSelection(this.agentPdoEntry); }
            set
            {
                bool pv = this.dmpdoVM.GetSelection(this.agentPdoEntry);
                if (this.SetProperty(ref pv, value))
                {
                    this.dmpdoVM.SetSelection(this.agentPdoEntry, pv);
                }
            }
        }

        public bool IsEnabled
        {
            get 
            {
                // The entry is editable only when neither it nor its owning PDO model is fixed; a
                // missing entry or model gives false.
                if (this.agentPdoEntry != null && !this.agentPdoEntry.Fixed)
                {
                    return dmpdoVM?.DMPdoModel != null && !dmpdoVM.DMPdoModel.IsFixed;
                }

                return false;
            }
        }

        public double OpacityVM
        {
            get
            {
                // Fixed entries are drawn dimmed at 0.6 opacity.
                if (!this.agentPdoEntry.Fixed)
                {
                    return 1;
                }
                else
                {
                    return 0.6;
                }
            }
        }

        public string Info { get; private set; }

        public string LinkedWith { get; set; }

        public bool HasLinkedWith { get { return !string.IsNullOrEmpty(this.LinkedWith); } }

        public string DisplayName
        {
            get
            {
                string ret = string.Empty;

                if (this.agentPdoEntry != null)
                {
                    int ind = this.agentPdoEntry.Index.Value.ParseHexDecStringToInt();
                    int subInd = this.agentPdoEntry.SubIndex.ParseHexDecStringToInt();
                    // The name is taken in culture 1033 (English, United States).
                    string name = this.agentPdoEntry.Name.GetCultureName(1033);
                    string dataType = this.agentPdoEntry.DataType.Value;
                    string bitLength = this.agentPdoEntry.BitLen.ToString();

                    // SoE entries show the channel string and the IDN text built from the index
                    // instead of the hex index and subindex.
                    if (this.dmpdoVM.ProtocalType == EcProtocolType.SoE)
                    {
                        ret = string.Format("{2} {0} ({1}; {3}; {4}bit)", name, SoE.GetIDNstr((ushort)ind),
                                            this.dmpdoVM.SoEChannelString, dataType, bitLength);
                    }
                    else //CoE
                    {
                        // Example: name Statusword, index 0x6041, subindex 0, type UINT and 16
                        // bits give "Statusword (0x6041:00; UINT; 16bit)".
                        ret = string.Format("{0} (0x{1:X4}:{2:X2}; {3}; {4}bit)", name, ind, subInd, dataType, bitLength);
                    }
                }

                return ret;
            } 
        }

        /// <summary>
        /// Sorts by parsed index, then subindex; a null other sorts before this entry, and a parse
        /// failure makes the two compare equal.
        /// </summary>
        public int CompareTo(DMPdoEntryViewModel other)
        {
            if (other == null)
            {
                return 1;
            }

            int ret;

            try
            {
                int indexSortPara1 = this.agentPdoEntry.Index.Value.ParseHexDecStringToInt();
                ret = indexSortPara1.CompareTo(other.agentPdoEntry.Index.Value.ParseHexDecStringToInt());
                if (ret == 0)
                {
                    indexSortPara1 = this.agentPdoEntry.SubIndex.ParseHexDecStringToInt();
                    ret = indexSortPara1.CompareTo(other.agentPdoEntry.SubIndex.ParseHexDecStringToInt());
                }

                return ret;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public bool IsOversampled { get; private set; }

        public int OversampleFactor { get; private set; }

        /// <summary>
        /// Works only on an enabled entry with an entry list present, and returns true when the
        /// list was changed. ExcludeEntry is applied to the current entry, and then either
        /// oversampleFactor clones or the entry itself are added back.
        /// </summary>
        internal bool SetOversampling(bool shouldOversample, int oversampleFactor)
        {
            bool ret = false;
            if (this.IsEnabled)
            {
                if (this.agentPdoEntry != null)
                {                    
                    if (this.dmpdoVM?.DMPdoModel?.Pdo?.Entry != null)
                    {
                        this.dmpdoVM.DMPdoModel.ExcludeEntry(this.agentPdoEntry);

                        if (shouldOversample)
                        {
                            for (int i = 0; i < oversampleFactor; i++)
                            {
                                EtherCATSlavePdoEntryType oversampleEntry = this.agentPdoEntry.Clone();
                                var NameVector = oversampleEntry.Name.GetCultureNameType(1033);
                                // The first clone keeps its name and later ones get a suffix; for
                                // example, factor 3 on Pos gives Pos, Pos_1 and Pos_2.
                                if (i > 0)
                                {
                                    NameVector.Value = NameVector.Value + string.Format("_{0}", i);
                                }
                                this.dmpdoVM.DMPdoModel.Pdo.Entry.Add(oversampleEntry);
                            }
                            if (!this.dmpdoVM.DMPdoModel.Pdo.DetectOversampling)
                            {
                                this.dmpdoVM.DMPdoModel.Pdo.DetectOversampling = true;
                            }
                            ret = true;
                        }
                        else
                        {
                            this.dmpdoVM.DMPdoModel.Pdo.Entry.Add(this.agentPdoEntry);
                            ret = true;
                        }

                        if (ret)
                        {
                            // The owner counts as included when any entry in AllEntries is still
                            // included.
                            bool isOneEntryIncluded = false;
                            foreach (EtherCATSlavePdoEntryType pdoEntry in this.dmpdoVM.DMPdoModel.AllEntries)
                            {
                                if (this.dmpdoVM.DMPdoModel.IsEntryIncluded(pdoEntry))
                                {
                                    isOneEntryIncluded = true;
                                    break;
                                }
                            }
                            this.dmpdoVM.IsIncluded = isOneEntryIncluded;
                        }
                    }
                }
            }

            return ret;
        }
    }
}
