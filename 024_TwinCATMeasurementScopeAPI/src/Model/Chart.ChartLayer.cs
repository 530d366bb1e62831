using EnvDTE;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using VSLangProj;
#if TF6420DATABASESERVER
using TF6420DBSrv.TMBridge.API;
#endif

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// A chart with axes
    /// </summary>
    public abstract partial class Chart : AnchorTimeBase,
        IRptCloneInformation
    {
        public static Color DefaultDisplayColor = Color.FromArgb(225, 228, 232);
        public static Color DefaultForeColor = Color.Black;

        #region delegates
        public delegate bool DelContainsImageAcquisition();
        public delegate int GetImageSpace();
        public delegate MarkerContainer GetMarkerContainer(bool createIfNotExists = false);
        public delegate IEnumerable<TriggerGroup> GetTriggerGroups();
        public delegate Tuple<long, long> RefreshChartScreen(long tStart, long tend, long tposAbs);
        public delegate long delRecordTime();
        #endregion

        protected virtual void UnbindChannelFromRealtedStyles(Channel channel)
        {
            foreach (AxisStyle style in GetSubMember<AxisGroup, Axis>().Select(x => x.Style).Where(x => x != null && x.ChannelRelatedGuid == channel.Guid))
            {
                style.ChannelRelatedGuid = Guid.Empty;
            }
        }
    }

    /// <summary>
    /// Container for all <see cref="Channel"/>s of the same <see cref="AxisGroup"/>
    /// </summary>
    [MeasurementMember(EntryString.ItemName.ChartLayer, EntryString.NameDevenv.ChartLayer)]
    public class ChartLayer : ChartLayerBase
    {
        internal const byte StartOpacityValue = 140;

        #region Fields
        byte _OpacityValue;
        StyleType _StyleMode;
        bool _InsideDisplay;
        #endregion

        #region Constructors
        /// <summary>
        /// Standard constructor
        /// </summary>
        public ChartLayer()
        {
            Name = "Chart Layer";
            OpacityValue = StartOpacityValue;
            Suffix = ".svcl";
            this.DisplayColor = Color.FromArgb(50, 0, 0, 255);
        }
        /// <summary>
        /// Clone Constructor
        /// </summary>
        public ChartLayer(ChartLayer chartLayer)
            : base(chartLayer)
        {

        }
        #endregion

        #region Properties

        /// <summary>
        /// Opacity value for highlighted ChartLayer
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        public byte OpacityValue
        {
            get { return _OpacityValue; }
            set
            {
                if (_OpacityValue != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.OpacityValue <{1}->{2}>", this.Title, value, _OpacityValue), this.Namespace);

                    if (this.OnOpacityValueValidating(value))
                    {
                        cmd.PreValue = _OpacityValue;
                        cmd.SetValue = value;

                        cmd.UndoAction = new Action<object>(delegate(object preVal)
                        {
                            OnBeforeOpacityValueChanged();
                            _OpacityValue = (byte)preVal;
                            OnOpacityValueChanged();
                        });
                        cmd.RedoAction = new Action<object>(delegate(object setVal)
                        {
                            OnBeforeOpacityValueChanged();
                            _OpacityValue = (byte)setVal;
                            OnOpacityValueChanged();
                        });

                        this.OnBeforeOpacityValueChanged();
                        _OpacityValue = value;
                        OnOpacityValueChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// [Event] for validating new OpacityValueValue
        /// </summary>
        protected internal virtual bool OnOpacityValueValidating(byte value)
        {
            var args = new ValidatingEventArgs(value);
            OpacityValueValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> OpacityValueValidating;

        /// <summary>
        /// [Event] for changing new OpacityValue
        /// </summary>
        protected internal virtual void OnBeforeOpacityValueChanged()
        {
            this.RaisePropertyChanging("OpacityValue");
        }
        /// <summary>
        /// [Event] for changing new OpacityValue
        /// </summary>
        public event EventHandler OpacityValueChanged;
        /// <summary>
        /// [Event] for changing new OpacityValue
        /// </summary>
        protected internal virtual void OnOpacityValueChanged()
        {
            OpacityValueChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("OpacityValue", true);
        }

        /// <summary>
        /// Gets and sets the <see cref="StyleType"/>  of the selected <see cref="ChartLayer"/> 
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("StyleMode")]
        [Description("")]
        [Category("Misc")]
        public StyleType StyleMode
        {
            get { return _StyleMode; }
            set
            {
                if (_StyleMode != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.StyleMode <{1}->{2}>", this.Title, value, _StyleMode), this.Namespace);

                    if (this.OnStyleModeValidating(value))
                    {
                        cmd.PreValue = _StyleMode;
                        cmd.SetValue = value;

                        cmd.UndoAction = new Action<object>(delegate(object preVal)
                        {
                            OnBeforeStyleModeChanged();
                            _StyleMode = (StyleType)preVal;
                            OnStyleModeChanged();
                        });
                        cmd.RedoAction = new Action<object>(delegate(object setVal)
                        {
                            OnBeforeStyleModeChanged();
                            _StyleMode = (StyleType)setVal;
                            OnStyleModeChanged();
                        });

                        this.OnBeforeStyleModeChanged();
                        _StyleMode = value;
                        OnStyleModeChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary> 
        /// [Event] for validating the new StyleMode and preventing change to <see cref="StyleType.Dynamic"/> if <see cref="RefDataCollector"/> is in it and returning the result of the validation
        /// </summary>
        protected internal virtual bool OnStyleModeValidating(StyleType value)
        {
            if ((value == StyleType.Dynamic) && Any<RefDataCollector>())
            {
                return false;
            }
            var args = new ValidatingEventArgs(value);
            StyleModeValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> StyleModeValidating;
        /// <summary>
        /// [Event] for changing new StyleMode
        /// </summary>
        protected internal virtual void OnBeforeStyleModeChanged()
        {
            this.RaisePropertyChanging("StyleMode");
        }
        /// <summary>
        /// [Event] for changing new StyleMode
        /// </summary>
        public event EventHandler StyleModeChanged;
        /// <summary>
        /// [Event] for changing new StyleMode
        /// </summary>
        protected internal virtual void OnStyleModeChanged()
        {
            StyleModeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("StyleMode", true);
        }
        /// <summary>
        /// Is this AxisGroup on screen ?
        /// </summary>
        /// <Remarks>Not serialized</Remarks>
        [XmlIgnore]
        public bool InsideDisplay
        {
            get { return _InsideDisplay; }
            set
            {
                if (_InsideDisplay != value)
                {
                    _InsideDisplay = value;
                    OnInsideDisplayChanged();
                }
            }
        }
        public event EventHandler InsideDisplayChanged;
        protected internal virtual void OnInsideDisplayChanged()
        {
            InsideDisplayChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the related <see cref="ChannelStyle"/>.
        /// </summary>
        [XmlIgnore]
        public ChannelStyle Style => FirstOrDefault<ChannelStyle>();

        #endregion

        #region Events

        public event EventHandler HighlightLayer;

        #endregion

        #region Methods
        bool IsInsideDisplay()
        {
            return this.InsideDisplay;
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            ChartLayer channels = org as ChartLayer;
            if (channels != null)
            {
 
                this.OpacityValue = channels.OpacityValue;
                this.StyleMode = channels.StyleMode;
            }
        }

        protected override void _AddMember(MeasurementMemberBase add)
        {
            if (add is AcquisitionInterpreter) //Add allowed here for serialization
            {
                return;
            }

            if (add is RepeatDataCollector || add is RefDataCollector)
            {
                foreach (MeasurementMemberBase dataCollector in this.SubMember.Where(x => x is RepeatDataCollector || x is RefDataCollector).ToList())
                {
                    this.RemoveMember(dataCollector);
                }
            }

            base._AddMember(add);
        }
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            base.OnSubMemberAdded(Added);

            var repeat = Added as RepeatDataCollector;
            if (repeat != null)
            {
                repeat.IsInsideDisplay += IsInsideDisplay;
            }
            else
            {
                if (Added is RefDataCollector)
                {
                    this.StyleMode = StyleType.Color;
                }
            }
        }
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);

            var repeat = Removed as RepeatDataCollector;
            if (repeat != null)
            {
                repeat.IsInsideDisplay -= IsInsideDisplay;
            }
        }

        public override void Highlight()
        {
            HighlightLayer?.Invoke(this, EventArgs.Empty);
        }
        public override string ToString()
        {
            return this.Name;
        }
        #endregion
    }
}
