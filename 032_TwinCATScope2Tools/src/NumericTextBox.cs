/*
 * A Windows Forms text box that filters keystrokes to numeric input and exposes its text parsed as
 * each .NET numeric type. OnKeyPress decides for each character, using the current culture's
 * decimal separator, group separator and negative sign, and four allow flags choose which extra
 * keys pass. In hex mode, typing a hex letter puts an 'x' prefix on the text, and every value
 * getter treats 'x'-prefixed text as hexadecimal after removing the prefix. AllowDecimal and
 * AllowHex are kept from both being true through their change handlers. Reading a value never
 * throws: text that cannot be parsed reads as zero.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Tools
{
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// Defaults are decimal and negative input on, space and hex off. The AllowDecimal and
        /// AllowHex setters keep those two from both being true.
        /// </summary>
        private bool allowDecimal = true;
        private bool allowNegative = true;
        private bool allowSpace = false;
        private bool allowHex = false;

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // The base handler runs first, so KeyPress subscribers see the key before filtering.
            // Setting e.Handled below stops the character from being inserted.
            base.OnKeyPress(e);

            // The separators are read from CurrentCulture at each keystroke, so a German culture,
            // for example, accepts ',' as the decimal key and '.' as the group key.
            NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
            string decimalSeparator = nfi.NumberDecimalSeparator;
            string numberGroupSeparator = nfi.NumberGroupSeparator;
            string negativeSign = nfi.NegativeSign;

            string keyInput = e.KeyChar.ToString();

            // Digits always pass, even in hex mode, and do not add the 'x' prefix. Text typed as
            // "12" without any letter therefore stays decimal when read.
            if (Char.IsDigit(e.KeyChar))
            {
                // Digits are OK
            }
            else if (allowHex && this.IsHexLetter(e.KeyChar))
            {
                // The prefix is added the first time a hex letter or x is typed. The caret is then
                // moved to the end so the pending key is appended after the existing text: typing
                // 'a' into "12" gives "x12A".
                if (!Text.StartsWith("x"))
                {
                    string xInput = this.Text.Insert(0, "x");
                    this.Text = xInput;
                    this.SelectionLength = 0;
                    this.SelectionStart = xInput.Length;
                }
                
                // An 'x' or 'X' key is swallowed because the prefix is already in place, so typing
                // x never doubles it. Other letters are uppercased by changing e.KeyChar before
                // the base control inserts the character.
                if (e.KeyChar == 'x' || e.KeyChar == 'X') 
                {
                    e.Handled = true;
                }
                else
                {
                    e.KeyChar = char.ToUpper(e.KeyChar);
                }
            }
            else if (allowDecimal && char.ToUpper(e.KeyChar) == 'E')
            {
                // Let the 'E' through
            }
            else if (allowDecimal && keyInput.Equals(decimalSeparator))
            {
                // Decimal separator is OK
            }
            else if (keyInput.Equals(numberGroupSeparator))
            {
                // Number group separator is OK
            }
            else if ((allowNegative || allowDecimal) && keyInput.Equals(negativeSign))
            {
                // Negative sign is OK
            }
            else if (e.KeyChar == 8)
            {
                // Backspace key is OK
            }
            else if (allowSpace && e.KeyChar == 32)
            {
                // Space key is OK too
            }
            else
            {
                // Consume this invalid key
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tests ASCII ranges: 97–102 are 'a'–'f', 65–70 are 'A'–'F', and 120 and 88 are 'x' and
        /// 'X'. Digits are handled separately by Char.IsDigit.
        /// </summary>
        private bool IsHexLetter(char c)
        {
            int i = (int)c;
            if (i >= 97 && i <= 102) { return true; }
            if (i >= 65 && i <= 70) { return true; }
            if (i == 120) { return true; }
            if (i == 88) { return true; }
            return false;
        }

        #region Public Properties
        /// <summary>
        /// Browsable(false) hides these computed values from the designer's property grid. Each
        /// getter starts from 0 and relies on TryParse, which also leaves 0 on failure, so empty,
        /// out-of-range or malformed text reads as 0.
        /// </summary>
        [Browsable(false)]
        public byte ByteValue
        {
            get
            {
                byte value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    // With the prefix removed, "xFF" gives 255 here. "x1FF" overflows a byte and
                    // gives 0.
                    byte.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out value);
                }
                else
                {
                    byte.TryParse(this.Text, out value);
                }
                return (value);
            }
        }

        [Browsable(false)]
        public sbyte SByteValue
        {
            get
            {
                sbyte value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    // HexNumber parsing of a signed type reads the digits as two's complement, so
                    // "xFF" gives -1 here while ByteValue gives 255.
                    sbyte.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out value);
                }
                else
                {
                    sbyte.TryParse(this.Text, out value);
                }
                return (value);
            }
        }


        [Browsable(false)]
        public short ShortValue
        {
            get
            {
                short value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    short.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out value);
                }
                else
                {
                    // Non-hex integer parsing uses NumberStyles.Integer in the current culture.
                    // That allows a leading sign and surrounding white space but no group
                    // separator or decimal point, so "1,000" or "2.5" reads as 0.
                    short.TryParse(this.Text, out value);
                }
                return (value);
            }
        }


        [Browsable(false)]
        public ushort UShortValue
        {
            get
            {
                ushort value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    ushort.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out value);
                }
                else
                {
                    ushort.TryParse(this.Text, out value);
                }
                return (value);
            }
        }


        [Browsable(false)]
        public int IntValue
        {
            get
            {
                int value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    int.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out value);
                }
                else
                {
                    int.TryParse(this.Text, out value);
                }
                return (value);
            }
        }


        [Browsable(false)]
        public uint UIntValue
        {
            get
            {
                uint value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    uint.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out value);
                }
                else
                {
                    uint.TryParse(this.Text, out value);
                }
                return (value);
            }
        }

        [Browsable(false)]
        public long LongValue
        {
            get
            {
                long value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    long.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out value);
                }
                else
                {
                    long.TryParse(this.Text, out value);
                }
                return (value);
            }
        }


        [Browsable(false)]
        public ulong ULongValue
        {
            get
            {
                ulong value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    ulong.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out value);
                }
                else
                {
                    ulong.TryParse(this.Text, out value);
                }
                return (value);
            }
        }

        [Browsable(false)]
        public decimal DecimalValue
        {
            get
            {
                decimal value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    // Hex text is parsed as a long and then widened, so in hex mode DecimalValue,
                    // DoubleValue and FloatValue only yield whole numbers within the long range;
                    // "x10" gives 16.
                    long hexValue;
                    long.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out hexValue);
                    value = hexValue;
                }
                else
                {
                    // decimal.TryParse uses NumberStyles.Number, which accepts group and decimal
                    // separators but no exponent. Text such as "1E3" therefore reads as 0 here,
                    // while DoubleValue gives 1000.
                    decimal.TryParse(this.Text, out value);
                }
                return (value);
            }
        }


        [Browsable(false)]
        public double DoubleValue
        {
            get
            {
                double value;
                value = 0;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    long hexValue;
                    long.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out hexValue);
                    value = hexValue;
                }
                else
                {
                    // double.TryParse uses Float together with AllowThousands, so it accepts
                    // exponent notation and group separators in the current culture.
                    double.TryParse(this.Text, out value);
                }
                return (value);
            }
        }


        [Browsable(false)]
        public float FloatValue
        {
            get
            {
                float value;
                value = 0F;
                if (allowHex && this.Text.StartsWith("x"))
                {
                    long hexValue;
                    long.TryParse(this.Text.Remove(0, 1), System.Globalization.NumberStyles.HexNumber, null, out hexValue);
                    // Converting a long to float is implicit and keeps only about 7 significant
                    // digits.
                    value = hexValue;
                }
                else
                {
                    float.TryParse(this.Text, out value);
                }
                return (float)(value);
            }
        }

        /// <summary>
        /// Category("Behavior") groups these flags under Behavior in the designer. AllowSpace only
        /// gates the space key in OnKeyPress and does not change how values are parsed.
        /// </summary>
        [Category("Behavior")]
        public bool AllowSpace
        {
            set
            {
                this.allowSpace = value;
            }

            get
            {
                return allowSpace;
            }
        }
        [Category("Behavior")]
        public bool AllowNegative
        {
            set
            {
                // AllowNegative raises no event and only affects key filtering.
                if (value != this.allowNegative)
                {
                    this.allowNegative = value;
                }
            }

            get
            {
                return allowNegative;
            }
        }

        [Category("Behavior")]
        public bool AllowDecimal
        {
            set
            {
                if (value != this.allowDecimal)
                {
                    this.allowDecimal = value;
                    OnAllowDecimalChanged();
                }
            }

            get
            {
                return allowDecimal;
            }
        }
        public event EventHandler AllowDecimalChanged;

        /// <summary>
        /// Turning decimals on forces AllowHex off. That setter then calls OnAllowHexChanged, which
        /// sees allowHex false and leaves AllowDecimal alone, so the mutual update stops after one
        /// round. AllowHexChanged therefore fires before AllowDecimalChanged. Turning decimals off
        /// leaves AllowHex unchanged, so both flags can be false.
        /// </summary>
        protected internal virtual void OnAllowDecimalChanged()
        {
            if (allowDecimal) { AllowHex = false; }
            if (AllowDecimalChanged != null)
            {
                AllowDecimalChanged(this, EventArgs.Empty);
            }
        }


        [Category("Behavior")]
        public bool AllowHex
        {
            set
            {
                if (value != this.allowHex)
                {
                    this.allowHex = value;
                    OnAllowHexChanged();
                }
            }

            get
            {
                return allowHex;
            }
        }

        public event EventHandler AllowHexChanged;
        protected internal virtual void OnAllowHexChanged()
        {
            // This mirrors OnAllowDecimalChanged: enabling hex switches decimals off, and
            // AllowDecimalChanged fires before AllowHexChanged.
            if (allowHex) { AllowDecimal = false; }
            if (AllowHexChanged != null)
            {
                AllowHexChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
