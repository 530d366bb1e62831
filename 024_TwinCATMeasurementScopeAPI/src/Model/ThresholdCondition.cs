/*
 * A condition that compares values with a threshold using a chosen operator. Changes to Threshold
 * and Operator pass through validation events, are applied between changing and changed
 * notifications, and are recorded as undo/redo commands. CalculateInternalLimits maps the
 * threshold back through the reference interpreter's offset and scale, switching the operator when
 * the scale is negative, and CompareInternal then compares each value with these internal limits.
 * The icon reflects the operator's direction and whether the condition is enabled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using System.Runtime.CompilerServices;
using TwinCAT.Measurement.Scope.API.Properties;
using System.Drawing;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.API.Model
{
	public class ThresholdCondition : Condition
	{
		/// <summary>
		/// Threshold and operator after the reference interpreter's offset and scale are undone;
		/// CompareInternal uses only these two, while _Threshold and _Operator hold the entered
		/// values.
		/// </summary>
		private double InternalThreshold;
		private CompareOperators InternalOperator;
		private double _Threshold;
		private CompareOperators _Operator;

		public ThresholdCondition()
		{
			Operator = CompareOperators.Bigger;
			// Zero equals the field's default, so this assignment changes nothing and records no
			// command.
			Threshold = 0;
		}

		public ThresholdCondition(ThresholdCondition org)
			: base(org)
		{ }

		#region Properties

		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("ThresholdCondition.Threshold", null)]
		[ResourceDescription("ThresholdCondition.Threshold", null)]
		[ResourceCategory("DynamicStyle", null)]
		public double Threshold
		{
			get { return _Threshold; }
			set
			{
				if (_Threshold != value)
				{
					// The command text shows the new value before the old one; the command is
					// built before validation and dropped if a handler cancels.
					MeasurementCommand _Cmd = new MeasurementCommand(
						String.Format("{0}.Threshold <{1}->{2}>", Title, value, _Threshold), Namespace);
					if (OnThresholdValidating(value))
					{
						_Cmd.PreValue = _Threshold;
						_Cmd.SetValue = value;
						// Undo and redo set the value without consulting validation handlers
						// again, but raise the same notifications as a direct change.
						_Cmd.UndoAction = delegate(object preVal)
						{
							OnBeforeThresholdChanged();
							_Threshold = (double)preVal;
							OnThresholdChanged();
						};
						_Cmd.RedoAction = delegate(object setVal)
												{
													OnBeforeThresholdChanged();
													_Threshold = (double)setVal;
													OnThresholdChanged();
												};

						OnBeforeThresholdChanged();
						_Threshold = value;
						OnThresholdChanged();
						// Appended only after the new value has been applied and announced.
						UndoRedoManager.Instance.Append(_Cmd);
					}
				}
			}
		}

		/// <summary>
		/// Returns false when any handler sets Cancel, which makes the setter leave the value
		/// unchanged.
		/// </summary>
		protected internal virtual bool OnThresholdValidating(double value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (ThresholdValidating != null)
			{
				ThresholdValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> ThresholdValidating;

		protected internal virtual void OnBeforeThresholdChanged()
		{
			RaisePropertyChanging("Threshold");
		}

		public event EventHandler ThresholdChanged;
		/// <summary>
		/// Refreshes the display, raises ThresholdChanged, then reports the property change, in
		/// that order.
		/// </summary>
		protected internal virtual void OnThresholdChanged()
		{
			RaiseRefreshDisplay();
			if (ThresholdChanged != null)
			{
				ThresholdChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("Threshold", true);
		}

		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("ThresholdCondition.Operator", null)]
		[ResourceDescription("ThresholdCondition.Operator", null)]
		[ResourceCategory("DynamicStyle", null)]
		[TypeConverter(typeof(ThresholdCompareOperatorConverter))]
		public CompareOperators Operator
		{
			get { return _Operator; }
			// Follows the same validate, apply and record sequence as Threshold.
			set
			{
				if (_Operator != value)
				{
					MeasurementCommand _Cmd = new MeasurementCommand(
						String.Format("{0}.Operator <{1}->{2}>", Title, value, _Operator), Namespace);
					if (OnOperatorValidating(value))
					{
						_Cmd.PreValue = _Operator;
						_Cmd.SetValue = value;
						_Cmd.UndoAction = delegate(object preVal)
						{
							OnBeforeOperatorChanged();
							_Operator = (CompareOperators)preVal;
							OnOperatorChanged();
						};
						_Cmd.RedoAction = delegate(object setVal)
						{
							OnBeforeOperatorChanged();
							_Operator = (CompareOperators)setVal;
							OnOperatorChanged();
						};

						OnBeforeOperatorChanged();
						_Operator = value;
						OnOperatorChanged();
						UndoRedoManager.Instance.Append(_Cmd);
					}
				}
			}
		}

		protected internal virtual bool OnOperatorValidating(CompareOperators value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (OperatorValidating != null)
			{
				OperatorValidating(this, e);
			}
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> OperatorValidating;

		protected internal virtual void OnBeforeOperatorChanged()
		{
			RaisePropertyChanging("Operator");
		}

		public event EventHandler OperatorChanged;
		protected internal virtual void OnOperatorChanged()
		{
			// The icon depends on the operator, so it is rebuilt here.
			RefreshIcon(false);
			RaiseRefreshDisplay();
			if (OperatorChanged != null)
			{
				OperatorChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("Operator", true);
		}

		#endregion Properties
		#region Overrides
		/// <summary>
		/// Example: Threshold 10, OffsetResult 2 and ScaleResult -4 give InternalThreshold (10 - 2)
		/// / -4 = -2, and because the scale is negative the operator is passed through
		/// SwitchDirection. Without a reference interpreter the entered values are used unchanged.
		/// A ScaleResult of 0 yields an infinite or NaN threshold.
		/// </summary>
		protected override void CalculateInternalLimits()
		{
			if (ReferenceAcquisitionInterpreter != null)
			{
				InternalThreshold = (Threshold - ReferenceAcquisitionInterpreter.OffsetResult) / ReferenceAcquisitionInterpreter.ScaleResult;
				if (ReferenceAcquisitionInterpreter.ScaleResult < 0) //switch operator direction if ScaleResult is negative
				{
					InternalOperator = SwitchDirection(Operator);
				}
				else
				{
					InternalOperator = Operator;
				}
			}
			else
			{
				InternalThreshold = Threshold;
				InternalOperator = Operator;
			}
		}

		protected override Boolean CompareInternal(Double value)
		{
			return Compare(value, InternalThreshold, InternalOperator);
		}
		#endregion Overrides

		#region Clone

		/// <summary>
		/// Copies through the public setters, so differing values raise validation and change
		/// events and append undo commands.
		/// </summary>
		protected override void _SetCopy(MeasurementMemberBase org)
		{
			base._SetCopy(org);
			ThresholdCondition _org = org as ThresholdCondition;
			if (_org != null)
			{
				Operator = _org.Operator;
				Threshold = _org.Threshold;
			}
		}
		#endregion Clone

		/// <summary>
		/// Operators ordered at or after Bigger get the 'bigger' image and the rest get the
		/// 'smaller' one; a disabled condition gets an overlay on top.
		/// </summary>
		protected override void CreateIcon()
		{
			using (Bitmap bm = new Bitmap(16, 16))
			{
				bm.SetResolution(96, 96);
				using (Graphics g = Graphics.FromImage(bm))
				{
					if (Operator >= CompareOperators.Bigger)
					{
						g.DrawImage(Resource.ThresholdConditionBigger, new Point(0, 0));
					}
					else
					{
						g.DrawImage(Resource.ThresholdConditionSmaller, new Point(0, 0));
					}
					if (!Enabled)
					{
						g.DrawImage(Resource.Disabled, new Point(0, 0));
					}
				}
				// The icon is cloned before the handle from GetHicon is destroyed, so the stored
				// Icon is not the one that wraps that handle.
				Icon _tmpIcon = Icon.FromHandle(bm.GetHicon());
				Icon = (Icon)_tmpIcon.Clone();
				IconHelper.DestroyIcon(_tmpIcon.Handle);
			}
		}
	}
}
