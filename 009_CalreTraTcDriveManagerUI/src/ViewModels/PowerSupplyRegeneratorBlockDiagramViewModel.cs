/*
 * Builds the block-diagram view model for a regenerative power supply, which holds nine read-out
 * entries: the mains voltages U12, U23 and U31, the DC link voltage, the L1 to L3 currents, and
 * the device load and overload utilization. Init runs the base Init first. When that leaves both
 * DrvData and DrvLogic set, InitEditors creates each ParaViewModelEx from a fixed key string,
 * registers it with the shared paraViewExColl collector and stores it in a property the diagram
 * can bind to. The collector is initialised with this view model only after all nine entries have
 * been added.
 */
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PowerSupplyRegeneratorBlockDiagramViewModel : PowerSupplyBaseBlockDiagramViewModel
    {
        public ParaViewModelEx ActualMainsVoltageU12 { get; protected set; }
        public ParaViewModelEx ActualMainsVoltageU23 { get; protected set; }
        public ParaViewModelEx ActualMainsVoltageU31 { get; protected set; }
        public ParaViewModelEx ActualUdc { get; protected set; }
        public ParaViewModelEx ActualMainsCurrentL1 { get; protected set; }
        public ParaViewModelEx ActualMainsCurrentL2 { get; protected set; }
        public ParaViewModelEx ActualMainsCurrentL3 { get; protected set; }
        public ParaViewModelEx ActualDeviceLoadUtilization { get; protected set; }
        public ParaViewModelEx ActualDeviceOverloadUtilization { get; protected set; }

        /// <summary>
        /// Chains to the other constructor with a null parent, so the view model can be created
        /// without one.
        /// </summary>
        public PowerSupplyRegeneratorBlockDiagramViewModel():this(null)
        {
        }

        /// <summary>
        /// Sets the localized block name and marks the block active at construction, before Init
        /// has run.
        /// </summary>
        public PowerSupplyRegeneratorBlockDiagramViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = CalreTra.TcDriveManagerUI.Culture.Strings.Power_Supply_regenerator_Block;
            IsActive = true;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            // The check reads DrvData and DrvLogic after the base call has run. If either is null,
            // no editors are created and the nine read-out properties stay null.
            if ((DrvData != null) && (DrvLogic != null))
            {
                this.InitEditors();
                // Runs after InitEditors, so the collector already holds all nine entries when it
                // receives this view model.
                this.paraViewExColl.Init(this);
            }
        }

        /// <summary>
        /// Every block below follows one pattern: create a ParaViewModelEx from a fixed key with
        /// the same constructor arguments, give it a localized display name and vertical alignment,
        /// add it to the collector, then keep it in its property. Adding another read-out means
        /// repeating the pattern with a new key and property.
        /// </summary>
        protected override void InitEditors()
        {
            DMParaViewModelExCollector paraVMExColl = this.paraViewExColl;
            ParaViewModelEx paraVMEx = new ParaViewModelEx("PowerSupplyRegeneratorU12", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.U12,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl.AddParaViewModelEx(paraVMEx);
            ActualMainsVoltageU12 = paraVMEx;

            DMParaViewModelExCollector paraVMExColl2 = this.paraViewExColl;
            ParaViewModelEx paraVMEx2 = new ParaViewModelEx("PowerSupplyRegeneratorU23", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.U23,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl2.AddParaViewModelEx(paraVMEx2);
            ActualMainsVoltageU23 = paraVMEx2;

            DMParaViewModelExCollector paraVMExColl3 = this.paraViewExColl;
            ParaViewModelEx paraVMEx3 = new ParaViewModelEx("PowerSupplyRegeneratorU31", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.U31,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl3.AddParaViewModelEx(paraVMEx3);
            ActualMainsVoltageU31 = paraVMEx3;

            DMParaViewModelExCollector paraVMExColl4 = this.paraViewExColl;
            // Unlike the other entries, the DC link voltage uses a PowerSupply_ key rather than a
            // PowerSupplyRegenerator one.
            ParaViewModelEx paraVMEx4 = new ParaViewModelEx("PowerSupply_DcLinkVoltage_Online", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.Udc,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl4.AddParaViewModelEx(paraVMEx4);
            ActualUdc = paraVMEx4;

            DMParaViewModelExCollector paraVMExColl5 = this.paraViewExColl;
            ParaViewModelEx paraVMEx5 = new ParaViewModelEx("PowerSupplyRegeneratorCurrentL1", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.L1_current,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl5.AddParaViewModelEx(paraVMEx5);
            ActualMainsCurrentL1 = paraVMEx5;

            DMParaViewModelExCollector paraVMExColl6 = this.paraViewExColl;
            ParaViewModelEx paraVMEx6 = new ParaViewModelEx("PowerSupplyRegeneratorCurrentL2", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.L2_current,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl6.AddParaViewModelEx(paraVMEx6);
            ActualMainsCurrentL2 = paraVMEx6;

            DMParaViewModelExCollector paraVMExColl7 = this.paraViewExColl;
            ParaViewModelEx paraVMEx7 = new ParaViewModelEx("PowerSupplyRegeneratorCurrentL3", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.L3_current,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl7.AddParaViewModelEx(paraVMEx7);
            ActualMainsCurrentL3 = paraVMEx7;

            DMParaViewModelExCollector paraVMExColl8 = this.paraViewExColl;
            ParaViewModelEx paraVMEx8 = new ParaViewModelEx("PowerSupplyRegeneratorDeviceLoadUilization", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.Device_load_utilization,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl8.AddParaViewModelEx(paraVMEx8);
            ActualDeviceLoadUtilization = paraVMEx8;

            DMParaViewModelExCollector paraVMExColl9 = this.paraViewExColl;
            ParaViewModelEx paraVMEx9 = new ParaViewModelEx("PowerSupplyRegeneratorDeviceOverloadUilization", new int?(0), 0, false, false, false)
            {
                DisplayName = Culture.Strings.Device_overload_utilization,
                Alignment = System.Windows.Controls.Orientation.Vertical
            };
            paraVMExColl9.AddParaViewModelEx(paraVMEx9);
            ActualDeviceOverloadUtilization = paraVMEx9;
        }
    }
}
