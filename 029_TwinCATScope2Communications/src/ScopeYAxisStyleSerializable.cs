/*
 * Keeps the drawing and scaling settings of a scope Y axis as fields the XML serializer can write.
 * These cover visibility, colors, line and grid widths, ticks, sub-grid, manual range and
 * auto-scaling, scale factor and mode, logarithmic scale, cursor value display, name display,
 * precision and a comment. One constructor sets the defaults for a new axis, and the other copies
 * from any IScopeYAxisStyle. Properties are plain stores with no range or consistency checks.
 * ScopeXAxisStyleSerializable can also be built from this interface, taking over the drawing
 * members the two styles share.
 */
using System;
using System.Xml.XPath;

using System.Xml.Serialization;


namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeYAxisStyleSerializable : ScopeSerializableBase, IScopeYAxisStyle 
    {

        private bool visible;
        private bool enabled;
        /// <summary>
        /// ARGB integer from Color.ToArgb, so it serializes as a plain number; the default black is
        /// -16777216.
        /// </summary>
        private int colorValue;
        private bool useGrid;
        private int ticks;
        private int lineWidth;
        private bool autoScale;
        /// <summary>
        /// Manual range of the axis, -1 to 1 by default. Nothing in this class keeps axisMin below
        /// axisMax.
        /// </summary>
        private double axisMin;
        private double axisMax;
        private float scaleFactor;
        /// <summary>
        /// The public ShowCursorValue property reads and writes this field. Because XmlSerializer
        /// writes public properties and not private fields, the XML uses the name ShowCursorValue.
        /// </summary>
        private bool shwowCursorValue;
        private int gridColorValue;
        private int gridLineWidth;
        private bool useSubGrid;
        private int subDivisions;
        private bool logarithmic;
        private string comment;
        private bool showName;
        private int precision;
        private ScaleModes scaleMode;

        /// <summary>
        /// Mixes direct field writes and property setters. Every setter here only stores its value,
        /// so both give the same result.
        /// </summary>
        public ScopeYAxisStyleSerializable()
        {
            visible         = true;
            enabled         = true;
            // Auto-scaling starts on and ScaleMode starts as AutoGrowOnly, while axisMin and
            // axisMax hold -1 and 1 as the manual range.
            autoScale       = true;
            axisMax         = 1;
            axisMin         = -1;
            colorValue      = System.Drawing.Color.Black.ToArgb();
            lineWidth       = 1;
            shwowCursorValue = true;
            ticks           = 10;
            useGrid         = true;
            gridColorValue  = System.Drawing.Color.Black.ToArgb();
            gridLineWidth   = 1;
            UseSubGrid      = false;
            SubDivisions    = 5;
            Logarithmic     = false;
            comment         = "";
            showName        = false;
            precision       = 6;
            ScaleMode       = ScaleModes.AutoGrowOnly;
        }

        /// <summary>
        /// Copies the source's settings member by member without running the parameterless
        /// constructor first.
        /// </summary>
        public ScopeYAxisStyleSerializable(IScopeYAxisStyle istyle)
        {
            Visible         = istyle.Visible;
            Enabled         = istyle.Enabled;
            AutoScale       = istyle.AutoScale;
            AxisMax         = istyle.AxisMax;
            AxisMin         = istyle.AxisMin;
            ColorValue      = istyle.ColorValue;
            LineWidth       = istyle.LineWidth;
            ShowCursorValue = istyle.ShowCursorValue;
            ticks = istyle.Ticks;
            UseGrid         = istyle.UseGrid;
            GridColorValue  = istyle.GridColorValue;
            GridLineWidth   = istyle.GridLineWidth;
            UseSubGrid      = istyle.UseSubGrid;
            SubDivisions    = istyle.SubDivisions;
            Logarithmic     = istyle.Logarithmic;
            Comment         = istyle.Comment;
            // The last four assignments write fields directly or use plain setters, which give the
            // same result.
            showName        = istyle.ShowName;
            precision       = istyle.Precision;
            ScaleMode       = istyle.ScaleMode;
        }

        #region IScopeYAxisStyle Members

        public bool Visible 
		{ 
			get
			{
                return this.visible;
			}
			set
			{
				this.visible = value;
			}
		}
        public bool Enabled 
		{ 
			get
			{
                return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}

        public int ColorValue 
		{ 
			get
			{
                return this.colorValue;
			}
			set
			{
				this.colorValue = value;
			}
		}

        public bool UseGrid 
		{ 
			get
			{
                return this.useGrid;
			}
			set
			{
				this.useGrid = value;
			}
        }

        public int Ticks 
        { 
            get
            {
                return this.ticks;
            }
            set
            {
                this.ticks = value;
            }
        }

        public int LineWidth 
		{ 
			get
			{
                return this.lineWidth;
			}
			set
			{
				this.lineWidth = value;
			}
		}

        /// <summary>
        /// Stored independently of AxisMin and AxisMax, so setting it does not change the range
        /// values.
        /// </summary>
        public bool AutoScale 
		{ 
			get
			{
                return this.autoScale;
			}
			set
			{
				this.autoScale = value;
			}
		}

        /// <summary>
        /// Accepts any double, including values at or above AxisMax.
        /// </summary>
        public double AxisMin 
		{ 
			get
			{
                return this.axisMin;
			}
			set
			{
				this.axisMin = value;
			}
		}

        public double AxisMax 
		{ 
			get
			{
                return this.axisMax;
			}
			set
			{
				this.axisMax = value;
			}
		}

        public float ScaleFactor
        {
            get
            {
                return this.scaleFactor;
            }
            set
            {
                this.scaleFactor = value;
            }
        }

        /// <summary>
        /// Backed by the shwowCursorValue field.
        /// </summary>
        public bool ShowCursorValue
        {
            get
            {
                return this.shwowCursorValue;
            }
            set
            {
                this.shwowCursorValue = value;
            }
        }
        public int GridColorValue 
		{ 
			get
			{
                return this.gridColorValue;
			}
			set
			{
				this.gridColorValue = value;
			}
		}

        public int GridLineWidth 
		{ 
			get
			{
                return this.gridLineWidth;
			}
			set
			{
				this.gridLineWidth = value;
			}
		}
        public bool UseSubGrid 
        { 
            get
            {
                return this.useSubGrid;
            }
            set
            {
                this.useSubGrid = value;
            }
        }
        public int SubDivisions 
        { 
            get
            {
                return this.subDivisions;
            }
            set
            {
                this.subDivisions = value;
            }
        }
        public bool Logarithmic
        {
            get
            {
                return this.logarithmic;
            }
            set
            {
                this.logarithmic = value;
            }
        }
        /// <summary>
        /// Accepts null; only a default-constructed instance starts with an empty string.
        /// </summary>
        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
            }
        }

        public bool ShowName
        {
            get
            {
                return this.showName;
            }
            set
            {
                this.showName = value;
            }
        }

        public int Precision
        {
            get
            {
                return this.precision;
            }
            set
            {
                this.precision = value;
            }
        }

        /// <summary>
        /// A ScaleModes value; the parameterless constructor picks AutoGrowOnly, and the copy
        /// constructor takes the source's mode.
        /// </summary>
        public ScaleModes ScaleMode
        {
            get
            {
                return this.scaleMode;
            }
            set
            {
                this.scaleMode = value;
            }
        }

        #endregion
    }
}
