/*
 * Backs a project settings page: a view model that holds news entries, installed version strings
 * and commands that open web pages, plus an Information type for each news entry.
 * ProjectSettingsVM's constructor builds the link commands, deserializes the news list from an
 * embedded XML resource and reads version values from the registry. Assigning ScopeProject
 * afterwards recomputes CanExport. Every observable property uses the same setter pipeline: skip
 * equal values, ask Validating handlers, raise Changing, store the value, raise Changed. Listeners
 * can therefore veto or observe each edit.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using TwinCAT.SystemService;

namespace TwinCAT.Measurement.Scope.API.ProjectControlPage
{
    /// <summary>
    /// One news entry shown on the settings page, filled in by XML deserialization of the news
    /// resource; OpenLink lets the view open a link taken from the entry.
    /// </summary>
    public class Information : Measurement.ControlBaseModels.ModelBase
    {
        string _header;
        public string Header
        {
            get { return _header; }
            // Setter pipeline: an equal value is a no-op, a Validating handler can veto it, and
            // Changing is raised only when replacing a non-null value. Example: null to "A" runs
            // validation, skips Changing, stores and raises Changed; "A" to "B" raises both; "B"
            // to "B" does nothing.
            set { if (_header != value && OnHeaderValidating(value)) { if (_header != null) { OnBeforeHeaderChanged(); } _header = value; OnHeaderChanged(); } }
        }

        /// <summary>
        /// Returns true unless a HeaderValidating subscriber sets Cancel on the shared args, which
        /// makes the setter drop the new value silently.
        /// </summary>
        protected internal virtual bool OnHeaderValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (HeaderValidating != null)
                HeaderValidating(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> HeaderValidating;

        public event EventHandler HeaderChanging;

        /// <summary>
        /// Raised before the field is overwritten, so handlers still read the old value through the
        /// property.
        /// </summary>
        protected internal virtual void OnBeforeHeaderChanged()
        {
            if (HeaderChanging != null)
                HeaderChanging(this, EventArgs.Empty);
            base.RaisePropertyChanging("Header");
        }

        public event EventHandler HeaderChanged;

        /// <summary>
        /// Raised after the field is stored, so handlers and bindings read the new value.
        /// </summary>
        protected internal virtual void OnHeaderChanged()
        {
            if (HeaderChanged != null)
                HeaderChanged(this, EventArgs.Empty);
            base.RaisePropertyChanged("Header");
        }

        string _text;
        public string Text
        {
            get { return _text; }
            // Same pipeline as Header: a validation veto leaves the old text in place, and
            // Changing is skipped for the first assignment from null.
            set { if (_text != value && OnTextValidating(value)) { if (_text != null) { OnBeforeTextChanged(); } _text = value; OnTextChanged(); } }
        }

        protected internal virtual bool OnTextValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (TextValidating != null)
                TextValidating(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> TextValidating;

        public event EventHandler TextChanging;

        protected internal virtual void OnBeforeTextChanged()
        {
            if (TextChanging != null)
                TextChanging(this, EventArgs.Empty);
            base.RaisePropertyChanging("Text");
        }

        public event EventHandler TextChanged;

        protected internal virtual void OnTextChanged()
        {
            if (TextChanged != null)
                TextChanged(this, EventArgs.Empty);
            base.RaisePropertyChanged("Text");
        }

        string _pathText;
        public string PathText
        {
            get { return _pathText; }
            // Same pipeline as Header, kept separate from Path so the two values can differ.
            set { if (_pathText != value && OnPathTextValidating(value)) { if (_pathText != null) { OnBeforePathTextChanged(); } _pathText = value; OnPathTextChanged(); } }
        }

        protected internal virtual bool OnPathTextValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (PathTextValidating != null)
                PathTextValidating(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> PathTextValidating;

        public event EventHandler PathTextChanging;

        protected internal virtual void OnBeforePathTextChanged()
        {
            if (PathTextChanging != null)
                PathTextChanging(this, EventArgs.Empty);
            base.RaisePropertyChanging("PathText");
        }

        public event EventHandler PathTextChanged;

        protected internal virtual void OnPathTextChanged()
        {
            if (PathTextChanged != null)
                PathTextChanged(this, EventArgs.Empty);
            base.RaisePropertyChanged("PathText");
        }

        string _path;
        public string Path
        {
            get { return _path; }
            // Same pipeline as Header; the value is stored as given, with no checks on its
            // content.
            set { if (_path != value && OnPathValidating(value)) { if (_path != null) { OnBeforePathChanged(); } _path = value; OnPathChanged(); } }
        }

        protected internal virtual bool OnPathValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (PathValidating != null)
                PathValidating(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> PathValidating;

        public event EventHandler PathChanging;

        protected internal virtual void OnBeforePathChanged()
        {
            if (PathChanging != null)
                PathChanging(this, EventArgs.Empty);
            base.RaisePropertyChanging("Path");
        }

        public event EventHandler PathChanged;

        protected internal virtual void OnPathChanged()
        {
            if (PathChanged != null)
                PathChanged(this, EventArgs.Empty);
            base.RaisePropertyChanged("Path");
        }

        /// <summary>
        /// XmlIgnore keeps the serializer from reading or writing the command, so deserialized
        /// entries keep the command built in the constructor.
        /// </summary>
        [XmlIgnore]
        System.Windows.Input.ICommand _OpenLink;
        [XmlIgnore]
        public System.Windows.Input.ICommand OpenLink
        {
            get { return _OpenLink; }
            set { if (value != _OpenLink) { _OpenLink = value; } }
        }

        /// <summary>
        /// Each entry builds its own OpenLink command, so entries produced by the serializer
        /// through this constructor can open links without extra wiring.
        /// </summary>
        internal Information() : base()
        {
            OpenLink = new RelayCommand(o =>
            {
                try
                {
                    // The command parameter's string form is handed to Process.Start, which opens
                    // it with the system's default handler. A null parameter or a failed start
                    // throws inside the try and is ignored, so the command has no visible effect.
                    System.Diagnostics.Process.Start(o.ToString());
                }
                catch
                {
                }
            });
        }
    }

    /// <summary>
    /// View model for the project settings page; it exposes news, version text, link commands and
    /// an export flag derived from the attached ScopeProject.
    /// </summary>
    public class ProjectSettingsVM : TwinCAT.Measurement.ControlBaseModels.ModelBase
    {
        /// <summary>
        /// Kept only through the ScopeProject property so that every assignment recomputes
        /// CanExport.
        /// </summary>
        Model.ScopeProject _ScopeProject;

        ObservableCollection<Information> _InformationList;

        /// <summary>
        /// Derived state, written only from ScopeProjectChanged in this class.
        /// </summary>
        bool _CanExport;

        string _ScopeVersion;

        string _ScopeServerVersion;

        [XmlIgnore]
        System.Windows.Input.ICommand _OpenFirstSteps;
        [XmlIgnore]
        public System.Windows.Input.ICommand OpenFirstSteps
        {
            get { return _OpenFirstSteps; }
            set { if (value != _OpenFirstSteps) { _OpenFirstSteps = value; } }
        }

        [XmlIgnore]
        System.Windows.Input.ICommand _OpenWebinar;
        [XmlIgnore]
        public System.Windows.Input.ICommand OpenWebinar
        {
            get { return _OpenWebinar; }
            set { if (value != _OpenWebinar) { _OpenWebinar = value; } }
        }

        [XmlIgnore]
        System.Windows.Input.ICommand _OpenNetDocu;
        [XmlIgnore]
        public System.Windows.Input.ICommand OpenNetDocu
        {
            get { return _OpenNetDocu; }
            set { if (value != _OpenNetDocu) { _OpenNetDocu = value; } }
        }

        [XmlIgnore]
        System.Windows.Input.ICommand _OpenLatest;
        [XmlIgnore]
        public System.Windows.Input.ICommand OpenLatest
        {
            get { return _OpenLatest; }
            set { if (value != _OpenLatest) { _OpenLatest = value; } }
        }

        /// <summary>
        /// The steps run in order: link commands, then the news list with its fallback, then the
        /// version strings. Registry failures at the end leave the earlier state intact.
        /// </summary>
        public ProjectSettingsVM() : base()
        {
            // Each link command ignores its parameter and starts a fixed address; exceptions from
            // Process.Start are caught so a missing browser does not reach the UI.
            OpenFirstSteps = new RelayCommand(o =>
            {
                try
                {
                    System.Diagnostics.Process.Start(@"https://infosys.vendor.example/english.php?content=../content/1033/te13xx_tc3_scopeview/27021597946545675.html&id=6634232444899480798");
                }
                catch
                {
                }
            });
            OpenWebinar = new RelayCommand(o =>
            {
                try
                {
                    System.Diagnostics.Process.Start(@"http://multimedia.vendor.example/webinar/en/Webinar_TwinCAT_3_Scope/default.htm");
                }
                catch
                {
                }
            });
            OpenNetDocu = new RelayCommand(o =>
            {
                try
                {
                    System.Diagnostics.Process.Start(@"https://infosys.vendor.example/english.php?content=../content/1033/te13xx_tc3_scopeview/72057594220233867.html&id=3710050327331000374");
                }
                catch
                {
                }
            });
            OpenLatest = new RelayCommand(o =>
            {
                try
                {
                    System.Diagnostics.Process.Start(@"https://www.vendor.example/english.asp?twincat/te1300.htm?id=1889849219791790");
                }
                catch
                {
                }
            });

            // The news list comes from a resource string, not from a file on disk, so parsing
            // depends only on the resource content. Malformed XML makes Deserialize throw out of
            // the constructor.
            XmlSerializer deserializer = new XmlSerializer(typeof(ObservableCollection<Information>));
            using (TextReader reader = new StringReader(Properties.Resource.NewsInformation))
            {
                InformationList = deserializer.Deserialize(reader) as  ObservableCollection<Information>;
            }
            // The "as" cast yields null if the root is not this collection type; both null and an
            // empty list get replaced so the view always has at least one entry.
            if (InformationList == null || InformationList.Count == 0)
            {
                // The fallback entry sets only Text; Header, Path and PathText stay null.
                InformationList = new ObservableCollection<Information>() { new Information() { Text = Properties.Resource.ProjectSettingsVM_ProjectSettingsVM_Could_not_load_the_file__Please_reinstall_TwinCAT_3_Scope_ } };
            }
            try
            {
                // Registry.GetValue returns null when the key is missing and the default 0 when
                // only the value is missing. A missing key makes ToString throw, and the exception
                // is caught, so ScopeVersion stays null instead of showing a partial string.
                ScopeVersion = string.Format(Properties.Resource.ProjectSettingsVM_ProjectSettingsVM_Scope_View_Version___0_, Microsoft.Win32.Registry.GetValue(SystemEnvironment.RegistryPath, "Version", 0).ToString());
            }
            catch
            {
            }
            try
            {
                // Same pattern for the server key; each read is guarded separately, so one missing
                // key does not block the other.
                ScopeServerVersion = string.Format(Properties.Resource.ProjectSettingsVM_ProjectSettingsVM_Scope_Server_Version___0_, Microsoft.Win32.Registry.GetValue(SystemEnvironment.ServerRegistryPath, "Version", 0).ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the commands, news and versions exist
        /// before the project is attached and CanExport is computed.
        /// </summary>
        public ProjectSettingsVM(Model.ScopeProject scopeProject) : this()
        {
            ScopeProject = scopeProject;
        }

        public Model.ScopeProject ScopeProject
        {
            get { return _ScopeProject; }
            set
            {
                // The comparison uses the reference only, so reassigning the same project does not
                // recompute CanExport even if its ScopeState has changed.
                if (_ScopeProject != value)
                {
                    _ScopeProject = value;
                    ScopeProjectChanged();
                }
            }
        }

        void ScopeProjectChanged()
        {
            // Export is allowed only when a project is attached and its ScopeState.IsReply()
            // returns true. Example: a null project gives false, with no call made on ScopeState.
            CanExport = ScopeProject != null && ScopeProject.ScopeState.IsReply();
        }

        public ObservableCollection<Information> InformationList
        {
            get { return _InformationList; }
            set { if (_InformationList != value && OnInformationListValidating(value)) { if (_InformationList != null) { OnBeforeInformationListChanged(); } _InformationList = value; OnInformationListChanged(); } }
        }

        /// <summary>
        /// Unlike the other validators, this one does not reset Cancel itself before raising the
        /// event; the setter proceeds only if Cancel is false afterwards.
        /// </summary>
        protected internal virtual bool OnInformationListValidating(ObservableCollection<Information> value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (InformationListValidating != null)
                InformationListValidating(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> InformationListValidating;

        public event EventHandler InformationListChanging;

        protected internal virtual void OnBeforeInformationListChanged()
        {
            if (InformationListChanging != null)
                InformationListChanging(this, EventArgs.Empty);
            base.RaisePropertyChanging("InformationList");
        }

        public event EventHandler InformationListChanged;

        protected internal virtual void OnInformationListChanged()
        {
            if (InformationListChanged != null)
                InformationListChanged(this, EventArgs.Empty);
            base.RaisePropertyChanged("InformationList");
        }

        public bool CanExport
        {
            get { return _CanExport; }
            // Unlike the string setters, this one always raises Changing, because a bool never has
            // a null "old" value.
            set { if (_CanExport != value && OnCanExportValidating(value)) { OnBeforeCanExportChanged(); _CanExport = value; OnCanExportChanged(); } }
        }

        protected internal virtual bool OnCanExportValidating(System.Boolean value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (CanExportValidating != null)
                CanExportValidating(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> CanExportValidating;

        public event EventHandler CanExportChanging;

        protected internal virtual void OnBeforeCanExportChanged()
        {
            if (CanExportChanging != null)
                CanExportChanging(this, EventArgs.Empty);
            base.RaisePropertyChanging("CanExport");
        }

        public event EventHandler CanExportChanged;

        protected internal virtual void OnCanExportChanged()
        {
            if (CanExportChanged != null)
                CanExportChanged(this, EventArgs.Empty);
            base.RaisePropertyChanged("CanExport");
        }

        public string ScopeVersion
        {
            get { return _ScopeVersion; }
            // Set once in the constructor from a resource format string and the registry; it stays
            // null if the read fails.
            set { if (_ScopeVersion != value && OnScopeVersionValidating(value)) { if (_ScopeVersion != null) { OnBeforeScopeVersionChanged(); } _ScopeVersion = value; OnScopeVersionChanged(); } }
        }

        protected internal virtual bool OnScopeVersionValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (ScopeVersionValidating != null)
                ScopeVersionValidating(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ScopeVersionValidating;

        public event EventHandler ScopeVersionChanging;

        protected internal virtual void OnBeforeScopeVersionChanged()
        {
            if (ScopeVersionChanging != null)
                ScopeVersionChanging(this, EventArgs.Empty);
            base.RaisePropertyChanging("ScopeVersion");
        }

        public event EventHandler ScopeVersionChanged;

        protected internal virtual void OnScopeVersionChanged()
        {
            if (ScopeVersionChanged != null)
                ScopeVersionChanged(this, EventArgs.Empty);
            base.RaisePropertyChanged("ScopeVersion");
        }

        public string ScopeServerVersion
        {
            get { return _ScopeServerVersion; }
            // Same pipeline as ScopeVersion; a null value means the server version could not be
            // read.
            set { if (_ScopeServerVersion != value && OnScopeServerVersionValidating(value)) { if (_ScopeServerVersion != null) { OnBeforeScopeServerVersionChanged(); } _ScopeServerVersion = value; OnScopeServerVersionChanged(); } }
        }

        protected internal virtual bool OnScopeServerVersionValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (ScopeServerVersionValidating != null)
                ScopeServerVersionValidating(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ScopeServerVersionValidating;

        public event EventHandler ScopeServerVersionChanging;

        protected internal virtual void OnBeforeScopeServerVersionChanged()
        {
            if (ScopeServerVersionChanging != null)
                ScopeServerVersionChanging(this, EventArgs.Empty);
            base.RaisePropertyChanging("ScopeServerVersion");
        }

        public event EventHandler ScopeServerVersionChanged;

        protected internal virtual void OnScopeServerVersionChanged()
        {
            if (ScopeServerVersionChanged != null)
                ScopeServerVersionChanged(this, EventArgs.Empty);
            base.RaisePropertyChanged("ScopeServerVersion");
        }
    }
}
