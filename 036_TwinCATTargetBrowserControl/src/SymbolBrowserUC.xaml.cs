/*
 * Hosts a target selection tab control, a symbol tree list and a historical records panel inside
 * one five-cell grid, and keeps them in step with the extension chosen in the tabs. Init builds a
 * TargetBrowserModel from the given args, applies any colour set, picks the first extension and
 * hooks the selection events. Each tab change unhooks the old extension's model events, refreshes
 * columns, symbols and the historical panel for the new extension, then hooks its events. Handlers
 * for extension model events do their UI work through the Dispatcher. The grid switches between
 * side-by-side columns and stacked rows when the height-to-width ratio crosses 1. The historical
 * panel is shown or hidden by sizing the last cell and its splitter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Interaction logic for SymbolBrowserUC.xaml
    /// </summary>
    public partial class SymbolBrowserUC
    {
        /// <summary>
        /// Makes the Loaded handler collapse the historical cell only the first time; later Loaded
        /// events leave the layout alone.
        /// </summary>
        private bool _init = false;
        private object[] _initArgs = null;
        /// <summary>
        /// Stays null until Init runs, which is why Close checks it before closing extensions.
        /// </summary>
        private TargetBrowserModel _model = null;       
        /// <summary>
        /// The extension whose model events are currently subscribed. Init sets it to the first
        /// extension, each tab change replaces it, and it can be null.
        /// </summary>
        private ITargetBrowserExtension _selectedExt = null;  
        private LayerBasedSymbolImageConverter _symConverter = new LayerBasedSymbolImageConverter();

        /// <summary>
        /// Parameterless constructor for XAML use; it behaves as if isVsContext were false.
        /// </summary>
        public SymbolBrowserUC() : this(false) { }

        public SymbolBrowserUC(bool isVsContext = false)
        {
            // Loads the control's XAML content, so named elements such as ucHistorical exist
            // before the handler below is attached to them.
            CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "TwinCAT.TargetBrowser.Control", @"Controls/SymbolBrowserUC");

            // Closes the extensions when the dispatcher shuts down, even if the host never calls
            // Close.
            this.Dispatcher.ShutdownStarted += Dispatcher_ShutDownStarted;
           
            // The property is get-only, so this constructor is the only place it can be set. Init
            // later copies it to each Visual Studio extension.
            this.IsVsContext = isVsContext;

            // A change to FilteredView on the historical panel can show or hide that panel (see
            // UcHistorical_PropertyChanged).
            ucHistorical.PropertyChanged += UcHistorical_PropertyChanged;
        }

        public bool IsVsContext { get; }
        public SymbolTreeListUC SymbolTreeList
        {
            get { return this.ucSymbolTree; }
        }
        public ITargetBrowserExtension SelectedExtension
        {
            get { return this._selectedExt; }
        }
        /// <summary>
        /// Raised by NewErrorMessage for every message that is not a trace, including messages that
        /// come from the model.
        /// </summary>
        public event EventHandler<MessageEventArgs> MessageCallback;
        /// <summary>
        /// Re-raises ShowVsMenu. Only the selected extension is subscribed to it.
        /// </summary>
        public event EventHandler<ExtensionVsMenuEventArgs> ShowExtensionVsMenu;

        /// <summary>
        /// Creates a fresh model from args and selects the first extension if there is one. Any
        /// exception is reported through NewErrorMessage instead of being thrown, and the finally
        /// block always restores the cursor.
        /// </summary>
        public void Init(params object[] args)
        {
            try
            {
                _initArgs = args;
                this.Cursor = Cursors.Wait;
                MessageLogger.Instance.WriteMessage(Message.Trace("Started new session..."));

                // Every TargetBrowserColors argument is applied in order, so the last one wins.
                // Colours are applied before the model exists.
                if (args != null)
                    foreach (var arg in args)
                        if (arg is TargetBrowserColors)
                            RefreshColors(arg as TargetBrowserColors);
                _model = new TargetBrowserModel();
                _model.MessageCallback += Model_MessageCallback;
                _model.Init(args);
                // The tab control uses the new model as its data context.
                ucTargetSelection.DataContext = _model;

                // With no extensions, _selectedExt keeps its earlier value and the symbol tree
                // gets no extension. The first extension's model events are not subscribed here;
                // that happens when a tab change runs TabControl_SelectionChanged.
                if (_model.Extensions.Count > 0)
                {
                    _selectedExt = _model.Extensions[0];
                    this.ucSymbolTree.Extension = _selectedExt;
                    // Every extension that implements the Visual Studio interface gets this
                    // control's IsVsContext.
                    foreach (var item in _model.Extensions)
                        if (item is ITargetBrowserExtensionVs)
                            (item as ITargetBrowserExtensionVs).IsVsContext = IsVsContext;
                }
            }
            catch (Exception ex)
            {
                NewErrorMessage(this, new MessageEventArgs(new Message(Message.MessageType.Error, ex.Message)));
            }
            finally
            {
                this.Cursor = null;
            }

            // These subscriptions sit after the try block, so they are attached even when model
            // set-up failed.
            ucSymbolTree.SymbolTLV.SelectionChanged += SymbolTreeListUC_SelectionChanged;
            ucHistorical.ViewModel.RecordList.SelectedRecordsChanged += HistoricalUC_SelectedRecordsChanged;
           
        }

        /// <summary>
        /// Applies a colour set to the grid, the historical panel, the tab control, the splitters,
        /// the filter box and the tree. It then builds a ListViewItem style in code for the tree
        /// rows.
        /// </summary>
        private void RefreshColors(TargetBrowserColors colors)
        {
            MainGrid.Background = new SolidColorBrush(colors.BackgroundColor);
            ucHistorical.RefreshColors(colors);

            ucTargetSelection.Background = new SolidColorBrush(colors.ControlDarkBackground);
            ucTargetSelection.Foreground = new SolidColorBrush(colors.TextColor);

            GridSplitterTimeRange.Background = new SolidColorBrush(colors.ControlLightBackground);
            GridSplitterSymbolTree.Background = new SolidColorBrush(colors.ControlLightBackground);
            ucSymbolTree.tbFilter.Background = new SolidColorBrush(colors.ControlLightBackground);
            ucSymbolTree.tbFilter.Foreground = new SolidColorBrush(colors.TextColor);
            // Resource entries in the symbol tree are replaced under these keys.
            ucSymbolTree.Resources["BackgroundColor"] = new SolidColorBrush(colors.ControlLightBackground);
            ucSymbolTree.Resources["ForegroundColor"] = new SolidColorBrush(colors.TextColor);
            ucSymbolTree.Resources["SplitterColor"] = new SolidColorBrush(colors.LightSeparatorColor);
            ucSymbolTree.SymbolTLV.Background = new SolidColorBrush(colors.BackgroundColor);
            ucSymbolTree.SymbolTLV.Foreground = new SolidColorBrush(colors.TextColor);

            // A selected row's border takes SelectionColor.
            var backContainer = new Setter()
            {
                TargetName = "Border",
                Property = Border.BackgroundProperty,
                Value = new SolidColorBrush(colors.SelectionColor)
            };

            // A row under the mouse takes ControlLightBackground.
            var backContainerBackToNormal = new Setter()
            {
                TargetName = "Border",
                Property = Border.BackgroundProperty,
                Value = new SolidColorBrush(colors.ControlLightBackground)
            };

            var selectedTrigger = new Trigger()
            {
                Property = ListBoxItem.IsSelectedProperty,
                Value = true,
                Setters = { backContainer }
            };

            var mouseoverTrigger = new Trigger()
            {
                Property = UIElement.IsMouseOverProperty,
                Value = true,
                Setters = { backContainerBackToNormal }
            };

            // The template's visual tree is a transparent, borderless Border named "Border" that
            // wraps a GridViewRowPresenter. Both setters' TargetName "Border" resolve to it, and
            // the row still draws its GridView cells.
            var border = new FrameworkElementFactory(typeof(Border));
            border.Name = "Border";
            border.SetValue(NameProperty, "Border");
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(0));
            border.SetValue(MarginProperty, new Thickness(0));
            border.AppendChild(new FrameworkElementFactory(typeof(GridViewRowPresenter)));

            // Triggers are listed hover first, then selected. When WPF triggers conflict, the
            // later one wins, so a selected row under the mouse keeps SelectionColor.
            var listViewItemTemplate = new ControlTemplate()
            {
                TargetType = typeof(ListViewItem),
                VisualTree = border,
                Triggers = { mouseoverTrigger, selectedTrigger }
            };

            var setTemplateStyling = new Setter()
            {
                Property = System.Windows.Controls.Control.TemplateProperty,
                Value = listViewItemTemplate
            };

            // Every row gets a fixed height of 18 device-independent pixels.
            var setHeight = new Setter()
            {
                Property = HeightProperty,
                Value = 18.0
            };

            var SymbolItemBaseStyle = new Style()
            {
                TargetType = typeof(ListViewItem),
                Setters = { setTemplateStyling, setHeight }
            };

            // Replaces whatever ItemContainerStyle the tree had before.
            ucSymbolTree.SymbolTLV.ItemContainerStyle = SymbolItemBaseStyle;
        }

        /// <summary>
        /// Does nothing before Init has created a model. The dispatcher shutdown handler also calls
        /// it, so it can run after an explicit call from the host.
        /// </summary>
        public void Close()
        {
            if (this._model != null)
                this._model.CloseExtensions();
        }

        /// <summary>
        /// Queues the change with BeginInvoke, so it can be called from any thread and returns
        /// before the layout changes. The catch covers only the queuing; the lambda runs later on
        /// the UI thread.
        /// </summary>
        private void SwitchHistoricalVisibility(bool visible)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (visible)
                    {
                        // Five columns means the landscape layout: index 3 is the splitter and
                        // index 4 is the historical panel. Five rows means the portrait layout
                        // with the same indices. Showing the panel gives the splitter 3 pixels and
                        // the panel 375 pixels with a 20-pixel minimum.
                        if (MainGrid.ColumnDefinitions.Count == 5)
                        {
                            MainGrid.ColumnDefinitions[3].Width = new GridLength(3);
                            MainGrid.ColumnDefinitions[4].MinWidth = 20;
                            MainGrid.ColumnDefinitions[4].Width = new GridLength(375);
                            GridSplitterTimeRange.Visibility = ucHistorical.Visibility = Visibility.Visible;
                        }
                        else if (MainGrid.RowDefinitions.Count == 5)
                        {
                            MainGrid.RowDefinitions[3].Height = new GridLength(3);
                            MainGrid.RowDefinitions[4].MinHeight = 20;
                            MainGrid.RowDefinitions[4].Height = new GridLength(375);
                            GridSplitterTimeRange.Visibility = ucHistorical.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        // MinWidth is reset to 0 before Width is set to 0. Otherwise the earlier
                        // 20-pixel minimum would keep a visible column.
                        if (MainGrid.ColumnDefinitions.Count == 5)
                        {
                            MainGrid.ColumnDefinitions[3].Width = new GridLength(0);
                            MainGrid.ColumnDefinitions[4].MinWidth = 0;
                            MainGrid.ColumnDefinitions[4].Width = new GridLength(0);
                            GridSplitterTimeRange.Visibility = ucHistorical.Visibility = Visibility.Collapsed;
                        }
                        else if (MainGrid.RowDefinitions.Count == 5)
                        {
                            MainGrid.RowDefinitions[3].Height = new GridLength(0);
                            MainGrid.RowDefinitions[4].MinHeight = 0;
                            MainGrid.RowDefinitions[4].Height = new GridLength(0);
                            GridSplitterTimeRange.Visibility = ucHistorical.Visibility = Visibility.Collapsed;
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                NewErrorMessage(this, new MessageEventArgs(new Message(Message.MessageType.Error, ex.Message)));
            }
        }

        /// <summary>
        /// Copies the extension's AdditionalColumns into a new list and gives that list to the
        /// symbol tree.
        /// </summary>
        private void UpdateColumns(ITargetBrowserExtension ext)
        {
            var additionalColumns = new List<GridViewColumn>();
            foreach (var col in ext.AdditionalColumns)
                additionalColumns.Add(col);
            ucSymbolTree.AdditionalColumns = additionalColumns;
        }

        /// <summary>
        /// Shows the historical panel only when the extension's model implements the historical
        /// interface and holds at least one record; otherwise it hides the panel. A null extension
        /// or model leaves the visibility unchanged.
        /// </summary>
        private void UpdateViewLayout(ITargetBrowserExtension ext)
        {
            if (ext != null
                && ext.Model != null)
            {
                var histModel = ext.Model as ITargetBrowserExtensionModelHist;
                if (histModel != null
                    && histModel.Records != null
                    && histModel.Records.Count > 0)
                {
                    SwitchHistoricalVisibility(true);
                }
                else
                    SwitchHistoricalVisibility(false);
            }
        }

        /// <summary>
        /// Pushes the model's target info and symbols into the tree. Records are passed to the
        /// historical view model only when there is at least one, so an empty record set leaves the
        /// records the view model already has.
        /// </summary>
        private void UpdateModelData(ITargetBrowserExtension ext)
        {
            if (ext.Model != null)
            {
                ucSymbolTree.TargetInfo = ext.Model.TargetInfo;
                ucSymbolTree.SymbolTLV.Symbols = ext.Model.Symbols;
                var histModel = ext.Model as ITargetBrowserExtensionModelHist;
                if (histModel != null
                    && histModel.Records != null
                    && histModel.Records.Count > 0)
                {
                    ucHistorical.ViewModel.SetRecords(histModel.Records);
                }
            }
        }

        /// <summary>
        /// Logs every message. Only messages that are not traces go on to MessageCallback. Both
        /// model messages and local exceptions come through here.
        /// </summary>
        private void NewErrorMessage(object sender, MessageEventArgs e)
        {

            MessageLogger.Instance.WriteMessage(e.Message);
            if (MessageCallback != null && e.Message.Type != Message.MessageType.Trace)
                MessageCallback.Invoke(sender, e);
        }

        private void Dispatcher_ShutDownStarted(object sender, EventArgs e)
        {
            Close();
        }

        #region EventHandling

        /// <summary>
        /// On the first Loaded event, zeroes cells 3 and 4 of whichever orientation the grid has,
        /// so the historical panel starts hidden.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            /* INIT grid view layout */
            try
            {
                if (!_init)
                {
                    _init = true;

                    if (MainGrid.ColumnDefinitions.Count == 5)
                    {
                        MainGrid.ColumnDefinitions[3].Width = new GridLength(0);
                        MainGrid.ColumnDefinitions[4].Width = new GridLength(0);

                    }
                    else if (MainGrid.RowDefinitions.Count == 5)
                    {
                        MainGrid.RowDefinitions[3].Height = new GridLength(0);
                        MainGrid.RowDefinitions[4].Height = new GridLength(0);
                    }
                }
            }
            catch (Exception ex)
            {
                NewErrorMessage(this, new MessageEventArgs(new Message(Message.MessageType.Error, ex.Message)));
            }
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the tree is updated. The selected symbols are
        /// read before the list is replaced and written back after it, so a selection can survive a
        /// symbol refresh.
        /// </summary>
        private void ExtModel_SymbolsChanged(object sender, ValueEventArgs<ReadOnlyCollection<ISymbol>> e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    var selectedSymbols = ucSymbolTree.SymbolTLV.SelectedSymbols;

                    ucSymbolTree.SymbolTLV.Symbols = e.Value;
                    ucSymbolTree.SymbolTLV.SelectedSymbols = selectedSymbols;
                }
                catch (Exception ex)
                {
                    NewErrorMessage(this,
                        new MessageEventArgs(new Message(Message.MessageType.Error, ex.Message)));
                }
            }
            ));

            // An empty or null symbol list hides the historical panel.
            if (e.Value == null
                || e.Value.Count == 0)
            {
                SwitchHistoricalVisibility(false);
            }

            // The label's visibility is read through Invoke, because a dependency property has to
            // be accessed on the UI thread.
            if (this.Dispatcher.Invoke(() => ucSymbolTree.lblMessage.Visibility) == Visibility.Visible)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucSymbolTree.lblMessage.Visibility = Visibility.Collapsed;
                    ucSymbolTree.lblMessage.Content = "";
                }
            ));
            }

        }

        /// <summary>
        /// A new target clears the historical filter as well as updating the target text.
        /// </summary>
        private void ExtModel_TargetInfoChanged(object sender, ValueEventArgs<string> e)
        {
            this.Dispatcher.Invoke(new Action(() =>
           {
               ucSymbolTree.TargetInfo = e.Value;
               ucHistorical.FilteredView = false;
           }
           ));
        }

        /// <summary>
        /// Null records hide the panel. Otherwise the panel is hidden only when the view is
        /// unfiltered and empty. For example, FilteredView true with 0 records keeps it shown.
        /// </summary>
        private void HistoricalUC_RecordsChanged(object sender, ValueEventArgs<List<Record>> e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.Value == null
                    || (ucHistorical.FilteredView == false && ucHistorical.ViewModel.RecordList.Records.Count == 0))
                {
                    SwitchHistoricalVisibility(false);
                }
                else
                {
                    SwitchHistoricalVisibility(true);
                }
            }
            ));
        }

        /// <summary>
        /// Copies the selection into a new list, so a null selection reaches the tree as an empty
        /// list.
        /// </summary>
        private void HistoricalUC_SelectedRecordsChanged(object sender, ValueEventArgs<List<RecordVM>> e)
        {
            var list = new List<RecordVM>();
            if (e.Value != null)
                list.AddRange(e.Value);
            ucSymbolTree.SelectedRecords = list;
        }

        /// <summary>
        /// Passes the tree's current selection to the selected extension's model as a read-only
        /// list.
        /// </summary>
        private void SymbolTreeListUC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selectedExt != null
                && _selectedExt.Model != null)
            {
                _selectedExt.Model.SelectedSymbols = ucSymbolTree.SymbolTLV.SelectedSymbols.AsReadOnly();
            }
        }
        /// <summary>
        /// The symbol is converted with "as", so a symbol that is not an IValueSymbol is passed as
        /// null. The second argument is always null here.
        /// </summary>
        private void SymbolTreeListUC_StartValuePreview(object sender, ValueEventArgs<ISymbol> e)
        {
            if (_selectedExt != null
                && _selectedExt.Model != null)
            {
                _selectedExt.Model.OnStartValuePreview(e.Value as IValueSymbol, null);
            }
        }
        private void SymbolTreeListUC_StopValuePreview(object sender, ValueEventArgs<ISymbol> e)
        {
            if (_selectedExt != null
                && _selectedExt.Model != null)
            {
                _selectedExt.Model.OnStopValuePreview();
            }
        }

        /// <summary>
        /// SelectionChanged is a routed event that bubbles up from nested selectors. The three
        /// checks let only a change that adds a TabItem through the rest. The sequence is:
        /// unsubscribe from the old extension, look up the new one, refresh the views, then
        /// subscribe.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!(sender is TabControl)) return;
                if (e.AddedItems.Count <= 0) return;
                if (!(e.AddedItems[0] is TabItem)) return;

                /* STOP prev. extension */
                if (_selectedExt != null)
                {
                    if (_selectedExt.Model != null)
                    {
                        _selectedExt.Model.SymbolsChanged -= ExtModel_SymbolsChanged;
                        _selectedExt.Model.TargetInfoChanged -= ExtModel_TargetInfoChanged;

                        if (_selectedExt.Model is ITargetBrowserExtensionModelHist)
                        {
                            ucHistorical.RecordsChanged -= HistoricalUC_RecordsChanged;
                            // Leaving a historical extension unhooks the panel and clears its
                            // records and filter.
                            ucHistorical.Records = new List<Record>();
                            ucHistorical.FilteredView = false;
                        }
                    }

                    var extVs = _selectedExt as ITargetBrowserExtensionVs;
                    if (extVs != null)
                    {
                        extVs.ShowVsMenu -= VsExt_ShowVsMenu;
                    }
                }

                /* Change selected extension */
                var ext = _model.FindExtensionByTabName((string)(e.AddedItems[0] as TabItem).Header);
                ((UserControl)(e.AddedItems[0] as TabItem).Content).Visibility = Visibility.Visible;
                // The tab's header text is the lookup key. Its content is made visible to match
                // UserControl_IsVisibleChanged, which collapses tab contents while this control is
                // hidden.
                _selectedExt = ext;

                // Columns, data and layout are refreshed before subscribing, so the tree shows the
                // new symbols without waiting for a SymbolsChanged event.
                UpdateColumns(_selectedExt);
                UpdateModelData(_selectedExt);
                UpdateViewLayout(_selectedExt);

                /* Start new selected extension */
                if (_selectedExt != null)
                {
                    if (_selectedExt.Model != null)
                    {
                        // The symbol tree is given the extension only when its model is non-null.
                        ucSymbolTree.Extension = _selectedExt;
                        _selectedExt.Model.SymbolsChanged += ExtModel_SymbolsChanged;
                        _selectedExt.Model.TargetInfoChanged += ExtModel_TargetInfoChanged;

                        var modelHist = _selectedExt.Model as ITargetBrowserExtensionModelHist;
                        if (modelHist != null)
                        {
                            ucHistorical.RecordsChanged += HistoricalUC_RecordsChanged;
                            // The historical panel gets the new model with an empty record list
                            // and no filter.
                            ucHistorical.HistoricalExtensionModel = modelHist;
                            ucHistorical.Records = new List<Record>();
                            ucHistorical.FilteredView = false;
                        }
                    }

                    var extVs = _selectedExt as ITargetBrowserExtensionVs;
                    if (extVs != null)
                    {
                        extVs.ShowVsMenu += VsExt_ShowVsMenu;
                    }
                }

                // Clears any message label left over from the previous extension.
                if (ucSymbolTree.lblMessage.Visibility == Visibility.Visible)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            ucSymbolTree.lblMessage.Visibility = Visibility.Collapsed;
                            ucSymbolTree.lblMessage.Content = "";
                        }
                    ));
                }
            }
            catch (Exception ex)
            {
                NewErrorMessage(this,
                        new MessageEventArgs(
                        new Message(Message.MessageType.Error, ex.Message)));
            }
        }

        private void VsExt_ShowVsMenu(object sender, ExtensionVsMenuEventArgs e)
        {
            if (ShowExtensionVsMenu != null)
                ShowExtensionVsMenu(sender, e);
        }

        #endregion

        /// <summary>
        /// Sends model messages through the same logging and callback path as local errors.
        /// </summary>
        private void Model_MessageCallback(object sender, MessageEventArgs e)
        {
            NewErrorMessage(sender, e);
        }

        /// <summary>
        /// Rebuilds the grid only when the height-to-width ratio crosses 1. On the first resize
        /// PreviousSize is 0x0, so the ratio is NaN. Every comparison with NaN is false, so the
        /// early return is skipped and the layout gets built. For example, 800x400 gives 0.5, which
        /// selects the column layout.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
           {
                if ((e.NewSize.Height / e.NewSize.Width <= 1
                    && e.PreviousSize.Height / e.PreviousSize.Width <= 1)
                    || (e.NewSize.Height / e.NewSize.Width > 1
                    && e.PreviousSize.Height / e.PreviousSize.Width > 1))
                {
                    return;
                }

                if (e.NewSize.Height / e.NewSize.Width <= 1)
                {
                    // Landscape layout: one row and five columns. The columns are target selection
                    // (300 pixels, minimum 20), a 3-pixel splitter, the tree (star), a 3-pixel
                    // splitter and the historical panel (star). UpdateViewLayout then sizes cells
                    // 3 and 4.
                    MainGrid.RowDefinitions.Clear();
                    MainGrid.ColumnDefinitions.Clear();
                    MainGrid.RowDefinitions.Add(new RowDefinition());
                    MainGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        MinWidth = 20,
                        Width = new GridLength(300)
                    });
                    MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3) });
                    MainGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        MinWidth = 20,
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                    MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3) });
                    MainGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        MinWidth = 20,
                        Width = new GridLength(1, GridUnitType.Star)
                    });

                    GridSplitterTimeRange.ResizeDirection = GridResizeDirection.Columns;
                    GridSplitterSymbolTree.ResizeDirection = GridResizeDirection.Columns;

                    Grid.SetRow(ucTargetSelection, 0);
                    Grid.SetRow(GridSplitterSymbolTree, 0);
                    Grid.SetRow(ucSymbolTree, 0);
                    Grid.SetRow(GridSplitterTimeRange, 0);
                    Grid.SetRow(ucHistorical, 0);
                    Grid.SetColumn(ucTargetSelection, 0);
                    Grid.SetColumn(GridSplitterSymbolTree, 1);
                    Grid.SetColumn(ucSymbolTree, 2);
                    Grid.SetColumn(GridSplitterTimeRange, 3);
                    Grid.SetColumn(ucHistorical, 4);

                    UpdateViewLayout(_selectedExt);
                }
                else
                {
                    // Portrait layout: one column and five rows. The two splitter rows are 3
                    // pixels; the other rows share the height as stars with a 20-pixel minimum.
                    MainGrid.RowDefinitions.Clear();
                    MainGrid.ColumnDefinitions.Clear();
                    MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    MainGrid.RowDefinitions.Add(new RowDefinition()
                    {
                        MinHeight = 20,
                        Height = new GridLength(1, GridUnitType.Star)
                    });
                    MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3) });
                    MainGrid.RowDefinitions.Add(new RowDefinition()
                    {
                        MinHeight = 20,
                        Height = new GridLength(1, GridUnitType.Star)
                    });
                    MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3) });
                    MainGrid.RowDefinitions.Add(new RowDefinition()
                    {
                        MinHeight = 20,
                        Height = new GridLength(1, GridUnitType.Star)
                    });

                    // Both splitters are removed and replaced by new instances that resize rows
                    // and stretch both ways. The fields now refer to the new splitters, so
                    // SwitchHistoricalVisibility acts on these.
                    MainGrid.Children.Remove(GridSplitterSymbolTree);
                    GridSplitterSymbolTree = new GridSplitter();
                    GridSplitterSymbolTree.ResizeDirection = GridResizeDirection.Rows;
                    GridSplitterSymbolTree.VerticalAlignment = VerticalAlignment.Stretch;
                    GridSplitterSymbolTree.HorizontalAlignment = HorizontalAlignment.Stretch;
                    MainGrid.Children.Add(GridSplitterSymbolTree);

                    MainGrid.Children.Remove(GridSplitterTimeRange);
                    GridSplitterTimeRange = new GridSplitter();
                    GridSplitterTimeRange.ResizeDirection = GridResizeDirection.Rows;
                    GridSplitterTimeRange.VerticalAlignment = VerticalAlignment.Stretch;
                    GridSplitterTimeRange.HorizontalAlignment = HorizontalAlignment.Stretch;
                    MainGrid.Children.Add(GridSplitterTimeRange);

                    // Each element's row and column are reassigned, because clearing the
                    // definitions does not reset Grid.Row and Grid.Column.
                    Grid.SetRow(ucTargetSelection, 0);
                    Grid.SetRow(GridSplitterSymbolTree, 1);
                    Grid.SetRow(ucSymbolTree, 2);
                    Grid.SetRow(GridSplitterTimeRange, 3);
                    Grid.SetRow(ucHistorical, 4);
                    Grid.SetColumn(ucTargetSelection, 0);
                    Grid.SetColumn(GridSplitterSymbolTree, 0);
                    Grid.SetColumn(ucSymbolTree, 0);
                    Grid.SetColumn(GridSplitterTimeRange, 0);
                    Grid.SetColumn(ucHistorical, 0);

                    UpdateViewLayout(_selectedExt);
                }
            }
            catch (Exception ex)
            {
                NewErrorMessage(this, new MessageEventArgs(new Message(Message.MessageType.Error, ex.Message)));
            }
        }

       /// <summary>
       /// Hiding the control collapses every tab's content; showing it again makes only the
       /// selected tab's content visible. Each item is cast to a TabItem holding a UserControl, and
       /// an item of another shape throws and is reported.
       /// </summary>
       private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!((bool)e.NewValue))
                {
                    foreach (TabItem tabItem in this.ucTargetSelection.Items)
                    {
                        ((UserControl)tabItem.Content).Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    if (ucTargetSelection.SelectedItem != null)
                        ((UserControl)(ucTargetSelection.SelectedItem as TabItem).Content).Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                NewErrorMessage(this, new MessageEventArgs(new Message(Message.MessageType.Error, ex.Message)));
            }
        }

        /// <summary>
        /// Applies the same show/hide rule as HistoricalUC_RecordsChanged, but only when
        /// FilteredView changes and without a null check. Invoke runs it synchronously on the UI
        /// thread.
        /// </summary>
        private void UcHistorical_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FilteredView")
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (ucHistorical.FilteredView == false
                        && ucHistorical.ViewModel.RecordList.Records.Count == 0)
                    {
                        SwitchHistoricalVisibility(false);
                    }
                    else
                    {
                        SwitchHistoricalVisibility(true);
                    }
                }
                ));
            }
        }
    }
}
