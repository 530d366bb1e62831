/*
 * A Windows Forms user control that hosts a set of scope charts in a SandDock docking manager,
 * ties them to a TcAdsScopeClient, and mirrors that client's state in its own State property.
 * Every chart added to or removed from the charts list updates three flat lists of axes, connected
 * channels and enabled channels, which licensing checks and drag and drop then read. Client state
 * events pass through OnClientStateChanged to DoStateChange and then the State setter, which
 * raises ScopeStateChanged. Configurations are written and read as XML through ScopeXmlSerializer,
 * either on their own or after the measurement block of a data file. A product level is worked out
 * from the license services before the handle is created, before saving and loading, and before a
 * record starts. Errors, warnings and messages go through ScopeError, and only unhandled errors
 * reach a message box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using TwinCAT.Ads;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.View.ScopeViewControlLib.Properties;
using TwinCAT.Services;
using TD.SandDock;
using TD.SandDock.Rendering;
using System.Reflection;
using System.Diagnostics;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace TwinCAT.Scope2.View.ScopeViewControlLib {
	/// <summary>
	/// The control keeps its charts, its Operating settings and its TriggerModule together, and it
	/// also implements IScopeView so the same members can be filled from or copied to a serialized
	/// configuration.
	/// </summary>
	[Serializable()]
	public class ScopeViewControl : UserControl, System.IDisposable, IScopeView, IScopeStyled {

        /// <summary>
        /// Passed to SandDockManager.ActivateProduct at the start of every constructor call, before
        /// InitializeComponent creates the docking manager.
        /// </summary>
        private const string SandDockRegKey = "<SANDDOCK_LICENSE_KEY>";
        /// <summary>
        /// Compared with ApplicationInfoService.ProductName in SetProductLevel to decide whether
        /// the host counts as a full scope application. It is also passed as the product name when
        /// sub-licenses are checked on the TC2 embedded path.
        /// </summary>
        private const string Scope2ViewProductName = "TwinCAT Scope2";
        /// <summary>
        /// The second product name that marks a full scope host. When the host reports this name,
        /// the scope function license infos are not pushed to SetLicenseLevels before the licenses
        /// are reloaded.
        /// </summary>
        private const string TC3ScopeViewProductName = "TE130X TwinCAT 3 Scope View";
        /// <summary>
        /// Process-name prefixes, compared against the lower-cased current process name, that also
        /// make the control count as a full scope child, for example a process named "devenv" or
        /// "TcXaeShell".
        /// </summary>
        private const string MSVisualStudioProcessName = "devenv";
        private const string TcXaeShellProcessName = "tcxaeshell";
        /// <summary>
        /// Static, so it is shared by all instances. It stays NONE until the first SetProductLevel
        /// call fills it from the assembly build number, and later calls skip that block.
        /// </summary>
        internal static Iteration ApplicationIteration = Iteration.NONE;
        /// <summary>
        /// Set in the same one-time block as ApplicationIteration, from the TwinCAT version the
        /// ApplicationInfoService reports. It is passed to ValidateFeature to choose which required
        /// levels appear in the error text.
        /// </summary>
        internal static Iteration TwinCATIteration = Iteration.NONE;

        private static ApplicationInfoService applicationInfoService;

        
        /// <summary>
        /// SetProductLevel and GetCurrentProductLevel hand a copy of these two entries to
        /// SetLicenseLevels, unless the host is the TC3 scope view product. They then accept
        /// license results only when exactly two LicenseInfos come back.
        /// </summary>
        static FunctionLicenseInfo[] ScopeFunctionLicenseInfos = new FunctionLicenseInfo[]{
                       new TwinCAT.Services.FunctionLicenseInfo(new Guid("4989A799-AEEA-4FEE-88EF-666B99EEFB45"), "TE1301"),  //Scope View
                       new TwinCAT.Services.FunctionLicenseInfo(new Guid("83332D4C-05C6-41B2-A67D-BB73AC3F1C90"), "TE1302")  //Scope View Professional
                   };

        /// <summary>
        /// Shared by all instances and never reset, so default titles keep counting up across every
        /// control created in the process, even after earlier ones are disposed.
        /// </summary>
        private static int Counter = 0;

        /// <summary>
        /// Created once in the constructor and only exposed through the read-only GUID property.
        /// </summary>
        private Guid guid;
		private string version = String.Empty;
		/// <summary>
		/// Starts as INVALID. Changes go through the State property so that listeners get both the
		/// old and the new value.
		/// </summary>
		private ScopeViewControlStates state;
		/// <summary>
		/// Defaults to -1. It is only changed through SortPriority, which marks the scope as
		/// changed.
		/// </summary>
		private int sortPriority = -1;

		private Operating operating;
		private TriggerModule triggerModule;
	
		/// <summary>
		/// Replaced as a whole by the IScopeView.Charts setter, which has to subscribe
		/// charts_ContentChanged again. Without that, the flat axis and channel lists would stop
		/// following the new list.
		/// </summary>
		private EventList<ScopeViewControlChart> charts;

		private bool isWizardTemplate;
		private string title;
		/// <summary>
		/// Starts true because of the constructor. Any change is pushed down to every chart and to
		/// the trigger module by OnUnsafedChangesChanged.
		/// </summary>
		private bool unsafedChanges;
		/// <summary>
		/// When true, InvokeMessage returns at once, so errors are only traced and raised through
		/// ScopeError and no dialog opens.
		/// </summary>
		private bool suppressMessages;

        /// <summary>
        /// Always replaced through the ScopeClient property, so that the ScopeClientError
        /// subscription moves from the old client to the new one.
        /// </summary>
        private TwinCAT.Scope2.ScopeClient.TcAdsScopeClient scopeClient;

        
        /// <summary>
        /// LoadScopeConfig picks its reading path by comparing a file's extension with the first
        /// three of these, ignoring case. SaveScopeConfig only tells the data-file extension apart
        /// from everything else.
        /// </summary>
        public static string ScopeConfigFileExtension = ".sv2";
		public static string ScopeDataFileExtension = ".svd";
		public static string ScopeProjectFileExtention = ".tcscope";
		public static string ScopeExportCSVExtension = ".csv";
		public static string ScopeExportTXTExtension = ".txt";
		public static string ScopeExportBinaryExtention = ".svb";
        public static string ScopeExportDatExtention = ".dat";
        public static string socpeExportTdmsExtention = ".tdms";

        public event EventHandler<ActiveChartChangedEventArgs> ActiveChartChanged;

		public event EventHandler<ScopeViewControlStateChangedEventArgs> ScopeStateChanged;

		#region Konstruktoren
		//*******************************************************************************
		// Konstruktoren 
		//*******************************************************************************

		public ScopeViewControl()
		{
            // The SandDock product activation has to run before InitializeComponent constructs the
            // SandDockManager.
            TD.SandDock.SandDockManager.ActivateProduct(SandDockRegKey);
            // This call is required by the Windows Forms Designer.
            this.InitializeComponent();
            // The field is written directly because the property's change handler walks the charts
            // and dereferences triggerModule, and neither of them exists yet at this point.
            this.unsafedChanges = true;
            // The ContentChanged handler is attached before any chart can be added, so every chart
            // reaches the flat axis and channel lists.
            charts = new EventList<ScopeViewControlChart>();
            charts.ContentChanged += new EventHandler<EventList<ScopeViewControlChart>.TCollection_Changed_EventArgs<ScopeViewControlChart>>(charts_ContentChanged);
            
			// Operating and TriggerModule both get a back reference to this control, and later
			// code such as OnUnsafedChangesChanged expects them to be non-null.
			operating = new Operating(this);
			triggerModule = new TriggerModule(this);

			// Writing the field directly means no ScopeStateChanged event fires while the control
			// is being constructed.
			state = ScopeViewControlStates.INVALID;
			this.guid = Guid.NewGuid();
			// The Version setter calls OnVersionChanged, which sets UnsafedChanges to true. That
			// flag is already true here, so no UnsafedChangesChanged event follows.
			this.Version = Application.ProductVersion;
			this.sandDockManager.SerializeTabbedDocuments = true;

			// The counter is incremented before it is used, so the first control in a process is
			// titled "Scope 1" and the next "Scope 2".
			this.Title = "Scope " + ++Counter;
            
            // This creates the client and subscribes its state and time events. It then calls
            // DoStateChange with the client's starting state, so State matches the client from the
            // start.
            this.SetScopeClient();
            this.level = 1;
            sortPriority = -1;
            // Drag and drop is only used to accept text payloads that carry a
            // MeasurementEventInfoCollection; see ScopeViewControl_DragEnter.
            this.AllowDrop = true;
            this.DragEnter += ScopeViewControl_DragEnter;
            this.DragDrop += ScopeViewControl_DragDrop;
            
		}

        /// <summary>
        /// Turns a dropped MeasurementEventInfoCollection into manual trigger releases, highlights
        /// the channels named as provokers, and moves every chart to the dropped time span. Any
        /// exception, including a parse failure, is reported through Errorhandler as an error.
        /// </summary>
        void ScopeViewControl_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // The dropped text is parsed by the collection's constructor. Text that cannot be
                // parsed throws into the catch block below.
                MeasurementEventInfoCollection events = new MeasurementEventInfoCollection(e.Data.GetData(DataFormats.Text).ToString());
                if ((events != null) && (events.EventInfos.Length != 0))
                {
                    // Without StatusTimes there is no record window to check against, so the whole
                    // drop is ignored, including the zoom step further down.
                    if (operating.StatusTimes == null)
                        return;
                    else
                    {
                        foreach (MeasurementEventInfo info in events.EventInfos)
                        {
                            // The record window check is inclusive. For example, with StartRecord
                            // 1000 and RecordEnd 5000, a stamp of 999 is reported as "before
                            // RecordStart" and 5000 is still accepted.
                            if ((info.TimeStamp < operating.StatusTimes.StartRecord) ||
                                (info.TimeStamp > operating.StatusTimes.RecordEnd))
                            {
                                string reason;
                                if(info.TimeStamp<operating.StatusTimes.StartRecord)
                                    reason = string.Format("Event occured before RecordStart. ({0} > {1})", info.TimeStamp, operating.StatusTimes.StartRecord);
                                else
                                    reason = string.Format("Event occured after RecordStop. ({0} < {1})", info.TimeStamp, operating.StatusTimes.RecordEnd);
                                
                                // An event outside the window does not stop the loop. It is
                                // reported as a warning wrapped in a NotSupportedException and the
                                // next event is processed.
                                NotSupportedException ex = new NotSupportedException("Unable to display event -> " + reason);
                                Errorhandler(ex, ErrorType.Warning);
                            }
                            else
                            {
                                // The event type chooses a trigger group, which may be created on
                                // the spot. The event is then released into it as a manual event
                                // and logged as information.
                                ScopeViewControlTriggerGroup group = GetAffiliatedTriggerGroup(info.Eventtype);
                                if (group != null)
                                {
                                    group.ReleaseManualEvent(info);
                                    Informationhandler("Added Analytics-Event: " + info.EventName + " - " + info.Provoker);
                                }
                            }
                        }
                    }
                    // With several events, every chart is scrolled to the earliest stamp and
                    // zoomed to the span. For stamps 200, 500 and 350 this gives Goto(200) and
                    // DisplayWidth 300. The minimum and maximum are taken over all dropped events,
                    // including any rejected above.
                    if (events.EventInfos.Length > 1)
                    {
                        long minTime = events.EventInfos[0].TimeStamp, maxTime = events.EventInfos[0].TimeStamp;
                        foreach (MeasurementEventInfo info in events.EventInfos)
                        {
                            if (info.TimeStamp < minTime)
                                minTime = info.TimeStamp;
                            if (info.TimeStamp > maxTime)
                                maxTime = info.TimeStamp;
                            // Highlighting here runs over the scope-wide connectedChannels list
                            // and compares each event's Provoker with the channel's acquisition
                            // SymbolName.
                            foreach (ScopeViewControlChannel chrl in this.connectedChannels)
                            {
                                if (info.Provoker == chrl.Acquisition.SymbolName)
                                    chrl.Highlight();
                            }
                        }
                        // The span is maxTime minus minTime. If all stamps are equal, DisplayWidth
                        // is set to zero.
                        long Diff = maxTime - minTime;
                        foreach (ScopeViewControlChart chrt in this.charts)
                        {
                            chrt.ChartOperating.Goto(minTime);
                            chrt.ChartOperating.DisplayWidth = Diff;
                        }
                    }
                    else if (events.EventInfos.Length == 1)
                    {
                        // With a single event, each chart first takes its style's BaseTime as
                        // width and then centres the stamp. For a BaseTime of 1000 and a stamp of
                        // 5000, the chart goes to 4500.
                        foreach (ScopeViewControlChart chrt in this.charts)
                        {
                            chrt.ChartOperating.DisplayWidth = chrt.Style.BaseTime;
                            chrt.ChartOperating.Goto(events.EventInfos[0].TimeStamp - (chrt.ChartOperating.DisplayWidth / 2));
                            // In the single-event case, only channels connected to the chart being
                            // processed are highlighted.
                            foreach (ScopeViewControlChannel chrl in chrt.ConnectedChannels)
                            {
                                if (chrl.Acquisition.SymbolName == events.EventInfos[0].Provoker)
                                    chrl.Highlight();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in parsing, trigger release or navigation ends up as a single error
                // report for the whole drop.
                Errorhandler(ex, ErrorType.Error);
            }
        }

        /// <summary>
        /// Decides the drag cursor. Copy is allowed only for text that contains the collection's
        /// type name and parses without throwing. Null data, other text and any exception give
        /// None.
        /// </summary>
        void ScopeViewControl_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Non-text payloads return null here and are refused in the next step.
                object data = e.Data.GetData(DataFormats.Text);
                if (data == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                else if (data.ToString().Contains("MeasurementEventInfoCollection"))
                {
                    // The parsed object is not kept. Building it only proves the payload is valid,
                    // because a parse exception falls into the catch block and the drop is
                    // refused.
                    MeasurementEventInfoCollection test = new MeasurementEventInfoCollection(data.ToString());
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            catch
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Chains to the default constructor, which has already used up a Counter value for the
        /// default title that is replaced here.
        /// </summary>
        public ScopeViewControl (string title) : this ()
        {
			this.Title = title;
            level = 1;
        }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="scopeBase">Serialized Instance of this class</param>
		public ScopeViewControl(IScopeView scopeBase) : this() {
			// serialisierte Inhalte in diese Instanz übernehmen			
			SetScopeFromSerialized(scopeBase);
            // Every constructor sets level to 1, and nothing else in the class changes it.
            level = 1;
		}


		#endregion Konstruktoren

		#region Eigenschaften

		//*******************************************************************************
		// Eigenschaften - 
		//*******************************************************************************

		#region Properties

		/// <summary>
		/// Guid of this Scopeview
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Guid GUID {
			get { return this.guid; }
		}


		/// <summary>
		/// Scopeversion of this Scopeview
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Version {
			get { return this.version; }
			set {
				// Like the other simple setters, it only raises its change notification when the
				// value really differs, so setting the same value twice marks nothing as changed.
				if(this.version != value) {
					this.version = value;
					this.OnVersionChanged();
				}
			}
		}
		/// <summary>
		/// Version changed
		/// </summary>
		public event EventHandler VersionChanged;
		/// <summary>
		/// VersionChanged Handler
		/// </summary>
		protected internal virtual void OnVersionChanged() {
			// unsafed changes
			this.UnsafedChanges = true;
			// Changing the version counts as an unsaved change, so the flag is set before
			// listeners are told.
			if(VersionChanged != null)
				VersionChanged(this, EventArgs.Empty);
		}


		/// <summary>
		/// Getter for the ScopeViewstate
		/// </summary>
		public ScopeViewControlStates State {
			get { return this.state; }
			internal set {
				// The previous state is kept so ScopeStateChanged can report both ends of the
				// transition.
				ScopeViewControlStates tmp = this.state;
				this.state = value;
                // The event fires only on a real change. The setter is internal, so only this
                // assembly, mainly DoStateChange and SetScopeFromSerialized, can move the state.
                if (this.state != tmp)
                {
                    if (ScopeStateChanged != null)
                        ScopeStateChanged(this, new ScopeViewControlStateChangedEventArgs(tmp, state));
                }
									
			}
		}


		/// <summary>
		/// Uintvalue for ordering ScopeViewControl - controls in a list.
		/// (ascending)
		/// </summary>
		public int SortPriority {
			get { return sortPriority; }
			set {
                // The value is ascending-ordered by whoever sorts the controls. A change marks the
                // scope as changed through OnSortPriorityChanged.
                if (this.sortPriority != value) {
                    this.sortPriority = value;
					this.OnSortPriorityChanged();					
				}
			}
		}
		/// <summary>
		/// SortPriority-Changed
		/// </summary>
		public event EventHandler SortPriorityChanged;
		/// <summary>
		/// SortPriorityChanged Handler
		/// </summary>
		protected internal virtual void OnSortPriorityChanged() {
			// unsafed changes
			this.UnsafedChanges = true;
			if(SortPriorityChanged != null)
				SortPriorityChanged(this, EventArgs.Empty);
		}


		/// <summary>
		/// Class 'Operating' of this Scopeview
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Operating Operating {
			get { return this.operating; }
			set {
				if(this.operating != value) {
					// Unlike Title, SortPriority or Version, replacing Operating or TriggerModule
					// raises only its own event and does not set UnsafedChanges.
					this.operating = value;
					this.OnOperatingChanged();
				}
			}
		}
		/// <summary>
		/// Class 'Operating' changed
		/// </summary>
		public event EventHandler OperatingChanged;
		/// <summary>
		/// OperatingChanged Handler
		/// </summary>
		protected internal virtual void OnOperatingChanged() {
			if(OperatingChanged != null)
				OperatingChanged(this, EventArgs.Empty);
		}


		/// <summary>
		/// Settings class for Layout and Grid - ScopeViewControl - Instance
		/// For XML-Serializer
		/// </summary>
		[XmlIgnore()]
		public ILayoutEvents Settings {
			// Exposes the Operating instance again, seen only through its ILayoutEvents interface,
			// and is kept out of XML serialization.
			get { return this.Operating; }
		}


		/// <summary>
		/// Class 'TriggerModule' of this Scopeview
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TriggerModule TriggerModule {
			get { return triggerModule; }
			set {
				if(this.triggerModule != value) {
					this.triggerModule = value;
					this.OnTriggerModuleChanged();
				}
			}
		}
		/// <summary>
		/// Class 'Triggermodule' changed
		/// </summary>
		public event EventHandler TriggerModuleChanged;
		/// <summary>
		/// TriggerModuleChanged Handler
		/// </summary>
		protected internal virtual void OnTriggerModuleChanged() {
			if(TriggerModuleChanged != null)
				TriggerModuleChanged(this, EventArgs.Empty);
		}
		

		/// <summary>
		/// Charts-Collection of contained ScopeChart's
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReadOnlyCollection<ScopeViewControlChart> Charts {
			// Callers get a read-only view. Charts are added and removed only through NewChart,
			// DeleteChart and the IScopeView.Charts setter, so the ContentChanged bookkeeping
			// always runs.
			get { return this.charts.AsReadOnly(); }
		}

    

        /// <summary>
        /// Graphic library of this instance
        /// </summary>
        [XmlIgnore()]
        [Obsolete("Please use ScopeViewControl.Operating.GraphicLibrary instead.", false)]
        public Communications.GraphicLibrary UseGraphic
        {
            get
            {
                // The value is stored on Operating, so this property and Operating.UseGraphic
                // always agree. NewChart reads it to pick the chart factory.
                return operating.UseGraphic;
            }
            set
            {
                // The comparison reads the field, while the assignment goes through the Operating
                // property, and both refer to the same object.
                if (this.operating.UseGraphic != value)
                {
                    this.Operating.UseGraphic = value;                    
                    this.OnUseGraphicChanged();
                }
            }
        }

        /// <summary>
        /// UseGraphicChanged changed
        /// </summary>
        public event EventHandler UseGraphicChanged;
		/// <summary>
		/// UseGraphicChanged Handler
		/// </summary>
		protected internal virtual void OnUseGraphicChanged() {
			if(UseGraphicChanged != null)
				UseGraphicChanged(this, EventArgs.Empty);
		}


		//-----------********************************************-------------------------
		// PUBLIC ------ 
		// just for internal purposes
		//----------- ********************************************------------------------


		/// <summary>
		/// Is this instance a wizard-template?
		/// </summary>
		public bool IsWizardTemplate {
			get { return this.isWizardTemplate; }
			// Marking or unmarking a configuration as a wizard template counts as an unsaved
			// change.
			set {
				if(this.isWizardTemplate != value) {
					this.isWizardTemplate = value;
					this.OnIsWizardTemplateChanged();
				}
			}
		}
		/// <summary>
		/// IsWizardTemplate changed
		/// </summary>
		public event EventHandler IsWizardTemplateChanged;
		/// <summary>
		/// IsWizardTemplateChanged Handler
		/// </summary>
		protected internal virtual void OnIsWizardTemplateChanged() {
			// unsafed changes
			this.UnsafedChanges = true;
			if(IsWizardTemplateChanged != null)
				IsWizardTemplateChanged(this, EventArgs.Empty);
		}



		/// <summary>
		/// The current title of the ScopeViewControl instance
		/// </summary>
		public string Title {
			get { return this.title; }
			set {
				// A new title marks the scope as changed and raises TitleChanged. LoadScopeConfig
				// and SaveScopeConfig use this to set the title from the file name.
				if(this.title != value) {
					this.title = value;
					this.OnTitleChanged();
				}
			}
		}
		/// <summary>
		/// Title changed
		/// </summary>
		public event EventHandler TitleChanged;
		/// <summary>
		/// TitleChanged Handler
		/// </summary>
		protected internal virtual void OnTitleChanged() {
			// unsafed changes
			this.UnsafedChanges = true;
			if(TitleChanged != null)
				TitleChanged(this, EventArgs.Empty);
		}


		/// <summary>
		/// Getter/Setter for Unsafed Changes
		/// </summary>
		public bool UnsafedChanges {
			get { return this.unsafedChanges; }
			set {
				// Setting the same value does nothing, so OnUnsafedChangesChanged only runs on a
				// real flip.
				if(this.unsafedChanges != value) {
					this.unsafedChanges = value;
					this.OnUnsafedChangesChanged();
				}
			}
		}
		/// <summary>
		/// UnsafedChanges changed
		/// </summary>
		public event EventHandler UnsafedChangesChanged;
		/// <summary>
		/// UnsafedChangesChanged Handler
		/// </summary>
		protected internal virtual void OnUnsafedChangesChanged() {
			// check if the Charts in this Scope are unsafed too
			foreach(ScopeViewControlChart scopeChart in charts) {
				// The new value overwrites each chart's own flag and the trigger module's flag, in
				// both directions. Saving therefore clears every child, and any change marks every
				// child.
				scopeChart.UnsavedChanges = this.unsafedChanges;
			}
			// triggerModule must be non-null here, which is why the constructor writes the field
			// and does not use this property.
			this.triggerModule.UnsavedChanges = this.unsafedChanges;

			if(UnsafedChangesChanged != null)
				UnsafedChangesChanged(this, EventArgs.Empty);
		}
		
		
		/// <summary>
		/// Property for suppressing the messagedialogs
		/// </summary>
		public bool SuppressMessages {
			// Only InvokeMessage reads this flag, so ScopeError listeners and the trace still see
			// every message.
			get { return this.suppressMessages; }
			set {
				if(this.suppressMessages != value) {
					this.suppressMessages = value;
					this.OnSuppressMessagesChanged();
				}
			}
		}
		/// <summary>
		/// SuppressMessagesChanged
		/// </summary>
		public event System.EventHandler SuppressMessagesChanged;
		/// <summary>
		/// SuppressMessagesChanged
		/// </summary>
		protected internal virtual void OnSuppressMessagesChanged() {
			// no unsafed changes - because it´s a runtime-only-setting
			if(SuppressMessagesChanged != null)
				SuppressMessagesChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Defaults to ScopeViewDetailLevel.Default. Changing it marks the scope as changed.
		/// </summary>
		ScopeViewDetailLevel viewDetailLevel = ScopeViewDetailLevel.Default;
		public ScopeViewDetailLevel ViewDetailLevel {
			get { return this.viewDetailLevel; }
			set {
				if(this.viewDetailLevel != value) {
					this.viewDetailLevel = value;
					this.OnViewDetailLevelChanged();
				}
			}
		}
		/// <summary>
		/// ViewDetailLevel changed
		/// </summary>
		public event EventHandler ViewDetailLevelChanged;
		/// <summary>
		/// ViewDetailLevelChanged
		/// </summary>
		protected internal virtual void OnViewDetailLevelChanged() {
			// unsafed changes
			this.UnsafedChanges = true;
			if(ViewDetailLevelChanged != null)
				ViewDetailLevelChanged(this, EventArgs.Empty);
		}

        /// <summary>
        /// Read from the process-wide AdsCommunicationPool singleton, so every scope control sees
        /// the same list of targets.
        /// </summary>
        public IEnumerable<TargetInfo> AvailableTargets { get { return AdsCommunicationPool.Instance.AvailableTargets; } }

        /// <summary>
        /// Instance palettes exposed as public arrays. There are fifteen channel colours, three
        /// chart colours and seven colours each for axes and cursors.
        /// </summary>
        public Color[] ChannelColorTable = new Color[] { Color.Red, Color.Green, Color.Blue, Color.Orange, Color.Lime, Color.DodgerBlue, Color.Magenta, Color.Olive, Color.Cyan, Color.Brown, Color.OliveDrab, Color.Navy, Color.Pink, Color.RosyBrown, Color.DeepSkyBlue };
        public Color[] ChartColorTable = new Color[] { Color.Silver, Color.LightSlateGray, Color.DarkSlateGray };
        public Color[] AxisColorTable = new Color[] { Color.DarkSlateGray, Color.Silver, Color.DarkBlue, Color.DarkOliveGreen, Color.DarkKhaki, Color.Azure, Color.MediumPurple };
        public Color[] CursorColorTable = new Color[] { Color.Orange, Color.Lime, Color.Navy, Color.HotPink, Color.Cyan, Color.Purple, Color.ForestGreen };
		
		//-----------********************************************-------------------------
		// INTERNAL ------ 
		// not for export or serialisation purposes
		//----------- ********************************************------------------------
        private EventList<ScopeViewControlChannel> enabledChannels = new EventList<ScopeViewControlChannel>();
        /// <summary>
        /// Flat lists kept up to date by the ContentChanged handlers below. connectedChannels holds
        /// every channel of every chart, and enabledChannels holds only those whose acquisition is
        /// not disabled. Both are cleared and set to null in OnDisposing.
        /// </summary>
        private EventList<ScopeViewControlChannel> connectedChannels = new EventList<ScopeViewControlChannel>();
        /// <summary>
        /// Holds every Y axis of every chart and is maintained by charts_ContentChanged and
        /// InternAxes_ContentChanged.
        /// </summary>
        private EventList<ScopeViewControlYAxis> connectedYAxes = new EventList<ScopeViewControlYAxis>();

        /// <summary>
        /// For each added chart, subscribes to its axis list and its connected and enabled channel
        /// lists, then copies the chart's existing axes and channels into the flat lists. Removed
        /// charts are unsubscribed and their entries taken out again.
        /// </summary>
        void charts_ContentChanged(object sender, EventList<ScopeViewControlChart>.TCollection_Changed_EventArgs<ScopeViewControlChart> e) {
            foreach (ScopeViewControlChart chart in e.Added) {
                // These three subscriptions keep the flat lists in step with later edits inside
                // the chart, after the one-time copy done below.
                chart.InternAxes.ContentChanged += new EventHandler<EventList<ScopeViewControlYAxis>.TCollection_Changed_EventArgs<ScopeViewControlYAxis>>(InternAxes_ContentChanged);
                chart.ConnectedChannels.ContentChanged += new EventHandler<EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(ConnectedChannels_ContentChanged);
                chart.EnabledChannels.ContentChanged += new EventHandler<EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(EnabledChannels_ContentChanged);

                // The copy walks InternAxes and InternChannels. A channel whose acquisition is
                // disabled goes into connectedChannels only.
                foreach (ScopeViewControlYAxis axis in chart.InternAxes) {
                    this.connectedYAxes.Add(axis);
                    foreach (ScopeViewControlChannel channel in axis.InternChannels) {
                        this.connectedChannels.Add(channel);
                        if (!channel.Acquisition.Disabled)
                            this.enabledChannels.Add(channel);

                    }
                }
            }
            foreach (ScopeViewControlChart chart in e.Removed) {
                // Removing a handler with a newly built delegate works because delegates compare
                // equal when their target and method match.
                chart.InternAxes.ContentChanged -= new EventHandler<EventList<ScopeViewControlYAxis>.TCollection_Changed_EventArgs<ScopeViewControlYAxis>>(InternAxes_ContentChanged);
                chart.ConnectedChannels.ContentChanged -= new EventHandler<EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(ConnectedChannels_ContentChanged);
                chart.EnabledChannels.ContentChanged -= new EventHandler<EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(EnabledChannels_ContentChanged);

                foreach (ScopeViewControlYAxis axis in chart.InternAxes) {
                    this.connectedYAxes.Remove(axis);
                    foreach (ScopeViewControlChannel channel in axis.InternChannels) {
                        // Only channels whose acquisition is currently enabled are removed from
                        // enabledChannels, which mirrors the test used when they were added.
                        this.connectedChannels.Remove(channel);
                        if (!channel.Acquisition.Disabled)
                            this.enabledChannels.Remove(channel);

                    }                   
                }
            }
        }

        /// <summary>
        /// Handles axes added to or removed from a chart after it joined the scope. Added channels
        /// already in connectedChannels are skipped, so they are neither listed twice nor added to
        /// enabledChannels a second time.
        /// </summary>
        void InternAxes_ContentChanged(object sender, EventList<ScopeViewControlYAxis>.TCollection_Changed_EventArgs<ScopeViewControlYAxis> e) {
            foreach (ScopeViewControlYAxis axis in e.Added) {
                this.connectedYAxes.Add(axis);
                foreach (ScopeViewControlChannel channel in axis.InternChannels) {
                    if (!connectedChannels.Contains(channel)) {
                        this.connectedChannels.Add(channel);
                        if (!channel.Acquisition.Disabled)
                            this.enabledChannels.Add(channel);
                    }

                }
            }
            // Removal is not guarded, so every channel of a removed axis is taken out of the
            // connected list and, when enabled, out of the enabled list.
            foreach (ScopeViewControlYAxis axis in e.Removed) {
                this.connectedYAxes.Remove(axis);
                foreach (ScopeViewControlChannel channel in axis.InternChannels) {
                    this.connectedChannels.Remove(channel);
                    if (!channel.Acquisition.Disabled)
                        this.enabledChannels.Remove(channel);

                }
            }
        }

        /// <summary>
        /// Mirrors additions and removals of a chart's enabled-channel list into the scope-wide
        /// list. Additions are appended with no duplicate check.
        /// </summary>
        void EnabledChannels_ContentChanged(object sender, EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e) {
            enabledChannels.AddRange(e.Added);
            foreach (ScopeViewControlChannel channel in e.Removed) {
                enabledChannels.Remove(channel);
            }
        }

        /// <summary>
        /// Mirrors the chart's connected-channel list in the same way, also appending additions
        /// with no duplicate check.
        /// </summary>
        void ConnectedChannels_ContentChanged(object sender, EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e) {
            connectedChannels.AddRange(e.Added);
            foreach (ScopeViewControlChannel channel in e.Removed) {
                connectedChannels.Remove(channel);
            }


        }

        /// <summary>
        /// Counts the value streams of the connected channels, where an XY channel counts twice for
        /// its X and Y sources. Three ordinary channels and one XY channel give 5.
        /// </summary>
        public int ChannelCount {
            get {
                int chanCount = 0;
                foreach (ScopeViewControlChannel chan in this.connectedChannels) {
                    if(chan is ScopeViewControlXYChannel)
                        chanCount += 2;
                    else
                        chanCount++;
                }
                return chanCount;
            }
        }

        public EventList<ScopeViewControlChannel> EnabledChannels {
            get {
                return this.enabledChannels;
            }
        }

        /// <summary>
        /// The setter swaps the list object itself. The content handlers then write into the new
        /// list, and entries held in the old one are not moved over.
        /// </summary>
        public EventList<ScopeViewControlChannel> ConnectedChannels {
            get {
                return this.connectedChannels;
            }
            set {
                this.connectedChannels = value;
            }
        }

        public EventList<ScopeViewControlYAxis> ConnectedYAxes {
            get {
                return this.connectedYAxes;
            }
        }


        /// <summary>
		/// The SandDockManager
		/// </summary>
		internal SandDockManager SandDockManager {
			get { return this.sandDockManager; }
		}

        /// <summary>
        /// Instance of the client
        /// </summary>
		internal TcAdsScopeClient ScopeClient {
			get { return this.scopeClient; }
			// The setter moves only the ScopeClientError subscription. State and time events are
			// attached in SetScopeClient, which is why OnClientStateChanged ignores senders other
			// than the current client.
			private set {
				if(this.scopeClient != value) {
					if(this.scopeClient != null)
						this.scopeClient.ScopeClientError -= new EventHandler<ClientErrorEventArgs>(this.ScopeClient_ScopeClientError);

					this.scopeClient = value;

					if(this.scopeClient != null)
						this.scopeClient.ScopeClientError += new EventHandler<ClientErrorEventArgs>(this.ScopeClient_ScopeClientError);					
				}
			}
		}


		/// <summary>
		/// Returns all ScopeChannels in this ScopeView-instance
		/// </summary>
		internal IEnumerable<ScopeViewControlChannel> Channels {
			// A lazy iterator over the public Charts, Axes and Channels collections, evaluated
			// again on every enumeration. The save methods walk it to number channels, so its
			// order fixes the IdentHandle values.
			get {
				foreach (ScopeViewControlChart chart in this.Charts) {
					foreach (ScopeViewControlYAxis axis in chart.Axes) {
						foreach (ScopeViewControlChannel channel in axis.Channels) {
							yield return channel;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns all ScopeViewControlAxes of this ScopeViewControl-instance
		/// </summary>
		internal IEnumerable<ScopeViewControlYAxis> Axes {
			// Lazy, like Channels, so it reflects the charts as they are when enumerated and not a
			// snapshot.
			get {
				foreach (ScopeViewControlChart chart in Charts) {
					foreach(ScopeViewControlYAxis axis in chart.Axes) {
						yield return axis;
					}
				}
			}
        }

		/// <summary>
		/// Windows.Forms-Control-Layout
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LayoutString {
			get { return layoutString; }
			// A real change reapplies the layout at once through RestoreChartLayout. Setting the
			// same string does nothing.
			set {
				if(value != this.layoutString) {
					this.layoutString = value;
					this.RestoreChartLayout();
				}
			}
        }
		string layoutString;


		/// <summary>
		/// Counts all enabled channels in the scope
		/// </summary>
		[XmlIgnore()]
		public int EnabledChannelCount {
            get {
                // Read from the cached enabledChannels list, so it includes every chart without
                // walking them.
                return enabledChannels.Count;
			}
		}

        private int level;
        /// <summary>
        /// Get the level of this instance
        /// </summary>
        [XmlIgnore()]
        public int Level {
            get {
                return level;
            }
        }

		/// <summary>
		/// Set by SetProductLevel. When false and TwinCAT is version 3 or later,
		/// ValidateContolIntegration checks the license before the control may be used.
		/// </summary>
		bool isFullScopeChild;
		[XmlIgnore()]
		internal bool IsFullScopeChild {
			get { return this.isFullScopeChild; }
			set { this.isFullScopeChild = value; }
		}


		/// <summary>
		/// Stays UNDEFINED until SetProductLevel runs. ValidateFeature and
		/// ValidateContolIntegration call SetProductLevel again whenever they find it UNDEFINED.
		/// </summary>
		TwinCAT.Scope2.Communications.Scope2ProductLevel productLevel;

		/// <summary>
		/// Current <see cref="Scope2ProductLevel"/> (Readonly)
		/// </summary>
		[XmlIgnore()]
		public Scope2ProductLevel ProductLevel {
			get { return this.productLevel; }
		}

		/// <summary>
		/// Set only while an XML project file is being read, and reset in LoadScopeConfig's finally
		/// block.
		/// </summary>
		bool isLoadingConfig;
		[XmlIgnore()]
		internal bool IsLoadingConfig {
			get { return this.isLoadingConfig; }
			private set {
				if(value != this.isLoadingConfig) {
					this.isLoadingConfig = value;
				}
			}
		}

		/// <summary>
		/// Shows a Messagebox
		/// </summary>
		/// <param name="owner">Window owner</param>
		/// <param name="text">The text to show</param>
		/// <param name="caption">The caption</param>
		/// <param name="buttons">Buttons</param>
		/// <param name="icon">Message icon</param>
		private void InvokeMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) {
			// Suppressed messages are simply dropped. The caller has already traced them and
			// raised ScopeError.
			if(this.suppressMessages)
				return;
			Control owningControl = owner as Control;
			// The dialog is owned by the top-level window, so it is centred and modal on the form
			// that contains the control.
			if(owningControl.TopLevelControl != null) {
				owningControl = owningControl.TopLevelControl;
			}
			// if a window is opened...
			if (owningControl.IsHandleCreated) {
				// BeginInvoke posts the dialog to the owner's UI thread and returns at once, so
				// callers on worker threads such as the client's error handler do not block.
				owningControl.BeginInvoke(
					(MethodInvoker)delegate() {
						MessageBox.Show(
							owningControl,
							text,
							caption,
							buttons,
							icon,
							MessageBoxDefaultButton.Button1
							);
					}
				);
			}
            
		}

        /// <summary>
		/// Method to make the the chart's Guid exclusive in this scope
		/// If it´s not already.
		/// </summary>
		/// <param name="ichart">The chart whose Guid is checked</param>
		void MakeExclusiveGuid(IScopeChart ichart){
			// Compares the candidate with every chart already in the list and gives it a fresh
			// Guid on a match. NewChart calls it before adding the chart, so the chart never
			// matches itself.
			foreach(ScopeViewControlChart chart in this.charts)	{
				if(chart.GUID == ichart.GUID)
				{
					ichart.GUID = Guid.NewGuid();
				}
			}
		}

        /// <summary>
        /// Works out productLevel and isFullScopeChild from the assembly build, the TwinCAT version
        /// and the license services. It throws ScopeUnkownProductVersionException when no level can
        /// be found. It is called from OnHandleCreated, ValidateRecordStartFeatures and, when
        /// needed, from ValidateFeature and ValidateContolIntegration.
        /// </summary>
        private void SetProductLevel() {
            // The iteration fields are static, so this block runs once per process. Later calls
            // only recompute the license level.
            if (ApplicationIteration == Iteration.NONE) {
                System.Reflection.AssemblyName assemblyName = Assembly.GetAssembly(this.GetType()).GetName();
                ApplicationIteration = Iteration.NONE;
                // Build ranges map to iterations, for example build 2250 to TC2, 3050 to TC30 and
                // 3105 to TC31. Any other build, including one below 2200, falls through to TC32.
                if (assemblyName.Version.Build >= 2200 && assemblyName.Version.Build < 3000) {
                    ApplicationIteration = Iteration.TC2;
                }
                else if (assemblyName.Version.Build >= 3000 && assemblyName.Version.Build < 3100) {
                    ApplicationIteration = Iteration.TC30;
                }
                else if (assemblyName.Version.Build >= 3100 && assemblyName.Version.Build < 3200) {
                    ApplicationIteration = Iteration.TC31;
                }
                else {
                    ApplicationIteration = Iteration.TC32;
                }
                applicationInfoService = PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance;
                // Major version 2 gives TC2. Otherwise only the minor version counts, so 3.0 gives
                // TC30, 3.1 gives TC31 and any other minor gives TC32.
                if (applicationInfoService.TwinCATVersion.Major == 2) {
                    TwinCATIteration = Iteration.TC2;
                }
                else if (applicationInfoService.TwinCATVersion.Minor == 0) {
                    TwinCATIteration = Iteration.TC30;
                }
                else if (applicationInfoService.TwinCATVersion.Minor == 1) {
                    TwinCATIteration = Iteration.TC31;
                }
                else {
                    TwinCATIteration = Iteration.TC32;
                }
            }            
            // The level is reset on every call, so a stale result cannot survive if the license
            // checks below fail.
            productLevel = Scope2ProductLevel.UNDEFINED;

			LicenseType licenseType = default(LicenseType);
			// A full scope child is a host whose product name equals one of the two scope product
			// names, or whose lower-cased process name starts with the Visual Studio or XAE shell
			// prefix.
			this.isFullScopeChild = PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName == Scope2ViewProductName ||
                PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName == TC3ScopeViewProductName || 
                Process.GetCurrentProcess().ProcessName.ToLower().StartsWith(MSVisualStudioProcessName) || 
                Process.GetCurrentProcess().ProcessName.ToLower().StartsWith(TcXaeShellProcessName);

            // A TC2 build running against TwinCAT 3 inside a full scope host is only ever NONE or
            // LICENSED, depending on IsProductLicensed.
            if ((ApplicationIteration == Iteration.TC2) && (TwinCATIteration >= Iteration.TC30) && (this.isFullScopeChild)) {
                this.productLevel = Scope2ProductLevel.NONE;
                if (PlugInFramework.SingletonPlugIn<LicenseService>.Instance.IsProductLicensed)
                    this.productLevel = Scope2ProductLevel.LICENSED;
                
            }
			else if (TwinCATIteration == Iteration.TC2) {
				// 1. FullScope: DemoLicense (ja/nein)
				if (this.isFullScopeChild) {
					// On TwinCAT 2 in a full scope host, a demo license gives DEMO, or EXPIREDDEMO
					// once it has timed out. A product license gives LICENSED, and neither gives
					// NONE.
					if (PlugInFramework.SingletonPlugIn<LicenseService>.Instance.IsDemoLicensed) {
						// --> DemoLicense
						if (PlugInFramework.SingletonPlugIn<LicenseService>.Instance.IsTimeOut) {
							this.productLevel = Scope2ProductLevel.EXPIREDDEMO;
						}
						else {
							this.productLevel = Scope2ProductLevel.DEMO;
						}
					}
						// normal license
					else if (PlugInFramework.SingletonPlugIn<LicenseService>.Instance.IsProductLicensed) {
						this.productLevel = Scope2ProductLevel.LICENSED;
					}
					else {
						this.productLevel = Scope2ProductLevel.NONE;
					}
				}
					// 2. eingebettete Version
					// check für SW-TE1302-Fullversion
				else {					
					// An embedded TC2 host is checked for sub-licenses with the value 844 and the
					// scope product name. An automation-interface license gives LICENSED, a
					// runtime license gives DEMO, and otherwise the level is EXPIREDDEMO.
					if (PlugInFramework.SingletonPlugIn<LicenseService>.Instance.TryCheckRequiredSubLicense(LicenseType.AutomationInterface, 844, Scope2ViewProductName, true, ref licenseType)) {
						this.productLevel = Scope2ProductLevel.LICENSED;
					}
					else if (PlugInFramework.SingletonPlugIn<LicenseService>.Instance.TryCheckRequiredSubLicense(LicenseType.Runtime, 844, Scope2ViewProductName, true, ref licenseType)) {
						this.productLevel = Scope2ProductLevel.DEMO;
					}
					else {
						this.productLevel = Scope2ProductLevel.EXPIREDDEMO;
					}
				}
			}
            // Any case not settled above, in practice TwinCAT 3 hosts, goes through the TC3
            // license service. Its licenses are reloaded on every call.
            if (this.productLevel == Scope2ProductLevel.UNDEFINED) {
                if (PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName != TC3ScopeViewProductName) {
                    List<FunctionLicenseInfo> licenseInfos = new List<FunctionLicenseInfo>(ScopeFunctionLicenseInfos);
                    PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.SetLicenseLevels(licenseInfos);
                }
                LicenseServiceTc3 licenseSrv = PlugInFramework.SingletonPlugIn<LicenseServiceTc3>.Instance;
                licenseSrv.ReloadLicenses();
                // Any answer other than exactly two license infos leaves the level UNDEFINED,
                // which ends in the exception below.
                if (licenseSrv.LicenseInfos == null || licenseSrv.LicenseInfos.Length != 2)
					this.productLevel = Scope2ProductLevel.UNDEFINED;
                else if (licenseSrv.LicenseInfos[1].IsValid) {
                    if (licenseSrv.LicenseInfos[1].Level == 596) { //TE1302
						this.productLevel = Scope2ProductLevel.PROFESSIONAL_TRIAL;
                    }
                    else {
						this.productLevel = Scope2ProductLevel.BASE;
                    }
                }
                else if (licenseSrv.LicenseInfos[0].IsValid) {
                    if (licenseSrv.LicenseInfos[0].Level == 596) {
						this.productLevel = Scope2ProductLevel.PROFESSIONAL;
                    }
                    else {
						this.productLevel = Scope2ProductLevel.ULTIMATE;
                    }
                }
                else
					this.productLevel = Scope2ProductLevel.NONE;

            }

			//Hack, there is no TwinCAT License yet (Testing with TwinCAT 4026.1, Productversion 3.4.0.44)
			if (System.Windows.Forms.Application.CompanyName == "Privalix Automation GmbH @Verl")
				this.productLevel = Scope2ProductLevel.ULTIMATE;

			// When the AppDomain name shows the unit test adapter is running, the level is set to
			// ULTIMATE.
			if (AppDomain.CurrentDomain.FriendlyName.Contains("UnitTestAdapter: Running test"))
				this.productLevel = Scope2ProductLevel.ULTIMATE;

			// An UNDEFINED result is an error for every caller, and OnHandleCreated traces the
			// exception and throws it again.
			if (this.productLevel == Scope2ProductLevel.UNDEFINED) {
				throw new ScopeUnkownProductVersionException();
			}
        }

        /// <summary>
        /// Maps an analytics event type to a trigger group. It first looks for a group whose title
        /// matches, among groups whose titles look like analytics or category triggers, and creates
        /// the group through NewTriggerGroup(true) only when none is found.
        /// </summary>
        private ScopeViewControlTriggerGroup GetAffiliatedTriggerGroup(string eventname) {
            ScopeViewControlTriggerGroup group = null;
            // The filter works only on titles, so a user group renamed to contain "Analytics"
            // becomes a candidate for reuse.
            List<ScopeViewControlTriggerGroup> analyticsGroups = new List<ScopeViewControlTriggerGroup>(triggerModule.TriggerGroups).FindAll(delegate(ScopeViewControlTriggerGroup trgr) {
                if (trgr.Title.Contains("Analytics") || trgr.Title == "Alerttrigger" || trgr.Title == "Errortrigger" ||
                    trgr.Title == "Infotrigger" || trgr.Title == "Warningtrigger" || trgr.Title == "Texttrigger")
                    return true;
                return false;
            });
            // The five trigger categories are matched by their enum names. Each has one fixed
            // group title, such as "Alerttrigger", that is reused on later drops.
            if (eventname.Equals(TriggerCategory.Alert.ToString()))
            {
                group = analyticsGroups.FirstOrDefault(trgr => trgr.Title == "Alerttrigger");              
                if (group == null)
                {
                    group = triggerModule.NewTriggerGroup(true);                    
                    group.Title = "Alerttrigger";
                    group.Category = TriggerCategory.Alert;
                }
            }
            else if (eventname.Equals(TriggerCategory.Error.ToString()))
            {
                group = analyticsGroups.FirstOrDefault(trgr => trgr.Title == "Errortrigger");
                if (group == null)
                {
                    group = triggerModule.NewTriggerGroup(true);
                    group.Title = "Errortrigger";
                    group.Category = TriggerCategory.Error;
                }
            }
            else if (eventname.Equals(TriggerCategory.Info.ToString()))
            {
                group = analyticsGroups.FirstOrDefault(trgr => trgr.Title == "Infotrigger");
                if (group == null)
                {
                    group = triggerModule.NewTriggerGroup(true);
                    group.Title = "Infotrigger";
                    group.Category = TriggerCategory.Alert;
                }
            }
            else if (eventname.Equals(TriggerCategory.Warning.ToString()))
            {
                group = analyticsGroups.FirstOrDefault(trgr => trgr.Title == "Warningtrigger");
                if (group == null)
                {
                    group = triggerModule.NewTriggerGroup(true);
                    group.Title = "Warningtrigger";
                    group.Category = TriggerCategory.Warning;
                }
            }
            else if (eventname.Equals(TriggerCategory.Text.ToString()))
            {
                group = analyticsGroups.FirstOrDefault(trgr => trgr.Title == "Texttrigger");
                if (group == null)
                {
                    group = triggerModule.NewTriggerGroup(true);
                    group.Title = "Texttrigger";
                    group.Category = TriggerCategory.Text;
                }
            }
            else if (eventname.Equals("Min"))
            {
                group = GetNamedTriggerGroupFromSelection("Trigger Time Min", analyticsGroups);
            }
            else if (eventname.Equals("Max"))
            {
                group = GetNamedTriggerGroupFromSelection("Trigger Time Max", analyticsGroups);
            }
            else if (eventname.Equals("EdgeCounter"))
            {
                group = GetNamedTriggerGroupFromSelection("Trigger EdgeCounter", analyticsGroups);
            }
            else if (eventname.Equals("EdgeCounterOnOff"))
            {
                group = GetNamedTriggerGroupFromSelection("Trigger EdgeCounterOnOff", analyticsGroups);
            }
            else if (eventname.Equals("EdgeCounterMin"))
            {
                group = GetNamedTriggerGroupFromSelection("Trigger EdgeCounterMin", analyticsGroups);
            }
            else if (eventname.Equals("EdgeCounterMax"))
            {
                group = GetNamedTriggerGroupFromSelection("Trigger EdgeCounterMax", analyticsGroups);
            }
            else if (eventname.Contains("Comparator"))
            {
                if (eventname.Contains("TRUE"))
                    group = GetNamedTriggerGroupFromSelection("Comparator - True", analyticsGroups);
                else
                    group = GetNamedTriggerGroupFromSelection("Comparator - False", analyticsGroups);
            }
            else if (eventname.Contains("Operation"))
            {
                if (eventname.Contains("TRUE"))
                    group = GetNamedTriggerGroupFromSelection("Operation - True", analyticsGroups);
                else
                    group = GetNamedTriggerGroupFromSelection("Operation - False", analyticsGroups);
            }
            else if (eventname.Contains("StringComp"))
            {
                if (eventname.Contains("TRUE"))
                    group = GetNamedTriggerGroupFromSelection("StringC - True", analyticsGroups);
                else
                    group = GetNamedTriggerGroupFromSelection("StringC - False", analyticsGroups);
            }
            else if (string.IsNullOrEmpty(eventname))
            {
                group = analyticsGroups.FirstOrDefault(trgr => trgr.Title == "Analytics");
                if (group == null)
                {
                    group = triggerModule.NewTriggerGroup(true);
                    group.Title = "Analytics";
                }
            }
            else
            {
                // All other event types share one "Analytics - Info" group. Its
                // CategoryContentValue is set only when the group is created, so it keeps the
                // first unknown name that created it.
                group = analyticsGroups.FirstOrDefault(trgr => trgr.Title == "Analytics - Info");
                if (group == null)
                {
                    group = triggerModule.NewTriggerGroup(true);
                    group.Title = "Analytics - Info";
                    group.CategoryContentValue = eventname;
                    group.Category = TriggerCategory.Text;
                }
            }
            // Every call resets capacity to 200 and the action to NONE, overwriting user settings.
            // If the group already holds more infos, the capacity becomes 200 plus that count, so
            // 250 infos give 450.
            group.ReleaseInfoCapacity = 200;
            group.TriggerAction = TriggerEventAction.NONE;
            if (group.ReleaseInfoCapacity < group.ReleaseInfos.Count()) {
                group.ReleaseInfoCapacity = group.ReleaseInfoCapacity + group.ReleaseInfos.Count();
            }
            return group;
        }

        /// <summary>
        /// Finds or creates a group titled "Analytics - " plus the name, showing a custom picture
        /// and drawn in dark grey. For "Trigger Time Min" the image is "Trigger Time Min.png" in
        /// the Images folder under the TC3 scope function folder.
        /// </summary>
        private ScopeViewControlTriggerGroup GetNamedTriggerGroupFromSelection(string name, List<ScopeViewControlTriggerGroup> selection)
        {
            ScopeViewControlTriggerGroup group = selection.FirstOrDefault(trgr => trgr.Title == "Analytics - " + name);
            if (group == null)
            {
                group = triggerModule.NewTriggerGroup(true);
                group.Title = "Analytics - " + name;
                group.Category = TriggerCategory.CustomPicture;
                group.CategoryContentValue = Path.Combine(SystemEnvironment.GetTc3ScopeFunctionFolder(), "Images", name + ".png");
                group.Color = Color.DarkGray;
            }
            return group;
        }

        internal void SetScopeClient() {
			try {
                // An INVALID client is disposed and dropped only while it is not saving. A client
                // that is still saving is left running and simply replaced below.
                if (ScopeClient != null && ScopeClient.State == ScopeClientStates.INVALID && !ScopeClient.IsSaving) {
					ScopeClient.Dispose();
					ScopeClient = null;
				}

				// A new client is made when none exists, when the old one is disposed, or when it
				// is saving. Its state and time events are attached here and are not moved by the
				// ScopeClient setter.
				if(ScopeClient == null || this.ScopeClient.Disposed || this.ScopeClient.IsSaving) {
					ScopeClient = new TcAdsScopeClient();

					// The error trace is static on TcAdsScopeClient and is set again each time a
					// client is created.
					TcAdsScopeClient.ErrorTrace = ScopeControlModule.ScopeControlTrace;

					ScopeClient.scopeStateChangedEvent += new EventHandler<StateEventArgs>(OnClientStateChanged);
					ScopeClient.ScopeTimesChanged += new EventHandler<StatusTimesEventArgs>(scopeClient_ScopeTimesChanged);
					// The control takes the state that the new client starts in.
					DoStateChange(ScopeClient.State, this);
				}
			}
			catch(Exception ex) {
                Errorhandler(ex, ErrorType.Error);
            }
		}



		/// <summary>
		/// Removes all Handlers, that are bound to the Scopeclient.
		/// For testing.
		/// </summary>
		internal void RemoveScopeStateChangedEvent() {
			// Detaching by newly built delegates works through delegate equality. AUTOSTOP
			// handling calls this so the control ignores the client's state changes while it
			// auto-saves before a restart.
			this.scopeClient.scopeStateChangedEvent -= new EventHandler<StateEventArgs>(OnClientStateChanged);
			this.scopeClient.ScopeTimesChanged -= new EventHandler<StatusTimesEventArgs>(scopeClient_ScopeTimesChanged);
        }

		#endregion Properties

		#region public methods

		//---------------*********************************************---------------------
		// PUBLIC METHODS
		//---------------*********************************************---------------------


		/// <summary>
		/// Deletes all charts in the this scope
		/// </summary>
		internal void DeleteAll() {
			// DeleteChart refuses charts that still have channels outside CONFIG, so the scope is
			// disconnected first unless it is already in CONFIG.
			if(this.state != ScopeViewControlStates.CONFIG)
				this.operating.DisConnect(false);

			// DeleteChart removes the chart from the list, so taking index 0 each time empties the
			// list and ends the loop.
			while(this.charts.Count > 0) {
				this.DeleteChart(this.charts[0]);
			}
			this.UnsafedChanges = true;
		}

        /// <summary>
        /// Validates a feature against the available TwinCAT Scope specific licenses.
        /// Throws an <see cref="ScopeInvalidProductLevel"/> when the feature is not available.
        /// </summary>
        /// <param name="featureName">Name of the feature to check.</param>
        /// <param name="currentLevel">Current <see cref="Scope2ProductLevel"/> of the installation.</param>
        /// <param name="requiredLevel">Can be one or multiple product levels which are required to execute this feature.</param>
        /// <param name="licenseIteration">Iteration the license belongs to.</param>
		public static void ValidateFeature(string featureName, Scope2ProductLevel currentLevel, Scope2ProductLevel[] requiredLevel, Iteration licenseIteration) {
			// A match anywhere in requiredLevel returns at once. Otherwise a
			// ScopeInvalidProductLevel is thrown that names the current level and the accepted
			// ones.
			foreach(Scope2ProductLevel lvl in requiredLevel) {
				if(lvl == currentLevel)
					return;
			}
			string current = currentLevel.ToString();
			string required = "";
			foreach(Scope2ProductLevel lvl in requiredLevel) {
                // For TC2 iterations only required levels ordered at or below LICENSED are listed,
                // and for TC30 and later only those at or above NONE. Names are quoted and joined
                // with nothing between them, for example "'PROFESSIONAL''ULTIMATE'".
                if (licenseIteration <= Iteration.TC2) {
                    if (lvl <= Scope2ProductLevel.LICENSED) {
                        required += string.Format("'{0}'", lvl);
                    }
                }
                if (licenseIteration >= Iteration.TC30) {
                    if (lvl >= Scope2ProductLevel.NONE) {
                        required += string.Format("'{0}'", lvl);
                    }
                }
			}
			throw new ScopeInvalidProductLevel(current, required, featureName);
        }
        /// <summary>
        /// A static version of the TC3 part of SetProductLevel. It neither caches the result nor
        /// touches any instance fields, and it throws ScopeUnkownProductVersionException when no
        /// level can be found.
        /// </summary>
        public static TwinCAT.Scope2.Communications.Scope2ProductLevel GetCurrentProductLevel() {
            Scope2ProductLevel productLevel = Scope2ProductLevel.UNDEFINED;
            if (PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.ProductName != TC3ScopeViewProductName) {
                List<FunctionLicenseInfo> licenseInfos = new List<FunctionLicenseInfo>(ScopeFunctionLicenseInfos);
                PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.SetLicenseLevels(licenseInfos);
            }
            LicenseServiceTc3 licenseSrv = PlugInFramework.SingletonPlugIn<LicenseServiceTc3>.Instance;
            licenseSrv.ReloadLicenses();
            if (licenseSrv.LicenseInfos == null || licenseSrv.LicenseInfos.Length != 2)
                productLevel = Scope2ProductLevel.UNDEFINED;
            else if (licenseSrv.LicenseInfos[1].IsValid) {
                if (licenseSrv.LicenseInfos[1].Level == 596) { //TE1302
                    productLevel = Scope2ProductLevel.PROFESSIONAL_TRIAL;
                }
                else {
                    productLevel = Scope2ProductLevel.BASE;
                }
            }
            else if (licenseSrv.LicenseInfos[0].IsValid) {
                if (licenseSrv.LicenseInfos[0].Level == 596) {
                    productLevel = Scope2ProductLevel.PROFESSIONAL;
                }
                else {
                    productLevel = Scope2ProductLevel.ULTIMATE;
                }
            }
            else
                productLevel = Scope2ProductLevel.NONE;
            //Hack, there is no TwinCAT License yet (Testing with TwinCAT 4026.1, Productversion 3.4.0.44)
            // Also used for Unit-Tests in TwinCAT Scope VS-Plugin
            if (System.Windows.Forms.Application.CompanyName == "Privalix Automation GmbH @Verl" ||
                AppDomain.CurrentDomain.FriendlyName.Contains("UnitTestAdapter: Running test")) {
                productLevel = Scope2ProductLevel.ULTIMATE;
            }
            if (productLevel == Scope2ProductLevel.UNDEFINED) {
                throw new ScopeUnkownProductVersionException();
            }
            return productLevel;
        }

        /// <summary>
        /// True only for ULTIMATE. Exceptions from GetCurrentProductLevel are passed on to the
        /// caller.
        /// </summary>
        public static bool HasRequiredProductLevel() {
            if (GetCurrentProductLevel() != Scope2ProductLevel.ULTIMATE) {
                return false;
            }
            return true;
        }

		/// <summary>
		/// The level is computed again when it is undefined or does not satisfy the request, so a
		/// license added since the last check can still pass before the static overload throws.
		/// </summary>
		internal void ValidateFeature(string featureName, params Scope2ProductLevel[] requiredLevel) {
			if(this.productLevel == Scope2ProductLevel.UNDEFINED || !requiredLevel.Contains(this.productLevel))
				this.SetProductLevel();
			ValidateFeature(featureName, this.productLevel, requiredLevel, TwinCATIteration);
		}
	
		/// <summary>
		/// Checks for features that should be checked before a record start
		/// </summary>
		internal void ValidateRecordStartFeatures() {
			// The level is always recomputed before a record starts, and the control integration
			// check runs before any feature checks.
			this.SetProductLevel();
			this.ValidateContolIntegration();
			// RecordTime is counted in 100 ns ticks, so one hour is 36,000,000,000. A two-hour
			// record, 72,000,000,000 ticks, must pass the long-term record check.
			if(this.operating.RecordTime > 3600L * 10000000) { // 1 Stunde == 36000000000 Ticks
				this.ValidateFeature("Long term records (>60min)", new Scope2ProductLevel[]{
																														  Scope2ProductLevel.EXPIREDDEMO,
																														  Scope2ProductLevel.DEMO,
                                                                                                                          Scope2ProductLevel.LICENSED,
																														  Scope2ProductLevel.ULTIMATE
																													  });
			}

			if (this.operating.ScopeStopAutoSave.UseAutoSave) {
				this.ValidateFeature("Use AutoStopSave", new Scope2ProductLevel[]{ Scope2ProductLevel.EXPIREDDEMO,
																				   Scope2ProductLevel.DEMO,
                                                                                   Scope2ProductLevel.LICENSED,
																				   Scope2ProductLevel.PROFESSIONAL,
																				   Scope2ProductLevel.ULTIMATE
															});
			}

			if (this.operating.RestartRecord) {
				this.ValidateFeature("Restart records", new Scope2ProductLevel[]{ Scope2ProductLevel.EXPIREDDEMO,
																				   Scope2ProductLevel.DEMO,
                                                                                   Scope2ProductLevel.LICENSED,
																				   Scope2ProductLevel.PROFESSIONAL,
																				   Scope2ProductLevel.ULTIMATE
															});
			}

			// One trigger group with a sub-save action is enough to require the feature, so the
			// loop stops after the first check.
			foreach(ScopeViewControlTriggerGroup group in triggerModule.TriggerGroups) {
				if (group.TriggerAction == TriggerEventAction.START_SUBSAVE || group.TriggerAction == TriggerEventAction.STOP_SUBSAVE) {
					this.ValidateFeature("SubSaveTrigger", new Scope2ProductLevel[]{ Scope2ProductLevel.EXPIREDDEMO,
																				   Scope2ProductLevel.DEMO,
                                                                                   Scope2ProductLevel.LICENSED,
																				   Scope2ProductLevel.PROFESSIONAL,
																				   Scope2ProductLevel.ULTIMATE
																							});
					break;
				}
			}

			// Enabled channels are counted per data source. For each source, a count above three
			// needs a different set of levels than a count of one to three, and a count of zero
			// needs no check.
			int channelCounter = this.enabledChannels.Count(c => c.Acquisition.DataAccess.Source == DataAccessMode.SourceType.TwinCAT);
			if (channelCounter > 0) {
				if (channelCounter > 3) {
					this.ValidateFeature("Connect more than three channels to a TwinCAT Data Base Server", new Scope2ProductLevel[]{	Scope2ProductLevel.EXPIREDDEMO,
																																	Scope2ProductLevel.DEMO,
																																	Scope2ProductLevel.LICENSED,
                                                                                                                                    Scope2ProductLevel.PROFESSIONAL,
																																	Scope2ProductLevel.ULTIMATE});
				}
				else {
					this.ValidateFeature("Connect up to three channels to a TwinCAT Data Base Server", new Scope2ProductLevel[]{Scope2ProductLevel.PROFESSIONAL,
																																	Scope2ProductLevel.ULTIMATE});
				}
			}
			// For OPC UA, MQTT and file sources, one to three channels need PROFESSIONAL or
			// ULTIMATE and four or more need ULTIMATE. Two MQTT channels therefore pass on
			// PROFESSIONAL, while four fail there.
			channelCounter = this.enabledChannels.Count(c => c.Acquisition.DataAccess.Source == DataAccessMode.SourceType.OpcUaServer);
			if (channelCounter > 0) {
				if (channelCounter > 3) {
					this.ValidateFeature("Connect more than three channels to an OPC UA source.", new Scope2ProductLevel[]{	Scope2ProductLevel.ULTIMATE});
				}
				else {
					this.ValidateFeature("Connect up to three channels to an OPC UA source.", new Scope2ProductLevel[]{Scope2ProductLevel.PROFESSIONAL,
																															Scope2ProductLevel.ULTIMATE});
				}
			}
			channelCounter = this.enabledChannels.Count(c => c.Acquisition.DataAccess.Source == DataAccessMode.SourceType.Stream);
			if (channelCounter > 0) {
				if (channelCounter > 3) {
					this.ValidateFeature("Connect more than three channels to a MQTT target.", new Scope2ProductLevel[]{	Scope2ProductLevel.ULTIMATE});
				}
				else {
					this.ValidateFeature("Connect up to three channels to a MQTT target.", new Scope2ProductLevel[]{Scope2ProductLevel.PROFESSIONAL,
																															Scope2ProductLevel.ULTIMATE});
				}
			}
			channelCounter = this.enabledChannels.Count(c => c.Acquisition.DataAccess.Source == DataAccessMode.SourceType.File);
			if (channelCounter > 0) {
				if (channelCounter > 3) {
					this.ValidateFeature("Connect more than three channels to an Analytics File", new Scope2ProductLevel[] {		Scope2ProductLevel.ULTIMATE
																														});
				}
				else {
					this.ValidateFeature("Connect up to three channels to an Analytics File", new Scope2ProductLevel[]{Scope2ProductLevel.PROFESSIONAL,
																															Scope2ProductLevel.ULTIMATE});
				}
			}
		}



        /// <summary>
		/// Creates a new Chart with your style of graphic library
		/// </summary>
		/// <returns>The new chart</returns>
		public ScopeViewControlChart NewChart(scopeDisplayModes mode = scopeDisplayModes.XT) {
			ScopeViewControlChart chart = null;
			// The graphic library setting picks the GDI or DirectX chart factory, and the chart is
			// built with this scope as its parent.
			switch(this.operating.UseGraphic) {
				case Communications.GraphicLibrary.GDI: chart = new ScopeViewControlChart(this, new TwinCAT.Scope2.Charting.ChartControlLib_GDI.ChartFactory(), mode); break;
				case Communications.GraphicLibrary.DirectX: 
                    chart = new ScopeViewControlChart(this, new TwinCAT.Scope2.Charting.ChartControlLib_DX.ChartFactory(), mode); break;
            }
			// Adding fires ContentChanged, which copies the new chart's axes and channels into the
			// flat lists before the caller gets the chart back.
			this.charts.Add(chart);
			this.UnsafedChanges = true;
			return chart;
		}



        /// <summary>
		/// Creates a new Scope with your style of graphic library and related to the related serialized Instance.
		/// Before use 'UseGraphic'-Property for your graphics.
		/// </summary>
		/// <param name="ichart">The serialized instance with informations for connection-managing etc.</param>
		/// <returns>The new Scope</returns>
		public ScopeViewControlChart NewChart(IScopeChart ichart)
		{	// in case of serialized instance (for example during load from file)
            // The incoming chart is wrapped in a ScopeChartSerializable. The wrapper's Guid is
            // replaced if an existing chart already uses it, and the rebuilt chart is checked
            // again by MakeExclusiveGuid before it is added.
            ScopeChartSerializable ichartSerializable = new ScopeChartSerializable(ichart);  // Create a new ScopeChartSerializable to fill external instances of IScopeChart
			foreach(ScopeViewControlChart chart in this.charts)	{
				if(chart.GUID == ichartSerializable.GUID){
                    ichartSerializable.GUID = Guid.NewGuid();
                }
			}
			ScopeViewControlChart scopeChart = null; 
			switch(this.operating.UseGraphic) {
                case Communications.GraphicLibrary.GDI: scopeChart = new ScopeViewControlChart(new TwinCAT.Scope2.Charting.ChartControlLib_GDI.ChartFactory(), ichartSerializable, ichart.ChartType); break;
                case Communications.GraphicLibrary.DirectX: scopeChart = new ScopeViewControlChart(new TwinCAT.Scope2.Charting.ChartControlLib_DX.ChartFactory(), ichartSerializable, ichart.ChartType); break;
            }

			// This constructor overload takes no parent, so ParentScope is set right after
			// construction and before the chart is added.
			scopeChart.ParentScope = this;
			this.MakeExclusiveGuid(scopeChart);
			this.charts.Add(scopeChart);
			this.UnsafedChanges = true;
			return scopeChart;
		}


        /// <summary>
        /// Delete an existing chart.
        /// The chart MUST have 0 channels.        
        /// </summary>
        /// <param name="delChart">The chart to be deleted.</param>
        /// <returns>True if the chart was part of this scope</returns>
		public bool DeleteChart(ScopeViewControlChart delChart) {
			// Outside CONFIG, only charts without channels may be deleted, and otherwise a
			// ScopeStateException names CONFIG as the state required.
			if(this.state != ScopeViewControlStates.CONFIG && delChart.ChannelCount > 0)
				throw new ScopeStateException(this.state, ScopeViewControlStates.CONFIG);

			bool ret = true;
			// A chart that was not in this scope still gets disposed. The return value of false is
			// the only sign that it was not in the list.
			if(!this.charts.Remove(delChart))
				ret = false;
			delChart.Dispose();
			delChart = null;
			this.UnsafedChanges = true;
			return ret;
		}


        /// <summary>
		/// Moves a channel from one axis to another
		/// </summary>
		/// <param name="moveChannel">The channel to be moved (existing instance)</param>
		/// <param name="targetAxis">The targeted axis</param>
		public void MoveChannel(ScopeViewControlChannel moveChannel, ScopeViewControlYAxis targetAxis) {

            // Moves a channel instance between axes. Live displays are paused, trigger sets
            // pointing at the channel are remembered, and the channel is unbound from the old
            // chart's displays. After the move it is bound to the target displays, the trigger
            // sets are reattached, and the displays are restarted or redrawn. Errors are reported
            // and not thrown.
            try {
                ScopeViewControlChart origChart = null;
                bool origChartLive = false;

                ScopeViewControlChart destChart = null;
                bool destChartLive = false;
                List<ScopeViewControlSingleTriggerSet> triggerSet = new List<ScopeViewControlSingleTriggerSet>();

                // Bindings, trigger links and display pausing apply only to enabled channels. A
                // disabled channel is just moved between axes, and neither chart is touched.
                if (!moveChannel.Acquisition.Disabled) {
                    foreach (ScopeViewControlTriggerGroup group in this.triggerModule.TriggerGroups) {
                        foreach (ScopeViewControlSingleTriggerSet tSet in group.TriggerSets) {
                            if (tSet.ConnectedChannel == moveChannel)
                                triggerSet.Add(tSet);
                        }
                    }
                    origChart = moveChannel.ParentAxis.ParentChart;
                    origChartLive = origChart.ChartOperating.Live;
                    if (origChartLive)
                        origChart.ChartOperating.StopDisplay();

                    destChart = targetAxis.ParentChart;
                    destChartLive = destChart.ChartOperating.Live;
                    if (destChartLive)
                        destChart.ChartOperating.StopDisplay();

                    // An empty target chart takes its live state from AutoStartOnRecord, since it
                    // had nothing to display before the move.
                    if (destChart.ChannelCount == 0)
                        destChartLive = destChart.Style.AutoStartOnRecord;

                    // Display bindings exist only in states ordered after CONFIG. In CONFIG the
                    // move is purely structural.
                    if (this.state > ScopeViewControlStates.CONFIG) {
                        if (origChart.ChartType == scopeDisplayModes.XT || origChart.ChartType == scopeDisplayModes.XT) {
                            moveChannel.ParentAxis.ParentChart.DisplayGroup.UnbindChannel(moveChannel.ScopeClientChannel);                            
                            moveChannel.ParentAxis.ParentChart.DisplayGroupOverview.UnbindChannel(moveChannel.ScopeClientChannel);
                        }
                        else if (origChart.ChartType == scopeDisplayModes.XY) {
                            // An XY chart is unbound from its X and Y client channels as a pair in
                            // the main display group, and from each of them separately in the
                            // overview.
                            ScopeViewControlXYChannel chan = (ScopeViewControlXYChannel)moveChannel;
                            origChart.DisplayGroup.UnbindChannel(chan.XClientChannel, chan.ScopeClientChannel);
                            origChart.DisplayGroupOverview.UnbindChannel(chan.XClientChannel);
                            origChart.DisplayGroupOverview.UnbindChannel(chan.ScopeClientChannel);
                        }
                        else if (origChart.ChartType == scopeDisplayModes.SingleValue) {
                            // no xTC-Device in customized charts
                            moveChannel.ParentAxis.ParentChart.DisplayGroup.UnbindChannel(moveChannel.ScopeClientChannel);
                            moveChannel.ParentAxis.ParentChart.DisplayGroupOverview.UnbindChannel(moveChannel.ScopeClientChannel);
                        }
                    }
                }
                // attach the existing instance of moved axis to the new one
                moveChannel.ParentAxis.RemoveChannel(moveChannel);
                // The same channel instance is attached to the target axis, so its settings and
                // acquisition travel with it.
                targetAxis.NewChannel(moveChannel);

                // connect the new instance to the Display of the chart
                if (!moveChannel.Acquisition.Disabled) {
                    if (this.state > ScopeViewControlStates.CONFIG) {
                        if (destChart.ChartType == scopeDisplayModes.XT || destChart.ChartType == scopeDisplayModes.XT) {
                            destChart.DisplayGroup.BindChannel(moveChannel.ScopeClientChannel);
                            destChart.DisplayGroupOverview.BindChannel(moveChannel.ScopeClientChannel);
                        }
                        else if (destChart.ChartType == scopeDisplayModes.XY) {
                            // A non-XY channel moved into an XY chart is not bound to any display
                            // there.
                            if (moveChannel is ScopeViewControlXYChannel) {
                                ScopeViewControlXYChannel chan = (ScopeViewControlXYChannel)moveChannel;
                                destChart.DisplayGroup.BindChannel(chan.XClientChannel, chan.ScopeClientChannel);
                                destChart.DisplayGroupOverview.BindChannel(chan.XClientChannel);
                                destChart.DisplayGroupOverview.BindChannel(chan.ScopeClientChannel);
                            }
                        }
                        else if (destChart.ChartType == scopeDisplayModes.SingleValue) {
                            destChart.DisplayGroup.BindChannel(moveChannel.ScopeClientChannel);
                            destChart.DisplayGroupOverview.BindChannel(moveChannel.ScopeClientChannel);
                        }
                        // The origin chart's width is taken back from its display group, and the
                        // target chart applies its own width to the newly bound channel.
                        origChart.ChartOperating.DisplayWidth = origChart.DisplayGroup.DisplayWidth;
                        destChart.ChartOperating.PerformDisplayWidth();
                    }
                    // Trigger sets collected before the move are pointed at the channel again
                    // after it has been reattached.
                    if (triggerSet.Count > 0) {
                        foreach (ScopeViewControlSingleTriggerSet tSet in triggerSet) {
                            tSet.ConnectedChannel = moveChannel;
                        }
                    }
                    // The origin chart restarts only if it was live before. Otherwise it is
                    // redrawn without the moved channel.
                    if (origChartLive)
                        origChart.ChartOperating.StartDisplay();
                    else
                        origChart.ChartOperating.RenewDisplay();

                    if (destChart != origChart) {
                        // A different target chart resumes live display only while the scope is
                        // recording. Otherwise it is redrawn.
                        if (destChartLive && destChart.ParentScope.operating.State == ScopeViewControlStates.RECORD)
                            destChart.ChartOperating.StartDisplay();
                        else
                            destChart.ChartOperating.RenewDisplay();
                    }
                }

                // destChart is set only for enabled channels, so a disabled channel's target chart
                // is not brought forward.
                if (destChart != null)
                    destChart.Show();
            }
            catch (Exception e) {
                this.Errorhandler(e, ErrorType.Error);
            }
            
		}


		/// <summary>
		/// Moves a marker to another axis
		/// </summary>
		/// <param name="moveMarker">Marker to move (existing instance)</param>
		/// <param name="targetAxis">Target axis</param>
		/// <returns>Newly generated instance of the moved marker</returns>
		public ScopeViewControlMarker MoveMarker(ScopeViewControlMarker moveMarker, ScopeViewControlYAxis targetAxis) {
			// Removes the marker from whichever axis owns it, either as a Y marker or through the
			// dependent X axis of an XY or array axis. The break only leaves the axis loop, so the
			// scan goes on through later charts.
			foreach(ScopeViewControlChart chart in charts) {
				foreach(ScopeViewControlYAxis axis in chart.Axes) {
					if(axis.Markers.Contains(moveMarker)) {
						axis.RemoveMarker(moveMarker);
						break;
					}
					else if(axis is ScopeViewControlXYAxis && ((ScopeViewControlXYAxis)axis).DependentXAxis.Markers.Contains(moveMarker)) {
						((ScopeViewControlXYAxis)axis).DependentXAxis.RemoveMarker(moveMarker);
						break;
					}
                    else if (axis is ScopeViewControlArrayAxis && ((ScopeViewControlArrayAxis)axis).DependentXAxis.Markers.Contains(moveMarker)) {
                        ((ScopeViewControlArrayAxis)axis).DependentXAxis.RemoveMarker(moveMarker);
                        break;
                    }
				}
			}

			// A horizontal marker is recreated on the target Y axis. Vertical markers need the
			// dependent X axis of an XY or array target.
			if(moveMarker.Orientation == CursorAlignment.Horizontal) { // X-Axis
				return targetAxis.NewMarker(moveMarker);
			}
			else if(targetAxis is ScopeViewControlXYAxis) {
				return ((ScopeViewControlXYAxis)targetAxis).DependentXAxis.NewMarker(moveMarker);
			}
            else if (targetAxis is ScopeViewControlArrayAxis) {
                return ((ScopeViewControlArrayAxis)targetAxis).DependentXAxis.NewMarker(moveMarker);
            }
			else {
				// A vertical marker moved to a plain Y axis is not placed anywhere. It has already
				// been removed above, and an empty marker is returned.
				return new ScopeViewControlMarker();
			}
		}


		/// <summary>
		/// Moves an axis into another existing chart
		/// </summary>
		/// <param name="moveAxis">Axis to be moved (existing instance)</param>
		/// <param name="targetChart">Existing chart where to move in</param>
		/// <param name="targetIndex">Position of the axis in the target chart</param>
		public void MoveAxis(ScopeViewControlYAxis moveAxis, ScopeViewControlChart targetChart, Int32 targetIndex) {
            // Moves an axis together with its channels into another chart at the given index. It
            // follows the same steps as MoveChannel: pause the displays, unbind and remember
            // trigger sets, move, bind again, then restart. Errors are reported and not thrown.
            try {
                ScopeViewControlChart origChart = moveAxis.ParentChart;
                bool origChartLive = origChart.ChartOperating.Live;
                if (origChartLive)
                    origChart.ChartOperating.StopDisplay();

                bool destChartLive = targetChart.ChartOperating.Live;
                if (destChartLive)
                    targetChart.ChartOperating.StopDisplay();

                // An empty target chart becomes live only if the origin chart was live and the
                // target style starts automatically on record.
                if (targetChart.ChannelCount == 0)
                    destChartLive = origChartLive && targetChart.Style.AutoStartOnRecord;


                // save the connected Channels
                List<ScopeViewControlChannel> channelList = new List<ScopeViewControlChannel>();
                Dictionary<ScopeViewControlChannel, List<ScopeViewControlSingleTriggerSet>> channelTriggerSetList = new Dictionary<ScopeViewControlChannel, List<ScopeViewControlSingleTriggerSet>>();
                // Always takes the first channel until the axis is empty, because RemoveChannel
                // shortens the list on each pass.
                while (moveAxis.Channels.Count > 0) {
                    if (!moveAxis.Channels[0].Acquisition.Disabled) {
                        List<ScopeViewControlSingleTriggerSet> triggerSetList = new List<ScopeViewControlSingleTriggerSet>();
                        foreach (ScopeViewControlTriggerGroup group in this.triggerModule.TriggerGroups) {
                            foreach (ScopeViewControlSingleTriggerSet tSet in group.TriggerSets) {
                                if (tSet.ConnectedChannel == moveAxis.Channels[0])
                                    triggerSetList.Add(tSet);
                            }
                        }
                        if (triggerSetList.Count > 0)
                            channelTriggerSetList.Add(moveAxis.Channels[0], triggerSetList);

                        // Channels are unbound from the origin displays only when bindings exist,
                        // in states after CONFIG.
                        if (this.state > ScopeViewControlStates.CONFIG) {
                            if (origChart.ChartType == scopeDisplayModes.XT || origChart.ChartType == scopeDisplayModes.XT) {
                                origChart.DisplayGroup.UnbindChannel(moveAxis.Channels[0].ScopeClientChannel);
                                origChart.DisplayGroupOverview.UnbindChannel(moveAxis.Channels[0].ScopeClientChannel);
                            }
                            else if (origChart.ChartType == scopeDisplayModes.XY) {
                                ScopeViewControlXYChannel chan = (ScopeViewControlXYChannel)moveAxis.Channels[0];
                                origChart.DisplayGroup.UnbindChannel(chan.XClientChannel, chan.ScopeClientChannel);
                            }
                            else if (origChart.ChartType == scopeDisplayModes.SingleValue) {
                                // no xTC-Device in customized charts
                                origChart.DisplayGroup.UnbindChannel(moveAxis.Channels[0].ScopeClientChannel);
                                origChart.DisplayGroupOverview.UnbindChannel(moveAxis.Channels[0].ScopeClientChannel);
                            }
                        }
                    }
                    channelList.Add(moveAxis.Channels[0]);
                    moveAxis.RemoveChannel(moveAxis.Channels[0]);                    
                }
                // now connect the channels with the new instance of axis to the chart
                origChart.RemoveAxis(moveAxis);
				// The emptied axis instance is inserted into the target chart with the saved
				// channels at targetIndex, so the channels return to the same axis object.
				targetChart.NewAxis(moveAxis, channelList, targetIndex);
                // Trigger sets are reattached by looking up each channel in the dictionary built
                // before the move.
                foreach (ScopeViewControlChannel channel in moveAxis.Channels) {
                    if (channelTriggerSetList.ContainsKey(channel)) {
                        foreach (ScopeViewControlSingleTriggerSet tSet in channelTriggerSetList[channel]) {
                            tSet.ConnectedChannel = channel;
                        }
                    }
                }
                if (this.state > ScopeViewControlStates.CONFIG) {
                    foreach (ScopeViewControlChannel channel in moveAxis.Channels) {
                        if (!channel.Acquisition.Disabled) {
                            if (targetChart.ChartType == scopeDisplayModes.XT || targetChart.ChartType == scopeDisplayModes.XT) {
                                targetChart.DisplayGroup.BindChannel(channel.ScopeClientChannel);
                                targetChart.DisplayGroupOverview.BindChannel(channel.ScopeClientChannel);
                            }
                            else if (targetChart.ChartType == scopeDisplayModes.XY) {
                                if (channel is ScopeViewControlXYChannel) {
                                    ScopeViewControlXYChannel chan = (ScopeViewControlXYChannel)channel;
                                    targetChart.DisplayGroup.BindChannel(chan.XClientChannel, chan.ScopeClientChannel);
                                }
                            }
                            else if (targetChart.ChartType == scopeDisplayModes.SingleValue) {
                                // no xTC-Device in customized chart
                                targetChart.DisplayGroup.BindChannel(channel.ScopeClientChannel);
                                targetChart.DisplayGroupOverview.BindChannel(channel.ScopeClientChannel);
                            }
                        }
                    }
                    origChart.ChartOperating.DisplayWidth = origChart.DisplayGroup.DisplayWidth;
                    targetChart.ChartOperating.PerformDisplayWidth();
                }
				// DoEvents lets the docking UI handle pending messages from removing and adding
				// the axis before the displays restart.
				System.Windows.Forms.Application.DoEvents();
                if (origChartLive)
                    origChart.ChartOperating.StartDisplay();
                else
                    origChart.ChartOperating.RenewDisplay();

                if (destChartLive)
                    targetChart.ChartOperating.StartDisplay();
                else {
					targetChart.ChartOperating.RenewDisplay();
					// A target chart that is not restarted live is redrawn and rescaled, so the
					// new axis fits its data.
					targetChart.Rescale();
				}
                targetChart.Show();               
           }
            catch (Exception e) {
                this.Errorhandler(e, ErrorType.Error);
            }
		}

        /// <summary>
        /// Save this ScopeViewControl instance
        /// </summary>
        /// <param name="filePath">The existing file to write to</param>
        /// <param name="changeName">Take the title from the file name</param>
        /// <param name="resetUnsavedChanges">Reset the unsaved changes flag after saving</param>
        public void SaveScopeConfig(string filePath, bool changeName = true, bool resetUnsavedChanges = true)
		{			
			// Saving requires the integration license check and a file that already exists. A
			// missing file throws FileNotFoundException, so callers must create the file first.
			this.ValidateContolIntegration();
			FileInfo file = new FileInfo(filePath);
			// check if file exists
			if (!file.Exists) {
				throw new System.IO.FileNotFoundException(Resources.Exception_Message_LoadFromSerialized_FileNotFound, filePath);
			}
			
			// The current dock layout is captured into layoutString before serialization, so it is
			// written with the configuration.
			this.layoutString = sandDockManager.GetLayout();
			// The title comes from the file name without its extension, so "Motor.svd" gives
			// "Motor".
			string fileTitle = file.Name.Remove(file.Name.Length-file.Extension.Length, file.Extension.Length);

			// Channels are numbered 1, 2, 3 and so on in the order Channels walks them, so every
			// save writes fresh, consecutive identifiers.
			int channelcount = 1; // Counts all channels and set a unique identification number.
			foreach(ScopeViewControlChannel channel in this.Channels){
				channel.IdentHandle = channelcount;
				channelcount++;
			}

			// Extensions are compared ignoring case, as when loading. A data file keeps its measurement
			// block. The config is rewritten starting at ConfigStart, which is where the
			// measurement data ends.
			if (string.Equals(file.Extension, ScopeDataFileExtension, StringComparison.CurrentCultureIgnoreCase)) {
				// A data file is opened for read and write, and its measurement data before
				// ConfigStart is kept untouched.
				FileStream fstream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				// first read the header to get the position where the config was written
				DataConfigFileHeader dcfh = new DataConfigFileHeader(fstream);
				// set position to the config position (which is where the measurement data ends)
				fstream.Position = dcfh.ConfigStart;

				try {
					// In data files the title is written straight into the field, so no
					// TitleChanged event fires and UnsafedChanges is not touched. changeName is
					// not consulted on this path.
					this.title = fileTitle;
					ScopeXmlSerializer.MessageEvent += new EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
					// The live control is serialized here, unlike the other path, which writes a
					// ScopeViewSerializable with cleared release infos.
					ScopeXmlSerializer.WriteScope(this, fstream);
					// The file is cut off where the new configuration ends, so a shorter
					// configuration leaves no old bytes behind.
					fstream.SetLength(fstream.Position);
					// ConfigSize is the number of bytes written from ConfigStart. With ConfigStart
					// 10000 and the stream at 14500 afterwards, ConfigSize is 4500, and the
					// updated header is then written back at offset 0.
					dcfh.ConfigSize = fstream.Position - dcfh.ConfigStart;
					fstream.Position = 0;
					dcfh.ToStream(fstream);
				}
				finally {
					ScopeXmlSerializer.MessageEvent -= new EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
					fstream.Close();
				}
			}
			else {
				// Every other extension is truncated and overwritten with the XML configuration
				// alone.
				FileStream fstream = File.Open(filePath, FileMode.Truncate, FileAccess.ReadWrite);
				try {
					ScopeXmlSerializer.MessageEvent += new EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
					if (changeName)
						this.Title = fileTitle;
					// The release infos reached through the serializable wrapper are cleared
					// before writing, so recorded trigger releases do not end up in plain
					// configuration files.
					ScopeViewSerializable serScope = new ScopeViewSerializable(this);
					foreach (ScopeTriggerGroupSerializable tGroup in serScope.TriggerModule.TriggerGroups) {
						tGroup.ReleaseInfos.Clear();
					}
					ScopeXmlSerializer.WriteScope(serScope, fstream);
					// SaveScopeConfigCopy passes false here, so saving a copy leaves the
					// unsaved-changes flag as it was.
					if (resetUnsavedChanges)
						this.UnsafedChanges = false;
				}
				finally {
					ScopeXmlSerializer.MessageEvent -= new EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
					fstream.Close();
				}
			}
		}

		/// <summary>
		/// Save a ScopeViewControl Instance to a new path. This method is used only for internal porposes (verification, recreating charts with a new style, etc.)
		/// </summary>
		/// <param name="filePath">The file path where to write the config</param>
		/// <param name="changeName">Fix is used for portal tasks, do not use it outside the ScopeViewControl lib!</param>
		/// <remarks>The method is currently used in the ScopeViewControl lib. Maybe there are later usage to create a static method from ScopeViewControl instance</remarks>
		public void SaveScopeConfigCopy(string filePath, bool changeName = true)
		{
			// A copy save always keeps the unsaved-changes state. Only the title handling still
			// follows changeName.
			this.SaveScopeConfig(filePath, changeName, false);
		}
		

		/// <summary>
		/// Load the Scope from File
		/// </summary>
		/// <param name="filePath">The configuration or data file to load</param>
		public void LoadScopeConfig(string filePath)
		{					
			// Loading is allowed only into a control without charts. A non-empty control throws
			// ScopeNotEmptyException before the file is checked.
			this.ValidateContolIntegration();

			if(this.charts != null && this.charts.Count > 0)
				throw new ScopeNotEmptyException();

			FileInfo file = new FileInfo(filePath);			
			if(!file.Exists) {
				throw new FileNotFoundException(Resources.Exception_Message_LoadFromSerialized_FileNotFound, filePath);
			}
            // The user's unit dictionary is read before any configuration, so the units found in
            // loaded channels are added to a dictionary that is already filled.
            this.DeserializeUnitSettings();


			filePath = file.FullName;
			FileStream fileStream = null;
			// The file-derived title is applied after SetScopeFromSerialized, overriding the title
			// stored in the configuration.
			string fileTitle = file.Name.Remove(file.Name.Length - file.Extension.Length, file.Extension.Length);
			try {
			    ScopeXmlSerializer.MessageEvent += new EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
			    // Read access with FileShare.ReadWrite lets a file that another writer has open be
			    // loaded.
			    fileStream = file.Open(System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite);
			    // The reader is only used on the project file path, to look at the first line.
			    System.IO.StreamReader reader = new System.IO.StreamReader(fileStream);
				// A .sv2 file is plain XML and holds no data, so ContainsData is cleared.
				if(string.Equals(file.Extension, ScopeConfigFileExtension, StringComparison.CurrentCultureIgnoreCase)) {
					ScopeViewSerializable serializedScope = new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(fileStream));
					this.SetScopeFromSerialized(serializedScope);
                    this.Title = fileTitle;
					this.operating.ContainsData = false;
                    fileStream.Close();

				}
				else if(string.Equals(file.Extension, ScopeDataFileExtension, StringComparison.CurrentCultureIgnoreCase)) {
					// read config from file header
					DataConfigFileHeader dcfh = new DataConfigFileHeader(fileStream);
					// A .svd configuration runs from ConfigStart to the end of the file. A
					// 14500-byte file with ConfigStart 10000 gives a 4500-byte buffer, which is
					// parsed from memory after the file is closed.
					BinaryReader br = new BinaryReader(fileStream);
					fileStream.Position = dcfh.ConfigStart;
					byte[] configBuffer = br.ReadBytes((int)(fileStream.Length - dcfh.ConfigStart));
					fileStream.Close();

					Stream ms = new AdsStream(configBuffer);
					StreamReader msReader = new StreamReader(ms);
					ms.Position = 0;

                    // ContainsData is set before the configuration is applied,
                    // SetScopeFromSerialized sets it again through isDataFile, and it is set once
                    // more before the data is loaded from the same path.
                    this.operating.ContainsData = true;
                    ScopeViewSerializable serializedScope = new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(ms));
                    this.SetScopeFromSerialized(serializedScope, true);
					this.Title = fileTitle;
					System.Windows.Forms.Application.DoEvents();
					ms.Close();
					this.operating.ContainsData = true;					
                    this.operating.LoadData(filePath);
				}
				else if(string.Equals(file.Extension, ScopeProjectFileExtention, StringComparison.CurrentCultureIgnoreCase)) {

                    // A project file may hold either XML or a binary header plus data. The first
                    // line decides which, and the base stream is rewound before either reader uses
                    // it.
                    string firstLine = reader.ReadLine();
					//Logfile is xml
					reader.BaseStream.Position = 0;
					if(firstLine.StartsWith("<?xml")) {
                        this.IsLoadingConfig = true;
						ScopeViewSerializable serializedScope = new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(fileStream));
						this.SetScopeFromSerialized(serializedScope);
						this.operating.ContainsData = false; 
						fileStream.Close();
					}
					// or logfile is binary
					else {
						// read config from file header
						DataConfigFileHeader dcfh = new DataConfigFileHeader(fileStream);
						BinaryReader br = new BinaryReader(fileStream);
						fileStream.Position = dcfh.ConfigStart;
						// Binary project files read exactly ConfigSize bytes from ConfigStart,
						// while .svd files read to the end of the file.
						byte[] configBuffer = br.ReadBytes((int)dcfh.ConfigSize);
						fileStream.Close();
						Stream ms = new AdsStream(configBuffer);
						StreamReader msReader = new StreamReader(ms);
						ms.Position = 0;

						ScopeViewSerializable serializedScope = new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(ms));
						this.SetScopeFromSerialized(serializedScope, true);						
						this.Title = fileTitle;
						System.Windows.Forms.Application.DoEvents();
						ms.Close();
						this.operating.ContainsData = true;
                        this.operating.LoadData(filePath);
                    }
                }
				else {
					// Any other extension throws FileLoadException after closing the stream, and
					// nothing is applied.
					fileStream.Close();
					fileStream.Dispose();
					throw new System.IO.FileLoadException(Resources.Exception_Message_LoadDataFile_FileTypeInvalid, filePath);
				}
				// The file name is recorded only after a successful load of a known file type.
				operating.FileName = filePath;
			}
			finally {
				// The loading flag and the static serializer subscription are always reset, and
				// the stream is always closed, even when reading fails.
				isLoadingConfig = false;
                ScopeXmlSerializer.MessageEvent -= new EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
                if(fileStream != null) {
					fileStream.Close();
					fileStream.Dispose();
				}
			}
			// Only a load that completes without an exception clears the unsaved-changes flag.
			this.UnsafedChanges = false;
		}

        /// <summary>
        /// Loads optional unit definitions from UnitDictionarySettings.xml in the user's
        /// application data folder. A missing file is silently skipped, and a file that cannot be
        /// parsed throws to the caller.
        /// </summary>
        internal void DeserializeUnitSettings() {            
            StreamReader sw = null;
            string path = PlugInFramework.SingletonPlugIn<ApplicationInfoService>.Instance.UserAppDataPath;
            path = Path.Combine(path, "UnitDictionarySettings.xml");
            try {
                FileInfo file = new FileInfo(path);
                if (!file.Exists) {                    
                    return;
                }
                sw = new StreamReader(file.Open(FileMode.Open, FileAccess.Read, FileShare.Read));
                UnitDictionary.Instance.Deserialize(sw);
            }
            finally {
                if (sw != null) {
                    sw.Close();
                }
            }
        }


        /// <summary>
        /// Loads a ScopeViewControl instance from an given xml 
        /// <param name="document">The xml document as string</param>
        /// </summary>
		public void LoadScopeConfigFromString(string document)
		{
			// The same checks as a file load apply: a license check first, and an empty control
			// required. Title, FileName and UnsafedChanges are left alone.
			this.ValidateContolIntegration();
			if(this.charts != null && this.charts.Count > 0)
				throw new ScopeNotEmptyException();

			try {
				// MessageEvent is static on ScopeXmlSerializer, so this control subscribes only
				// for the length of one read or write and unsubscribes in finally.
				ScopeXmlSerializer.MessageEvent += new EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
				ScopeViewSerializable serializedScope = new ScopeViewSerializable(ScopeXmlSerializer.ReadScopeFromString(document));
				this.SetScopeFromSerialized(serializedScope);
				this.operating.ContainsData = false;
			}	
			finally {
				ScopeXmlSerializer.MessageEvent -= new EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
			}
			
		}


		/// <summary>
		/// Loads the current scope as an xml string
		/// </summary>
		/// <returns>The xml as string</returns>
		public string SaveScopeConfigToString()
		{
			// The live control is serialized, so trigger release infos stay in the string. Unsaved
			// changes are not reset.
			this.ValidateContolIntegration();
			
			try {
				ScopeXmlSerializer.MessageEvent += new System.EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
			
				// Channels get consecutive identifiers from 1, as in SaveScopeConfig, so
				// references inside the XML line up.
				int channelcount = 1; // Counts all channels and set a unique identification number.
				foreach(ScopeViewControlChannel channel in this.Channels){
					channel.IdentHandle = channelcount;
					channelcount++;
				}

				return ScopeXmlSerializer.WriteScopeToString(this);
			}
			finally {
				ScopeXmlSerializer.MessageEvent -= new System.EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
			}			
		}

		internal void SerializeScopeLocalCopy(Stream stream)
		{	// hidden method only for plugin ScopeWindow local copy creation
			// Writes the live control to the caller's stream without a license check and leaves
			// the stream open.
			try {
				ScopeXmlSerializer.MessageEvent += new System.EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);

				int channelcount = 1; // Counts all channels and set a unique identification number.
				foreach(ScopeViewControlChannel channel in this.Channels){
					channel.IdentHandle = channelcount;
					channelcount++;
				}

				ScopeXmlSerializer.WriteScope(this, stream);

			}
			finally {
				ScopeXmlSerializer.MessageEvent -= new System.EventHandler<MessageEventArgs>(this.ScopeXmlSerializer_MessageEvent);
			}			
		}
        void ScopeXmlSerializer_MessageEvent(object sender, TwinCAT.Scope2.Communications.MessageEventArgs e)
        {
            try
            {
                // Serializer messages are passed to the matching handler, and errors are wrapped
                // in an ApplicationException.
                switch (e.InfoType)
                {
                    case TwinCAT.Scope2.Communications.MessageEventArgs.MessageType.Message: Informationhandler(e.InfoText); break;
                    case TwinCAT.Scope2.Communications.MessageEventArgs.MessageType.Warning: Warninghandler(e.InfoText); break;
                    case TwinCAT.Scope2.Communications.MessageEventArgs.MessageType.Error: Errorhandler(new ApplicationException(e.InfoText), ErrorType.Error); break;
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex, ErrorType.Error);
            }
        
        }
  


		/// <summary>
		/// Sets the ScopeViewControl instance from serialized values.
		/// </summary>
		/// <param name="serializedScope">The serialized ScopeViewControl instance</param>
		/// <param name="isDataFile">Is this Instance a file for data dispay?</param>
		internal void SetScopeFromSerialized(IScopeView serializedScope, bool isDataFile = false)
		{
			// generate instances
			this.Title= serializedScope.Title;
			// Scalar settings are copied first. Each setter marks the scope as changed, which the
			// load methods clear again at the end.
			this.Version = serializedScope.Version;
			this.SortPriority = serializedScope.SortPriority;
			this.ViewDetailLevel = serializedScope.ViewDetailLevel;

			// The control's current graphic library is written into the serialized operating
			// settings before they are wrapped, so the stored library never replaces the one
			// already in use.
			serializedScope.Operating.UseGraphic = operating.UseGraphic;
			((IScopeView)this).Operating = serializedScope.Operating;
			// ContainsData and the parent link are set after the assignment, because the Operating
			// setter wraps the incoming settings in a new Operating instance.
			this.operating.ContainsData = isDataFile;
			this.operating.ParentScope = this;
			
			// The IScopeView.Charts assignment that follows rebuilds the chart list through
			// NewChart for each serialized chart.
			this.IsWizardTemplate = serializedScope.IsWizardTemplate;

			((IScopeView)this).Charts = serializedScope.Charts;
			// Every loaded channel's source, transformation and user units are added to the unit
			// dictionaries when their base unit is missing. A user unit named "None" is skipped.
			// XY charts also register the X units, without the "None" test.
			foreach ( ScopeViewControlChart chart in this.charts ) {
				chart.ParentScope = this;
                foreach (ScopeViewControlYAxis axis in chart.Axes) {
                    foreach (ScopeViewControlChannel channel in axis.Channels) {
                        if (!UnitDictionary.Instance.SourceDict.ContainsKey(channel.Style.ResultingUnit.Unit.BaseUnit)) {
                            UnitDictionary.Instance.SourceDict.Add(channel.Style.ResultingUnit.Unit);
                        }
                        if (!UnitDictionary.Instance.TransDict.ContainsKey(channel.Style.ResultingUnit.Transformation.BaseUnit)) {
                            UnitDictionary.Instance.TransDict.Add(channel.Style.ResultingUnit.Transformation);
                        }
                        if (!UnitDictionary.Instance.UserDict.ContainsKey(channel.Style.ResultingUnit.UserUnit.BaseUnit) && 
                            !channel.Style.ResultingUnit.UserUnit.Name.Equals("None")) {
                            UnitDictionary.Instance.UserDict.Add(channel.Style.ResultingUnit.UserUnit);
                        }
                        if (chart.ChartType.Equals(scopeDisplayModes.XY)) {
                            if (!UnitDictionary.Instance.SourceDict.ContainsKey(channel.Style.XResultingUnit.Unit.BaseUnit)) {
                                UnitDictionary.Instance.SourceDict.Add(channel.Style.XResultingUnit.Unit);
                            }
                            if (!UnitDictionary.Instance.TransDict.ContainsKey(channel.Style.XResultingUnit.Transformation.BaseUnit)) {
                                UnitDictionary.Instance.TransDict.Add(channel.Style.XResultingUnit.Transformation);
                            }
                            if (!UnitDictionary.Instance.UserDict.ContainsKey(channel.Style.XResultingUnit.UserUnit.BaseUnit)) {
                                UnitDictionary.Instance.UserDict.Add(channel.Style.XResultingUnit.UserUnit);
                            }
                        }
                    }
                }
			}
			((IScopeView)this).TriggerModule = serializedScope.TriggerModule;
			// The trigger module setter wraps the serialized module in a new TriggerModule, so its
			// parent is set afterwards.
			triggerModule.ParentScope = this;
            
			// restore layout
			if(serializedScope.LayoutString != null && serializedScope.LayoutString != string.Empty) {
				// A stored layout that lacks any chart's Guid, for example after a duplicate Guid
				// was replaced, is swapped for the manager's current layout before it is applied.
				try {
                     // check, if the guid's of the charts are the same. If not, we have to refresh the layout string
                    foreach (ScopeViewControlChart chart in charts) {
                        if(!serializedScope.LayoutString.Contains(chart.GUID.ToString())) {
                            serializedScope.LayoutString = sandDockManager.GetLayout();
                            break;
                        }
                    }                    
                    layoutString = serializedScope.LayoutString;
					sandDockManager.SetLayout(LayoutString);
				}
				catch(Exception e) {
					// Layout errors are only traced, so a damaged layout string never stops a
					// configuration from loading.
					ScopeControlModule.ScopeControlTrace.TraceError("Error in ScopeControl.SetScopeFromSerialized: {0}", e.ToString());
				}
			}
			// A configuration with target connection ids leaves the control in DETACHED and not in
			// the client's state.
			if(this.operating.TargetConnectionIds.Count > 0)
				State = ScopeViewControlStates.DETACHED;
		}

		/// <summary>
		/// Sets the tab click backcolor *AFTER* load of config
		/// </summary>
		public void SetTabBackgroundColor(Color backgroundColor)
		{
			((WhidbeyRenderer)this.sandDockManager.Renderer).DocumentStripBackgroundColor2 = backgroundColor;
			((WhidbeyRenderer)this.sandDockManager.Renderer).DocumentStripBackgroundColor1 = backgroundColor;
		}


		/// <summary>
		/// Stores the chart layout into a string in order to re-generate it later.
		/// Needed before Docking-Window is disposed.
		/// </summary>
		public void StoreChartLayout() {
            // Copies the dock layout so it can be applied again later by RestoreChartLayout or the
            // LayoutString setter.
            layoutString = sandDockManager.GetLayout();
		}


		/// <summary>
		/// Re-entrancy guard for RestoreChartLayout, because applying a layout can raise dock
		/// events that lead back into it.
		/// </summary>
		bool isLayoutChanging;

		/// <summary>
		/// Restores the layout of the charts after disposure of the control.
		/// "RestoreChartLayout()" has to be called manually after the charts are reparented
		/// to find correct layout.
		/// </summary>
		internal void RestoreChartLayout() {
			if(!this.isLayoutChanging) {
				try {
					this.isLayoutChanging = true;
					// The layout is set and then loaded, and errors are reported through
					// Errorhandler and not thrown.
					this.sandDockManager.SetLayout(this.layoutString);
					this.sandDockManager.LoadLayout();
				}
				catch(Exception e) {
					this.Errorhandler(e, ErrorType.Error);
				}
				finally {
					this.isLayoutChanging = false;
				}
			}
		}


		/// <summary>
		/// Deselect all active controls (so no events are fired.
		/// </summary>
		public void Deselect() {
			try {
				foreach(ScopeViewControlChart chart in charts)	{
					// Each chart is deselected in turn, and the first exception stops the loop and
					// is reported.
					chart.Deselect();
				}
			}
			catch(Exception e) {
				Errorhandler(e, ErrorType.Error);
			}
		}


        /// <summary>
        /// Checks whether more than one channel of this scope reads the .iot file
        /// of the given acquisition.
        /// </summary>
		/// <param name="changedAcquisition">The acquisition whose .iot file is looked for</param>
        public bool ScopeHasChannelsWithTheSameFilePath(Acquisition changedAcquisition) {
			// Counts Y acquisitions and, in XY charts, X acquisitions that read the same .iot
			// file, and reports true for two or more. A single XY channel reading the file on both
			// axes already counts 2 and returns true.
			int counter = 0;
            foreach (ScopeViewControlChart chart in charts) {
				foreach (ScopeViewControlYAxis axis in chart.Axes) {
					foreach (ScopeViewControlChannel channel in axis.Channels) {
                        if (channel.Acquisition.IotFilePath.Equals(changedAcquisition.IotFilePath))
                            counter++;
                        // In an XY chart, every channel is cast to ScopeViewControlXYChannel to
                        // reach its X acquisition.
                        if (chart.ChartType == scopeDisplayModes.XY && 
							((ScopeViewControlXYChannel)channel).XAcquisition.IotFilePath.Equals(changedAcquisition.IotFilePath))
                            counter++;
					}
				}
			}
            if (counter > 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks whether more than one channel of this scope reads the MQTT topic
        /// and host of the given acquisition.
        /// </summary>
        /// <param name="changedAcquisition">The acquisition whose topic is looked for</param>
        public bool ScopeHasChannelsWithTheSameTopic(Acquisition changedAcquisition) {
            // Same counting as the .iot check, but a match needs both the MQTT topic and the host
            // to be equal.
            int counter = 0;
            foreach (ScopeViewControlChart chart in charts) {
                foreach (ScopeViewControlYAxis axis in chart.Axes) {
                    foreach (ScopeViewControlChannel channel in axis.Channels) {
                        if (channel.Acquisition.MqttTopic.Equals(changedAcquisition.MqttTopic) &&
                                channel.Acquisition.MqttHost.Equals(changedAcquisition.MqttHost))
                            counter++;
                        if (chart.ChartType == scopeDisplayModes.XY && 
							((ScopeViewControlXYChannel)channel).XAcquisition.MqttTopic.Equals(changedAcquisition.MqttTopic) &&
                                ((ScopeViewControlXYChannel)channel).XAcquisition.MqttHost.Equals(changedAcquisition.MqttHost))
                            counter++;
                    }
                }
            }
            if (counter > 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Matches need the same database id and table, and the acquisition must be historical. Two
        /// or more matches return true.
        /// </summary>
        public bool ScopeHasChannelsWithTheSameDataBaseId(Acquisition changedAcquisition) {
            int counter = 0;
            foreach (ScopeViewControlChart chart in charts) {
                foreach (ScopeViewControlYAxis axis in chart.Axes) {
                    foreach (ScopeViewControlChannel channel in axis.Channels) {
                        if (channel.Acquisition.DbId.Equals(changedAcquisition.DbId) &&
                                channel.Acquisition.DbTable.Equals(changedAcquisition.DbTable) &&
                                channel.Acquisition.IsHistorical)
                            counter++;
                        if (chart.ChartType == scopeDisplayModes.XY && 
							((ScopeViewControlXYChannel)channel).XAcquisition.DbId.Equals(changedAcquisition.DbId) &&
                                ((ScopeViewControlXYChannel)channel).XAcquisition.DbTable.Equals(changedAcquisition.DbTable) &&
                                ((ScopeViewControlXYChannel)channel).XAcquisition.IsHistorical)
                            counter++;
                    }
                }
            }
            if (counter > 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Sets the time range of the chart's framework and visible range.
        /// The time range must be distributed over all channels of the same .iot file,
        /// because all channels of the same file must have the same range.
        /// </summary>
		/// <param name="records">The time range of the records of the given .iot file</param>
		/// <param name="changedAcquisition">The acquisition whose .iot file was changed</param>
		public void SetTimeRangeForAllChannelsIotFile(List<RecordTimeRange> records, Acquisition changedAcquisition) {
			// Every acquisition, Y or X, that reads the same .iot file is given the same records
			// list reference, so all of them show the same time range.
			foreach (ScopeViewControlChart chart in charts) {
				foreach (ScopeViewControlYAxis axis in chart.Axes) {
					foreach (ScopeViewControlChannel channel in axis.Channels) {
						if (channel.Acquisition.IotFilePath.Equals(changedAcquisition.IotFilePath)) {
							channel.Acquisition.IotFileRecords = records;
                        }
						if (chart.ChartType == scopeDisplayModes.XY && 
							((ScopeViewControlXYChannel)channel).XAcquisition.IotFilePath.Equals(changedAcquisition.IotFilePath)) {
							((ScopeViewControlXYChannel)channel).XAcquisition.IotFileRecords = records;
                        }
					}
				}
			}
		}

        /// <summary>
        /// Sets the time range of the chart's framework and visible range.
        /// The time range must be distributed over all channels of the same .mqtt topic,
        /// because all channels of the same file must have the same range.
        /// </summary>
        /// <param name="records">The time range of the records of the given topic</param>
        /// <param name="changedAcquisition">The acquisition whose topic was changed</param>
		public void SetTimeRangeForAllChannelsMqtt(List<RecordTimeRange> records, Acquisition changedAcquisition) {
			// Shares the records across every acquisition with the same MQTT topic and host, on
			// both the Y and the X side.
			foreach (ScopeViewControlChart chart in charts) {
				foreach (ScopeViewControlYAxis axis in chart.Axes) {
					foreach (ScopeViewControlChannel channel in axis.Channels) {
						if (channel.Acquisition.MqttTopic.Equals(changedAcquisition.MqttTopic) &&
                                channel.Acquisition.MqttHost.Equals(changedAcquisition.MqttHost)){
                            channel.Acquisition.MqttRecords = records;
                        }
						if (chart.ChartType == scopeDisplayModes.XY && 
							((ScopeViewControlXYChannel)channel).XAcquisition.MqttTopic.Equals(changedAcquisition.MqttTopic) &&
                                ((ScopeViewControlXYChannel)channel).XAcquisition.MqttHost.Equals(changedAcquisition.MqttHost)) {
							((ScopeViewControlXYChannel)channel).XAcquisition.MqttRecords = records;
                        }
					}
				}
			}
		}

        /// <summary>
        /// Shares the records across acquisitions with the same database id and table. Unlike the
        /// counting method, this does not require the acquisition to be historical.
        /// </summary>
        public void SetTimeRangeForAllChannelsDb(List<RecordTimeRange> records, Acquisition changedAcquisition) {
            foreach (ScopeViewControlChart chart in charts) {
                foreach (ScopeViewControlYAxis axis in chart.Axes) {
                    foreach (ScopeViewControlChannel channel in axis.Channels) {
                        if (channel.Acquisition.DbId.Equals(changedAcquisition.DbId) &&
                                channel.Acquisition.DbTable.Equals(changedAcquisition.DbTable)) {
                            channel.Acquisition.DbRecords = records;
                        }
                        if (chart.ChartType == scopeDisplayModes.XY) {
                            if (((ScopeViewControlXYChannel)channel).XAcquisition.DbId.Equals(changedAcquisition.DbId) &&
                                    ((ScopeViewControlXYChannel)channel).XAcquisition.DbTable.Equals(changedAcquisition.DbTable)) {
                                ((ScopeViewControlXYChannel)channel).XAcquisition.DbRecords = records;
                            }
                        }
                    }
                }
            }
        }

        #endregion public methods

		#region event handlers

		/// <summary>
		/// Handler for ScopeClient-Errors
		/// </summary>
		private void ScopeClient_ScopeClientError(object sender, ClientErrorEventArgs e) {
			// Sorts client errors by kind: internal errors become errors, external errors
			// warnings, and operational errors information. Each is marked handled for the client.
			// Other error types are left unhandled.
			switch(e.ErrorType) {
				case TwinCAT.Scope2.Communications.ErrorType.InternalErrors:
					this.Errorhandler(e.Exception, ErrorType.Error);
					e.Handled = true;
					break;
				case TwinCAT.Scope2.Communications.ErrorType.ExternalErrors:
					this.Warninghandler(e.Exception.Message);
					e.Handled = true;
					break;
				case TwinCAT.Scope2.Communications.ErrorType.OperationalErrors:
					this.Informationhandler(e.Exception.Message);
					e.Handled = true;
					break;
			}
		}

		#region Scope Error handling



		/// <summary>
		/// Raised when an ScopeError has to be shown
		/// </summary>
		public event System.EventHandler<ScopeErrorEventArgs> ScopeError;
		/// <summary>
		/// Handler for ScopeErrors
		/// </summary>
		/// <param name="err">The exception to report</param>
		/// <param name="type">The kind of the message</param>
		internal void Errorhandler(System.Exception err, ErrorType type = ErrorType.Error) {
			// Every error is traced first. If a ScopeError listener sets Handled, no dialog
			// appears. Otherwise a message box captioned "Error: " plus the title is posted,
			// unless messages are suppressed.
			string title = Title;
            ScopeControlModule.ScopeControlTrace.TraceError("Error in ScopeControl ({0}): {1}", title, err.ToString());
			if (ScopeError != null) {
				ScopeErrorEventArgs e = new ScopeErrorEventArgs(err, type);
				ScopeError(this, e);
				if(e.Handled) {
					return;
				}
			}
			this.InvokeMessage(this, err.Message, "Error: " + title, MessageBoxButtons.OK, MessageBoxIcon.Error);

		}

		/// <summary>
		/// Handles a warning message
		/// </summary>
		/// <param name="Message">The message</param>
		internal void Warninghandler(String Message) {
			// Warnings are traced and raised through ScopeError wrapped in an Exception. This
			// handler shows no dialog, whether or not a listener handles the event.
			string title = Title;
			ScopeControlModule.ScopeControlTrace.TraceWarning(Message);
			
			if (ScopeError != null) {
				System.Exception ex = new System.Exception(Message);
				ScopeErrorEventArgs e = new ScopeErrorEventArgs(ex, ErrorType.Warning);
				ScopeError(this, e);
				if(e.Handled) {
					return;
				}
			}


		}

		/// <summary>
		/// Handles an informational message
		/// </summary>
		/// <param name="Message">The message</param>
		internal void Informationhandler(String Message) {
			// Information is traced and raised through ScopeError as ErrorType.Information, and no
			// dialog is ever shown.
			string title = Title;
			ScopeControlModule.ScopeControlTrace.TraceInformation(Message);
			
			if (ScopeError != null) {
				System.Exception ex = new System.Exception(Message);
				ScopeErrorEventArgs e = new ScopeErrorEventArgs(ex, ErrorType.Information);
				ScopeError(this, e);
				if(e.Handled) {
					return;
				}
			}
		}


		#endregion Scope Error handling

		#region Scope State handling

		private delegate void StatechangedDelegate(ScopeClientStates reqState, object releaser);

		/// <summary>
		/// internal delegate
		/// </summary>
		/// <param name="reqState">The requested client state</param>
		/// <param name="releaser">The releaser of the state change</param>
		private void DoStateChange(ScopeClientStates reqState, object releaser) {
			// Turns a client state into a control state. Some states also act: INVALID replaces
			// the client, CONFIG clears the displays, RECORD starts displays, and AUTOSTOP may
			// auto-save, restart or scroll the charts.
			ScopeControlModule.ScopeControlTrace.TraceVerbose("Scope control state changes from '{0}' to '{1}'", this.state, reqState);
			switch(reqState) {
				case ScopeClientStates.INVALID:
					this.State = ScopeViewControlStates.INVALID;
					// The client is replaced after the control becomes INVALID. SetScopeClient
					// then calls DoStateChange again with the new client's starting state.
					this.SetScopeClient();
					break;
				case ScopeClientStates.CONFIG:
                    // Display clearing errors are only traced, so the control still reaches CONFIG
                    // and redraws.
                    try {
                        foreach(ScopeViewControlChart cChart in charts) {
                            cChart.ClearDisplay();
                        }
                    }
                    catch (Exception e) {
                        ScopeControlModule.ScopeControlTrace.TraceError("Error in DoStateChange( reqState=Config): {0}!", e.ToString());
                    }
					this.State = ScopeViewControlStates.CONFIG;
					this.Refresh();
					break;
				case ScopeClientStates.CONNECTED:
					this.State = ScopeViewControlStates.CONNECTED;
					break;
				case ScopeClientStates.RUNNING:
					this.State = ScopeViewControlStates.RUNNING;
					break;
				case ScopeClientStates.RECORD:
					this.State = ScopeViewControlStates.RECORD;
					bool chartOptActive = false;
					// Displays start only for charts with AutoStartOnRecord, and the loop stops at
					// the first chart that reports an active optimized display. Later charts are
					// then not started here.
					foreach(ScopeViewControlChart chart in this.charts) {
						if(chart.Style.AutoStartOnRecord)
							chart.ChartOperating.TryStartDisplay(out chartOptActive);
						if(chartOptActive)
							break;
					}
					break;
				case ScopeClientStates.AUTOSTOP:
                    // Both flags read the control state from before this change. Reconnect applies
                    // after RECORD, AUTOSTOP or server trigger stop, and a restart also needs
                    // RestartRecord and a stop state.
                    bool shouldreconnect = (this.state == ScopeViewControlStates.RECORD || this.state == ScopeViewControlStates.AUTOSTOP || this.state == ScopeViewControlStates.SERVERTRIGGERSTOP);
                    bool shouldrerecord = this.operating.RestartRecord && (this.state == ScopeViewControlStates.AUTOSTOP || this.state == ScopeViewControlStates.SERVERTRIGGERSTOP);
                    if (this.operating.ScopeStopAutoSave.UseAutoSave) {
                        if (shouldrerecord) {
                            // Before a restart the control detaches from the client's state
                            // events, so state changes during saving are not processed.
                            this.RemoveScopeStateChangedEvent();// force the ScopeView not proceed any changes during saving data
							this.Operating.AutoSaveData(this.ScopeClient);
						}
                        else// if not rerecoding then the scopeclient stays invalid until saving has ended (see scopeClient.DisposeToDisk), so it is possible to watch the saving progress on tce3 scope
							this.Operating.AutoSaveData(this.ScopeClient);
                    }

					// update state
					this.State = ScopeViewControlStates.REPLY;
                   
                    // restart record if needed
					if(shouldrerecord) {
						// A restart disconnects and starts a new record at once, after the state
						// has been set to REPLY.
						this.operating.DisConnect(true);
						this.operating.StartRecord(true);
					}
					else {
						if (shouldreconnect) {
							// Without a restart, each chart not in overwrite mode scrolls to its
							// last full window. With EndTime 9000 and width 1000 it goes to 8000,
							// and a visible overview goes back to the record start.
							foreach (ScopeViewControlChart chart in this.charts) {
								if (!chart.Style.DisplayOverwriteMode) {
									chart.ChartOperating.Goto(chart.DisplayGroup.EndTime - chart.ChartOperating.DisplayWidth);
								}
								if (chart.DisplayGroupOverview != null && chart.ChartControlOverview.Visible) {
									chart.DisplayGroupOverview.Goto(this.operating.StatusTimes.StartRecord);
								}
							}
						}
					}
					
					break;
				case ScopeClientStates.REPLY:
					// A client REPLY puts the control in AUTOSTOP, while a client AUTOSTOP ends
					// with the control in REPLY, so the two states are reversed between client and
					// control.
					this.Invalidate();
					this.State = ScopeViewControlStates.AUTOSTOP;
					break;
				case ScopeClientStates.ROUTERSTOP: // no longer supported
					this.State = ScopeViewControlStates.ROUTERSTOP;
					break;
				case ScopeClientStates.SERVERROUTERSTOP: // no longer supported
					this.State = ScopeViewControlStates.SERVERROUTERSTOP;
					break;
				case ScopeClientStates.SERVERRESET:
					// In CONFIG a server reset only disconnects. Otherwise the displays are
					// cleared and the state passes through SERVERRESET to CONFIG, raising two
					// ScopeStateChanged events.
					if(this.state == ScopeViewControlStates.CONFIG) {
						this.operating.DisConnect(false);
					}
					else {
                        try {
                            foreach(ScopeViewControlChart cChart in charts) {
                                cChart.ClearDisplay();
                            }
                        }
                        catch (Exception e) {
                            ScopeControlModule.ScopeControlTrace.TraceError("Error in ScopeControl.DoStateChange( reqState=Serverreset): {0}!", e.ToString());
                        }
						this.State = ScopeViewControlStates.SERVERRESET;
						if(releaser == null)
							releaser = "";

						this.State = ScopeViewControlStates.CONFIG;
					}
					break;
                case ScopeClientStates.SERVERTRIGGERSTOP:
                    this.State = ScopeViewControlStates.SERVERTRIGGERSTOP;
					break;
                case ScopeClientStates.OVERLOADSTOP:
                    this.State = ScopeViewControlStates.OVERLOADSTOP;
                    break;
                case ScopeClientStates.UNEXPECTEDSTOP:
                    this.State = ScopeViewControlStates.UNEXPECTEDSTOP;
                    break;
                case ScopeClientStates.TRIGGEROVERLOAD:
                    // A trigger overload is only reported as an error, and the control state is
                    // left as it is.
                    Errorhandler(new ApplicationException("To much Triggerevents in queue. Scope was stopped."), ErrorType.Error);					
                    break;
			}
		}

		/// <summary>
		/// Handler for Statechanges
		/// </summary>
		void OnClientStateChanged(object sender, StateEventArgs e) {
			try {
				// Events from earlier clients are dropped. SetScopeClient can replace a client
				// that is still saving without detaching its state events.
				if(sender != this.ScopeClient) {
					return;
				}
				// Repeated REPLY and AUTOSTOP notifications from the client are ignored, so
				// displays are not cleared and auto-save does not run twice.
				if(e.OldState == ScopeClientStates.REPLY && e.NewState == ScopeClientStates.REPLY) {
					// Do nothing because data retrieval causes SVALID
					return;
				}
				if (e.OldState == ScopeClientStates.AUTOSTOP && e.NewState == ScopeClientStates.AUTOSTOP) {
					return;
				}
				// After AUTOSTOP handling the control sits in REPLY, and a further client AUTOSTOP
				// must not start saving or restarting again.
				if(this.State == ScopeViewControlStates.REPLY && e.NewState == ScopeClientStates.AUTOSTOP) {
					return;
				}
				// Calls from worker threads are serialized by the mutex, and Invoke then runs
				// DoStateChange on the UI thread. The mutex is released in finally so an exception
				// cannot leave it held.
				if(this.InvokeRequired) {
                    stateChanging.WaitOne();
                    try {
                        this.Invoke((MethodInvoker)delegate() { DoStateChange(e.NewState, e.Releaser); });
                    }
                    finally {
                        stateChanging.ReleaseMutex();
                    }
                }
				else {
					DoStateChange(e.NewState, e.Releaser);
				}
			}
			catch(Exception ex) {
				ScopeControlModule.ScopeControlTrace.TraceError("Error in ScopeControl.OnCientStateChanged: {0}", ex.ToString());
				// Errors are traced and thrown again to the client that raised the event.
				throw ex;
			}
		}
		#endregion Scope State handling


		private void scopeClient_ScopeTimesChanged(object sender, StatusTimesEventArgs e) {
			try {
				// A new ScopeStatusTimes replaces the old one on every notification. Drag and drop
				// and AUTOSTOP scrolling read its record start and end.
				this.operating.StatusTimes = new ScopeStatusTimes(e.RunStartTime, e.RecordStartTime, e.EndTime);
			}
			catch(Exception ex) {
				ScopeControlModule.ScopeControlTrace.TraceError("Error in ScopeControl.scopeClient_ScopeTimesChanged: {0}", ex.ToString());
				throw ex;
			}
		}


		/// <summary>
		/// Handlers for SandDockManager: Set the current chart if needed (SPE -> ChannelAssignmentTool)
		/// </summary>
		void OnActiveTabbedDocumentChanged(object sender, EventArgs e) {
			try {
				// Tab changes while the control is being disposed are ignored, since charts and
				// the dock manager are being torn down.
				if(this.Disposing)
					return;
                // The active chart is found by matching its Guid with the active tabbed document's
                // Guid, and -1 means no chart matched.
                int selChart = this.charts.FindIndex(delegate(ScopeViewControlChart chart) {
                    return (this.sandDockManager != null && this.sandDockManager.ActiveTabbedDocument != null)
                        ? chart.GUID == this.sandDockManager.ActiveTabbedDocument.Guid
                        : false;
                });
				if(selChart != -1) {
					if(ActiveChartChanged != null)
						ActiveChartChanged(this, new ActiveChartChangedEventArgs(selChart, this.charts[selChart]));
				}

				// set visible
				foreach(ScopeViewControlChart chart in this.charts) {
					// Each chart's control follows the visibility of its dock control, so hidden
					// tabs do not keep visible chart controls.
					TD.SandDock.DockControl dockControl = this.sandDockManager.FindControl(chart.GUID);
					if(dockControl != null) {
						chart.ChartControl.Visible = dockControl.Visible;
						chart.ChartControl.Show();
					}
				}
				if (this.sandDockManager.ActiveTabbedDocument != null) {
					this.sandDockManager.ActiveTabbedDocument.Show();
				}

				// Deselecting after a tab switch stops the charts from firing selection-driven
				// events.
				this.Deselect();
			}
			catch(Exception ex) {
				ScopeControlModule.ScopeControlTrace.TraceError("Error in ScopeControl.OnActiveTabbedDocumentChanged: {0}", ex.ToString());
				throw ex;
			}
		}


		#endregion event handlers

		#endregion Eigenschaften

		#region private/internal methodes

		//*******************************************************************************
		// 
		// MEMBERS
		//
		//*******************************************************************************

		//*******************************************************************************
		// 
		// SONSTIGES
		//
		//*******************************************************************************

		




		/// <summary>
		/// Destructor
		/// </summary>
		private void OnDisposing() {
			// Charts are deleted first, which disconnects the scope if needed. The client,
			// Operating and the dock renderer are disposed next, and finally the flat channel
			// lists are emptied and set to null.
			this.DeleteAll();
			if(this.ScopeClient != null)
				this.ScopeClient.Dispose();
			if(operating != null) {
				operating.Dispose();
			}
            if (this.sandDockManager != null && this.sandDockManager.Renderer != null) {
                this.sandDockManager.Renderer.Dispose();
            }
			if(this.connectedChannels != null){
				this.connectedChannels.Clear();
				this.connectedChannels = null;
			}
            if (this.enabledChannels != null) {
                this.enabledChannels.Clear();
                this.enabledChannels = null;
            }
        }

		#endregion private/internal methodes



		#region implemetation of IScopeView

		//*******************************************************************************
		// 
		// Implementation of IScopeView - Interface for Scope-Serialization
		//
		//*******************************************************************************


		/// <summary>
		/// List of serialized charts
		/// (getter creates a new ScopeViewControlChart instance)
		/// </summary>
        List<IScopeChart> IScopeView.Charts {
			get {
				// The getter builds a new list on every call, so callers cannot change the chart
				// collection through it.
				List<IScopeChart> ret = new List<IScopeChart>();
				foreach(ScopeViewControlChart chart in this.charts) {
					ret.Add(chart);
				}
				return ret;
			}
			set {
				// The setter drops the old list without deleting or disposing its charts. It
				// subscribes the new list and then rebuilds each chart through NewChart, which
				// keeps Guids unique.
				this.charts = new EventList<ScopeViewControlChart>();
                charts.ContentChanged += new EventHandler<EventList<ScopeViewControlChart>.TCollection_Changed_EventArgs<ScopeViewControlChart>>(charts_ContentChanged);
				foreach(IScopeChart ichart in value) {
					this.NewChart(ichart);
				}
			}
		}


		/// <summary>
		/// Just passes the title through
		/// </summary>
		string IScopeView.Title {
            get { return this.Title; }
			set { this.Title = value; }
		}

		/// <summary>
		/// Wraps the Operating class into serializable one
		/// </summary>
		IScopeOperating IScopeView.Operating {
			get {
                return this.operating;
			}
			set {
                // Incoming settings are wrapped in a new Operating instance, and the property
                // setter raises OperatingChanged.
                this.Operating = new ScopeViewControlLib.Operating(value);
			}
		}


		/// <summary>
		/// Just passes the version throgh
		/// </summary>
		string IScopeView.Version {
			get { return this.Version; }
			set { this.Version = value; }
		}

		/// <summary>
		/// Wraps the TriggerModule class into serializable one
		/// </summary>
		ITriggerModule IScopeView.TriggerModule {
            get { return this.triggerModule; }
			// Incoming trigger settings are likewise wrapped in a new TriggerModule through the
			// property setter.
			set { this.TriggerModule = new TriggerModule(value); }
		}

		bool IScopeView.IsWizardTemplate {
            get { return this.IsWizardTemplate; }
            set { this.IsWizardTemplate = value; }
		}



		#endregion implemetation of IScopeView


		#region IScopeStyled interface implementation

		object IScopeStyled.Tag {
			get {
				// Passes straight through to the control's own Tag.
				return this.Tag;
			}
			set {
				this.Tag = value;
			}
		}

		#endregion IScopeStyled interface implementation


		#region Parent references (for quickly using the method without return)

		#endregion Parent references (for quickly using the method without return)
		/// <summary>
		/// Returns the title of the scope as string representation
		/// </summary>
		/// <returns>The title as string</returns>
		public override string ToString() {
			// Returns the title field, so the text shown in lists follows renames at once.
			return this.title;
		}

        protected override void OnHandleCreated(EventArgs e) {
            // License and integration checks are skipped in the designer. At run time a failing
            // check is traced and thrown again, so handle creation fails before the base handler
            // runs.
            if (!DesignMode) {
                try {                    
                    this.SetProductLevel();
					this.ValidateContolIntegration();
				}
				catch (Exception ex) {
					string title = Title;
					ScopeControlModule.ScopeControlTrace.TraceError("Error in ScopeControl ({0}): {1}", title, ex.ToString());
					throw ex;
				}
            }
            base.OnHandleCreated(e);
        }

		/// <summary>
		/// Fires, if the user selects the Control (by clicking or something else)
		/// </summary>
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
        public event System.EventHandler Selected;

		/// <summary>
		/// Raises the Selected-Event
		/// </summary>
		internal void RaiseSelected() {
            // Called by the charts when the user selects them, and raises the public Selected
            // event.
            if (Selected != null) {
                Selected(this, EventArgs.Empty);
            }
        }

		internal void ValidateContolIntegration() {
			if(this.productLevel == Scope2ProductLevel.UNDEFINED)
				this.SetProductLevel();
			// Only hosts that are not full scope children and run on TwinCAT 3 or later need a
			// DEMO, LICENSED, PROFESSIONAL or ULTIMATE level to use the control.
			if(!this.isFullScopeChild &&
				  (PlugInFramework.SingletonPlugIn<TwinCAT.Services.ApplicationInfoService>.Instance.TwinCATVersion.Major >= 3)) {
				this.ValidateFeature("Integrate ScopeViewControl in a .NET application.", new Scope2ProductLevel[]{
																														Scope2ProductLevel.DEMO,
																														Scope2ProductLevel.LICENSED,
                                                                                                                        Scope2ProductLevel.PROFESSIONAL,
																														Scope2ProductLevel.ULTIMATE});
			}
		}


		/// <summary>
		/// Disposes this Instance of ScopeViewControl
		/// </summary>
		/// <param name="disposing">True when called from Dispose()</param>
		protected override void Dispose(bool disposing) {
			// Managed cleanup runs only when disposing. The base control is always disposed
			// afterwards.
			if(disposing) {
                this.OnDisposing();
                if (components != null) {
                    components.Dispose();
                }
            }
			base.Dispose(disposing);
		}



		#region Vom Komponenten-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
        private void InitializeComponent() {
			this.sandDockManager = new TD.SandDock.SandDockManager();
			this.SuspendLayout();
			// 
			// sandDockManager
			// 
			this.sandDockManager.DockSystemContainer = this;
			this.sandDockManager.OwnerForm = null;
			this.sandDockManager.ActiveTabbedDocumentChanged += new System.EventHandler(this.OnActiveTabbedDocumentChanged);
			// 
			// ScopeViewControl
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.Name = "ScopeViewControl";
			this.Size = new System.Drawing.Size(294, 235);
			this.ResumeLayout(false);
		}

        #endregion Vom Komponenten-Designer generierter Code



        private System.ComponentModel.IContainer components;
		/// <summary>
		/// Docking-bar manages all the charts
		/// </summary>
		private TD.SandDock.SandDockManager sandDockManager;

        /// <summary>
        /// Serializes cross-thread state dispatch in OnClientStateChanged. The same thread that
        /// waits on the mutex also releases it, so ownership stays valid.
        /// </summary>
        private Mutex stateChanging = new Mutex();
	}
}
