/*
 * Holds two autotuning bode characteristics side by side and shows their bandwidth, phase margin
 * and gain margin as strings with at most one decimal. Assigning either plot raises change
 * notifications for its three derived strings, which are recomputed on every read. DoCompare
 * builds a new table of the three metrics, with the difference taken as plot 2 minus plot 1. A
 * margin counts there only when it is positive on both sides. Both plots must be assigned before
 * the string properties are read or DoCompare runs, because neither plot is null-checked.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class AutotuningBodeplotComparatorViewModel : ObservableObject
    {
        private TcDM2BodePlotCharacteristics bodeplot1;
        private TcDM2BodePlotCharacteristics bodeplot2;

        public AutotuningBodeplotComparatorViewModel()
        {
        }

        /// <summary>
        /// The setter also notifies the Bode1 string properties, because they have no fields of
        /// their own and a bound view would otherwise keep showing the old text.
        /// </summary>
        public TcDM2BodePlotCharacteristics Bodeplot1
        {
            get { return bodeplot1; }
            set
            {
                 SetProperty(ref bodeplot1, value);
                 RaisePropertyChanged("Bode1Bandwidth");
                  RaisePropertyChanged("Bode1PhaseMargin");
                 RaisePropertyChanged("Bode1GainMargin");
            }
        }

        public TcDM2BodePlotCharacteristics Bodeplot2
        {
            get { return bodeplot2; }
            set
            {
                SetProperty(ref bodeplot2, value);
                RaisePropertyChanged("Bode2Bandwidth");
                RaisePropertyChanged("Bode2PhaseMargin");
                RaisePropertyChanged("Bode2GainMargin");
            }
        }

        public string Bode1Bandwidth
        {
            // The "0.#" format keeps at most one decimal, so 12.34 gives "12.3" and 12.0 gives
            // "12"; a null bandwidth yields null and the field stays blank.
            get  { if(this.Bodeplot1.Bandwidth == null) { return null; } else
                    return Bodeplot1.Bandwidth.Value.ToString("0.#"); }
        }

        public string Bode1PhaseMargin
        {
            // A margin of zero or below counts as not available and is shown as blank instead of
            // as a number.
            get { if (this.Bodeplot1.PhaseMargin == null || this.Bodeplot1.PhaseMargin.Item2 <= 0) { return null; } else
                    return Bodeplot1.PhaseMargin.Item2.ToString("0.#"); }
        }

        public string Bode1GainMargin
        {
            get { if (this.Bodeplot1.GainMargin == null || this.Bodeplot1.GainMargin.Item2 <= 0) { return null; } else
                    return Bodeplot1.GainMargin.Item2.ToString("0.#"); }
        }

        public string Bode2Bandwidth
        {
            get
            {
                if (this.Bodeplot2.Bandwidth == null) { return null; } else
                    return Bodeplot2.Bandwidth.Value.ToString("0.#");
            }
        }

        public string Bode2PhaseMargin
        {
            get
            {
                if (this.Bodeplot2.PhaseMargin == null|| this.Bodeplot2.PhaseMargin.Item2 <= 0) { return null; } else
                    return Bodeplot2.PhaseMargin.Item2.ToString("0.#");
            }
        }

        public string Bode2GainMargin
        {
            get
            {
                if (this.Bodeplot2.GainMargin == null || this.Bodeplot2.GainMargin.Item2 <= 0) { return null; } else
                    return Bodeplot2.GainMargin.Item2.ToString("0.#");
            }
        }

        public void DoCompare()
        {
            // Each call replaces the list with a new one; CompareValues stays null until the first
            // call.
            CompareValues = new List<Tuple<string, double?, double?, string>>();
            double? dif = null;
            // The difference needs both bandwidths, so 45.2 and 50.0 give "4.8 Hz"; if either is
            // missing, the last column is an empty string.
            if (Bodeplot1.Bandwidth != null && Bodeplot2.Bandwidth != null)
                dif = Bodeplot2.Bandwidth - Bodeplot1.Bandwidth;
            CompareValues.Add(new Tuple<string, double?, double?, string>("Bandwidth", Bodeplot1.Bandwidth, Bodeplot2.Bandwidth
                , dif == null ? string.Empty : dif.Value.ToString("0.#") + " Hz"));

            double? PhaseMarginDif = null;
            // Unlike the difference, the raw margins still go into the row even when they are zero
            // or negative; only the difference column is left empty.
            if (Bodeplot1.PhaseMargin != null && Bodeplot1.PhaseMargin.Item2 > 0
                && Bodeplot2.PhaseMargin != null && Bodeplot2.PhaseMargin.Item2 > 0)
                PhaseMarginDif = Bodeplot2.PhaseMargin?.Item2 - Bodeplot1.PhaseMargin?.Item2;
            CompareValues.Add(new Tuple<string, double?, double?, string>("Phase margin", Bodeplot1.PhaseMargin?.Item2, Bodeplot2.PhaseMargin?.Item2
                , PhaseMarginDif == null ? string.Empty : PhaseMarginDif.Value.ToString("0.#") + " °"));


            double? GainMarginDif = null;
            if (Bodeplot1.GainMargin != null && Bodeplot1.GainMargin.Item2 > 0
                && Bodeplot2.GainMargin != null && Bodeplot2.GainMargin.Item2 > 0)
                GainMarginDif = Bodeplot2.GainMargin?.Item2 - Bodeplot1.GainMargin?.Item2;
            // Each row's difference carries its own unit: Hz for bandwidth, degrees for phase
            // margin and dB for gain margin.
            CompareValues.Add(new Tuple<string, double?, double?, string>("Gain margin", Bodeplot1.GainMargin?.Item2, Bodeplot2.GainMargin?.Item2
                , GainMarginDif == null ? string.Empty : GainMarginDif.Value.ToString("0.#") + " dB"));
        }
        /// <summary>
        /// Compared values, format: Description, item 1, item 2, difference between item2 and item 1
        /// </summary>
        public List<Tuple<string, double?, double?, string>> CompareValues { get; private set; }
    }
}
