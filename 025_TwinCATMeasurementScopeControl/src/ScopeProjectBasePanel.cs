/*
 * Shows each chart of a scope project as a tab in a SandDock docking manager that fills this
 * WinForms user control. Assigning ScopeProject subscribes to the project's events, creates a
 * ChartPanel and a tab for every chart that has a panel, restores the saved layout, and restarts
 * auto-start charts when the project is in AutoStop state. Replacing or clearing the project saves
 * the layout back into the old project and closes its tabs. Colour setters push their values to
 * every panel at once and mark the tab renderer dirty, and UpdateColor later rebuilds the
 * renderer. Drags over the control or any panel are passed to the project's PrepaireInteraction
 * and Copy methods. When WPF refresh support is on, moving a tab suspends chart data fetching
 * until a short timer fires.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using TD.SandDock;
    
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.ProjectBase.QuestionManager;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;

    using TwinCAT.Measurement.Scope.Control.Properties;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using Chart = TwinCAT.Measurement.Scope.API.Model.Chart;
    using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

    /// <summary>
    /// Both constructors are protected, so this panel is only created through a derived type.
    /// </summary>
    public class ScopeProjectBasePanel : UserControl
    {
        #region Datamembers

        /// <summary>
        /// Static switch read by the constructor and by AddChartControl. It is copied to
        /// ChartFactoryBase at each construction, so it must be set before the panel is created to
        /// reach the chart factory.
        /// </summary>
        public static bool SUPPORT_DPIAWARENESSCONTEXT = false;

        /// <summary>
        /// Sets the DPI awareness context of the calling thread. Callers here ignore the returned
        /// value.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SetThreadDpiAwarenessContext(IntPtr dpiContext);

        /// <summary>
        /// Backing field for Renderer. It holds the last renderer built by UpdateColor.
        /// </summary>
        private CustomRenderer _Renderer;
        
        const string SandDockRegKey = "<SANDDOCK_LICENSE_KEY>";
        /// <summary>
        /// Created in InitializeComponent. Each chart tab is a TabbedDocument owned by this manager
        /// and is found again through the chart's Guid.
        /// </summary>
        protected SandDockManager sandDockManager;

        /// <summary>
        /// Holds one ChartPanel per chart that is currently shown. The option and colour setters
        /// walk this list, and Dispose(true) sets it to null.
        /// </summary>
        private List<ChartPanel> Pannels = new List<ChartPanel>();

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Started when docking finishes and stopped by its own Elapsed handler. No
        /// SynchronizingObject is set, so Elapsed runs on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer unsuspendDataTimer;
        /// <summary>
        /// Handed to every ChartPanel that AddChartControl creates.
        /// </summary>
        public Action<Exception> DXMemoryError;
        #endregion Datamembers
        #region Constructor

        /// <summary>
        /// Default ctor without any parameters needed to support the designer
        /// </summary>
        protected ScopeProjectBasePanel()
        {
            // Applies the fixed context handle -2 to the thread before InitializeComponent creates
            // any window handles.
            if (SUPPORT_DPIAWARENESSCONTEXT)
                SetThreadDpiAwarenessContext((IntPtr) (-2));

            ChartFactoryBase.SUPPORT_DPIAWARENESSCONTEXT = SUPPORT_DPIAWARENESSCONTEXT;

            // Registration code for 4Front Technologies (http://www.sand-docking.com)
            // This will increase number of docked window you can have.
            SandDockManager.ActivateProduct(SandDockRegKey);

            // Creates sandDockManager, which the DockingFinished subscription below needs.
            InitializeComponent();

            // set colors in control
            this.TextColor = System.Drawing.Color.Black;
            // Each setter here differs from its field's default, so it runs its changed handler.
            // That sets ColorChanged and walks a still-empty Pannels list. The tabs only pick up
            // these colours once UpdateColor is called.
            this.InactiveTextColor = System.Drawing.Color.DarkSlateGray;
            this.SelectedColor = System.Drawing.SystemColors.Highlight;
            this.GridSplitColor = System.Drawing.Color.DarkSlateGray;
            this.HotColor = System.Drawing.SystemColors.MenuHighlight;
            this.NormalColor = System.Drawing.Color.FromArgb(204, 206, 219);
            this.ChartBackColor = System.Drawing.SystemColors.Control;

            // DockingFinished stays hooked for the life of the control.
            // ActiveTabbedDocumentChanged is hooked only while a project is attached.
            sandDockManager.DockingFinished += SandDockManager_DockingFinished;

            // Interval of 500 ms. The Elapsed handler stops the timer, so a docking move releases
            // the charts after one interval.
            unsuspendDataTimer = new System.Timers.Timer(500);
            unsuspendDataTimer.Elapsed += UnsuspendDataTimer_Elapsed;
        }

        /// <summary>
        /// Raises ActiveScopeMemberChanged for every tab switch that maps to a chart or an image
        /// marker. Member_Clicked is raised too, except when the mouse is over the tab's inner
        /// control or the switch was caused by Show, which sets isExecutingShow.
        /// </summary>
        private void SandDockManager_ActiveTabbedDocumentChanged(object sender, EventArgs e)
        {
            MeasurementMemberBase member = GetActiveDocumentMember();
            if (member != null)
            {
                this.ActiveScopeMemberChanged?.Invoke(this, new ActiveScopeMemberChangedEventArgs(member));
                if (!sandDockManager.ActiveTabbedDocument.IsMouseOverInnerControl() && !isExecutingShow)
                {
                    RaiseMember_Clicked(member);
                }
            }
        }

        private void RaiseMember_Clicked(MeasurementMemberBase member)
        {
            this.Member_Clicked?.Invoke(this, member);
        }

        /// <summary>
        /// Maps the active tab's Guid back to a model member. Charts are searched first, then
        /// ImageMarkers inside MarkerContainers. Returns null when there is no active tab, no
        /// project or no match.
        /// </summary>
        private MeasurementMemberBase GetActiveDocumentMember()
        {
            if (sandDockManager?.ActiveTabbedDocument == null || ScopeProject == null)
            {
                return null;
            }
            Guid activeId = sandDockManager.ActiveTabbedDocument.Guid;
            Chart c = ScopeProject.FirstOrDefault<Chart>(x => x.Guid == activeId);
            if (c != null)
            {
                return c;
            }
            ImageMarker m = ScopeProject.GetSubMember<MarkerContainer, ImageMarker>().FirstOrDefault(x => x.Guid == activeId);
            if (m != null)
            {
                return m;
            }
            return null;
        }
        
        /// <summary>
        /// The setter only acts on a different instance, and then it swaps the manager's renderer.
        /// </summary>
        private CustomRenderer Renderer
        {
            get { return _Renderer; }
            set
            {
                if (value != _Renderer)
                {
                    _Renderer = value;
                    OnRendererChanged();
                }
            }
        }

        /// <summary>
        /// Disposes the manager's current renderer before installing the new one. A null value
        /// leaves the manager's renderer as it is.
        /// </summary>
        private void OnRendererChanged()
        {
            if (Renderer != null)
            {
                sandDockManager.Renderer.Dispose();
                sandDockManager.Renderer = Renderer;
            }

        }
        /// <summary>
        /// GraphicLib
        /// </summary>
        /// <param name="scopeProject">sp</param>
        /// <param name="GraphicLib">gl</param>
        /// <param name="DXMemoryError">Action</param>
        protected ScopeProjectBasePanel(ScopeProjectBase scopeProject, GraphicLibrary GraphicLib = GraphicLibrary.GDI, Action<Exception> DXMemoryError = null)
        : this()
        {
            // DXMemoryError and GraphicLibrary are assigned before ScopeProject because assigning
            // the project creates the chart panels, which read both. GraphicLibrary can no longer
            // change once a project is set.
            this.DXMemoryError = DXMemoryError;
            this.GraphicLibrary = GraphicLib;
            ScopeProject = scopeProject;
        }

        /// <summary>
        /// Added charts are ordered by sort priority and then name before their tabs are created,
        /// so tabs open in that order. Removed charts lose their panel and tab. Members that are
        /// not charts are ignored.
        /// </summary>
        protected virtual void ScopeProject_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            foreach (Chart chart in API.Helper.IEnumerableExtension.OrderBySortPrioAndName(e.Added.OfType<Chart>()))
            {
                AddChartControl(chart);
            }
            foreach (Chart removedMember in e.Removed.OfType<Chart>())
            {
                RemoveChartControl(removedMember);
            }
        }

        #endregion Constructor

        #region Colors

        Color _TextColor;
        /// <summary>
        /// Every colour property follows the same pattern. The setter ignores an equal value, calls
        /// OnBefore…Changed while the old value is still stored, stores the new value and then
        /// calls On…Changed.
        /// </summary>
        public Color TextColor 
        { 
            get { return _TextColor; }
            set
            {
                if(_TextColor != value)
                {
                    Color oldValue = _TextColor;
                    OnBeforeTextColorChanged();
                    _TextColor = value;
                    OnTextColorChanged();
                }
            }
        }

        protected internal virtual void OnBeforeTextColorChanged()
        {
        }

        /// <summary>
        /// Marks the tab renderer dirty and pushes the text colour to each existing panel. The tab
        /// appearance waits for UpdateColor.
        /// </summary>
        protected internal virtual void OnTextColorChanged()
        {
            ColorChanged = true;
            foreach (ChartPanel p in Pannels)
            {
                p.TextColor = TextColor;
            }
        }

        Color _InactiveTextColor;
        public Color InactiveTextColor 
        {
            get { return _InactiveTextColor; }
            set
            {
                if (_InactiveTextColor != value)
                {
                    Color oldValue = _InactiveTextColor;
                    OnBeforeInactiveTextColorChanged();
                    _InactiveTextColor = value;
                    OnInactiveTextColorChanged();
                }
            }
        }

        protected internal virtual void OnBeforeInactiveTextColorChanged()
        {
        }

        /// <summary>
        /// The inactive text colour is not passed to panels. It only marks the renderer dirty and
        /// is read by SetVmColors.
        /// </summary>
        protected internal virtual void OnInactiveTextColorChanged()
        {
            ColorChanged = true;
        }

        /// <summary>
        /// The control's BackColor becomes each panel's text-box background. Through UpdateColor it
        /// also becomes the tab container background.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);

            this.ColorChanged = true;
            foreach (ChartPanel item in this.Pannels)
            {
                item.TextBoxBackColor = this.BackColor;
            }
        }

        Color _SelectedColor;        
        public Color SelectedColor
        {
            get { return _SelectedColor; }
            set
            {
                if (_SelectedColor != value)
                {
                    Color oldValue = _SelectedColor;
                    OnBeforeSelectedColorChanged();
                    _SelectedColor = value;
                    OnSelectedColorChanged();
                }
            }
        }

        protected internal virtual void OnBeforeSelectedColorChanged()
        {
        }

        /// <summary>
        /// The selected colour also drives the selected tab borders and the strip border in
        /// UpdateColor.
        /// </summary>
        protected internal virtual void OnSelectedColorChanged()
        {
            this.ColorChanged = true;
            foreach (ChartPanel item in this.Pannels)
            {
                item.SelectedColor = this.SelectedColor;
            }
        }

        Color _GridSplitColor;        
        public Color GridSplitColor
        {
            get { return _GridSplitColor; }
            set
            {
                if (_GridSplitColor != value)
                {
                    Color oldValue = _GridSplitColor;
                    OnBeforeGridSplitColorChanged();
                    _GridSplitColor = value;
                    OnGridSplitColorChanged();
                }
            }
        }

        protected internal virtual void OnBeforeGridSplitColorChanged()
        {
        }

        /// <summary>
        /// Pushes the grid split colour to each panel and marks the renderer dirty.
        /// </summary>
        protected internal virtual void OnGridSplitColorChanged()
        {
            ColorChanged = true;
            foreach (ChartPanel p in Pannels)
            {
                p.GridSplitColor = GridSplitColor;
            }
        }

        Color _HotColor;        
        public Color HotColor
        {
            get { return _HotColor; }
            set
            {
                if (_HotColor != value)
                {
                    Color oldValue = _HotColor;
                    OnBeforeHotColorChanged();
                    _HotColor = value;
                    OnHotColorChanged();
                }
            }
        }

        protected internal virtual void OnBeforeHotColorChanged()
        {
        }

        /// <summary>
        /// The hot colour is used for the hot tab borders and background once UpdateColor runs.
        /// </summary>
        protected internal virtual void OnHotColorChanged()
        {
            this.ColorChanged = true;
            foreach (ChartPanel pannel in this.Pannels)
            {
                pannel.HotColor = HotColor;
            }
        }

        Color _NormalColor;
        public Color NormalColor
        {
            get { return _NormalColor; }
            set
            {
                if (_NormalColor != value)
                {
                    Color oldValue = _NormalColor;
                    OnBeforeNormalColorChanged();
                    _NormalColor = value;
                    OnNormalColorChanged();
                }
            }
        }

        protected internal virtual void OnBeforeNormalColorChanged()
        {
        }

        /// <summary>
        /// NormalColor becomes each panel's SplitterColor, and in UpdateColor it also sets the
        /// normal tab borders and background.
        /// </summary>
        protected internal virtual void OnNormalColorChanged()
        {
            ColorChanged = true;
            foreach (var p in Pannels)
            {
                p.SplitterColor = NormalColor;
            }
        }

        Color _ChartBackColor;
        public Color ChartBackColor
        {
            get { return _ChartBackColor; }
            set
            {
                if (_ChartBackColor != value)
                {
                    Color oldValue = _ChartBackColor;
                    OnBeforeChartBackColorChanged();
                    _ChartBackColor = value;
                    OnChartBackColorChanged();
                }
            }
        }

        protected internal virtual void OnBeforeChartBackColorChanged()
        {
        }

        /// <summary>
        /// This handler does not set ColorChanged, because the chart background takes no part in
        /// the tab renderer.
        /// </summary>
        protected internal virtual void OnChartBackColorChanged()
        {
            foreach (var p in Pannels)
            {
                p.BackColor = ChartBackColor;
            }
        }

        /// <summary>
        /// Dirty flag for the tab renderer. The colour handlers set it and UpdateColor clears it.
        /// </summary>
        bool ColorChanged = false;
        /// <summary>
        /// Builds a new CustomRenderer from the current colours only when the flag is set.
        /// Assigning Renderer disposes the manager's previous renderer. The flag is cleared either
        /// way, so a second call with no colour change in between does nothing.
        /// </summary>
        public void UpdateColor()
        {
            if (ColorChanged)
            {
                CustomRenderer custumRenderer = new CustomRenderer()
                {
                    DocumentHotTabInnerBorder = HotColor,
                    DocumentHotTabOuterBorder = HotColor,
                    DocumentHotTabBackground = ColorToBlend(HotColor),
                    DocumentNormalTabOuterBorder = NormalColor,
                    DocumentNormalTabInnerBorder = NormalColor,
                    DocumentNormalTabBackground = ColorToBlend(NormalColor),
                    DocumentSelectedTabOuterBorder = SelectedColor,
                    DocumentSelectedTabInnerBorder = SelectedColor,
                    DocumentSelectedTabBackground = ColorToBlend(SelectedColor),
                    DocumentStripBorder = SelectedColor,
                    DocumentContainerBackground = ColorToBlend(BackColor),
                    TextColor = TextColor
                };
                this.Renderer =  custumRenderer;
            }
            ColorChanged = false;
        }

        /// <summary>
        /// Two stops at 0 and 1 with the same colour, which gives a solid fill in the form the
        /// renderer's blend properties expect.
        /// </summary>
        private ColorBlend ColorToBlend(Color color)
        {
            ColorBlend blend = new ColorBlend();
            blend.Colors = new Color[] { color, color };
            blend.Positions = new float[] { 0.0f, 1.0f };
            return blend;
        }

        #endregion

        #region Properties

        bool _AutoInvokeDisplayControl;
        [DefaultValue(false), Category("Common")]
        public bool AutoInvokeDisplayControl
        {
            get { return _AutoInvokeDisplayControl; }
            set
            {
                if (value != _AutoInvokeDisplayControl)
                {
                    _AutoInvokeDisplayControl = value;
                    OnAutoInvokeDisplayControlChanged();
                }
            }
        }

        /// <summary>
        /// Updates existing panels. AddChartControl copies the current value into panels created
        /// later.
        /// </summary>
        void OnAutoInvokeDisplayControlChanged()
        {
            foreach (ChartPanel p in Pannels)
            {
                p.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
            }
        }

        bool _SupportWPFRefresh;
        [DisplayName("Support WPF Refresh"), DefaultValue(false), Category("Common")]
        public bool SupportWPFRefresh
        {
            get { return _SupportWPFRefresh; }
            set
            {
                if (value != _SupportWPFRefresh)
                {
                    _SupportWPFRefresh = value;
                    OnSupportWPFRefreshChanged();
                }
            }
        }

        /// <summary>
        /// Updates existing panels. New panels receive the value in AddChartControl.
        /// </summary>
        void OnSupportWPFRefreshChanged()
        {
            foreach (ChartPanel p in Pannels)
            {
                p.SupportWPFRefresh = SupportWPFRefresh;
            }
        }

        /// <summary>
        /// Read when each ChartPanel is constructed, so it has to be fixed before the first panel
        /// exists.
        /// </summary>
        GraphicLibrary _GraphicLibrary;
        [TypeConverter(typeof(GraphicLibConverter)), Category("Common")]
        [Description("Choose the graphic library witch should draw the charts")]
        public GraphicLibrary GraphicLibrary
        {
            get { return _GraphicLibrary; }
            set
            {
                // Throws InvalidOperationException only when the value differs and a project is
                // attached. Setting the current value again always succeeds.
                if (value != _GraphicLibrary)
                {
                    if (ScopeProject != null)
                    {
                        throw new InvalidOperationException(Resources.Exception_ChangeGraphicLib);
                    }
                    _GraphicLibrary = value;
                }
            }
        }

        /// <summary>
        /// Exposes the docking manager to other types in the same assembly.
        /// </summary>
        internal SandDockManager SandDockManager
        {
            get { return sandDockManager; }
        }

        ScopeProjectBase _scopeProject = null;
        [Browsable(false)]
        public virtual ScopeProjectBase ScopeProject 
        { 
            get {
                    return _scopeProject;
                }
            set {
                    // When an old project exists, OnBeforeProjectChanged runs while the field
                    // still refers to it, so it can unsubscribe and save that project's layout.
                    // OnProjectChanged then wires up the new value. Assigning null just unloads
                    // the old project.
                    if (_scopeProject != value)
                    {
                        if (_scopeProject != null)
                        {
                            OnBeforeProjectChanged();
                        }
                        _scopeProject = value;
                        OnProjectChanged();
                    }
                }
        }

        /// <summary>
        /// Only copied into panels when they are created, so a later change leaves existing panels
        /// unchanged.
        /// </summary>
        public System.Drawing.Size MinCanvasSize { get; set; }

        Action _OpenCommentWindow;
        /// <summary>
        /// Copied into panels when they are created. Derived types can react to changes through
        /// OnOpenCommentWindowChanged.
        /// </summary>
        public Action OpenCommentWindow
        {
            get => _OpenCommentWindow;
            set
            { 
                if (_OpenCommentWindow != value)
                {
                    _OpenCommentWindow = value;
                    OnOpenCommentWindowChanged();
                }
            }
        }

        protected virtual void OnOpenCommentWindowChanged()
        {
        }

        #endregion Properties

        #region Event

        /// <summary>
        /// Raised for tab activations and for clicks reported by the chart panels.
        /// </summary>
        public event EventHandler<MeasurementMemberBase> Member_Clicked;
        /// <summary>
        /// Raised each time the active tab maps to a chart or an image marker.
        /// </summary>
        public event EventHandler<ActiveScopeMemberChangedEventArgs> ActiveScopeMemberChanged;

        /// <summary>
        /// Acts only when the effect is Copy, which _DragOver sets from PrepaireInteraction. The
        /// text and GUID formats exclude each other. The Configurations and HighlightChannelRangeDD
        /// formats are checked on their own, so a payload carrying several formats can call Copy
        /// more than once. The effect is reset to None after each copy.
        /// </summary>
        private void _DragDrop(DragEventArgs e)
        {
            if (e.Effect == DragDropEffects.Copy)
            {
                if (e.Data.GetDataPresent(DataFormats.UnicodeText))
                {                    
                    this.ScopeProject.Copy(new List<object> { e.Data.GetData(DataFormats.UnicodeText) as string });
                    e.Effect = DragDropEffects.None;
                }
                else if (e.Data.GetDataPresent("System.GUID"))
                {
                    this.ScopeProject.Copy(new List<object> { e.Data.GetData("System.GUID") });
                    e.Effect = DragDropEffects.None;
                }
                if (e.Data.GetDataPresent("Configurations"))
                {
                    this.ScopeProject.Copy(InteractionHelper.GetConfigurations(e.Data));
                    e.Effect = DragDropEffects.None;
                }
                if (e.Data.GetDataPresent("HighlightChannelRangeDD"))
                {
                    List<object> dragedMembers = e.Data.GetData("HighlightChannelRangeDD") as List<object>;
                    if (dragedMembers != null)
                    {
                        this.ScopeProject.Copy(dragedMembers);
                        e.Effect = DragDropEffects.None;
                    }
                }
            }
        }

        /// <summary>
        /// Computes an effect only while the current effect is None. The project's
        /// PrepaireInteraction chooses it from the payload and the mouse and key state, and its
        /// result is cast straight to DragDropEffects. Formats are tried in order: GUID, text,
        /// Configurations, then the range list. A payload in none of these leaves the effect at
        /// None.
        /// </summary>
        private void _DragOver(DragEventArgs e)
        {
            if (e.Effect == DragDropEffects.None)
            {
                if (e.Data.GetDataPresent("System.GUID"))
                {
                    Guid tempGuid = (Guid)e.Data.GetData("System.GUID");

                    e.Effect = (System.Windows.Forms.DragDropEffects)(this.ScopeProject.PrepaireInteraction(new List<object> { tempGuid }, (uint)e.KeyState));                    
                }
                else if (e.Data.GetDataPresent(DataFormats.UnicodeText))
                {
                    string GuidString = (String)e.Data.GetData(DataFormats.UnicodeText);

                    e.Effect = (System.Windows.Forms.DragDropEffects)(this.ScopeProject.PrepaireInteraction(new List<object> { GuidString }, (uint)e.KeyState));
                }
                else if (e.Data.GetDataPresent("Configurations"))
                {
                    e.Effect = (System.Windows.Forms.DragDropEffects)(this.ScopeProject.PrepaireInteraction(InteractionHelper.GetConfigurations(e.Data), (uint)e.KeyState));

                }
                else if (e.Data.GetDataPresent("HighlightChannelRangeDD"))
                {
                    // A range payload that is not a List<object> is ignored, and the effect stays
                    // None.
                    List<object> dragedMembers = e.Data.GetData("HighlightChannelRangeDD") as List<object>;
                    if (dragedMembers != null)
                    {
                        e.Effect = (System.Windows.Forms.DragDropEffects)(ScopeProject.PrepaireInteraction(dragedMembers, (uint)e.KeyState));
                    }
                }
            }
        }

        #endregion Event

        #region OnProject
        /// <summary>
        /// Runs while ScopeProject still returns the old project. Handlers are removed first so
        /// that closing tabs raises no member events. The layout is then saved, the panels are
        /// detached from their charts, the tabs are closed and disposed, and the panel list is
        /// emptied.
        /// </summary>
        protected virtual void OnBeforeProjectChanged()
        {
            sandDockManager.ActiveTabbedDocumentChanged -= SandDockManager_ActiveTabbedDocumentChanged;
            _scopeProject.MemberContentChanged -= ScopeProject_MemberContentChanged;
            _scopeProject.RefreshLayout -= Project_RefreshLayout;
            _scopeProject.LayoutChanged -= Project_LayoutChanged;
            _scopeProject.SelectDictionary -= _scopeProject_SelectDictionary;
            // Serialize Layout
            _scopeProject.Layout = sandDockManager.GetLayout();

            foreach (ChartPanel panel in Pannels)
            {
                panel.ModelChart = null;
            }

            // Read Alle Subelemente
            foreach (Chart subChart in ScopeProject.SubMember.OfType<Chart>())
            {
                // Tabs are found through the chart's Guid, the same Guid AddChartControl gives
                // each tab.
                TD.SandDock.TabbedDocument tabDocument = SandDockManager.FindControl(subChart.Guid) as TD.SandDock.TabbedDocument;
                if (tabDocument != null)
                {
                    tabDocument.Close();
                    tabDocument.Dispose();
                }
            }

            if (Pannels != null)
                Pannels.Clear();

        }

        /// <summary>
        /// Charts already named in the saved layout string are added first, then SetLayout
        /// positions them. Charts the layout does not know are added afterwards, so the layout
        /// cannot move them. In AutoStop state, charts with panels are stopped and suspended before
        /// their tabs are built and restarted in the background afterwards. Tab-activation events
        /// are hooked last so that building the tabs raises none.
        /// </summary>
        protected virtual void OnProjectChanged()
        {
            if (_scopeProject is not null)
            {
                _scopeProject.MemberContentChanged += ScopeProject_MemberContentChanged;
                _scopeProject.RefreshLayout += Project_RefreshLayout;
                _scopeProject.LayoutChanged += Project_LayoutChanged;
                _scopeProject.SelectDictionary += _scopeProject_SelectDictionary;

                List<Chart> leftoutChart = new List<Chart>();
                // AutoStop marks a project whose charts are stopped here and started again by
                // startChartsAsync.
                bool triggered = ScopeProject.ScopeState == ScopeViewState.AutoStop;
                // First Add all Elements which are already Positioned in Layoutstring
                foreach (Chart chart in _scopeProject.GetOrderedSubMember<Chart>())
                {
                    if (triggered && chart.HasPanel)
                    {
                        chart.SuspendGetData = true;
                        chart.StopDisplay();
                    }

                    if (ScopeProject.LayoutContainsMember(chart))
                    {
                        AddChartControl(chart);
                    }
                    else
                    {
                        leftoutChart.Add(chart);
                    }
                    // Runs for every chart, including charts that get no panel.
                    chart.ClearPositionStack();
                }

                // An empty layout string is skipped, and the tabs keep the order in which they
                // were opened.
                if (!string.IsNullOrEmpty(ScopeProject.Layout))
                {
                    this.SetLayout();
                }

                // Add all Charts which are not yet located in Layout
                foreach (Chart chart in leftoutChart)
                {
                    AddChartControl(chart);
                }

                if (triggered)
                {
                    startChartsAsync();
                }

                sandDockManager.ActiveTabbedDocumentChanged += SandDockManager_ActiveTabbedDocumentChanged;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It lifts the data suspension of every chart and then
        /// starts each chart marked AutoStart, except event charts. The null check covers a project
        /// that was cleared before the task ran.
        /// </summary>
        private async void startChartsAsync()
        {
            await Task.Run(() =>
            {
                if (_scopeProject != null)
                {
                    // Start all Charts WhichHasAnAutoStart
                    foreach (Chart chart in _scopeProject.GetOrderedSubMember<Chart>())
                    {
                        chart.SuspendGetData = false;
                        if (!(chart is EventChart) && chart.AutoStart)
                        {
                            chart.StartDisplay();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// May be raised off the UI thread. In that case SetLayout is queued to the control's
        /// thread with BeginInvoke, and an empty layout is ignored.
        /// </summary>
        private void Project_LayoutChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.ScopeProject.Layout))
            {
                if (this.InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => { this.SetLayout(); }));
                }
                else
                {
                    this.SetLayout();
                }
            }
        }

        /// <summary>
        /// If the manager rejects the layout string, a warning is raised and the stored layout is
        /// cleared, so the same string is not applied again.
        /// </summary>
        protected void SetLayout()
        {
            try
            {
                this.sandDockManager.SetLayout(this.ScopeProject.Layout);
            }
            catch
            {
                ScopeProject.RaiseProjectMessage("Could not Load Layout of Scope Project from File.", MessageEventArgs.MessageType.Warning);
                ScopeProject.Layout = string.Empty;
            }            
        }

        /// <summary>
        /// Writes the manager's current layout string into the project on request.
        /// </summary>
        private void Project_RefreshLayout(object sender, EventArgs e)
        {
            // Serialize Layout
            ScopeProject.Layout = sandDockManager.GetLayout();
        }
      
        /// <summary>
        /// Charts without a panel get no tab. The new panel takes the current option and colour
        /// values and has its drag and curve-editor events routed back to this control.
        /// </summary>
        void AddChartControl(Chart chart)
        {
            // Applies the fixed DPI context to the thread again before the panel and tab windows
            // are created.
            if (SUPPORT_DPIAWARENESSCONTEXT)
                SetThreadDpiAwarenessContext((IntPtr) (-2));

            if (!chart.HasPanel)
                return;
            // Create Contoll
            ChartPanel chartPanel = new ChartPanel(chart, GraphicLibrary, DXMemoryError);
            chartPanel.SupportWPFRefresh = SupportWPFRefresh;
            chartPanel.AutoInvokeDisplayControl = this.AutoInvokeDisplayControl;
            chartPanel.TextColor = this.TextColor;
            chartPanel.TextBoxBackColor = this.BackColor;
            chartPanel.SelectedColor = this.SelectedColor;
            chartPanel.GridSplitColor = this.GridSplitColor;
            chartPanel.BackColor = this.ChartBackColor;
            chartPanel.MinCanvasSize = this.MinCanvasSize;
            chartPanel.OpenCommentWindow = this.OpenCommentWindow;
            chartPanel.DragDrop += new DragEventHandler(ChartPanel_DragDrop);
            chartPanel.DragOver += new DragEventHandler(ChartPanel_DragOver);
            chartPanel.OpenCurveEditor += ChartPanel_OpenCurveEditor;
            Pannels.Add(chartPanel);
            // add to Tab
            TD.SandDock.TabbedDocument dock = new TD.SandDock.TabbedDocument(sandDockManager, chartPanel, chart.Name);
            // The tab carries the chart's Guid, which is the key used by removal, renaming, Show,
            // tab activation and the saved layout. PersistState includes the tab in GetLayout, and
            // AllowClose stops the user from closing it.
            dock.Guid = chart.Guid;
            dock.PersistState = true;
            dock.AllowClose = false;

            dock.Open();

            // Hooked after the tab is opened. Clicks in the panel and renames of the chart are
            // routed to this control.
            chartPanel.Member_Clicked += ChartPanel_Member_Clicked;
            chart.NameChanged += Member_NameChanged;
        }

        /// <summary>
        /// Finds the panel by the chart reference it displays and removes its handlers and its list
        /// entry. The tab is found by Guid and then closed and disposed. Each step is skipped when
        /// nothing is found.
        /// </summary>
        void RemoveChartControl(Chart chart)
        {
            // remove from Tab
            TD.SandDock.DockControl dock = SandDockManager.FindControl(chart.Guid);
            ChartPanel pan = Pannels.FirstOrDefault(x => x.ModelChart == chart);
            if (pan != null)
            {
                pan.DragDrop -= ChartPanel_DragDrop;
                pan.DragOver -= ChartPanel_DragOver;
                pan.OpenCurveEditor -= ChartPanel_OpenCurveEditor;
                Pannels.Remove(pan);
            }
            if (dock != null)
            {
                dock.Close();
                dock.Dispose();
            }
            chart.NameChanged -= Member_NameChanged;
        }

        private void ChartPanel_Member_Clicked(object sender, MeasurementMemberBase e)
        {
            RaiseMember_Clicked(e);
        }

        /// <summary>
        /// Reacts to a rename of any member whose Guid matches a tab, updating both the tab's Name
        /// and its visible text.
        /// </summary>
        protected void Member_NameChanged(object sender, EventArgs e)
        {
            MeasurementMemberBase member = sender as MeasurementMemberBase;
            if (member != null)
            {
                UpdatePageName(member.Guid, member.Name);
            }
        }

        void UpdatePageName(Guid guid, string name)
        {
            DockControl dockControl = SandDockManager.FindControl(guid);
            if (dockControl != null)
            {
                dockControl.Name = name;
                dockControl.TabText = dockControl.Name;
            }
        }

        /// <summary>
        /// Opens the tab for the member if it is closed. An open tab, or a member without a tab, is
        /// left as is. Derived types can override it.
        /// </summary>
        protected virtual void _Show(MeasurementMemberBase measurementMember)
        {
            // Find ChartControll
            DockControl cc = SandDockManager.FindControl(measurementMember.Guid);
            if (cc != null)
            {
                if (!cc.IsOpen)
                    cc.Open();
            }
        }

        /// <summary>
        /// Sets both gradient ends of the tab strip to one colour. The cast throws
        /// InvalidCastException when the manager's current renderer is not a WhidbeyRenderer.
        /// </summary>
        public void SetTabBackgroundColor(Color backgroundColor)
        {
            ((TD.SandDock.Rendering.WhidbeyRenderer)sandDockManager.Renderer).DocumentStripBackgroundColor2 = backgroundColor;
            ((TD.SandDock.Rendering.WhidbeyRenderer)sandDockManager.Renderer).DocumentStripBackgroundColor1 = backgroundColor;
        }

        /// <summary>
        /// Copies the panel colours into a WPF view model. The control's BackColor becomes
        /// EditorColor and ChartBackColor becomes BackgroundColor.
        /// </summary>
        void SetVmColors(ColorViewModelBase coloredVm)
        {
            coloredVm.TextColor = ConvertColor(TextColor);
            coloredVm.InactiveTextColor = ConvertColor(InactiveTextColor);
            coloredVm.SelectedColor = ConvertColor(SelectedColor);
            coloredVm.GridSplitColor = ConvertColor(GridSplitColor);
            coloredVm.HotColor = ConvertColor(HotColor);
            coloredVm.BackgroundColor = ConvertColor(ChartBackColor);
            coloredVm.NormalColor = ConvertColor(NormalColor);
            coloredVm.EditorColor = ConvertColor(BackColor);
        }

        /// <summary>
        /// Copies the alpha, red, green and blue channels one for one into a WPF colour.
        /// </summary>
        protected System.Windows.Media.Color ConvertColor(Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Shows a modal progress box with no owner. It returns true only for DialogResult.OK and
        /// false for any other result, never null.
        /// </summary>
        public static bool? ShowProgress(string header, ProgressBox.WorkDelegate workDelegate)
        {
            DialogResult showResult = ProgressBox.Show(null, header, 100, workDelegate, true);
            return showResult == DialogResult.OK ? true : false;
        }

        #endregion OnProject

        #region OnEvents

        /// <summary>
        /// The base call comes first so that registered DragDrop handlers run before the project
        /// copies the data.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            _DragDrop(drgevent);
        }

        /// <summary>
        /// The base call comes first so that registered DragOver handlers can set the effect before
        /// _DragOver checks it for None.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);

            _DragOver(drgevent);
        }

        #endregion OnEvents

        #region Nested Instance Members

        /// <summary>
        /// True only during Show, so the tab activation caused by opening a tab does not raise
        /// Member_Clicked.
        /// </summary>
        bool isExecutingShow;
        /// <summary>
        /// Any exception from opening the tab goes to the chart's Errorhandler. It is swallowed
        /// when the chart is null, and the flag is reset in every case.
        /// </summary>
        public void Show(Chart chart)
        {
            try
            {
                isExecutingShow = true;
                _Show(chart);
            }
            catch(Exception ex)
            {
                if (chart != null)
                {
                    chart.Errorhandler(ex);
                }
            }
            finally
            {
                isExecutingShow = false;
            }
        }

        private void ChartPanel_DragOver(object sender, DragEventArgs e)
        {
            _DragOver(e);
        }

        private void ChartPanel_DragDrop(object sender, DragEventArgs e)
        {
            _DragDrop(e);
        }

        /// <summary>
        /// Stops the timer and lifts the data suspension for every shown chart. It reads the
        /// backing field directly and runs on a thread-pool thread.
        /// </summary>
        private void UnsuspendDataTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_SupportWPFRefresh)
            {
                unsuspendDataTimer.Stop();
                if (ScopeProject != null)
                {
                    foreach (ChartPanel p in Pannels)
                    {
                        p.ModelChart.SuspendGetData = false;
                    }
                }
            }
        }

        /// <summary>
        /// After a docking move with WPF refresh on, every shown chart stops fetching data, and the
        /// timer releases them again.
        /// </summary>
        private void SandDockManager_DockingFinished(object sender, EventArgs e)
        {
            if (SupportWPFRefresh)
            {
                if (ScopeProject != null)
                {
                    foreach (ChartPanel p in Pannels)
                    {
                        p.ModelChart.SuspendGetData = true;
                    }
                }
                unsuspendDataTimer.Start();
            }
        }

        /// <summary>
        /// Opens the curve creator only for YT charts, and only when a project is attached and the
        /// sender is a ChartPanel.
        /// </summary>
        private void ChartPanel_OpenCurveEditor(object sender, EventArgs e)
        {
            if (ScopeProject == null)
            {
                return;
            }
            ChartPanel panel = sender as ChartPanel;
            if (panel == null)
            {
                return;
            }
            if (panel.ModelChart is YTChart c)
            {
                // check length of sequence to show curve creator to get active channels
                try
                {
                    // Divides DisplayWidth by the smallest sample time of any acquisition in any
                    // channel of any axis group, with 10000 used when there are none. The division
                    // is integer. For example, 5,000,000,000 / 10000 = 500,000, which is above
                    // 100,000, so the question is asked. Only a No answer cancels; any other
                    // answer, or none, continues.
                    if (c.DisplayWidth
                        / (long)c.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Channel>().SelectMany(ch => ch.ContainedAcquisitions.Select(a => a.SampleTime))).DefaultIfEmpty(10000u).Min() > 100000)
                    {
                        YesNoQuestion question = new YesNoQuestion(TwinCAT.Measurement.Scope.API.Properties.Resource.Message_Acquisition_ToLongSequenceData_Title, TwinCAT.Measurement.Scope.API.Properties.Resource.Message_Acquisition_ToLongSequenceData_Text, "AddToLongOfflineData");
                        StandardAnswer answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(question) as StandardAnswer;
                        if (answer != null && answer.Result == StandardAnswers.No)
                        {
                            return;
                        }
                    }

                    // A modal WPF window the size of the panel. The view model gets the panel
                    // colours before it loads the chart, and the window blocks until closed.
                    CurveCreatorWindow wnd = new CurveCreatorWindow();
                    wnd.Width = panel.Width;
                    wnd.Height = panel.Height;
                    ChartCurveCreatorVM coloredVm = new ChartCurveCreatorVM();
                    SetVmColors(coloredVm);
                    coloredVm.LoadFromChart(c);
                    wnd.DataContext = coloredVm;
                    wnd.ShowDialog();
                    if (coloredVm.ExportedElements.Count > 0)
                    {
                        // Each exported source becomes a new CustomSequence. It is added to the
                        // project's data pool before the source is imported into it.
                        foreach (SequenceDataSource dSource in coloredVm.ExportedElements)
                        {
                            CustomSequence seq = new CustomSequence();
                            ScopeProject.DataPool.AddMember(seq);
                            seq.Import(dSource);
                        }
                    }
                    // The DataContext is cleared before the view model is disposed, so the closed
                    // window no longer refers to it.
                    wnd.DataContext = null;
                    coloredVm.Dispose();
                }
                catch (Exception ex)
                {
                    // Any error in the curve creator is reported as a project error message
                    // containing the exception text.
                    ScopeProject.RaiseProjectMessage("Error in curve creator: " + ex.Message, MessageEventArgs.MessageType.Error);
                }
            }
        }

        /// <summary>
        /// Lets the user pick a folder for the project. On cancel, SelectedDirectory is left
        /// unchanged.
        /// </summary>
        private void _scopeProject_SelectDictionary(object sender, DirectoryDiagArgs e)
        {
            using (FolderBrowserDialog browser = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (browser.ShowDialog() == DialogResult.OK)
                {
                    e.SelectedDirectory = browser.SelectedPath;
                }
            }
        }

        #endregion Nested Instance Members

        #region Dispose

        /// <summary>
        /// The IsDisposed guard keeps the body from running twice. Cleanup tied to the manager runs
        /// even when disposing is false: it removes handlers, stores the layout in the project and
        /// disposes the renderer. With disposing true, setting ScopeProject to null runs
        /// OnBeforeProjectChanged, which closes the tabs and empties Pannels before the panel loop
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (sandDockManager != null)
                {
                    sandDockManager.DockingFinished -= SandDockManager_DockingFinished;
                    unsuspendDataTimer.Elapsed -= UnsuspendDataTimer_Elapsed;
                    if (ScopeProject != null)
                    {
                        ScopeProject.LayoutChanged -= Project_LayoutChanged;
                        ScopeProject.Layout = SandDockManager.GetLayout();
                    }
                    if (sandDockManager.Renderer != null)
                    {
                        sandDockManager.Renderer.Dispose();
                    }
                }

                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                if (disposing)
                {
                    ScopeProject = null;
                    if (Pannels != null)
                    {
                        foreach (ChartPanel panem in Pannels)
                        {
                            panem.Dispose();
                        }
                        Pannels.Clear();
                        Pannels = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the manager into this control. Tabbed documents are included in GetLayout through
        /// SerializeTabbedDocuments, and AllowDrop lets the control receive the drag events handled
        /// above.
        /// </summary>
        private void InitializeComponent()
        {
            sandDockManager = new TD.SandDock.SandDockManager();

            this.SuspendLayout();

            // sandDockManager
            sandDockManager.BorderStyle = TD.SandDock.Rendering.BorderStyle.None;
            sandDockManager.DockSystemContainer = this;
            sandDockManager.EnableEmptyEnvironment = true;
            sandDockManager.OwnerForm = null;
            sandDockManager.SerializeTabbedDocuments = true;

            // main form
            this.AllowDrop = true;			
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Name = "ScopeProjectPanel";
			this.Size = new System.Drawing.Size(294, 235);

			this.ResumeLayout(false);
        }

        #endregion Dispose
    }
}
