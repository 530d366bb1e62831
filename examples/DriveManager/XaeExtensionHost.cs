using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Examples.DriveManager
{
    /// <summary>
    /// XAE's side of the tree-item extension of 011: XAE hands its tree item and system manager
    /// over COM, where the extension's own embedded copies of the interfaces reach them. Those
    /// copies are local to the extension's assembly, so in process this proxy plays the COM object:
    /// it can be cast to the named interfaces and answers each call through the given function.
    /// </summary>
    public class XaeComObject : RealProxy, IRemotingTypeInfo
    {
        private readonly string[] interfaces;
        private readonly Func<string, object[], object> call;

        private XaeComObject(string[] interfaces, Func<string, object[], object> call)
            : base(typeof(MarshalByRefObject))
        {
            this.interfaces = interfaces;
            this.call = call;
        }

        /// <summary>An object of the extension's interfaces (names in DM2TCatSysManagerLib).</summary>
        public static object Create(Func<string, object[], object> call, params string[] interfaces) =>
            new XaeComObject(interfaces, call).GetTransparentProxy();

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o) => interfaces.Any(i => fromType.FullName == "DM2TCatSysManagerLib." + i);

        public override IMessage Invoke(IMessage msg)
        {
            var m = (IMethodCallMessage)msg;
            return new ReturnMessage(call(m.MethodName, m.Args), null, 0, m.LogicalCallContext, m);
        }
    }
}
