/*
 * A Windows Forms text box for a duration held as TimeSpan ticks of 100 ns and shown as
 * days:hours:minutes:seconds. Setting TimeValue reformats the text. Typing is limited to digits,
 * ':', one decimal separator and backspace. On validation the text is parsed back from right to
 * left into ticks and then reformatted. Sub-second ticks stay in TimeValue but are never shown,
 * and validation drops them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Tools
{
    public class TimeTextbox : TextBox
    {
        #region Fields
        long timeValue = 0;
        #endregion

        #region Constructor

        /// <summary>
        /// This constructor shows "00:00:00:00" straight away. The container overload does not call
        /// SetText, so its Text keeps the base default until TimeValue changes or validation runs.
        /// </summary>
        public TimeTextbox()
        {
            InitializeComponent();
            SetText();
        }

        /// <summary>
        /// container.Add(this) hands the control to that container, which disposes it when the
        /// container itself is disposed.
        /// </summary>
        public TimeTextbox(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string numberGroupSeparator = ":";

            string keyInput = e.KeyChar.ToString();

            if (Char.IsDigit(e.KeyChar))
            {
                // Digits are OK
            }
            else if (keyInput.Equals(decimalSeparator) && !this.Text.Contains(decimalSeparator))
            {
                // Decimal separator is OK
            }
            else if (keyInput.Equals(numberGroupSeparator))
            {
                // Number group separator is OK
            }
            else if (e.KeyChar == 8)
            {
                // Backspace key is OK
            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Properties

        #region TimeValue

        public long TimeValue
        {
            get
            {
                return timeValue;
            }

            set
            {
                if (value != timeValue)
                {
                    this.timeValue = value;
                    SetText();
                }
            }
        }

        private void SetText()
        {
            // For example, 900000000000 ticks is one day and one hour, shown as "01:01:00:00". D2
            // is only a minimum width, so more than 99 days prints with more digits.
            TimeSpan time = new TimeSpan(timeValue);
            this.Text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", (int)Math.Floor(time.TotalDays), time.Hours, time.Minutes, time.Seconds);
        }
        #endregion

        #endregion

        #region Overwrites
        protected override void OnValidating(CancelEventArgs e)
        {
            long tVal = 0;

            int x;
            string s = Text;
            string s1;
            int i;
            // Fields are taken from the right as seconds, minutes, hours and days, at 10^7,
            // 6·10^8, 3.6·10^10 and 8.64·10^11 ticks each. For example, "1:90:00" gives 0 s, 90
            // min and 1 h, so 2 h 30 min, redisplayed as "00:02:30:00". With more than three
            // colons, anything left of the fourth field from the right is ignored.
            for (i = 0; i < 4; i++)
            {
                x = s.LastIndexOf(':') + 1;
                if (x > 0)
                {
                    s1 = s.Substring(x, s.Length - x);
                }
                else
                {
                    s1 = s;
                }
                // A field that fails int.TryParse, such as an empty one or one containing the
                // decimal separator, adds nothing: "::5" gives 5 seconds.
                if (int.TryParse(s1, out int iVal))
                {
                    if (i == 0)
                    {
                        tVal = ((long)iVal) * 10000000;
                    }
                    else if (i == 1)
                    {
                        tVal += ((long)iVal) * 600000000;
                    }
                    else if (i == 2)
                    {
                        tVal += ((long)iVal) * 36000000000;
                    }
                    else if (i == 3)
                    {
                        tVal += ((long)iVal) * 864000000000;
                    }
                }
                // When no colon remains, the leftmost field has been used and the loop stops
                // early. Otherwise the last colon and everything after it are cut off for the next
                // round.
                if (s == s1)
                {
                    break;
                }
                else
                {
                    s = s.Remove(x - 1);
                }
            }

            // The field is written directly rather than through TimeValue, so SetText is called
            // explicitly to normalise the text even when the value is unchanged.
            timeValue = tVal;
            SetText();

            base.OnValidating(e);
        }

        #endregion

        #region IComponent

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is the Container created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion // IComponent

        #region Designer
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion

    }
}
