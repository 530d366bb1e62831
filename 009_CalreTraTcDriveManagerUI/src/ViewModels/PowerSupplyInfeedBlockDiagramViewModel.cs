/*
 * Builds the infeed block diagram for a drive. Init inspects the product revision and database
 * model to decide which diagram parts apply. It then creates one parameter view model per
 * displayed value and registers them with the inherited collector. The flags set in Init decide
 * which editors InitEditors creates, so they must be set before it runs, and the collector is
 * initialised only after all editors exist. RefreshView first refreshes the collector, then asks
 * the drive logic for the online mains type and voltage, the brake resistor mode and the external
 * DC link connection, and updates the bound flags and text. Several visibility setters also switch
 * a paired minimum width between the default editor width and zero.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using static CalreTra.TcDriveManagerLib.DriveLogic;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PowerSupplyInfeedBlockDiagramViewModel : PowerSupplyBaseBlockDiagramViewModel
    {
        public PowerSupplyInfeedBlockDiagramViewModel()
            : this(null)
        { }

        private string aXConnectName;
        private bool isMainTypeRecognized;
        /// <summary>
        /// Defaults assume an AC-fed module with an internal brake resistor; Init clears them only
        /// for a revision starting with AX8600.
        /// </summary>
        private bool isACInputVoltage = true;
        private bool isAC3Phase;
        private string acdcText = string.Empty;
        private bool hasInternalBrakeResistor = true;
        private bool internalBrakeResistorVisible = true;
        private bool externalBrakeResistorVisible;
        private bool isAxisModuleVisible;
        private bool isAcControllerChnAVisible;
        private bool isAcControllerBVisible;
        private bool isAXBridgeConnected;
        /// <summary>
        /// Minimum width given to an editor while its part is visible; a hidden part gets zero.
        /// </summary>
        private int defaultEditorWidth = 100;

        public PowerSupplyInfeedBlockDiagramViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = Strings.Power_Supply_infeed_Block_diag;
            IsActive = true;
        }

        #region IDMBaseViewModel
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvData != null && DrvLogic != null)
            {
                if (DrvData != null && DrvData.DataBaseModel != null)
                {
                    if (DrvData.DataBaseType != null && DrvData.DataBaseType.OrderCode != null)
                    {
                        // AX8xxx and AX5xxx are patterns from DriveLogic. An AX8xxx match shows
                        // the axis module and the AX bridge, while an AX5xxx match only sets the
                        // connection label; a revision matching neither leaves AXConnectName null.
                        if (Regex.IsMatch(DrvData.ProductRevision, AX8xxx))
                        {
                            // A revision starting with AX8600 is treated as DC-fed without an
                            // internal brake resistor, so InitEditors builds the DC input editors
                            // instead of the AC ones and skips the internal brake resistor
                            // editors.
                            if (Regex.IsMatch(DrvData.ProductRevision, "^AX8600"))
                            {
                                IsACInputVoltage = false;
                                HasInternalBrakeResistor = false;
                                InternalBrakeResistorVisible = false;
                            }

                            IsAxisModuleVisible = IsAXBridgeConnected = true;
                            AXConnectName = Strings.AX_Bridge;
                        }
                        else if (Regex.IsMatch(DrvData.ProductRevision, AX5xxx))
                        {
                            AXConnectName = "AX5xxx";
                        }
                    }

                    // Channel A is shown for any axis module, and channel B only when the database
                    // axis module has more than one channel. Example: NrOfChannels 2 shows both
                    // channels, while 1 shows only A.
                    IsAcControllerChnAVisible = DrvData.IsAxisModule;

                    if (DrvData.DataBaseModel.AxisModule != null)
                    {
                        byte nrOfChannels = (byte)DrvData.DataBaseModel.AxisModule.NrOfChannels;
                        IsAcControllerChnBVisible = nrOfChannels > 1;
                    }
                }

                // Must follow the flag setup above, since InitEditors reads IsACInputVoltage,
                // HasInternalBrakeResistor and IsAcControllerChnBVisible; the collector is
                // initialised only once every editor has been added.
                InitEditors();
                paraViewExColl.Init(this);
            }
        }

        /// <summary>
        /// The base refreshes the collector first; its result is discarded, so the ignore check is
        /// repeated here before the online queries.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);

            if (CanIgnoreRefreshView() || DrvLogic == null)
            {
                return false;
            }

            if (TcLogic != null)
            {
                var infeedMains = await TcLogic.GetInfeedOnlineMainsTypeAndVoltage(DrvTree);
                MainSupplyType infeedMainType = infeedMains.Item1; double? infeedMainVolt = infeedMains.Item2;

                // The type counts as recognized only when a voltage was read and the type is not
                // NONE. Example: PHASE_3_AC with 400 is recognized, sets IsAc3Phase and gives
                // "AC/DC". PHASE_1_DC with no voltage is unrecognized and gives "DC/DC".
                // PHASE_1_DC with a voltage is recognized but matches no case, so the text stays
                // empty.
                IsMainTypeRecognized = infeedMainVolt.HasValue && infeedMainType != MainSupplyType.NONE;
                IsAc3Phase = IsMainTypeRecognized ? infeedMainType == MainSupplyType.PHASE_3_AC : false;

                string acdcTextNew = string.Empty;

                if (IsMainTypeRecognized)
                {
                    switch (infeedMainType)
                    {
                        case MainSupplyType.PHASE_1_AC:
                        case MainSupplyType.PHASE_3_AC:
                            acdcTextNew = "AC/DC";
                            break;
                    }
                }
                else
                {
                    acdcTextNew = infeedMainType == MainSupplyType.PHASE_1_DC ? "DC/DC" : string.Empty;
                }

                ACDCText = acdcTextNew;

                // Each editor property stays null when InitEditors did not create it for this
                // module, so these checks skip queries that do not apply.
                if (IntBRMode != null)
                {
                    // Reads the configured set value of the internal brake resistor mode; the
                    // result directly shows or hides the internal brake resistor part.
                    bool brakeResistorOn = await TcLogic.CheckIfInternalBrakeResistorOn(DrvTree, IntBRMode.ParaData, WhichValue.SetValue);
                    InternalBrakeResistorVisible = brakeResistorOn ? true : false;
                }

                if (ExtBRMode != null)
                {
                    bool exterBrakeResistorOn = (await TcLogic.CheckExternalBrakeResistorStatus(DrvTree, ExtBRMode.ParaData, WhichValue.SetValue)).Item2;
                }

                if (ExtDCLinkCon != null)
                {
                    // Overwrites the value set from the revision in Init with the state of the
                    // external DC link connection parameter.
                    IsAXBridgeConnected = TcLogic.CheckIfExternalDCLinkConnected(DrvTree, ExtDCLinkCon.ParaData, WhichValue.SetValue);
                }
            }

            return true;
        }
        #endregion

        public string AXConnectName
        {
            get
            {
                return aXConnectName;
            }
            set
            {
                SetProperty(ref aXConnectName, value);
            }
        }

        public bool IsMainTypeRecognized
        {
            get { return isMainTypeRecognized; }
            set { SetProperty(ref isMainTypeRecognized, value); }
        }

        /// <summary>
        /// True if supply is AC
        /// False if supply is DC
        /// </summary>
        public bool IsACInputVoltage
        {
            get { return isACInputVoltage; }
            set { SetProperty(ref isACInputVoltage, value); }
        }

        public bool IsAc3Phase
        {
            get { return isAC3Phase; }
            set { SetProperty(ref isAC3Phase, value); }
        }

        public string ACDCText
        {
            get { return acdcText; }
            set { SetProperty(ref acdcText, value); }
        }

        public bool HasInternalBrakeResistor
        {
            get { return hasInternalBrakeResistor; }
            set { SetProperty(ref hasInternalBrakeResistor, value); }
        }

        /// <summary>
        /// A real change also sets IntBrakeMinWidth to defaultEditorWidth or 0 and raises its
        /// notification, because the width properties are plain auto-properties that do not notify
        /// on their own; setting the same value changes nothing.
        /// </summary>
        public bool InternalBrakeResistorVisible
        {
            get { return internalBrakeResistorVisible; }
            set
            {
                if (SetProperty(ref internalBrakeResistorVisible, value))
                {
                    IntBrakeMinWidth = internalBrakeResistorVisible ? defaultEditorWidth : 0;
                    RaisePropertyChanged(nameof(IntBrakeMinWidth));
                }
            }
        }

        /// <summary>
        /// Same width pairing as above, applied to ExtBrakeMinWidth.
        /// </summary>
        public bool ExternalBrakeResistorVisible
        {
            get { return externalBrakeResistorVisible; }
            set
            {
                if (SetProperty(ref externalBrakeResistorVisible, value))
                {
                    ExtBrakeMinWidth = externalBrakeResistorVisible ? defaultEditorWidth : 0;
                    RaisePropertyChanged(nameof(ExtBrakeMinWidth));
                }
            }
        }

        public bool IsAxisModuleVisible
        {
            get { return isAxisModuleVisible; }
            set { SetProperty(ref isAxisModuleVisible, value); }
        }

        /// <summary>
        /// Like the brake resistor flags, a change here updates IdcChnAMinWidth, and the channel B
        /// flag below does the same for IdcChnBMinWidth.
        /// </summary>
        public bool IsAcControllerChnAVisible
        {
            get { return isAcControllerChnAVisible; }
            set
            {
                if (SetProperty(ref isAcControllerChnAVisible, value))
                {
                    IdcChnAMinWidth = isAcControllerChnAVisible ? defaultEditorWidth : 0;
                    RaisePropertyChanged(nameof(IdcChnAMinWidth));
                }
            }
        }

        public bool IsAcControllerChnBVisible
        {
            get { return isAcControllerBVisible; }
            set
            {
                if (SetProperty(ref isAcControllerBVisible, value))
                {
                    IdcChnBMinWidth = isAcControllerBVisible ? defaultEditorWidth : 0;
                    RaisePropertyChanged(nameof(IdcChnBMinWidth));
                }
            }
        }

        public bool IsAXBridgeConnected
        {
            get { return isAXBridgeConnected; }
            set { SetProperty(ref isAXBridgeConnected, value); }
        }

        /// <summary>
        /// Within this class these widths are written only by the visibility setters above, so each
        /// stays 0 until its flag changes.
        /// </summary>
        public int IntBrakeMinWidth { get; set; }

        public int ExtBrakeMinWidth { get; set; }

        public int IdcChnAMinWidth { get; set; }

        public int IdcChnBMinWidth { get; set; }

        /// <summary>
        /// These parameter view models are created by InitEditors depending on the module type and
        /// stay null otherwise.
        /// </summary>
        public ParaViewModelEx IntBRMode { get; protected set; }
        public ParaViewModelEx InternalPact { get; protected set; }
        public ParaViewModelEx InternalJmax { get; protected set; }

        public ParaViewModelEx ExtBRMode { get; protected set; }
        public ParaViewModelEx ExternalPact { get; protected set; }
        public ParaViewModelEx ExternalJmax { get; protected set; }

        public ParaViewModelEx ACDCUmainAct { get; protected set; }

        public ParaViewModelEx MainsTypeAct { get; protected set; }

        public ParaViewModelEx UdcIn { get; protected set; }
        public ParaViewModelEx Udc { get; protected set; }

        public ParaViewModelEx IdcChnA { get; protected set; }

        public ParaViewModelEx IdcChnB { get; protected set; }

        public ParaViewModelEx Idc { get; protected set; }

        public ParaViewModelEx IdcWarningThreshold { get; protected set; }

        public ParaViewModelEx ExtDCLinkCon { get; protected set; }

        /// <summary>
        /// Creates each editor from the online parameter name it shows and a channel index, which
        /// is null when the value is not per channel. Each editor is assigned to its property and
        /// added to the collector. An AC-fed module gets the input current, mains voltage and mains
        /// type. A DC-fed module instead gets the DC input voltage and the output current in Idc.
        /// </summary>
        protected override void InitEditors()
        {
            ParaViewModelEx paraEx;
            if (IsACInputVoltage)
            {
                paraViewExColl.AddParaViewModelEx(paraEx = Idc = new ParaViewModelEx("PowerSupply_DcLinkInCurrent_Online", null)
                {
                    DisplayName = "Idc",
                    Alignment = Orientation.Horizontal
                });

                paraViewExColl.AddParaViewModelEx(paraEx = ACDCUmainAct = new ParaViewModelEx("MainVoltage_Online", null)
                {
                    DisplayName = "Umains act",
                    Alignment = Orientation.Vertical
                });

                paraViewExColl.AddParaViewModelEx(paraEx = MainsTypeAct = new ParaViewModelEx("PowerSupplyType_Online", null)
                {
                    DisplayName = "Umains type act",
                    Alignment = Orientation.Vertical
                });
            }
            else
            {
                paraViewExColl.AddParaViewModelEx(paraEx = UdcIn = new ParaViewModelEx("PowerSupply_DcInputVoltage_Online", null)
                {
                    DisplayName = "UdcIn",
                    Alignment = Orientation.Vertical
                });

                paraViewExColl.AddParaViewModelEx(paraEx = Idc = new ParaViewModelEx("PowerSupply_DcLinkOutCurrent_Online", null)
                {
                    DisplayName = "Idc",
                    Alignment = Orientation.Horizontal
                });
            }

            // DC link voltage, current warning threshold and external DC link connection are added
            // for every module.
            paraViewExColl.AddParaViewModelEx(paraEx = Udc = new ParaViewModelEx("PowerSupply_DcLinkVoltage_Online", null)
            {
                DisplayName = "Udc",
                Alignment = Orientation.Horizontal
            });

            paraViewExColl.AddParaViewModelEx(paraEx = IdcWarningThreshold = new ParaViewModelEx("PowerSupply_DcLinkCurrentWarningThreshold", null)
            {
                DisplayName = "Idc/In",
                Alignment = Orientation.Horizontal
            });

            paraViewExColl.AddParaViewModelEx(paraEx = ExtDCLinkCon = new ParaViewModelEx("ExternalDCLinkConnection", null)
            {
                DisplayName = "Ext. DC link connection",
                Alignment = Orientation.Horizontal
            });

            // Channel editors reuse the DC link input current parameter with channel index 0 and
            // 1; channel B is added only when Init found more than one channel.
            if (DrvData.IsAxisModule)
            {
                paraViewExColl.AddParaViewModelEx(paraEx = IdcChnA = new ParaViewModelEx("PowerSupply_DcLinkInCurrent_Online", 0)
                {
                    DisplayName = "Idc",
                    Alignment = Orientation.Horizontal
                });

                if (IsAcControllerChnBVisible)
                {
                    paraViewExColl.AddParaViewModelEx(paraEx = IdcChnB = new ParaViewModelEx("PowerSupply_DcLinkInCurrent_Online", 1)
                    {
                        DisplayName = "Idc",
                        Alignment = Orientation.Horizontal
                    });
                }
            }

            // Internal brake resistor editors need a braking module that also has an internal
            // resistor, so an AX8600 revision gets none of them.
            if (DrvData.IsBrakingModule && HasInternalBrakeResistor)
            {
                paraViewExColl.AddParaViewModelEx(paraEx = InternalPact = new ParaViewModelEx("InternalBrakeResistor_Power_Online", null)
                {
                    DisplayName = "P act",
                    Alignment = Orientation.Horizontal
                });

                paraViewExColl.AddParaViewModelEx(paraEx = InternalJmax = new ParaViewModelEx("InternalBrakeResistor_EnergyUtil_Online", null)
                {
                    DisplayName = "J/Jmax",
                    Alignment = Orientation.Horizontal
                });

                paraViewExColl.AddParaViewModelEx(paraEx = IntBRMode = new ParaViewModelEx("InternalBrakeResistorMode", null)
                {
                    DisplayName = "Int. BR mode",
                    Alignment = Orientation.Horizontal
                });
            }

            // External brake resistor editors are added for any chopper module, regardless of the
            // revision.
            if (DrvData.IsChopper)
            {
                paraViewExColl.AddParaViewModelEx(paraEx = ExternalPact = new ParaViewModelEx("ExternalBrakeResistor_Power_Online", null)
                {
                    DisplayName = "P act",
                    Alignment = Orientation.Horizontal
                });

                paraViewExColl.AddParaViewModelEx(paraEx = ExternalJmax = new ParaViewModelEx("ExternalBrakeResistor_EnergyUtil_Online", null)
                {
                    DisplayName = "J/Jmax",
                    Alignment = Orientation.Horizontal
                });

                paraViewExColl.AddParaViewModelEx(paraEx = ExtBRMode = new ParaViewModelEx("ExternalBrakeResistorMode", null)
                {
                    DisplayName = "Ext. BR mode",
                    Alignment = Orientation.Horizontal
                });
            }
        }
    }
}
