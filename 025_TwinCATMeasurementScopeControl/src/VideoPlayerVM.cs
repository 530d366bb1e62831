using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using SysCol = System.Drawing.SystemColors;

namespace TwinCAT.Measurement.Scope.Control
{
	/// <summary>
	/// Form for showing/handling image/video streams of a Scope View
	/// </summary>
	public class VideoPlayerVM : ModelBase
	{
		#region Fields
		private Brush _TextColor;
		private Brush _InactiveTextColor;
		private Brush _TextBoxBackColor;
		private Brush _GridSplitColor;
		private Brush _HotColor;
		private Brush _SplitterColor;
		private Brush _BackColor;

		private TimeLineVM _TimeLineVM;
		private ScopeProject _ScopeProject;
		private ImageMarker _ImageMarker;
		private VideoStreamVM _VideoStreamVM;
		private bool _ShowTimeline;
		private ICommand _StartCommand;
		private ICommand _StopCommand;
		private ICommand _BackBigCommand;
		private ICommand _BackCommand;
		private ICommand _NextCommand;
		private ICommand _NextBigCommand;
		private ICommand _TimelineCommand;
		private ICommand _CopyClipboardCommand;
		private ICommand _DroppedElement;
		private ICommand _DragEnterCommand;
		private ICommand _DragOverCommand;
		#endregion

		#region Ctor
		/// <summary>
		/// Initializes a new instance of this view model
		/// </summary>
		public VideoPlayerVM()
			: base()
		{
			// Initialise basic commands
			VideoStreamVM = new ImageVideoStreamVM();

			StartCommand = new RelayCommand(o =>
				{
					if (ImageMarker != null)
					{
						ImageMarker.StartLivePlayback();
						ImageMarker.AttachToEnd();
					}
				});
			StopCommand = new RelayCommand(o =>
				{
					if (ImageMarker != null)
						ImageMarker.StopLivePlayback();
				});
			DroppedElement = new RelayCommand(o =>
				{ if (o is DragEventArgs arg) DroppedData(arg); });
			DragEnterCommand = new RelayCommand(o =>
				{ if (o is DragEventArgs arg) CheckDragDropType(arg); });
			DragOverCommand = new RelayCommand(o =>
				{ if (o is DragEventArgs arg) CheckDragDropType(arg); });
			BackBigCommand = new RelayCommand(o => { Scroll(false, false); });
			BackCommand = new RelayCommand(o =>
							{
								// The step repeats while the left button stays down. DoEvents
								// pumps messages between steps so the picture redraws and the
								// button state can change; without it the loop would block the UI
								// thread.
								if (o is MouseButtonEventArgs m)
									do
									{
										Scroll(false, true);
										System.Windows.Forms.Application.DoEvents();
									} while ((m.LeftButton == MouseButtonState.Pressed));
							});
			NextCommand = new RelayCommand(o =>
							{
								if (o is MouseButtonEventArgs m)
									do
									{
										Scroll(true, true);
										System.Windows.Forms.Application.DoEvents();
									} while ((m.LeftButton == MouseButtonState.Pressed));
							});
			NextBigCommand = new RelayCommand(o => { Scroll(true, false); });
			TimelineCommand = new RelayCommand(o => { ShowTimeline = !ShowTimeline; });
			CopyClipboardCommand =
				new RelayCommand(o => {

					// Copying the handler first keeps the call from failing if the last subscriber
					// detaches between the check and the call.
					var tmp = StartCopyClipboard;
					if (tmp !=null)
					{
						tmp(this, EventArgs.Empty);
					}
					
				});
		

			// Initialise properties
			ShowTimeline = false;
			TextColor = Brushes.Black;
			TextBoxBackColor = Brushes.WhiteSmoke;
			SelectedColor = new SolidColorBrush(Color.FromRgb(
				SysCol.Highlight.R, SysCol.Highlight.G, SysCol.Highlight.B));
			GridSplitColor = Brushes.DarkSlateGray;
			HotColor = new SolidColorBrush(Color.FromRgb(
				SysCol.MenuHighlight.R, SysCol.MenuHighlight.G, SysCol.MenuHighlight.B));
			SplitterColor = new SolidColorBrush(Color.FromRgb((byte)204, (byte)206, (byte)219));
		}
		#endregion

		#region Clipboard
		public event EventHandler StartCopyClipboard;
		#endregion

		#region Properties
		#region Colors
		/// <summary>
		/// Color of all texts
		/// </summary>
		public Brush TextColor
		{
			get { return _TextColor; }
			set
			{
				if (_TextColor != value)
				{
					_TextColor = value;
					TextColorChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal TextColor changes
		/// </summary>
		public void TextColorChanged()
		{
			RaisePropertyChanged("TextColor");
			if (TimeLineVM != null)
				TimeLineVM.TextColor = TextColor;
		}
		/// <summary>
		/// Color of all inactive texts
		/// </summary>
		public Brush InactiveTextColor
		{
			get { return _InactiveTextColor; }
			set
			{
				if (_InactiveTextColor != value)
				{
					_InactiveTextColor = value;
					InactiveTextColorChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal InactiveTextColor changes
		/// </summary>
		internal void InactiveTextColorChanged()
		{
			RaisePropertyChanged("InactiveTextColor");
		}
		/// <summary>
		/// Back color of all text boxes
		/// </summary>
		public Brush TextBoxBackColor
		{
			get { return _TextBoxBackColor; }
			set
			{
				if (_TextBoxBackColor != value)
				{
					_TextBoxBackColor = value;
					TextBoxBackColorChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal TextBoxBackColor changes
		/// </summary>
		public void TextBoxBackColorChanged()
		{
			RaisePropertyChanged("TextBoxBackColor");
		}
		/// <summary>
		/// Selection color of some elements
		/// </summary>
		private Brush _SelectedColor { get; set; }
		/// <summary>
		/// Selection color of some elements
		/// </summary>
		public Brush SelectedColor
		{
			get { return _SelectedColor; }
			set
			{
				if (_SelectedColor != value)
				{
					_SelectedColor = value;
					SelectedColorChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal SelectedColor changes
		/// </summary>
		public void SelectedColorChanged()
		{
			RaisePropertyChanged("SelectedColor");
		}
		/// <summary>
		/// Color to split single grid items
		/// </summary>
		public Brush GridSplitColor
		{
			get { return _GridSplitColor; }
			set
			{
				if (_GridSplitColor != value)
				{
					_GridSplitColor = value;
					GridSplitColorChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal GridSplitColor changes
		/// </summary>
		public void GridSplitColorChanged()
		{
			RaisePropertyChanged("GridSplitColor");
		}
		/// <summary>
		/// Color of numbers and buttons in hot-state
		/// </summary>
		public Brush HotColor
		{
			get { return _HotColor; }
			set
			{
				if (_HotColor != value)
				{
					_HotColor = value;
					HotColorChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal HotColor changes
		/// </summary>
		public void HotColorChanged()
		{
			RaisePropertyChanged("HotColor");
		}
		/// <summary>
		/// Color of all splitter elements
		/// </summary>
		public Brush SplitterColor
		{
			get { return _SplitterColor; }
			set
			{
				if (_SplitterColor != value)
				{
					_SplitterColor = value;
					SplitterColorChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal SplitterColor changes
		/// </summary>
		public void SplitterColorChanged()
		{
			RaisePropertyChanged("SplitterColor");
		}
		/// <summary>
		/// Window background color
		/// </summary>
		public Brush BackColor
		{
			get { return _BackColor; }
			set
			{
				if (_BackColor != value)
				{
					_BackColor = value;
					BackColorChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal BackColor changes
		/// </summary>
		public void BackColorChanged()
		{
			RaisePropertyChanged("BackColor");
		}
		#endregion
		#region General
		/// <summary>
		/// Currently loaded TimeLineVM
		/// </summary>
		public TimeLineVM TimeLineVM
		{
			get { return _TimeLineVM; }
			set
			{
				if (_TimeLineVM != value)
				{
					_TimeLineVM = value;
					TimeLineVMChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal TimelLineVM changes
		/// </summary>
		public void TimeLineVMChanged()
		{
			RaisePropertyChanged("TimeLineVM");
			// A newly set timeline takes over the current text colour so it matches the panel.
			if (TimeLineVM != null)
				TimeLineVM.TextColor = TextColor;
		}
		/// <summary>
		/// Scope-Project Root-Object
		/// </summary>
		public ScopeProject ScopeProject
		{
			get { return _ScopeProject; }
			set
			{
				if (_ScopeProject != value)
				{
					_ScopeProject = value;
					ScopeProjectChanged();
				}
			}
		}

		private void ScopeProjectChanged()
		{
			RaisePropertyChanged("ScopeProject");
			// The project is passed to the timeline only while it is shown; a timeline created
			// later receives the project in its constructor.
			if (ShowTimeline && (TimeLineVM != null))
				TimeLineVM.ScopeMember = ScopeProject;
		}
		/// <summary>
		/// Currently loaded ImageMarker
		/// </summary>
		public ImageMarker ImageMarker
		{
			get { return _ImageMarker; }
			set
			{
				if (_ImageMarker != value)
				{
					// The old marker is detached before the new one is stored, because
					// OnBeforeImageMarkerChanged works on the current ImageMarker.
					if (_ImageMarker != null)
						OnBeforeImageMarkerChanged();
					_ImageMarker = value;
					ImageMarkerChanged();
				}
			}
		}

		/// <summary>
		/// Called before the ImageMarker is replaced
		/// </summary>
		public void OnBeforeImageMarkerChanged()
		{
			// Clears the callback so the outgoing marker no longer asks this view model whether
			// the overview is visible.
			ImageMarker.ShowLiveOverview = null;
		}
		/// <summary>
		/// Event raised whenever the signal ImageMarker changes
		/// </summary>
		public void ImageMarkerChanged()
		{
			RaisePropertyChanged("ImageMarker");

			// The stream view model is recreated if it was cleared, so the marker can always be
			// passed on to an image stream.
			if (VideoStreamVM == null)
				VideoStreamVM = new ImageVideoStreamVM();

			if (VideoStreamVM is ImageVideoStreamVM imageVM)
				imageVM.ImageMarker = ImageMarker;

			// The marker gets a callback rather than a copy of the flag, so it always reads the
			// current ShowTimeline.
			if (ImageMarker != null)
				ImageMarker.ShowLiveOverview = ShowLiveImageOverview;
		}
		/// <summary>
		/// Gets or sets the video stream view model
		/// </summary>
		public VideoStreamVM VideoStreamVM
		{
			get { return _VideoStreamVM; }
			set
			{
				if (_VideoStreamVM != value)
				{
					_VideoStreamVM = value;
					VideoStreamVMChanged();
				}
			}
		}
		/// <summary>
		/// VideoStreamVM changed
		/// </summary>
		public void VideoStreamVMChanged()
		{
			RaisePropertyChanged("VideoStreamVM");
		}
		/// <summary>
		/// Returns/sets whether the small timeline image for video scrolling is visible
		/// </summary>
		public bool ShowTimeline
		{
			get { return _ShowTimeline; }
			set
			{
				if (_ShowTimeline != value)
				{
					_ShowTimeline = value;
					OnShowTimelineChanged();
				}
			}
		}
		internal event EventHandler ShowTimelineChanged;
		public void OnShowTimelineChanged()
		{
			// ShowTimelineChanged is raised before the timeline view model is created or disposed,
			// so its handlers see the new flag but the old TimeLineVM.
			ShowTimelineChanged?.Invoke(this, EventArgs.Empty);

			RaisePropertyChanged("ShowTimeline");
			// Turning the timeline off dereferences TimeLineVM, so it must be set when the flag
			// is cleared; ImageMarker is used only when one is assigned.
			if (ShowTimeline)
			{
				// A fresh timeline is built each time it is shown; hiding it disposes it and
				// clears the reference, so one is never reused.
				TimeLineVM = new TimeLineVM_Project(ScopeProject, ImageMarker);
				// The overview is started only for a marker that is not live.
				if (ImageMarker != null && ImageMarker.Live == false)
					ImageMarker.StartOverview(true);
			}
			else
			{
				if (ImageMarker != null)
					ImageMarker.StopOverview();
				TimeLineVM.Dispose();
				TimeLineVM = null;
			}
		}

		#endregion
		#region Commands
		/// <summary>
		/// Command to start playing back live stream of image marker
		/// </summary>
		public ICommand StartCommand
		{
			get { return _StartCommand; }
			set
			{
				if (value != _StartCommand)
				{
					_StartCommand = value;
				}
			}
		}
		/// <summary>
		/// Command to stop playing back live stream of image marker
		/// </summary>
		public ICommand StopCommand
		{
			get { return _StopCommand; }
			set
			{
				if (value != _StopCommand)
				{
					_StopCommand = value;
				}
			}
		}
		/// <summary>
		/// Command to scroll a larger time span backwards
		/// </summary>
		public ICommand BackBigCommand
		{
			get { return _BackBigCommand; }
			set
			{
				if (value != _BackBigCommand)
				{
					_BackBigCommand = value;
				}
			}
		}
		/// <summary>
		/// Command to scroll 1 image backwards
		/// </summary>
		public ICommand BackCommand
		{
			get { return _BackCommand; }
			set
			{
				if (value != _BackCommand)
				{
					_BackCommand = value;
				}
			}
		}
		/// <summary>
		/// Command to scroll 1 image forward
		/// </summary>
		public ICommand NextCommand
		{
			get { return _NextCommand; }
			set
			{
				if (value != _NextCommand)
				{
					_NextCommand = value;
				}
			}
		}
		/// <summary>
		/// Command to scroll a larger time span forwards
		/// </summary>
		public ICommand NextBigCommand
		{
			get { return _NextBigCommand; }
			set
			{
				if (value != _NextBigCommand)
				{
					_NextBigCommand = value;
				}
			}
		}
		/// <summary>
		/// Command to show time line
		/// </summary>
		public ICommand TimelineCommand
		{
			get { return _TimelineCommand; }
			set
			{
				if (value != _TimelineCommand)
				{
					_TimelineCommand = value;
				}
			}
		}
		/// <summary>
		/// Command to copy bitmap to clipboard
		/// </summary>
		public ICommand CopyClipboardCommand
		{
			get { return _CopyClipboardCommand; }
			set
			{
				if (value != _CopyClipboardCommand)
				{
					_CopyClipboardCommand = value;
				}
			}
		}

		/// <summary>
		/// Command to handle drag&drop data on the UI
		/// </summary>
		public ICommand DroppedElement
		{
			get { return _DroppedElement; }
			set
			{
				if (value != _DroppedElement)
				{
					_DroppedElement = value;
				}
			}
		}

		/// <summary>
		/// Command to handle the DragEnter-Event on the UI
		/// </summary>
		public ICommand DragEnterCommand
		{
			get { return _DragEnterCommand; }
			set
			{
				if (value != _DragEnterCommand)
				{
					_DragEnterCommand = value;
				}
			}
		}

		/// <summary>
		/// Command to handle the DragOver-Event on the UI
		/// </summary>
		public ICommand DragOverCommand
		{
			get { return _DragOverCommand; }
			set
			{
				if (value != _DragOverCommand)
				{
					_DragOverCommand = value;
				}
			}
		}
		#endregion
		#endregion
		#region Methods
		/// <summary>
		/// Passed to the marker as its ShowLiveOverview callback.
		/// </summary>
		private bool ShowLiveImageOverview() { return ShowTimeline; }
		private void Scroll(bool forward, bool oneFrame)
		{
			// Scrolling does nothing until a project, a marker and its image acquisition are all
			// set, so the buttons are inert before a recording is loaded.
			if (ScopeProject != null && ImageMarker is ImageMarker imageMarker && imageMarker.ImageAcquisition != null)
			{
				long scrollTime;
				// 10,000,000 is the step for the big back and next buttons; one frame steps by the
				// acquisition's SampleTime instead, so both are in the same unit as TimePosition.
				long scrollBigTime = 10000000L;

				if (forward)
					scrollTime = oneFrame ? imageMarker.TimePosition + imageMarker.ImageAcquisition.SampleTime :
						imageMarker.TimePosition + scrollBigTime;
				else
					scrollTime = oneFrame ? imageMarker.TimePosition - imageMarker.ImageAcquisition.SampleTime :
						imageMarker.TimePosition - scrollBigTime;

				// The target is clamped to the recorded range, so stepping past either end stops
				// at StartRecordTime or EndRecordTime and never wraps.
				if (ScopeProject.StartRecordTime > scrollTime)
					scrollTime = ScopeProject.StartRecordTime;
				if (scrollTime > ScopeProject.EndRecordTime)
					scrollTime = ScopeProject.EndRecordTime;

				imageMarker.TimePosition = scrollTime;
			}
		}
		internal DataObject GetDragData()
		{
			DataObject data = new DataObject();
			// The data is keyed by the Guid type name and carries only the marker's Guid.
			data.SetData(typeof(Guid).ToString(), ImageMarker.Guid);
			return data;
		}
		/// <summary>
		/// Event-handler for Drop_Event
		/// </summary>
		/// <param name="droppedElement">Dropped Element</param>
		internal void DroppedData(DragEventArgs droppedElement)
		{
			if (ImageMarker != null && droppedElement.Data != null)
			{
				if (droppedElement.Data.GetDataPresent("GUIDS")) // dropped a GUID ordinary member
				{
					if (droppedElement.Data.GetData("GUIDS") is Guid[] droppedGuids) // dropped a GUID ordinary member
					{
						List<object> dropped = new List<object>();
						foreach (Guid g in droppedGuids)
						{
							dropped.Add(g);
						}
						// A GUID drop only links; any other interaction type still marks the event
						// handled but does nothing.
						if (ImageMarker.PrepaireInteraction(dropped, (uint)droppedElement.KeyStates) == InteractionType.Link)
						{
							ImageMarker.Link(dropped);
							droppedElement.Effects = DragDropEffects.None;
						}
						droppedElement.Handled = true;
						return;
					}
				}
				// Reached only when no GUID array was present, since the GUID branch returns.
				if (droppedElement.Data.GetDataPresent("Text")) // dropped a Text
				{
					if (droppedElement.Data.GetData("Text") is string str) // dropped a Text
					{
						// Text is copied only when the drop was offered as a copy and the marker
						// also chooses Copy.
						if (droppedElement.Effects == DragDropEffects.Copy)
						{
							if (ImageMarker.PrepaireInteraction(new List<object>() { str }, (uint)droppedElement.KeyStates) == InteractionType.Copy)
							{
								ImageMarker.Copy(new List<object>() { str }, false, -1);
							}
						}
						droppedElement.Handled = true; //event handled
					}
				}
			}
		}
		/// <summary>
		/// Event-handler for DragOver_Event
		/// </summary>
		/// <param name="dragEventArgs">arguments</param>
		internal void CheckDragDropType(DragEventArgs dragEventArgs)
		{
			if (ImageMarker != null)
			{
				if (dragEventArgs.Data != null && dragEventArgs.Data.GetDataPresent("GUIDS"))
				{
					if (dragEventArgs.Data.GetData("GUIDS") is Guid[] droppedGuids) // dropped a GUID ordinary member
					{
						List<object> dropped = new List<object>();
						foreach (Guid g in droppedGuids)
						{
							dropped.Add(g);
						}
						InteractionType et = ImageMarker.PrepaireInteraction(dropped, (uint)dragEventArgs.KeyStates);
						// The interaction type is cast straight to DragDropEffects, so its numeric
						// values must match the effect values.
						dragEventArgs.Effects = (DragDropEffects)(int)et;
						dragEventArgs.Handled = true;
						return;
					}
				}
				if (dragEventArgs.Data != null && dragEventArgs.Data.GetDataPresent("Text"))
				{
					if (dragEventArgs.Data.GetData("Text") is string str) // dropped a Text
					{
						InteractionType et = ImageMarker.PrepaireInteraction(new List<object>() { str }, (uint)dragEventArgs.KeyStates);
						dragEventArgs.Effects = (DragDropEffects)(int)et;
						dragEventArgs.Handled = true; //event handled
						return;
					}
				}
			}
			// Any other data, or no marker, shows the "no drop" cursor, and the event is marked
			// handled so it does not bubble further.
			dragEventArgs.Effects = DragDropEffects.None;
			dragEventArgs.Handled = true; //event handled
		}
		#endregion
    }
}
