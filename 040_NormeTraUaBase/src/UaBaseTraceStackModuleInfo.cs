using System.ServiceModel;


namespace NormeTra.UaBase
{
    /// <summary>
    /// The StackModuleInfo
    /// </summary>
    internal sealed class TraceStackModuleInfo
    {
        /// <summary>
        /// The Name.
        /// </summary>
        public string Name
        {
            get
            {
                // Returns "TraceStackModuleInfo", the name used for this module's trace output.
                return typeof(TraceStackModuleInfo).Name;
            }
        }
    }

    /// <summary>
    /// The trace singleton for the module.
    /// </summary>
    internal sealed class TraceForStackModule : TraceBase<TraceStackModuleInfo>
    {
    }
}
