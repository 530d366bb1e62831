/*
 * Maintains a marker table for the currently selected y-axis. It keeps shared Channels and Markers
 * lists whose index 0 always holds an empty placeholder entry, rebuilds MarkerRows from the axis's
 * MarkerControlStyle.CreatedRows, and builds "Difference" DataGrid columns in code. Assigning
 * SelAxis first stores the outgoing axis's column widths through the GetGridWidth delegate. It
 * then refills the lists and reloads rows, columns and widths for the new axis. The view must
 * supply the two width delegates before an axis is selected. The commands add rows, add an
 * x-marker to the dependent x-axis, and remove a row while trimming difference columns no row
 * still needs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib.Properties;
using TwinCAT.Measurement.ControlBaseModels;
using CursorAlignment = TwinCAT.Scope2.Communications.CursorAlignment;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    /// <summary>
    /// ViewModel for the marker-style-control in the diagram-propertys-control
    /// </summary>
    public class MarkerControlVM : ModelBase
    {
        /// <summary>
        /// Styling for the real time or offline mode
        /// </summary>
        private SolidColorBrush selectedColor, foregroundColor, backgroundColor, controlColor;

        /// <summary>
        /// The selected axis
        /// </summary>
        private ScopeViewControlYAxis selAxis;

        /// <summary>
        /// The different columns of the datagrid.
        /// </summary>
        private ObservableCollection<DataGridColumn> _columnCollection = new ObservableCollection<DataGridColumn>();

        /// <summary>
        /// The TestTable
        /// </summary>
        private DataTable _datatable = new DataTable();

        /// <summary>
        /// the rows of the datagrid
        /// </summary>
        private ObservableCollection<MarkerControlRowVM> markerRows;

        /// <summary>
        /// The channels of the selected axis
        /// </summary>
        private List<ScopeViewControlChannel> channels;

        /// <summary>
        ///the markers of the selected axis
        /// </summary>
        private List<ScopeViewControlMarker> markers;

        /// <summary>
        /// The selected marker-row
        /// </summary>
        private MarkerControlRowVM selItem;

        /// <summary>
        /// The selected index.
        /// </summary>
        private int selIndex;
        /// <summary>
        /// Delegates supplied from outside to read and write the grid's column widths; the widths
        /// are stored per axis in MarkerControlStyle.WidthValues.
        /// </summary>
        private GetWidths getGridWidth;
        private SetWidths setGridWidths;

        private ICommand _AddRowCommand;
        private ICommand _AddMarkerCommand;
        private ICommand _RemoveRow;

        /// <summary>
        /// Returns the current column widths of the grid, in column order.
        /// </summary>
        public delegate List<double> GetWidths();

        /// <summary>
        /// Applies a list of column widths to the grid, in column order.
        /// </summary>
        public delegate void SetWidths(List<double> widthsValues);

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkerControlVM"/> class.
        /// </summary>
        public MarkerControlVM()
        {
            // Index 0 of both lists is a placeholder (empty name, black, Guid.Empty). Every
            // refresh removes entries from index 1 upward, so the placeholder survives,
            // getMatchedMarker falls back to it and GetMaxDifMarker treats it as "not set".
            channels = new List<ScopeViewControlChannel>();
            Channels.Add(new ScopeViewControlChannel { Name = "", Style = new ChannelStyle() { Color = System.Drawing.Color.Black }, GUID = System.Guid.Empty });

            Markers = new List<ScopeViewControlMarker>();
            Markers.Add(new ScopeViewControlMarker() { Name = "", Color = System.Drawing.Color.Black, GUID = System.Guid.Empty });

            // Rows are only filled once SelAxis is assigned and LoadCurrentAxisStyle runs.
            MarkerRows = new ObservableCollection<MarkerControlRowVM>();

            // Without a selected axis the command does nothing, because AddMarkerRow writes into
            // SelAxis.MarkerControlStyle.
            AddRowCommand = new RelayCommand(o =>
                                                 {
                                                     if (SelAxis != null)
                                                     {
                                                         AddMarkerRow();
                                                     }
                                                 });

            // AddNewMarker checks for a selected axis itself.
            AddMarkerCommand = new RelayCommand(o =>
                                                    {
                                                        this.AddNewMarker();
                                                    });

            // RemoveSelectedRow only acts when SelIndex points inside MarkerRows.
            RemoveRow = new RelayCommand(o =>
                                             {
                                                 this.RemoveSelectedRow();
                                             });
        }

        /// <summary>
        /// Gets or sets the SelectedColor
        /// </summary>
        public SolidColorBrush SelectedColor
        {
            get
            {
                return selectedColor;
            }

            set
            {
                // Like the other brush setters, notifies only when a different brush instance is
                // assigned.
                if (selectedColor != value)
                {
                    selectedColor = value;
                    base.RaisePropertyChanged("SelectedColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ForegroundColor
        /// </summary>
        public SolidColorBrush ForegroundColor
        {
            get
            {
                return foregroundColor;
            }

            set
            {
                if (foregroundColor != value)
                {
                    foregroundColor = value;
                    base.RaisePropertyChanged("ForegroundColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the BackgroundColor
        /// </summary>
        public SolidColorBrush BackgroundColor
        {
            get
            {
                return backgroundColor;
            }

            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    base.RaisePropertyChanged("BackgroundColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ControlColor
        /// </summary>
        public SolidColorBrush ControlColor
        {
            get
            {
                return controlColor;
            }

            set
            {
                if (controlColor != value)
                {
                    controlColor = value;
                    base.RaisePropertyChanged("ControlColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Object of the selected y-Axis and updates some variables
        /// </summary>
        public ScopeViewControlYAxis SelAxis
        {
            get
            {
                return selAxis;
            }

            set
            {
                // The outgoing axis is saved before the field changes, so its widths land in its
                // own style. The new value must not be null, because SelAxisChanged reads its
                // Channels and Markers.
                if (selAxis != value)
                {
                    if (selAxis != null)
                    {
                        SaveCurrentAxisStyle();
                    }

                    selAxis = value;
                    // Rebuilds the lists, rows and columns for the new axis.
                    SelAxisChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ColumnCollection
        /// </summary>
        public ObservableCollection<DataGridColumn> DifColumns
        {
            get
            {
                return _columnCollection;
            }

            set
            {
                _columnCollection = value;
                base.RaisePropertyChanged("ColumnCollection");
            }
        }

        /// <summary>
        /// Gets or sets the Datatable.
        /// </summary>
        public DataTable Datatable
        {
            get
            {
                return _datatable;
            }

            // Raises the change notification on every assignment, even when the same table is
            // assigned again.
            set
            {
                if (_datatable != value)
                {
                    _datatable = value;
                }

                base.RaisePropertyChanged("Datatable");
            }
        }

        /// <summary>
        /// Gets or sets the MarkerRows
        /// </summary>
        public ObservableCollection<MarkerControlRowVM> MarkerRows
        {
            get
            {
                return markerRows;
            }

            set
            {
                if (markerRows != value)
                {
                    markerRows = value;
                    base.RaisePropertyChanged("MarkerRows");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Channels of the selected axis
        /// </summary>
        public List<ScopeViewControlChannel> Channels
        {
            get
            {
                return channels;
            }

            set
            {
                if (channels != value)
                {
                    channels = value;
                    base.RaisePropertyChanged("Channels");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Markers of the selected axis
        /// </summary>
        public List<ScopeViewControlMarker> Markers
        {
            get
            {
                return markers;
            }

            set
            {
                if (markers != value)
                {
                    markers = value;
                    base.RaisePropertyChanged("Markers");
                }
            }
        }

        /// <summary>
        /// Gets or sets the SelItem
        /// </summary>
        public MarkerControlRowVM SelItem
        {
            get
            {
                return selItem;
            }

            set
            {
                if (selItem != value)
                {
                    selItem = value;
                    base.RaisePropertyChanged("SelItem");
                }
            }
        }

        /// <summary>
        /// Gets or sets the SelIndex
        /// </summary>
        public int SelIndex
        {
            get
            {
                return selIndex;
            }

            set
            {
                if (selIndex != value)
                {
                    selIndex = value;
                    base.RaisePropertyChanged("SelIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the GetGridWidth
        /// </summary>
        public GetWidths GetGridWidth
        {
            get
            {
                return getGridWidth;
            }

            set
            {
                if (getGridWidth != value)
                {
                    getGridWidth = value;
                    base.RaisePropertyChanged("GetGridWidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets the SetGridWidths
        /// </summary>
        public SetWidths SetGridWidths
        {
            get
            {
                return setGridWidths;
            }

            set
            {
                if (setGridWidths != value)
                {
                    setGridWidths = value;
                    base.RaisePropertyChanged("SetGridWidths");
                }
            }
        }

        /// <summary>
        /// Adds a new marker
        /// </summary>
        public void AddNewMarker()
        {
            // A thrown InvalidCastException is reported as an unsupported axis type; any other
            // exception is reported with its own message.
            try
            {
                if (selAxis != null)
                {
                    // The new marker is vertical. Its default name gets the "X-" prefix before it
                    // is handed to the dependent x-axis.
                    IScopeMarker msM = new ScopeMarkerSerializable();
                    msM.Orientation = CursorAlignment.Vertical;
                    msM.Name = "X-" + msM.Name;
                    ((ScopeViewControlArrayAxis)SelAxis).DependentXAxis.NewMarker(msM);
                    // Reloads Markers so the new marker appears in every row's combo boxes.
                    this.RefreshMarkers();
                }
            }
            catch (Exception ex)
            {
                if (ex is InvalidCastException)
                {
                    base.RaiseMessage("Marker can not be added to this type of axis.", MessageType.Error);
                    return;
                }

                base.RaiseMessage(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Updates the channel list
        /// </summary>
        public void RefreshChannels()
        {
            // Drops everything except the placeholder at index 0 before re-adding the axis
            // channels.
            while (channels.Count > 1)
            {
                channels.RemoveAt(1);
            }

            foreach (var chan in SelAxis.Channels)
            {
                Channels.Add(chan);
            }

            // Each row receives the same shared list instance, refilled.
            foreach (var row in MarkerRows)
            {
                row.updateChannelList(this.Channels);
            }
        }

        /// <summary>
        /// Updates the marker list
        /// </summary>
        public void RefreshMarkers()
        {
            // Keeps the placeholder and rebuilds the rest from the axis plus its dependent x-axis.
            while (markers.Count > 1)
            {
                Markers.RemoveAt(1);
            }

            foreach (ScopeViewControlMarker marker in SelAxis.Markers)
            {
                Markers.Add(marker);
            }

            // Exact type comparison, so only these two axis classes themselves add their dependent
            // x-axis markers. getMatchedMarker uses "is" and also matches derived types.
            if (SelAxis.GetType() == typeof(ScopeViewControlArrayAxis))
            {
                foreach (ScopeViewControlMarker marker in ((ScopeViewControlArrayAxis)SelAxis).DependentXAxis.Markers)
                {
                    Markers.Add(marker);
                }
            }
            else if (SelAxis.GetType() == typeof(ScopeViewControlXYAxis))
            {
                foreach (ScopeViewControlMarker marker in ((ScopeViewControlXYAxis)SelAxis).DependentXAxis.Markers)
                {
                    Markers.Add(marker);
                }
            }

            // Pushes the refreshed list into every existing row.
            foreach (var row in markerRows)
            {
                row.updateMarkerList(this.Markers);
            }
        }

        /// <summary>
        /// Set the colors of the style control 
        /// </summary>
        /// <param name="selectedColor">Color of the selected-block</param>
        /// <param name="textColor">Color of all the foregrounds</param>
        /// <param name="backgroundOuter">Color of the outer backgrounds</param>
        /// <param name="backgroundInner">Color of the inner backgrounds</param>
        public void SetColors(System.Drawing.Color selectedColor, System.Drawing.Color textColor,
                                System.Drawing.Color backgroundOuter, System.Drawing.Color backgroundInner)
        {
            // Each System.Drawing color is converted to a WPF brush component by component, alpha
            // included. The outer background becomes BackgroundColor and the inner one becomes
            // ControlColor.
            this.SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(selectedColor.A, selectedColor.R, selectedColor.G, selectedColor.B));
            this.BackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(backgroundOuter.A, backgroundOuter.R, backgroundOuter.G, backgroundOuter.B));
            this.ForegroundColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(textColor.A, textColor.R, textColor.G, textColor.B));
            this.ControlColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(backgroundInner.A, backgroundInner.R, backgroundInner.G, backgroundInner.B));
        }

        /// <summary>
        /// Runs after selAxis has been replaced. It clears the difference columns so
        /// LoadCurrentAxisStyle can recreate exactly as many as the loaded rows need.
        /// </summary>
        private void SelAxisChanged()
        {
            DifColumns.Clear();

            // Trims both lists back to the placeholder, then appends the new axis's channels and
            // markers, its dependent x-axis markers included.
            while (channels.Count > 1)
            {
                Channels.RemoveAt(1);
            }

            while (markers.Count > 1)
            {
                Markers.RemoveAt(1);
            }

            // Add Channels and Markers of the selected axis
            foreach (var chan in SelAxis.Channels)
            {
                Channels.Add(chan);
            }

            foreach (ScopeViewControlMarker marker in SelAxis.Markers)
            {
                Markers.Add(marker);
            }

            if (SelAxis.GetType() == typeof(ScopeViewControlArrayAxis))
            {
                foreach (ScopeViewControlMarker marker in ((ScopeViewControlArrayAxis)SelAxis).DependentXAxis.Markers)
                {
                    Markers.Add(marker);
                }
            }
            else if (SelAxis.GetType() == typeof(ScopeViewControlXYAxis))
            {
                foreach (ScopeViewControlMarker marker in ((ScopeViewControlXYAxis)SelAxis).DependentXAxis.Markers)
                {
                    Markers.Add(marker);
                }
            }

            // Every axis selection marks the axis as having unsaved changes.
            SelAxis.UnsavedChanges = true;
            // Must come after the lists are refilled, because loaded rows resolve their selections
            // against Channels and Markers.
            LoadCurrentAxisStyle();
        }

        public void SaveCurrentAxisStyle()
        {
            // Without a GetGridWidth delegate nothing is stored and the rows are left in place;
            // LoadCurrentAxisStyle clears them anyway.
            if (GetGridWidth != null)
            {
                // Column widths are captured into the style of the axis that is still selected.
                selAxis.MarkerControlStyle.WidthValues = GetGridWidth();
            }
            else
            {
                return;
            }

            MarkerRows.Clear();
        }

        /// <summary>
        /// Rebuilds MarkerRows from the stored row models, re-resolves stored GUIDs into live
        /// objects, ensures enough difference columns exist, then restores the widths.
        /// </summary>
        private void LoadCurrentAxisStyle()
        {
            // Delete old Datasource
            MarkerRows.Clear();

            // Load Datasource
            foreach (var row in SelAxis.MarkerControlStyle.CreatedRows)
            {
                // Each stored model is wrapped with the shared lists. The overload pads it only up
                // to the current column count, which is usually zero at this point after
                // SelAxisChanged.
                this.AddMarkerRow(new MarkerControlRowVM(channels, markers, row));
            }

            // Select loaded ComboBox items
            foreach (MarkerControlRowVM row in MarkerRows)
            {
                // Stored GUIDs are matched against the live axis. An unknown channel yields null,
                // while an unknown marker yields the placeholder.
                row.MarkerControl.SelChannel = getMatchedChannel(row.MarkerControl.SelChannelGuid);
                row.MarkerControl.SelMarker = getMatchedMarker(row.MarkerControl.MarkerGUID);

                // Adds columns until this row's differences fit. Example: rows with 1 and 3
                // differences produce 3 columns, and AddDiffColumn pads the 1-difference row as
                // each column is created.
                while (DifColumns.Count < row.MarkerControl.DifMarkerCol.Count)
                {
                    this.AddDiffColumn();
                }

                foreach (var dif in row.DifMarkers)
                {
                    dif.DifMarker.Marker = getMatchedMarker(dif.DifMarker.MarkerGUID);
                    // Only the first difference of a row is marked visible here.
                    if (row.MarkerControl.DifMarkerCol.IndexOf(dif.DifMarker) == 0)
                    {
                        dif.Show = true;
                    }
                }
            }

            // At least one difference column always exists. Every row's first entry exists by now,
            // because AddDiffColumn appends one to rows that have none.
            if (DifColumns.Count == 0)
            {
                this.AddDiffColumn();
                foreach (var row in markerRows)
                {
                    row.DifMarkers[0].Show = true;
                }
            }

            // Update Datagrid widths
            setGridWidths(SelAxis.MarkerControlStyle.WidthValues);
            // Lets the style pull the grid's current widths on demand through GetValues.
            SelAxis.MarkerControlStyle.GetWidthValue = new MarkerControlStyle.GetWidthValues(GetValues);
        }

        // method to register on 'MarkerControlStyle'
        private List<double> GetValues()
        {
            // Returns an empty list instead of failing when no view delegate is attached.
            if (GetGridWidth != null)
            {
                return GetGridWidth();
            }

            return new List<double>();
        }

        /// <summary>
        /// Linear search over the selected axis's channels; the first GUID match wins, and null is
        /// returned when nothing matches.
        /// </summary>
        private ScopeViewControlChannel getMatchedChannel(System.Guid guid)
        {
            // Find Matching Channel
            foreach (var chan in SelAxis.Channels)
            {
                if (chan.GUID == guid)
                {
                    return chan;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks for a marker by GUID, first on the axis itself, then on the dependent x-axis of
        /// array or XY axes. If nothing matches, it returns the placeholder at Markers[0], so
        /// callers never receive null.
        /// </summary>
        private ScopeViewControlMarker getMatchedMarker(System.Guid guid)
        {
            // Find Matching Marker
            foreach (var marker in SelAxis.Markers)
            {
                if (marker.GUID == guid)
                {
                    return marker;
                }
            }

            if (SelAxis is ScopeViewControlArrayAxis)
                foreach (var marker in ((ScopeViewControlArrayAxis)SelAxis).DependentXAxis.Markers)
                {
                    if (marker.GUID == guid)
                    {
                        return marker;
                    }
                }

            if (SelAxis is ScopeViewControlXYAxis)
                foreach (var marker in ((ScopeViewControlXYAxis)SelAxis).DependentXAxis.Markers)
                {
                    if (marker.GUID == guid)
                    {
                        return marker;
                    }
                }

            return Markers[0];
        }

        /// <summary>
        /// Adds a new empty MarkerRow
        /// </summary>
        private MarkerControlRowVM AddMarkerRow()
        {
            // The new model is registered in the axis style first, so it is persisted and its
            // index lines up with MarkerRows for RemoveSelectedRow.
            var hallo = new MarkerControlRowM();
            SelAxis.MarkerControlStyle.CreatedRows.Add(hallo);

            // Add any missing Markers
            while (hallo.DifMarkerCol.Count < DifColumns.Count)
            {
                hallo.DifMarkerCol.Add(new DifMarker(Markers[0]));
            }

            MarkerControlRowVM mcv = new MarkerControlRowVM(channels, markers, hallo);

            // When a row reports that no empty difference slot is left, another column is added
            // for all rows.
            mcv.NoMoreEmptyDifferenceSpace += (sender, e) =>
                                                  {
                                                      this.AddDiffColumn();
                                                  };

            // Shows the first difference of a new row.
            if (mcv.DifMarkers.Count > 0)
            {
                mcv.DifMarkers[0].Show = true;
            }

            MarkerRows.Add(mcv);
            return mcv;
        }

        /// <summary>
        /// Adds the given MarkerRow
        /// </summary>
        /// <param name="markerRow">The row to add</param>
        /// <returns>The added row</returns>
        private MarkerControlRowVM AddMarkerRow(MarkerControlRowVM markerRow)
        {
            // Add any missing Markers
            while (markerRow.MarkerControl.DifMarkerCol.Count < DifColumns.Count)
            {
                markerRow.MarkerControl.DifMarkerCol.Add(new DifMarker(Markers[0]));
            }

            // Show the first Difference
            if (markerRow.DifMarkers.Count > 0)
            {
                markerRow.DifMarkers[0].Show = true;
            }

            // Rows loaded from the style get the same grow-on-demand column behaviour as newly
            // created rows.
            markerRow.NoMoreEmptyDifferenceSpace += (sender, e) =>
                                                        {
                                                            this.AddDiffColumn();
                                                        };

            MarkerRows.Add(markerRow);
            return markerRow;
        }

        /// <summary>
        /// Removes the selected row
        /// </summary>
        private void RemoveSelectedRow()
        {
            // Relies on MarkerRows and CreatedRows having the same order, so SelIndex addresses
            // the same row in both lists.
            if (SelIndex >= 0 && MarkerRows.Count > SelIndex)
            {
                SelAxis.MarkerControlStyle.CreatedRows.RemoveAt(SelIndex);
                // Detaches the row from its model before it leaves the collection.
                MarkerRows[selIndex].MarkerControl = null;
                MarkerRows.RemoveAt(SelIndex);

                // One spare column is kept beyond the longest run of set differences. Example:
                // remaining rows with 2 and 0 set differences give dif = 3; with 5 columns, 2 are
                // removed.
                int dif = GetMaxDifMarker() + 1;

                if (dif < DifColumns.Count)
                {
                    // Cut
                    foreach (var row in MarkerRows)
                    {
                        // All rows are detached and cleared, because the column bindings reference
                        // DifMarkers indices that are about to be removed.
                        row.MarkerControl = null;
                    }

                    MarkerRows.Clear();

                    while (DifColumns.Count > dif)
                    {
                        DifColumns.RemoveAt(DifColumns.Count - 1);
                    }

                    // Models are trimmed to the same count as the columns, so the reload creates
                    // no surplus columns.
                    foreach (var row in this.SelAxis.MarkerControlStyle.CreatedRows)
                    {
                        while (row.DifMarkerCol.Count > dif)
                        {
                            row.DifMarkerCol.RemoveAt(row.DifMarkerCol.Count - 1);
                        }
                    }

                    // Rebuilds the rows and reapplies the widths with the reduced column count.
                    this.LoadCurrentAxisStyle();
                }
            }
        }

        /// <summary>
        /// Get number of Maximal differences
        /// </summary>
        /// <returns>The highest number of set differences in a row</returns>
        private int GetMaxDifMarker()
        {
            // Counts only the leading set differences of each row and stops at the first null or
            // placeholder marker. Example: [M1, unset, M2] counts 1. Returns 0 when there are no
            // rows.
            int dif = 0;

            foreach (var markRow in MarkerRows)
            {
                int count = 0;
                foreach (var difMarker in markRow.DifMarkers)
                {
                    if (difMarker.DifMarker.Marker == null || difMarker.DifMarker.Marker.GUID == System.Guid.Empty)
                    {
                        break;
                    }

                    count++;
                }

                if (count > dif)
                {
                    dif = count;
                }
            }

            return dif;
        }

        /// <summary>
        /// Adds a new Difference-column to the datagrid.
        /// </summary>
        private void AddDiffColumn()
        {
            // Allows that all Comboboxes of the difference-column are bound to the same list
            Binding combobinding = new Binding("Markers");

            // Allow that every ComboBox in the column is bound to a different Difference
            Binding selectedIndexBinding = new Binding(string.Format("DifMarkers[{0}].SelMarker", DifColumns.Count));
            selectedIndexBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            Binding valueStringBindung = new Binding(string.Format("DifMarkers[{0}].ValueString", DifColumns.Count));
            valueStringBindung.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // Appends an entry only to rows whose difference count equals the current column
            // count. Rows keep at least as many entries as columns, so the new index binding
            // resolves.
            foreach (var row in MarkerRows)
            {
                if (row.MarkerControl.DifMarkerCol.Count == DifColumns.Count)
                {
                    row.MarkerControl.DifMarkerCol.Add(new DifMarker(Markers[0]));
                }
            }

            // Create ComboBoxes with gray background
            DataTemplate cbTemplate = new System.Windows.DataTemplate();
            FrameworkElementFactory cbGrayBack = new FrameworkElementFactory(typeof(TextBlock));
            Binding cbGrayBackBinding = new Binding("Color");
            cbGrayBackBinding.Converter = new ColorToBrushConverter();
            cbGrayBack.SetValue(System.Windows.Controls.Control.ForegroundProperty, cbGrayBackBinding);
            Binding cbGrayText = new Binding("Name");
            cbGrayBack.SetValue(TextBlock.TextProperty, cbGrayText);
            cbTemplate.VisualTree = cbGrayBack;

            DataGridTemplateColumn gridDifColumn = new DataGridTemplateColumn();
            gridDifColumn.Header = "Difference";

            FrameworkElementFactory cbDifFactory = new FrameworkElementFactory(typeof(ComboBox));
            cbDifFactory.SetValue(ComboBox.IsTextSearchEnabledProperty, true);
            cbDifFactory.SetValue(ComboBox.ItemsSourceProperty, combobinding);
            // The combo box's SelectedIndex is bound two-way-by-default to the row's SelMarker at
            // this column's index, updating on every change.
            cbDifFactory.SetValue(ComboBox.SelectedIndexProperty, selectedIndexBinding);
            cbDifFactory.SetValue(ComboBox.ItemTemplateProperty, cbTemplate);

            FrameworkElementFactory textblockDif = new FrameworkElementFactory(typeof(Label));
            textblockDif.SetValue(ContentControl.ContentProperty, valueStringBindung);
            // The brush is copied into the template when the column is created, so a later
            // SetColors call does not recolor existing columns.
            textblockDif.SetValue(Label.ForegroundProperty, ForegroundColor);

            FrameworkElementFactory factoryDifColumn = new FrameworkElementFactory(typeof(StackPanel));
            factoryDifColumn.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);

            // The whole cell (combo box plus value label) is shown or hidden through the entry's
            // Show flag via DifMarkerVisibilityConverter.
            Binding markerVisibleBinding = new Binding(string.Format("DifMarkers[{0}].Show", DifColumns.Count));
            markerVisibleBinding.Converter = new DifMarkerVisibilityConverter();
            markerVisibleBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            factoryDifColumn.SetValue(StackPanel.VisibilityProperty, markerVisibleBinding);
            factoryDifColumn.AppendChild(cbDifFactory);
            factoryDifColumn.AppendChild(textblockDif);

            DataTemplate dataTemplate = new DataTemplate();
            dataTemplate.VisualTree = factoryDifColumn;
            gridDifColumn.CellTemplate = dataTemplate;

            // Adding the column increases DifColumns.Count, which becomes the index used by the
            // next column's bindings.
            DifColumns.Add(gridDifColumn);
        }

        /// <summary>
        /// Gets or sets the AddRowCommand
        /// </summary>
        public ICommand AddRowCommand
        {
            // The command properties raise no change notification; they are assigned once in the
            // constructor.
            get
            {
                return _AddRowCommand;
            }

            set
            {
                if (value != _AddRowCommand)
                {
                    _AddRowCommand = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the AddMarkerCommand
        /// </summary>
        public ICommand AddMarkerCommand
        {
            get
            {
                return _AddMarkerCommand;
            }

            set
            {
                if (value != _AddMarkerCommand)
                {
                    _AddMarkerCommand = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the RemoveRow
        /// </summary>
        public ICommand RemoveRow
        {
            get
            {
                return _RemoveRow;
            }

            set
            {
                if (value != _RemoveRow)
                {
                    _RemoveRow = value;
                }
            }
        }
    }
}
