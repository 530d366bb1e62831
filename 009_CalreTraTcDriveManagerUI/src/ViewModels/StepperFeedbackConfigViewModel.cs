/*
 * Configuration page for a stepper motor's feedback. It builds five editors for commutation and
 * encoder parameters and refreshes and downloads them through a collector of its own. It also
 * reacts to edits of the encoder type or commutation type. Init must run with drive logic present
 * before the editors exist; RefreshView and Download then only work through that collector. A
 * set-value change to either type editor asks the stepper drive helper to adapt the motor control
 * mode and notifies the drive logic that the tree's data changed.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Das VM für die Konfiguration des Feedbacks eines Schrittmotors
    /// </summary>
    public class StepperFeedbackConfigViewModel : DMBaseViewModel
    {
        #region Constructor
        public StepperFeedbackConfigViewModel() : base() { }
        public StepperFeedbackConfigViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.Name = Strings.Stepper_motor_feedback_configurat;
        }
        #endregion Constructor

        #region Properties

        public ParaViewModelEx CommutationType { get; private set; }

        public ParaViewModelEx EncType { get; private set; }

        public ParaViewModelEx EncPosResolution { get; private set; }

        public ParaViewModelEx EncDirection { get; private set; }

        public ParaViewModelEx EncRepeatFindCommutation { get; private set; }
        #endregion  Properties

        /// <summary>
        /// This page keeps its own collector instead of a base-class one, and all of its editors,
        /// refreshes and downloads go through it.
        /// </summary>
        DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();
        /// <summary>
        /// Set only when Init receives an inverter channel; otherwise it keeps its earlier value,
        /// which is null at first.
        /// </summary>
        DMInverterChannelType drvChannel;

        #region interface IDrvControllerViewModel
        ///<inheritdoc/>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvTree is DMInverterChannelType drvChann)
            {
                drvChannel = drvChann;
            }

            // Editors are created and the collector is initialised only when drive logic exists.
            // InitEditors must run before paraViewExColl.Init so the collector has editors to
            // bind.
            if (this.DrvLogic != null)
            {
                InitEditors();
                //#TreeItemDataReading: we have to add the selected tree to init the ParaViewModelEx!
                this.paraViewExColl.Init(this);
            }
        }


        ///<inheritdoc/>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Returns false without touching any editor when the refresh may be skipped or no
            // drive logic is set.
            if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                return false;

            await this.paraViewExColl.RefreshView(eRequestMode, false);

            // The page info names the configured encoder type from the editor's set value, or the
            // localised unknown text when the editor was never created.
            string encTypStr = EncType != null ? EncType.SetValue : Strings.unknown_1;
            this.PageInfo = string.Format(Strings.Encoder_type_0_is_configured, encTypStr);
            return true;
        }

        public override async Task<bool> Download()
        {
            try
            {
                if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                    return false;

                // Any exception during the write is swallowed and reported as false.
                await paraViewExColl.Download(false);
                return true;
            }
            catch { }
            return false;
        }
        #endregion interface IDrvControllerViewModel

        private void InitEditors()
        {
            int? chn = null;
            if (this.drvChannel != null)
            {
                chn = this.drvChannel.ChnId;
            }

            // The order of adding sets the collector order: commutation type, encoder type,
            // resolution, repeat find commutation, then direction.
            this.paraViewExColl.AddParaViewModelEx(this.CommutationType = new ParaViewModelEx(DriveManagerParaNames.Stepper_CommutationType,
                                                                                             chn,
                                                                                             0,
                                                                                             false,
                                                                                             false, false));
            this.paraViewExColl.AddParaViewModelEx(this.EncType = new ParaViewModelEx(DriveManagerParaNames.Stepper_Enc_Type,
                                                                                         chn,
                                                                                         0,
                                                                                         false,
                                                                                         false, false));
            this.paraViewExColl.AddParaViewModelEx(this.EncPosResolution = new ParaViewModelEx(DriveManagerParaNames.Stepper_Enc_PosResolution,
                                                                                               chn,
                                                                                               0,
                                                                                               false,
                                                                                               false, false));
            this.paraViewExColl.AddParaViewModelEx(this.EncRepeatFindCommutation = new ParaViewModelEx(DriveManagerParaNames.Stepper_Enc_RepeatFindCommutation,
                                                                                                       chn,
                                                                                                       0,
                                                                                                       false,
                                                                                                       false, false));
            this.paraViewExColl.AddParaViewModelEx(this.EncDirection = new ParaViewModelEx(DriveManagerParaNames.Stepper_Enc_Direction,
                                                                                           chn,
                                                                                           0,
                                                                                           false,
                                                                                           false, false));

            // Subscribed after all editors exist, so that the handler's comparisons with EncType
            // and CommutationType refer to created editors.
            this.paraViewExColl.ParaExViewModelPropertyChanged += paraViewExColl_ParaExViewModelPropertyChanged;

        }

        /// <summary>
        /// Reacts only to SetValue changes of the encoder-type or commutation-type editor. It
        /// passes both editors' data, or null for a missing editor, to the helper. Nothing happens
        /// unless the logic's helper is an ELNewStepperDriveHelper.
        /// </summary>
        private async void paraViewExColl_ParaExViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ParaViewModelEx pevm)
            {
                if (e.PropertyName == nameof(pevm.SetValue))
                    if (sender == EncType || sender == CommutationType)
                    {
                        //Adapt data records
                        if (this.TcLogic?.TcDriveHelper is ELNewStepperDriveHelper elStepHelper)
                        {
                            elStepHelper.SetStepperMotorControlMode(this.DrvTree, EncType?.ParaData, CommutationType?.ParaData, WhichValue.SetValue);
                            //Das lösst auch eine Meldung für den HeaderBar Kopf aus
                            DrvLogic.NotifyDataContentChanged(DrvTree);
                        }
                    }
            }
            // The handler's work is synchronous; this await only completes the async method.
            await DMUtil.CompletedTask;
        }
    }
}
