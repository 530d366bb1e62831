/*
 * Keeps the dynamic styles of a scope element and turns sampled values into line, mark and fill
 * states for drawing. Only DynamicStyle children are accepted, and each new one is given a sort
 * priority one above the highest existing one. A private list of enabled styles follows both
 * membership changes and each style's EnabledChanged event, and only styles in that list are asked
 * to set states. The conversion methods reset one shared LineStateSettings, let each enabled style
 * adjust it, and return the states as index pairs, adding a pair only where the states change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TwinCAT.Measurement.ProjectBase;
using TwinCAT.PlcOpen;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Properties;


namespace TwinCAT.Measurement.Scope.API.Model
{
	public class DynamicStyleContainer : ScopeMemberContainerBase
	{
		/// <summary>
		/// Enabled styles in the order they were added or re-enabled; ValueToLineState applies them
		/// in this order. The Contains checks in the handler avoid listing a style twice.
		/// </summary>
		private List<DynamicStyle> enabledDynStyles = new List<DynamicStyle>();
		/// <summary>
		/// Scratch settings that the conversion methods reset and refill for every sample; callers
		/// receive copies made by ToArray, never this object.
		/// </summary>
		private LineStateSettings currentLineStateSettings = new LineStateSettings();

		public DynamicStyleContainer()
			: base()
		{
			((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.File;
			Suffix = ".svdsc";
		}

		public DynamicStyleContainer(DynamicStyleContainer org)
			: base(org)
		{ }

		internal IEnumerable<Condition> Conditions
		{
			// Flattens the conditions of every DynamicStyle child, disabled ones included;
			// GetInterpeter searches this sequence.
			get { return subMember.OfType<DynamicStyle>().SelectMany(x => x.Conditions); }
		}

		/// <summary>
		/// Lets each enabled style adjust lineStates for the sample the picker's Index points at;
		/// the callers here reset the settings first.
		/// </summary>
		internal void ValueToLineState(ValuePicker valuePicker, LineStateSettings lineStates)
		{
			foreach (DynamicStyle _ds in enabledDynStyles)
			{
				_ds.SetLineStates(valuePicker, lineStates);
			}
		}

		internal void ValueToLineState(Double value, LineStateSettings lineStates)
		{
			foreach (DynamicStyle _ds in enabledDynStyles)
			{
				_ds.SetLineStates(value, lineStates);
			}
		}

		#region Functions

		/// <summary>
		/// Run-length encodes the frame: a pair is added for index 0 and for each later index whose
		/// states differ from the last ones added. Example: states A, A, B, B, A over five samples
		/// give (0,A), (2,B), (4,A). An empty frame gives an empty list, and any exception goes to
		/// Errorhandler and yields an empty list.
		/// </summary>
		public List<LinestateIndexPair> ValuesToLineStateIndexPair(DisplayFrameEventArgs.ChannelFrame Frame)
		{
			try
			{
				List<LinestateIndexPair> retVal = new List<LinestateIndexPair>();
				LineStateSettings prevSetting = null;
				ValuePicker valuePicker = new ValuePicker(Frame);
				int iLen = Frame.Times.Count;
				for (int idx = 0; idx < iLen; idx++)
				{
					valuePicker.Index = idx;
					// Each sample starts from the normal states so that states from the previous
					// sample are not carried over.
					currentLineStateSettings.ResetStates();
					ValueToLineState(valuePicker, currentLineStateSettings);
					if (prevSetting == null)
					{
						// A separate copy is needed because currentLineStateSettings is reset on
						// the next sample, and comparing it with itself would always report equal.
						prevSetting = new LineStateSettings(currentLineStateSettings);
					}
					else
					{
						if (currentLineStateSettings.IsEqual(prevSetting))
						{
							continue;
						}
						else
						{
							prevSetting.CloneSettings(currentLineStateSettings);
						}
					}
					// ToArray makes a new array, so later changes to prevSetting do not alter
					// pairs already returned.
					retVal.Add(new LinestateIndexPair(idx, prevSetting.ToArray()));
				}
				return retVal;
			}
			catch (Exception ex)
			{
				Errorhandler(ex);
				return new List<LinestateIndexPair>();
			}
		}

		/// <summary>
		/// Same run-length encoding for plain values. Each element must implement IConvertible;
		/// otherwise the cast throws and the whole result becomes an empty list.
		/// </summary>
		public List<LinestateIndexPair> ValuesToLineStateIndexPair(List<object> values)
		{
			try
			{
				List<LinestateIndexPair> retVal = new List<LinestateIndexPair>();
				LineStateSettings prevSetting = null;
				int iLen = values.Count;
				for (int idx = 0; idx < iLen; idx++)
				{
					currentLineStateSettings.ResetStates();
					ValueToLineState(((IConvertible)values[idx]).ToDouble(null), currentLineStateSettings);
					if (prevSetting == null)
					{
						prevSetting = new LineStateSettings(currentLineStateSettings);
					}
					else
					{
						if (currentLineStateSettings.IsEqual(prevSetting))
						{
							continue;
						}
						else
						{
							prevSetting.CloneSettings(currentLineStateSettings);
						}
					}
					retVal.Add(new LinestateIndexPair(idx, prevSetting.ToArray()));
				}
				return retVal;
			}
			catch (Exception ex)
			{
				Errorhandler(ex);
				return new List<LinestateIndexPair>();
			}
		}

		/// <summary>
		/// Evaluates one value and always reports index 0; if a style throws, the states fall back
		/// to normal.
		/// </summary>
		public LinestateIndexPair ValueToLineStateIndexPair(double value)
		{
			try
			{
				currentLineStateSettings.ResetStates();
				ValueToLineState(value, currentLineStateSettings);
			}
			catch (Exception ex)
			{
				Errorhandler(ex);
				currentLineStateSettings.ResetStates();
			}
			return new LinestateIndexPair(0, currentLineStateSettings.ToArray());
		}
		#endregion Functions
		#region Extended Functionality


		/// <summary>
		/// Keeps enabledDynStyles in step when a style is switched on or off; a sender that is not
		/// a DynamicStyle is ignored.
		/// </summary>
		private void DynStyle_EnabledChanged(object sender, EventArgs e)
		{
			DynamicStyle _ds = sender as DynamicStyle;
			if (_ds != null)
			{
				if (_ds.Enabled)
				{
					if(!enabledDynStyles.Contains(_ds))
						enabledDynStyles.Add(_ds);
				}
				else
				{
					if (enabledDynStyles.Contains(_ds))
						enabledDynStyles.Remove(_ds);
				}
			}
		}

		#endregion Extended Functionality

		#region Overrides

		/// <summary>
		/// Example: existing styles with priorities 1 and 3 give the new style priority 4, while
		/// the first style keeps the priority it already has. Any other member type throws
		/// WrongChildTypeException before the base add runs.
		/// </summary>
		protected override void _AddMember(MeasurementMemberBase add)
		{
			if (add is DynamicStyle)
			{
				if (subMember.Any(x => x is DynamicStyle))
				{
					//with priority the newly added style get the highest priority right below 
					add.SortPriority = subMember.OfType<DynamicStyle>().Select(x => x.SortPriority).Max() + 1;
				}
			}
			else
			{
				throw new WrongChildTypeException(this, add);
			}
			base._AddMember(add);
		}

		public override MenuCommand[] GetCommands()
		{
			// Appends to the base commands one command that creates and adds a new DynamicStyle.
			return new List<MenuCommand>(base.GetCommands())
			{
				new MenuCommand("NewStyleCondition", (o) => AddMember(new DynamicStyle()))
			}.ToArray();
		}

		/// <summary>
		/// A style added while enabled is listed at once, and the subscription lets later toggles
		/// update the list.
		/// </summary>
		protected override void OnMemberAdded(MeasurementMemberBase Added)
		{
			base.OnMemberAdded(Added);
			DynamicStyle ds = Added as DynamicStyle;
			if (ds != null)
			{
				if (ds.Enabled)
				{
					enabledDynStyles.Add(ds);
				}
				ds.EnabledChanged += new EventHandler(DynStyle_EnabledChanged);
			}
		}

		protected override void OnMemberRemoved(MeasurementMemberBase Removed)
		{
			base.OnMemberRemoved(Removed);
			DynamicStyle ds = Removed as DynamicStyle;
			if (ds != null)
			{
				if (enabledDynStyles.Contains(ds))
				{
					enabledDynStyles.Remove(ds);
				}
				// Unsubscribing with a new delegate works because delegates with the same target
				// and method compare equal.
				ds.EnabledChanged -= new EventHandler(DynStyle_EnabledChanged);
			}
		}

		/// <summary>
		/// Returns the first interpreter matching guid among all conditions, in style and then
		/// condition order, or null when none matches.
		/// </summary>
		public override AcquisitionInterpreter GetInterpeter(Guid guid)
		{
			foreach (Condition c in Conditions)
			{
				AcquisitionInterpreter result;
				if (c.FindInterpreter(guid, out result))
				{
					return result;
				}
			}
			return null;
		}


		#endregion Overrides
	}
}
