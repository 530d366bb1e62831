/*
 * Holds the display settings of one scope channel as plain fields behind read-write properties, so
 * a channel style can be stored through ScopeSerializableBase and exchanged through
 * IScopeChannelStyle. The default constructor builds a complete starting style. The interface
 * constructor chains to it and then overwrites each value from another IScopeChannelStyle
 * implementation. Only XBitMask is read with custom logic: a stored zero is replaced by the
 * all-ones default, and an unparseable value is skipped. Every other property is handed to the
 * base class's ReadXmlProperty.
 */
namespace TwinCAT.Scope2.Communications
{
using TwinCAT.Ads;
using System.Xml;
using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Forms.DataVisualization.Charting;
using TwinCAT.TargetBrowser.Utilities.Units;

    [Serializable]
    public class ScopeChannelStyleSerializable : ScopeSerializableBase, IScopeChannelStyle
    {
        /// <summary>
        /// Sets a full default style: a visible, 1-pixel, antialiased, solid Plum line without
        /// marks, neutral scaling (factor 1, offset 0, no time shift) and the line series type. The
        /// Y and X unit configurations are created as new objects here, so they are not null after
        /// default construction.
        /// </summary>
        public ScopeChannelStyleSerializable()
        {
            this.antialias = true;
            // ulong.MaxValue leaves all 64 bits set. XBitMask gets the same default, and
            // ReadXmlProperty also substitutes it for a stored zero.
            this.bitMask = ulong.MaxValue;
            this.colorValue = System.Drawing.Color.Plum.ToArgb();
            this.lineWidth = 1.0f;
            this.marks = false;
            this.offset = 0.0;
            this.showCursorValue = true;
            this.solidLine = true;
            this.visible = true;
            this.markColorValue = Color.Plum.ToArgb();
            this.markSize = 3;
            this.scaleFactor = 1.0;
            this.timeShift = 0;
            this.comment = "";
            this.autoMarks = true;
            this.xBitMask = ulong.MaxValue;
            this.xOffSet = 0.0;
            this.xScaleFactor = 1.0;
            // The fill color is Plum with its alpha lowered to 50 of 255, while the cap color is
            // opaque Red. Colors are kept as ARGB integers from ToArgb, not as Color values.
            this.fillColorValue = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Plum).ToArgb();
            this.fillMode = 0;
            this.capColorValue = System.Drawing.Color.FromArgb(255, System.Drawing.Color.Red).ToArgb();
            this.endCap = false;
            this.startCap = false;
            this.capSize = 3;
            this.seriesType = SeriesTypes.Line;
            this.showMin = false;
            this.showMax = false;
            this.ResultingUnit = new UnitConfiguration();
            this.XResultingUnit = new UnitConfiguration();
        }

        /// <summary>
        /// Chains to the default constructor first, then copies each setting from istyle. istyle
        /// must be non-null, and so must its ResultingUnit and XResultingUnit, because Copy is
        /// called on both.
        /// </summary>
        public ScopeChannelStyleSerializable(IScopeChannelStyle istyle)
            : this()
        {
            this.Antialias = istyle.Antialias;
            this.BitMask = istyle.BitMask;
            this.ColorValue = istyle.ColorValue;
            this.LineWidth = istyle.LineWidth;
            this.Marks = istyle.Marks;
            this.Offset = istyle.Offset;
            this.ShowCursorValue = istyle.ShowCursorValue;
            this.SolidLine = istyle.SolidLine;
            this.Visible = istyle.Visible;
            this.MarkColorValue = istyle.MarkColorValue;
            this.MarkSize = istyle.MarkSize;
            this.TimeShift = istyle.TimeShift;
            this.ScaleFactor = istyle.ScaleFactor;
            this.Comment = istyle.Comment;
            this.AutoMarks = istyle.AutoMarks;
            // The X-axis, fill and cap values are written straight to the fields. Since the
            // properties are plain pass-throughs, this has the same effect as assigning through
            // them.
            this.xBitMask = istyle.XBitMask;
            this.xOffSet = istyle.XOffset;
            this.xScaleFactor = istyle.XScaleFactor;
            this.fillMode = istyle.FillMode;
            this.fillColorValue = istyle.FillColorValue;
            this.capColorValue = istyle.CapColorValue;
            this.endCap = istyle.EndCap;
            this.startCap = istyle.StartCap;
            this.capSize = istyle.CapSize;
            this.seriesType = istyle.SeriesType;
            this.showMin = istyle.ShowMin;
            this.showMax = istyle.ShowMax;
            // The unit configurations receive the objects returned by Copy() rather than the
            // references istyle holds.
            this.ResultingUnit = istyle.ResultingUnit.Copy();
            this.XResultingUnit = istyle.XResultingUnit.Copy();

        }

        private int colorValue;
        public int ColorValue
        {
            get { return colorValue; }
            set { this.colorValue = value; }
        }

        private bool solidLine;
        public bool SolidLine
        {
            get { return solidLine; }
            set { this.solidLine = value; }
        }

        private bool marks;
        public bool Marks
        {
            get { return marks; }
            set { this.marks = value; }
        }

        private float lineWidth;
        public float LineWidth
        {
            get { return this.lineWidth; }
            set { this.lineWidth = value; }
        }

        private bool antialias;
        public bool Antialias
        {
            get { return this.antialias; }
            set { this.antialias = value; }
        }

        private double offset;
        public double Offset
        {
            get { return this.offset; }
            set { this.offset = value; }
        }
        private ulong bitMask;
        public ulong BitMask
        {
            get { return this.bitMask; }
            set { this.bitMask = value; }
        }

        private bool showCursorValue;
        public bool ShowCursorValue
        {
            get { return this.showCursorValue; }
            set { this.showCursorValue = value; }
        }

        private bool visible;
        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        private int markColorValue;
        public int MarkColorValue
        {
            get { return markColorValue; }
            set { this.markColorValue = value; }
        }

        private int markSize;
        public int MarkSize
        {
            get { return this.markSize; }
            set { this.markSize = value; }
        }

        private long timeShift;
        public long TimeShift
        {
            get { return this.timeShift; }
            set { this.timeShift = value; }
        }
        private double scaleFactor;
        public double ScaleFactor
        {
        
            get { return this.scaleFactor; }
            set { this.scaleFactor = value; }
        }

        private string comment;
        public string Comment
        {
            get { return comment; }
            set { this.comment = value; }
        }
        private bool autoMarks;
        public bool AutoMarks
        {
            get { return this.autoMarks; }
            set { this.autoMarks = value; }
        }
        
        private double xOffSet;
        public double XOffset
        {
            get { return this.xOffSet; }
            set { this.xOffSet = value; }
        }

        private double xScaleFactor;
        public double XScaleFactor
        {
            get { return this.xScaleFactor; }
            set { this.xScaleFactor = value; }
        }
        private ulong xBitMask;
        public ulong XBitMask
        {
            get { return this.xBitMask; }
            set { this.xBitMask = value; }
        }


        private uint fillMode;
        public uint FillMode
        {
            get { return this.fillMode; }
            set { this.fillMode = value; }
        }

        private int fillColorValue;
        public int FillColorValue
        {
            get { return this.fillColorValue; }
            set { this.fillColorValue = value; }
        }

        private bool endCap;
        public bool EndCap
        {
            get { return this.endCap; }
            set { this.endCap = value; }
        }
        private bool startCap;
        public bool StartCap
        {
            get { return this.startCap; }
            set { this.startCap = value; }
        }
        private double capSize;
        public double CapSize
        {
            get { return this.capSize; }
            set { this.capSize = value; }
        }
        private int capColorValue;
        public int CapColorValue
        {
            get { return this.capColorValue; }
            set { this.capColorValue = value; }
        }
        private SeriesTypes seriesType;
        public SeriesTypes SeriesType
        {
            get { return this.seriesType; }
            set { this.seriesType = value; }
        }

        private bool showMin;
        public bool ShowMin
        {
            get { return this.showMin; }
            set { this.showMin = value; }
        }

        private bool showMax;
        public bool ShowMax
        {
            get { return this.showMax; }
            set { this.showMax = value; }
        }

        private UnitConfiguration resultingUnit;
        public UnitConfiguration ResultingUnit
        {
            get { return this.resultingUnit; }
            set { this.resultingUnit = value; }
        }

        private UnitConfiguration xResultingUnit;
        public UnitConfiguration XResultingUnit
        {
            get { return this.xResultingUnit; }
            set { this.xResultingUnit = value; }
        }

        /// <summary>
        /// Intercepts only the XBitMask property. It reads the element's text itself, parses it as
        /// an unsigned 64-bit integer and sets it through pInfo; every other property goes to the
        /// base implementation unchanged.
        /// </summary>
        protected internal override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo)
        {
            if (pInfo.Name == "XBitMask")
            {
                string value = reader.ReadElementString();
                ulong resultingValue;
                if (ulong.TryParse(value, out resultingValue))
                {
                    // A zero X mask is replaced by ulong.MaxValue, and a warning naming the
                    // property, the substitute and the stored text is sent through
                    // ScopeXmlSerializer.Message. For example, "0" becomes 18446744073709551615,
                    // while "255" is set as read.
                    if ((resultingValue == 0))
                    {
                        string msg = string.Format("Substitude invalid value in configuration for '{0}'= '{1}' (prev:{2})", pInfo.Name, ulong.MaxValue, value);
                        resultingValue = ulong.MaxValue;
                        ScopeXmlSerializer.Message(msg, MessageEventArgs.MessageType.Warning);                        
                    }
                    // Runs both for a parsed nonzero value and for the substituted one, writing
                    // into XBitMask through reflection.
                    pInfo.SetValue(this, resultingValue, null);
                }
                else
                {
                    // Text that is not a valid ulong, such as "abc", "-1" or a number above
                    // ulong.MaxValue, is not applied. The property keeps the value it had before
                    // reading and only a warning is raised; the element has already been consumed
                    // by ReadElementString.
                    ScopeXmlSerializer.Message(string.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning);
                }
            }
            else
            {
                base.ReadXmlProperty(reader, pInfo);
            }
        }
    }
}
