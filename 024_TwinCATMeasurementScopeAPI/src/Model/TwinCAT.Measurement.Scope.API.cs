/*
 * Defines a trigger set that fires on a fixed interval, held in ticks. Setting Interval runs
 * validation, which requires a positive value, a successful disconnect and no cancel from
 * subscribers. It then applies the value with change notifications and records an undoable command
 * whose undo and redo actions repeat the same notify-assign-notify order. BindToGroup registers
 * the trigger with a client trigger group over ClientChannel and keeps the returned handles for
 * reattaching.
 */
using System;
using System.ComponentModel;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Scope2.ScopeClient;


namespace TwinCAT.Measurement.Scope.API.Model;

public class TimeTriggerSet : ServerTriggerSet
{
	/// <summary>
	/// Interval in ticks; the default constructor sets 60 s, that is 60 × 10,000,000 = 600,000,000
	/// ticks.
	/// </summary>
	private long _Interval;

	internal TwinCAT.Scope2.ScopeClient.ClientChannel? ClientChannel { get; set; }

	[RefreshProperties(RefreshProperties.All)]
	[ReadOnly(false)]
	[Browsable(true)]
	[DisplayName("Interval")]
	[Category("Common")]
	[Description("Interval [dd:HH:mm:ss]")]
	[TypeConverter(typeof(TimeSpanConverter2))]
	public long Interval
	{
		get
		{
			return _Interval;
		}
		set
		{
			if (_Interval != value)
			{
				// The command is built before validation but appended only if validation passes,
				// so a rejected value changes neither state nor undo history.
				MeasurementCommand undoModel = new MeasurementCommand($"{Title}.Interval <{value}->{_Interval}>", base.Namespace);
				if (OnIntervalValidating(value))
				{
					undoModel.PreValue = _Interval;
					undoModel.SetValue = value;
					undoModel.UndoAction = delegate(object preVal)
					{
						OnBeforeIntervalChanged();
						_Interval = (long)preVal;
						OnIntervalChanged();
					};
					undoModel.RedoAction = delegate(object setVal)
					{
						OnBeforeIntervalChanged();
						_Interval = (long)setVal;
						OnIntervalChanged();
					};
					OnBeforeIntervalChanged();
					_Interval = value;
					OnIntervalChanged();
					UndoRedoManager.Instance.Append(undoModel);
				}
			}
		}
	}

	public event EventHandler<ValidatingEventArgs>? IntervalValidating;

	protected internal virtual bool OnIntervalValidating(long value)
	{
		// Zero or negative intervals are rejected before any disconnect is attempted.
		if (value <= 0L)
		{
			return false;
		}
		if (!TryDisconnect())
		{
			return false;
		}
		ValidatingEventArgs e = new ValidatingEventArgs(value);
		this.IntervalValidating?.Invoke(this, e);
		return !e.Cancel;
	}

	protected internal virtual void OnBeforeIntervalChanged()
	{
		RaisePropertyChanging("Interval");
	}

	public event EventHandler? IntervalChanged;

	protected internal virtual void OnIntervalChanged()
	{
		this.IntervalChanged?.Invoke(this, EventArgs.Empty);
		RaisePropertyChanged("Interval", true);
	}

	public TimeTriggerSet()
	{
		_Interval = 60L * TimeSpan.TicksPerSecond;
		base.Name = "Time Trigger Set";
	}

	public TimeTriggerSet(TimeTriggerSet org)
		: base(org)
	{
	}

	public override void BindToGroup(TwinCAT.Scope2.ScopeClient.IClientTriggerGroup TriggerGroup, bool reattach = false)
	{
		try
		{
			if (Enabled)
			{
				if (ClientChannel != null)
				{
					if (!reattach)
					{
						// A first bind passes uint.MaxValue for both handles, while a reattach
						// passes the handles stored by the previous bind.
						ClientTriggerSet = TriggerGroup.AddTimeTriggerSet(ClientChannel, (TwinCAT.Scope2.Communications.TriggerCombineOptions)CombineOption, Interval, uint.MaxValue, uint.MaxValue);
					}
					else
					{
						ClientTriggerSet = TriggerGroup.AddTimeTriggerSet(ClientChannel, (TwinCAT.Scope2.Communications.TriggerCombineOptions)CombineOption, Interval, ClientTriggerHandle, GroupHandle);
					}
					ClientTriggerHandle = ClientTriggerSet.Handle;
					GroupHandle = ClientTriggerSet.GroupHandle;
				}
				else
				{
					// Without a channel the trigger cannot be registered, so it is switched off
					// instead.
					Enabled = false;
				}
			}
		}
		catch (Exception ex)
		{
			Errorhandler(ex);
		}
	}

	protected override void _SetCopy(MeasurementMemberBase org)
	{
		base._SetCopy(org);
		if (org is TimeTriggerSet others)
		{
			_Interval = others.Interval;
		}
	}

	internal override void Validate()
	{
	}

	public override void UpdatePropertyAttributes()
	{
		base.UpdatePropertyAttributes();
		// Interval becomes read-only whenever the scope cannot be disconnected, since validation
		// needs that disconnect.
		SetReadOnly(!ScopeState.IsDisconnectable(), "Interval");
	}
}
