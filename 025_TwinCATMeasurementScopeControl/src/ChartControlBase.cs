using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.Presenter;
using TwinCAT.Scope2.Charting.ChartingBase;
using Chart = TwinCAT.Measurement.Scope.API.Model.Chart;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Provides a base class for all chart controls.
    /// </summary>
    public abstract class ChartControlBase : BasePresenter
    {
        #region Members
        private protected List<TriggerGroupPresenter> triggerGroups = new List<TriggerGroupPresenter>();
        private ChartStyle _style;
        private Chart _chart;
        private bool _suppressInvoke;
        private bool _canTransform;
        private Action _OpenCommentWindow;
        #endregion // Members


        #region Styles
        /// <summary>
        /// Gets or sets the style of the control.
        /// </summary>
        /// <value>The control's style.</value>
        protected ChartStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                // The hooks fire only on a real change, so assigning the same style again is a
                // no-op.
                if (_style != value)
                {
                    // only call the OnBeforeStyleChanged method, when the current style already exists
                    if (_style != null)
                        // gives the controls a chance to "unstyle" themselves when their _style is changed
                        this.OnBeforeStyleChanged();

                    // The field is replaced between the two hooks. OnBeforeStyleChanged sees the
                    // old style and OnStyleChanged sees the new one.
                    _style = value;

                    // gives the controls a chance to "style" themselves (when _style is not null)
                    this.OnStyleChanged();
                }
            }
        }

        /// <summary>
        /// Called before <see cref="Style"/> is changed.
        /// </summary>
        protected virtual void OnBeforeStyleChanged()
        {
        }

        /// <summary>
        /// Called when <see cref="Style"/> changed.
        /// </summary>
        protected virtual void OnStyleChanged()
        {
        }

        /// <summary>
        /// Gets the model to which this view belongs to.
        /// </summary>
        protected override MeasurementMemberBase Model
        {
            get { return Chart; }
        }
        #endregion // Styles


        #region Properties

        /// <summary>
        /// When the <see cref="System.Windows.Forms.DragEventArgs"/> will be prepared, this is only called when the chart is not dropable.
        /// </summary>
        public event EventHandler<System.Windows.Forms.DragEventArgs> DragOver;

        /// <summary>
        /// When data is dragged onto <see cref="Chart"/>.
        /// </summary>
        public event EventHandler<System.Windows.Forms.DragEventArgs> DragDrop;

        /// <summary>
        /// This Property is the reference of the model Chart in the data model. You can do things like navigation or chart changes with this reference.
        /// </summary>
        public Chart Chart
        {
            get { return _chart; }
            set
            {
                if (_chart != value)
                {
                    // OnChartChanging reads this.Chart, so it runs only when an old chart exists
                    // and before the field is overwritten.
                    if (_chart != null)
                        this.OnChartChanging();
                    _chart = value;
                    // This runs for a null chart as well, so ChartChanged is raised even when the
                    // view is detached.
                    this.OnChartChanged();
                }
            }
        }
        #endregion // Properties


        #region Events

        /// <summary>
        /// Occurs when <see cref="Chart"/> is changed (before).
        /// </summary>
        public event EventHandler ChartChanging;

        /// <summary>
        /// Raises the <see cref="ChartChanging"/> event.
        /// </summary>
        protected virtual void OnChartChanging()
        {
            // Setting Style to null here runs OnBeforeStyleChanged while the old chart is still
            // assigned, so subclasses can unstyle against the chart that owned the style.
            this.Style = null;
            // Handlers are detached from the outgoing chart before the field is replaced. Without
            // this, the old chart would keep calling into this view after the switch.
            this.Chart.MemberContentChanged -= Chart_MemberContentChanged;
            this.Chart.IsUpdatingChanged -= Chart_IsUpdating;

            ChartChanging?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when <see cref="Chart"/> is changed (done).
        /// </summary>
        public event EventHandler ChartChanged;

        /// <summary>
        /// Raises the <see cref="ChartChanged"/> event.
        /// </summary>
        protected virtual void OnChartChanged()
        {
            // When the new chart is null, no style is applied and no handlers are attached. The
            // event below is still raised.
            if (this.Chart != null)
            {
                // Assigning the chart's style goes through the Style setter, which fires the style
                // hooks.
                this.Style = Chart.Style;
                this.Chart.MemberContentChanged += Chart_MemberContentChanged;
                this.Chart.IsUpdatingChanged += Chart_IsUpdating;
            }

            ChartChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The loading state of the model chart is mirrored onto every chart canvas of the hosted
        /// ChartControl. It does nothing if the host is another kind of control.
        /// </summary>
        private void Chart_IsUpdating(object sender, EventArgs e)
        {
            if (sender is Chart chart && 
                UserControl is Scope2.Charting.ChartingBase.ChartControl chartControl)
            {
                foreach (var curChart in chartControl.Charts)
                {
                    curChart.Canvas.ShowLoadingState = chart.IsUpdating;
                }
            }
        }

        /// <summary>
        /// Called when <see cref="Chart"/> or members of it is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        protected virtual void Chart_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Added members are handled before removed ones. If one change both adds and removes a
            // ChartStyle, the style ends up null.
            foreach (var member in e.Added)
            {
                if (member is ChartStyle)
                {
                    this.Style = member as ChartStyle;
                }
            }

            // Any removed ChartStyle clears the style, whichever style is currently set.
            foreach (var member in e.Removed)
            {
                if (member is ChartStyle)
                {
                    this.Style = null;
                }
            }
        }
        #endregion // Events


        #region Methods

        /// <summary>
        /// Whether invoking on the control's thread is suppressed.
        /// </summary>
        public bool SuppressInvoke
        {
            get { return _suppressInvoke; }
            set { _suppressInvoke = value; }
        }

        /// <summary>
        /// Whether this control is in a transform edit window.
        /// </summary>
        public bool CanTransform
        {
            get { return _canTransform; }
            set
            {
                if (_canTransform != value)
                {
                    _canTransform = value;
                    this.OnCanTransformChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when <see cref="CanTransform"/> is changed.
        /// </summary>
        public event EventHandler CanTransformChanged;

        /// <summary>
        /// Raises the <see cref="CanTransformChanged" /> event.
        /// </summary>
        protected internal virtual void OnCanTransformChanged()
        {
            CanTransformChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Action to be called to open the comment window, containing e.g. the historical comments of the chart.
        /// </summary>
        public Action OpenCommentWindow
        {
            get { return _OpenCommentWindow; }
            set
            {
                if (_OpenCommentWindow != value)
                {
                  _OpenCommentWindow = value;
                  this.OnOpenCommentWindowChanged();
                }
            }
        }

        /// <summary>
        /// Called when property <see cref="OpenCommentWindow"/> has changed.
        /// </summary>
        protected virtual void OnOpenCommentWindowChanged()
        {
        }

        /// <summary>
        /// routes errors to the logging mechanism
        /// </summary>
        /// <param name="err">the exception to log</param>
        protected virtual void Errorhandler(Exception err)
        {
          // The error is forwarded to the current chart, so Chart must be set when this is called.
          this.Chart.Errorhandler(err);
        }
    
        /// <summary>
        /// Raises the drag over event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseDragOver(System.Windows.Forms.DragEventArgs e)
        {
            DragOver?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the drag drop event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseDragDrop(System.Windows.Forms.DragEventArgs e)
        {
            DragDrop?.Invoke(this, e);
        }

        /// <summary>
        /// Moves the marker to the next time or to the back time.
        /// </summary>
        /// <param name="sender">The sender which raised the event.</param>
        /// <param name="moveMarkerEventArgs">The <see cref="MoveMarkerEventArgs"/> instance containing the move marker event data.</param>
        internal void MoveMarker(object sender, MoveMarkerEventArgs moveMarkerEventArgs)
        {
            // The marker moves in steps of one fiftieth of the visible width, then is clamped into
            // the visible range. Example: PositionAbsolute 100, DisplayWidth 1000 and a marker at
            // 110 stepping back gives 90, which is clamped to 100.
            var newTime = moveMarkerEventArgs.Marker.TimePosition;
            // Sets the time of the marker back or forward 
            switch (moveMarkerEventArgs.MoveDirection)
            {
                case MoveDirection.back:
                    newTime -= Chart.DisplayWidth / 50;
                    break;
                case MoveDirection.next:
                    newTime += Chart.DisplayWidth / 50;
                    break;
                // For any other direction the marker keeps its time, but the clamp below still
                // applies.
                default:
                    break;
            }

            // Checking if the new time of the marker is in the valid chart range, if true set it in the marker.
            // If exceeds, set to minimum or maximum
            if (newTime < Chart.PositionAbsolute)
            {
                newTime = Chart.PositionAbsolute;
            }
            else if (newTime > Chart.PositionAbsolute + Chart.DisplayWidth)
            {
                newTime = Chart.PositionAbsolute + Chart.DisplayWidth;
            }
            // The result always lies within PositionAbsolute and PositionAbsolute + DisplayWidth.
            moveMarkerEventArgs.Marker.TimePosition = newTime;
        }
        #endregion // Methods


        #region Drag and drop functions

        #region ChartingChartControl_DnD

        /// <summary>
        /// Handles the DragOver event of the ChartingChartControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        protected void ChartingChartControl_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // With no chart, the effect set by the caller is left as it is. The event is forwarded
            // only if that effect is None.
            if (this.Chart != null)
            {
                // If files are dragged - show signs and determine what types can be dropped
                if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
                {
                    // Dropped files are always offered as Link. The DragDrop handler turns each
                    // file into a timestamp image trigger.
                    e.Effect = System.Windows.Forms.DragDropEffects.Link;
                }
                // If one GUID is dragged - may be Measurement or Channel
                else if (e.Data.GetDataPresent("System.Guid"))
                {
                    Guid guid = (Guid)e.Data.GetData("System.Guid");
                    // The chart decides the effect from the dragged object and the modifier keys
                    // in KeyState.
                    var interactionType = this.Chart.PrepaireInteraction(new List<object>() { guid }, (uint)e.KeyState);
                    e.Effect = (System.Windows.Forms.DragDropEffects)(interactionType);
                }
                else if (e.Data.GetDataPresent("Configurations"))
                {
                    e.Effect = (System.Windows.Forms.DragDropEffects)(Chart.PrepaireInteraction(InteractionHelper.GetConfigurations(e.Data), (uint)e.KeyState));
                }
                // If multiple GUIDs are dragged - may be Measurements or Channels
                else if (e.Data.GetDataPresent("GUIDS"))
                {
                    Guid[] guids = e.Data.GetData("GUIDS") as Guid[];
                    // If the GUIDS data is not a Guid array, the effect is left unchanged.
                    if (guids != null)
                    {
                        List<object> moveList = new List<object>();
                        foreach (Guid curId in guids)
                        {
                            moveList.Add(curId);
                        }

                        var interactionType = this.Chart.PrepaireInteraction(moveList, (uint)e.KeyState);
                        e.Effect = (System.Windows.Forms.DragDropEffects)(interactionType);
                    }
                }
                // if a TextString dragged
                else if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.UnicodeText))
                {
                    var s = (string)e.Data.GetData(System.Windows.Forms.DataFormats.UnicodeText);
                    var interactionType = this.Chart.PrepaireInteraction(new List<object>() { s }, (uint)e.KeyState);
                    e.Effect = (System.Windows.Forms.DragDropEffects)(interactionType);
                }
                else
                    e.Effect = DragDropEffects.None;
            }

            // Only drags that this chart rejects are passed on, so outer handlers can offer their
            // own effect.
            if (e.Effect == DragDropEffects.None)
                this.RaiseDragOver(e);
        }

        /// <summary>
        /// Handles the dragdrop event of the ChartingChartControl
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        protected void ChartingChartControl_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The effect chosen during DragOver selects the branch. Whatever the chart cannot
            // handle itself is forwarded through RaiseDragDrop.
            switch (e.Effect)
            {
                case DragDropEffects.Copy:
                    List<object> moveList = new List<object>();

                    // Only one primary format is collected, in this priority order. The highlight
                    // range below is appended in addition.
                    if (e.Data.GetDataPresent("System.Guid"))
                    {
                        moveList.Add(e.Data.GetData("System.Guid"));
                    }
                    else if (e.Data.GetDataPresent("GUIDS"))
                    {
                        Guid[] guids = e.Data.GetData("GUIDS") as Guid[];
                        if (guids != null)
                        {
                            foreach (Guid curId in guids)
                            {
                                moveList.Add(curId);
                            }
                        }
                    }
                    else if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.UnicodeText))
                    {
                        moveList.Add(e.Data.GetData(System.Windows.Forms.DataFormats.UnicodeText) as string);
                    }
                    else if (e.Data.GetDataPresent("Configurations"))
                    {
                        moveList.AddRange(InteractionHelper.GetConfigurations(e.Data));
                    }

                    // A highlighted channel range is added on top of whatever primary data was
                    // found, even when no primary format matched.
                    if (e.Data.GetDataPresent("HighlightChannelRangeDD"))
                    {
                        var obj = e.Data.GetData("HighlightChannelRangeDD") as List<object>;
                        if (obj != null)
                            moveList.AddRange(obj);
                    }

                    // The interaction is checked again at drop time. The list is copied only when
                    // the chart still answers Add, so a changed modifier state falls through to
                    // RaiseDragDrop.
                    if (moveList != null && moveList.Any() &&
                        this.Chart.PrepaireInteraction(moveList, (uint)e.KeyState) == InteractionType.Add)
                    {
                        // In Windows Forms, KeyState bit 32 is the Alt key. Holding Alt sets the
                        // boolean flag of Copy.
                        this.Chart.Copy(moveList, ((e.KeyState & 32) == 32), -1);
                    }
                    else
                        this.RaiseDragDrop(e);
                    break;
                case DragDropEffects.Link:
                    if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
                    {
                        var files = e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop) as string[];
                        // Each file path becomes its own timestamp image trigger, in the order the
                        // files were dropped.
                        foreach (var file in files)
                        {
                            Chart.AddTimestampImageTrigger(file);
                        }
                    }
                    else
                        this.RaiseDragDrop(e);
                    break;
                case DragDropEffects.Move:
                    if (e.Data.GetDataPresent("System.Guid"))
                    {
                        var draggedObject = e.Data.GetData("System.Guid");
                        if (draggedObject != null && draggedObject is Guid)
                        {
                            Guid guid = (Guid)draggedObject;
                            if (this.Chart.PrepaireInteraction(new List<object>() { draggedObject }, (uint)e.KeyState) == InteractionType.Move)
                            {
                                Chart.Move(guid, -1);
                                // This break leaves the whole switch, so a handled single move
                                // never reaches RaiseDragDrop.
                                break;
                            }
                        }
                        // Reached when the data is not a Guid or the chart does not answer Move.
                        this.RaiseDragDrop(e);
                    }
                    else if (e.Data.GetDataPresent("GUIDS"))
                    {
                        // Multiple membes are moved
                        Guid[] guids = e.Data.GetData("GUIDS") as Guid[];
                        // If the GUIDS data is not a Guid array, nothing happens and the event is
                        // not forwarded.
                        if (guids != null)
                        {
                            moveList = new List<object>();
                            foreach (Guid curId in guids)
                            {
                                moveList.Add(curId);
                            }

                            if (this.Chart.PrepaireInteraction(moveList, (uint)e.KeyState) == InteractionType.Move)
                            {
                                // The array itself is passed here. The object list is only used
                                // for the interaction check.
                                this.Chart.Move(guids.ToList(), false, -1);
                            }
                            else
                                this.RaiseDragDrop(e);
                        }
                    }
                    else
                        this.RaiseDragDrop(e);
                    break;
                default:
                    this.RaiseDragDrop(e);
                    break;
            }
        }
        #endregion // ChartingChartControl_DnD

        #endregion // Drag and drop functions


        #region context menu

        /// <summary>
        /// Adds the marker to the project
        /// </summary>
        /// <param name="timestamp">The clicked timestamp.</param>
        private void addProjectTimeMarker(long timestamp)
        {
          // GetMarkerContainerFromProject is a delegate that may be unset. With no chart or no
          // delegate, nothing is added.
          if (Chart != null && Chart.GetMarkerContainerFromProject != null)
          {
            // Passing true here, unlike the false used in the menu builders, is the request used
            // when adding a marker.
            Chart.GetMarkerContainerFromProject(true).AddMember(createTimeMarker(timestamp));
          }
        }

        /// <summary>
        /// Adds the marker to the chart
        /// </summary>
        /// <param name="timestamp">The clicked timestamp.</param>
        private void addTimeMarker(long timestamp)
        {
            addMarker(Chart, createTimeMarker(timestamp));
        }

        /// <summary>
        /// Adds the marker to the axisgroup
        /// </summary>
        /// <param name="parentAxisGroup">The parent axis group.</param>
        /// <param name="timestamp">The clicked timestamp.</param>
        private void addTimeMarker(AxisGroup parentAxisGroup, long timestamp)
        {
            addMarker(parentAxisGroup, createTimeMarker(timestamp));
        }

        /// <summary>
        /// creates a <see cref="TimeMarker"/> at the given timestamp
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>the created TimeMarker</returns>
        private TimeMarker createTimeMarker(long timestamp)
        {
            var timeMarker = new TimeMarker();
            setTimeMarkerPosition(timeMarker, timestamp);
            return timeMarker;
        }

        /// <summary>
        /// Adds a xMarker to a parent.
        /// </summary>
        /// <param name="markerContainerParent">The parent.</param>
        /// <param name="xPosition">The x-position of the mouse (0..1).</param>
        protected void addXMarker(MeasurementMemberContainerBase markerContainerParent, float xPosition)
        {
            // The position is stored as given, expected in the range 0..1.
            var markerContainerContainerBase = markerContainerParent;
            var marker = new Marker();
            // An X-marker uses Horizontal orientation. setMarkerPosition relies on this pairing to
            // choose x or y.
            marker.Orientation = CursorAlignment.Horizontal;
            marker.AttachToAxis = true;
            marker.Position = xPosition;
            addMarker(markerContainerContainerBase, marker);
        }

        /// <summary>
        /// Adds a yMarker to a parent.
        /// </summary>
        /// <param name="markerContainerParent">The parent.</param>
        /// <param name="yPosition">The y-position of the mouse (0..1).</param>
        protected void addYMarker(MeasurementMemberContainerBase markerContainerParent, float yPosition)
        {
            var markerContainerContainerBase = markerContainerParent;
            var marker = new Marker();
            // A Y-marker uses Vertical orientation, so setMarkerPosition gives it the y value.
            marker.Orientation = CursorAlignment.Vertical;
            marker.AttachToAxis = true;
            marker.Position = yPosition;
            addMarker(markerContainerContainerBase, marker);
        }

        /// <summary>
        /// Adds the marker to the parent member
        /// </summary>
        /// <param name="parentMember">The parent member.</param>
        /// <param name="marker">The marker.</param>
        private void addMarker(MeasurementMemberContainerBase parentMember, Marker marker)
        {
            // A null parent silently drops the marker.
            if (parentMember != null)
            {
                // Each parent holds at most one MarkerContainer that this code uses. The first one
                // found is reused, and one is created only when none exists.
                var markerPackage = parentMember.FirstOrDefault<MarkerContainer>();
                // if no MarkerPackage exists it is created
                if (markerPackage == null)
                {
                    markerPackage = new MarkerContainer();
                    parentMember.AddMember(markerPackage);
                }

                // The container is attached to the parent before the marker is added, so the
                // marker always lands in a container the parent owns.
                markerPackage.AddMember(marker);
            }
        }

        /// <summary>
        /// sets the position with the timestamp
        /// </summary>
        /// <param name="timeMarker">The timemarker.</param>
        /// <param name="timestamp">The timestamp.</param>
        private void setTimeMarkerPosition(TimeMarker timeMarker, long timestamp)
        {
            // The marker gets the Position in the new axisGroup
            timeMarker.AttachToAxis = true;
            // For the visibility of the marker
            timeMarker.Position = timestamp;
            // Position drives where the marker is drawn and TimePosition holds its time. Both are
            // set to the same timestamp.
            timeMarker.TimePosition = timestamp;
        }

        /// <summary>
        /// sets the position with the x and y-positions
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="xPosition">The x-position of the mouse (0..1).</param>
        /// <param name="yPosition">The y-position of the mouse (0..1).</param>
        private void setMarkerPosition(TwinCAT.Measurement.Scope.API.Model.Marker marker, float xPosition, float yPosition)
        {
            if (marker != null)
            {
                // Any orientation other than Horizontal takes the y value.
                if (marker.Orientation == CursorAlignment.Horizontal)
                {
                    marker.Position = xPosition;
                }
                else
                {
                    marker.Position = yPosition;
                }
            }
        }

        /// <summary>
        /// True when it is allowed to add a Chart TimeMarker. Can be overriden by child classes. FFT chart e.g. has no chart markers.
        /// </summary>
        protected virtual bool CanAddChartTimemarker
        {
            get { return true; }
        }

        /// <summary>
        /// Preparation for adding a marker. Method is called by the right click menu.
        /// </summary>
        /// <param name="parentAxisGroup">The parent axis group.</param>
        /// <param name="timestamp">The clicked timestamp.</param>
        /// <returns>A list of new context menu items in which the marker will be added.</returns>
        protected List<ContextMenuItem> PrepairAddMarkerItems(
            AxisGroup parentAxisGroup, long timestamp)
        {
            var addMarkerItems = new List<ContextMenuItem>();

            // Charts without chart markers get one flat item that always adds to the project.
            if (this.CanAddChartTimemarker)
            {
                // item is filled with the timestamp, it creates an TimeMarker
                var addProjectMarkerItem = new ContextMenuItem("Add Timemarker");

                addProjectMarkerItem.SubMenus.Add(new ContextMenuItem("Project", (o, e) => this.addProjectTimeMarker(timestamp)));

                addProjectMarkerItem.SubMenus.Add(new ContextMenuItem("Chart", (o, e) => this.addTimeMarker(timestamp)));

                // The Axis entry is offered only when the click hit an axis group.
                if (parentAxisGroup != null)
                {
                    addProjectMarkerItem.SubMenus.Add(new ContextMenuItem("Axis", (o, e) => this.addTimeMarker(parentAxisGroup, timestamp)));

                }

                addMarkerItems.Add(addProjectMarkerItem);
            }
            else
            {
                addMarkerItems.Add(new ContextMenuItem("Add Timemarker", (o, e) => this.addProjectTimeMarker(timestamp)));
            }


            return addMarkerItems;
        }

        /// <summary>
        /// Preparation for adding a marker. Method is called by the ChartingBase.
        /// </summary>
        /// <param name="parentAxisGroup">The parent axis group.</param>
        /// <param name="timestamp">The clicked timestamp.</param>
        /// <param name="xValue">The showed x-value in the context menu item</param>
        /// <param name="yValue">The showed y-value in the context menu item</param>
        /// <returns>A list of new context menu items in which the marker will be added.</returns>
        protected virtual List<ContextMenuItem> PrepairAddMarkerItems(AxisGroup parentAxisGroup, long timestamp, float xValue, float yValue)
        {
            // The time-marker items always come first, followed by the X- and Y-marker items.
            var addMarkerItems = this.PrepairAddMarkerItems(parentAxisGroup, timestamp);

            // If an axis is available, X- and Y-Markers can be created too
            if (parentAxisGroup != null)
            {
                // menu item is filled with the x-Value, it creates an XMarker
                if (parentAxisGroup.CanAddXMarker())
                    addMarkerItems.Add(new ContextMenuItem("Add X-Marker", (o, e) => this.addXMarker(parentAxisGroup, xValue)));

                // menu item is filled with the y-Value, it creates an YMarker
                if (parentAxisGroup.CanAddYMarker())
                    addMarkerItems.Add(new ContextMenuItem("Add Y-Marker", (o, e) => this.addYMarker(parentAxisGroup, yValue)));
            }

            return addMarkerItems;
        }

        /// <summary>
        /// Gets the menu item for update a marker's position.
        /// </summary>
        /// <param name="channelName">The channel name (to determine the axis if the axis' name is not unique in the chart).</param>
        /// <param name="newTimestamp">The new timestamp.</param>
        /// <param name="xValue">The x value.</param>
        /// <param name="yValue">The y value.</param>
        /// <returns>A new context menu item which can be executed by the user.</returns>
        protected ContextMenuItem PrepairUpdateMarkerPositionItem(
            string channelName, long newTimestamp, float xValue, float yValue)
        {
            // The first axis group holding a channel with this name is used. If none matches, it
            // is null and only chart and project markers are listed.
            var parentAxisGroup = this.Chart.GetSubMember<AxisGroup>().FirstOrDefault(x =>
                x.Any<Channel>(y => y.Name == channelName));

            return this.PrepairUpdateMarkerPositionItem(parentAxisGroup, newTimestamp, xValue, yValue);
        }

        /// <summary>
        /// Gets the menu item for update a marker's position.
        /// </summary>
        /// <param name="parentAxisGroup">The parent axis group.</param>
        /// <param name="newTimestamp">The new timestamp.</param>
        /// <param name="xValue">The x value.</param>
        /// <param name="yValue">The y value.</param>
        /// <returns>A new context menu item which can be executed by the user.</returns>
        protected ContextMenuItem PrepairUpdateMarkerPositionItem(
            AxisGroup parentAxisGroup, long newTimestamp, float xValue, float yValue)
        {
            // Submenus are filled in the order axis, chart, project, so axis markers appear on
            // top.
            var item = new ContextMenuItem("Get marker to position");

            appendMemberMarker(newTimestamp, xValue, yValue, parentAxisGroup, item);
            appendMemberMarker(newTimestamp, xValue, yValue, this.Chart, item);
            appendProjectMarker(newTimestamp, item);

            // Null is returned instead of an empty menu when no marker can be moved.
            if (isItemFilled(item))
                return item;

            return null;
        }

        private void appendProjectMarker(long newTimestamp, ContextMenuItem updatePosItem)
        {
            // Passing false here, unlike the true used when adding, is the request used when only
            // listing markers. A missing chart or delegate yields no items.
            var markerContainerContainerBase = this.Chart?.GetMarkerContainerFromProject?.Invoke(false);

            if (markerContainerContainerBase != null)
            {
                // Only unlocked time markers from the project are listed, ordered by sort priority
                // and then name.
                foreach (var timeMarker in API.Helper.IEnumerableExtension.OrderBySortPrioAndName(markerContainerContainerBase.GetUnlockedUserUsableMarker().OfType<TimeMarker>()))
                {
                    addTimeMarkerItemToParentItem(updatePosItem, newTimestamp, timeMarker);
                }
            }
        }
        private void appendMemberMarker(long newTimestamp, float xValue, float yValue, MeasurementMemberContainerBase markerContainerContainer, ContextMenuItem updatePosItem)
        {
            // Only unlocked markers can be repositioned. Time markers get the timestamp and others
            // get the x or y value.
            foreach (var marker in getMarkers(markerContainerContainer, true))
            {
                var timeMarker = marker as TimeMarker;
                if (timeMarker != null)
                {
                    addTimeMarkerItemToParentItem(updatePosItem, newTimestamp, timeMarker);
                }
                else
                {
                    addMarkerItemToParentItem(updatePosItem, xValue, yValue, marker);
                }
            }
        }

        private IEnumerable<Marker> getMarkers(MeasurementMemberContainerBase markerContainerContainingMember, bool onlyUnlocked)
        {
            // A null member or one without a MarkerContainer yields an empty sequence, never null.
            if (markerContainerContainingMember != null)
            {
                // markers are referenced in the marker package
                var markerContainer = markerContainerContainingMember.FirstOrDefault<MarkerContainer>();
                if (markerContainer != null)
                {
                    // Markers are ordered by sort priority and name, so menu order stays stable
                    // between openings.
                    if (onlyUnlocked)
                    {
                        return API.Helper.IEnumerableExtension.OrderBySortPrioAndName(markerContainer.GetUnlockedUserUsableMarker());
                    }

                    return API.Helper.IEnumerableExtension.OrderBySortPrioAndName(markerContainer.GetUserUsableMarker());
                }
            }
            return Enumerable.Empty<TimeMarker>();
        }

        /// <summary>
        /// Addes a time marker to the HintingArgs MenuItem.
        /// </summary>
        /// <param name="parentItem">The hinting args.</param>
        /// <param name="newTimestamp">The new timestamp.</param>
        /// <param name="timeMarker">The time marker.</param>
        private void addTimeMarkerItemToParentItem(
            ContextMenuItem parentItem,
            long newTimestamp,
            TimeMarker timeMarker)
        {
            // items name is filled with the markers name,
            // it updates the marker's position
            parentItem.SubMenus.Add(new ContextMenuItem(
                                            timeMarker.Name,
                                            (o, e) => this.setTimeMarkerPosition(timeMarker, newTimestamp)));
        }

        /// <summary>
        /// Addes a marker to the HintingArgs MenuItem.
        /// </summary>
        /// <param name="parentItem">The hinting args.</param>
        /// <param name="xPosition">The x-position of the mouse (0..1).</param>
        /// <param name="yPosition">The y-position of the mouse (0..1).</param>
        /// <param name="marker">The Marker.</param>
        private void addMarkerItemToParentItem(ContextMenuItem parentItem, float xPosition, float yPosition, Marker marker)
        {
            // items name is filled with the markers name
            // it updates the marker's position
            parentItem.SubMenus.Add(new ContextMenuItem(marker.Name, (o, e) => this.setMarkerPosition(marker, xPosition, yPosition)));
        }

        /// <summary>
        /// Gets the menu item for navigate to a time marker.
        /// </summary>
        /// <param name="channelName">The channel name (to determine the axis if the axis' name is not unique in the chart).</param>
        /// <returns>A new context menu item which can be executed by the user.</returns>
        protected ContextMenuItem PrepairGotoMarkerPositionItem(string channelName)
        {
            var parentAxisGroup = this.Chart.GetSubMember<AxisGroup>().FirstOrDefault(x =>
                x.Any<Channel>(y => y.Name == channelName));

            return this.PrepairGotoMarkerPositionItem(parentAxisGroup);
        }

        /// <summary>
        /// Gets the menu item for navigate to a time marker.
        /// </summary>
        /// <param name="parentAxisGroup">The parent axis group.</param>
        /// <returns>A new context menu item which can be executed by the user.</returns>
        protected ContextMenuItem PrepairGotoMarkerPositionItem(AxisGroup parentAxisGroup)
        {
            // Null means no goto menu is shown.
            if (Chart == null)
            {
                return null;
            }
            // A chart with a MasterChart set follows its master, so jumping is offered only on the
            // master.
            if (Chart.MasterChart != Guid.Empty)
            {
                // slaves do not move -> only the master is relevant
                return null;
            }

            var item = new ContextMenuItem("Goto markerposition");

            // Unlike the update menu, locked markers are listed too, because jumping does not
            // change them.
            this.appendMemberMarker_GotoMarker(parentAxisGroup, item);
            this.appendMemberMarker_GotoMarker(this.Chart, item);
            this.appendProjectMarker_GotoMarker(item);


            // Null is returned instead of an empty menu when there is no marker to jump to.
            if (isItemFilled(item))
                return item;

            return null;
        }

        private void appendProjectMarker_GotoMarker(ContextMenuItem gotoPosItem)
        {
            var markerContainerContainerBase = Chart?.GetMarkerContainerFromProject?.Invoke(false);
            if (markerContainerContainerBase != null)
            {
                foreach (var timeMarker in API.Helper.IEnumerableExtension.OrderBySortPrioAndName(markerContainerContainerBase.GetUserUsableMarker().OfType<TimeMarker>()))
                {
                    addTimeMarkerItemToParentItem_GotoMarker(gotoPosItem, timeMarker);
                }
            }
        }
        private void appendMemberMarker_GotoMarker(MeasurementMemberContainerBase markerContainerContainer, ContextMenuItem gotoPosItem)
        {
            foreach (var marker in getMarkers(markerContainerContainer, false))
            {
                var timeMarker = marker as TimeMarker;
                if (timeMarker != null)
                {
                    addTimeMarkerItemToParentItem_GotoMarker(gotoPosItem, timeMarker);
                }
                else
                {
                    // Non-time markers are routed to the overridable gotoMarkerPosition, which
                    // does nothing in this base class.
                    addMarkerItemToParentItem_GotoMarker(gotoPosItem, markerContainerContainer, marker);
                }
            }
        }

        /// <summary>
        /// Adds the time marker item to the context menu to goto the given time marker.
        /// </summary>
        /// <param name="parentItem">The context menu parent item</param>
        /// <param name="timeMarker">The time marker to goto</param>
        private void addTimeMarkerItemToParentItem_GotoMarker(ContextMenuItem parentItem, TimeMarker timeMarker)
        {
            parentItem.SubMenus.Add(new ContextMenuItem(
                                            timeMarker.Name,
                                            (o, e) => this.gotoTimeMarkerPosition(timeMarker)));
        }

        /// <summary>
        /// Adds the marker item to the context menu to goto the given marker.
        /// </summary>
        /// <param name="parentItem"></param>
        /// <param name="markerContainerContainer"></param>
        /// <param name="marker"></param>
        private void addMarkerItemToParentItem_GotoMarker(ContextMenuItem parentItem, MeasurementMemberContainerBase markerContainerContainer, Marker marker)
        {
              parentItem.SubMenus.Add(new ContextMenuItem(
                                              marker.Name,
                                              (o, e) => this.gotoMarkerPosition(markerContainerContainer, marker)));
        }

        private void gotoTimeMarkerPosition(TimeMarker timeMarker)
        {
            if (this.Chart != null && timeMarker != null)
            {
                // The view jumps to the marker time with an offset factor of 0.2.
                this.Chart.JumpToWithOffset(timeMarker.TimePosition, 0.2);
            }
        }

        /// <summary>
        /// At other chart types than horizontal X/Y we need custom handling for goto.
        /// </summary>
        /// <param name="markerContainerContainer"></param>
        /// <param name="marker"></param>
        protected virtual void gotoMarkerPosition(MeasurementMemberContainerBase markerContainerContainer, Marker marker)
        {
        }

        /// <summary>
        /// Determines whether the specified item's SubMenus is null or if there are no SubMenus.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if the item's SubMenus is not null and there are a few SubMenus, otherwise <c>false</c>.</returns>
        private bool isItemFilled(ContextMenuItem item)
        {
            // Both a null submenu list and an empty one count as empty.
            return item.SubMenus != null && item.SubMenus.Count > 0;
        }

        #endregion    // context menu



        #region operations

        #region ScopeControl Interface

        /// <summary>
        /// Starts the online display (calls the Chart to start).
        /// </summary>
        internal virtual void StartDisplay()
        {
            try
            {
                this.Chart.StartDisplay();
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Stops the online display (calls the Chart to stop).
        /// </summary>
        internal virtual void StopDisplay()
        {
            try
            {
                this.Chart.StopDisplay();
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Scrolls the display left (back) by the width of the display/2.
        /// </summary>
        internal virtual void ScrollBigLeft()
        {
            try
            {
                // backward => left
                this.Chart.ScrollBig(Direction.Reverse);
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Scrolls the display right (forward) by the width of the display/2.
        /// </summary>
        internal virtual void ScrollBigRight()
        {
            try
            {
                // forward => right
                this.Chart.ScrollBig(Direction.Forward);
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Scrolls the display left (back) by 1/50th width of the display.
        /// </summary>
        /// <param name="positionChanged">Whether the slider shows a position change</param>
        /// <param name="time">The time in milliseconds when the display was scrolled last</param>
        internal virtual void ScrollSmallLeft(ref bool positionChanged, ref int time)
        {
            // Scrolling is throttled to at most one step per 100 ms. Example: last scroll at 1000
            // and TickCount at 1050 gives a difference of 50, so no scroll. Subtracting the int
            // tick counts stays correct across the TickCount wrap in unchecked arithmetic.
            if (positionChanged && Environment.TickCount - time > 100)
            {
                // Both ref values are updated only when a step is taken, so the caller's state
                // tracks the last real scroll.
                time = Environment.TickCount;
                // reset
                positionChanged = false;
                // backward => left
                this.Chart.Scroll(Direction.Reverse);
            }
            else
                Application.DoEvents();
        }

        /// <summary>
        /// Scrolls the display right by 1/50th width of the display.
        /// </summary>
        /// <param name="positionChanged">Whether the slider shows a position change</param>
        /// <param name="time">The time in milliseconds when the display was scrolled last</param>
        internal virtual void ScrollSmallRight(ref bool positionChanged, ref int time)
        {
            if (positionChanged && Environment.TickCount - time > 100)
            {
                time = Environment.TickCount;
                // reset
                positionChanged = false;
                // forward => right
                this.Chart.Scroll(Direction.Forward);
            }
            else
                Application.DoEvents();
        }

        /// <summary>
        /// Activate Y-Panning mode
        /// </summary>
        internal virtual void ActivateYPanMode()
        {
        }

        /// <summary>
        /// Activate Y-Zoom mode
        /// </summary>
        internal virtual void ActivateYZoomMode()
        {
        }

        /// <summary>
        /// Activate X-Panning mode
        /// </summary>
        internal virtual void ActivateXPanMode()
        {
        }

        /// <summary>
        /// Activate X-Zoom mode
        /// </summary>
        internal virtual void ActivateXZoomMode()
        {
        }

        /// <summary>
        /// Activate XY-Panning mode
        /// </summary>
        internal virtual void ActivateXYPanMode()
        {
        }

        /// <summary>
        /// Activate XY-Zoom mode
        /// </summary>
        internal virtual void ActivateXYZoomMode()
        {
        }
        /// <summary>
        /// Activate XYZ-PointZoom mode
        /// </summary>
        internal virtual void ActivateXYZPointZoomMode()
        {
        }

        /// <summary>
        /// Activate Panning XYZ mode
        /// </summary>
        internal virtual void ActivatePanningXYZMode()
        {
        }

        /// <summary>
        /// Activate the chart's modify mode for the specific kind of interaction.
        /// </summary>
        /// <param name="interaction">Interaction to activate</param>
        internal virtual void ActivateModifyMode(Interactions interaction)
        {
        }

        /// <summary>
        /// Activate the chart's modify mode for select (reset). 
        /// </summary>
        internal virtual void ActivateSelectMode()
        {
        }

        /// <summary>
        /// Activate the chart's modify mode for the specific kind of transformation (which will open an editor).
        /// Not implemented in base, implemented in childs.
        /// </summary>
        /// <param name="transformation">Transformation to edit</param>
        internal virtual void ActivateTransformMode(Transformations transformation)
        {
        }

        /// <summary>
        /// Applies the active Transform (works also when user closes the Transform window on its own).
        /// </summary>
        internal virtual void ApplyTransform()
        {
        }

        /// <summary>
        /// Discards any changes while editing transform.
        /// </summary>
        internal virtual void DiscardTransform()
        {
        }

        /// <summary>
        /// Rescales the axes for the measurements
        /// </summary>
        internal virtual void Rescale()
        {
            if (Chart != null)
            {
                // Rescaling is wrapped in a position multi-command, so it becomes one undo step.
                MeasurementMultiCommand cmd = Chart.StartPositionMultiCommand();
                try
                {
                    Chart.Rescale();
                }
                catch (Exception err)
                {
                    Errorhandler(err);
                }
                finally
                {
                    // The command is closed in finally, so a failed rescale still ends the command
                    // it began.
                    if (cmd != null)
                        Chart.EndPositionMultiCommand(cmd, false);
                }
            }
        }

        /// <summary>
        /// Zoom Max out
        /// </summary>
        internal virtual void ZoomMaxOut()
        {
            if (Chart != null)
            {
                // Zooming out is recorded as a single position undo step, like Rescale.
                MeasurementMultiCommand cmd = Chart.StartPositionMultiCommand();
                try
                {
                    Chart.ZoomOutMax();
                }
                catch (Exception err)
                {
                    Errorhandler(err);
                }
                finally
                {
                    if (cmd != null)
                        Chart.EndPositionMultiCommand(cmd, false);
                }
            }
        }

        /// <summary>
        /// Undos the last position change (e.g. scrolling, zooming, panning)
        /// </summary>
        internal virtual void Undo()
        {
            try
            {
                // With no chart, undo does nothing.
                this.Chart?.UndoPosition();
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Redos the last position change (e.g. scrolling, zooming, panning)
        /// </summary>
        internal virtual void Redo()
        {
            try
            {
                this.Chart?.RedoPosition();
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }
        #endregion // ScopeControl Interface

        /// <summary>
        /// Runs the given <see cref="MethodInvoker"/> thread safe.
        /// </summary>
        /// <param name="dg">The method.</param>
        protected override void Invoke(MethodInvoker dg)
        {
            this.SaveInvokation(() =>
            {
                // UserControl is read once so the checks and the call use the same instance.
                var control = UserControl;
                // The call is marshalled only when it comes from another thread and marshalling is
                // not suppressed. Otherwise it runs at once on the calling thread.
                if (control != null &&
                    control.InvokeRequired &&
                    !this.SuppressInvoke)
                {
                    try
                    {
                        control.Invoke(dg);
                    }
                    catch (ObjectDisposedException)
                    {
                        // A control disposed during the call makes the invocation a silent no-op.
                        return;
                    }
                }
                else
                    dg.Invoke();
            });

        }

        /// <summary>
        /// Begins the invoke of a given <see cref="MethodInvoker"/> thread safe.
        /// </summary>
        /// <param name="dg">The method.</param>
        protected void BeginInvoke(MethodInvoker dg)
        {
            this.SaveInvokation(new Action(() =>
            {
                var control = UserControl;
                if (control != null &&
                control.InvokeRequired &&
                    !this.SuppressInvoke)
                {
                    try
                    {
                        // Unlike Invoke, this queues the delegate and returns at once when
                        // marshalling applies. On the owning thread it still runs synchronously.
                        control.BeginInvoke(dg);
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                }
                else
                    dg.Invoke();
            }));
        }
        #endregion // operations


        #region operations

        #region IDisposable Members

        /// <summary>
        /// Called when disposed.
        /// </summary>
        /// <param name="disposing">Whether managed resources shall be disposed (disposing) or only native resources should be disposed (only when not disposing).</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs once. Setting Chart to null goes through OnChartChanging, which
            // detaches the event handlers and clears the style.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // release managed resources
                    this.Chart = null;
                }
            }

            this.disposed = true;
        }
        #endregion // IDisposable Members
        #endregion // operations

        public abstract System.Windows.Forms.UserControl UserControl { get; }

        /// <summary>
        /// Prints to the bitmap.
        /// </summary>
        /// <param name="xDpi">The x-Axis dots per inch for the bitmap.</param>
        /// <param name="yDpi">The y-Axis dots per inch for the bitmap.</param>
        /// <returns>The result as bitmap.</returns>
        public virtual Bitmap DrawToBitmap(double xDpi = 96, double yDpi = 96)
        {
            try
            {
                // With no control, or if drawing throws, the result is null.
                if (this.UserControl != null)
                {
                    var bitmap = new Bitmap(this.UserControl.Width, this.UserControl.Height);
                    bitmap.SetResolution((float)xDpi, (float)yDpi);
                    this.UserControl.DrawToBitmap(bitmap, new Rectangle(0, 0, (int)(this.UserControl.Width * (xDpi/96.0)), (int)(this.UserControl.Height * (yDpi/96.0))));
                    return bitmap;
                }
            }
            catch (Exception err)
            {
                // Errors are passed to the chart's handler, so this path expects Chart to be
                // assigned.
                this.Errorhandler(err);
            }

            return null;
        }
    }
}
