/*
 * Presents one EtherCAT mailbox startup-list init command, either CoE or SoE, as an editable row
 * built on a parameter view model. One of the two Init overloads must run first. It stores the
 * command, renders the command's stored bytes as OldValue, assigns a clone of the parameter
 * definition to ParaData, and picks the row's Name. After that, changes to SetValue or to members
 * call TrySetNewValue, which serializes ParaData's actual value into NewValue in the same hex
 * format. The transition, Disabled and Fixed members read and write the stored command object
 * directly, and CoE takes precedence whenever both command fields are set.
 */
using System;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using CalreTra.TcDriveManagerUI.Views;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Which command field is non-null decides whether the CoE or the SoE logic runs in each
    /// member; getters consult the CoE command first if both Init overloads were called.
    /// </summary>
    public class StartuplistItemViewModel2: ParaViewModel
    {
        /// <summary>
        /// The row starts without parameter data; one of the Init overloads supplies the command
        /// and ParaData afterwards.
        /// </summary>
        public StartuplistItemViewModel2()
            : base(null, null, true)
        {
        }

        /// <summary>
        /// Set only by the SoE Init; a non-null value routes the transition, Fixed and Disabled
        /// members to the SoE command when no CoE command is set.
        /// </summary>
        private EthernCATSlaveMailboxSoEInitCmd soeInitCmd;
        public EthernCATSlaveMailboxSoEInitCmd SoEInitCmd => soeInitCmd;

        /// <summary>
        /// Holds the definition exactly as passed to Init, while ParaData holds the object built
        /// from it by Clone(null).
        /// </summary>
        private ParaData oriParaData;

        /// <summary>
        /// Initialisierung der StartUp-Daten vom Typ SoE
        /// </summary>
        public void Init(EthernCATSlaveMailboxSoEInitCmd soeInitCmd, SoEData soeData)
        {
            this.soeInitCmd = soeInitCmd;

            // The drive number becomes ChannelId, which TrySetNewValue later passes to the SoE
            // serializer (0 when ChannelId has no value).
            this.ChannelId = soeInitCmd.DriveNo;

            if (soeInitCmd != null)
            {
                if (soeInitCmd.Data != null && soeInitCmd.Data != null)
                {
                    // Stored bytes are rendered as two-digit uppercase hex, each followed by a
                    // space, so {0x01, 0xAB} gives "01 AB "; when there is no data, OldValue keeps
                    // its previous value, which is null on a fresh row.
                    this.OldValue = string.Empty;
                    foreach (var element in soeInitCmd.Data)
                    {
                        this.OldValue = this.OldValue + element.ToString("X2") + " ";
                    }
                }

                // SoE rows always report complete access; no per-command flag is read for them.
                this.CompleteAccess = true;
               

                this.oriParaData = soeData;
                if (oriParaData != null)
                {
                    // ParaData receives the object returned by Clone(null), not soeData itself.
                    var soeData2 = (SoEData) soeData.Clone(null);

                    this.ParaData = soeData2;

                    if (this.ParaData != null)
                    {
                        // An empty comment is filled with the parameter name and written back into
                        // the command, so the command keeps that text after this row is gone.
                        if (string.IsNullOrEmpty(soeInitCmd.Comment))
                        {
                            soeInitCmd.Comment = soeData.Name;
                        }
                    }

                    this.Name = soeInitCmd.Comment;

                    if (soeData2 != null)
                    {
                        // Anzeige ermitteln
                        if (!soeInitCmd.Fixed)
                        {
                             string sDisplayPath = soeData2.GetDisplayPath(curCulture);
                            if (sDisplayPath != Name)
                            {
                                Name = sDisplayPath;
                                return;
                            }
                        }

                        
                    }
                }
                else
                {
                    this.Name = soeInitCmd.Comment;
                }

            }
        }


        private EthernCATSlaveMailboxCoEInitCmd coeInitCmd;
        public EthernCATSlaveMailboxCoEInitCmd CoEInitCmd =>coeInitCmd;

        public void Init(EthernCATSlaveMailboxCoEInitCmd coeInitCmd, CoEDataItem coeDataItem)
        {
            this.coeInitCmd = coeInitCmd;

            if (coeInitCmd != null)
            {
                // Same hex rendering as for SoE, taken from the byte array in Data.Value.
                if (coeInitCmd.Data != null && coeInitCmd.Data.Value != null)
                {
                    this.OldValue = string.Empty;
                    foreach (var element in coeInitCmd.Data.Value)
                    {
                        this.OldValue = this.OldValue + element.ToString("X2") + " ";
                    }
                }

                // Unlike SoE, complete access comes from the command's own flag.
                this.CompleteAccess = coeInitCmd.CompleteAccess;

                this.oriParaData = coeDataItem;

                if (oriParaData != null)
                {
                    // The clone is always taken from the top parameter, even when a single
                    // subindex entry was passed. This lets complete access serialize the whole
                    // object and lets single entries be picked from the clone below.
                    var coeData = (CoEData ) ((CoEData) oriParaData.GetTopPara()).Clone(null);

                    CoEDataItem item;

                    // Fixed commands get the "ro" access code on the cloned top object and on each
                    // of its Items; entries with a null Access are skipped.
                    if (coeInitCmd.Fixed)
                    {
                        if (coeData.Access != null)
                        {
                            coeData.Access.Value = "ro";
                        }

                        foreach (CoEDataItem element in coeData.Items)
                        {
                            if (element.Access != null)
                            {
                                element.Access.Value = "ro";
                            }
                        }
                    }

                    item = coeData;
                    // Without complete access, a passed subindex entry is replaced by the clone's
                    // entry with the same SubIndex. For example, SubIndex 3 selects the cloned
                    // Items entry whose SubIndex is 3. If none matches, item and ParaData become
                    // null, and Name falls back to the comment. In every other case, the whole
                    // cloned object is used.
                    if (!coeInitCmd.CompleteAccess && !(coeDataItem is CoEData))
                    {
                        if (coeDataItem.SubIndex.HasValue  )
                        {
                            item = (CoEDataItem)coeData.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.Value == coeDataItem.SubIndex.Value);
                        }
                    }


                    this.ParaData = item;

                    if (this.ParaData != null)
                    {
                        // An empty comment, or one starting with "[SG]", takes the slot group name
                        // of the passed item in curCulture. An empty comment becomes that name;
                        // otherwise every "[SG]" is replaced, so "[SG] Gain" with the name "Axis
                        // 1" becomes "Axis 1 Gain". If no name is found, the comment stays as it
                        // was. Either way, the result is written back into the command.
                        if (string.IsNullOrEmpty(coeInitCmd.Comment) || coeInitCmd.Comment.StartsWith("[SG]"))
                        {
                            string name = Extra.GetCultureName(coeDataItem.SlotGroupName, curCulture.LCID);

                            if (!string.IsNullOrEmpty(name))
                            {
                                string comment = string.IsNullOrEmpty(coeInitCmd.Comment) ? name : coeInitCmd.Comment.Replace("[SG]", name);
                                coeInitCmd.Comment = comment;
                            }
                        }
                    }

                    this.Name = coeInitCmd.Comment;

                    // As for SoE, a non-fixed command shows the display path of the selected entry
                    // or object instead of the comment.
                    if (item != null)
                    {
                        // Anzeige ermitteln
                        if (!coeInitCmd.Fixed)
                        {
                            string sDisplayPath = item.GetDisplayPath(curCulture);
                            if (sDisplayPath != Name)
                            {
                                Name = sDisplayPath;
                                return;
                            }
                        }
                        
                    }

                    
                }
                else
                {
                    // Without a parameter definition, no "[SG]" replacement or display path
                    // applies, and the comment is shown unchanged.
                    this.Name = coeInitCmd.Comment;
                }

            }
        }

        /// <summary>
        /// A written value goes to the base class first, then NewValue is rebuilt from ParaData so
        /// the hex preview follows each edit.
        /// </summary>
        public override string SetValue
        {
            get
            {
                return base.SetValue;
            }
            set
            {
                base.SetValue = value;
                this.TrySetNewValue();
            }
        }
        /// <summary>
        /// Initialized to the invariant culture and not reassigned in this class, so display paths
        /// and slot group names are resolved for that culture.
        /// </summary>
        private CultureInfo curCulture = CultureInfo.InvariantCulture;
        private string newValue = string.Empty;


        /// <summary>
        /// After the base class adds or removes members, NewValue is recomputed in the same way as
        /// after a SetValue change.
        /// </summary>
        protected override void AddRemoveMembers(bool bAddMember)
        {
            base.AddRemoveMembers(bAddMember);
            this.TrySetNewValue();
        }

        /// <summary>
        /// Serializes the actual value of ParaData into the same hex format as OldValue, so the two
        /// strings can be compared byte for byte. A null byte array leaves NewValue unchanged, and
        /// ParaData of any other type does nothing.
        /// </summary>
        internal void TrySetNewValue()
        {
            if (this.ParaData is CoEDataItem)
            {
                var item = (CoEDataItem)this.ParaData;
                byte[] bData;

                // Relies on the CoE Init having set coeInitCmd. The command's CompleteAccess flag
                // decides the scope: complete access serializes the whole top object in
                // startup-list form, otherwise only the selected entry is serialized.
                if (coeInitCmd.CompleteAccess)
                {
                    CoEData dataTop = (CoEData)item.GetTopPara();
                    bData = dataTop.GetStartuplistBinaryArrFromValue(WhichValue.ActValue); 
                }
                else
                {
                    bData = item.GetBinaryArrFromValue(WhichValue.ActValue);
                }

                if (bData != null)
                {
                    var sValue = string.Empty;
                    foreach (var element in bData)
                    {
                        sValue = sValue + element.ToString("X2") + " ";
                    }

                    this.NewValue = sValue;
                }
            }
            else if (this.ParaData is SoEDataItem)
            {

                var item = ((SoEData)(this.ParaData));
                // ChannelId selects the channel for the SoE startup bytes; without a value,
                // channel 0 is used.
                byte[] bData = item.GetStartuplistBinaryArrFromValue(this.ChannelId.HasValue ? this.ChannelId.Value : 0, WhichValue.ActValue);

                if (bData != null)
                {
                    var sValue = string.Empty;
                    foreach (var element in bData)
                    {
                        sValue = sValue + element.ToString("X2") + " ";
                    }

                    this.NewValue = sValue;
                }

            }
        }

        /// <summary>
        /// The getter asks the CoE command first and asks the SoE command only when no CoE command
        /// is set. The setter tries the CoE command and falls through to the SoE one only if the
        /// CoE call changed nothing. Notifications for this property and for Transition are raised
        /// only when an array really changed.
        /// </summary>
        public bool  IsIPTransition
        {
            get
            {
                if (coeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxCoEInitCmdTransition.IP);
                }

                if (soeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxSoEInitCmdTransition.IP);
                }
                return false;
            }
            set
            {
                bool bChanged = false;
                if (coeInitCmd != null )
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxCoEInitCmdTransition.IP, value))
                    {
                        bChanged = true;
                    }
                }

                if (!bChanged && soeInitCmd != null )
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxSoEInitCmdTransition.IP, value))
                    {
                        bChanged = true;
                    }
                }


                if (bChanged)
                {
                    this.OnPropertyChanged("IsIPTransition");
                    this.RaisePropertyChanged("Transition");

                }


            }

        }

        /// <summary>
        /// Same pattern as IsIPTransition for PS; setting true when PS is already listed changes
        /// nothing and raises no notification.
        /// </summary>
        public bool IsPSTransition
        {
            get
            {

                if (coeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxCoEInitCmdTransition.PS);
                }

                if (soeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxSoEInitCmdTransition.PS);
                }
                return false;
            }
            set
            {
                bool bChanged = false;

                if (coeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxCoEInitCmdTransition.PS, value))
                    {
                        bChanged = true;
                    }
                }

                if (!bChanged && soeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxSoEInitCmdTransition.PS, value))
                    {
                        bChanged = true;
                    }
                }
                
                if (bChanged)
                {
                    this.OnPropertyChanged("IsPSTransition");
                    this.RaisePropertyChanged("Transition");

                }


            }

        }

        /// <summary>
        /// Same pattern for SO. When the command's Transition array is null, the getter returns
        /// false and the setter does nothing, so no transition can be added to such a command.
        /// </summary>
        public bool IsSOTransition
        {
            get
            {
                if (coeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxCoEInitCmdTransition.SO);
                }

                if (soeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxSoEInitCmdTransition.SO);
                }
                    
                return false;
            }
            set
            {
                bool bChanged = false;

                if (coeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxCoEInitCmdTransition.SO, value))
                    {
                        bChanged = true;
                    }
                }

                if (!bChanged && soeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxSoEInitCmdTransition.SO, value))
                    {
                        bChanged = true;
                    }
                }
                    
                if (bChanged)
                {
                    this.OnPropertyChanged("IsSOTransition");
                    this.RaisePropertyChanged("Transition");

                }
            }
        }

        /// <summary>
        /// Same pattern for SP.
        /// </summary>
        public bool IsSPTransition
        {
            get
            {

                if (coeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxCoEInitCmdTransition.SP);
                }

                if (soeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxSoEInitCmdTransition.SP);
                }
                    
                return false;
            }
            set
            {
                bool bChanged = false;

                if (coeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxCoEInitCmdTransition.SP, value))
                    {
                        bChanged = true;
                    }
                }

                if (!bChanged && soeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxSoEInitCmdTransition.SP, value))
                    {
                        bChanged = true;
                    }
                }
                    
                if (bChanged)
                {
                    this.OnPropertyChanged("IsSPTransition");
                    this.RaisePropertyChanged("Transition");

                }
            }

        }

        /// <summary>
        /// Same pattern for OP.
        /// </summary>
        public bool IsOPTransition
        {
            get
            {

                if (coeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxCoEInitCmdTransition.OP);
                }

                if (soeInitCmd != null) 
                {
                    return this.HasTransiton(DeviceTypeMailboxSoEInitCmdTransition.OP);
                }

                return false;
            }
            set
            {
                bool bChanged = false;

                if (coeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxCoEInitCmdTransition.OP, value))
                    {
                        bChanged = true;
                    }
                }

                if (!bChanged && soeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxSoEInitCmdTransition.OP, value))
                    {
                        bChanged = true;
                    }
                }
                    
                if (bChanged)
                {
                    this.OnPropertyChanged("IsOPTransition");
                    this.RaisePropertyChanged("Transition");

                }
            }

        }

        /// <summary>
        /// Same pattern for OS.
        /// </summary>
        public bool IsOSTransition
        {
            get
            {
                if (coeInitCmd != null)
                {
                    return this.HasTransiton(DeviceTypeMailboxCoEInitCmdTransition.OS);
                }

                if (soeInitCmd != null) 
                {
                    return this.HasTransiton(DeviceTypeMailboxSoEInitCmdTransition.OS);
                }
                    
                return false;
            }
            set
            {
                bool bChanged = false;

                if (coeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxCoEInitCmdTransition.OS, value))
                    {
                        bChanged = true;
                    }
                }

                if (!bChanged && soeInitCmd != null)
                {
                    if (this.AddRemoveTransition(DeviceTypeMailboxSoEInitCmdTransition.OS, value))
                    {
                        bChanged = true;
                    }
                }
                    
                if (bChanged )
                {
                    this.OnPropertyChanged("IsOSTransition");
                    this.RaisePropertyChanged("Transition");

                }
            }
        }

        /// <summary>
        /// False when the command or its Transition array is missing, so callers need no null
        /// checks.
        /// </summary>
        public bool HasTransiton(DeviceTypeMailboxCoEInitCmdTransition eTransition)
        {
            return (this.coeInitCmd != null && this.coeInitCmd.Transition != null) && this.coeInitCmd.Transition.Contains(eTransition);
        }

        public bool HasTransiton(DeviceTypeMailboxSoEInitCmdTransition eTransition)
        {
            return (this.soeInitCmd != null && this.soeInitCmd.Transition != null) && this.soeInitCmd.Transition.Contains(eTransition);
        }

        // Transitions hinzufügen oder entfernen
        private bool AddRemoveTransition(DeviceTypeMailboxCoEInitCmdTransition eTransition, bool bAdd)
        {
            // Returns true only when the array actually changed. Adding appends the value at the
            // end if it is missing, and removing drops the first matching entry. The array is
            // replaced by a new one rather than edited in place. For example, [PS, SO] with OP
            // added becomes [PS, SO, OP].
            if (this.coeInitCmd != null && this.coeInitCmd.Transition != null)
            {
                if (bAdd && !this.coeInitCmd.Transition.Contains(eTransition))
                {
                    var list = coeInitCmd.Transition.ToList();
                    list.Add(eTransition);

                    coeInitCmd.Transition = list.ToArray();

                    return true;
                }
                else if (!bAdd && this.coeInitCmd.Transition.Contains(eTransition))
                {
                    var list = coeInitCmd.Transition.ToList();
                    list.Remove(eTransition);

                    this.coeInitCmd.Transition = list.ToArray();

                    return true;
                }
            }
            return false;
        }

        // Transitions hinzufügen oder entfernen
        private bool AddRemoveTransition(DeviceTypeMailboxSoEInitCmdTransition eTransition, bool bAdd)
        {
            // Same rules as the CoE overload, applied to the SoE command.
            if (this.soeInitCmd != null && this.soeInitCmd.Transition != null)
            {
                if (bAdd && !this.soeInitCmd.Transition.Contains(eTransition))
                {
                    var list = this.soeInitCmd.Transition.ToList();
                    list.Add(eTransition);

                    this.soeInitCmd.Transition = list.ToArray();

                    return true;
                }
                else if (!bAdd && this.soeInitCmd.Transition.Contains(eTransition))
                {
                    var list = this.soeInitCmd.Transition.ToList();
                    list.Remove(eTransition);

                    this.soeInitCmd.Transition = list.ToArray();

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Joins each transition's enum name followed by a space, CoE entries before SoE entries,
        /// so [PS, SO] gives "PS SO ". The result is an empty string when no command has an array.
        /// </summary>
        public string Transition
        {
            get
            {
                string sTransitions = string.Empty;

                if (this.coeInitCmd != null && this.coeInitCmd.Transition != null)
                {
                    foreach (var tr in this.coeInitCmd.Transition)
                    {
                        sTransitions = sTransitions + tr.ToString() + " ";
                    }
                }

                if (this.soeInitCmd != null && this.soeInitCmd.Transition != null)
                {
                    foreach (var tr in this.soeInitCmd.Transition)
                    {
                        sTransitions = sTransitions + tr.ToString() + " ";
                    }
                }
                return sTransitions;
            }
        }

       
        /// <summary>
        /// Set only by Init: copied from a CoE command, or true for SoE.
        /// </summary>
        public bool CompleteAccess { get; private set; }

        /// <summary>
        /// Hex rendering of the command's bytes as they were at Init time; later edits update
        /// NewValue, not this.
        /// </summary>
        public string OldValue { get; private set; }

        /// <summary>
        /// Written only by TrySetNewValue, through SetProperty.
        /// </summary>
        public string NewValue
        {
            get { return this.newValue; }
            private set { this.SetProperty(ref this.newValue, value); }
        }

        /// <summary>
        /// For CoE, the flag counts only when FixedSpecified is also true. Init reads Fixed alone,
        /// so such a command still gets "ro" access and keeps its comment as Name while this
        /// property reports false.
        /// </summary>
        public  bool Fixed
        {
            get
            {
                if (this.coeInitCmd != null)
                {
                    return this.coeInitCmd.Fixed && this.coeInitCmd.FixedSpecified;
                }

                if (this.soeInitCmd != null)
                {
                    return this.soeInitCmd.Fixed;
                }
                return false;
            }
        }

        /// <summary>
        /// The getter reads the CoE command first. The setter writes to each set command whose flag
        /// differs, raising notifications for Disabled and DisabledText once per changed command.
        /// </summary>
        public bool Disabled
        {
            get
            {
                if (coeInitCmd != null)
                {
                    return coeInitCmd.Disabled;
                }
                if (soeInitCmd != null)
                {
                    return soeInitCmd.Disabled;
                }
                return false;
            }

            set
            {
                if (coeInitCmd != null && coeInitCmd.Disabled != value)
                {
                    coeInitCmd.Disabled = value;
                    this.OnPropertyChanged("Disabled");
                    this.RaisePropertyChanged("DisabledText");


                }

                if (soeInitCmd != null && soeInitCmd.Disabled != value)
                {
                    soeInitCmd.Disabled = value;
                    this.OnPropertyChanged("Disabled");
                    this.RaisePropertyChanged("DisabledText");

                }
            }
        }

        readonly string Text_Disabled = "⛔";
        /// <summary>
        /// Returns the symbol only for disabled rows; enabled rows get null rather than an empty
        /// string.
        /// </summary>
        public string DisabledText
        {
            get
            {
                if (this.Disabled)
                {
                    return Text_Disabled;
                }
                return null;
            }
        }
    }
}
