/*
 * Shows and toggles whether the drive's external DC link connection is used, through one parameter
 * editor named "ExternalDCLinkConnection". RefreshView reads the parameter's actual value into
 * IsInUse. SetIsInUse writes IsInUse back and then refreshes the parent view model. The select and
 * reset buttons stay hidden.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Summary description for External DC link connection
    /// </summary>
    public class ExternalDCLinkConnectionViewModel : BrakeResistorSettingBaseViewModel
    {
        public ExternalDCLinkConnectionViewModel()
            : this(null)
        {
        }

        public ExternalDCLinkConnectionViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            this.SelectVisibility = Visibility.Hidden;
            this.ResetVisibility = Visibility.Hidden;
            this.IsInUseVisibility = Visibility.Visible;
            // Enabled from construction on, unlike the external brake resistor view, where it
            // depends on a parameter read at refresh.
            this.IsInUseEnabled = true;
            this.IsActive = true;

            this.Name = "External DC link connection";
        }

        public ParaViewModelEx ExtDCLinkCon { get; private set; }

        protected override void InitEditors()
        {
            base.InitEditors();

            // The editor property is assigned here; RefreshView and SetIsInUse skip their drive
            // access while it is still null.
            this.ParaViewExColl.AddParaViewModelEx(ExtDCLinkCon = new ParaViewModelEx("ExternalDCLinkConnection", null));
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
            {
                return false;
            }
            await base.RefreshView(eRequestMode);

            if (this.TcLogic != null && this.IsInUseEnabled && this.ExtDCLinkCon != null)
            {
                // Reads the actual value, not the set value, so IsInUse mirrors what the drive
                // reports.
                this.IsInUse = this.TcLogic.CheckIfExternalDCLinkConnected(this.DrvTree, this.ExtDCLinkCon.ParaData, CalreTra.TcDriveManagerLib.WhichValue.ActValue);
            }

            return true;
        }

        protected override async Task SetIsInUse()
        {
            try
            {
                if (this.TcLogic != null && this.TcLogic != null && this.ExtDCLinkCon != null)
                {
                    try
                    {
                        // A failed write is ignored, and the parent refresh below still runs.
                        this.TcLogic.SetExternalDCLinkConnectionOnOff(this.DrvTree, ExtDCLinkCon.ParaData, this.IsInUse);
                    }
                    catch { }

                    if (this.ParentVM != null)
                    {
                        await this.ParentVM.RefreshView(TcDMRefreshMode.Normal);
                    }
                }
            }
            catch { }
        }
    }
}
