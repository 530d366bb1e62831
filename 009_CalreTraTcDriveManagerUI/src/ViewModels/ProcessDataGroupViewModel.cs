using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using System.Text.RegularExpressions;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
#if PDO_PAIR_REPEATS // repeats of the PDO import entry pairs that stand in their own files
    /// <summary>
    /// PdoImportEntryPairVieMoel
    /// </summary>
    /// <seealso cref="CalreTra.TcDriveManagerUI.ViewModels.ImportEntryPairBase" />
    public class PdoImportEntryPairVieMoel : ImportEntryPairBase
    {
        private EtherCATSlavePdoType targetEntry;
        private EtherCATSlavePdoType sourceEntry;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdoImportEntryPairVieMoel"/> class.
        /// </summary>
        /// <param name="isMonitoringMode">if set to <c>true</c> [is monitoring mode].</param>
        public PdoImportEntryPairVieMoel(bool isMonitoringMode) : base(isMonitoringMode)
        {
            IconRes = "ParaBlue";
        }

        /// <summary>
        /// Gets or sets the source PDO entry.
        /// </summary>
        /// <value>
        /// The source DM PDO.
        /// </value>
        public EtherCATSlavePdoType SourceEntry
        {
            get => sourceEntry;
            set
            {
                // The view is refreshed only on an actual reference change. Setting the same
                // object again does not recompute the prompt.
                if (sourceEntry != value)
                {
                    sourceEntry = value;
                    NotifyOfPropertyChange(() => SourceEntry);
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Gets or sets the target PDO entry.
        /// </summary>
        /// <value>
        /// The target DM PDO.
        /// </value>
        public EtherCATSlavePdoType TargetEntry
        {
            get => targetEntry;
            set
            {
                if (targetEntry != value)
                {
                    targetEntry = value;
                    NotifyOfPropertyChange(() => TargetEntry);
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        public override void RefreshView()
        {
            // The prompt is reset first, so a pair with neither side set ends as Unknow.
            ImportPrompt = ImportPrompt.Unknow;
            if (this.SourceEntry != null && this.TargetEntry != null)
            {
                // Two PDOs are compared in detail only when both are text-only or their index
                // strings match exactly. Any other pair is marked Fixed.
                if ((this.SourceEntry.IsOnlyText && this.TargetEntry.IsOnlyText)
                    || (!string.IsNullOrEmpty(this.SourceEntry.Index.Value)
                        && !string.IsNullOrEmpty(this.TargetEntry.Index.Value)
                        && this.SourceEntry.Index.Value == this.TargetEntry.Index.Value))
                {
                    ImportPrompt = ImportPrompt.Overwrite;
                    if (this.SourceEntry.Entry != null && this.TargetEntry.Entry != null && this.SourceEntry.Entry.Count == this.TargetEntry.Entry.Count)
                    {
                        for (int i = 0; i < this.SourceEntry.Entry.Count; i++)
                        {
                            if (this.SourceEntry.Entry[i].Index.Value != this.TargetEntry.Entry[i].Index.Value)
                            {
                                ImportPrompt = ImportPrompt.Overwrite;
                                break;
                            }

                            if (this.IsMonitoringMode &&
                                (this.SourceEntry.Entry[i].Index.Value != this.TargetEntry.Entry[i].Index.Value
                                 || this.SourceEntry.Entry[i].BitLen.Value != this.TargetEntry.Entry[i].BitLen.Value
                                 || (this.SourceEntry.Entry[i].Name != null && this.TargetEntry.Entry[i].Name != null
                                        && this.SourceEntry.Entry[i].Name.Count != this.TargetEntry.Entry[i].Name.Count))
                            )
                            {
                                ImportPrompt = ImportPrompt.Overwrite;
                                break;
                            }
                        }
                    }

                    ImportPrompt = ImportPrompt.Fixed;
                    // The PDO prompt is aggregated from its entry rows. Any Overwrite entry wins.
                    // Another non-Fixed entry, such as Add or DeleteTarget, also makes it Overwrite.
                    foreach (var item in ImportEntryPairItems)
                    {
                        if (item is PdoEntryImportEntryPairVieMoel pdoEntry)
                        {
                            if (pdoEntry.ImportPrompt == ImportPrompt.Overwrite)
                            {
                                ImportPrompt = ImportPrompt.Overwrite;
                                break;
                            }
                            else if (pdoEntry.ImportPrompt != ImportPrompt.Fixed)
                            {
                                ImportPrompt = ImportPrompt.Overwrite;
                            }
                        }
                    }
                }
                else
                {
                    ImportPrompt = ImportPrompt.Fixed;
                }
            }
            else if (this.SourceEntry != null)
            {
                ImportPrompt = ImportPrompt.Add;
            }
            else if (this.TargetEntry != null)
            {
                ImportPrompt = ImportPrompt.DeleteTarget;
            }

            this.IconRes = ImportPromptIconDic.GetIconByPrompt(ImportPrompt);
        }
    }

    /// <summary>
    /// PdoEntryImportEntryPairVieMoel
    /// </summary>
    /// <seealso cref="CalreTra.TcDriveManagerUI.ViewModels.ImportEntryPairBase" />
    public class PdoEntryImportEntryPairVieMoel : ImportEntryPairBase
    {
        private EtherCATSlavePdoEntryType targetEntry;
        private EtherCATSlavePdoEntryType sourceEntry;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdoEntryImportEntryPairVieMoel"/> class.
        /// </summary>
        /// <param name="isMonitoringMode">if set to <c>true</c> [is monitoring mode].</param>
        public PdoEntryImportEntryPairVieMoel(bool isMonitoringMode) : base(isMonitoringMode)
        {
            IconRes = "ParaBlue";
        }

        /// <summary>
        /// Gets or sets the source PDO entry.
        /// </summary>
        /// <value>
        /// The source DM PDO.
        /// </value>
        public EtherCATSlavePdoEntryType SourceEntry
        {
            get => sourceEntry;
            set
            {
                // Each assignment recomputes the prompt, so after only SourceEntry is set, the row
                // reads as Add until a target is paired.
                if (sourceEntry != value)
                {
                    sourceEntry = value;
                    NotifyOfPropertyChange(() => SourceEntry);
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Gets or sets the target PDO entry.
        /// </summary>
        /// <value>
        /// The target DM PDO.
        /// </value>
        public EtherCATSlavePdoEntryType TargetEntry
        {
            get => targetEntry;
            set
            {
                if (targetEntry != value)
                {
                    targetEntry = value;
                    NotifyOfPropertyChange(() => TargetEntry);
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        public override void RefreshView()
        {
            ImportPrompt = ImportPrompt.Unknow;
            if (this.SourceEntry != null && this.TargetEntry != null)
            {
                // Comparison runs when both sides are text-only or both have an index. Otherwise
                // the pair is marked Fixed.
                if((this.SourceEntry.IsOnlyText && this.TargetEntry.IsOnlyText) 
                    || !string.IsNullOrEmpty(this.SourceEntry.Index.Value) && !string.IsNullOrEmpty(this.TargetEntry.Index.Value))
                {
                    int indexOfSrc = Extra.ParseHexDecStringToInt(this.SourceEntry.Index.Value);
                    int indexOfTrg = Extra.ParseHexDecStringToInt(this.TargetEntry.Index.Value);
                    // A missing bit length counts as 0, so two entries that both lack it compare
                    // equal.
                    int bitLenOfSrc = (this.SourceEntry.BitLen != null && !string.IsNullOrEmpty(this.SourceEntry.BitLen.Value)) ? Extra.ParseHexDecStringToInt(this.SourceEntry.BitLen.Value) : 0;
                    int bitLenOfTrg = (this.TargetEntry.BitLen != null && !string.IsNullOrEmpty(this.TargetEntry.BitLen.Value)) ? Extra.ParseHexDecStringToInt(this.TargetEntry.BitLen.Value) : 0;
                    int subIndexOfSrc = 0;
                    if (!string.IsNullOrEmpty(this.SourceEntry.SubIndex))
                    {
                        subIndexOfSrc = Extra.ParseHexDecStringToInt(this.SourceEntry.SubIndex);
                    }

                    int subIndexOfTrg = 0;
                    if (!string.IsNullOrEmpty(this.TargetEntry.SubIndex))
                    {
                        subIndexOfTrg = Extra.ParseHexDecStringToInt(this.TargetEntry.SubIndex);
                    }

                    // Comment differences are ignored in monitoring mode. The checks that follow
                    // are ordered, and the first difference found decides Overwrite.
                    if (this.SourceEntry.Comment != this.TargetEntry.Comment && !this.IsMonitoringMode)
                    {
                        ImportPrompt = ImportPrompt.Overwrite;
                    }
                    else if (this.SourceEntry.Name != null && this.TargetEntry.Name != null
                       && this.SourceEntry.Name.Count != this.TargetEntry.Name.Count)
                    {
                        ImportPrompt = ImportPrompt.Overwrite;
                    }
                    else if (this.SourceEntry.Name == null || this.TargetEntry.Name == null)
                    {
                        ImportPrompt = ImportPrompt.Overwrite;
                    }
                    else if (indexOfSrc != indexOfTrg)
                    {
                        ImportPrompt = ImportPrompt.Overwrite;
                    }
                    else if (bitLenOfSrc != bitLenOfTrg)
                    {
                        ImportPrompt = ImportPrompt.Overwrite;
                    }
                    else if (subIndexOfSrc != subIndexOfTrg)
                    {
                        ImportPrompt = ImportPrompt.Overwrite;
                    }
                    else
                    {
                        // Names are compared position by position, ignoring case. Count equality
                        // was checked above, so both lists have the same length here.
                        StringComparison sc = StringComparison.OrdinalIgnoreCase;
                        for (int i = 0; i < this.SourceEntry.Name.Count; i++)
                        {
                            if (!string.Equals(this.SourceEntry.Name[i].Value, this.TargetEntry.Name[i].Value, sc))
                            {
                                ImportPrompt = ImportPrompt.Overwrite;
                                break;
                            }
                        }

                        if(ImportPrompt != ImportPrompt.Overwrite)
                        {
                            ImportPrompt = ImportPrompt.Fixed;
                        }
                    }
                }
                else
                {
                    ImportPrompt = ImportPrompt.Fixed;
                }

                
            }
            else if (this.SourceEntry != null)
            {
                ImportPrompt = ImportPrompt.Add;
            }
            else if (this.TargetEntry != null)
            {
                ImportPrompt = ImportPrompt.DeleteTarget;
            }

            this.IconRes = ImportPromptIconDic.GetIconByPrompt(ImportPrompt);
        }
    }
#endif

    /// <summary>
    /// ProcessDataGroupViewModel
    /// </summary>
    /// <seealso cref="CalreTra.TcDriveManagerUI.ViewModels.ImportGroupViewModel" />
    public class ProcessDataGroupViewModel : ImportGroupViewModel
    {
        private TwinCATLogic targetTcLogic;
        private IDriveTree targetDrvTree;
        private int? selTargetChannel;

        private TwinCATLogic sourceTcLogic;
        private IDriveTree sourcDrvTree;
        private int? selSourceChannel;

        private bool onlyShowChange;
        private object srcdmPdo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessDataGroupViewModel"/> class.
        /// </summary>
        /// <param name="targetDrvLogic">The target DRV logic.</param>
        /// <param name="targetTcLogic">The target tc logic.</param>
        /// <param name="targetDrvTree">The target DRV tree.</param>
        /// <param name="selTargetChannel">The selected target channel.</param>
        /// <param name="sourceTcLogic">The source tc logic.</param>
        /// <param name="selSourceChannel">The selected source channel.</param>
        /// <param name="onlyShowChange">if set to <c>true</c> [only show change].</param>
        /// <param name="isImportAllowed">if set to <c>true</c> [is import allowed].</param>
        public ProcessDataGroupViewModel(DriveLogic targetDrvLogic, TwinCATLogic targetTcLogic, IDriveTree targetDrvTree, int? selTargetChannel, TwinCATLogic sourceTcLogic, int? selSourceChannel, bool onlyShowChange, bool isImportAllowed)
            : base(ImportGroupKey.ProcessData)
        {
            this.targetTcLogic = targetTcLogic;
            this.selTargetChannel = selTargetChannel;
            if (sourceTcLogic != null)
            {
                this.sourceTcLogic = sourceTcLogic;
                if (targetDrvTree is DMInverterChannelType && selSourceChannel.HasValue)
                {
                    // For an inverter channel target with a known source channel, the source tree
                    // is the channel with that id. If there is no such channel, the result is
                    // null. In every other case, the whole source drive root is used.
                    this.sourcDrvTree = sourceTcLogic.RootTcDMDrive?.Inverter?.Channels?.FirstOrDefault(c => c.ChnId == selSourceChannel.Value);
                }
                else
                {
                    this.sourcDrvTree = sourceTcLogic.RootTcDMDrive;
                }
            }

            this.selSourceChannel = selSourceChannel;
            this.onlyShowChange = onlyShowChange;
            this.IsImportAllowed = isImportAllowed;
            this.targetDrvTree = targetDrvTree;
        }

        /// <summary>
        /// Gets the PDO index by specific channel.
        /// </summary>
        /// <param name="tcLogic">The tc logic.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="pdoType">Type of the PDO.</param>
        /// <param name="targetChn">The target CHN.</param>
        /// <param name="sourceChn">The source CHN.</param>
        /// <returns></returns>
        private static int GetPdoIndexAtAnotherChannel(TwinCATLogic tcLogic, List<ParaData> parameters, EtherCATSlavePdoType pdoType, int targetChn, int sourceChn)
        {
            int pdoIndex = 0;
            try
            {
                // A parse or lookup failure is swallowed by the empty catch. In that case the
                // value returned is whatever was already parsed: 0 if parsing itself failed,
                // otherwise the untranslated index.
                pdoIndex = Extra.ParseHexDecStringToInt(pdoType.Index.Value);
                if (tcLogic != null)
                {
                    if (tcLogic.TcDriveHelper is AX5000TcHelper)
                    {
                        // On AX5000, moving to the other channel toggles the fixed offset. An
                        // index below the offset gains it and any other index loses it. Because of
                        // this, the direction depends on the index itself, not on the channel
                        // order.
                        if (pdoIndex < AX5000TcHelper.PdoIndexOffsetForSoEChannel)
                        {
                            pdoIndex += AX5000TcHelper.PdoIndexOffsetForSoEChannel;
                        }
                        else
                        {
                            pdoIndex -= AX5000TcHelper.PdoIndexOffsetForSoEChannel;
                        }
                    }
                    else if (tcLogic.TcDriveHelper is AX8000TcHelper)
                    {
                        // AX8000 and ELM72xx/EL7062 indexes shift only when the index is found in
                        // the parameter list. Otherwise the index stays as parsed.
                        var sod = (CoEData)parameters.FirstOrDefault(p => p.Index == pdoIndex);
                        if (sod != null)
                        {
                            // The sign is the direction of the move. Going from channel 0 to 1
                            // adds one offset and going from 1 to 0 subtracts it, so the shift is
                            // a single step whatever the channel distance. The sign is 0 when the
                            // channels are equal, which leaves the index unchanged.
                            int signOffset = Math.Sign(targetChn - sourceChn);
                            var slotOffsetAtAnotherChannel = AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                            var indexOffsetAtAnotherChannel = AX8000TcHelper.GetIndexOffsetAtAnotherChannel(tcLogic, sod);
                            pdoIndex += signOffset * indexOffsetAtAnotherChannel;
                        }
                    }
                    else if (tcLogic.RootTcDMDrive?.ProductRevision != null &&
                        (Regex.IsMatch(tcLogic.RootTcDMDrive.ProductRevision, DriveLogic.ELM72xx)
                      || Regex.IsMatch(tcLogic.RootTcDMDrive.ProductRevision, DriveLogic.EL7062)))
                    {
                        var sod = (CoEData)parameters.FirstOrDefault(p => p.Index == pdoIndex);
                        if (sod != null)
                        {
                            int signOffset = Math.Sign(targetChn - sourceChn);
                            var indexOffsetAtAnotherChannel = EL7TcDriveHelperBase.GetIndexOffsetAtAnotherChannel(tcLogic, sod);
                            pdoIndex += signOffset * indexOffsetAtAnotherChannel;
                        }
                    }
                }
            }
            catch
            {
            }

            return pdoIndex;
        }

        /// <summary>
        /// Gets the PDO index by specific channel.
        /// </summary>
        /// <param name="tcLogic">The tc logic.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="pdoEntryType">Type of the PDO entry.</param>
        /// <param name="targetChn">The target CHN.</param>
        /// <param name="sourceChn">The source CHN.</param>
        /// <returns></returns>
        private static int GetPdoEntryIndexAtAnotherChannel(TwinCATLogic tcLogic, List<ParaData> parameters, EtherCATSlavePdoEntryType pdoEntryType, int targetChn, int sourceChn)
        {
            int pdoIndex = 0;
            try
            {
                pdoIndex = Extra.ParseHexDecStringToInt(pdoEntryType.Index.Value);
                if (tcLogic != null)
                {
                    // Entry indexes get no AX5000 shift, unlike PDO indexes. On AX5000 they pass
                    // through unchanged.
                    if (tcLogic.TcDriveHelper is AX8000TcHelper)
                    {
                        var sod = (CoEData)parameters.FirstOrDefault(p => p.Index == pdoIndex);
                        if (sod != null)
                        {
                            int signOffset = Math.Sign(targetChn - sourceChn);
                            var slotOffsetAtAnotherChannel = AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                            var indexOffsetAtAnotherChannel = AX8000TcHelper.GetIndexOffsetAtAnotherChannel(tcLogic, sod);
                            pdoIndex += signOffset * indexOffsetAtAnotherChannel;
                        }
                    }
                    else if (tcLogic.RootTcDMDrive?.ProductRevision != null &&
                        (Regex.IsMatch(tcLogic.RootTcDMDrive.ProductRevision, DriveLogic.ELM72xx)
                      || Regex.IsMatch(tcLogic.RootTcDMDrive.ProductRevision, DriveLogic.EL7062)))
                    {
                        var sod = (CoEData)parameters.FirstOrDefault(p => p.Index == pdoIndex);
                        if (sod != null)
                        {
                            int signOffset = Math.Sign(targetChn - sourceChn);
                            var indexOffsetAtAnotherChannel = EL7TcDriveHelperBase.GetIndexOffsetAtAnotherChannel(tcLogic, sod);
                            pdoIndex += signOffset * indexOffsetAtAnotherChannel;
                        }
                    }
                }
            }
            catch
            {
            }

            return pdoIndex;
        }

        /// <summary>
        /// Gets the PDO index by channel and protocol.
        /// </summary>
        /// <param name="tcLogic">The tc logic.</param>
        /// <param name="pdoIndex">Index of the PDO.</param>
        /// <returns></returns>
        private static string GetPdoIndexStr(TwinCATLogic tcLogic, int pdoIndex)
        {
            // The AX5000 offset is removed before formatting as an IDN, so both channels display
            // in the same IDN range. A value exactly equal to the offset is kept as it is.
            if (tcLogic != null && tcLogic.ProtocalType == EcProtocolType.SoE)
            {
                if (tcLogic?.TcDriveHelper is AX5000TcHelper)
                {
                    if (pdoIndex > AX5000TcHelper.PdoIndexOffsetForSoEChannel)
                    {
                        pdoIndex -= AX5000TcHelper.PdoIndexOffsetForSoEChannel;
                    }

                    // The cast to ushort keeps only the low 16 bits of the index.
                    return SoE.GetIDNstr((ushort)pdoIndex);
                }
            }

            // Non-SoE PDO indexes are shown as four uppercase hex digits. For example, 6656
            // becomes "0x1A00".
            return $"0x{pdoIndex.ToString("X4")}";
        }

        /// <summary>
        /// Gets the PDO entry index by channel and protocol.
        /// </summary>
        /// <param name="tcLogic">The tc logic.</param>
        /// <param name="pdoEntryIndex">Index of the PDO entry.</param>
        /// <param name="pdoEntrySubIndexStr">The PDO entry sub index string.</param>
        /// <returns></returns>
        private static string GetPdoEntryIndexStr(TwinCATLogic tcLogic, int pdoEntryIndex, string pdoEntrySubIndexStr)
        {
            int paraIndex = pdoEntryIndex;

            // Under SoE, the entry is shown as an IDN and the subindex is ignored. This method
            // dereferences tcLogic without a null check.
            if (tcLogic.ProtocalType == EcProtocolType.SoE)
            {
                return SoE.GetIDNstr((ushort)paraIndex);
            }

            return string.IsNullOrEmpty(pdoEntrySubIndexStr)
                ? $"0x{paraIndex.ToString("X4")}"
                : $"0x{paraIndex.ToString("X4")}:{Extra.ParseHexDecStringToInt(pdoEntrySubIndexStr).ToString("X2")}";
        }

        /// <summary>
        /// Fills the import entry pairs.
        /// </summary>
        public override void FillImportEntryPairs()
        {
            try
            {
                // Only sync managers 2 and 3 are compared. Process data is refreshed from the
                // offline parameter list for exactly these two before the groups are read, on both
                // sides.
                int[] sms = { 2, 3 };
                var sourceParameters = this.sourceTcLogic.GetOfflineParameterlist();
                this.sourceTcLogic.UpdateProcessDataWithParameters(sourceParameters, sms);

                var srcPdoList = this.sourceTcLogic.ProcessData;
                var enumerator = srcPdoList.PdoGroups.Where(v => sms.Contains(v.Key));
                List<ImportEntryPairBase> list = new List<ImportEntryPairBase>();
                foreach (var item in enumerator)
                {
                    int key = item.Key;
                    string name = string.Empty;
                    DeviceTypeSM smName = srcPdoList.GetDeviceTypeSM(key);
                    if (smName != null)
                    {
                        name = smName.Value;
                    }

                    DMPdoList value = item.Value;
                    if (value != null)
                    {
                        SMImportEntryPairVieMoel vieMoel = new SMImportEntryPairVieMoel(this.IsImportAllowed)
                        {
                            SM = key,
                            Index = $"SM {key}",
                            Name = name,
                        };

                        foreach (var srcdmPdo in value.ConfiguredPdos)
                        {
                            if (!srcdmPdo.IsIncluded)
                            {
                                continue;
                            }

                            if (!DriveLogic.CheckPdoUIVisible(srcdmPdo, this.sourcDrvTree,
                                    IDriveTreeHelper.GetRootDMDrive(this.sourcDrvTree), this.sourceTcLogic, true, DriveLogic.ParaUIVisibleFilterOption.WritableAndReadOnly, null, null))
                            {
                                continue;
                            }

                            // The PDO is cloned before any edit, so the index and name rewrites
                            // below never touch the source configuration itself.
                            var pdoCloned = srcdmPdo.Pdo.Clone();
                            // Translation applies only when both channels are known and different.
                            // Otherwise the source PDO is compared as-is.
                            if (this.selSourceChannel.HasValue && this.selTargetChannel.HasValue && this.selTargetChannel.Value != this.selSourceChannel.Value)
                            {
                                string targetText = DriveLogic.GetInvChnText(this.selTargetChannel.Value);
                                string srcText = DriveLogic.GetInvChnText(this.selSourceChannel.Value);
                                // The channel numbers are zero-based while these labels are
                                // one-based. Channel 0 is written as "AT 1" and "MDT 1".
                                string targetAT = $"AT {this.selTargetChannel.Value + 1}";
                                string srcAT = $"AT {this.selSourceChannel.Value + 1}";
                                string targetMDT = $"MDT {this.selTargetChannel.Value + 1}";
                                string srcMDT = $"MDT {this.selSourceChannel.Value + 1}";
                                // This parsed value is replaced by the call on the next line,
                                // which parses the same string itself.
                                int index = Extra.ParseHexDecStringToInt(pdoCloned.Index.Value);
                                index = GetPdoIndexAtAnotherChannel(this.sourceTcLogic, sourceParameters, pdoCloned, this.selTargetChannel.Value, this.selSourceChannel.Value);
                                // The translated index is written back in "#x" lowercase hex form.
                                // For example, 0x1A01 becomes "#x1a01". Later comparisons parse
                                // this string, so the notation does not affect matching.
                                pdoCloned.Index.Value = $"#x{index.ToString("x")}";
                                if(pdoCloned.Name != null)
                                {
                                    foreach (var name1 in pdoCloned.Name)
                                    {
                                        name1.Value = name1.Value.Replace(srcText, targetText);
                                        // AT and MDT labels are rewritten only for AX5000 drives.
                                        // Entry names below get only the channel text replacement.
                                        if (this.sourceTcLogic.TcDriveHelper is AX5000TcHelper)
                                        {
                                            name1.Value = name1.Value.Replace(srcAT, targetAT);
                                            name1.Value = name1.Value.Replace(srcMDT, targetMDT);
                                        }
                                    }
                                }

                                foreach (var entry in pdoCloned.Entry)
                                {
                                    int entryIndex = Extra.ParseHexDecStringToInt(entry.Index.Value);

                                    // This repeats the outer condition and is always true inside
                                    // this block.
                                    if (this.selSourceChannel.HasValue && this.selTargetChannel.HasValue && this.selTargetChannel.Value != this.selSourceChannel.Value)
                                    {
                                        entryIndex = GetPdoEntryIndexAtAnotherChannel(this.sourceTcLogic, sourceParameters, entry, this.selTargetChannel.Value, this.selSourceChannel.Value);
                                    }

                                    entry.Index.Value = $"#x{entryIndex.ToString("x")}";
                                    if(entry.Name != null)
                                    {
                                        foreach (var name2 in entry.Name)
                                        {
                                            name2.Value = name2.Value.Replace(srcText, targetText);
                                        }
                                    }
                                }
                            }

                            var pdoVieMoel = new PdoImportEntryPairVieMoel(this.IsImportAllowed)
                            {
                                Index = GetPdoIndexStr(this.sourceTcLogic, Extra.ParseHexDecStringToInt(pdoCloned.Index.Value)),
                                Name = Extra.GetCultureName(pdoCloned.Name, 1033),
                                SourceEntry = pdoCloned,
                            };
                            {
                                foreach (var pdoEntry in pdoCloned.Entry)
                                {
                                    var entryIndex = pdoEntry.Index;
                                    int? entryIndexValue = entryIndex?.Value != null ? Extra.ParseHexDecStringToInt(entryIndex.Value) : (int?)null;
                                    // A null index gives null, which is not 0, so such an entry is
                                    // still added. Only an index that parses to 0 is skipped.
                                    if (entryIndexValue != 0)
                                    {
                                        PdoEntryImportEntryPairVieMoel entryVieMoel = new PdoEntryImportEntryPairVieMoel(this.IsImportAllowed)
                                        {
                                            Index = GetPdoEntryIndexStr(this.sourceTcLogic, Extra.ParseHexDecStringToInt(pdoEntry.Index.Value), pdoEntry.SubIndex),
                                            Name = Extra.GetCultureName(pdoEntry.Name, 1033),
                                            SourceEntry = pdoEntry,
                                        };

                                        pdoVieMoel.ImportEntryPairItems.Add(entryVieMoel);
                                    }
                                }

                                vieMoel.ImportEntryPairItems.Add(pdoVieMoel);
                            }
                        }

                        list.Add(vieMoel);
                    }
                }

                var parameters = this.targetTcLogic.GetOfflineParameterlist();
                this.targetTcLogic.UpdateProcessDataWithParameters(parameters, sms);

                var localPdoList = this.targetTcLogic.ProcessData;
                enumerator = localPdoList.PdoGroups.Where(v => sms.Contains(v.Key));
                foreach (var pair in enumerator)
                {
                    // The target pass reuses the SM row the source pass built for the same sync
                    // manager key. An SM that exists only on the target gets a new row.
                    var vieMoel = list.FirstOrDefault(l => (l is SMImportEntryPairVieMoel)
                                                   && ((SMImportEntryPairVieMoel)l).SM == pair.Key) as SMImportEntryPairVieMoel;
                    if (vieMoel == null)
                    {
                        int key = pair.Key;
                        string name = string.Empty;
                        DeviceTypeSM smName = localPdoList.GetDeviceTypeSM(key);
                        if (smName != null)
                        {
                            name = smName.Value;
                        }

                        vieMoel = new SMImportEntryPairVieMoel(this.IsImportAllowed)
                        {
                            SM = key,
                            Index = $"SM {key}",
                            Name = name,
                        };

                        list.Add(vieMoel);
                    }

                    DMPdoList value = pair.Value;
                    if (value != null)
                    {
                        foreach (var tgtdmPdo in value.ConfiguredPdos)
                        {
                            if (!tgtdmPdo.IsIncluded)
                            {
                                continue;
                            }

                            if (!DriveLogic.CheckPdoUIVisible(tgtdmPdo, this.targetDrvTree,
                                    IDriveTreeHelper.GetRootDMDrive(this.targetDrvTree), this.targetTcLogic, true, DriveLogic.ParaUIVisibleFilterOption.WritableAndReadOnly, null, null))
                            {
                                continue;
                            }

                            var pdoCloned = tgtdmPdo.Pdo.Clone();
                            // Source and target PDOs are matched by numeric index, not by string.
                            // Because of that, "#x1a00" and "0x1A00" pair up. The source index has
                            // already been translated to the target channel, so this comparison is
                            // made in target-channel numbering.
                            PdoImportEntryPairVieMoel pdoVieMoel = vieMoel.ImportEntryPairItems.FirstOrDefault(p => p is PdoImportEntryPairVieMoel
                                                                               && ((PdoImportEntryPairVieMoel)p).SourceEntry != null
                                                                               && Extra.ParseHexDecStringToInt(((PdoImportEntryPairVieMoel)p).SourceEntry.Index.Value)
                                                                               == Extra.ParseHexDecStringToInt(tgtdmPdo.Pdo.Index.Value)) as PdoImportEntryPairVieMoel;
                            if (pdoVieMoel == null)
                            {
                                pdoVieMoel = new PdoImportEntryPairVieMoel(this.IsImportAllowed)
                                {
                                    Index = GetPdoIndexStr(this.targetTcLogic, Extra.ParseHexDecStringToInt(pdoCloned.Index.Value)),
                                    Name = Extra.GetCultureName(pdoCloned.Name, 1033),
                                    TargetEntry = pdoCloned,
                                };
                                vieMoel.ImportEntryPairItems.Add(pdoVieMoel);
                            }
                            else
                            {
                                pdoVieMoel.TargetEntry = pdoCloned;
                            }

                            // Target entries are grouped by their parsed (index, subIndex) pair.
                            // Entries that share the same pair, such as repeated padding entries,
                            // are matched in order against source rows with that key. For example,
                            // three target entries at 0x0000:00 form one group with three members.
                            var groupedList = pdoCloned.Entry.GroupBy(p =>
                            {
                                var index = Extra.ParseHexDecStringToInt(p.Index.Value);
                                // A missing SubIndex counts as 0, so an entry without a subindex
                                // matches a source entry whose subindex is "0".
                                var subIndex = !string.IsNullOrEmpty(p.SubIndex) ? Extra.ParseHexDecStringToInt(p.SubIndex) : 0;
                                return (index, subIndex);
                            }).Select(x => new GroupedEtherCATSlavePdoEntryType()
                            {
                                Index = x.Key.index,
                                SubIndex = x.Key.subIndex,
                                Entries = x.ToList(),
                            });
                            foreach (var kvp in groupedList)
                            {
                                // Groups with index 0 are skipped, matching the source pass, which
                                // also creates no rows for index 0.
                                if (kvp.Index != 0)
                                {
                                    // Only rows built from source entries are searched. This is
                                    // how a source entry and a target entry with the same key end
                                    // up in one row.
                                    var pdoEntryVieMoels = pdoVieMoel.ImportEntryPairItems.Where(p => p is PdoEntryImportEntryPairVieMoel
                                                                       && ((PdoEntryImportEntryPairVieMoel)p).IsSameEntry(kvp.Index, kvp.SubIndex, ImportEntryPairSearch.SearchInSource)
                                    ).Select(p => p as PdoEntryImportEntryPairVieMoel);
                                    if (pdoEntryVieMoels != null && pdoEntryVieMoels.Count() > 0)
                                    {
                                        // Pairing stops at the shorter side. If the source has 2
                                        // rows for a key and the target has 3 entries, the third
                                        // target entry gets no row. If the source has 3 and the
                                        // target has 2, the third source row keeps a null
                                        // TargetEntry and shows as Add.
                                        var maxLen = Math.Min(kvp.Entries.Count, pdoEntryVieMoels.Count());
                                        for (int i = 0; i < maxLen; i++)
                                        {
                                            pdoEntryVieMoels.ElementAt(i).TargetEntry = kvp.Entries[i];
                                        }
                                    }
                                    else
                                    {
                                        foreach (var pdoEntry in kvp.Entries)
                                        {
                                            PdoEntryImportEntryPairVieMoel entryVieMoel = new PdoEntryImportEntryPairVieMoel(this.IsImportAllowed)
                                            {
                                                Index = GetPdoEntryIndexStr(this.targetTcLogic,
                                                    Extra.ParseHexDecStringToInt(pdoEntry.Index.Value),
                                                    pdoEntry.SubIndex),
                                                Name = Extra.GetCultureName(pdoEntry.Name, 1033),
                                                TargetEntry = pdoEntry,
                                            };

                                            pdoVieMoel.ImportEntryPairItems.Add(entryVieMoel);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Rows are built completely, for both source and target, before any prompt is
                // shown or filtered.
                this.RefreshImportEntries(list);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes the import entries.
        /// </summary>
        /// <param name="list">The list.</param>
        private void RefreshImportEntries(List<ImportEntryPairBase> list)
        {
            // The SM items are refreshed first so that every row has a current prompt before the
            // change-only filter reads it.
            foreach (var ele in list)
            {
                ele.RefreshView();
            }
            
            if (this.ImportEntryPairs == null)
            {
                this.ImportEntryPairs = new ObservableCollection<ImportEntryPairBase>();
            }

            // The collection is reused and cleared rather than replaced, so bindings to
            // ImportEntryPairs keep working after a refill.
            this.ImportEntryPairs.Clear();
            foreach (var ele in list)
            {
                if (ele is SMImportEntryPairVieMoel dmPdoSM)
                {
                    if (this.onlyShowChange)
                    {
                        // The index only advances when an item is kept. A removal shifts the next
                        // item into the same slot, so incrementing there too would skip it.
                        for (int i = 0; i < dmPdoSM.ImportEntryPairItems.Count;)
                        {
                            var pdoSM = dmPdoSM.ImportEntryPairItems[i];
                            if (pdoSM is PdoImportEntryPairVieMoel dmPdoSub)
                            {
                                // Same pattern as the outer loop: j advances only for kept
                                // entries, because Remove shifts the rest down by one.
                                for (int j = 0; j < dmPdoSub.ImportEntryPairItems.Count;)
                                {
                                    var dmPdoSubItem = dmPdoSub.ImportEntryPairItems[j];
                                    if (dmPdoSubItem is PdoEntryImportEntryPairVieMoel dmPdoEntry)
                                    {
                                        // The prompt is refreshed right before filtering, so the
                                        // decision uses both SourceEntry and TargetEntry as they
                                        // are after pairing.
                                        dmPdoEntry.RefreshView();
                                        // Unlike the PDO-level rule below, Overwrite is not in
                                        // this list, so an entry survives the change-only filter
                                        // only when it is new, removed or marked Fixed.
                                        if (dmPdoEntry.ImportPrompt == ImportPrompt.Add || dmPdoEntry.ImportPrompt == ImportPrompt.DeleteTarget || dmPdoEntry.ImportPrompt == ImportPrompt.Fixed)
                                        {
                                            j++;
                                        }
                                        else
                                        {
                                            dmPdoSub.ImportEntryPairItems.Remove(dmPdoSubItem);
                                        }
                                    }
                                }

                                // A PDO stays only if it still has at least one entry after
                                // filtering. A PDO whose entries were all removed is dropped even
                                // when its own prompt qualifies.
                                if (dmPdoSub.ImportEntryPairItems?.Count > 0 && 
                                    (dmPdoSub.ImportPrompt == ImportPrompt.Add || dmPdoSub.ImportPrompt == ImportPrompt.DeleteTarget 
                                    || dmPdoSub.ImportPrompt == ImportPrompt.Fixed || dmPdoSub.ImportPrompt == ImportPrompt.Overwrite)
                                    )
                                {
                                    i++;
                                }
                                else
                                {
                                    dmPdoSM.ImportEntryPairItems.Remove(pdoSM);
                                }
                            }
                        }

                        // An SM group whose PDOs were all filtered out is not shown at all in
                        // change-only mode.
                        if (dmPdoSM.ImportEntryPairItems?.Count > 0)
                        {
                            this.ImportEntryPairs.Add(ele);
                        }
                    }
                    else
                    {
                        this.ImportEntryPairs.Add(ele);
                    }
                }

                // These flags are computed for every element in the list, including SM groups that
                // were filtered out and not added. Each flag is false when the group has no
                // children.
                ele.HasNotSameContent = ele.ImportEntryPairItems?.Count > 0
                                        && ele.ImportEntryPairItems?.FirstOrDefault(p => p.ImportPrompt == ImportPrompt.Overwrite) != null;
                ele.HasOnlyTargetContent = ele.ImportEntryPairItems?.Count > 0
                                           && ele.ImportEntryPairItems?.FirstOrDefault(p => p.ImportPrompt == ImportPrompt.DeleteTarget) != null;
                ele.HasOnlySourceContent = ele.ImportEntryPairItems?.Count > 0
                                           && ele.ImportEntryPairItems?.FirstOrDefault(p => p.ImportPrompt == ImportPrompt.Add) != null;
            }
        }
    }
}
