namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <summary>
    /// One channel of a digital chart area: its name over a <see cref="DigitalView"/> showing the
    /// channel's latest value. Shown while the channel is enabled, ordered by its chart position.
    /// </summary>
    internal class Tile : UserControl
    {
        private readonly DigitalView view;
        private readonly Label nameLabel;
        private ChartPositionStyle positionStyle;

        public Tile(Channel channel)
        {
            Channel = channel;
            nameLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Text = channel.Name };
            view = new DigitalView { Dock = DockStyle.Fill };
            // The Fill view is added before the Top label, so the label docks first and the view
            // fills the rest; in the other order the view would cover the label.
            Controls.Add(view);
            Controls.Add(nameLabel);
            view.PrecisionChanged += (s, e) => PrecisionChanged?.Invoke(this, EventArgs.Empty);
            // A click that names no member reports the channel.
            view.Member_Clicked += (s, e) => Member_Clicked?.Invoke(this, e ?? Channel);
            nameLabel.Click += (s, e) => Member_Clicked?.Invoke(this, Channel);
            BackColor = channel.DisplayColor;
            channel.NewData += Channel_NewData;
            channel.ClearData += Channel_ClearData;
            channel.EnabledChanged += Channel_EnabledChanged;
            channel.NameChanged += Channel_NameChanged;
            // Only the first chart position style of the first channel style is followed; without
            // one OrderPosition stays 0 and no order change is raised.
            positionStyle = channel.FirstOrDefault<ChannelStyle>()?.FirstOrDefault<ChartPositionStyle>();
            if (positionStyle != null)
                positionStyle.PositionChanged += PositionStyle_PositionChanged;
        }

        public Channel Channel { get; }

        public event EventHandler<MeasurementMemberBase> Member_Clicked;
        public event EventHandler IsEnabledChanged;
        public event EventHandler OrderPositionChanged;
        public event EventHandler PrecisionChanged;

        public bool IsEnabled => Channel.Enabled;

        public int OrderPosition => positionStyle?.Position ?? 0;

        /// <summary>The number of digits shown.</summary>
        public int Precision
        {
            get { return view.Precision; }
            set { view.Precision = value; }
        }

        /// <summary>The value shown (the last of the channel's data).</summary>
        public object Value => view.Number;

        public void Clear()
        {
            view.Clear();
        }

        private void Channel_NewData(object sender, AddDataEventArgs e)
        {
            // Only the frame's last value is shown; an empty frame or a null value leaves the
            // display as it was.
            object last = e.Frame.Values?.LastOrDefault();
            if (last == null)
                return;
            double value;
            // A value that does not convert to double, e.g. the string "abc", is skipped so the
            // data event does not throw.
            try { value = Convert.ToDouble(last); }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException) { return; }
            // Data may arrive off the UI thread; BeginInvoke posts the update without blocking the
            // sender.
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(() => view.Number = value));
            else
                view.Number = value;
        }

        private void Channel_ClearData(object sender, EventArgs e)
        {
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(Clear));
            else
                Clear();
        }

        private void Channel_EnabledChanged(object sender, EventArgs e) => IsEnabledChanged?.Invoke(this, EventArgs.Empty);

        private void Channel_NameChanged(object sender, EventArgs e) => nameLabel.Text = Channel.Name;

        private void PositionStyle_PositionChanged(object sender, EventArgs e) => OrderPositionChanged?.Invoke(this, EventArgs.Empty);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Every channel subscription is removed, so the channel does not keep a disposed
                // tile alive or update it.
                Channel.NewData -= Channel_NewData;
                Channel.ClearData -= Channel_ClearData;
                Channel.EnabledChanged -= Channel_EnabledChanged;
                Channel.NameChanged -= Channel_NameChanged;
                if (positionStyle != null)
                    positionStyle.PositionChanged -= PositionStyle_PositionChanged;
            }
            base.Dispose(disposing);
        }
    }
}
