using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Utilities
{
	/// <summary>
	/// Adaptor of an RPC method of the TwinCAT type system (TwinCAT.TypeSystem.IRpcMethod) for the
	/// TargetBrowser framework.
	/// </summary>
	public class AdsMethodAdapter : IMethodInfo
	{
		/// <summary>
		/// Protected and paired with virtual members, so derived adapters can change single members
		/// over the same wrapped method.
		/// </summary>
		protected TypeSystem.IRpcMethod _method;

		public AdsMethodAdapter(TypeSystem.IRpcMethod method)
		{
			_method = method;
		}

		public virtual string Name
		{
			get { return _method.Name; }
		}

		public virtual string Comment
		{
			get { return _method.Comment; }
		}

		public virtual string ReturnType
		{
			get { return _method.ReturnType; }
		}

		public virtual int ReturnTypeSize
		{
			get { return _method.ReturnTypeSize; }
		}

		public virtual ReadOnlyCollection<IMethodParamInfo> ParameterInfos
		{
			// Builds new adapters and a new list on every get. Two reads never return the same
			// instances.
			get { return _method.Parameters.Select(p => (IMethodParamInfo)new AdsMethodParamAdapter(p)).ToList().AsReadOnly(); }
		}
	}

	/// <summary>
	/// Adaptor of a parameter of an RPC method.
	/// </summary>
	public class AdsMethodParamAdapter : IMethodParamInfo
	{
		protected TypeSystem.IRpcMethodParameter _parameter;

		public AdsMethodParamAdapter(TypeSystem.IRpcMethodParameter parameter)
		{
			_parameter = parameter;
		}

		public virtual string Name
		{
			get { return _parameter.Name; }
		}

		public virtual string Comment
		{
			get { return _parameter.Comment; }
		}

		public virtual string TypeName
		{
			get { return _parameter.TypeName; }
		}

		public virtual int Size
		{
			get { return _parameter.Size; }
		}
	}
}
