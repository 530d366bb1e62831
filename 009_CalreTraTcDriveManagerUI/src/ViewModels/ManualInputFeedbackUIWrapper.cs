/*
 * Pairs a feedback description with the location it was read from, so entries can be compared and
 * used as keys. Equality needs the path and the order code to match case-insensitively. Both
 * feedbacks must be null or non-null together, and DMUtil.IsSameDMFeedbackType must accept the
 * pair. Vendor takes no part in equality.
 */
using CalreTra.TcDriveManagerLib;
using System;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ManualInputFeedbackUIWrapper
    {
        public ManualInputFeedbackUIWrapper(DMFeedbackType dmFeedback, string location)
        {
            this.DMFeedback = dmFeedback;
            this.Fullpath = location;
            // Vendor and OrderCode stay null when no feedback or no database type is given.
            if (dmFeedback != null && dmFeedback.DatabaseType != null) {
                this.Vendor = dmFeedback.DatabaseType.VendorName;
                this.OrderCode = dmFeedback.DatabaseType.OrderCode;
            }
        }
        public string Vendor {
            get;
            set;
        }
        public string OrderCode {
            get;
            set;
        }
        public DMFeedbackType DMFeedback {
            get;
            set;
        }
        public string Fullpath {
            get;set;
        }
        override public bool Equals(object obj)
        {
            if (obj == null) {
                return false;
            }
            if (!(obj is ManualInputFeedbackUIWrapper)) {
                return false;
            }
            ManualInputFeedbackUIWrapper p = (ManualInputFeedbackUIWrapper)obj;
            if (String.Compare(this.Fullpath , p.Fullpath, true) != 0) {
                return false;
            }
            if (String.Compare(this.OrderCode , p.OrderCode, true) != 0) {
                return false;
            }
            if (this.DMFeedback == null && p.DMFeedback != null) {
                return false;
            }
            if (this.DMFeedback != null && p.DMFeedback == null) {
                return false;
            }
            if (!DMUtil.IsSameDMFeedbackType(this.DMFeedback, p.DMFeedback)) {
                return false;
            }
            return true;
        }
        public override int GetHashCode()
        {
            // Strings are hashed case-insensitively with the current culture, matching the
            // ignore-case String.Compare in Equals, so paths that differ only in case get the same
            // hash. The three parts are combined with XOR.
            int h1 = OrderCode == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(OrderCode);
            int h2 = DMFeedback?.GetHashCode() ?? 0;
            int h3 = Fullpath == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(Fullpath);
            return h1 ^ h2 ^ h3;
        }
    }
} 
