/*
 * Presents a chart model through a DigitalChartControl. It copies the chart's name, display color
 * and style settings (axis orientation, name visibility, gradient) into the control and subscribes
 * to their change events to keep them in step. It keeps the control's areas matched to the chart's
 * AxisGroup sub-members. It turns drag-and-drop of text, a single Guid or a Guid array into
 * Chart.PrepaireInteraction and Chart.Copy calls. The wiring runs in the constructor when a chart
 * already exists, again in OnChartChanged when one is assigned, and is undone in Dispose.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
	using System.Collections.Generic;
	using System.Linq;

	using TwinCAT.Measurement.Scope.API;
	using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Model;
	using System.Windows.Forms;

	///////////////////////////////////////////////////////////////////

	internal class ChartPresenter_Digital : ChartControlBase
    {
        /// <summary>
        /// The control this presenter owns and hands out through the UserControl property; it is
        /// created once and kept for the presenter's lifetime.
        /// </summary>
        private DigitalChartControl _userControl;

        public ChartPresenter_Digital()
        {
            // The control is created before the Chart check, so UserControl is never null even
            // while no chart is assigned.
            _userControl = new DigitalChartControl();
            _userControl.Member_Clicked += UserControl_Member_Clicked;
            _userControl.DragOver += UserControl_DragOver;
            _userControl.DragDrop += UserControl_DragDrop;

            // Chart can still be null during construction; OnChartChanged repeats this wiring once
            // a chart is set.
            if (Chart != null)
            {
                Chart.ClearDisplay += Chart_ClearDisplay;
                Chart.DoRescale += Chart_DoRescale;
                _userControl.ChartName = Chart.Name;
                _userControl.Background = Chart.DisplayColor;

                Chart.NameChanged += Chart_NameChanged;
                Chart.DisplayColorChanged += Chart_DisplayColorChanged;


                if (Chart.Style != null)
                {
                    _userControl.Orientation = Chart.Style.StackedAxes;
                    _userControl.ShowName = Chart.Style.ShowName;
                    Chart.Style.StackedAxesChanged += Style_OrientationChanged;
                    Chart.Style.ShowNameChanged += Style_ShowNameChanged;

                    Chart.Style.GradientBackgroundChanged += Style_GradientBackgroundChanged;
                    // The gradient is applied right away, because the change event only reports
                    // later edits.
                    _RefreshGradientBackground();
                }

                // Only AxisGroup sub-members become areas in the control; sub-members of any other
                // type are ignored here.
                foreach (var axisgroup in Chart.SubMember.OfType<AxisGroup>())
                {
                    _userControl.AddAxisGroup(axisgroup);
                }
            }
        }

		///////////////////////////////////////////////////////////////////

		private void UserControl_Member_Clicked(object sender, MeasurementMemberBase e)
		{
			// Clicks on members inside the control are forwarded unchanged to the base class
			// handler.
			SubPresenter_Clicked(sender,e);
		}

		///////////////////////////////////////////////////////////////////

		public override UserControl UserControl
		{
			get
			{
				return this._userControl;
			}
		}

		///////////////////////////////////////////////////////////////////

		private void _RefreshGradientBackground()
        {
            // This guard is needed because the method runs from constructor, chart, style and
            // content paths, some of which may have no style yet.
            if (Chart != null &&
                Chart.Style != null && 
                _userControl != null)
            {
                _userControl.GradientBackgroundValue = Chart.Style.GradientBackground;
                // A gradient value below 1 turns the gradient on; for example 0.5 gives
                // UseGradientBackground true with value 0.5, while 1 or more switches it off.
                _userControl.UseGradientBackground = (Chart.Style.GradientBackground < 1f);
            }
        }

		///////////////////////////////////////////////////////////////////

		protected override void OnChartChanged()
        {
            Chart.ClearDisplay += Chart_ClearDisplay;
            Chart.DoRescale += Chart_DoRescale;
            _userControl.ChartName = Chart.Name;
            _userControl.Background = Chart.DisplayColor;
            Chart.DisplayColorChanged += Chart_DisplayColorChanged;
            Chart.NameChanged += Chart_NameChanged;
            // The delegate ignores tStart and tend and returns a window starting at tpos that is
            // DisplayWidth long; for example tpos 1000 with DisplayWidth 500 yields (1000, 1500).
            Chart.RefreshChartTimes = (tStart, tend, tpos) =>
            {
                return new Tuple<long, long>(tpos, tpos + Chart.DisplayWidth);
            };

            if (Chart.Style != null)
            {
                _userControl.Orientation = Chart.Style.StackedAxes;
                _userControl.ShowName = Chart.Style.ShowName;
                Chart.Style.StackedAxesChanged += Style_OrientationChanged;
                Chart.Style.ShowNameChanged += Style_ShowNameChanged;
                Chart.Style.GradientBackgroundChanged += Style_GradientBackgroundChanged;
                _RefreshGradientBackground();
            }

            // Areas are cleared before the new chart's axis groups are added, so areas from a
            // previously assigned chart do not remain.
            _userControl.ClearAreas();
            foreach (var axisgroup in Chart.SubMember.OfType<AxisGroup>())
            {
                _userControl.AddAxisGroup(axisgroup);
            }

            // GetDisplay is requested only after the areas and style are in place, and the base
            // handler runs last.
            Chart.GetDisplay();

            base.OnChartChanged();
        }

		///////////////////////////////////////////////////////////////////

		protected override void OnStyleChanged()
        {
            // When Style is null, the control keeps its current orientation, name and gradient
            // settings.
            if (Style != null)
            {
                _userControl.Orientation = Style.StackedAxes;
                _userControl.ShowName = Style.ShowName;
                Style.StackedAxesChanged += Style_OrientationChanged;
                Style.ShowNameChanged += Style_ShowNameChanged;
                Chart.Style.GradientBackgroundChanged += Style_GradientBackgroundChanged;
                _RefreshGradientBackground();
            }
        }

		///////////////////////////////////////////////////////////////////

		protected override void Chart_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // The base class processes the change first; afterwards only AxisGroup members are
            // added to or removed from the control.
            base.Chart_MemberContentChanged(sender, e);

            if (e.Added != null)
            {
                foreach (var member in e.Added)
                {
                    if (member is AxisGroup)
                    {
                        _userControl.AddAxisGroup(member as AxisGroup);
                    }
                }
            }

            if (e.Removed != null)
            {
                foreach (var member in e.Removed)
                {
                    if (member is AxisGroup)
                    {
                        _userControl.RemoveAxisGroup(member as AxisGroup);
                    }
                }
            }

            // Style values are read again after every content change, not only when the style
            // itself changes.
            if (Chart.Style != null)
            {
                _userControl.Orientation = Chart.Style.StackedAxes;
                _userControl.ShowName = Chart.Style.ShowName;
                Chart.Style.StackedAxesChanged += Style_OrientationChanged;
                Chart.Style.ShowNameChanged += Style_ShowNameChanged;
                Chart.Style.GradientBackgroundChanged += Style_GradientBackgroundChanged;
                _RefreshGradientBackground();
            }
        }

		///////////////////////////////////////////////////////////////////

		private void Chart_ClearDisplay(object sender, EventArgs e)
        {
            _userControl.ClearDisplay();
        }

		///////////////////////////////////////////////////////////////////

		private void Chart_DoRescale(object sender, EventArgs e)
        {
            // A rescale resets the visible time span to the chart's default width and does not fit
            // it to the data.
            Chart.DisplayWidth = Chart.DefaultDisplayWidth;
        }

		///////////////////////////////////////////////////////////////////

		private void Style_OrientationChanged(object sender, EventArgs e)
        {
            _userControl.Orientation = Chart.Style.StackedAxes;
        }

		///////////////////////////////////////////////////////////////////

		private void Style_ShowNameChanged(object sender, EventArgs e)
        {
            _userControl.ShowName = Chart.Style.ShowName;
        }

		///////////////////////////////////////////////////////////////////

		private void Style_GradientBackgroundChanged(object sender, EventArgs e)
        {
            this._RefreshGradientBackground();
        }

		///////////////////////////////////////////////////////////////////

        private void Chart_NameChanged(object sender, EventArgs e)
        {
            _userControl.ChartName = Chart.Name;
		}

		///////////////////////////////////////////////////////////////////

		private void Chart_DisplayColorChanged(object sender, EventArgs e)
        {
            _userControl.Background = Chart.DisplayColor;
        }

		///////////////////////////////////////////////////////////////////

		private void UserControl_DragDrop(object sender, DragEventArgs e)
        {
            // An effect of None means DragOver rejected the payload, so the drop does nothing.
            if (e.Effect != DragDropEffects.None)
            {
                // A text payload is tried first and is used only when the chart reports a Drop
                // interaction for it.
                if (e.Data.GetData(DataFormats.UnicodeText) is string member &&
                    Chart.PrepaireInteraction(new List<object>() { member }, (uint)e.KeyState) == InteractionType.Drop)
                {
                    var memberList = new List<object>() { member };
                    if (e.Effect == DragDropEffects.Copy)
                    {
                        // Bit 32 of DragEventArgs.KeyState is the Alt key, and its state is passed
                        // to Copy as the second argument.
                        Chart.Copy(memberList, (e.KeyState & 32) == 32);
                    }
                    // After a text drop is accepted, the method returns even if the effect was not
                    // Copy, so the GUID formats are not checked.
                    return;
                }

                // A single Guid is looked up under its type name as the data format
                // ("System.Guid").
                if (e.Data.GetDataPresent(typeof(Guid).ToString()))
                {
                    var TmcGuid = (Guid)e.Data.GetData(typeof(Guid).ToString());
                    if (e.Effect == DragDropEffects.Copy)
                    {
                        Chart.Copy(new List<object>() { TmcGuid }, (e.KeyState & 32) == 32);
                        return;
                    }
                }
                else if (e.Data.GetDataPresent("GUIDS"))
                {
                    // A missing or wrongly typed "GUIDS" payload gives null here, and the drop is
                    // ignored.
                    var guids = e.Data.GetData("GUIDS") as Guid[];
                    if (guids != null)
                    {
                        if (e.Effect == DragDropEffects.Copy)
                        {
                            // The Guid array is boxed into an object list because Copy takes a
                            // list of objects.
                            Chart.Copy(guids.Cast<object>().ToList(), (e.KeyState & 32) == 32);
                            return;
                        }
                    }
                }
            }
        }

		///////////////////////////////////////////////////////////////////

		private void UserControl_DragOver(object sender, DragEventArgs e)
        {
            // Formats are checked in a fixed order: text, then a single Guid, then a "GUIDS"
            // array; only the first one present is evaluated.
            var effect = InteractionType.None;

            if (e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                var member = (string)e.Data.GetData(DataFormats.UnicodeText);
                effect = Chart.PrepaireInteraction(new List<object> { member }, (uint)e.KeyState);
            }
            else if (e.Data.GetDataPresent(typeof(Guid).ToString()))
            {
                var TmcGuid = (Guid)e.Data.GetData(typeof(Guid).ToString());
                effect = Chart.PrepaireInteraction(new List<object> { TmcGuid }, (uint)e.KeyState);
            }
            else if (e.Data.GetDataPresent("GUIDS"))
            {
                var guids = e.Data.GetData("GUIDS") as Guid[];
                if (guids != null)
                {
                    // The whole Guid array is judged as one interaction, not one Guid at a time.
                    effect = Chart.PrepaireInteraction(guids.Cast<object>().ToList(), (uint)e.KeyState);
                }
            }

            if (effect != InteractionType.None)
            {
                // The InteractionType is cast numerically to DragDropEffects, so the two enums
                // must share values; with None, e.Effect is left unchanged.
                e.Effect = (DragDropEffects)effect;
            }
        }

		///////////////////////////////////////////////////////////////////

		protected override void Dispose(bool disposing)
        {
            // The disposed flag stops a second call from removing handlers or axis groups again.
            if (!this.disposed)
            {
                if (disposing)
                {
                    Chart.ClearDisplay -= Chart_ClearDisplay;
                    Chart.DoRescale -= Chart_DoRescale;
                    Chart.NameChanged -= Chart_NameChanged;
                    // Style handlers are removed only when a ChartStyle is found among the
                    // sub-members; every AxisGroup is removed from the control.
                    foreach (var submember in Chart.SubMember)
                    {
                        if(submember is ChartStyle)
                        {
                            Chart.Style.StackedAxesChanged -= Style_OrientationChanged;
                            Chart.Style.ShowNameChanged -= Style_ShowNameChanged;
                            Chart.Style.GradientBackgroundChanged -= Style_GradientBackgroundChanged;
                        }
                        if (submember is AxisGroup)
                        {
                            _userControl.RemoveAxisGroup(submember as AxisGroup);
                        }
                    }
                }

            }
            // The flag is set in both the managed and the finalizer path.
            this.disposed = true;
        }

		///////////////////////////////////////////////////////////////////

		~ChartPresenter_Digital()
        {
            // The finalizer passes false, so no event handlers are removed from the chart during
            // finalization.
            Dispose(false);
        }
    }
}
