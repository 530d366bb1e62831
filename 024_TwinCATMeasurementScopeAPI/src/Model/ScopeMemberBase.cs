/*
 * Scope chart elements share this base on top of MeasurementMemberBase. It reads the project state
 * as a ScopeViewState and lets subclasses ask a subscriber to leave online mode through a
 * disconnect request. Property types that SerializationHelper accepts are written and read through
 * it. Each message raised here is logged before the base raises it. Drop data is refreshed with
 * the element's Namespace before drag-and-drop interaction or linking.
 */
using System;
using TwinCAT.Measurement.ProjectBase;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using TwinCAT.Measurement.Scope.API.Helper;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Base Class which provides basic functions and properties for a 
    /// Drag and Drop and UndoRedo save Chart element
    /// </summary>
    public abstract class ScopeMemberBase : MeasurementMemberBase, IScopeMemberInternal, IScopeMember
    {
        #region Members

        bool _SuppressMessages;                

        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        protected ScopeMemberBase()
            : base()
        { }


        /// <summary>
        /// Copy Constructor
        /// </summary>
        protected ScopeMemberBase(MeasurementMemberBase iMem)
            : base(iMem)
        { }
        #endregion

        /// <summary>
        /// The State of the actual TwinCAT routine (config,online,offline)
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public ScopeViewState ScopeState
        {
            // The base ProjectState is cast as it stands, so its value is read directly as a
            // ScopeViewState.
            get { return (ScopeViewState)ProjectState; }
        }

        internal event EventHandler RequestDisconnect;
        /// <summary>
        /// The explicit interface event adds to and removes from the same internal delegate list,
        /// so subscribers through IScopeMemberInternal are the ones TryDisconnect invokes.
        /// </summary>
        event EventHandler IScopeMemberInternal.RequestDisconnect
        {
            add { RequestDisconnect += value; }
            remove { RequestDisconnect -= value; }
        }

        #region SuppressMessages
        [System.Xml.Serialization.XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool SuppressMessages
        {
            get { return _SuppressMessages; }
            set 
            {
                // The change hook runs only when the value actually differs, so setting the same
                // value twice raises it once.
                if (value != _SuppressMessages)
                {
                    _SuppressMessages = value;
                    OnSuppressMessagesChanged();
                }
            }

        }
        void OnSuppressMessagesChanged()
        {
        }
        #endregion

        #region HelpString
        /// <summary>
        /// This is the default help topic key. Only this assembly can replace it, through the
        /// internal setter.
        /// </summary>
        string _HelpString = "ScopeView_ScopeNode";
        /// <summary>
        /// String for the help page in the help
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public string HelpString
        {
            get { return _HelpString; }
            internal set
            {
                if (HelpString != value)
                {
                    _HelpString = value;
                }
            }
        }
        #endregion

        #region DisableNameCheck
        internal bool _DisableNameCheck = false;
        [System.Xml.Serialization.XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool DisableNameCheck
        {
            set { _DisableNameCheck = value; }
            get { return _DisableNameCheck; }
        }
        #endregion
       
        /// <summary>
        /// Methods for updating the property attributes dynamically
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            //Default Attributes for properties
            base.UpdatePropertyAttributes();

            //FilePath hold in scope project
            this.SetBrowsable(false, new string[]{"FilePath", "Name", "Title", "ProjectState", "Comment"});
        }

        /// <summary>
        /// Try to switch the online connection into config mode.
        /// </summary>
        /// <returns></returns>
        protected virtual bool TryDisconnect()
        {
            // In Config mode there is nothing to disconnect, so the method returns true at once.
            if (ScopeState != ScopeViewState.Config)
            {
                if (this.RequestDisconnect != null)
                {
                    // The handler is expected to switch modes synchronously. The state is read
                    // again afterwards, so the result is true only if some handler really reached
                    // Config.
                    RequestDisconnect(this, EventArgs.Empty);
                    return ScopeState == ScopeViewState.Config;
                }
                else
                {
                    // With no subscriber, the method still returns true even though the state is
                    // not Config.
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        #region Serialization
        protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
        {
            // SerializationHelper has precedence, and the base writer handles only types it cannot
            // serialize.
            if (SerializationHelper.CanSerialize(type))
            {
                SerializationHelper.Serialize(name, type, val, writer);
            }
            else
            {
                base.WriteProperty(name, type, val, writer);
            }
        }

        protected override void ReadXmlProperty(System.Xml.XmlReader reader, PropertyInfo pInfo, string name)
        {
            if (SerializationHelper.CanSerialize(pInfo.PropertyType))
            {
                try
                {
                    // The value is read under the property's own name, not the name parameter, and
                    // is assigned through reflection.
                    object val = SerializationHelper.Deserialize(pInfo.PropertyType, reader, pInfo.Name);
                    pInfo.SetValue(this, val, null);
                }
                catch (InvalidValueException ex)
                {
                    // An InvalidValueException becomes a warning, and the property keeps its
                    // previous value. Other exceptions propagate to the caller.
                    RaiseMessage(ex.Message, MessageEventArgs.MessageType.Warning);
                }
            }
            else
            {
                base.ReadXmlProperty(reader, pInfo, name);
            }
        }
        #endregion

        #region Commands
        public override MenuCommand[] GetCommands()
        {
            // get existing from parent
            List<MenuCommand> lstCommands = new List<MenuCommand>(base.GetCommands());

            // append own commands
            lstCommands.Add(new MenuCommand("ClearErrorList", null));

            return lstCommands.ToArray();
        }
        #endregion

        protected override void RaiseMessage(string message, MessageEventArgs.MessageType type)
        {
            // Each message is written to the logging manager first, with its severity mapped from
            // the message type, the source "Scope View", this element and its Namespace. It is
            // then raised normally.
            Logging.LoggingManager.LogLine(new ScopeLog(message, ScopeLogger.MesseTypeToSeverity(type)
                , null, "Scope View", null, this, this.Namespace));
            base.RaiseMessage(message, type);
        }

        #region Drag & Drop
        protected override InteractionType _PrepaireInteraction(List<object> Elements, uint KeyState)
        {
            // The dropped elements are refreshed against this element's Namespace before the base
            // decides the interaction type from them and the key state.
            return base._PrepaireInteraction(InteractionHelper.RefreshGuidDropData(Elements, Namespace), KeyState);
        }
        protected override void _Link(List<object> Elements)
        {
            // Linking uses the same Namespace refresh as the interaction check, so both steps see
            // the same elements.
            base._Link(InteractionHelper.RefreshGuidDropData(Elements, Namespace));
        }
        #endregion
    }
}
