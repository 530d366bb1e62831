/*
 * Evaluates a set of child conditions against sampled values and, when the combined result holds,
 * merges this style's line state into the line, mark and fill states of a LineStateSettings. Every
 * Condition child is tracked in Conditions, and the subset that takes part in evaluation is kept
 * in ConnectedConditions. Member add and remove hooks, the conditions' own change events and
 * project state changes keep that subset current. Each public style property passes through the
 * same cycle: validate, raise changing, write the field, raise changed, then append an undo/redo
 * command. A Colored line state carries an ARGB colour in bits 16 to 47, and
 * currentLinestateFromColor caches that encoding of DisplayColor so it need not be rebuilt for
 * every sample.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using TwinCAT.IoT;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using APIConverter = TwinCAT.Measurement.Scope.API.Converter;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// DynamicStyle member
    /// </summary>
    public class DynamicStyle : ScopeMemberContainerBase
    {
        #region Fields
        bool _Enabled;
        Linestate _Linestate;
        Linestate _ApplyTo;
        ConditionLinkOptions _LinkOptions;
        /// <summary>
        /// Background colour of the icon. Plum applies only until ChannelColor is assigned.
        /// </summary>
        Color _ChannelColor = Color.Plum;
        #endregion



        #region CreateDynamicStyle
        /// <summary>
        /// Initializes a new instance of the DynamicStyle class.
        /// </summary>
        public DynamicStyle()
        {
            // Each assignment goes through the public setter, so it is validated, raises change
            // notifications and appends an undo command, just like a user edit.
            ApplyTo = Scope.API.Linestate.ApplyToLineNMarkNFill;
            Linestate = Scope.API.Linestate.Normal;
            LinkOptions = ConditionLinkOptions.AND;
            DisplayColor = Color.Red;
            SortPriority = 20;
            Suffix = ".svds";
            Name = Resource.DynamicStyle_DynamicStyle_Dynamic_Style;
            // The backing field starts as false, so this counts as a real change and the icon is
            // drawn in its enabled form.
            Enabled = true;
            HelpString = "ScopeView_DynamicStyle";
        }

        /// <summary>
        /// Initializes a new instance of the DynamicStyle class.
        /// </summary>
        /// <param name="org">original Object to Copy</param>
        public DynamicStyle(DynamicStyle org)
            : base(org)
        {
        }
        #endregion
        #region Internal Eigenschaften
        /// <summary>
        /// Only the icon depends on this colour. Unlike the public properties, it records no undo
        /// command and raises no property events.
        /// </summary>
        internal Color ChannelColor
        {
            get { return _ChannelColor; }
            set
            {
                // Assigning the same colour skips the icon rebuild.
                if (value != _ChannelColor)
                {
                    _ChannelColor = value;
                    RefreshIcon();
                }
            }
        }
        #endregion
        #region Abstract

        /// <summary>
        /// Determines when AcquisitionContent is changed. 
        /// </summary>
        protected override bool ChangeAcquisitionContent
        {
            // Edits to a dynamic style are reported as not changing acquisition content.
            get { return false; }
        }
        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets hardware and scope independent format to show Enabled state
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("DynamicStyle.Enabled", typeof(Resource))]
        [ResourceDescription("DynamicStyle.Enabled", typeof(Resource))]
        [ResourceCategory("Common", typeof(Resource))]

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                // Assigning the current value does nothing: no validation, no events and no undo
                // entry.
                if (_Enabled != value)
                {
                    // The command text shows the new value first and the old one second. The
                    // command is built before validation and is simply dropped if validation
                    // fails.
                    MeasurementCommand undo = new MeasurementCommand(string.Format("{0}.Enabled <{1}->{2}>", Title, value, _Enabled), Namespace);

                    // If a validating handler cancels, the field and all listeners stay untouched.
                    if (OnEnabledValidating(value))
                    {
                        undo.PreValue = _Enabled;
                        undo.SetValue = value;
                        // Undo and redo wrap the field write in the same before/after hooks, so
                        // listeners see the same notification sequence whether the change is
                        // direct, undone or redone.
                        undo.UndoAction = preVal =>
                        {
                            OnBeforeEnabledChanged();
                            _Enabled = (bool)preVal;
                            OnEnabledChanged();
                        };
                        undo.RedoAction = setVal =>
                        {
                            OnBeforeEnabledChanged();
                            _Enabled = (bool)setVal;
                            OnEnabledChanged();
                        };
                        OnBeforeEnabledChanged();
                        _Enabled = value;
                        OnEnabledChanged();
                        // The command is appended only after the change has been applied. The undo
                        // manager therefore records an action that is already in effect.
                        UndoRedoManager.Instance.Append(undo);
                    }
                }
            }
        }

        /// <summary>
        /// Is raised when Enabled is validating.
        /// </summary>
        /// <param name="value">New value</param>
        /// <returns>New value is valid</returns>
        protected internal virtual bool OnEnabledValidating(bool value)
        {
            // Returns true when nobody subscribes or no handler sets Cancel.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EnabledValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Raised when Enabled is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> EnabledValidating;

        /// <summary>
        /// Is raised before Enabled has been changed.
        /// </summary>
        protected internal virtual void OnBeforeEnabledChanged()
        {
            RaisePropertyChanging("Enabled");
        }

        /// <summary>
        /// Raised when Enabled has been changed.
        /// </summary>
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Is raised after Enabled has been changed.
        /// </summary>
        protected internal virtual void OnEnabledChanged()
        {
            // The icon is redrawn first because it shows a disabled overlay when Enabled is false.
            RefreshIcon();
            RaiseRefreshDisplay();
            EnabledChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("Enabled", true);
        }

        /// <summary>
        /// Gets or sets hardware and scope independent format to show Style value
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("DynamicStyle.Style", typeof(Resource))]
        [ResourceDescription("DynamicStyle.Style", typeof(Resource))]
        [ResourceCategory("DynamicStyle", typeof(Resource))]
        [TypeConverter(typeof(LinestateConverter2))]

        public Linestate Linestate
        {
            get { return _Linestate; }
            set
            {
                if (_Linestate != value)
                {
                    // Same pattern as Enabled: the description lists the new value before the old
                    // one.
                    MeasurementCommand undo = new MeasurementCommand(string.Format("{0}.Linestate <{1}->{2}>", Title, value, _Linestate), Namespace);

                    if (OnLinestateValidating(value))
                    {
                        undo.PreValue = _Linestate;
                        undo.SetValue = value;
                        undo.UndoAction = preVal =>
                        {
                            OnBeforeLinestateChanged();
                            _Linestate = (Linestate)preVal;
                            OnLinestateChanged();
                        };
                        undo.RedoAction = setVal =>
                        {
                            OnBeforeLinestateChanged();
                            _Linestate = (Linestate)setVal;
                            OnLinestateChanged();
                        };
                        OnBeforeLinestateChanged();
                        _Linestate = value;
                        OnLinestateChanged();
                        UndoRedoManager.Instance.Append(undo);
                    }
                }
            }
        }

        /// <summary>
        /// Is raised when Linestate is validating.
        /// </summary>
        /// <param name="value">New value</param>
        /// <returns>New value is valid</returns>
        protected internal virtual bool OnLinestateValidating(Linestate value)
        {
            // Any ApplyTo bits in the value are stripped, and the setter is called again with the
            // clean value. That nested call validates and records its own undo entry, and this
            // call rejects the original. For example, Bold combined with ApplyToLine ends up
            // stored as Bold alone.
            if ((value & Scope.API.Linestate.ApplyToLineNMarkNFill) != 0)
            {
                Linestate = value & ~(Scope.API.Linestate.ApplyToLineNMarkNFill);
                return false;
            }
            // On digital charts, a state is accepted only if it contains the Colored or Normal
            // bit. Anything else is rejected silently, without reaching the event handlers.
            if (InteractionHelper.GetChartType(this) == ChartType.Digital)
            {
                if ((value & Scope.API.Linestate.Colored) == 0 && (value & Scope.API.Linestate.Normal) == 0)
                {
                    return false;
                }
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            LinestateValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Raised when Linestate is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LinestateValidating;

        /// <summary>
        /// Is raised before Linestate has been changed.
        /// </summary>
        protected internal virtual void OnBeforeLinestateChanged()
        {
            RaisePropertyChanging("Linestate");
        }

        /// <summary>
        /// Raised when Linestate has been changed.
        /// </summary>
        public event EventHandler LinestateChanged;

        /// <summary>
        /// Is raised after Linestate has been changed.
        /// </summary>
        protected internal virtual void OnLinestateChanged()
        {
            RefreshIcon();
            RaiseRefreshDisplay();
            // Whether DisplayColor is browsable depends on the Colored bit (see
            // UpdatePropertyAttributes), so the property grid attributes are refreshed here.
            OnPropertyAttributesChanged();
            LinestateChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("Linestate", true);
        }

        /// <summary>
        /// Gets or sets hardware and scope independent format to show ApplyTo value
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("DynamicStyle.ApplyTo", typeof(Resource))]
        [ResourceDescription("DynamicStyle.ApplyTo", typeof(Resource))]
        [ResourceCategory("DynamicStyle", typeof(Resource))]
        [TypeConverter(typeof(ApplyToConverter))]

        public Linestate ApplyTo
        {
            get { return _ApplyTo; }
            set
            {
                if (_ApplyTo != value)
                {
                    MeasurementCommand undo = new MeasurementCommand(string.Format("{0}.ApplyTo <{1}->{2}>", Title, value, _ApplyTo), Namespace);

                    if (OnApplyToValidating(value))
                    {
                        undo.PreValue = _ApplyTo;
                        undo.SetValue = value;
                        undo.UndoAction = preVal =>
                        {
                            OnBeforeApplyToChanged();
                            _ApplyTo = (Linestate)preVal;
                            OnApplyToChanged();
                        };
                        undo.RedoAction = setVal =>
                        {
                            OnBeforeApplyToChanged();
                            _ApplyTo = (Linestate)setVal;
                            OnApplyToChanged();
                        };
                        OnBeforeApplyToChanged();
                        _ApplyTo = value;
                        OnApplyToChanged();
                        UndoRedoManager.Instance.Append(undo);
                    }
                }
            }
        }

        /// <summary>
        /// Is raised when ApplyTo is validating.
        /// </summary>
        /// <param name="value">New value</param>
        /// <returns>New value is valid</returns>
        protected internal virtual bool OnApplyToValidating(Linestate value)
        {
            // This mirrors the Linestate check. Bits outside the ApplyTo mask are stripped, the
            // cleaned value is reassigned through the setter, and the original value is rejected.
            if ((value & ~Scope.API.Linestate.ApplyToLineNMarkNFill) != 0)
            {
                ApplyTo = value & Scope.API.Linestate.ApplyToLineNMarkNFill;
                return false;
            }
            // On digital charts, only exactly ApplyToFillArea or exactly ApplyToLine is accepted.
            // Combinations of the two are rejected.
            if (InteractionHelper.GetChartType(this) == ChartType.Digital)
            {
                if (value != Scope.API.Linestate.ApplyToFillArea && value != Scope.API.Linestate.ApplyToLine)
                {
                    return false;
                }
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            ApplyToValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Raised when ApplyTo is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ApplyToValidating;

        /// <summary>
        /// Is raised before ApplyTo has been changed.
        /// </summary>
        protected internal virtual void OnBeforeApplyToChanged()
        {
            RaisePropertyChanging("ApplyTo");
        }

        /// <summary>
        /// Raised when ApplyTo has been changed.
        /// </summary>
        public event EventHandler ApplyToChanged;

        /// <summary>
        /// Is raised after ApplyTo has been changed.
        /// </summary>
        protected internal virtual void OnApplyToChanged()
        {
            // There is no icon refresh here because CreateIcon does not read ApplyTo.
            RaiseRefreshDisplay();
            ApplyToChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("ApplyTo", true);
        }

        /// <summary>
        /// Gets or sets hardware and scope independent format to show LinkOptions value
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("DynamicStyle.LinkOptions", typeof(Resource))]
        [ResourceDescription("DynamicStyle.LinkOptions", typeof(Resource))]
        [ResourceCategory("DynamicStyle", typeof(Resource))]
        [TypeConverter(typeof(APIConverter.LinkOptionsConverter))]
        public ConditionLinkOptions LinkOptions
        {
            get { return _LinkOptions; }
            set
            {
                if (_LinkOptions != value)
                {
                    MeasurementCommand undo = new MeasurementCommand(string.Format("{0}.LinkOptions <{1}->{2}>", Title, value, _LinkOptions), Namespace);

                    if (OnLinkOptionsValidating(value))
                    {
                        undo.PreValue = _LinkOptions;
                        undo.SetValue = value;
                        undo.UndoAction = preVal =>
                        {
                            OnBeforeLinkOptionsChanged();
                            _LinkOptions = (ConditionLinkOptions)preVal;
                            OnLinkOptionsChanged();
                        };
                        undo.RedoAction = setVal =>
                        {
                            OnBeforeLinkOptionsChanged();
                            _LinkOptions = (ConditionLinkOptions)setVal;
                            OnLinkOptionsChanged();
                        };
                        OnBeforeLinkOptionsChanged();
                        _LinkOptions = value;
                        OnLinkOptionsChanged();
                        UndoRedoManager.Instance.Append(undo);
                    }
                }
            }
        }

        /// <summary>
        /// Is raised when LinkOptions is validating.
        /// </summary>
        /// <param name="value">New value</param>
        /// <returns>New value is valid</returns>
        protected internal virtual bool OnLinkOptionsValidating(ConditionLinkOptions value)
        {
            // LinkOptions has no built-in constraint. Only external handlers can veto it.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            LinkOptionsValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Raised when LinkOptions is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LinkOptionsValidating;

        /// <summary>
        /// Is raised before LinkOptions has been changed.
        /// </summary>
        protected internal virtual void OnBeforeLinkOptionsChanged()
        {
            RaisePropertyChanging("LinkOptions");
        }

        /// <summary>
        /// Raised when LinkOptions has been changed.
        /// </summary>
        public event EventHandler LinkOptionsChanged;

        /// <summary>
        /// Is raised after LinkOptions has been changed.
        /// </summary>
        protected internal virtual void OnLinkOptionsChanged()
        {
            RaiseRefreshDisplay();
            LinkOptionsChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("LinkOptions", true);
        }
        #endregion
        #region Icon
        /// <summary>
        /// Creates the icon.
        /// </summary>
        protected override void CreateIcon()
        {
            // Builds a 16x16 icon at 96 DPI in layers: ChannelColor over the whole square,
            // DisplayColor over the top half when Colored is set, a glyph for the line state, and
            // a disabled overlay.
            using (Bitmap BM = new Bitmap(16, 16))
            {
                BM.SetResolution(96, 96);

                using (Graphics graphicsImage = Graphics.FromImage(BM))
                {
                    graphicsImage.FillRectangle(new SolidBrush(ChannelColor), 0, 0, 16, 16);
                    if ((Linestate & Scope.API.Linestate.Colored) != 0)
                    {
                        graphicsImage.FillRectangle(new SolidBrush(DisplayColor), 0, 0, 16, 8);
                    }
                    Bitmap lineStateBitmap = null;
                    // The glyph is picked by exact match. A combined state such as Bold together
                    // with Colored matches no case and gets the Normal glyph.
                    switch (Linestate)
                    {
                        case Scope.API.Linestate.Bold:
                            lineStateBitmap = Resource.DynamicStyleBold;
                            break;
                        case Scope.API.Linestate.Invisible:
                            lineStateBitmap = Resource.DynamicStyleInvisible;
                            break;
                        case Scope.API.Linestate.Dashed:
                            lineStateBitmap = Resource.DynamicStyleDashed;
                            break;
                        default:
                            lineStateBitmap = Resource.DynamicStyleNormal;
                            break;
                    }
                    graphicsImage.DrawImage(lineStateBitmap, new Point(0, 0));
                    if (!Enabled)
                    {
                        graphicsImage.DrawImage(Resource.Disabled, new Point(0, 0));
                    }

                    // GetHicon creates an unmanaged icon handle. The clone is kept as the member's
                    // Icon, and the temporary handle is then destroyed.
                    Icon tempicon = Icon.FromHandle(BM.GetHicon());
                    Icon = (Icon)(tempicon.Clone());
                    IconHelper.DestroyIcon(tempicon.Handle);
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Evaluates ConnectedConditions with each condition reading its own channel's value from
        /// the picker. With no connected conditions the result is false, so the style is not
        /// applied.
        /// </summary>
        bool ValueInRange(ValuePicker valuepicker)
        {
            if (ConnectedConditions.Count == 0)
            {
                return false;
            }

            bool temp;
            switch (LinkOptions)
            {
                case ConditionLinkOptions.AND:
                    temp = true;
                    // The &= and |= operators do not short-circuit, so Compare runs for every
                    // connected condition even after the outcome is fixed.
                    foreach (Condition cond in ConnectedConditions)
                    {
                        temp &= cond.Compare(valuepicker.GetValue(cond.ClientChannel));
                    }
                    break;
                case ConditionLinkOptions.OR:
                    temp = false;
                    foreach (Condition cond in ConnectedConditions)
                    {
                        temp |= cond.Compare(valuepicker.GetValue(cond.ClientChannel));
                    }
                    break;
                case ConditionLinkOptions.XOR:
                    // XOR uses only the first two connected conditions. A single condition yields
                    // its own result, and any further conditions are ignored. For example, with
                    // three true conditions the result is true ^ true = false.
                    Condition[] conditions = ConnectedConditions.ToArray();

                    temp = conditions[0].Compare(valuepicker.GetValue(conditions[0].ClientChannel));
                    temp ^= conditions.Length > 1 ? conditions[1].Compare(valuepicker.GetValue(conditions[1].ClientChannel)) : false;
                    break;
                default:
                    temp = false;
                    break;
            }

            return temp;
        }
        /// <summary>
        /// Same link logic as the ValuePicker overload, except that every condition compares the
        /// same single value.
        /// </summary>
        bool ValueInRange(double value)
        {
            if (ConnectedConditions.Count == 0)
            {
                return false;
            }

            bool temp;
            switch (LinkOptions)
            {
                case ConditionLinkOptions.AND:
                    temp = true;
                    foreach (Condition cond in ConnectedConditions)
                    {
                        temp &= cond.Compare(value);
                    }
                    break;
                case ConditionLinkOptions.OR:
                    temp = false;
                    foreach (Condition cond in ConnectedConditions)
                    {
                        temp |= cond.Compare(value);
                    }
                    break;
                case ConditionLinkOptions.XOR:
                    Condition[] conditions = ConnectedConditions.ToArray();

                    temp = conditions[0].Compare(value);
                    temp ^= conditions.Length > 1 ? conditions[1].Compare(value) : false;
                    break;
                default:
                    temp = false;
                    break;
            }

            return temp;
        }

        /// <summary>
        /// If either state lacks the Colored bit, the flags, including any colour bits, are simply
        /// ORed. Otherwise First keeps its flags outside bits 16 to 47, and its colour is replaced
        /// by DisplayColor composited over First's colour.
        /// </summary>
        Linestate CombineLinestate(Linestate First, Linestate Second)
        {
            if ((Second & Scope.API.Linestate.Colored) == 0 || (First & Scope.API.Linestate.Colored) == 0)
            {
                return First | Second;
            }
            else
            {
                return (First & ~(Linestate)0xFFFFFFFF0000) | LinestateFromColor(OverlayColors(DisplayColor, ColorFromLinestate(First)));
            }
        }
        Color ColorFromLinestate(Linestate lst)
        {
            // Takes bits 16 to 47 as a 32-bit ARGB value. For example, 0xFF00FF00 in those bits
            // gives opaque green.
            return Color.FromArgb((int)(((ulong)lst & 0xFFFFFFFF0000) >> 16));
        }
        Linestate LinestateFromColor(Color C)
        {
            // The cast through uint avoids sign extension. ToArgb returns a negative int whenever
            // alpha is 128 or more, and widening that directly to ulong would set the high bits.
            return (Linestate)((ulong)(uint)C.ToArgb() << 16);
        }
        Color OverlayColors(Color C1, Color C2)
        {
            // Standard "over" alpha compositing of C1 over C2. The alpha term uses integer
            // arithmetic before it is stored as a double. For example, red at alpha 128 over
            // opaque green gives A=255, R=128, G=127, B=0.
            double AC = C1.A + ((255 - C1.A) * C2.A / 255);
            double rC = Calc(AC, C1.A, C1.R, C2.A, C2.R);
            double gC = Calc(AC, C1.A, C1.G, C2.A, C2.G);
            double bC = Calc(AC, C1.A, C1.B, C2.A, C2.B);
            return Color.FromArgb((int)AC, (int)rC, (int)gC, (int)bC);
        }
        double Calc(double AC, double A1, double V1, double A2, double V2)
        {
            // This is one colour channel of the composite. Each source channel is weighted by its
            // effective alpha, and the sum is divided by the resulting alpha AC (the 255.0/AC
            // factor).
            return (255.0 / AC) * (A1 * V1 + (255.0 - A1) * A2 * V2 / 255.0) / 255.0;
        }
        protected void RaiseRefreshDisplay()
        {
            RefreshDisplay?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when refresh display.
        /// </summary>
        public event EventHandler RefreshDisplay;
        #endregion

        #region Condition management
        /// <summary>
        /// Every Condition child, in the order it was added. ConnectedConditions is the subset that
        /// ValueInRange actually evaluates.
        /// </summary>
        internal List<Condition> Conditions = new List<Condition>();
        internal List<Condition> ConnectedConditions = new List<Condition>();

        void updateConnectedCondition(Condition condition)
        {
            if (condition != null)
            {
                // A condition takes part when it is enabled and either has a client channel or the
                // scope is offline. Otherwise it is removed.
                if (condition.Enabled && (condition.ClientChannel != null || ScopeState == ScopeViewState.Offline))
                {
                    // The Contains checks keep the list free of duplicates when the same condition
                    // is re-evaluated repeatedly.
                    if (!ConnectedConditions.Contains(condition))
                    {
                        ConnectedConditions.Add(condition);
                    }
                }
                else
                {
                    if (ConnectedConditions.Contains(condition))
                    {
                        ConnectedConditions.Remove(condition);
                    }
                }
            }
        }
        #endregion


        #region Overrides
        /// <summary>
        /// perform exact Copy with equal Namespace
        /// </summary>
        /// <param name="org">The original Object.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Fields are copied directly rather than through the setters. A copy therefore
            // triggers no validation, no undo entries and no change events.
            base._SetCopy(org);
            DynamicStyle other = org as DynamicStyle;
            if (other != null)
            {
                _ApplyTo = other.ApplyTo;
                _ChannelColor = other.ChannelColor;
                _Linestate = other.Linestate;
                _LinkOptions = other.LinkOptions;
                _Enabled = other.Enabled;
            }
            // The colour cache is rebuilt from DisplayColor even when org is not a DynamicStyle.
            currentLinestateFromColor = LinestateFromColor(DisplayColor);
        }

        /// <summary>
        /// Is raised after DisplayColor has been changed.
        /// </summary>
        protected override void OnDisplayColorChanged()
        {
            RefreshIcon();
            RaiseRefreshDisplay();
            // Keeps the cached colour encoding in step with DisplayColor, because
            // _SetLineStates_InsideRange reads the cache rather than DisplayColor.
            currentLinestateFromColor = LinestateFromColor(DisplayColor);
            base.OnDisplayColorChanged();
        }

        /// <summary>
        /// Adds the @add.
        /// </summary>
        /// <param name="add">The add.</param>
        /// <exception cref="WrongChildTypeException"></exception>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            if (add is Condition)
            {
                // A new condition is numbered one above the highest existing condition priority,
                // so it sorts after them. The first condition keeps its own priority.
                if (subMember.Any(x => x is Condition)) add.SortPriority = subMember.OfType<Condition>().Select(x => x.SortPriority).Max() + 1;
            }
            else
            {
                // Only Condition children are accepted. Any other member type is rejected with an
                // exception.
                throw new WrongChildTypeException(this, add);
            }
            base._AddMember(add);
        }
        /// <summary>
        /// Updates the attributes.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            SetBrowsable(true, "Name");
            SetDisplayName("Color", "DisplayColor");
            SetCategory(Resource.DynamicStyle_DynamicStyle_Dynamic_Style, "DisplayColor");
            // The colour is offered in the property grid only while the Colored bit is set in
            // Linestate.
            SetBrowsable((Linestate & Scope.API.Linestate.Colored) != 0, "DisplayColor");
            // This is the same chart-type test the Linestate and ApplyTo validators use. Digital
            // charts get the digital converter pair.
            if (InteractionHelper.GetChartType(this) == ChartType.Digital)
            {
                SetConverter(typeof(ApplyToConverterDigital), "ApplyTo");
                SetConverter(typeof(LinestateConverterDigital), "Linestate");
            }
            else
            {
                SetConverter(typeof(ApplyToConverter), "ApplyTo");
                SetConverter(typeof(LinestateConverter2), "Linestate");
            }
        }
        /// <summary>
        /// Prepaires the interaction.
        /// </summary>
        /// <param name="Element">The Element.</param>
        /// <param name="KeyState">State of the key.</param>
        /// <returns>possible prepaire dragdrop</returns>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            switch (Element)
            {
                case Acquisition acq:
                    // Acquisitions with image data can never be linked.
                    if (DataTypeConverter.IsImage(acq.DataType)) return InteractionType.Invalid;
                    // Acquisitions and interpreters link only within the same Namespace. A
                    // different namespace falls through to Invalid.
                    if (acq.Namespace == Namespace)
                        return InteractionType.Link;
                    else
                        break;
                case AcquisitionInterpreter inter:
                    if (inter.Namespace == Namespace)
                        return InteractionType.Link;
                    else
                        break;
                case Condition members:
                    // A condition from the same Namespace is moved unless Ctrl is held. Holding
                    // Ctrl, or dropping a condition from another namespace, results in a copy.
                    if (members.Namespace == Namespace && !InteractionHelper.CtrlPressed(KeyState))
                        return InteractionType.Move;
                    return InteractionType.Copy;
            }
            return InteractionType.Invalid;
        }

        /// <summary>
        /// Links the specified elements.
        /// </summary>
        /// <param name="Elements">The elements.</param>
        protected override void _Link(List<object> Elements)
        {
            foreach (object element in Elements)
            {
                if (element is MeasurementMemberBase el)
                {
                    // An image acquisition ends the whole link operation, including any elements
                    // that follow it.
                    if (el is Acquisition acq && DataTypeConverter.IsImage(acq.DataType)) return;

                    foreach (Condition cond in subMember.OfType<Condition>())
                    {
                        // Every child condition is pointed at this element's Guid.
                        cond.ReusedAcquisitionOrInterpreter = el.Guid;
                    }
                    // Since every condition was just given this Guid, the check succeeds whenever
                    // at least one condition exists. In that case only the first linkable element
                    // in the list takes effect.
                    if (subMember.OfType<Condition>().Any(x => x.ReusedAcquisitionOrInterpreter == el.Guid))
                    {
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Gets the commands.
        /// </summary>
        /// <returns>special Commands for MesaurementMemberBase</returns>
        public override MenuCommand[] GetCommands()
        {
            // Extends the base commands with two that create new conditions, plus an Enabled
            // toggle. The toggle writes through the setter, so it is validated and undoable.
            return new List<MenuCommand>(base.GetCommands())
            {
                new MenuCommand("NewAreaCondition", o =>
                {
                    var addMember = new AreaCondition();
                    AddMember(addMember);
                }),

                new MenuCommand("NewThresholdCondition",o =>
                    {
                        var addMember = new ThresholdCondition();
                        AddMember(addMember);
                    }),
                new MenuCommand("SwitchEnabeld", o=>Enabled = (bool)o, true, true, Enabled)
            }.ToArray();
        }

        /// <summary>
        /// Is raised after ScopeViewState has been changed.
        /// </summary>
        protected override void OnProjectStateChanged()
        {
            // Membership is re-evaluated only when the state compares at or above Connected.
            if (ScopeState >= ScopeViewState.Connected)
            {
                foreach (Condition cond in Conditions)
                {
                    updateConnectedCondition(cond);
                }
            }
        }
        /// <summary>
        /// Is raised after a Member has been added.
        /// </summary>
        /// <param name="Added">Added Element</param>
        protected override void OnMemberAdded(MeasurementMemberBase Added)
        {
            base.OnMemberAdded(Added);
            Condition condition = Added as Condition;
            if (condition != null)
            {
                // Every added condition is tracked. Here only Enabled decides initial membership;
                // the channel and offline test is applied the next time updateConnectedCondition
                // runs for it.
                Conditions.Add(condition);
                if (condition.Enabled && !ConnectedConditions.Contains(condition))
                {
                    ConnectedConditions.Add(condition);
                }
                // Both events lead to the same re-evaluation, so toggling a condition or changing
                // its channel updates ConnectedConditions immediately.
                condition.EnabledChanged += Condition_ConnectionElementChanged;
                condition.ClientChannelChanged += Condition_ConnectionElementChanged;
            }
        }
        /// <summary>
        /// Is raised after a Member has been removed.
        /// </summary>
        /// <param name="Removed">Removed Element</param>
        protected override void OnMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnMemberRemoved(Removed);
            Condition condition = Removed as Condition;
            if (condition != null)
            {
                Conditions.Remove(condition);
                if (ConnectedConditions.Contains(condition))
                {
                    ConnectedConditions.Remove(condition);
                }
                // Handlers are detached so that a removed condition no longer changes this style's
                // lists.
                condition.EnabledChanged -= Condition_ConnectionElementChanged;
                condition.ClientChannelChanged -= Condition_ConnectionElementChanged;
            }
        }

        private void Condition_ConnectionElementChanged(object sender, EventArgs e)
        {
            Condition condition = sender as Condition;
            if (condition != null)
            {
                updateConnectedCondition(condition);
            }
        }

        /// <summary>
        /// LinestateFromColor(DisplayColor), kept current by _SetCopy and OnDisplayColorChanged.
        /// </summary>
        Linestate currentLinestateFromColor;

        internal void SetLineStates(ValuePicker valuepicker, LineStateSettings lineStates)
        {
            // Exceptions from condition evaluation are passed to Errorhandler instead of escaping
            // to the caller.
            try
            {
                // When the conditions do not hold, lineStates is left unchanged.
                if (ValueInRange(valuepicker))
                {
                    _SetLineStates_InsideRange(lineStates);
                }
            }
            catch (Exception e)
            {
                Errorhandler(e);
            }
        }
        internal void SetLineStates(double value, LineStateSettings lineStates)
        {
            try
            {
                if (ValueInRange(value))
                {
                    _SetLineStates_InsideRange(lineStates);
                }
            }
            catch (Exception e)
            {
                Errorhandler(e);
            }
        }

        private void _SetLineStates_InsideRange(LineStateSettings lineStates)
        {
            var tmp = Linestate;
            // Only a state that is exactly Colored is replaced by the cached colour encoding.
            // Combined states such as Colored with Bold are used as they are.
            if (Linestate == Scope.API.Linestate.Colored)
            {
                tmp = currentLinestateFromColor;
            }
            // Each target chosen by an ApplyTo bit is merged independently, so a style can affect
            // line, mark and fill at once.
            if ((ApplyTo & Scope.API.Linestate.ApplyToLine) != 0)
            {
                lineStates.LineState = CombineLinestate(lineStates.LineState, tmp);
            }
            if ((ApplyTo & Scope.API.Linestate.ApplyToMark) != 0)
            {
                lineStates.MarkState = CombineLinestate(lineStates.MarkState, tmp);
            }
            if ((ApplyTo & Scope.API.Linestate.ApplyToFillArea) != 0)
            {
                lineStates.FillState = CombineLinestate(lineStates.FillState, tmp);
            }
        }
        #endregion
    }
}
