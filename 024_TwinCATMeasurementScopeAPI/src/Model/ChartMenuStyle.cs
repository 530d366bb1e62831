/*
 * Holds the display settings of a chart's menu area: whether the tool strip and time strip are
 * shown, button and font sizes, which buttons and time labels are enabled, and an index-navigation
 * flag. Every public setter takes one path. It skips an unchanged value, asks the matching
 * Validating event whether to go on, and raises the changing notification. It then writes the
 * field, raises the Changed event and the property-changed notification, and appends an undo
 * command whose delegates replay that same notify-write-notify sequence. _SetCopy bypasses this
 * path and writes fields directly; the constructor uses it to load user settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Model;

#pragma warning disable S125
/// <summary>
/// Only VisibleToolStrip and VisibleTimeStrip are marked Browsable(true) in this class; the others
/// carry display resources but are hidden from the property grid.
/// </summary>
public class ChartMenuStyle : ScopeMemberBase
{
    #region Fields
    /// <summary>
    /// Backing fields are written by the setters, by the undo and redo delegates and by _SetCopy;
    /// only the setters and delegates raise notifications.
    /// </summary>
    private bool _VisibleToolStrip;
    private Size _ButtonSize;
    private float _ToolStripFontSize;
    private ButtonsEnabled _EnabledButtons;
    /// <summary>
    /// Unlike the other fields, this one gets no default in the constructor, so it starts as false
    /// unless _SetCopy copies a value in.
    /// </summary>
    private bool _indexNavigation;
    private bool _VisibleTimeStrip;
    private bool _UseLongTimeFormat;
    private TimesEnabled _EnabledTimeLabels;
    private float _TimeStripFontSize;
    #endregion

    #region Ctor
    /// <summary>
    /// Applies built-in defaults first and then, when ScopeProjectBase.UseUserSettings is set,
    /// overwrites them from the stored user settings. The defaults therefore survive only when user
    /// settings are off.
    /// </summary>
    public ChartMenuStyle()
    {
        ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.RootOnly;
        _VisibleToolStrip = true;
        // Both strip font sizes below start at the same 8.25, so a change to one default does not
        // follow the other.
        _ButtonSize = new Size(16, 16);
        _ToolStripFontSize = 8.25f;
        _EnabledButtons = ButtonsEnabled.All;
        _VisibleTimeStrip = true;
        _UseLongTimeFormat = true;
        _EnabledTimeLabels = TimesEnabled.All;
        _TimeStripFontSize = 8.25f;
        Suffix = ".svstyle";
        Name = Properties.Resource.ChartMenuStyle_ChartMenuStyle_Chartmenu_Style;
        if (ScopeProjectBase.UseUserSettings)
        {
            // _SetCopy is virtual, so for a derived type its override also runs here, before the
            // derived constructor body executes.
            _SetCopy(ScopeUserSettings.Instance.ChartMenuStyle);
        }
        // Assigned after the copy, so whatever the copy touched, every instance built here ends up
        // not file based with an empty FilePath.
        IsFileBased = false;
        FilePath = string.Empty;
    }

    /// <summary>
    /// All copying is left to the base constructor; this body sets no field of its own.
    /// </summary>
    public ChartMenuStyle(ChartMenuStyle style)
        : base(style)
    {
        // NOP
    }

    #endregion

    #region Properties

    /// <summary>
    /// RefreshProperties.All makes a property grid re-query every property after this one changes,
    /// so browsability changed by UpdatePropertyAttributes can show up.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false), Browsable(true)]
    #region DisplayAttributes
    [ResourceDisplayName("ChartMenuStyle.ToolBar")]
    [ResourceDescription("ChartMenuStyle.ToolBar")]
    [ResourceCategory("Behaviour")]
    #endregion
    public bool VisibleToolStrip
    {
        get => _VisibleToolStrip;
        set
        {
            // An equal value returns at once: no validation, no events and no undo entry.
            if (_VisibleToolStrip != value)
            {
                // The description puts the new value first and the current one second, so hiding a
                // visible strip gives "<False->True>". The command is built before validation and
                // dropped if validation cancels.
                var undoCmd = new MeasurementCommand(string.Format("{0}.VisibleToolStrip <{1}->{2}>", Title, value, _VisibleToolStrip), Namespace);
                // If a Validating handler sets Cancel, the field, the notifications and the undo
                // history all stay untouched.
                if (OnVisibleToolStripValidating(value))
                {
                    // PreValue and SetValue are stored as objects; the delegates unbox them with a
                    // cast to bool, which needs exactly that stored type.
                    undoCmd.PreValue = _VisibleToolStrip;
                    undoCmd.SetValue = value;
                    // Undo and redo run the same changing, write, changed sequence as a direct
                    // set, but they skip validation and append no new command, so listeners see
                    // the same notifications on replay.
                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeVisibleToolStripChanged();
                        _VisibleToolStrip = (bool)preVal;
                        OnVisibleToolStripChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeVisibleToolStripChanged();
                        _VisibleToolStrip = (bool)setVal;
                        OnVisibleToolStripChanged();
                    };
                    // Changing is raised before the write and Changed after it, so handlers of the
                    // first still read the old value.
                    OnBeforeVisibleToolStripChanged();
                    _VisibleToolStrip = value;
                    OnVisibleToolStripChanged();
                    // The command is appended only after the value is applied and announced.
                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    /// <summary>
    /// All handlers receive the same ValidatingEventArgs, so the result is whatever Cancel holds
    /// after the last handler runs. With no handlers the change is allowed.
    /// </summary>
    protected internal virtual bool OnVisibleToolStripValidating(bool value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        VisibleToolStripValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;

    }
    public event EventHandler<ValidatingEventArgs>? VisibleToolStripValidating;

    /// <summary>
    /// Called before every write, including undo and redo; an override that skips base loses the
    /// property-changing notification.
    /// </summary>
    protected internal virtual void OnBeforeVisibleToolStripChanged()
    {
        RaisePropertyChanging(nameof(VisibleToolStrip));
    }
    public event EventHandler? VisibleToolStripChanged;

    /// <summary>
    /// The typed Changed event fires before the generic property-changed notification, so its
    /// handlers run first.
    /// </summary>
    protected internal virtual void OnVisibleToolStripChanged()
    {
        VisibleToolStripChanged?.Invoke(this, EventArgs.Empty);

        RaisePropertyChanged(nameof(VisibleToolStrip), true);
    }

    /// <summary>
    /// Same undo-aware set path as VisibleToolStrip. It is hidden from the grid even though it has
    /// Tool Bar display resources.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false), Browsable(false)]
    #region DisplayAttributes
    [ResourceDisplayName("ChartMenuStyle.ButtonSize")]
    [ResourceDescription("ChartMenuStyle.ButtonSize")]
    [ResourceCategory("Tool Bar")]
    #endregion
    public Size ButtonSize
    {
        get => _ButtonSize;
        set
        {
            // Size compares width and height, so assigning a new but equal Size does nothing.
            if (_ButtonSize != value)
            {
                var undoCmd = new MeasurementCommand(string.Format("{0}.ButtonSize <{1}->{2}>", Title, value, _ButtonSize), Namespace);

                if (OnButtonSizeValidating(value))
                {
                    undoCmd.PreValue = _ButtonSize;
                    undoCmd.SetValue = value;
                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeButtonSizeChanged();
                        _ButtonSize = (Size)preVal;
                        OnButtonSizeChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeButtonSizeChanged();
                        _ButtonSize = (Size)setVal;
                        OnButtonSizeChanged();
                    };
                    OnBeforeButtonSizeChanged();
                    _ButtonSize = value;
                    OnButtonSizeChanged();
                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    /// <summary>
    /// Cancelling here keeps the previous size; the proposed Size is passed boxed in the event
    /// args.
    /// </summary>
    protected internal virtual bool OnButtonSizeValidating(Size value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        ButtonSizeValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;

    }
    public event EventHandler<ValidatingEventArgs>? ButtonSizeValidating;

    protected internal virtual void OnBeforeButtonSizeChanged()
    {
        RaisePropertyChanging(nameof(ButtonSize));
    }
    public event EventHandler? ButtonSizeChanged;

    protected internal virtual void OnButtonSizeChanged()
    {
        ButtonSizeChanged?.Invoke(this, EventArgs.Empty);

        RaisePropertyChanged(nameof(ButtonSize), true);
    }

    /// <summary>
    /// Uses exact float comparison, so 8.25 and 8.250001 count as different values and each
    /// produces its own undo entry.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false), Browsable(false)]
    #region DisplayAttributes
    [ResourceDisplayName("ChartMenuStyle.ToolStripFontSize")]
    [ResourceDescription("ChartMenuStyle.ToolStripFontSize")]
    [ResourceCategory("Tool Bar")]
    #endregion
    public float ToolStripFontSize
    {
        get => _ToolStripFontSize;
        set
        {
            if (_ToolStripFontSize != value)
            {
                // The interpolated description keeps the same new-then-old order as the
                // string.Format versions.
                var undoCmd = new MeasurementCommand(
                    $"{Title}.ToolStripFontSize <{value}->{_ToolStripFontSize}>",
                    Namespace
                );

                if (OnToolStripFontSizeValidating(value))
                {
                    undoCmd.PreValue = _ToolStripFontSize;
                    undoCmd.SetValue = value;

                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeToolStripFontSizeChanged();
                        _ToolStripFontSize = (float)preVal;
                        OnToolStripFontSizeChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeToolStripFontSizeChanged();
                        _ToolStripFontSize = (float)setVal;
                        OnToolStripFontSizeChanged();
                    };

                    OnBeforeToolStripFontSizeChanged();
                    _ToolStripFontSize = value;
                    OnToolStripFontSizeChanged();

                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    /// <summary>
    /// Same cancel rule as the other Validating hooks: any handler leaving Cancel true rejects the
    /// new size.
    /// </summary>
    protected internal virtual bool OnToolStripFontSizeValidating(float value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        ToolStripFontSizeValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;

    }
    public event EventHandler<ValidatingEventArgs>? ToolStripFontSizeValidating;

    protected internal virtual void OnBeforeToolStripFontSizeChanged()
    {
        RaisePropertyChanging(nameof(ToolStripFontSize));
    }
    public event EventHandler? ToolStripFontSizeChanged;

    protected internal virtual void OnToolStripFontSizeChanged()
    {
        ToolStripFontSizeChanged?.Invoke(this, EventArgs.Empty);

        RaisePropertyChanged(nameof(ToolStripFontSize), true);
    }

    /// <summary>
    /// Both OnEnabledButtonsValidating and OnEnabledButtonsChanged are virtual, so a derived type
    /// can redirect or react to a set of this property.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false), Browsable(false)]
    #region DisplayAttributes
    [ResourceDisplayName("ChartMenuStyle.EnabledButtons")]
    [ResourceDescription("ChartMenuStyle.EnabledButtons")]
    [ResourceCategory("Tool Bar")]
    #endregion
    public ButtonsEnabled EnabledButtons
    {
        get => _EnabledButtons;
        set
        {
            if (_EnabledButtons != value)
            {
                var undoCmd = new MeasurementCommand(string.Format("{0}.EnabledButtons <{1}->{2}>", Title, value, _EnabledButtons), Namespace);

                if (OnEnabledButtonsValidating(value))
                {
                    undoCmd.PreValue = _EnabledButtons;
                    undoCmd.SetValue = value;
                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeEnabledButtonsChanged();
                        _EnabledButtons = (ButtonsEnabled)preVal;
                        OnEnabledButtonsChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeEnabledButtonsChanged();
                        _EnabledButtons = (ButtonsEnabled)setVal;
                        OnEnabledButtonsChanged();
                    };
                    OnBeforeEnabledButtonsChanged();
                    _EnabledButtons = value;
                    OnEnabledButtonsChanged();
                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    /// <summary>
    /// An override can reject a value by returning false without ever raising this event.
    /// </summary>
    protected internal virtual bool OnEnabledButtonsValidating(ButtonsEnabled value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        EnabledButtonsValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;

    }
    public event EventHandler<ValidatingEventArgs>? EnabledButtonsValidating;

    /// <summary>
    /// Runs before each write of the button set, including undo and redo.
    /// </summary>
    protected internal virtual void OnBeforeEnabledButtonsChanged()
    {
        RaisePropertyChanging(nameof(EnabledButtons));
    }
    public event EventHandler? EnabledButtonsChanged;

    protected internal virtual void OnEnabledButtonsChanged()
    {
        EnabledButtonsChanged?.Invoke(this, EventArgs.Empty);

        RaisePropertyChanged(nameof(EnabledButtons), true);
    }

    /// <summary>
    /// Uses the plain Category attribute instead of the resource attributes and is hidden from
    /// browsing. Its value drives UpdatePropertyAttributes.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Misc")]
    [Browsable(false)]
    public bool IndexNavigation
    {
        get => _indexNavigation;
        set
        {
            if (_indexNavigation != value)
            {
                var undoCmd = new MeasurementCommand(string.Format("{0}.IndexNavigation <{1}->{2}>", Title, value, _indexNavigation), Namespace);
                if (OnIndexNavigationValidating(value))
                {
                    undoCmd.PreValue = _indexNavigation;
                    undoCmd.SetValue = value;
                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeIndexNavigationChanged();
                        _indexNavigation = (bool)preVal;
                        OnIndexNavigationChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeIndexNavigationChanged();
                        _indexNavigation = (bool)setVal;
                        OnIndexNavigationChanged();
                    };
                    OnBeforeIndexNavigationChanged();
                    _indexNavigation = value;
                    OnIndexNavigationChanged();
                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    protected internal virtual bool OnIndexNavigationValidating(bool value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        // Cancel is reset to false before the handlers run, so the result depends only on them.
        myEventArgs.Cancel = false;
        IndexNavigationValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;
    }
    public event EventHandler<ValidatingEventArgs>? IndexNavigationValidating;

    protected internal virtual void OnBeforeIndexNavigationChanged()
    {
        RaisePropertyChanging(nameof(IndexNavigation));
    }
    public event EventHandler? IndexNavigationChanged;

    protected internal virtual void OnIndexNavigationChanged()
    {
        IndexNavigationChanged?.Invoke(this, EventArgs.Empty);
        RaisePropertyChanged(nameof(IndexNavigation), true);
    }

    /// <summary>
    /// Shown under Behaviour with Visible(true); UpdatePropertyAttributes hides it from browsing
    /// again while IndexNavigation is true.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false), Browsable(true)]
    #region Display
    [ResourceDisplayName("ChartMenuStyle.TimeBar")]
    [ResourceDescription("ChartMenuStyle.TimeBar")]
    [ResourceCategory("Behaviour")]
    #endregion
    [Visible(true)]
    public bool VisibleTimeStrip
    {
        get => _VisibleTimeStrip;
        set
        {
            if (_VisibleTimeStrip != value)
            {
                var undoCmd = new MeasurementCommand(string.Format("{0}.VisibleTimeStrip <{1}->{2}>", Title, value, _VisibleTimeStrip), Namespace);
                if (OnVisibleTimeStripValidating(value))
                {
                    undoCmd.PreValue = _VisibleTimeStrip;
                    undoCmd.SetValue = value;
                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeVisibleTimeStripChanged();
                        _VisibleTimeStrip = (bool)preVal;
                        OnVisibleTimeStripChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeVisibleTimeStripChanged();
                        _VisibleTimeStrip = (bool)setVal;
                        OnVisibleTimeStripChanged();
                    };
                    OnBeforeVisibleTimeStripChanged();
                    _VisibleTimeStrip = value;
                    OnVisibleTimeStripChanged();
                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    /// <summary>
    /// Returning false keeps the time strip in its current visibility and records nothing.
    /// </summary>
    protected internal virtual bool OnVisibleTimeStripValidating(bool value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        VisibleTimeStripValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;
    }
    public event EventHandler<ValidatingEventArgs>? VisibleTimeStripValidating;

    protected internal virtual void OnBeforeVisibleTimeStripChanged()
    {
        RaisePropertyChanging(nameof(VisibleTimeStrip));
    }
    public event EventHandler? VisibleTimeStripChanged;

    protected internal virtual void OnVisibleTimeStripChanged()
    {
        VisibleTimeStripChanged?.Invoke(this, EventArgs.Empty);
        RaisePropertyChanged(nameof(VisibleTimeStrip), true);
    }

    /// <summary>
    /// A Time Bar setting, hidden from the grid, on the same validate, notify and undo path.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false), Browsable(false)]
    #region DisplayAttributes
    [ResourceDisplayName("ChartMenuStyle.UseLongTimeFormat")]
    [ResourceDescription("ChartMenuStyle.UseLongTimeFormat")]
    [ResourceCategory("Time Bar")]
    #endregion
    public bool UseLongTimeFormat
    {
        get => _UseLongTimeFormat;
        set
        {
            if (_UseLongTimeFormat != value)
            {
                var undoCmd = new MeasurementCommand(string.Format("{0}.UseLongTimeFormat <{1}->{2}>", Title, value, _UseLongTimeFormat), Namespace);
                if (OnUseLongTimeFormatValidating(value))
                {
                    undoCmd.PreValue = _UseLongTimeFormat;
                    undoCmd.SetValue = value;
                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeUseLongTimeFormatChanged();
                        _UseLongTimeFormat = (bool)preVal;
                        OnUseLongTimeFormatChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeUseLongTimeFormatChanged();
                        _UseLongTimeFormat = (bool)setVal;
                        OnUseLongTimeFormatChanged();
                    };
                    OnBeforeUseLongTimeFormatChanged();
                    _UseLongTimeFormat = value;
                    OnUseLongTimeFormatChanged();
                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    /// <summary>
    /// Any handler can keep the current time format by setting Cancel.
    /// </summary>
    protected internal virtual bool OnUseLongTimeFormatValidating(bool value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        UseLongTimeFormatValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;
    }
    public event EventHandler<ValidatingEventArgs>? UseLongTimeFormatValidating;

    protected internal virtual void OnBeforeUseLongTimeFormatChanged()
    {
        RaisePropertyChanging(nameof(UseLongTimeFormat));
    }
    public event EventHandler? UseLongTimeFormatChanged;

    protected internal virtual void OnUseLongTimeFormatChanged()
    {
        UseLongTimeFormatChanged?.Invoke(this, EventArgs.Empty);
        RaisePropertyChanged(nameof(UseLongTimeFormat), true);
    }

    /// <summary>
    /// A Time Bar set of enabled labels; its undo delegates cast back to TimesEnabled.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false), Browsable(false)]
    #region DisplayAttributes
    [ResourceDisplayName("ChartMenuStyle.EnabledTimeLabels")]
    [ResourceDescription("ChartMenuStyle.EnabledTimeLabels")]
    [ResourceCategory("Time Bar")]
    #endregion
    public TimesEnabled EnabledTimeLabels
    {
        get => _EnabledTimeLabels;
        set
        {
            if (_EnabledTimeLabels != value)
            {
                var undoCmd = new MeasurementCommand(string.Format("{0}.EnabledTimeLabels <{1}->{2}>", Title, value, _EnabledTimeLabels), Namespace);

                if (OnEnabledTimeLabelsValidating(value))
                {
                    undoCmd.PreValue = _EnabledTimeLabels;
                    undoCmd.SetValue = value;
                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeEnabledTimeLabelsChanged();
                        _EnabledTimeLabels = (TimesEnabled)preVal;
                        OnEnabledTimeLabelsChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeEnabledTimeLabelsChanged();
                        _EnabledTimeLabels = (TimesEnabled)setVal;
                        OnEnabledTimeLabelsChanged();
                    };
                    OnBeforeEnabledTimeLabelsChanged();
                    _EnabledTimeLabels = value;
                    OnEnabledTimeLabelsChanged();
                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    /// <summary>
    /// The proposed label set is boxed into the event args; cancelling keeps the current set.
    /// </summary>
    protected internal virtual bool OnEnabledTimeLabelsValidating(TimesEnabled value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        EnabledTimeLabelsValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;
    }

    public event EventHandler<ValidatingEventArgs>? EnabledTimeLabelsValidating;

    protected internal virtual void OnBeforeEnabledTimeLabelsChanged()
    {
        RaisePropertyChanging(nameof(EnabledTimeLabels));
    }
    public event EventHandler? EnabledTimeLabelsChanged;

    protected internal virtual void OnEnabledTimeLabelsChanged()
    {
        EnabledTimeLabelsChanged?.Invoke(this, EventArgs.Empty);
        RaisePropertyChanged(nameof(EnabledTimeLabels), true);
    }

    /// <summary>
    /// Like ToolStripFontSize, it is compared by exact float equality before any undo entry is
    /// made.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(false), Browsable(false)]
    #region DisplayAttributes
    [ResourceDisplayName("ChartMenuStyle.TimeStripFontSize")]
    [ResourceDescription("ChartMenuStyle.TimeStripFontSize")]
    [ResourceCategory("Time Bar")]
    #endregion
    public float TimeStripFontSize
    {
        get => _TimeStripFontSize;
        set
        {
            if (_TimeStripFontSize != value)
            {
                var undoCmd = new MeasurementCommand(
                    $"{Title}.TimeStripFontSize <{value}->{_TimeStripFontSize}>",
                    Namespace
                );

                if (OnTimeStripFontSizeValidating(value))
                {
                    undoCmd.PreValue = _TimeStripFontSize;
                    undoCmd.SetValue = value;

                    undoCmd.UndoAction = delegate (object? preVal)
                    {
                        OnBeforeTimeStripFontSizeChanged();
                        _TimeStripFontSize = (float)preVal;
                        OnTimeStripFontSizeChanged();
                    };
                    undoCmd.RedoAction = delegate (object? setVal)
                    {
                        OnBeforeTimeStripFontSizeChanged();
                        _TimeStripFontSize = (float)setVal;
                        OnTimeStripFontSizeChanged();
                    };

                    OnBeforeTimeStripFontSizeChanged();
                    _TimeStripFontSize = value;
                    OnTimeStripFontSizeChanged();

                    UndoRedoManager.Instance.Append(undoCmd);
                }
            }
        }
    }

    protected internal virtual bool OnTimeStripFontSizeValidating(float value)
    {
        var myEventArgs = new ValidatingEventArgs(value);
        TimeStripFontSizeValidating?.Invoke(this, myEventArgs);
        return !myEventArgs.Cancel;

    }
    public event EventHandler<ValidatingEventArgs>? TimeStripFontSizeValidating;

    /// <summary>
    /// Called before every write of the time strip font size, including undo and redo.
    /// </summary>
    protected internal virtual void OnBeforeTimeStripFontSizeChanged()
    {
        RaisePropertyChanging(nameof(TimeStripFontSize));
    }
    public event EventHandler? TimeStripFontSizeChanged;

    /// <summary>
    /// Raises the typed event first and then the generic property-changed notification.
    /// </summary>
    protected internal virtual void OnTimeStripFontSizeChanged()
    {
        TimeStripFontSizeChanged?.Invoke(this, EventArgs.Empty);

        RaisePropertyChanged(nameof(TimeStripFontSize), true);
    }

    #endregion

    #region Methods...
    /// <summary>
    /// Copies every field straight from another ChartMenuStyle, after the base class copies its own
    /// members, bypassing validation, events and undo. If org is some other MeasurementMemberBase,
    /// only the base copy happens.
    /// </summary>
    protected override void _SetCopy(MeasurementMemberBase org)
    {
        base._SetCopy(org);
        if (org is ChartMenuStyle)
        {
            var chartMenuStyle = org as ChartMenuStyle;
            _VisibleToolStrip = chartMenuStyle.VisibleToolStrip;
            _ButtonSize = chartMenuStyle.ButtonSize;
            _ToolStripFontSize = chartMenuStyle.ToolStripFontSize;
            _EnabledButtons = chartMenuStyle.EnabledButtons;
            _VisibleTimeStrip = chartMenuStyle.VisibleTimeStrip;
            _UseLongTimeFormat = chartMenuStyle.UseLongTimeFormat;
            _EnabledTimeLabels = chartMenuStyle.EnabledTimeLabels;
            _TimeStripFontSize = chartMenuStyle.TimeStripFontSize;
            // IndexNavigation is copied too, although the constructor gives it no default.
            _indexNavigation = chartMenuStyle.IndexNavigation;
        }
    }
    /// <summary>
    /// Calls the base update first and then turns browsability off. Only the true case of
    /// IndexNavigation is handled here, and DisplayColor is hidden for every instance.
    /// </summary>
    public override void UpdatePropertyAttributes()
    {
        base.UpdatePropertyAttributes();
        if (IndexNavigation)
        {
            SetBrowsable(false, nameof(VisibleTimeStrip));
        }
        SetBrowsable(false, nameof(DisplayColor));
    }
    #endregion
}
#pragma warning restore S125
