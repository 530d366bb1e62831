/*
 * Represents one filter suggested by autotuning, paired with the filter configuration it can be
 * applied to. The constructor turns the tuned filter into display rows that depend on the filter
 * type, and it works out bandwidth, depth, time constant or gain where a type needs them. TakeOver
 * copies the tuned type, frequencies and dampings into a clone of the target filter and keeps the
 * earlier filter as a backup. UndoTakeOver puts that backup back, and after either step the target
 * refreshes its selected filter type. UndoTakeOver depends on an earlier TakeOver, because the
 * backup is only taken there.
 */
using Privalix.TcDriveUICommon;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class EvaluatedAutotuningFilterItem : ObservableObject
    {
        
        private string sKey = string.Empty;
        private string sDescription = string.Empty;
        private bool bHasFilter = false;
        private bool shouldTakeOver = true;

        /// <summary>
        /// The filter the target held before the last TakeOver; it stays null until TakeOver has
        /// run with ShouldTakeOver true.
        /// </summary>
        ControllerFilter backupFilter;
        private DMAutotuningFilterWrapper TunedFilter;

        public EvaluatedAutotuningFilterItem(string key, DMAutotuningFilterWrapper filterWrapper, FilterConfigViewModel target)
        {
            this.Key = key;
            // The key also serves as the first description, until a caller replaces Description.
            this.Description = key;
            // A wrapper of type None counts as no filter, but it still gets a Type row below.
            this.HasFilter = filterWrapper != null && filterWrapper.Type != ControllerFilterType.None;

            TunedFilter = filterWrapper;
            TargetFilterConfigViewModel = target;

            FilterProperties = new ObservableCollection<EvaluatedAutotuningFilterPropertyItem>();

            // Without a wrapper the property list stays empty, HasFilter is false and TunedFilter
            // is null.
            if (filterWrapper == null)
            {
                return;
            }

            FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("Type", "Filter type",
                filterWrapper.Type.GetDescription(), ""));

            switch (filterWrapper.Type)
            {
                case ControllerFilterType.Notch:
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("Frequency", "Frequency",
                       filterWrapper.LowpassFrequency.ToString(CultureInfo.InvariantCulture), "Hz"));

                    // Notch bandwidth is 2 × damping × frequency; for example, damping 0.1 at 500
                    // Hz gives 100 Hz.
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("BandWidth", "Bandwidth",
                       (2 * filterWrapper.LowpassDamping * filterWrapper.LowpassFrequency).ToString(CultureInfo.InvariantCulture), "Hz"));

                    // Depth is the ratio of the two dampings in decibels; for example, 0.1 over
                    // 1.0 gives 20·log10(0.1) = -20 dB.
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("Depth", "Depth",
                       (20 * Math.Log10(filterWrapper.LowpassDamping / filterWrapper.HighpassDamping)).ToString(CultureInfo.InvariantCulture), "dB"));
                    break;
                case ControllerFilterType.Lowpass1:
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("CutoffFrequency", "Cut off frequency",
                       filterWrapper.LowpassFrequency.ToString(CultureInfo.InvariantCulture), "Hz"));

                    // Time constant is 1/(2π·f); for example, a 100 Hz cutoff gives about 0.00159
                    // s.
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("TimeConstant", "Time constant",
                       (1.0d/(2*Math.PI*filterWrapper.LowpassFrequency)).ToString(CultureInfo.InvariantCulture), "s"));

                    break;
                case ControllerFilterType.Lowpass2:
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("CutoffFrequency", "Cut off frequency",
                      filterWrapper.LowpassFrequency.ToString(CultureInfo.InvariantCulture), "Hz"));

                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("TimeConstant", "Time constant",
                       (1.0d / (2*Math.PI*filterWrapper.LowpassFrequency)).ToString(CultureInfo.InvariantCulture),"s"));

                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("Damping", "Damping",
                     filterWrapper.LowpassDamping.ToString(CultureInfo.InvariantCulture), ""));
                   
                    break;
                case ControllerFilterType.Derivative:
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("Frequency", "Frequency",
                      filterWrapper.LowpassFrequency.ToString(CultureInfo.InvariantCulture), "Hz"));

                    // Ratio of the two frequencies; for example, 200 Hz over 50 Hz gives 4.
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("GainAtInfiniteFrequency", "Gain at infinite frequency",
                       (filterWrapper.LowpassFrequency / filterWrapper.HighpassFrequency).ToString(CultureInfo.InvariantCulture), ""));
                   
                    break;
                case ControllerFilterType.PT2:
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("LowPassFrequency", "Low pass frequency",
                      filterWrapper.LowpassFrequency.ToString(CultureInfo.InvariantCulture), "Hz"));

                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("LowPassDamping", "Low pass damping",
                     filterWrapper.LowpassDamping.ToString(CultureInfo.InvariantCulture), ""));

                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("HighPassFrequency", "High pass frequency",
                       filterWrapper.HighpassFrequency.ToString(CultureInfo.InvariantCulture), "Hz"));
                    
                    FilterProperties.Add(new EvaluatedAutotuningFilterPropertyItem("HighPassDamping", "High pass damping",
                      filterWrapper.HighpassDamping.ToString(CultureInfo.InvariantCulture), ""));
                    break;
                // Any other type gets only the Type row.
                default:
                    break;
            }
            
        }

        public string Key
        {
            get { return sKey; }
            set { SetProperty(ref sKey, value); }
        }

        public string Description
        {
            get { return sDescription; }
            set
            {
                SetProperty(ref sDescription, value);
            }
        }

        public bool HasFilter
        {
            get { return bHasFilter; }
            set
            {
                SetProperty(ref bHasFilter, value);
            }
        }

        public bool ShouldTakeOver
        {
            get { return shouldTakeOver; }
            set { SetProperty(ref shouldTakeOver, value); }
        }

        public async Task TakeOver(AutotuningViewModel Parent)
        {
            if (ShouldTakeOver)
            {
                // The backup and the working copy are separate clones, so editing cf leaves both
                // the backup and the filter object the target held until now unchanged.
                backupFilter = TargetFilterConfigViewModel.Filter.Clone();
                ControllerFilter cf = TargetFilterConfigViewModel.Filter.Clone();
                // Only these five values come from the tuned filter; every other setting of the
                // target filter is carried over from the clone.
                cf.FilterType = TunedFilter.Type;
                cf.LowPassFrequency = TunedFilter.LowpassFrequency;
                cf.HighPassFrequency = TunedFilter.HighpassFrequency;
                cf.LowPassDamping = TunedFilter.LowpassDamping;
                cf.HighPassDamping = TunedFilter.HighpassDamping;
                TargetFilterConfigViewModel.Filter = cf;
                // The target is asked to update its filter type only after the new filter has been
                // assigned.
                await TargetFilterConfigViewModel.SetSelectedFilterType();
            }

        }

        public async void UndoTakeOver()
        {
            // ShouldTakeOver has to keep the same value between TakeOver and UndoTakeOver.
            // Otherwise the restore is skipped, or it assigns a backup that is stale or null.
            if (ShouldTakeOver)
            {
                TargetFilterConfigViewModel.Filter = backupFilter;
                await TargetFilterConfigViewModel.SetSelectedFilterType();
            }
        }

        public ObservableCollection<EvaluatedAutotuningFilterPropertyItem> FilterProperties
        {
            get { return filterProperties; }
            set
            {
                SetProperty(ref filterProperties, value);
            }
        }

        ObservableCollection<EvaluatedAutotuningFilterPropertyItem> filterProperties;
        public FilterConfigViewModel TargetFilterConfigViewModel { get; private set; }
    }
}
