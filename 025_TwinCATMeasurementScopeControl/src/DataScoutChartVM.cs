/*
 * View model for a chart that shows data from Target Browser acquisitions dropped onto it.
 * Assigning ChartControl creates a Chart, and the new Chart creates one shared vertical axis.
 * Clearing ChartControl unhooks the chart, then the axis. Each accepted acquisition becomes a
 * DataScoutInputSourceVM with its own horizontal axis, and its graphs are bound to that axis and
 * the shared Y axis. Zoom commands, chart zoom events and canvas resizes all end in UpdateAll.
 * UpdateAll cancels any running load, creates one new CancellationTokenSource and reloads every
 * source in parallel. Text, background and editor colors from the base class are pushed to the
 * axes, the canvas, the control and each source VM.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;
using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;

namespace TwinCAT.Measurement.Scope.Control
{
    public class DataScoutChartVM : ColorViewModelBase
	{
		//Zeugs von DB UI
		private readonly Action<Exception> _DXError;
		/// <summary>
		/// Passed to CreateChartHelper.AddChart each time a new chart is created for a new
		/// ChartControl.
		/// </summary>
		private readonly GraphicLibrary _GraphicLibrary;
		/// <summary>
		/// Shared palette; SetColor takes the next color from it for each input, both on creation
		/// and on a source VM's UpdateColor request.
		/// </summary>
		private readonly ColorList _Colors;
		/// <summary>
		/// Mutable backing list; InputSources wraps it read-only, so observers see adds and removes
		/// but only this class changes it.
		/// </summary>
		private ObservableCollection<DataScoutInputSourceVM> _InputSources;

		//Zeugs vom Chart
		private Chart _chart;
		/// <summary>
		/// Single vertical axis shared by every graph; the horizontal axes belong to the individual
		/// sources.
		/// </summary>
		private Axis _yAxis;
		private ChartControl _chartControl;

		private ICommand _dragEnterCommand;
		private ICommand _dragOverCommand;
		private ICommand _dragDropCommand;
		private ICommand _zoomMaxCommand;
		private ICommand _resetZoomCommand;
		/// <summary>
		/// Setting one zoom flag to true goes through SetZoomMode, which sets the other two to
		/// false.
		/// </summary>
		private bool _XZoom;
		private bool _YZoom;
		private bool _XYZoom;
		private bool _ShowLegend;

		/// <summary>
		/// ChartControl is assigned last, so the library, error callback and commands are already
		/// set when the chart is built; afterwards XZoom is true through SetZoomMode.
		/// </summary>
		public DataScoutChartVM(GraphicLibrary graphicLibrary = GraphicLibrary.GDI, Action<Exception> dxError = null)
		{
			_DXError = dxError;
			_GraphicLibrary = graphicLibrary;
			InitCommands();
			_ShowLegend = true;
			_InputSources = new ObservableCollection<DataScoutInputSourceVM>();
			InputSources = new ReadOnlyObservableCollection<DataScoutInputSourceVM>(_InputSources);
			_Colors = new ColorList();
			ChartControl = new ChartControl();
		}

		/// <summary>
		/// A null graph is ignored; otherwise it is plotted against the given source axis and the
		/// shared Y axis.
		/// </summary>
		private void AddGraph(IGraph graph, Axis XAxis)
		{
			if(graph != null)
			{
				Chart.InsertGraph(graph, XAxis, YAxis);
			}
		}

		private void RemoveGraph(IGraph graph)
		{
			Chart.RemoveGraph(graph);
		}

		public ReadOnlyObservableCollection<DataScoutInputSourceVM> InputSources
		{ get; }

		#region YAxis
		internal Chart Chart
		{
			get { return _chart; }
			private set
			{
				if (_chart != value)
				{
					OnBeforeChartChanged();
					_chart = value;
					OnChartChanged();
				}
			}
		}

		
		/// <summary>
		/// Runs while the old chart is still in _chart, so its zoom and resize handlers can be
		/// detached and YAxis cleared before the new chart replaces it.
		/// </summary>
		protected virtual void OnBeforeChartChanged()
		{
			RaisePropertyChanging(nameof(Chart));
			if (_chart != null)
			{
				_chart.ZoomEnds -= Chart_ZoomEnds;
                _chart.Canvas.ClientSizeChanged -= Canvas_ClientSizeChanged;
                YAxis = null;
			}
		}

		/// <summary>
		/// Called when <see cref="Chart"/> has changed.
		/// </summary>
		/// <remarks>Typically you want to override this method instead of listening to the <see cref="PropertyChanged"/> event.</remarks>
		protected virtual void OnChartChanged()
		{
			RaisePropertyChanged(nameof(Chart));
			if (_chart != null)
			{
				// New charts get no title, rescale after zoom, unlimited zoom, data point
				// tooltips, the editor background and this VM's zoom and resize handlers.
				_chart.TitelLabel.Enabled = false;
                _chart.ScaleAfterZoom = true;
                _chart.IsZoomLimited = false;
                _chart.Canvas.DataPointToolTip = true;
                _chart.ZoomEnds += Chart_ZoomEnds;
                _chart.Canvas.ClientSizeChanged += Canvas_ClientSizeChanged;
                Chart.Canvas.BackColor = ConvertColor(EditorColor);
                // Creating the vertical axis last triggers OnYAxisChanged, which sets autoscale
                // and the text color on it.
                YAxis = _chart.AddAxis(Orientation.Vertical);
            }
		}

		internal Axis YAxis
		{
			get { return _yAxis; }
			private set
			{
				if (_yAxis != value)
				{
					_yAxis = value;
					OnYAxisChanged();
				}
			}
		}

		/// <summary>
		/// Called when <see cref="YAxis"/> has changed.
		/// </summary>
		/// <remarks>Typically you want to override this method instead of listening to the <see cref="PropertyChanged"/> event.</remarks>
		protected virtual void OnYAxisChanged()
		{
			RaisePropertyChanged(nameof(YAxis));
			if (YAxis != null)
			{
				// Each new axis starts autoscaled; Chart_ZoomEnds switches this off for a manual
				// range, and the zoom commands switch it back on.
				YAxis.Autoscale = true;
				YAxis.Color = ConvertColor(TextColor);
				if (YAxis.SubGrid != null)
					YAxis.SubGrid.Visible = false;
			}
		}
		#endregion
		#region chartControl
		internal ChartControl ChartControl
		{
			get
			{
				return _chartControl;
			}
			set
			{
				if (_chartControl != value)
				{
					OnBeforeChartControlChanged();
					_chartControl = value;
					OnChartControlChanged();
				}
            }
        }

		internal event EventHandler BeforeChartControlChanged;
		/// <summary>
		/// Called when <see cref="ChartControl"/> is about to change.
		/// </summary>
		/// <remarks>Typically you want to override this method instead of listening to the <see cref="BeforeChartControlChanged"/>event.</remarks>
		protected virtual void OnBeforeChartControlChanged()
		{
			BeforeChartControlChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanging(nameof(ChartControl));

			// Clearing Chart detaches the handlers from the old chart before the control is
			// swapped; when there was no previous control, Chart is left as it is.
			if (_chartControl != null)
			{
				Chart = null;
			}
		}

		internal event EventHandler ChartControlChanged;
		/// <summary>
		/// Called when <see cref="ChartControl"/> has changed.
		/// </summary>
		/// <remarks>Typically you want to override this method instead of listening to the <see cref="ChartControlChanged"/> event.</remarks>
		protected virtual void OnChartControlChanged()
		{
			if(_chartControl != null)
			{
				// The WinForms control does not accept drops itself; drops arrive through the drag
				// commands, which take WPF DragEventArgs.
				_chartControl.AllowDrop = false;
				ChartControl.BackColor = ConvertColor(BackgroundColor);
				// AddChart sets Chart, whose change handler creates the Y axis; SetZoomMode reads
				// Chart.Canvas, so it must come after this line.
				Chart = CreateChartHelper.AddChart(_chartControl, _GraphicLibrary, null, _DXError);
				SetZoomMode(MouseMode.ZoomHorizontalOnly);
			}
			RaisePropertyChanged(nameof(ChartControl));
			ChartControlChanged?.Invoke(this, EventArgs.Empty);
		}
		#endregion
		#region commands
		#region dragDrop
		public ICommand DragEnterCommand
		{
			get
			{
				return _dragEnterCommand;
			}
			set
			{
				if (_dragEnterCommand != value)
				{
					_dragEnterCommand = value;
					OnDragEnterCommandChanged();
				}
			}
		}

		private void OnDragEnterCommandChanged()
		{
			RaisePropertyChanged(nameof(DragEnterCommand));
		}
		/// <summary>
		/// Enter and over use the same check, so the cursor shows the same effect on both.
		/// </summary>
		private void OnDragEnterCommand(object args)
		{
			DragEnter_DragOver(args);
		}

		public ICommand DragOverCommand
		{
			get
			{
				return _dragOverCommand;
			}
			set
			{
				if (_dragOverCommand != value)
				{
					_dragOverCommand = value;
					OnDragOverCommandChanged();
				}
			}
		}

		private void OnDragOverCommandChanged()
		{
			RaisePropertyChanged(nameof(DragOverCommand));
		}

		private void OnDragOverCommand(object args)
		{
			DragEnter_DragOver(args);
		}

		public ICommand DragDropCommand
		{
			get
			{
				return _dragDropCommand;
			}
			set
			{
				if (_dragDropCommand != value)
				{
					_dragDropCommand = value;
					OnDragDropCommandChanged();
				}
			}
		}

		private void OnDragDropCommandChanged()
		{
			RaisePropertyChanged(nameof(DragDropCommand));
		}

		private void OnDragDropCommand(object args)
		{
			Drop(args);
		}
		#endregion
		#region zoomMax
		public ICommand ZoomMaxCommand
		{
			get
			{
				return _zoomMaxCommand;
			}
			set
			{
				if (_zoomMaxCommand != value)
				{
					_zoomMaxCommand = value;
					OnZoomMaxCommandChanged();
				}
			}
		}

		private void OnZoomMaxCommandChanged()
		{
			RaisePropertyChanged(nameof(ZoomMaxCommand));
		}

		/// <summary>
		/// With no sources nothing happens; otherwise the Y axis is autoscaled, every source zooms
		/// fully out, and one UpdateAll reloads them all.
		/// </summary>
		private async void OnZoomMaxCommand(object args)
		{
			if (_InputSources.Count > 0)
			{
				YAxis.Autoscale = true;
				foreach (var vm in _InputSources)
				{
					vm.ZoomOutMax();
				}

				await UpdateAll();
			}
		}
		#endregion
		#region resetZoom
		public ICommand ResetZoomCommand
		{
			get
			{
				return _resetZoomCommand;
			}
			set
			{
				if (_resetZoomCommand != value)
				{
					_resetZoomCommand = value;
					OnResetZoomCommandChanged();
				}
			}
		}

		private void OnResetZoomCommandChanged()
		{
			RaisePropertyChanged(nameof(ResetZoomCommand));
		}

		/// <summary>
		/// Only the Y axis goes back to autoscale; the sources' X ranges are left unchanged and no
		/// data is reloaded.
		/// </summary>
		private void OnResetZoomCommand(object args)
		{
			YAxis.Autoscale = true;
		}
		#endregion
		#endregion
		#region settings
		public bool XZoom
		{
			get
			{
				return _XZoom;
			}
			set
			{
				if (_XZoom != value)
				{
					_XZoom = value;
					OnXZoomChanged();
				}
			}
		}

		private void OnXZoomChanged()
		{
			// Only switching a flag on changes the canvas mouse mode; switching it off leaves the
			// current mode in place.
			if (XZoom)
			{
				SetZoomMode(MouseMode.ZoomHorizontalOnly);
			}
			RaisePropertyChanged(nameof(XZoom));
		}

		public bool YZoom
		{
			get
			{
				return _YZoom;
			}
			set
			{
				if (_YZoom != value)
				{
					_YZoom = value;
					OnYZoomChanged();
				}
			}
		}

		private void OnYZoomChanged()
		{
			if (YZoom)
			{
				SetZoomMode(MouseMode.ZoomVerticalOnly);
			}
			RaisePropertyChanged(nameof(YZoom));
		}

		public bool XYZoom
		{
			get
			{
				return _XYZoom;
			}
			set
			{
				if (_XYZoom != value)
				{
					_XYZoom = value;
					OnXYZoomChanged();
				}
			}
		}

		private void OnXYZoomChanged()
		{
			if (XYZoom)
			{
				SetZoomMode(MouseMode.Zoom);
			}
			RaisePropertyChanged(nameof(XYZoom));
		}

		public bool ShowLegend
		{
			get
			{
				return _ShowLegend;
			}
			set
			{
				if (_ShowLegend != value)
				{
					_ShowLegend = value;
					OnShowLegendChanged();
				}
			}
		}

		private void OnShowLegendChanged()
		{
			RaisePropertyChanged(nameof(ShowLegend));
		}
		#endregion
		#region backgroundWork
		/// <summary>
		/// Token source of the load that is running; null means no load is running, and
		/// CancelUpdate polls for that.
		/// </summary>
		private CancellationTokenSource source;
		/// <summary>
		/// True while one UpdateAll call is cancelling the previous load and creating a new source;
		/// calls that arrive meanwhile start nothing.
		/// </summary>
		private bool IsCancelling;
		private Object CancelationSyncRoot = new object();
		/// <summary>
		/// Cancels the running load and waits in steps of 100 ms until that load's finally block
		/// sets source to null; returns whether anything was cancelled.
		/// </summary>
		private async Task<bool> CancelUpdate()
		{
			bool waitforcancel = false;

			lock (CancelationSyncRoot)
			{
				if(source != null)
				{
					source.Cancel();
					waitforcancel = true;
				}
			}

			//warte bis der komplette Prozess unterbrochen wurde
			while (waitforcancel)
			{
				await Task.Delay(100).ConfigureAwait(true);
				if(source == null)
				{
					break;
				}
			}

			return waitforcancel;
		}

		private async Task UpdateAll()
		{
			
			// Example: with no load running, the first call sets IsCancelling, finds nothing to
			// cancel, creates a source, clears the flag and loads. A second call cancels that
			// load, waits, then starts its own. A third call made while the second is still
			// waiting sees IsCancelling set and does nothing, because the second call's load will
			// use the latest state.
			bool wasCanceling = IsCancelling;
			try
			{
				//warte, falls ein anderer Prozess bereits am rumzicken ist
				if (!wasCanceling)
				{
					//Prozess unterbrechen und neuen anstoßen
					lock (CancelationSyncRoot)
					{
						wasCanceling = IsCancelling;
						IsCancelling = true;

					}
					if(!wasCanceling)
					{
						await CancelUpdate().ConfigureAwait(true);
						lock (CancelationSyncRoot)
						{
							// If another source was created between the wait and this lock, this
							// call starts nothing; the finally block still clears IsCancelling.
							if(source != null)
							{
								return;
							}
							source = new CancellationTokenSource();
						}
						
					}
				}

			}
			finally
			{
				// Only the call that set IsCancelling clears it, so a skipped call cannot clear
				// the flag while another call is still cancelling.
				lock (CancelationSyncRoot)
				{
					if (!wasCanceling)
					{
						IsCancelling = false;
					}
				}
			}

			//Das wird auch von den beiden anderen geteilt, deshalb lassen wir das ohne Lock
			if(!wasCanceling)
			{
				try
				{
					// All sources load in parallel with the same token; with an empty list,
					// WhenAll completes at once.
					await Task.WhenAll(_InputSources.Select(x => x.InputSource.UpdateData(source.Token))).ConfigureAwait(true);
				}
				finally
				{
					// Runs on success, cancellation or failure, so a waiting CancelUpdate always
					// sees source become null.
					lock (CancelationSyncRoot)
					{
						source.Dispose();
						source = null;
					}
				}
			}
		}
		#endregion

		#region inputSource
		/// <summary>
		/// Every acquisition parsed from the XML is added first, and then all sources are reloaded
		/// once.
		/// </summary>
		private async void AddInput(string TBXMLString)
		{
			// Parse Acquisitions created by Target Browser
			foreach(var acq in TwinCAT.Measurement.Scope.API.Model.Acquisition.AcquisitionsFromXml(TBXMLString, false))
            {
				AddInput(acq);
			}
			await UpdateAll().ConfigureAwait(true);
		}

		private void AddInput(Acquisition acq)
		{
			// Existing sources get the first chance to accept the acquisition; the first one whose
			// TryAddInput succeeds takes it, and a new source is created only if none does.
			foreach (var inputSource in _InputSources)
			{
				if (inputSource.InputSource.TryAddInput(acq, out _))
					return;
			}
			AddInputSource(acq);
		}

		protected virtual void SetColor(IDataScoutInput input)
		{
			input.DrawColor = _Colors.GetColor();
		}

		private void AddInputSource(Acquisition acq)
		{
			// When TryCreateInputSource does not recognise an acquisition, nothing is added for
			// it.
			if (TryCreateInputSource(acq, out DataScoutInputSource source, out IDataScoutInput input))
			{
				AddInputSource(source);
			}
		}

		private bool TryCreateInputSource(Acquisition acq, out DataScoutInputSource source, out IDataScoutInput input)
		{
			// Only IotFileAcquisition produces a source; any other type returns false with both
			// out values null.
			if(acq is IotFileAcquisition iotFileAcq)
			{
				source = DataScoutIoTFileInputSource.CreateInputSource(iotFileAcq, out input);
				return true;
			}else
			{
				source = null;
				input = null;
				return false;
			}
		}

		public DataScoutInputSourceVM AddInputSource(DataScoutInputSource inputSource)
		{
			foreach (var inp in inputSource.Inputs)
			{
				SetColor(inp);
			}
			// Resolution is the canvas width in pixels; for example, an 800 px wide canvas gives
			// 800.
			inputSource.Resolution = Chart.Canvas.ClientSize.Width;

			var axis = Chart.AddAxis(Orientation.Horizontal);
			axis.Color = ConvertColor(TextColor);

			var vm = new DataScoutInputSourceVM(inputSource, axis);
			// Handlers are attached before the existing graphs are plotted, so graphs the VM adds
			// later also reach the chart on this source's axis.
			vm.GraphAdded += InputSourceVM_GraphAdded;
			vm.GraphRemoved += InputSourceVM_GraphRemoved;
			vm.RequestRemove += InputSourceVM_RequestRemove;
			vm.UpdateColor += InputSourceVM_UpdateColor;
			foreach (var graph in vm.Graphs)
			{
				AddGraph(graph, axis);
			}
			vm.CopyColors(this);
			// Adding to the list last means observers of InputSources only see a VM whose axis,
			// graphs and colors are already set up.
			_InputSources.Add(vm);
			return vm;
		}

		private void RemoveSource(DataScoutInputSource source)
		{
			// When no VM wraps the source, vm is null and the call below does nothing.
			var vm = _InputSources.FirstOrDefault(x => x.InputSource == source);
			RemoveSource(vm);
		}
		/// <summary>
		/// Entfernt diese VM
		/// </summary>
		/// <param name="vm">die zu entfernende datenquelle</param>
		protected void RemoveSource(DataScoutInputSourceVM vm)
		{
			if (vm != null)
			{
				_InputSources.Remove(vm);
				// The axis and graphs leave the chart and the handlers are detached; clearing Axis
				// and InputSource afterwards makes Canvas_ClientSizeChanged skip this VM.
				Chart.RemoveAxis(vm.Axis);
				vm.GraphAdded -= InputSourceVM_GraphAdded;
				vm.GraphRemoved -= InputSourceVM_GraphRemoved;
				vm.RequestRemove -= InputSourceVM_RequestRemove;
				vm.UpdateColor -= InputSourceVM_UpdateColor;
				foreach(var graph in vm.Graphs)
				{
					RemoveGraph(graph);
				}
				vm.Axis = null;
				vm.InputSource = null;
			}
		}

		private void InputSourceVM_GraphRemoved(object sender, GraphChangedEventArgs e)
		{
            RemoveGraph(e.Graph);
        }

		private void InputSourceVM_GraphAdded(object sender, GraphChangedEventArgs e)
		{
            // A graph added later is plotted on the axis of the VM that raised the event.
            if(sender is DataScoutInputSourceVM vm)
			{
				AddGraph(e.Graph, vm.Axis);
			}
        }

		protected virtual void InputSourceVM_RequestRemove(object sender, EventArgs e)
		{
			if(sender is DataScoutInputSourceVM vm)
			{
				// Uses the same removal path as Dispose, so the VM's axis, graphs and handlers all
				// leave the chart.
				RemoveSource(vm);
			}
		}


		private void InputSourceVM_UpdateColor(object sender, IDataScoutInput e)
		{
			SetColor(e);
		}
        #endregion

        #region drag&drop
		/// <summary>
		/// Wird extra Handled um sich vom core zu entkoppeln
		/// </summary>
		/// <param name="args"></param>
        private void DragEnter_DragOver(object args)
		{
			// Arguments that are not WPF DragEventArgs are ignored.
			if(args is System.Windows.DragEventArgs dgArgs)
			{
				DragEnter_DragOver(dgArgs);
            }
        }

        /// <summary>
        /// Verarbeitet DragDrop Eingaben des TargetBrowsers
        /// </summary>
        /// <param name="args"></param>
        private void DragEnter_DragOver(System.Windows.DragEventArgs args)
        {
            if (ContainsTBXMLText(args.Data, out string TBXMLstring))
            {
                // The effect is Copy only if the drag source allows Copy: with Copy|Move allowed
                // the effect is Copy, and with only Move allowed it is None.
                args.Effects = args.AllowedEffects & System.Windows.DragDropEffects.Copy;
            }
            else
            {
                args.Effects = System.Windows.DragDropEffects.None;
            }
            // Marked handled in both branches, so no other handler changes the effect.
            args.Handled = true;
        }

		private bool ContainsTBXMLText(System.Windows.IDataObject dataObject, out string value)
		{
            if (dataObject.GetDataPresent(System.Windows.DataFormats.Text))
            {
                string s = dataObject.GetData(System.Windows.DataFormats.Text) as string;
                // Only plain text that InteractionHelper accepts as Target Browser XML counts; any
                // other format or text is rejected.
                if (s != null && TwinCAT.Measurement.Scope.API.InteractionHelper.IsTargetBrowserXML(s)) //es ist text und ist tbxml
                {
                    value = s;
                    return true;
                }
            }

			value = null;
			return false;
        }

        /// <summary>
        /// Wird extra Handled um sich vom core zu entkoppeln
        /// </summary>
        /// <param name="args"></param>
        private void Drop(object args)
		{
            if (args is System.Windows.DragEventArgs dgArgs)
            {
                Drop(dgArgs);
            }
        }

        private void Drop(System.Windows.DragEventArgs args)
		{
			// Handled is set only when the data is accepted; AddInput parses and adds
			// synchronously, and the reload continues after this method returns.
			if(ContainsTBXMLText(args.Data, out string value))
			{
				AddInput(value);
                args.Handled = true;
            }
		}
		#endregion

		#region ChartMethoden
		/// <summary>
		/// Keeps the three flags in step with the canvas mouse mode. When a flag changes to true,
		/// its handler calls back here with the same mode, and that second call changes nothing
		/// further.
		/// </summary>
		protected virtual void SetZoomMode(MouseMode MouseMode)
		{
			Chart.Canvas.DefaultMouseMode = MouseMode;
			XZoom = MouseMode == MouseMode.ZoomHorizontalOnly;
			YZoom = MouseMode == MouseMode.ZoomVerticalOnly;
			XYZoom = MouseMode == MouseMode.Zoom;
		}
        #endregion

        protected internal override void OnTextColorChanged()
        {
            base.OnTextColorChanged();
            if (YAxis != null)
            {
                // Each source VM receives the color value itself, not a converted one, and colors
                // its own axis.
                YAxis.Color = ConvertColor(TextColor);
            }
            if (InputSources != null)
            {
                foreach (var axis in InputSources)
                {
                    axis.TextColor = TextColor;
                }
            }
        }

        protected internal override void OnBackgroundColorChanged()
        {
            base.OnBackgroundColorChanged();
            if (ChartControl != null)
            {
                ChartControl.BackColor = ConvertColor(BackgroundColor);
            }
        }

        protected internal override void OnEditorColorChanged()
        {
            base.OnEditorColorChanged();
            if (Chart != null)
            {
                Chart.Canvas.BackColor = ConvertColor(EditorColor);
            }
        }

        protected override void UpdateColors()
        {
            // Copies all base-class colors onto each source VM, the same way AddInputSource does
            // for a new one.
            if (InputSources != null)
            {
                foreach (var source in InputSources)
                {
                    source.CopyColors(this);
                }
            }
        }

        #region ChartHandler
        private async void Chart_ZoomEnds(object sender, ZoomEventArgs e)
		{
			// In Y or XY mode the Y axis is fixed to the range the user selected; in X or XY mode
			// each source takes the new X range and all sources reload, so XY mode does both.
			if (YZoom || XYZoom)
			{
				var axisRange = e.AxisRanges[YAxis];
				YAxis.Autoscale = false;
                YAxis.ManualRange = axisRange;
			}

			if(XZoom || XYZoom)
			{
				foreach (var source in InputSources)
				{
					source.Zoom(e);
				}
				await UpdateAll().ConfigureAwait(true);
			}
            
        }

        private async void Canvas_ClientSizeChanged(object sender, EventArgs e)
        {
            // Example: when the width changes from 800 to 1000 px, each source still at 800 is set
            // to 1000, and one UpdateAll follows. When no source changed, nothing reloads.
            int resolution = Chart.Canvas.ClientSize.Width;
            bool somethingChanged = false;
            // Iterates a copy, because the awaited update lets other code change the collection
            // afterwards.
            foreach (var vm in _InputSources.ToArray())
            {
                var source = vm.InputSource;
                if (source != null && source.Resolution != resolution)
                {
                    somethingChanged = true;
                    source.Resolution = resolution;
                }
            }
            
			if(somethingChanged)
				await UpdateAll().ConfigureAwait(true);
        }
        #endregion
        #region Initialisierungen
        private void InitCommands()
		{
			// Runs in the constructor before ChartControl is set; each setter raises
			// PropertyChanged for its command.
			DragDropCommand = new RelayCommand(OnDragDropCommand);
			DragEnterCommand = new RelayCommand(OnDragEnterCommand);
			DragOverCommand = new RelayCommand(OnDragOverCommand);
			ResetZoomCommand = new RelayCommand(OnResetZoomCommand);
			ZoomMaxCommand = new RelayCommand(OnZoomMaxCommand);
		}
		#endregion
		#region Dispose
		/// <summary>
		/// The sources are removed before the control is disposed. Setting ChartControl to null
		/// clears Chart through OnBeforeChartControlChanged, so the resize and zoom handlers are
		/// removed as well.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
                base.Dispose(disposing);
				// Dispose managed resources here
				if (disposing)
				{
                    // Iterates a copy, because RemoveSource removes entries from the collection
                    // being walked.
                    foreach (var inputsource in InputSources.ToArray())
                    {
						RemoveSource(inputsource);
					}

                    ChartControl?.Dispose();
                    ChartControl = null;
                    
					// Each command setter raises PropertyChanged as its command is cleared.
					DragDropCommand = null;
					DragEnterCommand = null;
					DragOverCommand = null;
					ResetZoomCommand = null;
					ZoomMaxCommand = null;
				}
			}

		}
		#endregion
	}
}
