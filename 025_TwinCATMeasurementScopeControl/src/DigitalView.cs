using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.Control {
    internal partial class DigitalView : UserControl {
        #region --properties--

        /// <summary>
        /// Eventhandler which is triggered if a display is clicked and transfers the name as parameter.
        /// </summary>
        public event EventHandler<MeasurementMemberBase> Member_Clicked;

        // The precision of the display
        int _precision;
        [Browsable(false)]
        internal int Precision { get { return _precision; }
            set {
                if (value != _precision) {
                    _precision = value;
                    // The separator is derived again from the next value, since a stored position
                    // may not exist with the new digit count.
                    _separator = int.MaxValue;
                    OnPrecisionChanged();
                    // The digits must match the precision before DisplayNumber fills them by
                    // index.
                    UpdateDigits();
                    DisplayNumber();
                }
            }
        }
        // Raised when the precision was changed
        internal event EventHandler PrecisionChanged;
        protected virtual void OnPrecisionChanged() {
            PrecisionChanged?.Invoke(this, EventArgs.Empty);
        }


        // The Number to display
        object _number;
        [Browsable(false)]
        internal object Number { get { return _number; }
            set {
                if(_number != value) {
                    _number = value;
                }
                // Redraws on every assignment, even when the reference is unchanged.
                DisplayNumber();
            }
        }

        // if the value is negativ
        bool _negativ;
        [Browsable(false)]
        internal bool Negativ { get { return _negativ; }
            set {
                if (value != _negativ) {
                    // From another thread the update runs on the UI thread through Invoke, which
                    // blocks until it is done.
                    if(InvokeRequired) {
                        Invoke(new MethodInvoker(()=> {
                            // The sign column is only ever added here. A later positive value
                            // shows '+' instead of removing it, and only Clear takes the column
                            // away.
                            if (!_negativNeeded & value) {
                                _negativNeeded = true;
                                RearrageTable();
                            }
                            _negativ = value;
                            if (_negativ) {
                                _minus.Number = '-';
                            }
                            else {
                                _minus.Number = '+';
                            }
                            _minus.Invalidate();
                        }));
                    }
                    else {
                        if (!_negativNeeded & value) {
                            _negativNeeded = true;
                            RearrageTable();
                        }
                        _negativ = value;
                        if (_negativ) {
                            _minus.Number = '-';
                        }
                        else {
                            _minus.Number = '+';
                        }
                        _minus.Invalidate();
                    }
                }
            }
        }

        // The prefix of the number
        string _prefix;
        [Browsable(false)]
        internal string Prefix {
            get { return _prefix; }
            set {
                // A non-empty prefix can add the unit column. It is removed only through ShowUnit
                // or Clear.
                if (value != _prefix) {
                    _prefix = value;
                    if(InvokeRequired) {
                        Invoke(new MethodInvoker(() => {
                            if (_showUnit && !_unitsNeeded && value != "") {
                                _unitsNeeded = true;
                                RearrageTable();
                            }
                            if (_showUnit) {
                                prefixLabel.Text = _prefix;
                                prefixLabel.Invalidate();
                            }
                        }));
                    }
                    else {
                        if (!_unitsNeeded && value != "") {
                            _unitsNeeded = true;
                            RearrageTable();
                        }
                        if (_showUnit) {
                            prefixLabel.Text = _prefix;
                            prefixLabel.Invalidate();
                        }
                    }
                }
            }
        }

        // The unit of the number
        string _unit;
        [Browsable(false)]
        internal string Unit {
            get { return _unit; }
            set {
                if (_unit != value) {
                    _unit = value;
                    if (InvokeRequired) {
                        Invoke(new MethodInvoker(() => {
                            if (_showUnit && !_unitsNeeded && value != "") {
                                _unitsNeeded = true;
                                RearrageTable();
                            }
                            if (_showUnit) {
                                unitLabel.Text = _unit;
                                unitLabel.Invalidate();
                            }
                        }));
                    }
                    else {
                        if (!_unitsNeeded && value != "") {
                            _unitsNeeded = true;
                            RearrageTable();
                        }
                        if (_showUnit) {
                            unitLabel.Text = _unit;
                            unitLabel.Invalidate();
                        }
                    }
                }
            }
        }

        // The exponent of the number
        string _exponent;
        [Browsable(false)]
        internal string Exponent {
            get { return _exponent; }
            set {
                if (_exponent != value) {
                    _exponent = value;
                    if (InvokeRequired) {
                        Invoke(new MethodInvoker(() => {
                            // The exponent shares the unit column, so it adds that column even
                            // while ShowUnit is off.
                            if (!_unitsNeeded && value != "") {
                                _unitsNeeded = true;
                                RearrageTable();
                            }
                            exponentLabel.Text = _exponent;
                            exponentLabel.Invalidate();
                        }));
                    }
                    else {
                        if (!_unitsNeeded && value != "") {
                            _unitsNeeded = true;
                            RearrageTable();
                        }
                        exponentLabel.Text = _exponent;
                        exponentLabel.Invalidate();
                    }
                }
            }
        }

        // if the unit area should be shown
        bool _showUnit;
        [Browsable(false)]
        internal bool ShowUnit {
            get { return _showUnit; }
            set {
                if (_showUnit != value) {
                    _showUnit = value;
                    if (_showUnit) {
                        unitLabel.Text = _unit;
                        prefixLabel.Text = _prefix;
                        if (_prefix != "" || _unit != "") {
                            _unitsNeeded = true;
                            RearrageTable();
                        }
                    }
                    else {
                        unitLabel.Text = "";
                        prefixLabel.Text = "";
                        // The column stays while an exponent is shown, since the exponent sits in
                        // the same column.
                        if (_exponent == "") {
                            _unitsNeeded = false;
                            RearrageTable();
                        }
                    }
                }
            }
        }
        #endregion
        #region --fields--

        bool _unitsNeeded;
        bool _negativNeeded;

        // every Char to display in the Display, each Digit is storaged with his position starting with 0 for the most far left
        Dictionary<int, Digit> _digits;

        // The sign symbol in front of the display-digits
        Digit _minus;

        // The the Index of the Separator in the Display, the value is int.Max when there is no separator
        int _separator;

        #endregion
        #region --constructors--

        /// <summary>
        /// default constructor
        /// </summary>
        public DigitalView() {
            InitializeComponent();

            // The labels must exist before Precision below calls RearrageTable.
            InitLabels();

            // _number must be set before the first DisplayNumber call. NaN leaves the digits
            // unchanged.
            _number = double.NaN;
            _unitsNeeded = false;
            _negativNeeded = false;
            _separator = int.MaxValue;

            _minus = new Digit();
            _minus.Activ = ForeColor;
            // Digit clicks are relayed through Member_Clicked with the digit as sender.
            _minus.Member_Clicked += Digit_Clicked;

            _digits = new Dictionary<int, Digit>();

            // Differs from the default 0, so the setter runs and creates the four digits and the
            // table.
            Precision = 4;
        }

        #endregion
        #region --methods--

        /// <summary>
        /// Checks if the amount of digits matches the precision. Removes or adds digits.
        /// </summary>
        private void UpdateDigits() {
            // Get more digits
            if (_precision > _digits.Count) {
                int i = _digits.Count;
                while (i < _precision) {
                    Digit digit = new Digit();
                    // Keys are added as the current count, so they stay 0 to Count - 1, as the
                    // index loops in DisplayNumber require.
                    _digits.Add(_digits.Count, digit);
                    digit.Activ = ForeColor;
                    digit.Member_Clicked += Digit_Clicked;
                    i = _digits.Count;
                }
            }

            // Remove digits
            else if (_precision < _digits.Count) {
                int i = _digits.Count;
                while (i > _precision) {
                    // Always the highest key goes, which keeps the remaining keys contiguous.
                    Digit digit = _digits[_digits.Keys.Max()];
                    if(tableLayoutPanel1.Contains(digit)) {
                        tableLayoutPanel1.Controls.Remove(digit);
                    }
                    _digits[_digits.Keys.Max()].Member_Clicked -= Digit_Clicked;
                    _digits.Remove(_digits.Keys.Max());
                    i = _digits.Count;
                }
            }

            RearrageTable();
        }

        /// <summary>
        /// Rearranges the Table so the correct order is there and adds labels and signs if needed.
        /// </summary>
        private void RearrageTable() {
            tableLayoutPanel1.SuspendLayout();

            // Column 0 holds the sign, columns 1 to n the digits, and the last column the
            // exponent, prefix and unit labels.
            int count = _digits.Count + 2;
            while (tableLayoutPanel1.ColumnStyles.Count != count) {
                if (tableLayoutPanel1.ColumnStyles.Count > count) {
                    // Which style is removed does not matter, because all widths are set again
                    // below.
                    tableLayoutPanel1.ColumnStyles.RemoveAt(0);
                    tableLayoutPanel1.ColumnCount--;
                }
                else if (tableLayoutPanel1.ColumnStyles.Count < count) {
                    tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
                    tableLayoutPanel1.ColumnCount++;
                }
            }

            //Remove all digits from the table
            foreach (KeyValuePair<int, Digit> d in _digits) {
                if (tableLayoutPanel1.Controls.Contains(d.Value)) {
                    tableLayoutPanel1.Controls.Remove(d.Value);
                }
            }

            // Add unit and prefix to the display if needed
            if(_unitsNeeded) {
                if (!tableLayoutPanel1.Contains(exponentLabel)) {
                    tableLayoutPanel1.Controls.Add(exponentLabel);
                }
                tableLayoutPanel1.SetColumn(exponentLabel, tableLayoutPanel1.ColumnCount-1);
                tableLayoutPanel1.SetRow(exponentLabel, 0);
                if (!tableLayoutPanel1.Contains(prefixLabel)) {
                    tableLayoutPanel1.Controls.Add(prefixLabel);
                }
                tableLayoutPanel1.SetColumn(prefixLabel, tableLayoutPanel1.ColumnCount - 1);
                tableLayoutPanel1.SetRow(prefixLabel, 1);
                if (!tableLayoutPanel1.Contains(unitLabel)) {
                    tableLayoutPanel1.Controls.Add(unitLabel);
                }
                tableLayoutPanel1.SetColumn(unitLabel, tableLayoutPanel1.ColumnCount - 1);
                tableLayoutPanel1.SetRow(unitLabel, 2);
            }
            else {
                if (tableLayoutPanel1.Contains(exponentLabel)) {
                    tableLayoutPanel1.Controls.Remove(exponentLabel);
                }
                if (tableLayoutPanel1.Contains(prefixLabel)) {
                    tableLayoutPanel1.Controls.Remove(prefixLabel);
                }
                if (tableLayoutPanel1.Contains(unitLabel)) {
                    tableLayoutPanel1.Controls.Remove(unitLabel);
                }
            }

            // Add negativ sign to the display if needed
            if(_negativNeeded) {
                if(!tableLayoutPanel1.Controls.Contains(_minus)) {
                    tableLayoutPanel1.Controls.Add(_minus);
                }
                tableLayoutPanel1.SetRow(_minus, 0);
                tableLayoutPanel1.SetColumn(_minus, 0);
                // Sign and digits span all three rows, while the labels stack in the 25, 37.5 and
                // 37.5 percent rows of the last column.
                tableLayoutPanel1.SetRowSpan(_minus, 3);
            }
            else {
                if (tableLayoutPanel1.Contains(_minus)) {
                    tableLayoutPanel1.Controls.Remove(_minus);
                }
            }

            // Add the digits to the row in the order of the position
            foreach (KeyValuePair<int, Digit> d in _digits) {
                // Digit key k goes into column k + 1, leaving column 0 for the sign.
                tableLayoutPanel1.Controls.Add(d.Value, d.Key + 1, 0);
                tableLayoutPanel1.SetRowSpan(d.Value, 3);
            }

            // update the width percent settings of the columns
            for (int i = 0; i < tableLayoutPanel1.ColumnStyles.Count; i++) {
                // An unused sign column gets a sixth of an equal share and an unused label column
                // gets none. Example: four digits give six columns of 16.67 percent, and an unused
                // sign column gets 2.78.
                if (!_negativNeeded && i == 0) {
                    tableLayoutPanel1.ColumnStyles[i].SizeType = SizeType.Percent;
                    tableLayoutPanel1.ColumnStyles[i].Width = (float)(100.0 / tableLayoutPanel1.ColumnCount) / 6;
                }
                else if (!_unitsNeeded && i == tableLayoutPanel1.ColumnStyles.Count - 1) {
                    tableLayoutPanel1.ColumnStyles[i].SizeType = SizeType.Percent;
                    tableLayoutPanel1.ColumnStyles[i].Width = 0;
                }
                else {
                    tableLayoutPanel1.ColumnStyles[i].SizeType = SizeType.Percent;
                    tableLayoutPanel1.ColumnStyles[i].Width = (float)(100.0 / tableLayoutPanel1.ColumnCount);
                }
            }

            // The table size depends on the visible column count, so it is fitted again here.
            DigitalView_SizeChanged(this, EventArgs.Empty);

            tableLayoutPanel1.ResumeLayout();

            Invalidate();
        }

        /// <summary>
        /// Display a value on the display.
        /// </summary>
        private void DisplayNumber() {
            // Check if the string is a number
            if (!double.TryParse(_number.ToString(), out double value)) {
                return;
            }

            string number;
            // Get the number as string rounded if needed
            if (_number is float ? !float.IsNaN((float)_number) && !float.IsInfinity((float)_number) :!double.IsNaN((double)_number) && !double.IsInfinity((double)_number)) {
                // Fixed-point format with invariant culture, so the text never uses E notation and
                // always uses '.', which the digit counting below relies on.
                number = (_number is float ? (float)_number : (double)_number).ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
            }
            // Return when the value is NaN or infinity
            else {
                // NaN and infinity leave the display as it was.
                return;
            }

            // Check if the number is negative and remove the '-' symbol
            if (number.Contains('-')) {
                // Set on every call, so the sign column appears with the first negative value and
                // stays until Clear.
                Negativ = true;
                number = new string(number.Where(c => c != '-').ToArray());
            }
            else {
                Negativ = false;
            }

            // if the number is to big for displaing the the offset is needed to display for example '12000' =>   1  2  0  0  0
            int offset = 0;

            // Find and isolate the seperator symbol from the number
            if (number.Contains('.')) {
                int index = 0;

                // when the seperator is not needed because the value is to big we have to update the separator index
                if (_precision >= number.Count() - 1) {
                    // Right-aligns a value whose digits all fit. Precision 4 and "1.5" give index
                    // 2 and offset 2, shown as two blanks, "1." and "5".
                    index = _precision - (number.Count() - 1) + number.IndexOf('.') - 1;
                    // Keeps the previous point position when the integer part fits left of it and
                    // the fraction fits right of it, so the point does not jump between readings.
                    // With separator 1, "1.5" gives offset 1 and is shown as blank, "1.", "5",
                    // "0".
                    if (_separator + 1 >= number.IndexOf('.') && _digits.Count - (_separator + 1) >= number.Count() - 1 - number.IndexOf('.')) {
                        index = _separator;
                    }
                    offset = index +1 - number.IndexOf('.');
                }
                // update the index
                else {
                    // More digits than fit, so the number starts at the first position and the
                    // rounding and exponent steps below trim it.
                    index = number.IndexOf('.') - 1;
                }
                _separator = index;
                number = new string(number.Where(x => x != '.').ToArray());
            }
            // Saving the old separator when the number saya 10.1 and then 10 for example
            else {
                // When no separator is stored, _separator + 1 wraps to int.MinValue in the default
                // unchecked context, so the test below holds and the integer is right-aligned with
                // offset = precision - length. A negative offset blanks nothing.
                offset = (_separator+1) - number.Count();
                if (number.Count() > _separator+1){
                    _separator = int.MaxValue;
                    offset = _precision - number.Count();
                }
            }

            //Round the number to the right precision which should be displayed and update the seperator index
            string oldNumber = number;
            number = Round(number);
            // Rounding that adds a digit moves the point one place right. 99.96 at precision 3
            // becomes "10006" with separator 2 and is shown as 100 without a point.
            if (number.Length > oldNumber.Length) {
                if (_separator != int.MaxValue) {
                    _separator++;
                }
                // Blanks are dropped when the longer number no longer fits beside them.
                if (offset > 0 && _precision - number.Count() - offset < 0) {
                    offset = 0;
                }
            }

            // Check if the added 0' es are to much to fit in the display, if that is the case then use the exponential notation
            if (Math.Abs(_number is float ? (float)_number : (double)_number) < 1 && number.Count() > _precision) {
                // Example: 0.00123 at precision 3 gives "000123" with separator 0. Two zeros
                // follow the first digit, so prefix is 3, the exponent is E-3 and 1.23 is shown.
                string help = number.Substring((_separator+1));
                int prefix = 1;
                for (int i = 0; i < help.Count(); i++) {
                    if (help[i] != '0') {
                        break;
                    }
                    prefix++;
                }
                Exponent = "E-" + prefix.ToString();

                // Delete the added '0'es
                number = number.Substring(prefix);
                offset = 0;
            }
            // when the number is too big then use exponential notation as well
            else {
                if (_separator == int.MaxValue && number.Count() > _precision) {
                    // Example: 123456 at precision 4 rounds to "123556" and is shown as 1.235 with
                    // E+5.
                    Exponent = "E+" + (number.Count() - 1).ToString();
                    _separator = 0;
                    offset = 0;
                }
                else if ((_separator+1) > _precision) {
                    // Example: 12345.6 at precision 4 has separator 4 and is shown as 1.235 with
                    // E+4.
                    Exponent = "E+" + (_separator - offset).ToString();
                    _separator = 0;
                    offset = 0;
                }
                else {
                    Exponent = "";
                }
            }

            // Replace the '0' with nothing, so that it will be empty in the display
            int cur = 0;
            for (int i = 0; i < offset; i++) {
                _digits[i].Number = 'n';
                cur++;
            }
            // set the chars in the digit to display
            for (int i = cur; i < _digits.Count(); i++) {
                if (number.Count() > i - cur) {
                    _digits[i].Number = number[i - cur];
                }
                else {
                    // Positions past the end of the string show trailing zeros, as in 1.50.
                    _digits[i].Number = '0';
                }
            }

            // the the point if there is one in the display
            if (_digits.ContainsKey(_separator) && _separator < _digits.Count() - 1) {
                // Flags are rewritten only when the point moves to another digit.
                if (!_digits[_separator].HasSeparator) {
                    foreach (var item in _digits) {
                        item.Value.HasSeparator = false;
                    }
                    _digits[_separator].HasSeparator = true;
                }
            }
            else {
                // No point when the separator is int.MaxValue or sits on the last digit.
                foreach (var item in _digits) {
                    item.Value.HasSeparator = false;
                }
            }
        }

        /// <summary>
        /// Checks if it is necassary to round a string representing a number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string Round(string number) {
            // Strings no longer than the precision are returned unchanged.
            if (number.Length <= _precision) {
                return number;
            }
            else {
                // Check if the string is a number
                if (double.TryParse(number, out double value)) {
                    int prefix = 0;
                    // if number is a float then variable value = XXXXXXXXX.XY would not be enough to represent it for rounding therefore it is cut at the beginning
                    if (number.StartsWith("0") && number != "0") {
                        // Leading zeros are trimmed so the length counts only significant digits,
                        // and they are put back in front of the result. value is the digit string
                        // read as an integer, because the point was removed before.
                        int old = number.Length;
                        number = number.TrimStart('0');
                        prefix = old - number.Length;
                    }

                    // decide if the value is needed to get rounded and rounds it.
                    if (Math.Truncate((value % Math.Pow(10, number.Length - _precision))/ Math.Pow(10, number.Length - (_precision +1))) >= 5) {
                        // The truncated quotient is the first digit that gets cut off. At 5 or
                        // more, one unit of the last kept digit is added. Example: "12355" at
                        // precision 3 gives 55 / 10, truncated to 5, so 100 is added and "12455"
                        // is shown as 124. Lower digits are not zeroed, since only the first
                        // _precision characters reach the display.
                        value += Math.Pow(10, number.Length - _precision);
                    }

                    // add prefix again when neccesary and give double value back as string
                    number = new string('0', prefix) + value.ToString("0." + new string('#', 339));
                }
                return number;
            }
        }

        /// <summary>
        /// Resets the properties to the start value.
        /// </summary>
        internal void Clear () {
            foreach (Digit d in _digits.Values) {
                d.Number = 'n';
                d.HasSeparator = false;
            }
            Negativ = false;
            Exponent = "";
            // Reset after Negativ = false, because that setter never clears this flag.
            _negativNeeded = false;
            // The unit column stays while a prefix or unit is set.
            if (_prefix == "" && _unit == "") {
                _unitsNeeded = false;
            }
            _separator = int.MaxValue;
            RearrageTable();
        }

        #endregion
        #region --eventHandling--
        /// <summary>
        /// Changes the color for the displays when the color for this displayview is changed.
        /// </summary>
        private void DigitalView_ForeColorChanged(object sender, EventArgs e) {
            foreach (KeyValuePair<int, Digit> d in _digits) {
                d.Value.Activ = ForeColor;
            }
            _minus.Activ = ForeColor;
        }

        /// <summary>
        /// Adjusts the view when the size for this digitalView is changed to ratio the view and a digit stays quadradic.
        /// </summary>
        private void DigitalView_SizeChanged(object sender, EventArgs e) {
            // Each counted column is Height / 1.5 wide, so ratio is table width over height.
            // Example: Height 150 and precision 4 without sign or units need width 400. A control
            // 300 wide is narrower, so the table becomes 300 by 112.
            double ratio = (double)((double)(Height/ 1.5 * (_precision + (_negativNeeded ? 1 : 0)+ (_unitsNeeded ? 1 : 0))) / Height);
            if (Width < (Height * ratio)) {
                ratio = Height / ((Height / 1.5) * (_precision + (_negativNeeded ? 1 : 0) + (_unitsNeeded ? 1 : 0)));
                tableLayoutPanel1.Size = new Size(Width, (int)Math.Floor(Width * ratio));
            }
            else {
                tableLayoutPanel1.Size = new Size((int)Math.Floor(Height * ratio), Height);
            }
            // The table is right-aligned and centered vertically.
            tableLayoutPanel1.Location = new Point(Width - tableLayoutPanel1.Width , Height / 2 - tableLayoutPanel1.Height / 2);
        }

        /// <summary>
        /// triggers Member_Clicked when the display is clicked
        /// </summary>
        private void DigitalView_Click(object sender, EventArgs e) {
            // Clicks on the view or its labels carry no member.
            Member_Clicked?.Invoke(this, null);
        }

        /// <summary>
        /// relay event
        /// </summary>
        private void Digit_Clicked (object sender, MeasurementMemberBase e) {
            Member_Clicked?.Invoke(sender, e);
        }
        #endregion

        private SizedLabel exponentLabel;
        private SizedLabel unitLabel;
        private SizedLabel prefixLabel;
    }
}
