/*
 * Wraps a comparator of two autotuning outputs for display. Assigning Comparator, including
 * through either constructor, copies its significance flag and comment. It also hides the view
 * when there is no significant result and rebuilds the table of suggested Kv, Kpn and Tnn values
 * from both outputs, each with its improvement. The table is an empty list whenever the result is
 * not significant or there is no comparator.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.Generic;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class AutotuningOutputComparatorViewModel : ObservableObject
    {
        private DMAutotuningOutputComparator comparator;
        private bool isVisible;
        private string comment = string.Empty;
        private bool isSignificant;
        private List<Tuple<string, double, double, string>> suggestedValues;
        

        public AutotuningOutputComparatorViewModel() : this(null)
        {
        }

        public AutotuningOutputComparatorViewModel(DMAutotuningOutputComparator comparator)
        {
            this.Comparator = comparator;
        }

        /// <summary>
        /// Order matters here: IsSignificant must be updated before setImprovements, which reads it
        /// to decide whether to fill the table.
        /// </summary>
        public DMAutotuningOutputComparator Comparator
        {
            get { return comparator; }
            set {
                SetProperty(ref comparator, value);
                IsSignificant = Comparator?.IsSignificant ?? false;
                Comment = !string.IsNullOrEmpty(Comparator?.Comment) ? Comparator.Comment : string.Empty;
                // This setter only turns IsVisible off; turning the view back on is up to whoever
                // sets IsVisible.
                if (Comparator == null || !Comparator?.IsSignificant == true)
                {
                    IsVisible = false;
                }
                setImprovements();
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set {
                SetProperty(ref isVisible, value);
            }
        }

        public string Comment
        {
            get { return comment; }
            private set { SetProperty(ref comment, value); }
        }

        public bool IsSignificant
        {
            get { return isSignificant; }
            private set { SetProperty(ref isSignificant, value); }
        }

        /// <summary>
        /// The whole list is replaced instead of edited, so a single SuggestedValues change covers
        /// every row.
        /// </summary>
        private void setImprovements()
        {
            var values = new List<Tuple<string, double, double, string>>();
            if(IsSignificant)
            {
                var out1 = Comparator.OutputWrapper1;
                var out2 = Comparator.OutputWrapper2;
                // Suggested values are rounded to 8 decimals before going into the table, which
                // cuts long floating-point tails.
                const int precission = 8;
                // The "+#;-#;0" format shows a sign and no decimals: 5 gives "+5", -3 gives "-3",
                // 2.6 gives "+3" and 0 gives "0".
                values.Add(new Tuple<string, double, double, string>("Position controller - Kv",
                    Math.Round(out1.SuggestedKv, precission), Math.Round(out2.SuggestedKv, precission), Comparator.ImprovementOfSuggestedKv.ToString("+#;-#;0")));
                values.Add(new Tuple<string, double, double, string>("Velocity controller - Kp",
                     Math.Round(out1.SuggestedKpn, precission), Math.Round(out2.SuggestedKpn, precission), Comparator.ImprovementOfSuggestedKpn.ToString("+#;-#;0")));
                values.Add(new Tuple<string, double, double, string>("Velocity controller - Tn",
                    Math.Round(out1.SuggestedTnn, precission), Math.Round(out2.SuggestedTnn, precission), Comparator.ImprovementOfSuggestedTnn.ToString("+#;-#;0")));
            }
            SuggestedValues = values;
        }

        public List<Tuple<string,double,double,string>> SuggestedValues
        {
            get { return suggestedValues; }
            private set { SetProperty(ref suggestedValues, value); }
        }
    }
}
