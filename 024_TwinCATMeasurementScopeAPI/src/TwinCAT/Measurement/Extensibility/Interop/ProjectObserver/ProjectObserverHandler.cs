namespace TwinCAT.Measurement.Extensibility.Interop.ProjectObserver
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Handler to observe changes of the content of a member.
    /// </summary>
    [TypeIdentifier("49F977C5-DDAE-4907-B87A-BD663C943215", "TwinCAT.Measurement.Extensibility.Interop.ProjectObserver.MemberContentChangedHandler")]
    public delegate void MemberContentChangedHandler(object sender, IMemberContentChangedEventArgs args);


    /// <summary>
    /// Handler to handle data changes
    /// </summary>
    [TypeIdentifier("49F977C5-DDAE-4907-B87A-BD663C943215", "TwinCAT.Measurement.Extensibility.Interop.ProjectObserver.DataChangeHandler")]
    public delegate void DataChangeHandler(object sender, IDataEventArgs args);

    /// <summary>
    /// Handler to observe update full configuration
    /// </summary>
    [TypeIdentifier("49F977C5-DDAE-4907-B87A-BD663C943215", "TwinCAT.Measurement.Extensibility.Interop.ProjectObserver.ElementUpdateHandler")]
    public delegate void ElementUpdateHandler(object sender, IUpdateEventArgs args);

    /// <summary>
    /// Delegate for method call notifications, registered per element through AddMethodCallHandler.
    /// </summary>
    [TypeIdentifier("49F977C5-DDAE-4907-B87A-BD663C943215", "TwinCAT.Measurement.Extensibility.Interop.ProjectObserver.MethodCallHandler")]
    public delegate void MethodCallHandler(object sender, IMethodCallEventArgs args);
}
