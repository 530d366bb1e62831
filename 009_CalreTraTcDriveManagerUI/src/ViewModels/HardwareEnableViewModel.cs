/*
 * Binds the channel's single hardware-enable setting to a digital I/O in the UI and exposes its
 * disable reaction as strings for a selector. RefreshView takes the model from the channel and
 * re-raises IsSelected and DisableReaction. IsSelected is recomputed from the model on read. Its
 * setter and the DisableReaction setter route changes through OnSelectedChanged, which writes the
 * model, passes it to TcLogic and notifies the I/O view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class HardwareEnableViewModel: DigitalIOFuncBaseViewModel 
    {
        HardwareEnableType model = null;

        public HardwareEnableViewModel() { }
        public HardwareEnableViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Culture.Strings.Hardware_enable;
        }
        public override IDigtalIOFunction Model
        {
            get { return model; }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);
            if (DrvChannel != null && DrvChannel.HardwareEnable != null)
            {
                model = DrvChannel.HardwareEnable;
                RaisePropertyChanged("IsSelected");
                RaisePropertyChanged("DisableReaction");
                if (IsSelected)
                {
                    if (string.IsNullOrEmpty(ChnName))
                        PageInfo = model.GetInfo();
                    else
                        PageInfo = string.Format("{0}@{1}", model.GetInfo(), ChnName);
                }
                else
                    PageInfo = string.Empty;
            }
            return await Task.FromResult(true);
        }
        public string DisableReaction
        {
            get
            {
                // Without a model, the selector shows the None reaction.
                return (model != null) ? model.DisableReaction.ToString() : HardwareEnableTypeDisableReaction.None.ToString();
            }
            set
            {
                if (model != null)
                {
                    // If the text does not parse, TryParse yields the enum's default value, which
                    // is then compared like any other.
                    HardwareEnableTypeDisableReaction rea;
                    Enum.TryParse(value, out rea);
                    if (model.DisableReaction != rea)
                    {
                        model.DisableReaction = rea;
                        // A new reaction is pushed only while this I/O holds hardware enable.
                        if (IsSelected)
                            OnSelectedChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Names of the reactions the model allows, or null when there is no model or no list.
        /// </summary>
        public List<string> SupportedDisableReactions
        {
            get
            {
                if (model == null || model.SupportedDisableReactions == null)
                    return null;
                return model.SupportedDisableReactions.Select(p => p.ToString()).ToList();
            }
        }
        #region InterfaceImplement
        bool isSelected = false;
        public override bool IsSelected
        {
            get
            {
                // Selected only when the enable input is this I/O and configured HighActive.
                isSelected = model != null && model.InputNumber == DigIOVM.Id && model.Configuration==HardwareEnableTypeConfiguration.HighActive;
                return isSelected;
            }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnSelectedChanged();
            }
        }
        /// <summary>
        /// Selecting moves the enable input to this I/O and switches NoHardwareEnable to
        /// HighActive. Deselecting sets NoHardwareEnable only if this I/O currently holds the
        /// input, so deselecting an I/O that does not hold it changes nothing on the drive.
        /// </summary>
        private async void OnSelectedChanged()
        {
            if (DigIOCollVM != null && DigIOVM != null && model != null && TcLogic != null)
            {
                if (isSelected)
                {
                    model.InputNumber = (this.DigIOVM.Id);
                    if (model.Configuration == HardwareEnableTypeConfiguration.NoHardwareEnable)
                        model.Configuration = HardwareEnableTypeConfiguration.HighActive;
                    TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                }
                else
                {
                    if (model.InputNumber == (this.DigIOVM.Id) && model.Configuration != HardwareEnableTypeConfiguration.NoHardwareEnable)
                    {
                        model.Configuration = HardwareEnableTypeConfiguration.NoHardwareEnable ;
                        TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                    }
                }
                await DigIOVM.ConfigChanged();
            }
        }
        #endregion
    }
}
