using System;
using System.Linq;

namespace TwinCAT.Measurement.Scope.API.Model
{
    using TC = TwinCAT.Measurement;
    using TwinCAT.Measurement.ProjectBase;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using TwinCAT.Measurement.Scope.API.Properties;

    #region ChannelStyle
    /// <summary>
    /// Class <c>ChannelStyle</c> is a <c>ScopeMemberContainerBase</c>, representing a <c>Channel Style</c> within the <c>Scope Project Hierarchy</c>.
    /// A <c>Channel Style</c> acts as container of the channel data views presentation parameters for one certain <c>Layer</c>.
    /// </summary>
    public class ChannelStyle 
        : ScopeMemberContainerBase
    {
        #region Constructor

        /// <summary>
        /// Default all over constructor.
        /// </summary>
        public ChannelStyle()
        {
            // set environment setting
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.ShowOnlySettingsTree;

            // Visible starts as true, but the user-settings copy below may overwrite it.
            _visible = true;

            Suffix = ".svstyle";

            // The name is set before the user-settings copy, so a copied name can replace it.
            base.Name = TC.Scope.API.Properties.Resource.ChannelStyle_ChannelStyle_Channel_Style;

            if (ScopeProjectBase.UseUserSettings)
            {
                // The user settings style serves as a template and is copied into every new style
                // when user settings are enabled.
                this._SetCopy(ScopeUserSettings.Instance.ChannelStyle);
            }

            // These lines run after the copy, so a new style is never file based and has an empty
            // path, whatever the template held.
            this.IsFileBased = false;
            this.FilePath = string.Empty;
        }

        /// <summary>
        /// Default copy-constructor of current instance.
        /// </summary>
        /// <param name="style"> The source <c>ChannelStyle</c> to 'clone'.</param>
        public ChannelStyle(ChannelStyle style)
            : base(style)
        {
        }

        #endregion

        #region Visible Style Members

        /// <summary>
        /// Holds the visibility of all data views in the owning layer.
        /// </summary>
        private bool _visible;
        /// <summary>
        /// Represents visibilitiy of chart data views for this <c>ChannelLayer</c>
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Common")]
        [ResourceDisplayName("ChannelStyle.Visible")]
        [Browsable(true)]
        [ReadOnly(false)]
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible != value)
                {
                    // The description lists the new value first, then the previous one.
                    MeasurementCommand ch = new MeasurementCommand(string.Format("{0}.Visible <{1}->{2}>", this.Title, value, _visible), Namespace);
                    if (OnVisibleValidating(value))
                    {
                        ch.PreValue = _visible;
                        ch.SetValue = value;
                        // Undo and redo set the field directly and raise the usual notifications,
                        // without recording another command.
                        ch.UndoAction = new Action<object>(preVal =>
                        {
                            OnBeforeVisibleChanged();
                            _visible = (bool)preVal;
                            OnVisibleChanged();
                        });
                        ch.RedoAction = new Action<object>(setVal =>
                        {
                            OnBeforeVisibleChanged();
                            _visible = (bool)setVal;
                            OnVisibleChanged();
                        });

                        // The change is applied before the command is appended, so the undo
                        // history only holds changes that took effect.
                        OnBeforeVisibleChanged();
                        _visible = value;
                        OnVisibleChanged();

                        UndoRedoManager.Instance.Append(ch);
                    }
                }
            }
        }

        /// <summary>
        /// Called to validate a new value for the <see cref="Visible"/> property.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnVisibleValidating(bool value)
        {
            ValidatingEventArgs ev = new ValidatingEventArgs(value);
            VisibleValidating?.Invoke(this, ev);
            // With no VisibleValidating subscribers the new value is accepted.
            return !ev.Cancel;
        }

        /// <summary>
        /// Raised when the <see cref="Visible"/> property is changing.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> VisibleValidating;

        /// <summary>
        /// Raises the property changing notification for <see cref="Visible"/>.
        /// </summary>
        protected internal virtual void OnBeforeVisibleChanged()
        {
            this.RaisePropertyChanging(nameof(Visible));
        }
        /// <summary>
        /// Raised when the <see cref="Visible"/> property was already changed.
        /// </summary>
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Raises the <see cref="VisibleChanged"/>-event.
        /// </summary>
        protected internal virtual void OnVisibleChanged()
        {
            // The dedicated event fires before the general property-changed notification.
            VisibleChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(Visible), true);
        }

        #endregion

        /// <summary>
        /// Called before a new child is added to THIS instance.
        /// </summary>
        /// <param name="add"></param>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            // Remove unique sub ChannelLayerStyles when new exists
            switch (add)
            {
                // The style keeps at most one child of each sub-style kind. An existing one of the
                // same kind is removed before the new one is added, so adding replaces it.
                case CapStyle _:
                    if (subMember.Any(x => x is CapStyle))
                    {
                        RemoveMember(subMember.First(x => x is CapStyle));
                    }
                    break;
                case SeriesStyle _:
                    if (subMember.Any(x => x is SeriesStyle))
                    {
                        RemoveMember(subMember.First(x => x is SeriesStyle));
                    }
                    break;
                case MinMaxStyle _:
                    if (subMember.Any(x => x is MinMaxStyle))
                    {
                        RemoveMember(subMember.First(x => x is MinMaxStyle));
                    }
                    break;
                case TimeShiftStyle _:
                    if (subMember.Any(x => x is TimeShiftStyle))
                    {
                        RemoveMember(subMember.First(x => x is TimeShiftStyle));
                    }
                    break;
                case ChartPositionStyle _:
                    if (subMember.Any(x => x is ChartPositionStyle))
                    {
                        RemoveMember(subMember.First(x => x is ChartPositionStyle));
                    }
                    break;
                case DigitalStyle _:
                    if (subMember.Any(x => x is DigitalStyle))
                    {
                        RemoveMember(subMember.First(x => x is DigitalStyle));
                    }
                    break;

                // Any other child type throws WrongChildTypeException before the base add runs, so
                // nothing is added.
                default:
                    throw new WrongChildTypeException(this, add);
            }

            // This runs only after any older sibling of the same kind has been removed.
            base._AddMember(add);
        }

        #region Members

        /// <summary>
        /// Assigns another instance of this class (<c>org</c>).
        /// </summary>
        /// <param name="org">Another instance to assign to this new instance.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            // For a source that is not a ChannelStyle, only the state copied by the base class is
            // taken over.
            if (org is ChannelStyle)
            {
                ChannelStyle orgStyle = org as ChannelStyle;

                // Visible
                this._visible = orgStyle.Visible;
            }
        }

        /// <summary>
        /// Overwrites the method UpdatePropertyAttributes.
        /// Updates the custom UI editors associated with the properties
        /// belonging to this class.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // The colour of a channel style is hidden from the property grid. The owning layer
            // sets it when its own colour changes.
            SetBrowsable(false, nameof(DisplayColor));
        }

        #endregion

        #region GetMember

        /// <summary>
        /// Returns the sub style of type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T SubStyle<T>() where T : MeasurementMemberBase
        {
            // Returns the first child of type T, or null when no such sub-style exists.
            return this.SubMember.OfType<T>().FirstOrDefault<T>();
        }

        #endregion
    }
    #endregion


    #region ChartPositionStyle
    /// <summary>
    /// Class <c>ChartPositionStyle</c> is a <c>ScopeMemberBase</c>, representing a <c>Chart Position Style</c> within a <c>ChannelStyle</c> object.      
    /// It represents the specific order, position and title color of the
    /// associated <c>ChannelDataView</c> within its parent <c>Chart Container</c>
    /// </summary>
    public class ChartPositionStyle : ScopeMemberBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor of the <c>ChartPositionStyle</c> class.
        /// </summary>
        public ChartPositionStyle()
        {
            // set environment setting
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.ShowOnlySettingsTree;

            this.Name = TC.Scope.API.Properties.Resource.ChartPositionStyle_ChartPositionStyle_Chart_Position_Style;
            this.Suffix = ".svstyle";
            // Every new position style starts with the shared default title colour.
            this.DisplayColor = DefaultDisplayColor;
        }
        /// <summary>
        /// Copy constructor for current instance.
        /// </summary>
        /// <param name="cps"></param>
        public ChartPositionStyle(ChartPositionStyle cps)
            : base(cps)
        {
        }

        #endregion Constructors

        #region Members
        private int _Position;

        /// <summary>
        /// Gets or sets the rank in which the <c>ChartDataView</c> is displayed
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("ChartPositionStyle.OrderPosition")]
        [ResourceDescription("ChartPositionStyle.OrderPosition")]
        [ResourceCategory("Common")]
        public int Position
        {
            get { return _Position; }
            set
            {
                if (_Position != value)
                {
                    // The description lists the new position first, then the previous one.
                    MeasurementCommand ch = new MeasurementCommand(string.Format("{0}.Position <{1}->{2}>", this.Title, value, _Position), Namespace);
                    if (OnPositionValidating(value))
                    {
                        ch.PreValue = _Position;
                        ch.SetValue = value;
                        ch.UndoAction = new Action<object>(preVal =>
                        {
                            OnBeforePositionChanged();
                            _Position = (int)preVal;
                            OnPositionChanged();
                        });
                        ch.RedoAction = new Action<object>(setVal =>
                        {
                            OnBeforePositionChanged();
                            _Position = (int)setVal;
                            OnPositionChanged();
                        });

                        // The change is applied before the command is appended, so the undo
                        // history only holds changes that took effect.
                        OnBeforePositionChanged();
                        _Position = value;
                        OnPositionChanged();

                        UndoRedoManager.Instance.Append(ch);
                    }
                }
            }
        }

        /// <summary>
        /// Called to validate a new value for the <see cref="Position"/> property.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnPositionValidating(int value)
        {
            // Negative positions are rejected with an error message. Zero is accepted.
            if (value < 0)
            {
                RaiseMessage(string.Format(Resource.ChartPositionStyle_OnPositionValidating__0__could_not_be___0, "Cap Size"), MessageEventArgs.MessageType.Error);
                return false;
            }
            // Subscribers can still veto a non-negative value by setting Cancel.
            ValidatingEventArgs ev = new ValidatingEventArgs(value);
            PositionValidating?.Invoke(this, ev);
            return !ev.Cancel;
        }

        /// <summary>
        /// Raised when the <see cref="Position"/> property is changing.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> PositionValidating;

        /// <summary>
        /// Raised before the <see cref="Position"/> property is changed.
        /// </summary>
        public event EventHandler BeforePositionChanged;

        /// <summary>
        /// Raises the <see cref="BeforePositionChanged"/>-event.
        /// </summary>
        protected internal virtual void OnBeforePositionChanged()
        {
            // The general changing notification fires before BeforePositionChanged.
            this.RaisePropertyChanging(nameof(Position));
            BeforePositionChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Raised when the <see cref="Position"/> property was already changed.
        /// </summary>
        public event EventHandler PositionChanged;

        /// <summary>
        /// Raises the <see cref="PositionChanged"/>-event.
        /// </summary>
        protected internal virtual void OnPositionChanged()
        {
            // The dedicated event fires before the general property-changed notification.
            PositionChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(Position), true);
        }

        /// <summary>
        /// Gets or sets the <c>Title Color</c> for the <c>ChartDataView</c>
        /// </summary>
        [ResourceDisplayName("ChartPositionStyle.TitleColor")]
        [ResourceDescription("ChartPositionStyle.TitleColor")]
        [ResourceCategory("Common")]
        public override Color DisplayColor
        {
            get { return base.DisplayColor; }
            // This override only changes the display texts: the colour is presented as the title
            // colour.
            set { base.DisplayColor = value; }
        }

        #endregion Members

        internal void MoveToPosition(int destinationPosition)
        {
            // Starting one below the current position lets the first loop test pass.
            int prevPosition = this.Position - 1;
            // The position moves one step at a time through the setter. Each step is validated,
            // notified and recorded as its own undo command. For example, moving from 2 to 5
            // yields three commands, for 3, 4 and 5.
            while (this.Position < destinationPosition && prevPosition != this.Position)
            {
                // If a step is rejected, the position stays equal to prevPosition and the loop
                // ends instead of spinning.
                prevPosition = this.Position;
                this.Position++;
            }
            // Starting one above the current position lets the downward loop's first test pass.
            prevPosition = this.Position + 1;
            // Moving down works the same way: moving from 4 to 1 records three commands. A
            // rejected step, such as going below zero, stops the loop.
            while (destinationPosition < this.Position && prevPosition != this.Position)
            {
                prevPosition = this.Position;
                this.Position--;
            }
        }


        #region Members

        /// <summary>
        /// This is a static, writable field. Changing it affects only styles constructed
        /// afterwards.
        /// </summary>
        public static Color DefaultDisplayColor = Color.DarkSlateGray;

        /// <summary>
        /// Assigns another instance of this class (<c>org</c>).
        /// </summary>
        /// <param name="org">Another instance to assign to this new instance.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            ChartPositionStyle org_ = org as ChartPositionStyle;
            if (org_ != null)
            {
                // The field is written directly, so copying records no undo command and raises no
                // change notification.
                this._Position = org_.Position;
            }
        }

        /// <summary>
        /// Overwrites the method <c>UpdatePropertyAttributes</c>.
        /// Updates the custom UI editors associated with the properties belonging to this class.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // The title colour is offered in the property grid only when the chart type is
            // SingleBar.
            this.SetBrowsable((InteractionHelper.GetChartType(this) == ChartType.SingleBar), nameof(DisplayColor));
            
            // The name is always hidden from the property grid.
            this.SetBrowsable(false, nameof(Name));
        }

        #endregion

    }

    #endregion ChartPositionStyle
}
