/*
 * Maps one hardware-enable entry of an ELJP70xx channel onto a digital I/O in the UI. RefreshView
 * picks the entry whose InputNo equals ID, re-raises IsSelected and IsInverse, and sets PageInfo.
 * The IsSelected and IsInverse setters store the wanted state and call their handlers. The
 * handlers write the model and push it through TcLogic only when the entry belongs to this I/O and
 * the value really differs, then notify the I/O view model.
 */
using System;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ELJP70xxHardwareEnableViewModel : DigitalIOFuncBaseViewModel
    {
        ELJP70xx_HardwareEnableType model = null;

        public ELJP70xxHardwareEnableViewModel() { }
        public ELJP70xxHardwareEnableViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Culture.Strings.Hardware_enable;
        }
        public override IDigtalIOFunction Model
        {
            get { return model; }
        }
        /// <summary>
        /// Input number used to pick the entry; if no entry has this InputNo, FirstOrDefault leaves
        /// the model null.
        /// </summary>
        public int ID
        {
            get;
            set;
        } = 0;
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);
            if (DrvChannel != null && DrvChannel.ELJP70xxHardwareEnable != null)
            {
                model = DrvChannel.ELJP70xxHardwareEnable.FirstOrDefault(h => h.InputNo ==ID);
                RaisePropertyChanged("IsSelected");
                RaisePropertyChanged("IsInverse");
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

        #region InterfaceImplement
        bool isSelected = false;
        public override bool IsSelected
        {
            get
            {
                // True only when the entry's input is this I/O and hardware enable is on.
                isSelected = model != null && model.InputNo == DigIOVM.Id && model.IsHardwareEnabled == true;
                return isSelected;
            }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnSelectedChanged();
            }
        }
        bool isInverse = false;
        public bool IsInverse
        {
            get
            {
                if (model != null)
                {
                    // When the model is null, the last stored value is returned unchanged.
                    isInverse = (model.InputNo == DigIOVM.Id && model.IsInverse == true);
                }
                return isInverse;
            }
            set
            {
                if (isInverse == value) return;
                isInverse = value;
                OnInverseChanged();
            }
        }
        /// <summary>
        /// The input number is never reassigned here: an entry whose InputNo differs from this I/O
        /// is not written, but the I/O view model is still notified.
        /// </summary>
        private async void OnSelectedChanged()
        {
            if (DigIOCollVM != null && DigIOVM != null && model != null && TcLogic != null)
            {
                if (model.InputNo == DigIOVM.Id && model.IsHardwareEnabled != isSelected)
                {
                    model.IsHardwareEnabled = isSelected;
                    TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                }
                await DigIOVM.ConfigChanged();
            }
        }
        private async void OnInverseChanged()
        {
            if (DigIOCollVM != null && DigIOVM != null && model != null && TcLogic != null)
            {
                if (model.InputNo == DigIOVM.Id && model.IsInverse != isInverse)
                {
                    model.IsInverse = isInverse;
                    TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                }
                await DigIOVM.ConfigChanged();
            }
        }
        #endregion
    }
}
