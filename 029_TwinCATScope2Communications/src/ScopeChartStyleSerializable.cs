/*
 * Stores the look and behaviour settings of a whole scope chart as plain fields that the XML
 * serializer can write. These cover colors, smoothing, zoom and axis layout, tool strip and time
 * strip visibility, the enabled button and label sets, and several display flags. The
 * parameterless constructor sets the values a new chart starts with. The copy constructor does not
 * chain to it and instead copies each field one by one from any IScopeChartStyle. Every property
 * is a plain store with no range or consistency check, so values are kept exactly as given.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Xml.XPath;
namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeChartStyleSerializable: ScopeSerializableBase, IScopeChartStyle
    {
        /// <summary>
        /// Colors are kept as 32-bit ARGB integers rather than Color values, so they serialize as
        /// plain numbers; Color.FromArgb turns them back into colors.
        /// </summary>
        private int                 backgroundColorValue;
        private int                 borderColorValue;
        private bool                isSmooth;
        private int                 smoothTime;
        private bool                yZoom;
        private bool                stackedYAxes;
        private bool                legend;
        private bool                visibleToolstrip;
        private bool                visibleTimestrip;
        private long                baseTime;
        private string              comment;
        private bool                scaleOnZoom;
        private bool                autoStartOnRecord;
        /// <summary>
        /// Size is a struct, so this field holds its own width and height and is never shared with
        /// another object.
        /// </summary>
        private Size                buttonSize;
        private float               toolStripFontSize;
        private float                timeStripFontSize;
        /// <summary>
        /// Bit-flag set of enabled toolstrip elements, built and tested with | and &amp;.
        /// </summary>
        private ButtonsEnabled      enabledButtons;
        /// <summary>
        /// Bit-flag set of enabled time strip labels, handled the same way as enabledButtons.
        /// </summary>
        private TimesEnabled        enabledTimeLabels;
        private bool                showName;
        private bool                visibleOverview;
        private bool                dataPointToolTip;
        private bool                extendTimeStringFormat;

        private bool                displayOverwriteMode;

        public ScopeChartStyleSerializable()
        {
            // Color.White.ToArgb() is 0xFFFFFFFF, which is -1 as a signed int. The border gets the
            // same value, so by default it matches the background.
            backgroundColorValue    = Color.White.ToArgb();
            borderColorValue        = Color.White.ToArgb();
            isSmooth                = false;
            legend                  = false;
            // SmoothTime holds 100 even though IsSmooth starts false; the two fields are stored
            // independently.
            smoothTime              = 100;
            stackedYAxes            = false;
            visibleTimestrip        = true;
            visibleToolstrip        = true;
            yZoom                   = true;
            // 100*1000000 evaluates to 100000000. That fits in int, and the value is widened to
            // long on assignment.
            baseTime                = 100*1000000;
            // Empty rather than null, so a default-constructed instance never has a null Comment.
            comment                 = "";
            scaleOnZoom             = true;
            autoStartOnRecord       = true;
            // Width and height both 16.
            buttonSize              = new System.Drawing.Size(16,16);
            toolStripFontSize       = 8.25F;
            timeStripFontSize       = 8.25F;
            // The default toolstrip is the bitwise OR of the flags listed here. Any ButtonsEnabled
            // member not named stays unset, so a new button flag must be added to this list to be
            // on by default.
            enabledButtons          = ButtonsEnabled.RunButton | ButtonsEnabled.PauseButton | ButtonsEnabled.Splitter1
                                    | ButtonsEnabled.DisplaywidthTextBox | ButtonsEnabled.Splitter2 | ButtonsEnabled.ScrollBackBig
                                    | ButtonsEnabled.ScrollBackSmall | ButtonsEnabled.ScrollForwardSmall | ButtonsEnabled.ScrollForwardBig
                                    | ButtonsEnabled.Splitter3 | ButtonsEnabled.PositionTextBox | ButtonsEnabled.Splitter4
                                    | ButtonsEnabled.UndoButton | ButtonsEnabled.RedoButton | ButtonsEnabled.Splitter5
                                    | ButtonsEnabled.CursorButton | ButtonsEnabled.PanXButton | ButtonsEnabled.PanXYButton
                                    | ButtonsEnabled.ZoomXButton | ButtonsEnabled.ZoomXYButton | ButtonsEnabled.UnzoomButton
                                    | ButtonsEnabled.ZoomOutMaxButton | ButtonsEnabled.OverviewButton | ButtonsEnabled.Splitter6
                                    | ButtonsEnabled.MasterLabel;
            // Same scheme for the time strip: only the TimesEnabled flags listed here are set on a
            // new instance.
            enabledTimeLabels       = TimesEnabled.StartTimeLabel | TimesEnabled.Splitter1 | TimesEnabled.EndTimeLabel
                                    | TimesEnabled.Splitter2 | TimesEnabled.PositionLabel | TimesEnabled.Splitter3
                                    | TimesEnabled.AbsTimeLabel | TimesEnabled.Splitter4 | TimesEnabled.DateLabel;
            showName                = false;
            visibleOverview         = false;
            dataPointToolTip        = true;
            extendTimeStringFormat  = true;
            displayOverwriteMode    = false;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so every field has to be assigned in
        /// this body. A field added to the class must also be copied here, or it keeps the CLR
        /// default (false, 0 or null).
        /// </summary>
        public ScopeChartStyleSerializable(IScopeChartStyle istyle)
        {
            BackgroundColorValue    = istyle.BackgroundColorValue;
            BorderColorValue        = istyle.BorderColorValue;
            IsSmooth                = istyle.IsSmooth;
            SmoothTime              = istyle.SmoothTime;
            StackedYAxes            = istyle.StackedYAxes;
            VisibleTimestrip        = istyle.VisibleTimestrip;
            VisibleToolstrip        = istyle.VisibleToolstrip;
            YZoom                   = istyle.YZoom;
            // This line and the last four lines write fields directly and skip the setters. The
            // setters only store the value, so the result is the same as going through them.
            baseTime                = istyle.BaseTime;
            Comment                 = istyle.Comment;
            ScaleOnZoom             = istyle.ScaleOnZoom;
            AutoStartOnRecord       = istyle.AutoStartOnRecord;
            ButtonSize              = istyle.ButtonSize;
            TimeStripFontSize       = istyle.TimeStripFontSize;
            ToolStripFontSize       = istyle.ToolStripFontSize;
            EnabledButtons          = istyle.EnabledButtons;
            EnabledTimeLabels       = istyle.EnabledTimeLabels;
            ShowName                = istyle.ShowName;
            // Legend is copied only when the source is itself a ScopeChartStyleSerializable. For
            // example, a ScopeChartStyleSerializable with Legend true copies true, but any other
            // IScopeChartStyle implementation gives false.
            Legend                  = (istyle as ScopeChartStyleSerializable)?.Legend ?? false;
            visibleOverview         = istyle.VisibleOverview;
            dataPointToolTip        = istyle.DataPointToolTip;
            extendTimeStringFormat  = istyle.ExtendTimeStringFormat;
            displayOverwriteMode    = istyle.DisplayOverwriteMode;
        }


        #region IScopeChartStyle Members

        /// <summary>
        /// Defines the color of the background of the scope display control
        /// </summary>
        public System.Int32 BackgroundColorValue
        {
            get
            {
                return this.backgroundColorValue;
            }
            set
            {
                this.backgroundColorValue = value;
            }
        }
        /// <summary>
        /// Defines the color of the border around the scope display control
        /// </summary>
        public System.Int32 BorderColorValue
        {
            get
            {
                return this.borderColorValue;
            }
            set
            {
                this.borderColorValue = value;
            }
        }
        /// <summary>
        /// Defines whether the scope will be smoothed when scrolling or not
        /// </summary>
        public System.Boolean IsSmooth
        {
            get
            {
                return this.isSmooth;
            }
            set
            {
                this.isSmooth = value;
            }
        }
        /// <summary>
        /// Defined the smooth time for scrolling or steping through the scope penel
        /// </summary>
        public System.Int32 SmoothTime
        {
            get
            {
                return this.smoothTime;
            }
            set
            {
                this.smoothTime = value;
            }
        }
        public System.Boolean YZoom
        {
            get
            {
                return this.yZoom;
            }
            set
            {
                this.yZoom = value;
            }
        }
        public System.Boolean StackedYAxes
        {
            get
            {
                return this.stackedYAxes;
            }
            set
            {
                this.stackedYAxes = value;
            }
        }
        /// <summary>
        /// The one value the copy constructor reads through the concrete class rather than through
        /// the IScopeChartStyle it receives.
        /// </summary>
        public System.Boolean Legend
        {
            get
            {
                return this.legend;
            }
            set
            {
                this.legend = value;
            }
        }

        public System.Boolean VisibleToolstrip
        {
            get
            {
                return this.visibleToolstrip;
            }
            set
            {
                this.visibleToolstrip = value;
            }
        }

        public System.Boolean VisibleTimestrip
        {
            get
            {
                return this.visibleTimestrip;
            }
            set
            {
                this.visibleTimestrip = value;
            }
        }

        public System.Int64 BaseTime
        {
            get
            {
                return this.baseTime;
            }
            set
            {
                this.baseTime = value;
            }
        }

        /// <summary>
        /// Can hold null after copying from a source whose Comment is null; only the parameterless
        /// constructor sets an empty string.
        /// </summary>
        public System.String Comment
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

        public System.Boolean ScaleOnZoom
        {
            get
            {
                return this.scaleOnZoom;
            }
            set
            {
                this.scaleOnZoom = value;
            }
        }

        public System.Boolean AutoStartOnRecord
        {
            get
            {
                return this.autoStartOnRecord;
            }
            set
            {
                this.autoStartOnRecord = value;
            }
        }

        /// <summary>
        /// Returns a copy, because Size is a struct. Writing style.ButtonSize.Width directly does
        /// not compile, so assign a whole new Size instead.
        /// </summary>
        public Size ButtonSize
        {
            get
            {
                return this.buttonSize;
            }
            set
            {
                this.buttonSize = value;
            }
        }

        /// <summary>
        /// The default 8.25 has an exact binary form, so it is written to XML and read back
        /// unchanged; the same holds for TimeStripFontSize.
        /// </summary>
        public float ToolStripFontSize
        {
            get
            {
                return this.toolStripFontSize;  
            }
            set
            {
                this.toolStripFontSize = value;
            }
        }

        public float TimeStripFontSize
        {
            get
            {
                return this.timeStripFontSize;
            }
            set
            {
                this.timeStripFontSize = value;
            }
        }
        /// <summary>
        /// Replaces the whole flag set. To switch one button, read the value, combine it with | or
        /// &amp; ~, and assign the result back.
        /// </summary>
        public ButtonsEnabled EnabledButtons
        {
             get
             {
                return this.enabledButtons;
             }
            set
            {
                this.enabledButtons = value;
            }
        }
        /// <summary>
        /// Replaced as a whole, like EnabledButtons; single labels are changed by editing the flags
        /// and assigning them back.
        /// </summary>
        public TimesEnabled EnabledTimeLabels
        {
            get
            {
                return this.enabledTimeLabels;
            }
            set
            {
                this.enabledTimeLabels = value;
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

        public bool VisibleOverview
        {
            get
            {
                return this.visibleOverview;
            }
            set
            {
                this.visibleOverview = value;
            }
        }

        public bool DataPointToolTip
        {
            get
            {
                return this.dataPointToolTip;
            }
            set
            {
                this.dataPointToolTip = value;
            }
        }

        public bool ExtendTimeStringFormat
        {
            get
            {
                return this.extendTimeStringFormat;
            }
            set
            {
                this.extendTimeStringFormat = value;
            }
        }

        public bool DisplayOverwriteMode
        {
            get
            {
                return this.displayOverwriteMode;
            }
            set
            {
                this.displayOverwriteMode = value;
            }
        }

        #endregion
    }
}
