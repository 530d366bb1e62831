using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Control;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.Scope2.Tools.Dialogs.RecordsEditor
{
    /// <summary>
    /// Interaktionslogik für RecordsEditor.xaml
    /// </summary>
    public partial class RecordsEditor : Window
    {
        /// <summary>
        /// Hosted records list; its SelectedRecordsChanged handler must follow whichever instance
        /// is set.
        /// </summary>
        private HistoricalUC recordsControl;
        private RecordsContainer windowRecords;

        /// <summary>
        /// Starts as an empty list so callers never see null before the user selects anything.
        /// </summary>
        public ReadOnlyCollection<Record> Selection { get; private set; } = new List<Record>().AsReadOnly();

        /// <summary>
        /// Constructor
        /// </summary>
        public RecordsEditor()
        {
            InitializeComponent();

            //Initialising the Records container
            windowRecords = new RecordsContainer();
            WindowRecordsChanged += RecordsEditor_WindowRecordsChanged;

            // Create a new rec
            RecordsControlChanged += RecordsEditor_RecordsControlChanged;
            // The handler for RecordsControlChanged must be attached before this assignment, or
            // the control is never added to RecordGrid.
            RecordsControl = new HistoricalUC();
            // The setter has already subscribed this handler, so this second subscription makes it
            // run twice per selection change.
            RecordsControl.SelectedRecordsChanged += RecordsControl_SelectedRecordsChanged;
        }

        #region Event Handlers

        /// <summary>
        /// Handles the RecordsEditor's RecordsControlChanged event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
		private void RecordsEditor_RecordsControlChanged(object sender, EventArgs e)
        {
            // Add the records control to the RecordGrid
            RecordGrid.Children.Add(RecordsControl);
        }

        /// <summary>
        /// Handles the RecordsEditor's WindowRecordsChanged event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void RecordsEditor_WindowRecordsChanged(object sender, EventArgs e)
        {
            // recWithTimerange is filled but not read afterwards.
            List<Tuple<Record, List<TimeRange>>> recWithTimerange = new List<Tuple<Record, List<TimeRange>>>();
            List<Record> onlyRecords = new List<Record>();

            if (WindowRecords != null)
            {
                //Create a tuple of record with timerange that will be set in the WINDOW
                foreach (RecordTimeRange rtr in WindowRecords)
                {
                    //Add to tuple
                    recWithTimerange.Add(new Tuple<Record, List<TimeRange>>(rtr.Record, rtr.Selections));
                    //Add multiple versions of the SAME RECORD please
                    onlyRecords.Add(rtr.Record);
                }

                //Set the records in the control
                RecordsControl.Records = onlyRecords;

                //For all the records, set its timerangeselection (to be used if needed)
                foreach (RecordTimeRange rtr in WindowRecords)
                {
                    // Time ranges are applied only after Records is set, so the control already
                    // holds each record they refer to.
                    RecordsControl.SetTimeRangeSelections(rtr.Record, rtr.Selections);
                }
            }
        }

        /// <summary>
        /// Handles the RecordsControl's SelectedRecordsChanged event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void RecordsControl_SelectedRecordsChanged(object sender, ValueEventArgs<List<Record>> e)
        {
            // A null selection is ignored, keeping the last non-null selection.
            if (e.Value == null)
            {
                return;
            }
            Selection = e.Value.AsReadOnly();            
        }


        /// <summary>
        /// Helps to set the WaitLabel to avoid exceptions
        /// </summary>
        private void SetWaitLabel()
        {
            // Dispatcher.Invoke lets WindowRecords be set from a non-UI thread without touching
            // the label from that thread.
            this.Dispatcher.Invoke(() =>
            {
                // With records present the label is hidden; otherwise it shows the empty message
                // but its visibility is left as it was.
                if (WindowRecords != null && WindowRecords.Count > 0)
                {
                    //Toggle the visibility of the WaitLabel
                    lblRecordsUpdating.Visibility = Visibility.Hidden;
                }

                else
                {
                    lblRecordsUpdating.Content = "No Records available.";
                }
            });

        }
        #endregion

        #region Control Properties

        /// <summary>
        /// Gets or sets the RecordsControl.
        /// </summary>
        /// <value>The RecordsControl.</value>
        public HistoricalUC RecordsControl
        {
            get
            {
                return this.recordsControl;
            }
            set
            {
                if (this.recordsControl != value)
                {
                    // The old control is unsubscribed first so it can no longer change Selection.
                    if (this.recordsControl != null)
                    {
                        recordsControl.SelectedRecordsChanged -= RecordsControl_SelectedRecordsChanged;
                    }

                    this.recordsControl = value;
                    this.OnRecordsControlChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when the RecordsControl property changes.
        /// </summary>
		public event EventHandler RecordsControlChanged;

        /// <summary>
        /// Raises the <see cref="RecordsControlChanged"/> event.
        /// </summary>
        protected virtual internal void OnRecordsControlChanged()
        {
            if (recordsControl != null)
            {
                recordsControl.SelectedRecordsChanged += RecordsControl_SelectedRecordsChanged;
            }

            if (this.RecordsControlChanged != null)
            {
                this.RecordsControlChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the WindowRecords.
        /// </summary>
        /// <value>The WindowRecords.</value>
        public RecordsContainer WindowRecords
        {
            get
            {
                return this.windowRecords;
            }
            set
            {
                if (this.windowRecords != value)
                {
                    this.windowRecords = value;
                    // The label is updated before listeners repopulate the records control.
                    this.SetWaitLabel();
                    this.OnWindowRecordsChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when the WindowRecords property changes.
        /// </summary>
        public event EventHandler WindowRecordsChanged;

        /// <summary>
        /// Raises the <see cref="WindowRecordsChanged"/> event.
        /// </summary>
        protected virtual internal void OnWindowRecordsChanged()
        {
            if (this.WindowRecordsChanged != null)
            {
                this.WindowRecordsChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
