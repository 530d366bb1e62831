/*
 * Builds and drives the probe-unit pages for an inverter channel. Init adds one
 * ProbeUnitDetailViewModel when the drive's ProductRevision matches the DriveLogic.AX5xxx pattern,
 * otherwise two CoEProbeUnitDetailViewModel pages with indexes 0 and 1. It then initialises each
 * page and selects the first. RefreshView and Download act only on the current page, and only when
 * it is a ProbeUnitDetailBaseViewModel.
 */
using CalreTra.TcDriveManagerLib;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{   
    public class ProbeUnitDetailCollVieModel : ConnectivityBaseViewModel
    {
        /// <summary>
        /// Chains to the parent constructor with a null parent view model.
        /// </summary>
        public ProbeUnitDetailCollVieModel()
            :this(null)
        {
        }
        public ProbeUnitDetailCollVieModel(DMBaseViewModel parentVM)
            : base(parentVM, Culture.Strings.Probe_unit)
        {
        }

        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            // Any other tree node returns without adding pages, leaving CurrentPageViewModel
            // untouched.
            if (DrvTree is null || !(DrvTree is DMInverterChannelType))
            { 
                return;
            }
            // Requires DrvData to be a TcDMDriveBase for the cast.
            if(System.Text.RegularExpressions.Regex.IsMatch(((TcDMDriveBase)DrvData).ProductRevision, DriveLogic.AX5xxx))
            {
                PageViewModels.Add(new ProbeUnitDetailViewModel(this, 0));
            }
            else
            {
                PageViewModels.Add(new CoEProbeUnitDetailViewModel(this, 0));
                PageViewModels.Add(new CoEProbeUnitDetailViewModel(this, 1));
            }
            foreach (var item in PageViewModels)
            {
                if (item is ProbeUnitDetailBaseViewModel)
                {
                    ((ProbeUnitDetailBaseViewModel)item).Init(driveLogic, driveTree);
                }
            }
            
            // FirstOrDefault yields null if no page was added.
            CurrentPageViewModel = PageViewModels.FirstOrDefault();
        }

        public async override Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // An ignored refresh, missing logic or a non-inverter node returns false without
                // touching the pages.
                if (CanIgnoreRefreshView() || DrvLogic is null)
                {
                    return false;
                }
                if (DrvTree is null || !(DrvTree is DMInverterChannelType))
                {
                    return false;
                }
                await base.RefreshView(eRequestMode);
                if (CurrentPageViewModel != null && CurrentPageViewModel is ProbeUnitDetailBaseViewModel)
                {                    
                    // Digital I/O functions are updated from the parameters before the current
                    // page refreshes.
                    await TcLogic.UpdateDigitalIOFunctionsFromPara(DrvTree);
                    await ((ProbeUnitDetailBaseViewModel)CurrentPageViewModel).RefreshView(eRequestMode);
                }
                // Any exception in the steps above is swallowed and the method falls through to
                // return false.
                return await Task.FromResult(true);
            }
            catch
            {
            }
            return false;
        }

        public async override Task<bool> Download()
        {
            if (CurrentPageViewModel != null && CurrentPageViewModel is ProbeUnitDetailBaseViewModel)
            {
                await ((ProbeUnitDetailBaseViewModel)CurrentPageViewModel).Download();
            }
            // Returns false in every case, whether or not a page download ran.
            return false;
        }
    }    
}
