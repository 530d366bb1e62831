/*
 * Drives an analytics configuration on top of a runtime adapter and keeps a tree of members
 * (functions, input sources, external outputs and links) in step with the runtime's objects. Each
 * public method wraps a private worker and turns any exception into an AnalyticsEngineException
 * that is passed to Errorhandler. Creating a module, task or adapter only asks _Runtime to create
 * an object. The matching tree member is built in _Runtime_ObjectRegistered, which dispatches on
 * class factory and class id, and some creators look that member up as soon as the create call
 * returns. Editing needs the Config state, which startConfig brings about. start gives each
 * function a task, wires timestamp links and switches objects to OP, while stop and destroy put
 * objects back to PREOP and undo what start added; saving exports the runtime configuration and
 * then patches the XML with display names and workbench properties.
 */
using Privalix.TwinCAT.ApplicationRuntimeModuleAdapterLib;
using Privalix.TwinCAT.RuntimeAdapterLib;
using Privalix.TwinCAT.RuntimeProxyLib;
using Privalix.TwinCAT.TypeSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TwinCAT.Measurement.ProjectBase;
using TcTypeSystem = Privalix.TwinCAT.TypeSystem;

namespace TwinCAT.Analytics.Engine
{
    public partial class Engine : MeasurementProjectBase, IDisposable
    {
        #region Fields

        /// <summary>
        /// These four class ids are passed to CreateObjectFromClsid when adapters are created, and
        /// _Runtime_ObjectRegistered compares them with a registered object's class id to decide
        /// which link or input-source member to build for it.
        /// </summary>
        private Guid _CLSID_TASK = new Guid("{e3de9140-8259-45b8-8653-5e5f552bed31}");
        private Guid _CLSID_SOURCE_ADAPTER = new Guid("{b08a088b-8421-4422-9208-a4c55670e939}");
        private Guid _CLSID_SINK_ADAPTER = new Guid("{62b6fdc4-c25d-47e3-8221-b33e7491936e}");
        private Guid _CLSID_ASYNC_MAPPING = new Guid("3282adf5-0d4e-48bf-83da-8a9b1ffb0bcc");

        /// <summary>
        /// Dereferenced without a null check by ModuleList and by the TMC path handler, so it must
        /// be assigned before either is used.
        /// </summary>
        private TcRuntimeClusterAdapter _RuntimeCluster;

        /// <summary>
        /// Declared dynamic, so the Register calls in the constructor are bound at run time rather
        /// than checked at compile time.
        /// </summary>
        private dynamic _ESM;

        private string _workDir;

        /// <summary>
        /// Nearly every operation goes through this adapter: object creation and removal, state
        /// changes, configuration import and export, and type lookup. Only destroy checks it for
        /// null.
        /// </summary>
        private TcRuntimeAdapter _Runtime;

        /// <summary>
        /// These two class factory names, together with the AnalyticsWorkbenchSupport property,
        /// make up the filter in ModuleListAnalyticsKernel.
        /// </summary>
        private const string TC_ANALYTICS_KERNEL_CLASSFACTORY = "TcAnalyticsKernel";

        private const string TC_INVENTOR_GATEWAY_CLASSFACTORY = "TcInventorGatewayModules";

        /// <summary>
        /// Filled lazily on the first ModuleList read and never rebuilt, so module classes
        /// registered later do not show up in ModuleList.
        /// </summary>
        private List<ModuleInfo> _moduleInfos;

        /// <summary>
        /// Hands data from createInputSource to addInputSource. It is set just before the task is
        /// created, and addInputSource takes it and clears it, so it applies only to the next input
        /// source that registers. A source registered while loading a configuration gets an empty
        /// string here.
        /// </summary>
        private string _sourceInfo = string.Empty;

        #endregion


        #region Ctor

        /// <summary>
        /// The base class receives version 0.0.9 and the handleExceptions flag. The four adapter
        /// and proxy types are registered with the event source manager before Init runs, so they
        /// are already registered when init executes.
        /// </summary>
        public Engine(string workDir, bool handleExceptions = true)
            :base(new Version(0,0,9),handleExceptions)
        {
            Title = "Analytics Engine";
            this.Suffix = ".tcAlyProj";

            _ESM = EventSourceManager.Instance;

            _ESM.Register(typeof(TcExternalSourceAdapter));
            _ESM.Register(typeof(TcExternalSinkAdapter));
            _ESM.Register(typeof(TcRuntimeProxy));
            _ESM.Register(typeof(TcRuntimeAdapter));

            _workDir = workDir;
            Init(workDir);
        }

        #endregion

        #region Methods (public)

        /// <summary>
        /// Initialize the Engine: First shutdown all project members then initialize default members
        /// </summary>
        /// <param name="workDir"></param>
        private void Init(string workDir = null)
        {
            // Same pattern as every public entry point below: call the private worker and, on any
            // exception, wrap it with a message naming the action and hand it to Errorhandler
            // instead of letting it escape directly.
            try
            {
                init(workDir);
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Init' Engine.", ex);
                Errorhandler(aeex);
            }
        }

        /// <summary>
        /// Set Engine to Config-State. All changes including new functions are stil possible.
        /// </summary>
        public void StartConfig()
        {
            // Delegates to startConfig, which returns without doing anything while the engine is
            // between Start and Stop, so calling this during a run does not force the runtime into
            // configuration.
            try
            {
                startConfig();
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Start Config' Engine.", ex);
                Errorhandler(aeex);
            }
        }

        /// <summary>
        /// Load configuration file to Engine
        /// </summary>
        /// <param name="config">full path to configuration file</param>
        public void LoadConfig(string config)
        {
            // Delegates to loadConfig, which clears every current member before loading the file
            // and throws unless the engine is, or can be brought into, the Config state.
            try
            {
                loadConfig(config);
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Load Config' Engine.", ex);
                Errorhandler(aeex);
            }
        }

        /// <summary>
        /// Save configuration from Engine to file (must be in Config-State)
        /// </summary>
        /// <param name="config">full path to configuration file</param>
        public void SaveConfig(string config)
        {
            try
            {
                // startConfig runs first because saveConfig throws outside the Config state. Then
                // each parameter copies its current value into its init data, so the exported
                // configuration carries the values before the runtime source objects are reset.
                startConfig();
                foreach (Function function in Functions)
                {
                    foreach (ModuleParameter parameter in function.SubMember.OfType<ModuleParameter>())
                    {
                        parameter.StoreToInit(); // store init variable infos before source is destroyed
                    }
                }
                saveConfig(config);
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Save Config' Engine.", ex);
                Errorhandler(aeex);
            }
        }


        /// <summary>
        /// Delegates to start. On failure start has already rolled back (state Stop, destroy)
        /// before the exception reaches Errorhandler.
        /// </summary>
        public void Start()
        {
            try
            {
                start();
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Start' Engine.", ex);
                Errorhandler(aeex);
            }
        }

        /// <summary>
        /// Delegates to stop, which returns quietly when the engine is already stopped or has not
        /// been started.
        /// </summary>
        public void Stop()
        {
            try
            {
                stop();
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Stop' Engine.", ex);
                Errorhandler(aeex);
            }
        }

        /// <summary>
        /// Delegates to reset, which only calls Reset on each Function. No runtime state change is
        /// involved.
        /// </summary>
        public void Reset()
        {
            try
            {
                reset();
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Reset' Engine.", ex);
                Errorhandler(aeex);
            }
        }


        /// <summary>
        /// The runtime object is created here, but the Function member appears only when the
        /// registration callback runs addModule for it.
        /// </summary>
        public void CreateModule(ModuleInfo moduleInfo)
        {
            try
            {
                createModule(moduleInfo);
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Add module' to Engine.", ex);
                Errorhandler(aeex);
            }
        }

        /// <summary>
        /// Creates a runtime task. The InputSource member, carrying sourceInfo, is built when that
        /// task registers.
        /// </summary>
        public void CreateInputSource(string title, string sourceInfo, uint cycleTimeNs)
        {
            try
            {
                createInputSource(title, sourceInfo, cycleTimeNs);
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Add input' to Engine.", ex);
                Errorhandler(aeex);
            }
        }

        /// <summary>
        /// Builds only a tree member. No runtime object exists for an external output until a link
        /// to it creates a sink adapter.
        /// </summary>
        public void CreateOutput(string title, string variableInfo, string variableTitle, long byteSize, string typeName)
        {
            try
            {
                createOutput(title, variableInfo, variableTitle, byteSize, typeName);
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Add output' to Engine.", ex);
                Errorhandler(aeex);
            }
        }


        /// <summary>
        /// Unlike the other create wrappers, this one switches to Config first, so linking is
        /// possible from the Stop state as well.
        /// </summary>
        public void CreateLink(string src, string snk)
        {
            try
            {
                startConfig();
                createLink(src, snk);
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Add link' to Engine.", ex);
                Errorhandler(aeex);
            }
        }

        /// <summary>
        /// Accepts any direct child of the engine. removeObject throws for anything else, and that
        /// exception lands in Errorhandler like the rest.
        /// </summary>
        public void Remove(MeasurementMemberBase rem)
        {
            try
            {
                removeObject(rem);
            }
            catch (Exception ex)
            {
                AnalyticsEngineException aeex = new AnalyticsEngineException("Could not 'Remove object' from Engine.", ex);
                Errorhandler(aeex);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// These filtered views are lazy. Each enumeration re-reads SubMember, so members added or
        /// removed since the last read are reflected.
        /// </summary>
        public IEnumerable<Module> Modules
        {
            get { return SubMember.OfType<Module>(); }
        }

        public IEnumerable<Function> Functions
        {
            get { return SubMember.OfType<Function>(); }
        }

        public IEnumerable<InputSource> InputSources
        {
            get { return SubMember.OfType<InputSource>(); }
        }

        public IEnumerable<Link> Links
        {
            get { return SubMember.OfType<Link>(); }
        }

        /// <summary>
        /// Looks one level into containers only. A variable placed directly under the engine, such
        /// as an ExternalOutput, is never a source here. The foreach casts every child of a
        /// container to VariableBase, so containers are expected to hold only variables.
        /// </summary>
        public IEnumerable<VariableBase> SourceVariables
        {
            get
            {
                foreach (MeasurementMemberContainerBase memCon in subMember.OfType<MeasurementMemberContainerBase>())
                {
                    foreach (VariableBase varb in memCon.SubMember)
                    {
                        if (varb.LinkType == LinkMode.Source)
                        {
                            yield return varb;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike SourceVariables, top-level variables are yielded whatever their LinkType. This is
        /// how ExternalOutput members added by createOutput become link targets. Container children
        /// count only when their LinkType is Sink.
        /// </summary>
        public IEnumerable<VariableBase> SinkVariables
        {
            get
            {
                foreach (MeasurementMemberBase item in subMember)
                {
                    VariableBase variable = item as VariableBase;
                    if(variable != null)
                        yield return variable; 
                    MeasurementMemberContainerBase memCon = item as MeasurementMemberContainerBase;
                    if (memCon != null)
                    {
                        foreach (VariableBase varb in memCon.SubMember)
                        {
                            if (varb.LinkType == LinkMode.Sink)
                            {
                                yield return varb;
                            }
                        }
                    }

                }
            }
        }

        #endregion

        #region Methods (private)

        /// <summary>
        /// Brings the runtime and engine into Config. It is called by most editing paths, by
        /// SaveConfig and by the CurrentConfig getter.
        /// </summary>
        private void startConfig()
        {
            // The range check relies on the declaration order of AlyEngineState: states after
            // Start and before Stop return at once, so configuration is never forced while
            // the engine is starting or running.
            if (this.State > AlyEngineState.Start && this.State < AlyEngineState.Stop)
            {
                return;
            }


            // Every object at PREOP or higher is set back to PREOP. One object failing only raises
            // an error message and does not stop the loop or the switch to config.
            foreach (TcComObjectAdapter tcObj in this._Runtime.Objects)
            {
                try
                {
                    if (tcObj.State >= TC_TCOM_STATE.TC_TCOM_STATE_PREOP)
                    {
                        tcObj.SetState(TC_TCOM_STATE.TC_TCOM_STATE_PREOP);
                    }
                }
                catch (Exception ex1)
                {
                    this.RaiseMessage("Can not set object " + tcObj.Name + " to PREOP.", MessageEventArgs.MessageType.Error);
                    continue;
                }
            }

            // implicit registration sets all objects to PreOp (the config state of the runtime)
            this._Runtime.Runtime.StartConfig();

            // if still not in Config state the engine can not be in Config state
            if (State != AlyEngineState.Config)
            {
                // State is normally updated through the runtime's state-change handler. When it
                // has not yet reached Config, the current runtime state is mapped directly, so
                // callers that check for Config see where the runtime actually stands.
                checkState(this._Runtime.Runtime.State);
            }
        }

        /// <summary>
        /// Load xml configuration from file
        /// </summary>
        /// <param name="config">file</param>
        private void loadConfig(string config)
        {
            // Stop is the only other state from which loading can proceed, because it is first
            // moved to Config. Every remaining state fails the check below.
            if (State == AlyEngineState.Stop)
            {
                startConfig();
            }

            if (State != AlyEngineState.Config)
            {
                throw new AnalyticsEngineException(string.Format("Load is possible in Config-State only! Current: '{0}'", State));
            }
            // Removes members one at a time from the front. The loop ends only because each call
            // shrinks subMember. For a Module that happens through _Runtime_ObjectRemoved, since
            // removeObject removes modules in the runtime rather than from the tree.
            while (subMember.Count > 0)
            {
                removeObject(subMember[0]);
            }
            // FilePath is updated only after the runtime accepted the file, so a failed load
            // leaves the previous path in place.
            this._Runtime.LoadConfigurationFile(config);
            FilePath = config;
        }

        /// <summary>
        /// Save xml configuration to file
        /// </summary>
        /// <param name="config">file</param>
        private void saveConfig(string config)
        {
            // Writes the runtime's own export first, then rereads and rewrites the same file with
            // the extra XML that correctProperties adds.
            if (State != AlyEngineState.Config)
            {
                throw new AnalyticsEngineException(string.Format("Save is possible in Config-State only! Current: '{0}'", State));
            }
            this._Runtime.ExportConfigurationFile(config);
            saveProperties(config);
        }
        
        /// <summary>
        /// Restore settings, that are not contained in configuration data
        /// </summary>
        /// <param name="config">configuration file</param>
        private void saveProperties(string config)
        {
            // A read failure is swallowed and leaves text empty, and correctProperties returns an
            // empty string unchanged.
            string text = string.Empty;
            string xml;
            try
            {
                using (System.IO.StreamReader sr = System.IO.File.OpenText(config))
                {
                    text = sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }

            xml = correctProperties(text);
            System.IO.File.WriteAllText(config, xml);
        }

        /// <summary>
        /// Returns the input unchanged when it is empty or lacks System/Modules. Otherwise it
        /// rebuilds the XML after enriching String and Array symbols of every module that matches
        /// an analytics Module by instance name. Values come from the analytics side. A DisplayName
        /// or a WBC_ property that is already present is left as it is, and only missing ones are
        /// appended.
        /// </summary>
        private string correctProperties(string configuration)
        {
            if (string.IsNullOrEmpty(configuration))
            {
                return configuration;
            }

            // XElement.Parse throws on malformed text. SaveConfig turns that into an Errorhandler
            // call, while the CurrentConfig getter lets it propagate.
            XElement configDoc = XElement.Parse(configuration);
            if (configDoc == null)
            {
                return configuration;
            }
            XElement system = configDoc.Element("System");
            if (system == null)
            {
                return configuration;
            }
            XElement modules = system.Element("Modules");
            if (modules == null)
            {
                return configuration;
            }


            foreach (XElement module in modules.Elements("Module"))
            {
                // Each Module element must have an InstanceName child, otherwise .Value throws.
                // The name is matched against Module.Name, and a module with no counterpart in the
                // tree is skipped.
                string modName = module.Element("InstanceName").Value;
                Module mod = Modules.FirstOrDefault(m => m.Name == modName);

                XElement moduleProperties = module.Element("Properties");

                XElement dataAreas = module.Element("DataAreas");
                if (dataAreas != null && mod != null)
                {
                    // Only inputs whose Category is exactly "String" or "Array" are touched. Every
                    // other input symbol keeps whatever the runtime exported.
                    foreach (ModuleInput inv in mod.SubMember.OfType<ModuleInput>().Where(inv => inv.Category == "String" || inv.Category == "Array"))
                    {
                        // The data area is the first child of DataAreas whose Name child reads
                        // "Inputs". For example, among areas named Inputs and Outputs, only the
                        // first is searched for input symbols.
                        var inpDA = dataAreas.Elements().FirstOrDefault(elmt => elmt?.Element("Name")?.Value == "Inputs");
                        if (inpDA != null)
                        {
                            ModuleMember moduleMember = inv;
                            if (moduleMember != null)
                            {
                                // A symbol is identified by its Name element equalling the
                                // member's SymbolShortName. Inputs with no such symbol get no
                                // additions.
                                XElement inSymbol = inpDA.Elements("Symbol").FirstOrDefault(sym => sym?.Element("Name")?.Value == moduleMember.SymbolShortName);
                                if (inSymbol != null)
                                {
                                    // old runtime does not export correct DisplayName so take it from analytics
                                    XElement element = inSymbol.Element("DisplayName");
                                    if (element == null)
                                    {
                                        element = new XElement("DisplayName");
                                        element.Value = moduleMember.DisplayName;
                                        inSymbol.Add(element);
                                    }
                                    // there are no substitutes for the properties in the original configuration so add them or update them.
                                    XElement properties = inSymbol.Element("Properties");
                                    if (properties == null)
                                    {
                                        properties = new XElement("Properties");
                                        inSymbol.Add(properties);
                                    }

                                    // Each child of Properties must have a Name element, because
                                    // the lookup reads its Value without a null check.
                                    XElement propUsage = properties.Elements().FirstOrDefault(prop => prop.Element("Name").Value == "WBC_Usage");
                                    if (propUsage == null)
                                    {
                                        propUsage = new XElement("Property");
                                        XElement name = new XElement("Name");
                                        name.Value = "WBC_Usage";
                                        propUsage.Add(name);
                                        XElement value = new XElement("Value");
                                        // The flag becomes a string: UseInWorkbench true gives
                                        // "Show" and false gives "Hide".
                                        value.Value = moduleMember.UseInWorkbench ? "Show" : "Hide";
                                        propUsage.Add(value);
                                        properties.Add(propUsage);
                                    }
                                    
                                    XElement propCategory = properties.Elements().FirstOrDefault(prop => prop.Element("Name").Value == "WBC_Category");
                                    if (propCategory == null)
                                    {
                                        propCategory = new XElement("Property");
                                        XElement name = new XElement("Name");
                                        name.Value = "WBC_Category";
                                        propCategory.Add(name);
                                        XElement value = new XElement("Value");
                                        value.Value = moduleMember.Category;
                                        propCategory.Add(value);
                                        properties.Add(propCategory);
                                    }
                                    // WBC_DisplayPrefix is filled from Category as well, so for a
                                    // String input both WBC_Category and WBC_DisplayPrefix read
                                    // "String".
                                    XElement propPrefix = properties.Elements().FirstOrDefault(prop => prop.Element("Name").Value == "WBC_DisplayPrefix");
                                    if (propPrefix == null)
                                    {
                                        propPrefix = new XElement("Property");
                                        XElement name = new XElement("Name");
                                        name.Value = "WBC_DisplayPrefix";
                                        propPrefix.Add(name);
                                        XElement value = new XElement("Value");
                                        value.Value = moduleMember.Category;
                                        propPrefix.Add(value);
                                        properties.Add(propPrefix);
                                    }
                                }
                            }
                        }
                    }

                    // Mirrors the input pass for the "Outputs" data area, with one extra step that
                    // rewrites the base type of certain string symbols before the display name and
                    // properties are added.
                    foreach (ModuleOutput ov in mod.SubMember.OfType<ModuleOutput>().Where(ov => ov.Category == "String" || ov.Category == "Array"))
                    {
                        var outDA = dataAreas.Elements().FirstOrDefault(elmt => elmt?.Element("Name")?.Value == "Outputs");
                        if (outDA != null)
                        {
                            ModuleMember moduleMember = ov;
                            if (moduleMember != null)
                            {
                                XElement outSymbol = outDA.Elements("Symbol").FirstOrDefault(sym => sym?.Element("Name")?.Value == moduleMember.SymbolShortName);
                                if (outSymbol != null)
                                {
                                    //correct keyword in old Runtime export
                                    XAttribute stringType = outSymbol.Element("Name").Attribute("StringType");
                                    XElement baseType = outSymbol.Element("BaseType");
                                    // The rewrite applies only when the BaseType GUID attribute
                                    // starts with "{FFFFFFFF" and the symbol's Name element has
                                    // StringType="true". Both the GUID and the element text are
                                    // then replaced. BaseType and its GUID attribute must exist,
                                    // otherwise this line throws.
                                    if (baseType.Attribute("GUID").Value.StartsWith("{FFFFFFFF") && stringType != null && stringType.Value == "true")
                                    {
                                        baseType.Attribute("GUID").Value = "{18071995-0000-0000-0000-0001000000FF}";
                                        baseType.Value = "STRING(255)";
                                    }

                                    //old macro compiler does not set display name so take it from analytics
                                    XElement element = outSymbol.Element("DisplayName");
                                    if (element == null)
                                    {
                                        element = new XElement("DisplayName");
                                        element.Value = moduleMember.DisplayName;
                                        outSymbol.Add(element);
                                    }
                                    // there are no substitutes for the properties in the original configuration so add them or update them.
                                    XElement properties = outSymbol.Element("Properties");
                                    if (properties == null)
                                    {
                                        properties = new XElement("Properties");
                                        outSymbol.Add(properties);
                                    }

                                    XElement propUsage = properties.Elements().FirstOrDefault(prop => prop.Element("Name").Value == "WBC_Usage");
                                    if (propUsage == null)
                                    {
                                        propUsage = new XElement("Property");
                                        XElement name = new XElement("Name");
                                        name.Value = "WBC_Usage";
                                        propUsage.Add(name);
                                        XElement value = new XElement("Value");
                                        value.Value = moduleMember.UseInWorkbench?"Show":"Hide";
                                        propUsage.Add(value);
                                        properties.Add(propUsage);
                                    }
                                    
                                    XElement propCategory = properties.Elements().FirstOrDefault(prop => prop.Element("Name").Value == "WBC_Category");
                                    if (propCategory == null)
                                    {
                                        propCategory = new XElement("Property");
                                        XElement name = new XElement("Name");
                                        name.Value = "WBC_Category";
                                        propCategory.Add(name);
                                        XElement value = new XElement("Value");
                                        value.Value = moduleMember.Category;
                                        propCategory.Add(value);
                                        properties.Add(propCategory);
                                    }
                                    XElement propPrefix = properties.Elements().FirstOrDefault(prop => prop.Element("Name").Value == "WBC_DisplayPrefix");
                                    if (propPrefix == null)
                                    {
                                        propPrefix = new XElement("Property");
                                        XElement name = new XElement("Name");
                                        name.Value = "WBC_DisplayPrefix";
                                        propPrefix.Add(name);
                                        XElement value = new XElement("Value");
                                        value.Value = moduleMember.Category;
                                        propPrefix.Add(value);
                                        properties.Add(propPrefix);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // XElement.ToString serializes the modified tree with indentation, so the saved file
            // differs in layout from the runtime's export as well as in content.
            return configDoc.ToString();
        }

        /// <summary>
        /// Sets a named Property's Value, or appends a new Property with Name and Value children
        /// when none matches. Properties without a Name child are skipped during the search, but a
        /// matching one must already have a Value child.
        /// </summary>
        private void UpdateProperty(XElement properties, string propName, string propValue)
        {
            XElement prop = properties.Elements("Property").FirstOrDefault(pE => pE.Element("Name")?.Value == propName);
            if (prop != null)
            {
                prop.Element("Value").Value = propValue;
            }
            else
            {
                prop = new XElement("Property");
                prop.Add(new XElement("Name",propName));
                prop.Add(new XElement("Value",propValue));
                properties.Add(prop);
            }
        }

        /// <summary>
        /// Start Engine, Runtime starts to read input data and writes output data, calls are not interrupted
        /// </summary>
        private void start()
        {
            // first check engine State to find out which steps may be done.
            if(State == AlyEngineState.Error)
            {
                // Recovery comes first: from Error the engine is reinitialised, and from Stop it
                // is moved to Config. Only Config may continue.
                _reInit();
            }
            if (State == AlyEngineState.Stop)
            {
                startConfig();
            }
            if (State != AlyEngineState.Config)
            {
                throw new AnalyticsEngineException(string.Format("Start engine is possible in Config-State only! Current: '{0}'", State));
            }
            // no update of config state anymore
            State = AlyEngineState.Start;

            // State is already Start at this point. So the external-input links that
            // createTimeLink makes inside create() register as AutoRemoveLink objects, which
            // destroy later removes again.
            try
            {
                // create/map calls, start runtime
                create();
                startRuntime();
            }
            catch (Exception ex)
            {
                // Any failure in create or startRuntime leaves the engine in Stop, with task
                // assignments cleared and start-time links removed, before the exception is
                // rethrown to the Start wrapper.
                State = AlyEngineState.Stop;
                destroy();
                throw ex;
            }
        }

        private void stop()
        {
            // The states below Start (Init, Config, Load, Save) and Stop are treated as already
            // stopped, so calling stop twice is harmless.
            if (State < AlyEngineState.Start || State == AlyEngineState.Stop)
            {
                return;
            }
            // Only Run, Start and Error get past this check. Stopping halts the runtime, drops
            // every object to PREOP, then destroy clears task assignments and start-time links.
            if ((State != AlyEngineState.Run) && (State != AlyEngineState.Start)  && (State != AlyEngineState.Error))
            {
                throw new AnalyticsEngineException(string.Format("Stop engine is possible in Run-State only! Current: '{0}'", State));
            }

            stopRuntime();
            destroy();
        }

        /// <summary>
        /// Touches only Function members. Links, input sources and the runtime state are left
        /// alone.
        /// </summary>
        private void reset()
        {
            foreach (Function function in Functions)
            {
                function.Reset();
            }
        }

        private void createModule(ModuleInfo mInfo)
        {
            // The module object is created directly in PREOP. addModule adds the Function when the
            // object registers.
            this._Runtime.CreateObjectFromClsid(mInfo.Clsid, mInfo.Name, TC_TCOM_STATE.TC_TCOM_STATE_PREOP, uint.MaxValue);
        }

        private void addModule(TcComObjectAdapter tcObj)
        {
            // Finds the smallest i from 1 upwards for which name_i is not an existing Function
            // title. With Filter_1 and Filter_2 present, i ends as 3. The Function is built with
            // that index, and the loop checks titles of that form.
            string name = tcObj.Configuration.DisplayName.Text;
            int i = 0;
            bool found = true;
            while (found)
            {
                i++;
                found = false;
                foreach(Function function in this.SubMember.OfType<Function>())
                    if (name + "_" + i == function.Title)
                {
                    found = true;
                    break;
                }

            }
            Function functionNode = new Function((tcObj),i);
            this.AddMember(functionNode);
        }

        /// <summary>
        /// Every removal forces Config and then refuses anything that is not a direct child of the
        /// engine.
        /// </summary>
        private void removeObject(MeasurementMemberBase item)
        {
            startConfig();
            if (State != AlyEngineState.Config)
            {
                throw new AnalyticsEngineException(string.Format("Removing elements is possible in Config-State only! Current: '{0}'", State));
            }
            if (!this.SubMember.Contains(item))
            {
                throw new AnalyticsEngineException("The item '" + item.Name + "' is not a child member of this engine.");
            }

            // remove links belonging with the objects first
            MeasurementMemberContainerBase c = item as MeasurementMemberContainerBase;
            // A container's links go first. Every link whose Source or Sink is one of the
            // container's children is removed recursively through this same method, so each one
            // passes the same state and membership checks.
            if (c != null)
            {
                List<Link> containedLinks = new List<Link>();
                foreach (MeasurementMemberBase sub in c.SubMember)
                {
                    containedLinks.AddRange(Links.Where(lnk => ((lnk.Source == sub) || (lnk.Sink == sub))));
                }
                foreach (Link lnk in containedLinks)
                {
                    removeObject(lnk);
                }
            }

            // handle removal of acyclic and cyclic objects
            Module mod = item as Module;
            if (mod != null)
            {
                // A module is removed in the runtime only. The tree entry goes away when
                // _Runtime_ObjectRemoved reports the removal, disposes the module and calls
                // RemoveMember. Every other member is removed from the tree directly.
                this._Runtime.RemoveObject(mod.TcObject.ObjectId);
            }
            else
            {
                this.RemoveMember(item);
            }
        }

        private void createOutput(string title, string variableInfo, string variableTitle, long byteSize, string typeName)
        {
            // Adds the output straight under the engine, which is what lets SinkVariables find it
            // as a link target.
            ExternalOutput output = new ExternalOutput(title, variableInfo, variableTitle, byteSize, typeName);
            this.AddMember(output);
        }

        private void createOutputLink(VariableBase source, ExternalOutput sink)
        {
            string lnkTitle = source.Title + " -> " + sink.Title;
            ModuleOutput mdOut = source as ModuleOutput;

            // Creates the sink adapter in PREOP, named Map_source->sink. The ExtOutputLink is then
            // expected to exist already, added by addExternalOutputLnk while the adapter
            // registered. If it does not, outLink is null and the next line throws.
            TcComObjectAdapter snkAdapter = _Runtime.CreateObjectFromClsid(_CLSID_SINK_ADAPTER, "Map_" + source.Name + "->" + sink.Name, TC_TCOM_STATE.TC_TCOM_STATE_PREOP, uint.MaxValue);

            ExtOutputLink outLink = Links.OfType<ExtOutputLink>().FirstOrDefault(lnk => lnk.TcObject == snkAdapter);
            // Buffer size, title, type name and variable info of the external output are copied
            // onto the link. addExternalOutputLnk can then recreate the output from the link alone
            // if the output has been removed.
            outLink.BufferSize = (uint)sink.BufferSize;
            outLink.ExternalOutputTitle = sink.VariableTitle;
            outLink.ExternalOutputTypeName = sink.TypeName;
            outLink.ExternalOutputVariableInfo = sink.VariableInfo;

            // source must be a ModuleOutput, which createLink guarantees. Each adapter extension
            // is told where to read the data: the data area's index group and context id, the
            // symbol's index offset and the source's byte size.
            ITcAdsSymbol srcSym = mdOut.Symbol as ITcAdsSymbol;
            foreach (TcExternalSinkAdapter adptExt in snkAdapter.AdapterExtensions)
            {
                adptExt.SetLinkInfo(mdOut.DataArea.IndexGroup, srcSym.IndexOffset, (uint)source.ByteSize, mdOut.DataArea.ContextId);
            }
        }

        private void addExternalOutputLnk(TcComObjectAdapter tcObject)
        {
            ExtOutputLink lnk = null;
            // Builds the link member for a registered sink adapter and resolves its ends by the
            // source and sink names the link reports.
            lnk = new ExtOutputLink(tcObject);

            VariableBase src = SourceVariables.FirstOrDefault(v => v.Name == lnk.SourceName);
            ExternalOutput snk = SinkVariables.OfType<ExternalOutput>().FirstOrDefault(s => s.Name == lnk.SinkName);

            // When the external output is gone, for example after loading a configuration, it is
            // rebuilt from the data stored on the link and found again by VariableInfo plus
            // VariableTitle. The source is then resolved through the module whose ObjectId equals
            // TargetAdi. Without such a module, the link is not added.
            if (snk == null)
            {
                // create external output as it was removed before
                createOutput(lnk.ExternalOutputTitle, lnk.ExternalOutputVariableInfo, lnk.ExternalOutputTitle, lnk.ByteSize, lnk.ExternalOutputTypeName);
                snk = SinkVariables.OfType<ExternalOutput>().FirstOrDefault(s => s.VariableInfo == lnk.ExternalOutputVariableInfo && s.VariableTitle == lnk.ExternalOutputTitle);

                uint tarPid = lnk.TargetPid;
                uint tarAdi = lnk.TargetAdi;

                Module mod = Modules.FirstOrDefault(m => m.TcObject.ObjectId == tarAdi);
                if (mod == null)
                {
                    return;
                }
                // "empty" is the sink name createLink writes into a detached link's object name.
                // Only a non-detached link looks up the member with Pid TargetPid in that module.
                if (lnk.SinkName != "empty")
                {
                    src = mod.SubMember.OfType<ModuleMember>().FirstOrDefault(mem => mem.Pid == tarPid);
                }
            }

            // The output points back to its link, so the relation is navigable from both ends.
            snk.Link = lnk;
            lnk.Source = src;
            lnk.Sink = snk;
            this.AddMember(lnk);
        }

        private void createInputSource(string title, string sourceInfo, uint cycleTime)
        {
            TcComObjectAdapter tcObj = null;
            // The fresh Guid makes each task name unique: title "Line1" yields "Line1@" followed
            // by the Guid's text. The InputSource member itself is built by addInputSource when
            // the task registers.
            Guid inID = Guid.NewGuid();
            _sourceInfo = sourceInfo;
            _Runtime.CreateTask(ref tcObj, cycleTime, 1, 0, string.Format("{0}@{1}", title, inID));
        }

        private void addInputSource(TcComObjectAdapter tcObj)
        {
            // Takes the pending source info and clears it, so a later task registered by a
            // configuration load does not inherit it.
            InputSource inSource = new InputSource(tcObj);
            inSource.SourceInfo = _sourceInfo;
            _sourceInfo = string.Empty;
            // Removing an input from this source then removes the links that read from it, in the
            // tree and in the runtime.
            inSource.MemberContentChanged += Insource_MemberContentChanged;
            this.AddMember(inSource);
        }

        private void createLink(string src, string snk)
        {
            // First throws InvalidOperationException when no variable has the given name. The
            // CreateLink wrapper routes that to Errorhandler, so nothing has changed by then.
            VariableBase source = SourceVariables.First(v => v.Name == src);
            VariableBase sink = SinkVariables.First(s => s.Name == snk);
            // A sink accepts one incoming link, so any existing link to it is dealt with before
            // the new one is made.
            Link toRemove = Links.FirstOrDefault(lnk => lnk.Sink == sink);
            if (toRemove != null)
            {
                // if target has now, or had before, two sources the old source may be deleted
                if (Links.Any(lnk => lnk != toRemove && lnk.Source == toRemove.Source))
                {
                    Remove(toRemove);
                }
                else
                {
                    //remove target from the link because target may be shared with other links
                    toRemove.Sink = null;
                    // The detached link keeps its adapter object, renamed with the "empty" sink. A
                    // later link from the same external source reuses it instead of creating a new
                    // adapter, and startRuntime leaves it out of OP.
                    toRemove.TcObject.Name = "Map_" + toRemove.Source.Name + "->empty";

                }
            }

            // Linking to all inputs is now allowed any time, but array must be initialized!
            // If mapping to a PARAMETER than set its value to input symbol type
            if (sink is ModuleInput)
            {
                ModuleInput modIn = ((ModuleInput)sink);
                // Linking to an input tied to a data-type parameter also sets that parameter. For
                // example, ParameterRelated "eType" on a dynamic input with index 2 gives the
                // suffix "eType[2]". The owning function's DataType parameter whose symbol name
                // ends with that suffix then receives the source's type.
                if ((modIn.ParameterCategory == "Input") && !string.IsNullOrEmpty(modIn.ParameterRelated))
                {
                    Function module = Functions.FirstOrDefault(m => m.SubMember.Contains(modIn));
                    if(module != null)
                    {
                        string paraSymbolName = modIn.ParameterRelated;
                        if (modIn.IsDynamic)
                        {
                            paraSymbolName += string.Format("[{0}]", modIn.DynamicIndex);
                        }
                        ModuleParameter modPara = module.SubMember.OfType<ModuleParameter>().FirstOrDefault(p => p.ParameterCategory == "DataType" && p.Symbol.Name.EndsWith(paraSymbolName));
                        if(modPara != null)
                        {
                            // The type is resolved in three steps: as a runtime type name, then as
                            // a .NET type name, then by walking base types in the runtime type
                            // system. The enum name is written as both the current and the init
                            // value, so it also survives a save.
                            EAlyDataType eDt = EAlyDataTypeConverter.FromTcTypeName(source.TypeName);
                            if(eDt == EAlyDataType.NotInitialized)
                            {
                                eDt = EAlyDataTypeConverter.FromDotNetTypeName(source.TypeName);
                            }
                            if (eDt == EAlyDataType.NotInitialized)
                            {
                                eDt = LookupTypeFromTcBaseType(source.TypeName);
                            }
                            modPara.WriteValue(eDt.ToString());
                            modPara.WriteInitValue(eDt.ToString());
                        }
                    }
                }
            }
            // Supported pairs: external input to module input, which reuses a detached link or
            // creates a source adapter; module output to module input, which creates a symbol
            // mapping; and module output to external output, which creates a sink adapter. Every
            // other pair throws NotSupportedException.
            if (source is ExternalInput)
            {
                if (sink is ModuleInput)
                {
                    // The first link from this source that has no sink, left behind by the
                    // detaching branch above, gets the new sink and a matching object name.
                    Link toConnect = subMember.OfType<Link>().FirstOrDefault(lk => lk.Source == source && lk.Sink == null);
                    if (toConnect != null)
                    {
                        toConnect.Sink = sink;
                        toConnect.TcObject.Name = "Map_" + source.Name + "->" + sink.Name;
                    }
                    else
                    {
                        createExternalInput((ExternalInput)source, (ModuleInput)sink);
                    }
                }
                else if (sink is ExternalOutput)
                {
                    throw new NotSupportedException();
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else if (source is ModuleOutput)
            {
                if (sink is ModuleInput)
                {
                    createSymbolMapping((ModuleOutput)source, (ModuleInput)sink);
                }
                else if (sink is ExternalOutput)
                {
                    createOutputLink((ModuleOutput)source, (ExternalOutput)sink);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Follows the base-type chain through the runtime type system until the converter
        /// recognises a name. For example, if A is based on B and B on a recognised type, the
        /// recursion returns that type's value. It returns NotInitialized when a name finds no
        /// types or a type has no base type. When several types share a name, only the first is
        /// used.
        /// </summary>
        private EAlyDataType LookupTypeFromTcBaseType(string typeName)
        {
            EAlyDataType eDt = EAlyDataType.NotInitialized;
            TcTypeCollection tyCol = _Runtime.TypeSystem.LookupTypesByName(typeName);
            if(tyCol.Size > 0)
            {
                ITcTypeRef baseRef = (((object[])tyCol.values).First() as ITcType).BaseTypeRef;
                if(baseRef != null)
                {
                    eDt = EAlyDataTypeConverter.FromTcTypeName(baseRef.TypeName);
                    if(eDt == EAlyDataType.NotInitialized)
                    {
                        return LookupTypeFromTcBaseType(baseRef.TypeName);
                    }
                }
            }
            return eDt;
        }

        /// <summary>
        /// Create Adapter and Link for mapping external data to a input symbol 
        /// </summary>
        /// <param name="source">external input</param>
        /// <param name="sink">module input</param>
        /// <returns>created link</returns>
        private ExtInputLink createExternalInput(ExternalInput source, ModuleInput sink)
        {
            // add external input adapter
            TcComObjectAdapter srcAdapter = _Runtime.CreateObjectFromClsid(_CLSID_SOURCE_ADAPTER, "Map_" + source.Name + "->" + sink.Name, TC_TCOM_STATE.TC_TCOM_STATE_PREOP, uint.MaxValue);
            // The target address comes from the module input: its data area's index group and
            // context id, and its symbol's index offset.
            ITcDataArea inArea = sink.DataArea;
            ITcAdsSymbol modSym = sink.Symbol as ITcAdsSymbol;
            // First throws when the external input belongs to no input source. The link looked up
            // next must already be in source.Links, put there by addExternalInputLink while the
            // adapter registered.
            InputSource inSource = InputSources.First(ins => ins.SubMember.Contains(source));
            // get newly added link 
            ExtInputLink lnk = source.Links.OfType<ExtInputLink>().First(x => x.TcObject.ObjectId == srcAdapter.ObjectId);
            // set id and info 
            lnk.SourceId = inSource.SourceId;
            lnk.SourceInfo = inSource.SourceInfo;
            // set mapping info at adapter
            foreach (TcExternalSourceAdapter adptEx in srcAdapter.AdapterExtensions)
            {
                // Each adapter extension receives the target address together with the source's
                // byte size, which sets how many bytes are copied into the module input.
                adptEx.SetLinkInfo(inArea.IndexGroup, modSym.IndexOffset, (uint)source.ByteSize, inArea.ContextId);
            }
            return lnk;
        }

        private void createSymbolMapping(ModuleOutput source, ModuleInput sink)
        {
            // Maps the output symbol's address onto the input symbol's address using the output
            // type's byte size. No tree member is built here; any link member comes from the
            // registration callback.
            ITcAdsSymbol srcSym = source.Symbol as ITcAdsSymbol;
            ITcAdsSymbol snkSym = sink.Symbol as ITcAdsSymbol;
            TcComObjectAdapter lnkTcObject = null;
            this._Runtime.CreateMapping(ref lnkTcObject, srcSym.IndexGroup, srcSym.IndexOffset, snkSym.IndexGroup, snkSym.IndexOffset, (uint)srcSym.Type.GetByteSize());
        }

        private void addExternalInputLink(TcComObjectAdapter tcObject)
        {
            ExtInputLink lnk = null;
            // Links that register while the engine is starting are AutoRemoveLink, so destroy
            // removes them on stop or on a failed start. At any other time, including config
            // loads, plain ExtInputLink objects are made.
            if (State == AlyEngineState.Start)
            {
                lnk = new AutoRemoveLink(tcObject);
            }
            else
            {
                lnk = new ExtInputLink(tcObject);
            }
            VariableBase src = SourceVariables.FirstOrDefault(v => v.Name == lnk.SourceName);
            VariableBase snk = SinkVariables.FirstOrDefault(s => s.Name == lnk.SinkName);
            // When the named source is missing, the input source is found by the link's SourceId.
            // First throws if there is none, and _Runtime_ObjectRegistered then swallows that
            // exception. The source info is restored, and the external input is found or re-added
            // by VariableInfo. The sink is resolved through TargetAdi and TargetPid as in
            // addExternalOutputLnk.
            if (src == null)
            {
                // source was removed earlier or the Engine is not synchronized with this loaded config.
                // Create External intput and assign it to custom Input Source
                InputSource inSource = InputSources.First(ins => ins.SourceId == lnk.SourceId);
                inSource.SourceInfo = lnk.SourceInfo;

                src = SourceVariables.OfType<ExternalInput>().FirstOrDefault(v => v.VariableInfo == lnk.ExternalInputVariableInfo);
                if (src == null)
                {
                    inSource.AddInput(lnk.ExternalInputTitle, lnk.ExternalInputVariableInfo, lnk.ByteSize, lnk.ExternalInputTypeName);
                    src = SourceVariables.OfType<ExternalInput>().FirstOrDefault(v => v.VariableInfo == lnk.ExternalInputVariableInfo);
                }

                uint tarPid = lnk.TargetPid;
                uint tarAdi = lnk.TargetAdi;

                Module mod = Modules.FirstOrDefault(m => m.TcObject.ObjectId == tarAdi);
                if(mod == null)
                {
                    return;

                }
                if (lnk.SinkName != "empty")
                {
                    snk = mod.SubMember.OfType<ModuleMember>().FirstOrDefault(mem => mem.Pid == tarPid);
                }
            }


            lnk.Source = src;
            lnk.Sink = snk;
            ((ExternalInput)src).AddLink(lnk);
            this.AddMember(lnk);

        }

        private void addAsyncMapLink(TcComObjectAdapter tcObject)
        {
            // Source and target are resolved through the modules whose ObjectId equals SourceAdi
            // and TargetAdi, and then through the members carrying SourcePid and TargetPid.
            AsyncMapLink lnk = new AsyncMapLink(tcObject);

            uint srcPid = lnk.SourcePid;
            uint srcContext = lnk.SourceContext;
            uint tarPid = lnk.TargetPid;
            uint tarContext = lnk.TargetContext;
            uint srcADI = lnk.SourceAdi;
            uint tarAdi = lnk.TargetAdi;

            Module srcMod = Modules.FirstOrDefault(m => m.TcObject.ObjectId == srcADI);
            // A missing module on either end drops the link entirely. A missing member only leaves
            // that end null, and the link is still added.
            if(srcMod == null)
            {
                return;
            }

            lnk.Source = srcMod.SubMember.OfType<ModuleMember>().FirstOrDefault(mem => mem.Pid == srcPid);

            Module tarMod = Modules.FirstOrDefault(m => m.TcObject.ObjectId == tarAdi);
            if (tarMod == null)
            {
                return;
            }
            lnk.Sink = tarMod.SubMember.OfType<ModuleMember>().FirstOrDefault(mem => mem.Pid == tarPid);

            this.AddMember(lnk);
        }


        /// <summary>
        /// Select tasks and create function calls.
        /// </summary>
        private void create()
        {
            // create only assigns tasks and timestamp links. The runtime objects switch to OP
            // later, in startRuntime.
            createCalls();
        }

        /// <summary>
        /// With exactly one input source, every function runs on its task. With several or none,
        /// tasks are propagated along links. Functions reached by no link fall back to the first
        /// input source, and First throws when there is none, which makes start fail and roll back.
        /// </summary>
        private void createCalls()
        {
            // Let us see how many tasks are configured
            if (InputSources.Count() == 1)
            {
                // assign task to all functions
                InputSource inSource = InputSources.First();
                foreach (Function function in new List<Function>(Functions))
                {
                    function.Task = inSource.TcObject;
                    createTimeLink(function, inSource);
                }
            }
            else // create task info for functions not assigned to a task
            {
                // if no TaskInfo could be found, default to first created task.
                int count = 10;
                // The do-while runs at most 11 passes, because count counts down from 10 and the
                // pass with count 0 is the last. Each pass stops after the first function it
                // assigns, so at most 11 functions get a task through links and any others receive
                // the default.
                do
                {
                    foreach (Function module in Functions)
                    {
                        //not already assigned?
                        if (module.Task == null)
                        {
                            //does one of the links asign the function to the task?
                            foreach (Link link in Links)
                            {
                                //check, whether the link is assigning the functions input or output
                                if ((link.Sink is ModuleInput) && (module.SubMember.Contains(link.Sink)))
                                {
                                    // A function fed by an external input takes that input's
                                    // source task. A function fed by another function's output
                                    // inherits that function's task only once the feeder has one,
                                    // which is why several passes can be needed along a chain
                                    // A→B→C.
                                    if (link.Source is ExternalInput)
                                    {
                                        InputSource inSource = InputSources.First(ins => ins.SubMember.Contains(link.Source));
                                        module.Task = inSource.TcObject;
                                        createTimeLink(module, InputSources.First(isrc => isrc.TcObject == module.Task));
                                        break;
                                    }
                                    if (link.Source is ModuleOutput)
                                    {
                                        Function mod = Functions.First(m => m.SubMember.Contains(link.Source));
                                        if(mod.Task != null)
                                        {
                                            module.Task = mod.Task;
                                            createTimeLink(module, InputSources.First(isrc => isrc.TcObject == module.Task));
                                            break;
                                        }

                                    }
                                }

                            }
                            // break if already mapped
                            if (module.Task != null)
                            {
                                break;
                            }
                        }
                    }

                    // router is set in all module ?
                    if (Functions.All(m => m.Task != null))
                    {
                        break;
                    }
                } while (count-- > 0);
                
                // set default values to all modules, which of the above steps could not be assigned 
                InputSource defSource = InputSources.First();
                foreach (Function function in new List<Function>(Functions))
                {
                    if (function.Task == null)
                    {
                        function.Task = defSource.TcObject;
                        createTimeLink(function, defSource);
                    }
                }
            }
        }

        /// <summary>
        /// Connect Module Timestamp-symbol with it's function call symbol of input source
        /// </summary>
        /// <param name="module"></param>
        /// <param name="inSource"></param>
        private void createTimeLink(Function module, InputSource inSource)
        {
            // Only functions with an input whose symbol short name is "tTimestamp" and whose
            // Category is "Timestamp" get a time link. It is fed from the first external input of
            // the source, and First throws when the source has none.
            ModuleInput modTs = module.SubMember.OfType<ModuleInput>().FirstOrDefault(mi => mi.Symbol.ShortName == "tTimestamp" && mi.Category == "Timestamp");
            if (modTs != null)
            {
                ExternalInput modTsSource = inSource.SubMember.OfType<ExternalInput>().First();
                ExtInputLink timeLineLink = createExternalInput(modTsSource, modTs);
                // try to find an other link in this input source
                ExtInputLink other = SubMember.OfType<ExtInputLink>().FirstOrDefault(x => x != timeLineLink && inSource.SubMember.Contains(x.Source));
                if (other != null)
                {
                    timeLineLink.SetStopTime(other._stopTime);
                }
            }
        }

        //Linkable members are added or removed here
        protected override void OnMemberContentChanged(MeasurementMemberBase[] add, MeasurementMemberBase[] remove)
        {
            // register for module changes
            foreach (Function function in add.OfType<Function>())
            {
                // Subscribing here, and unsubscribing for removed functions, lets
                // function_MemberContentChanged clean up links when a function's own inputs or
                // outputs change.
                function.MemberContentChanged += function_MemberContentChanged;
            }

            foreach (Function function in remove.OfType<Function>())
            {
                function.MemberContentChanged -= function_MemberContentChanged;
            }
            // The base call runs after the subscriptions, so the base class processes the change
            // only once event wiring is up to date.
            base.OnMemberContentChanged(add, remove);
        }

        /// <summary>
        /// When a function loses an input, links into it are removed; when it loses an output,
        /// links out of it are removed. Both go through the public Remove, so failures reach
        /// Errorhandler, and ToArray takes a snapshot because each removal changes the member list
        /// that Links reads.
        /// </summary>
        private void function_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            foreach (MeasurementMemberBase sub in e.Removed)
            {
                ModuleInput mInput = sub as ModuleInput;
                if (mInput != null)
                {
                    foreach (Link link in Links.Where(lnk => lnk.Sink == mInput).ToArray())
                    {
                        Remove(link);
                    }
                }
                ModuleOutput mOutput = sub as ModuleOutput;
                if (mOutput != null)
                {
                    foreach (Link link in Links.Where(lnk => lnk.Source == mOutput).ToArray())
                    {
                        Remove(link);
                    }
                }
            }
        }

        private void startRuntime()
        {
            // set all Sub-members to Run
            foreach (ObjectItem item in SubMember.OfType<ObjectItem>())
            {
                // Detached links, those without a sink, stay in PREOP. Every other object item,
                // such as functions, input sources and connected links, goes to OP before the
                // runtime itself starts.
                Link lnk = item as Link;
                if ((lnk == null) || (lnk.Sink != null))
                {
                    item.TcObject.SetState(TC_TCOM_STATE.TC_TCOM_STATE_OP);
                }
            }
            this._Runtime.Runtime.Start();
        }

        private void stopRuntime()
        {
            // The runtime is stopped first and then all of its objects are set back to PREOP.
            this._Runtime.Runtime.Stop();
            this._Runtime.SetObjectStates(TC_TCOM_STATE.TC_TCOM_STATE_PREOP);
        }

        /// <summary>
        /// Shared by stop, a failed start and Dispose. Every object at PREOP or higher is lowered
        /// to PREOP; a failure on one object raises a message, and a failure while enumerating is
        /// ignored. Task assignments are cleared next, and the links made during start are removed
        /// last.
        /// </summary>
        private void destroy()
        {
            if (this._Runtime != null)
            {
                try
                {
                    foreach (ITcComObjectAdapter item in this._Runtime.Objects)
                    {
                        try
                        {
                            if (item.State >= TC_TCOM_STATE.TC_TCOM_STATE_PREOP)
                            {
                                item.SetState(TC_TCOM_STATE.TC_TCOM_STATE_PREOP);
                            }
                        }
                        catch (Exception ex1)
                        {
                            this.RaiseMessage("Can not set object " + item.Name + " to PREOP.", MessageEventArgs.MessageType.Error);
                            continue;
                        }
                    }
                }
                catch (Exception ex1)
                {
                }
            }
            
            destroyCalls();
            removeAutoRemoveLinks();
            
        }

        private void destroyCalls()
        {
            foreach (Function moduleNode in Functions)
            {
                moduleNode.Task = null;
            }
        }

        private void removeAutoRemoveLinks()
        {
            List<AutoRemoveLink> remLinkList = new List<AutoRemoveLink>();
            // Copied into a list first, so that the runtime removals in the loop do not run while
            // SubMember is being enumerated.
            remLinkList.AddRange(Links.OfType<AutoRemoveLink>());
             // remove invalid links and link objects
            foreach (AutoRemoveLink link in remLinkList)
            {
                 // deactivate ads connection
                link.TcObject.SetState(TC_TCOM_STATE.TC_TCOM_STATE_PREOP);
                // remove link object
                this._Runtime.RemoveObject(link.TcObject.ObjectId);
            }
        }

        private void _RuntimeCluster_Log(TC_LOGMSG_TYPE msgType, string msg)
        {
            // Only EVENT and INFO messages are forwarded, both as Info. Every other log type,
            // including errors and warnings, returns without a message, and nothing is forwarded
            // while the engine is in Stop.
            MessageEventArgs.MessageType mType = MessageEventArgs.MessageType.Info;
            switch (msgType)
            {
                case TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_EVENT:
                    {
                        mType = MessageEventArgs.MessageType.Info;
                        break;
                    }
                case TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_ERROR:
                    {
                        return;
                    }
                case TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_WARN:
                    {
                        return;
                    }
                case TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_INFO:
                    {
                        mType = MessageEventArgs.MessageType.Info;
                        break;
                    }
                case TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_ROUTER:
                    {
                        return;
                    }
                case TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_DEBUG:
                    return;
                case TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_TRACE:
                    return;
                case TC_LOGMSG_TYPE.TC_LOGMSG_TYPE_BREAKPOINT:
                    return;
                default:
                    return;
            }
            if (State != AlyEngineState.Stop)
            {
                RaiseMessage(msg, mType);
            }
        }

        private void _RuntimeCluster_ResolveTmcPath(object sender, TcResolveTmcPathEventArgs eventArgs)
        {
            // Looks up the class id in the cluster's global module class manager. An unknown class
            // gets an empty path.
            ITcModuleInfo modInfo = ((ITcModuleClassManager)_RuntimeCluster.GlobalModuleClassManager).ModuleInfos.LookupItemByClassId(eventArgs.ClassId);
            if (modInfo == null)
            {
                eventArgs.SetPath("");
            }
            else
            {
                // will be null, if tmc file is stored in Twincat runtime folder
                eventArgs.SetPath(modInfo.Path);
            }
        }

        private void _Runtime_ObjectRegistered(uint oid)
        {
            try
            {
                // A module already in the tree with this object id was added by the application,
                // so it is not duplicated.
                if(SubMember.OfType<Module>().Any(m => m.ObjectId == oid))
                {
                    // created from application, not from loading config
                    return;
                }
                TcComObjectAdapter tcObj = _Runtime.GetObjectByOid(oid);
                if (tcObj != null)
                {
                    //  null if ObjectId is not registered
                    if (tcObj.Configuration == null)
                    {
                        // can not determine context info
                        return;
                    }
                    // Objects from this class factory are told apart by class id: task, source
                    // adapter, sink adapter or async mapping. Only the sink adapter is checked
                    // against ClassId rather than Configuration.Guid. An object from any other
                    // factory is treated as a module.
                    if (tcObj.Configuration.ClassFactory == "TcApplicationRuntimeModules")
                    {
                        // new inputsource created
                        if (tcObj.Configuration.Guid == _CLSID_TASK)
                        {
                            addInputSource(tcObj);
                        }
                        // new source adapter for mapping external input to symbol
                        else if (tcObj.Configuration.Guid == _CLSID_SOURCE_ADAPTER)
                        {
                            addExternalInputLink(tcObj);
                        }
                        // new sink adapter for mapping symbol to external output
                        else if (tcObj.ClassId == _CLSID_SINK_ADAPTER)
                        {
                            addExternalOutputLnk(tcObj);
                        }
                        else if (tcObj.Configuration.Guid == _CLSID_ASYNC_MAPPING)
                        {
                            addAsyncMapLink(tcObj);
                        }
                    }
                    else
                    {
                        // module created
                        addModule(tcObj);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void _Runtime_ObjectRemoved(uint oid)
        {
            // Only modules are handled. The module is disposed first and removed from the tree
            // only while it is still a member.
            Module m = Modules.FirstOrDefault(mod => mod.TcObject.ObjectId == oid);
            if(m != null)
            {
                m.Dispose();
                if (subMember.Contains(m))
                {
                    RemoveMember(m);
                }
            }
        }

        private void Runtime_StateChanged(TC_ADS_STATE newState)
        {
            // Both the runtime's state-change handler and startConfig go through the same mapping.
            checkState(newState);
        }

        private void checkState(TC_ADS_STATE newState)
        {
            // States with a direct counterpart map one to one. Transitional states such as IDLE,
            // RESET, RESUME, RECONFIG and STOPPING leave State unchanged. Every other value,
            // including unknown ones, sets Error, which start later answers by reinitialising.
            switch (newState)
            {
                case TC_ADS_STATE.TC_ADS_STATE_INIT:
                    State = AlyEngineState.Init;
                    break;
                case TC_ADS_STATE.TC_ADS_STATE_START:
                    State = AlyEngineState.Start;
                    break;
                case TC_ADS_STATE.TC_ADS_STATE_RUN:
                    State = AlyEngineState.Run;
                    break;
                case TC_ADS_STATE.TC_ADS_STATE_STOP:
                    State = AlyEngineState.Stop;
                    break;
                case TC_ADS_STATE.TC_ADS_STATE_SAVECFG:
                    State = AlyEngineState.Save;
                    break;
                case TC_ADS_STATE.TC_ADS_STATE_LOADCFG:
                    State = AlyEngineState.Load;
                    break;
                case TC_ADS_STATE.TC_ADS_STATE_CONFIG:
                    State = AlyEngineState.Config;
                    break;
                case TC_ADS_STATE.TC_ADS_STATE_IDLE:
                case TC_ADS_STATE.TC_ADS_STATE_RESET:
                case TC_ADS_STATE.TC_ADS_STATE_POWERGOOD:
                case TC_ADS_STATE.TC_ADS_STATE_RESUME:
                case TC_ADS_STATE.TC_ADS_STATE_RECONFIG:
                case TC_ADS_STATE.TC_ADS_STATE_STOPPING:
                    break;
                case TC_ADS_STATE.TC_ADS_STATE_ERROR:
                case TC_ADS_STATE.TC_ADS_STATE_SHUTDOWN:
                case TC_ADS_STATE.TC_ADS_STATE_SYSERROR:
                case TC_ADS_STATE.TC_ADS_STATE_INVALID:
                case TC_ADS_STATE.TC_ADS_STATE_MAXSTATES:
                case TC_ADS_STATE.TC_ADS_STATE_STARTING:
                case TC_ADS_STATE.TC_ADS_STATE_BOOTSTRAP:
                case TC_ADS_STATE.TC_ADS_STATE_DEVICE_ERROR:
                case TC_ADS_STATE.TC_ADS_STATE_POWERFAILURE:
                default:
                    State = AlyEngineState.Error;
                    break;
            }
        }


        /// <summary>
        /// Handle link changes at InputSources
        /// Remove old links and recreate links if data lines are assigned
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Insource_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Removed != null)
            {
                // Links whose Source is one of the removed inputs are collected into a list first.
                // Each is then removed from the tree and its runtime object deleted, so the
                // runtime adapter disappears together with the input.
                foreach (Link link in new List<Link>(Links.Where(lnk => e.Removed.Any(inpt => lnk.Source == inpt))))
                {
                    RemoveMember(link);
                    this._Runtime.RemoveObject(link.TcObject.ObjectId);
                }
            }
        }

        #endregion

        #region Properties (public)


        public AlyEngineState State
        {
            // Stored as the base class's integer project state. The setter is private, so only the
            // engine itself changes the state.
            get { return (AlyEngineState)ProjectState; }
            private set
            {
                SetProjectState((int)value);
            }
        }

        public IEnumerable<ModuleInfo> ModuleList
        {
            get
            {
                if (_moduleInfos == null)
                {
                    _moduleInfos = new List<ModuleInfo>();
                    // Wraps every module class the cluster knows. The list is built once and kept
                    // in _moduleInfos.
                    foreach (ITcModuleInfo modInfo in ((ITcModuleClassManager)this._RuntimeCluster.GlobalModuleClassManager).ModuleInfos)
                    {
                        _moduleInfos.Add(new ModuleInfo(modInfo));
                    }
                }
                return _moduleInfos;
            }
        }

        /// <summary>
        /// Contains all analytics modules, which can be created through the Engine UI
        /// </summary>
        public IEnumerable<ModuleInfo> ModuleListAnalyticsKernel
        {
            // A class qualifies when it comes from the analytics kernel factory, from the inventor
            // gateway factory, or declares an AnalyticsWorkbenchSupport property.
            get { return ModuleList.Where( mi => 
                mi.ClassFactory == TC_ANALYTICS_KERNEL_CLASSFACTORY || 
                mi.ClassFactory == TC_INVENTOR_GATEWAY_CLASSFACTORY || 
                mi.Properties.LookupItemByName("AnalyticsWorkbenchSupport", true) != null); 
            }
        }

        public string CurrentConfig
        {
            get
            {
                // Reading this property has side effects. It moves the engine to Config unless it
                // is starting or running, and it stores parameter values into their init data
                // before exporting and patching the XML.
                startConfig();
                foreach (Function function in Functions)
                {
                    foreach (ModuleParameter parameter in function.SubMember.OfType<ModuleParameter>())
                    {
                        parameter.StoreToInit(); // store init variable infos before source is destroyed
                    }
                }
                string xml = this._Runtime.ExportConfiguration();
                xml = correctProperties(xml);
                return xml;
            }
            set
            {
                // Unlike LoadConfig, the setter neither checks the state nor clears existing
                // members before the runtime loads the text.
                this._Runtime.LoadConfiguration(value);
            }
        }

        public bool Disposed
        {
            get { return disposed; }
        }
        #endregion

        #region IDisposable Members

        protected bool disposed = false;

        /// <summary>
        /// Only an explicit Dispose runs destroy. The finalizer path skips it, and both paths mark
        /// the engine disposed so that destroy never runs twice through here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Release the managed resources  
                    destroy();
                }
            }
            disposed = true;
        }

        ~Engine()
        {
            // Finalizer path: disposing is false, so no runtime objects are touched.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after Dispose(true) stops the finalizer from running a
            // second Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
