using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Extensibility.Interop.ProjectObserver;
using TwinCAT.Measurement.Scope.API.Model;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Manages all scope-projects 
    /// </summary>
    public class ScopeProjectObserver : IProjectObserver
    {
        /// <summary>
        /// Stores all scope projects
        /// </summary>
        public List<ScopeProjectBase> _ScopeProjects = new List<ScopeProjectBase>();

        /// <summary>
        /// String actions receive the element's whole XML configuration. Object actions receive the
        /// value of the single observed property.
        /// </summary>
        private List<UpdatePropertyAction<string>> _UpdatePropertyInfo = new List<UpdatePropertyAction<string>>();
        private List<UpdatePropertyAction<object>> _UpdateSinglePropertyInfo = new List<UpdatePropertyAction<object>>();

        // lock for the lists
        private object _updateSingleListLock = new object();
        private object _updateListLock = new object();

        #region Singleton Implementation
        private static ScopeProjectObserver _Instance;

        /// <summary>
        /// Holds the instance of this singleton class
        /// </summary>
        public static ScopeProjectObserver Instance
        {
            get
            {
                // The instance is created on first access.
                if (_Instance == null)
                {
                    _Instance = new ScopeProjectObserver();
                }

                return _Instance;
            }
        }
        #endregion

        /// <summary>
        /// Returns all projects in this measurement item container
        /// </summary>
        /// <returns>Collection</returns>
        private List<IProjectIdentifier> GetAllProjects()
        {
            List<IProjectIdentifier> returnCollection = new List<IProjectIdentifier>();

            foreach (var scopeProject in _ScopeProjects)
            {
                returnCollection.Add(new ProjectIdentifier()
                    {
                        Name = System.IO.Path.GetFileNameWithoutExtension(scopeProject.FilePath),
                        Id = scopeProject.Guid,
                        FilePath = scopeProject.FilePath
                    });
            }

            return returnCollection;
        }

        /// <summary>
        /// Gets all projects
        /// </summary>
        public IProjectIdentifierCollection Projects => new ProjectIdentifierCollection(this.GetAllProjects());

        /// <summary>
        /// Create a new project
        /// </summary>
        /// <param name="xmlConfig">Project config</param>
        public void CreateProject(string xmlConfig)
        {
            // get type from item
            var newItem = new TwinCAT.Measurement.Scope.API.Model.ScopeProject();
            // The configuration is loaded before registration, so the ContainsData check in
            // AddProject sees the loaded state.
            newItem.SetFromString(xmlConfig);
            this.AddProject(newItem);
        }

        /// <summary>
        /// Add element to parent
        /// </summary>
        /// <param name="parentGuid">Parent GUID</param>
        /// <param name="configType">Config type</param>
        /// <param name="xmlConfig">Additional XML Config</param>
        public void AddElement(Guid parentGuid, Type configType, string xmlConfig)
        {
            // create new member of better type
            MeasurementMemberBase newMember = MeasurementMemberLoader.ReadMemberFromXmlConfig(xmlConfig, configType, typeof(ScopeProjectObserver).Assembly);

            // get parent
            MeasurementMemberBase parentMember = this._GetElement(parentGuid);


            // Nothing is added if the XML cannot be read into a member, the parent Guid is
            // unknown, or the parent is not a container.
            if (newMember != null && parentMember != null)
            {
                // add cast for regular container classes

                MeasurementMemberContainerBase container = parentMember as MeasurementMemberContainerBase;

                if (container != null)
                {
                    container.AddMember(newMember);

                }

            }
        }

        /// <summary>
        /// Update the whole element from XML-string
        /// </summary>
        /// <param name="elementGuid">Identifier</param>
        /// <param name="xmlConfig">New configuration</param>
        public void UpdateFullElement(Guid elementGuid, string xmlConfig)
        {
            MeasurementMemberBase measurementToUpdate = this._GetElement(elementGuid);

            if (measurementToUpdate != null)
            {
                measurementToUpdate.SetFromString(xmlConfig);
            }
        }

        /// <summary>
        /// Remove element
        /// </summary>
        /// <param name="removeGuid">Guid to remove</param>
        public void RemoveElement(Guid removeGuid)
        {
            MeasurementMemberBase measurementToRemove = this._GetElement(removeGuid);

            if (measurementToRemove != null)
            {
                // check cast for scope project
                ScopeProject project = measurementToRemove as ScopeProject;

                if (project != null)
                {
                    // check for virtual project
                    if (!File.Exists(project.FilePath))
                    {
                        this._ScopeProjects.Remove(project);
                        project.Dispose();
                    }

                    if (this._ScopeProjects.Contains(project))
                        return;
                }
                else
                { 
                    // standard != project
                    MeasurementMemberContainerBase parent = this._GetParent(measurementToRemove);

                    if (parent != null)
                    {
                        parent.RemoveMember(measurementToRemove);

                        // If the member is still in the parent after RemoveMember, the removal did
                        // not take effect and its notifications are kept. When no parent is found,
                        // the notifications are still removed.
                        if ((parent as MeasurementMemberContainerBase).Contains(measurementToRemove, false))
                            return;
                    }
                }

                // Clears the registrations of the removed element and, recursively, those of all
                // its sub-members.
                this.RemoveNotificationsFromElement(measurementToRemove);
            }
        }

        /// <summary>
        /// Get configuration 
        /// </summary>
        /// <param name="elementGuid">Identifier</param>
        /// <returns>XML configuration or String.Empty</returns>
        public string GetElementConfiguration(Guid elementGuid)
        {
            // An unknown Guid yields String.Empty, not null.
            return this._GetElement(elementGuid)?.WriteToString() ?? String.Empty;
        }

        /// <summary>
        /// Add action to notify on changes
        /// </summary>
        /// <param name="elementGuid">Element Guid</param>
        /// <param name="action">Action to execute on change</param>
        public void AddNotification(Guid elementGuid, Action<Guid, string> action)
        {
            lock (_updateListLock)
            {
                // A second registration of the same element and action is not stored. The empty
                // property name means "any serialized property" in Member_PropertyChanged.
                bool existsAlready = _UpdatePropertyInfo.Any(x => x.ElementGuid == elementGuid);
                if (!_UpdatePropertyInfo.Any(x => ((x.ElementGuid == elementGuid) && (x.Action == action))))
                {
                    _UpdatePropertyInfo.Add(new UpdatePropertyAction<string>(elementGuid, "", action));
                }

                // add direct property change notification
                MeasurementMemberBase element = this._GetElement(elementGuid);

                if (element != null && !existsAlready)
                {
                    element.PropertyChanged += new PropertyChangedEventHandler(Member_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Add action to notify on changes
        /// </summary>
        /// <param name="elementGuid">Element Guid</param>
        /// <param name="propertyName">Property to observe, or String.Empty</param>
        /// <param name="action">Action to execute on change</param>
        public void AddNotification(Guid elementGuid, string propertyName, Action<Guid, string> action)
        {
            lock (_updateListLock)
            {
                bool existsAlready = _UpdatePropertyInfo.Any(x => x.ElementGuid == elementGuid);
                _UpdatePropertyInfo.Add(new UpdatePropertyAction<string>(elementGuid, propertyName, action));

                // add direct property change notification
                MeasurementMemberBase element = this._GetElement(elementGuid);

                if (element != null && !existsAlready)
                {
                    element.PropertyChanged += new PropertyChangedEventHandler(Member_PropertyChanged);
                }
            }
        }

        public void AddNotification(Guid elementGuid, string propertyName, Action<Guid, object> action)
        {
            lock (_updateSingleListLock)
            {
                // PropertyChanged is subscribed only for the first object registration of an
                // element. Member_SinglePropertyChanged then runs once per change, however many
                // object actions that element has.
                bool existsAlready = _UpdateSinglePropertyInfo.Any(x => x.ElementGuid == elementGuid);

                _UpdateSinglePropertyInfo.Add(new UpdatePropertyAction<object>(elementGuid, propertyName, action));

                MeasurementMemberBase element = this._GetElement(elementGuid);

                if (element != null && !existsAlready)
                {
                    element.PropertyChanged += new PropertyChangedEventHandler(Member_SinglePropertyChanged);
                }
            }
        }

        /// <summary>
        /// Remove the action
        /// </summary>
        /// <param name="elementGuid">Element Guid</param>
        /// <param name="action">Action to execute on change</param>
        public void RemoveNotification(Guid elementGuid, Action<Guid, string> action)
        {
            // Only matches registrations made with an empty property name, which is what the
            // two-argument AddNotification stores.
            this.RemoveNotification(elementGuid, "", action);
        }

        /// <summary>
        /// Remove the action
        /// </summary>
        /// <param name="elementGuid">Element Guid</param>
        /// <param name="propertyName">Property to observe, or String.Empty</param>
        /// <param name="action">Action to execute on change</param>
        public void RemoveNotification(Guid elementGuid, string propertyName, Action<Guid, string> action)
        {
            lock (_updateListLock)
            {
                // An entry is removed only when element, action and property name all match. Once
                // no string registration is left for the element, its PropertyChanged subscription
                // is dropped.
                _UpdatePropertyInfo.RemoveAll(x => (x.ElementGuid == elementGuid) && (x.Action == action) && (x.PropertyName == propertyName));

                if (_UpdatePropertyInfo.Where(x => x.ElementGuid == elementGuid).Count() == 0)
                {
                    // remove direct property change notification
                    MeasurementMemberBase element = this._GetElement(elementGuid);

                    if (element != null)
                    {
                        element.PropertyChanged -= new PropertyChangedEventHandler(Member_PropertyChanged);
                    }
                }
            }
        }

        public void RemoveNotification(Guid elementGuid, string propertyName, Action<Guid, object> action)
        {
            lock (_updateSingleListLock)
            {
                _UpdateSinglePropertyInfo.RemoveAll(x => x.ElementGuid == elementGuid && x.Action == action && x.PropertyName == propertyName);

                // Once the last object registration for this element is gone, the single
                // subscription made on the first registration is removed.
                if (_UpdateSinglePropertyInfo.Where(x => x.ElementGuid == elementGuid).Count() == 0)
                {
                    MeasurementMemberBase element = this._GetElement(elementGuid);

                    if (element != null)
                    {
                        element.PropertyChanged -= new PropertyChangedEventHandler(Member_SinglePropertyChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Raise a method on an element
        /// </summary>
        /// <param name="elementGuid">Element to raise a method on</param>
        /// <param name="methodName">Method name</param>
        /// <param name="result">Result of the method</param>
        /// <param name="parameters">List of parameters</param>
        void IProjectObserver.RaiseMethod(Guid elementGuid, string methodName, out object result, params object[] parameters)
        {
            result = this.RaiseMethod(elementGuid, methodName, parameters);
        }

        /// <summary>
        /// Raise a method on an element
        /// </summary>
        /// <param name="elementGuid">Element to raise a method on</param>
        /// <param name="methodName">Method name</param>
        /// <param name="parameter">List of parameters</param>
        public object RaiseMethod(Guid elementGuid, string methodName, params object[] parameter)
        {
            object result = null;
            MeasurementMemberBase element = _GetElement(elementGuid);
            if (element == null)
                return null;

            List<Type> listOfParameters = new List<Type>();
            foreach (var param in parameter)
            {
                listOfParameters.Add(param.GetType());
            }

            // The overload is chosen from the runtime types of the arguments. If no method
            // matches, or the element is unknown, null is returned, just as for a void method.
            var method = element.GetType().GetMethod(methodName, listOfParameters.ToArray());

            if (method != null)
            {
                result = method.Invoke(element, parameter);
            }

            return result;
        }

        /// <summary>
        /// Updates the property value (welcome to the .net typing system :-/), if the property can not get reflected with "nice" typing, reflect by ignoring typing conversion
        /// </summary>
        /// <param name="elementGuid">Guid of object with property</param>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="value">New value</param>
        public void UpdateProperty(Guid elementGuid, string propertyName, Object value)
        {
            MeasurementMemberBase element = _GetElement(elementGuid);
            if (element == null)
                return;

            // Lookup order: public property, then non-public instance property, then properties
            // declared on the element's interfaces. The interface step finds explicitly
            // implemented members.
            PropertyInfo info = element.GetType().GetProperty(propertyName);
            if (info == null)
            {
                info = element.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic);
            }
            if (info == null)
            {
                var interfaces = element.GetType().GetInterfaces();
                foreach (var iter in interfaces)
                {
                    info = iter.GetProperty(propertyName);
                    if (info != null)
                        break;
                }
            }

            // The value is assigned without conversion. A value of the wrong type makes SetValue
            // throw.
            if (info != null)
                info.SetValue(element, value);


            if (info == null)
            {
                // Last resort is a non-public instance field with the same name. If nothing
                // matches, the call does nothing.
                System.Reflection.FieldInfo fieldInfo = element.GetType().GetField(propertyName, BindingFlags.Instance | BindingFlags.NonPublic);
                if (fieldInfo != null)
                {
                    fieldInfo.SetValue(element, value);
                }
            }
        }

        /// <summary>
        /// Registers a new method call handler.
        /// </summary>
        /// <param name="elementID">The id of the element where the method is attached to.</param>
        /// <param name="handler">The handler object that contains the handle method and the
        /// name of the method to raise.</param>
        /// <returns>Returns the internal id of this handler. Guaranteed to be unique per handler
        /// in this class.</returns>
        public Int32 AddMethodCallHandler(Guid elementID, MethodCallHandler handler)
        {
            return -1;
        }

        /// <summary>
        /// Removes an existing method call handler.
        /// </summary>
        /// <param name="elementID">The id of the element where the method is attached to.</param>
        /// <param name="handlerId">The id of the handler to remove.</param>
        public void RemoveMethodCallHandler(Guid elementID, Int32 handlerId)
        {
        }
        
        /// <summary>
        /// Registers a new content changed handler.
        /// </summary>
        /// <param name="scopeId">
        /// The id of the element that contains the sub-elements the event is raised for or an empty Guid.
        /// </param>
        /// <param name="handler">The handler object.</param>
        /// <returns>Returns the internal id of this handler. Guaranteed to be unique per handler
        /// in this class.</returns>
        /// <remarks>Only content added by a call of <see cref="IProjectObserver.AddElement"/>
        /// is monitored. Additionally, changes to children of an added item are not
        /// monitored</remarks>
        public Int32 AddMemberContentChangedHandler(Guid scopeId, MemberContentChangedHandler handler)
        {
            if (handler == null)
                return -1;

            var project = ProjectByGuid(scopeId);

            // -1 means no handler was registered, either because the handler is null or because
            // scopeId is not the Guid of a registered project. The Remove methods treat -1 as a
            // no-op.
            return project?.AddMemberContentChangedHandler(handler) ?? -1;
        }

        /// <summary>
        /// Removes a content changed handler.
        /// </summary>
        /// <param name="scopeId">The id of the element that contains the sub-elements the event is raised for. Empty Guid if
        /// the handler is for model changes</param>
        /// <param name="handlerId">The id of the handler to remove.</param>
        public void RemoveMemberContentChangedHandler(Guid scopeId, Int32 handlerId)
        {
            // -1 is the failure value returned by the Add methods, so there is nothing to remove.
            if (handlerId == -1)
                return;

            var project = ProjectByGuid(scopeId);

            project?.RemoveMemberContentChangedHandler(handlerId);
        }

        /// <summary>
        /// Adds a new data change event handler for element data changes.
        /// </summary>
        /// <param name="scopeId">The id (empty in this case) of this project.</param>
        /// <param name="handler">The handler object.</param>
        /// <returns>Returns the internal id of this handler. Guaranteed to be unique per handler
        /// in this class.</returns>
        /// <remarks>
        /// The interface will emit an event for the children of the element which have implemented
        /// the data source or even data/signal state source interfaces
        /// </remarks>
        public Int32 AddElementUpdateHandler(Guid scopeId, ElementUpdateHandler handler)
        {
            if (handler == null)
                return -1;

            var project = ProjectByGuid(scopeId);

            return project?.AddElementUpdateHandler(handler) ?? -1;
        }

        /// <summary>
        /// Removes an element data change event handler.
        /// </summary>
        /// <param name="scopeId">The id of this project.</param>
        /// <param name="handlerId">The id of the handler to remove.</param>
        public void RemoveElementUpdateHandler(Guid scopeId, Int32 handlerId)
        {
            if (handlerId == -1)
                return;

            var project = ProjectByGuid(scopeId);

            project?.RemoveElementUpdateHandler(handlerId);
        }

        /// <summary>
        /// Register a new data value change handler.
        /// </summary>
        /// <param name="scopeId">The id of the scope with elements for which the data change event 
        /// will be raised (must always be an empty guid, because on element data/signalstate events
        /// are supported).</param>
        /// <param name="handler">The handler object.</param>
        /// <returns>The unique id of this connection. This can be used to disconnect this connection.</returns>
        public Int32 AddDataChangeHandler(Guid scopeId, DataChangeHandler handler)
        {
            if (handler == null)
                return -1;

            var project = ProjectByGuid(scopeId);

            return project?.AddDataChangeHandler(handler) ?? -1;
        }

        /// <summary>
        /// Removes a data change event handler.
        /// </summary>
        /// <param name="scopeId">The id of the scope with elements for which the data change event 
        /// will be raised (must always be an empty guid, because on element data/signalstate events
        /// are supported).</param>
        /// <param name="handlerId">The id of the handler to remove.</param>
        public void RemoveDataChangeHandler(Guid scopeId, Int32 handlerId)
        {
            if (handlerId == -1)
                return;

            var project = ProjectByGuid(scopeId);

            project?.RemoveDataChangeHandler(handlerId);
        }

        /// <summary>
        /// Find the parent of a member (replace with container stuff)
        /// </summary>
        /// <param name="child">Search starts here</param>
        /// <returns>Measurement member or null</returns>
        private MeasurementMemberContainerBase _GetParent(MeasurementMemberBase child)
        {
            foreach (var scopeProject in _ScopeProjects)
            {
                // Only projects in the same namespace as the child are searched, and the first
                // parent found wins.
                if (scopeProject.Namespace == child.Namespace)
                {
                    MeasurementMemberContainerBase returnMember = scopeProject.FindParent(child, 1);

                    if (returnMember != null)
                        return returnMember;
                }
            }
            return null;
        }

        /// <summary>
        /// Get measurement element by GUID
        /// </summary>
        /// <param name="elementGuid">Element GUID</param>
        /// <returns>Element or null</returns>
        private MeasurementMemberBase _GetElement(Guid elementGuid)
        {
            // Projects are searched in registration order and each tree depth-first. The first
            // element with the Guid is returned, so a duplicate Guid in a later project is never
            // reached.
            foreach (var scopeProject in _ScopeProjects)
            {
                // project itself
                if (scopeProject.Guid == elementGuid)
                {
                    return scopeProject as MeasurementMemberBase;
                }

                MeasurementMemberBase child = FindElement(scopeProject, elementGuid);

                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        private MeasurementMemberBase FindElement(MeasurementMemberContainerBase container, Guid elementGuid)
        {
            // first check the container
            if (container.Guid == elementGuid)
            {
                return container;
            }

            // A sub-container's own Guid is compared inside the recursive call. Only leaf members
            // are compared here.
            foreach (MeasurementMemberBase child in container.SubMember)
            {
                MeasurementMemberContainerBase subContainer = child as MeasurementMemberContainerBase;

                if (subContainer != null)
                {
                    MeasurementMemberBase returnValue = FindElement(subContainer, elementGuid);

                    if (returnValue != null)
                        return returnValue;
                }
                else
                {
                    if (child.Guid == elementGuid)
                        return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Event handler for changes on memberElements
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Member_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MeasurementMemberBase memberBase = sender as MeasurementMemberBase;
            if (memberBase != null)
            {
                // do not raise recursive stuff because property is changed from outside
                if (e.PropertyName == "ProjectState")
                {
                    if (!(memberBase is MeasurementProjectBase))
                    {
                        return;
                    }
                }

                List<UpdatePropertyAction<string>> updateActions;
                lock (_updateListLock)
                {
                    // The matching registrations are copied under the lock and invoked outside it.
                    // Callbacks may then add or remove notifications without changing a list that
                    // is being enumerated.
                    updateActions = _UpdatePropertyInfo.Where(x => x.ElementGuid == memberBase.Guid).ToList();
                }

                foreach (UpdatePropertyAction<string> updateAction in updateActions)
                {
                    // A string action fires on an exact property-name match, or, when registered
                    // with an empty name, on any property of the element that is not marked
                    // XmlIgnore, so only changes that alter the serialized XML are reported. The
                    // callback receives the element's full XML configuration rather than the
                    // changed value. Every matching string action is invoked.
                    if (String.Equals(e.PropertyName, updateAction.PropertyName) || (String.IsNullOrEmpty(updateAction.PropertyName) && (String.IsNullOrEmpty(e.PropertyName) || (memberBase.GetType().GetProperty(e.PropertyName) != null && memberBase.GetType().GetProperty(e.PropertyName).GetCustomAttribute(typeof(XmlIgnoreAttribute)) == null))))
                    {
                        string xmlConfiguration = memberBase.WriteToString();
                        updateAction.Action.Invoke(((MeasurementMemberBase)sender).Guid, xmlConfiguration);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for changes on memberElements with object actions
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Member_SinglePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MeasurementMemberBase memberBase = sender as MeasurementMemberBase;
            // do not raise recursive stuff because property is changed from outside
            if (memberBase != null && (e.PropertyName != "ProjectState" || memberBase is MeasurementProjectBase))
            {
                List<UpdatePropertyAction<object>> updateSingleActions;

                lock (_updateSingleListLock)
                {
                    updateSingleActions = _UpdateSinglePropertyInfo.Where(x => x.ElementGuid == memberBase.Guid).ToList();
                }

                foreach (UpdatePropertyAction<object> updateAction in updateSingleActions)
                {
                    if (String.IsNullOrEmpty(updateAction.PropertyName) || String.Equals(e.PropertyName, updateAction.PropertyName))
                    {
                        try
                        {
                            // For WaitForAnalytics the action receives null instead of the
                            // property value, so the property is never read for it.
                            string propertyName = String.IsNullOrEmpty(updateAction.PropertyName) ? e.PropertyName : updateAction.PropertyName;
                            if (propertyName.Equals("WaitForAnalytics"))
                            {
                                updateAction.Action.Invoke(((MeasurementMemberBase)sender).Guid, null);
                            }
                            else
                            {
                                // The value is read by name from the sender's public properties
                                // and passed on unconverted. Any exception here, from the lookup,
                                // the read or the callback, is swallowed by the catch below.
                                updateAction.Action.Invoke(((MeasurementMemberBase)sender).Guid, sender.GetType().GetProperty(propertyName).GetValue(sender, null));

                            }
                        }
                        catch (Exception)
                        {
                            // cannot convert to invoke parameter types
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes all notifications of elements of member 
        /// </summary>
        /// <param name="toRemove">Member to start from</param>
        private void RemoveNotificationsFromElement(MeasurementMemberBase toRemove)
        {
            // remove the notification from the element itself
            toRemove.PropertyChanged -= new PropertyChangedEventHandler(Member_PropertyChanged);
            toRemove.PropertyChanged -= new PropertyChangedEventHandler(Member_SinglePropertyChanged);

            lock (_updateListLock)
            {
                // Every registration for this element is removed, whatever its property name or
                // action.
                _UpdatePropertyInfo.RemoveAll(x => x.ElementGuid == toRemove.Guid);
            }

            lock (_updateSingleListLock)
            {
                _UpdateSinglePropertyInfo.RemoveAll(x => x.ElementGuid == toRemove.Guid);
            }

            MeasurementMemberContainerBase containerMemberBase = toRemove as MeasurementMemberContainerBase;

            // handle container, remove all notification from sub elements
            if (containerMemberBase != null)
            {
                // Recurses into sub-members so nested elements lose their registrations too.
                foreach (var section in containerMemberBase.SubMember)
                {
                    RemoveNotificationsFromElement(section);
                }
            }
        }

        /// <summary>
        /// Find scope project by GUID
        /// </summary>
        /// <param name="scopeGuid">GUID of scope project</param>
        /// <returns>Scope project / null</returns>
        private ScopeProjectBase ProjectByGuid(Guid scopeGuid)
        {
            // Only top-level projects are matched. Element Guids inside a project are not found
            // here.
            return _ScopeProjects.FirstOrDefault(x => x.Guid == scopeGuid);
        }

        /// <summary>
        /// Add a project to notifications
        /// </summary>
        /// <param name="scopeProject">New scope project</param>
        public void AddProject(ScopeProjectBase scopeProject)
        {
            // Adding the same instance twice has no effect.
            if (!this._ScopeProjects.Contains(scopeProject))
            {          
                // Projects that already contain data are not registered. A ScopeProjectBase that
                // is not a ScopeProject is always registered, because the null check yields false.
                if (!((scopeProject as ScopeProject)?.ContainsData ?? false))
                {
                    this._ScopeProjects.Add(scopeProject);
                }
            }
        }

        /// <summary>
        /// Remove a project from notifications and clear all handler.
        /// </summary>
        /// <param name="scopeProject">Scope project</param>
        public void RemoveProject(ScopeProjectBase scopeProject)
        {
            this._ScopeProjects.Remove(scopeProject);
            // Handlers are cleared even when the project was not in the list.
            scopeProject.ClearAllHandler();
        }


        internal class UpdateEventArgs : IUpdateEventArgs
        {
            public UpdateEventArgs(Guid elementId) { ElementId = elementId; }

            public Guid ElementId { get; private set; }
        }

        internal class DataEventArgs : IDataEventArgs
        {
            public DataEventArgs(Guid elementId, object value)
            {
                ElementId = elementId;
                Value = value;
            }

            public Guid ElementId { get; private set; }

            public object Value { get; private set; }

            /// <summary>
            /// The value is exposed both as a property and through an out parameter.
            /// </summary>
            public void GetValue(out object value)
            {
                value = Value;
            }
        }

        internal class MemberContentChangedEventArgs : IMemberContentChangedEventArgs
        {
            public MemberContentChangedEventArgs(Guid parentElement,
                IReadOnlyCollection<string> newElementConfigurations,
                IReadOnlyCollection<Guid> removedElements)
            {
                ParentElement = parentElement;
                NewElementConfigurations = newElementConfigurations;
                RemovedElements = removedElements;
            }

            public Guid ParentElement { get; private set; }

            public IReadOnlyCollection<string> NewElementConfigurations { get; private set; }

            public IReadOnlyCollection<Guid> RemovedElements { get; private set; }
        }
    }
}
