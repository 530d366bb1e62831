/*
 * Adds a ShowPanningMode flag to the chart menu style and keeps it in step with the
 * PanningXYZChart bit of EnabledButtons. Changing ShowPanningMode runs the usual validate, notify
 * and undo path and then rewrites EnabledButtons to set or clear that bit. Outside XML reading, an
 * EnabledButtons value whose bit disagrees is swapped for a corrected one. While onReadXML is set,
 * the bit read in decides ShowPanningMode instead.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Model;

public class ChartMenuXYZStyle : ChartMenuStyle
{
    #region Variables
private bool _ShowPanningMode;
#endregion
#region Constructors
public ChartMenuXYZStyle()
{
}

public ChartMenuXYZStyle(ChartMenuXYZStyle chartMenuXYZStyle)
: base(chartMenuXYZStyle)
{
// NOP
}
#endregion
#region Properties
[RefreshProperties(RefreshProperties.All)]
[ReadOnly(false), Browsable(true)]
[Visible(true)]
#region DisplayAttributes
[ResourceDisplayName("ChartMenuXYZStyle.ShowPanningMode")]
[ResourceDescription("ChartMenuXYZStyle.ShowPanningMode")]
[ResourceCategory("Tool Bar")]
[XmlIgnore]
#endregion
public bool ShowPanningMode
{
get => _ShowPanningMode;
set
{
if (ShowPanningMode != value)
{
var undoCmd = new MeasurementCommand(string.Format("{0}.ShowPanningMode <{1}->{2}>", Title, value, ShowPanningMode), Namespace);
if(OnShowPanningModeValidating(value))
{
undoCmd.PreValue = ShowPanningMode;
undoCmd.SetValue = value;
undoCmd.UndoAction = delegate(object? preVal)
{
OnBeforeShowPanningModeChanged();
_ShowPanningMode = (bool)preVal;
OnShowPanningModeChanged();
};
undoCmd.RedoAction = delegate(object? setVal)
{
OnBeforeShowPanningModeChanged();
_ShowPanningMode = (bool)setVal;
OnShowPanningModeChanged();
};
OnBeforeShowPanningModeChanged();
_ShowPanningMode = value;
OnShowPanningModeChanged();
UndoRedoManager.Instance.Append(undoCmd);
}
}
}
}
protected internal virtual bool OnShowPanningModeValidating(bool value)
{
var myEventArgs = new ValidatingEventArgs(value);
ShowPanningModeValidating?.Invoke(this, myEventArgs);
return !myEventArgs.Cancel;
}
public event EventHandler<ValidatingEventArgs>? ShowPanningModeValidating;
protected internal virtual void OnBeforeShowPanningModeChanged()
{
RaisePropertyChanging(nameof( ShowPanningMode));
}
public event EventHandler? ShowPanningModeChanged;
protected internal virtual void OnShowPanningModeChanged()
{
ShowPanningModeChanged?.Invoke(this, EventArgs.Empty);
RaisePropertyChanged( nameof( ShowPanningMode), true);
// Runs after the notifications and assigns EnabledButtons through its setter, so a bit that really
// changes gets its own validation, events and undo entry.
_UpdateShowPanningMode();
}


void _UpdateShowPanningMode()
{
EnabledButtons = _UpdateShowPanningMode(EnabledButtons);
}

private ButtonsEnabled _UpdateShowPanningMode(ButtonsEnabled buttons)
{
// With ShowPanningMode true and the bit absent, OR adds it; with false, AND with the complement
// clears it. Every other bit is kept.
if (ShowPanningMode)
buttons |= ButtonsEnabled.PanningXYZChart;
else
buttons &= ~ButtonsEnabled.PanningXYZChart;
return buttons;
}

protected internal override bool OnEnabledButtonsValidating(ButtonsEnabled value)
{
// Suppose ShowPanningMode is false and the value has the bit set. The corrected value is assigned
// instead, that nested set passes this check, and returning false cancels the original set.
if (!onReadXML)
{
var bu = _UpdateShowPanningMode(value);
if (bu != value)
{
EnabledButtons = bu;
return false;
}
}
return base.OnEnabledButtonsValidating(value);
}
protected internal override void OnEnabledButtonsChanged()
{
base.OnEnabledButtonsChanged();
if (onReadXML)
{
// Setting ShowPanningMode here calls _UpdateShowPanningMode, which assigns the same EnabledButtons
// again; the equality check turns that into a no-op.
ShowPanningMode = (EnabledButtons & ButtonsEnabled.PanningXYZChart) == ButtonsEnabled.PanningXYZChart;
}
}
#endregion
#region Methods...
protected override void _SetCopy(MeasurementMemberBase org)
{
base._SetCopy( org);
// Derives ShowPanningMode from the copied buttons through its setter, so unlike the base copy this
// step raises events and may record undo.
ShowPanningMode = (EnabledButtons & ButtonsEnabled.PanningXYZChart) == ButtonsEnabled.PanningXYZChart;
}
#endregion
}
