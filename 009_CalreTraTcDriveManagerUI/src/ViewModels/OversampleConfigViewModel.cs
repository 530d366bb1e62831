/*
 * Builds the choices for an entry's oversampling dialog from the drive cycle time and the
 * sync-unit task cycle time, both given in nanoseconds. It takes the initial on/off choice from
 * the entry, formats both times in microseconds, and lists each whole quotient above 1 that the
 * sync cycle gives with no remainder when divided by a multiple of the drive cycle. The largest
 * factor is preselected.
 */
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class OversampleConfigViewModel : DMDialogVMBase
    {
        public OversampleConfigViewModel()
        {
        }

        CultureInfo culture = CultureInfo.InvariantCulture;
        public OversampleConfigViewModel(DMPdoEntryViewModel selItem, double drvCycleTime_ns, double synUnitTaskCycleTime_ns)
        {
            // An entry that is already included keeps its current oversampling setting, one not
            // yet included starts with oversampling on, and a null entry leaves it off.
            if (selItem != null)
            {
                if (selItem.IsIncluded)
                {
                    ShouldOversample = selItem.IsOversampled;
                }
                else
                {
                    ShouldOversample = true;
                }
            }
            // Invariant culture keeps a dot as the decimal separator, so 62500 ns shows as "62.5
            // µs".
            DriveCycleTime = (drvCycleTime_ns / 1000.0).ToString(culture) + " µs";
            SyncTaskCycleTime = (synUnitTaskCycleTime_ns / 1000.0).ToString(culture) + " µs";

            // Trace with sync 1000000 ns and drive 250000 ns: multiple 1 gives 4 remainder 0 and
            // is added, 2 gives 2 and is added, 3 gives 1 with a remainder, 4 gives 1 with none
            // but 1 is not added, and 5 gives 0 and ends the loop, so the list is [4, 2] and 4 is
            // selected. If the sync cycle is shorter than the drive cycle the loop never runs, the
            // list stays null and the factor stays 0.
            int uisUnitCycleTime = (int)synUnitTaskCycleTime_ns;
            int uiDriveCycleTime = (int)drvCycleTime_ns;
            int uiFactor = 1;
            int value = uisUnitCycleTime / uiDriveCycleTime;
            while (value >= 1)
            {
                value = Math.DivRem(uisUnitCycleTime, uiFactor * uiDriveCycleTime, out var result);
                if (value > 1 && result == 0)
                {
                    if (OversamplingFactors == null)
                    {
                        OversamplingFactors = new List<int>();
                    }
                    OversamplingFactors.Add(value);
                }
                uiFactor++;
            }
            if (OversamplingFactors != null && OversamplingFactors.Count > 0)
            {
                SelectedOversamplingFactor = OversamplingFactors.Max();
            }
        }

        bool shouldOversample;
        public bool ShouldOversample
        {
            get
            {
                return shouldOversample;
            }
            set
            {
                SetProperty(ref shouldOversample, value);
            }
        }

        public string DriveCycleTime { get; }
        public string SyncTaskCycleTime { get; }

        public List<int> OversamplingFactors { get; }

        int selOversamplingFactor;
        public int SelectedOversamplingFactor
        {
            get
            {
                return selOversamplingFactor;
            }
            set
            {
                SetProperty(ref selOversamplingFactor, value);
            }
        }

        internal override async Task OnOkButton()
        {
            await base.OnOkButton();
        }
    }
}
