namespace TwinCAT.Measurement.Extensibility.Interop.ProjectObserver
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM contract for reading, editing and watching project elements by Guid. Element
    /// configurations pass as XML strings.
    /// </summary>
    [ComImport]
    [Guid("87ED842F-500F-4794-824F-05991FF6C570")]
    [TypeIdentifier]
    public interface IProjectObserver
    {
        /// <summary>
        /// Gets the projects.
        /// </summary>
        IProjectIdentifierCollection Projects { get; }

        /// <summary>
        /// Creates a project.
        /// </summary>
        void CreateProject(string xmlConfig);

        /// <summary>
        /// Adds the element.
        /// </summary>
        /// <param name="parentGuid">The parent unique identifier.</param>
        /// <param name="configType">Type of the configuration.</param>
        /// <param name="xmlConfig">The XML configuration.</param>
        void AddElement(Guid parentGuid, Type configType, string xmlConfig);

        /// <summary>
        /// Updates the full element.
        /// </summary>
        /// <param name="elementGuid">The element unique identifier.</param>
        /// <param name="xmlConfig">The XML configuration.</param>
        void UpdateFullElement(Guid elementGuid, string xmlConfig);

        /// <summary>
        /// Removes the element.
        /// </summary>
        /// <param name="removeGuid">The remove guid.</param>
        void RemoveElement(Guid removeGuid);

        /// <summary>
        /// Gets the element configuration.
        /// </summary>
        /// <param name="elementGuid">The element unique identifier.</param>
        string GetElementConfiguration(Guid elementGuid);

        /// <summary>
        /// Adds the notification.
        /// </summary>
        /// <param name="elementGuid">The element unique identifier.</param>
        /// <param name="action">The content changed action.</param>
        void AddNotification(Guid elementGuid, Action<Guid, string> action);

        /// <summary>
        /// Removes the notification.
        /// </summary>
        /// <param name="elementGuid">The element unique identifier.</param>
        /// <param name="action">The content changed action.</param>
        void RemoveNotification(Guid elementGuid, Action<Guid, string> action);

        /// <summary>
        /// Adds the notification.
        /// </summary>
        /// <param name="elementGuid">The element unique identifier.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="action">The action.</param>
        void AddNotification(Guid elementGuid, string propertyName, Action<Guid, string> action);

        /// <summary>
        /// Removes the notification.
        /// </summary>
        /// <param name="elementGuid">The element unique identifier.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="action">The action.</param>
        void RemoveNotification(Guid elementGuid, string propertyName, Action<Guid, string> action);

        /// <summary>
        /// Adds the notification.
        /// </summary>
        /// <param name="elementGuid">The element unique identifier.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="action">The action.</param>
        void AddNotification(Guid elementGuid, string propertyName, Action<Guid, object> action);

        /// <summary>
        /// Removes the  notification.
        /// </summary>
        /// <param name="elementGuid">The element unique identifier.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="action">The action.</param>
        void RemoveNotification(Guid elementGuid, string propertyName, Action<Guid, object> action);

        /// <summary>
        /// Raises the method.
        /// </summary>
        /// <param name="elementGuid">The element id.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="result">The result.</param>
        /// <param name="parameter">The parameter.</param>
        void RaiseMethod(Guid elementGuid, string methodName, out object result, params object[] parameter);



        /// <summary>
        /// Adds the member content changed handler.
        /// </summary>
        /// <param name="projectIdentifier">Project identifier.</param>
        /// <param name="handler">Handler to be called, when a member changed.</param>
        /// <returns>Handlder identifier.</returns>
        int AddMemberContentChangedHandler(Guid projectIdentifier, MemberContentChangedHandler handler);

        /// <summary>
        /// Removes the member content changed handler.
        /// </summary>
        /// <param name="projectIdentifier">Project identifier.</param>
        /// <param name="handlerId">Handler to be removed.</param>
        void RemoveMemberContentChangedHandler(Guid projectIdentifier, int handlerId);

        /// <summary>
        /// Adds the data change handler.
        /// </summary>
        /// <param name="projectIdentifier">Project identifier.</param>
        /// <param name="handler">Handler to be called, when data changed.</param>
        /// <returns>Handler identifier.</returns>
        int AddDataChangeHandler(Guid projectIdentifier, DataChangeHandler handler);

        /// <summary>
        /// Removes the data change handler.
        /// </summary>
        /// <param name="projectIdentifier">Project identifier.</param>
        /// <param name="handlerId">Handler to be removed.</param>
        void RemoveDataChangeHandler(Guid projectIdentifier, int handlerId);


        /// <summary>
        /// Adds the element update handler.
        /// </summary>
        /// <param name="projectIdentifier">Project identifier.</param>
        /// <param name="handler">Handler to be called, when a member changed.</param>
        /// <returns>Handler identifier.</returns>
        int AddElementUpdateHandler(Guid projectIdentifier, ElementUpdateHandler handler);

        /// <summary>
        /// Removes the element update handler.
        /// </summary>
        /// <param name="projectIdentifier">Project identifier.</param>
        /// <param name="handlerId">Handler to be removed.</param>
        void RemoveElementUpdateHandler(Guid projectIdentifier, int handlerId);

        /// <summary>
        /// Adds the method call handler.
        /// </summary>
        /// <param name="elementId">Project identifier.</param>
        /// <param name="handler">Handler to be called, when a method call occurs.</param>
        /// <returns>Handlder identifier.</returns>
        int AddMethodCallHandler(Guid elementId, MethodCallHandler handler);

        /// <summary>
        /// Removes the method call handler.
        /// </summary>
        /// <param name="elementId">Project identifier.</param>
        /// <param name="handlerId">Handler to be removed.</param>
        void RemoveMethodCallHandler(Guid elementId, int handlerId);

        /// <summary>
        /// Updates the property.
        /// </summary>
        /// <param name="elementGuid">The element id.</param>
        /// <param name="propertyname">The propertyname.</param>
        /// <param name="value">The value.</param>
        void UpdateProperty(Guid elementGuid, string propertyname, object value);
    }
}
