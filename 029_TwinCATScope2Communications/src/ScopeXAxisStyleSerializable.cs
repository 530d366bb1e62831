/*
 * Holds the drawing settings of a scope X axis in a form the XML serializer can write: line color
 * and width, tick count, grid and sub-grid, and a comment. Besides the defaults constructor there
 * are two copy constructors. One takes an X axis style; the other takes a Y axis style and copies
 * only the members the two style interfaces share. Properties store values as given, with no
 * checks.
 */
using System;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeXAxisStyleSerializable: ScopeSerializableBase, IScopeXAxisStyle 
    {


        /// <summary>
        /// Colors are ARGB integers from Color.ToArgb, so they serialize as plain numbers.
        /// </summary>
        private int colorValue;
        private bool useGrid;
        private int ticks;
        private int lineWidth;
        private int gridColorValue;
        private int gridLineWidth;
        private bool useSubGrid;
        private int subDivisions;
        private string comment;

        public ScopeXAxisStyleSerializable()
        {
            // Color.Black.ToArgb() is 0xFF000000, which is -16777216 as a signed int; the grid
            // color uses the same value.
            colorValue      = System.Drawing.Color.Black.ToArgb();
            lineWidth       = 1;
            ticks           = 10;
            useGrid         = true;
            gridColorValue  = System.Drawing.Color.Black.ToArgb();
            gridLineWidth   = 1;
            useSubGrid      = false;
            subDivisions    = 5;
            // Empty string, not null, on a default instance.
            comment         = "";
        }

        /// <summary>
        /// Copies all nine members from the source. It does not chain to the parameterless
        /// constructor, so each field must be assigned here.
        /// </summary>
        public ScopeXAxisStyleSerializable(IScopeXAxisStyle istyle)
        {
            ColorValue      = istyle.ColorValue;
            LineWidth       = istyle.LineWidth;
            Ticks           = istyle.Ticks;
            UseGrid         = istyle.UseGrid;
            GridColorValue  = istyle.GridColorValue;
            GridLineWidth   = istyle.GridLineWidth;
            useSubGrid      = istyle.UseSubGrid;
            subDivisions    = istyle.SubDivisions;
            Comment         = istyle.Comment;
        }

        /// <summary>
        /// Builds an X axis style from a Y axis style by taking only the nine members both
        /// interfaces provide. Y-only settings such as visibility, auto-scaling, axis range and
        /// logarithmic scale are dropped.
        /// </summary>
        public ScopeXAxisStyleSerializable(IScopeYAxisStyle istyle)
        {
            this.ColorValue      = istyle.ColorValue;
            this.LineWidth       = istyle.LineWidth;
            this.Ticks           = istyle.Ticks;
            this.UseGrid         = istyle.UseGrid;
            this.GridColorValue  = istyle.GridColorValue;
            this.GridLineWidth   = istyle.GridLineWidth;
            this.useSubGrid      = istyle.UseSubGrid;
            this.subDivisions    = istyle.SubDivisions;
            this.Comment         = istyle.Comment;
        }

        #region IScopeXAxisStyle Members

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

        #endregion
    }
}
