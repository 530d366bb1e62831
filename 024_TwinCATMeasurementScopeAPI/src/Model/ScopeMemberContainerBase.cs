/*
 * Base class for scope containers, adding scope-specific handling on top of the measurement
 * container base. The SuppressMessages flag flows downward: its setter pushes the value to
 * sub-members through OnSuppressMessagesChanged, and members added later copy it in
 * OnMemberContentChanged. Both constructors subscribe to nested content changes, so members
 * joining or leaving deeper containers also reach OnSubMemberAdded and OnSubMemberRemoved. The
 * class also moves elements by Guid, asks subscribers to disconnect before acquisition settings
 * change, and writes and reads supported property types through SerializationHelper. It logs every
 * raised message and builds the scope menu commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Helper;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Defines the <see cref="ScopeMemberContainerBase" />.
    /// </summary>
    public abstract class ScopeMemberContainerBase : MeasurementMemberContainerBase, IScopeMemberInternal, IScopeContainerMemberInternal, IScopeMember
    {


        /// <summary>
        /// Gets the State of the project.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public ScopeViewState ScopeState => (ScopeViewState)base.ProjectState;

        /// <summary>
        /// Gets or sets a value indicating whether SuppressMessages.
        /// </summary>
        bool _SuppressMessages;
        /// <summary>
        /// The setter acts only when the value changes, so assigning the current value does not
        /// walk the children again. A changed value is pushed to sub-members at once.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool SuppressMessages { get => _SuppressMessages; set { if (value != _SuppressMessages) { _SuppressMessages = value; OnSuppressMessagesChanged(this); } } }

        /// <summary>
        /// Default help key that every new instance starts with; derived code can replace it
        /// through the internal HelpString setter.
        /// </summary>
        internal const string BaseHelpString = "ScopeView_ScopeNode";

        /// <summary>
        /// Defines the _HelpString.
        /// </summary>
        private string _HelpString = BaseHelpString;

        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public string HelpString { get { return _HelpString; } internal set { if (HelpString != value) _HelpString = value; } }


        /// <summary>
        /// Gets or sets a value indicating whether DisableNameCheck.
        /// </summary>
        private bool _DisableNameCheck;
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool DisableNameCheck { get { return _DisableNameCheck; } set { _DisableNameCheck = value; } }


        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeMemberContainerBase"/> class.
        /// </summary>
        protected ScopeMemberContainerBase()
            : base()
        {
            // Both constructors must subscribe, otherwise changes inside nested containers would
            // not reach OnSubMemberAdded and OnSubMemberRemoved.
            SubMemberContentChanged += ScopeMemberContainerBase_SubMemberContentChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeMemberContainerBase"/> class.
        /// </summary>
        /// <param name="iCont">The iCont<see cref="MeasurementMemberContainerBase"/>.</param>
        protected ScopeMemberContainerBase(MeasurementMemberContainerBase iCont)
            : base(iCont)
        {
            SubMemberContentChanged += ScopeMemberContainerBase_SubMemberContentChanged;
        }

        /// <summary>
        /// Members that join or leave a container below this one are handled here as well, as a
        /// chart binds the channels and markers of its axis groups and their marker containers.
        /// </summary>
        private void ScopeMemberContainerBase_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            // Changes to this container's own direct members are skipped here; only changes raised
            // for containers below it are forwarded. Removals are handled before additions.
            if (e.Container == this)
                return;
            foreach (var removed in e.Removed)
                OnSubMemberRemoved(removed);
            foreach (var added in e.Added)
                OnSubMemberAdded(added);
        }

        internal event EventHandler RequestDisconnect;
        /// <summary>
        /// The interface event shares the same subscriber list as the internal event, so
        /// TryDisconnect sees handlers added through either one.
        /// </summary>
        event EventHandler IScopeMemberInternal.RequestDisconnect { add { RequestDisconnect += value; } remove { RequestDisconnect -= value; } }

        /// <summary>
        /// Each Guid is looked up in the project for this container's Namespace. Guids that are not
        /// found, or whose element has no parent, are dropped silently before the tuple overload
        /// performs the move.
        /// </summary>
        public void Move(List<Guid> Elements, bool UseOneParent = false, int SortPriority = -1)
        {
            var dataContext = ProjectTable.Instance[base.Namespace];
            var elements = new List<Tuple<MeasurementMemberContainerBase, MeasurementMemberBase>>();
            foreach (var elementGuid in Elements)
            {
                var elementWithParent = GetElementWithParent(elementGuid);
                if (elementWithParent != null && elementWithParent.Item1 != null && elementWithParent.Item2 != null)
                {
                    elements.Add(elementWithParent);
                }
            }
            Move(elements, UseOneParent, SortPriority);
        }

        /// <summary>
        /// If the element cannot be found or has no parent, the call does nothing.
        /// </summary>
        public void Move(Guid elementGuid, int SortPriority = -1)
        {
            var dataContext = ProjectTable.Instance[base.Namespace];

            var elementWithParent = GetElementWithParent(elementGuid);
            if (elementWithParent != null && elementWithParent.Item1 != null && elementWithParent.Item2 != null)
            {
                Move(elementWithParent.Item1, elementWithParent.Item2, SortPriority);
            }
        }

        /// <summary>
        /// Returns null when the Guid is not found in this namespace or when the element has no
        /// first parent, so an element without a parent can never be moved.
        /// </summary>
        private Tuple<MeasurementMemberContainerBase, MeasurementMemberBase> GetElementWithParent(Guid guid)
        {
            var foundElement = InteractionHelper.FindElement(ProjectTable.Instance[base.Namespace], guid);
            if (foundElement != null)
            {
                var parent = InteractionHelper.GetFirstParent(foundElement);
                if (parent != null)
                {
                    return new Tuple<MeasurementMemberContainerBase, MeasurementMemberBase>(parent, foundElement);
                }
            }
            return null;
        }

        protected override bool SupressUnknownMemberMessage(string TypeName)
        {
            if (base.SupressUnknownMemberMessage(TypeName))
                return true;

            // Names are compared after lower-casing both sides, so a type named "ABC" matches the
            // list entry "abc". The list is consulted only when the base did not already suppress
            // the message.
            return ScopeProjectBase.SuppressUnknownTypeMessageType.Any(x => x.ToLower() == TypeName.ToLower());
        }

        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Runs after the base update so that these six properties end up hidden from the
            // property grid, whatever the base set for them.
            this.SetBrowsable(false, nameof(ProjectState), nameof(Comment), nameof(FilePath), nameof(Name), nameof(Title), nameof(DisplayColor));
        }

        /// <summary>
        /// Returns true at once in Config state. In any other state with subscribers, it raises
        /// RequestDisconnect and then checks whether the state has become Config, so a handler must
        /// switch state synchronously to report success. With no subscribers it returns true even
        /// though the state is not Config.
        /// </summary>
        protected virtual bool TryDisconnect()
        {
            if (ScopeState != ScopeViewState.Config)
            {
                if (RequestDisconnect != null)
                {
                    RequestDisconnect?.Invoke(this, EventArgs.Empty);
                    return ScopeState == ScopeViewState.Config;
                }
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Types that SerializationHelper supports are written by it; all other types fall back to
        /// the base writer.
        /// </summary>
        protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
        {
            if (SerializationHelper.CanSerialize(type))
            {
                SerializationHelper.Serialize(name, type, val, writer);
            }
            else
                base.WriteProperty(name, type, val, writer);
        }

        /// <summary>
        /// An InvalidValueException becomes a warning, the property keeps its previous value, and
        /// loading continues. Any other exception propagates.
        /// </summary>
        protected override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo, string name)
        {
            if (SerializationHelper.CanSerialize(pInfo.PropertyType))
            {
                try
                {
                    var val = SerializationHelper.Deserialize(pInfo.PropertyType, reader, pInfo.Name);
                    pInfo.SetValue(this, val);
                }
                catch (InvalidValueException e)
                {
                    RaiseMessage(e.Message, MessageEventArgs.MessageType.Warning);
                }
            }
            else
                base.ReadXmlProperty(reader, pInfo, name);
        }

        /// <summary>
        /// Defines whether the ConfigAcq command is enabled.
        /// </summary>
        protected virtual bool ChangeAcquisitionContent => true;

        /// <summary>
        /// Gets the public menu commands for the items.
        /// </summary>
        /// <returns>The <see cref="MenuCommand[]"/>.</returns>
        public override MenuCommand[] GetCommands()
        {
            var commands = new List<MenuCommand>(base.GetCommands());
            commands.Add(new MenuCommand("ClearErrorList", null));
            // Both acquisition commands depend on ScopeState.IsDisconnectable() and on
            // ChangeAcquisitionContent, so a derived class that overrides that property to false
            // changes these entries.
            commands.Add(new MenuCommand("ChangeIndexGroup", delegate (object o) { InteractionHelper.ChangeIndexGroupNOffset(this, o); }, ScopeState.IsDisconnectable(), ChangeAcquisitionContent, false));
            commands.Add(new MenuCommand("ChangeAdsSymbol", delegate (object o) { InteractionHelper.ChangeAdsSymbolName(this, o); }, ScopeState.IsDisconnectable(), ChangeAcquisitionContent, false));

            return commands.ToArray();
        }

        /// <summary>
        /// Each message is written to the logging manager before the base raises it.
        /// </summary>
        protected override void RaiseMessage(string message, MessageEventArgs.MessageType type = MessageEventArgs.MessageType.Message)
        {
            _LogMessage(this, message, type);
            base.RaiseMessage(message, type);
        }

        internal static void _LogMessage(MeasurementMemberBase member, string message, MessageEventArgs.MessageType type)
        {
            // The message type is mapped to a log severity, and the entry is tagged with the
            // member and its namespace.
            Logging.LoggingManager.LogLine(new ScopeLog(message, ScopeLogger.MesseTypeToSeverity(type), null, "Scope View", null, member, member.Namespace));
        }

        protected override InteractionType _PrepaireInteraction(List<object> Elements, uint KeyState)
        {
            // Drop data is refreshed against this container's Namespace before the base decides on
            // the interaction; copy and link below do the same.
            return base._PrepaireInteraction(InteractionHelper.RefreshGuidDropData(Elements, Namespace), KeyState);
        }

        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            base._Copy(InteractionHelper.RefreshGuidDropData(Elements, Namespace), UseOneParent, SortPriority);
        }

        protected override void _Link(List<object> Elements)
        {
            base._Link(InteractionHelper.RefreshGuidDropData(Elements, Namespace));
        }

        protected override void OnMemberContentChanged(MeasurementMemberBase[] add, MeasurementMemberBase[] remove)
        {
            // Newly added members that implement IScopeMember copy this container's current
            // SuppressMessages value. Removed members keep theirs, and a null add list is skipped.
            if (add != null) foreach (var item in add.OfType<IScopeMember>()) item.SuppressMessages = SuppressMessages;
            base.OnMemberContentChanged(add, remove);
        }

        protected override bool GetLoadType(XmlReader reader, out Assembly asmbl, out Type type)
        {
            // A "Comment" element is mapped straight to the Comment type and returns true without
            // the base lookup.
            if (reader.Name == "Comment")
            {
                type = typeof(Comment);
                asmbl = type.Assembly;
                return true;
            }
            return base.GetLoadType(reader, out asmbl, out type);
        }

        public bool FindInterpreter(Guid guid, out AcquisitionInterpreter acquisitionInterpreter)
        {
            return ScopeContainerHelper._FindInterpreter(this, guid, out acquisitionInterpreter);
        }

        /// <summary>
        /// Get the <see cref="AcquisitionInterpreter"/> to a given configuration guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public virtual AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            return ScopeContainerHelper._GetInterpeter(this, guid);
        }

        /// <summary>
        /// Common methhod for container to inherit behaviour <see cref="SuppressMessages"/>
        /// </summary>
        /// <param name="memberContainerBase"></param>
        internal static void OnSuppressMessagesChanged(MeasurementMemberContainerBase memberContainerBase)
        {
            // Does nothing unless the container implements IScopeMember. Each IScopeMember
            // sub-member receives the container's value. For example, setting true on a chart sets
            // true on its sub-members, and any that derive from this class pass it on further,
            // because their own setter sees a change.
            var customContainer = memberContainerBase as IScopeMember;
            if (customContainer != null)
            {
                foreach (var cont in memberContainerBase.GetSubMember<IScopeMember>())
                {
                    cont.SuppressMessages = customContainer.SuppressMessages;
                }
            }
        }
    }
}
