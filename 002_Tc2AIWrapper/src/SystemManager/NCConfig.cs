/*
 * Builds an object model of the NC configuration from the tree. NCConfig reads its item only when
 * it has exactly one child; it wraps that child and its task children as Tasks and passes axis
 * groups to InitModuels, which wraps each axis as an Axis. Each Axis sorts its own children into
 * encoders, drives, controllers and I/O variables. NcEncoder, NcDrive and NcController each gather
 * only I/O variables. Every wrapper reads its ID from the cached TreeItem, so building the model
 * also produces and deserializes each element's XML. The typed collections dispose their items
 * when the owning object is disposed.
 */
using System;
using System.Collections;
using TCatSysManagerLib;
using CalreTra.TcBaseData;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for NCConfig.
	/// </summary>
	public class NCConfig : SoftwareDevice
	{
		/// <summary>
		/// Filled only during construction by InitModuels and disposed together with this config.
		/// </summary>
		AxisCollection axiss = new AxisCollection();
		public NCConfig(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}

		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			// With zero children or more than one, nothing is read: Address stays at its default
			// and both Tasks and Axiss stay empty.
			if(smTreeItem.ChildCount == 1)
			{
				Address = "500";//only for NC(SAF)
				ITcSmTreeItem2 subItem=null;
				// The break keeps only the first child. It is added to Tasks whatever its item
				// type, and it is also kept in subItem so its own children can be scanned next.
				foreach (var item in smTreeItem)
				{subItem = (ITcSmTreeItem2)item; Tasks.Add(new Task(smAccess, subItem)); break;}
				if(subItem != null)
				{
					// The checks are independent, so a task child adds a second entry to Tasks
					// alongside the first child, and children of any other type are ignored.
					foreach (ITcSmTreeItem2 item in subItem)
					{
						if(item.ItemType == 1) Tasks.Add(new Task(smAccess, item));//Task
						if(item.ItemType == 21) InitModuels(smAccess, item);//Axes
					}
				}
			}
		}

		private void InitModuels(SystemManagerAccess smAccess, ITcSmTreeItem2 item)
		{
			// Axis groups with any other subtype are skipped, so their axes never reach Axiss.
			if(item.ItemSubType == 1)//Axis
			{
				foreach(ITcSmTreeItem2 field in item)
				{
					if(field.ItemType == 22)//Axis
						Axiss.Add(new Axis(smAccess, field));
				}
			}
		}

		public AxisCollection Axiss
		{get{return axiss;}}

		public override void Dispose()
		{
			base.Dispose ();
			axiss.Dispose();
		}
	}

	/// <summary>
	/// Represents one axis. Its child items are split into typed collections during construction,
	/// and the whole subtree is disposed together with it.
	/// </summary>
	public class Axis : SmTreeItemTc2
	{
		int id=0;
		string type = "";
		NcEncoderCollection encoders = new NcEncoderCollection();
		NcDriveCollection drives = new NcDriveCollection();
		NcControllerCollection controllers = new NcControllerCollection();
		IOVariableCollection variables = new IOVariableCollection();
		public Axis(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}

		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			// Reading TreeItem here produces and deserializes this axis's XML, which is then
			// cached on the wrapper.
			id = this.TreeItem.ItemId;
			type = "NCAXIS";

			// Children of any other type are ignored. Several I/O children all feed the same
			// variables list.
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(item.ItemType == 8)//IO
				{
					InitVariables(smAccess, item);
				}
				else if(item.ItemType == 23)//encoder
				{
					encoders.Add(new NcEncoder(smAccess, item));
				}
				else if(item.ItemType == 24)//drive
				{
					drives.Add(new NcDrive(smAccess, item));
				}
				else if(item.ItemType == 25)//controller
				{
					controllers.Add(new NcController(smAccess, item));
				}
			}
		}
		/// <summary>
		/// The setter changes only the cached number; the underlying tree item is not updated.
		/// </summary>
		public int ID{get{return id;} set{id=value;}}
		public string Type{get{return type;}}
		public NcEncoderCollection Encoders{get{return encoders;}}
		public NcDriveCollection Drives{get{return drives;}}
		public NcControllerCollection Controllers{get{return controllers;}}

		private void InitVariables(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(item.ItemType == 7)//IO Variable
				{
					variables.Add(new IOVariable(smAccess, item));
				}
			}
		}

		public IOVariableCollection Variables{get{return variables;}}
		/// <summary>
		/// Returns a new list on each call. It holds the same IOVariable instances as Variables,
		/// filtered to those with a linked item or a linked element. An axis without variables
		/// returns an empty list.
		/// </summary>
		public IOVariableCollection GetLinkedVariables()
		{
			IOVariableCollection varis = new IOVariableCollection();
			for(int i=0; i<variables.Count; ++i)
			{
				if(variables[i].LinkedItem.Count != 0 || variables[i].GetLinkedElements().Count != 0)
					varis.Add(variables[i]);
			}
			return varis;
		}

		public override void Dispose()
		{
			// Releases this axis's own COM item first, then disposes the child wrappers, each of
			// which releases its own item.
			base.Dispose ();
			variables.Dispose();
			drives.Dispose();
			encoders.Dispose();
			controllers.Dispose();
		}
	}

	/// <summary>
	/// Same scheme as Axis but without sub-collections: a fixed type string, the ID from the cached
	/// TreeItem, and the variables found under the I/O children.
	/// </summary>
	public class NcEncoder : SmTreeItemTc2
	{
		int id=0;
		string type = "";
		IOVariableCollection variables = new IOVariableCollection();
		public NcEncoder(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}

		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			id = this.TreeItem.ItemId;
			type = "NCENCODER";

			// Only I/O children are scanned; the variables come from their variable children, one
			// level further down.
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(item.ItemType == 8)//IO
				{
					InitVariables(smAccess, item);
				}
			}
		}

		private void InitVariables(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if (item.ItemType == 7)//IO Variable
				{
					variables.Add(new IOVariable(smAccess, item));
				}
			}
		}

		public int ID{get{return id;} set{id=value;}}
		public string Type{get{return type;}}
		public IOVariableCollection Variables{get{return variables;}}
		/// <summary>
		/// Returns a new filtered list on each call; its items are shared with Variables, so
		/// nothing is copied.
		/// </summary>
		public IOVariableCollection GetLinkedVariables()
		{
			IOVariableCollection varis = new IOVariableCollection();
			for(int i=0; i<variables.Count; ++i)
			{
				if(variables[i].LinkedItem.Count != 0 || variables[i].GetLinkedElements().Count != 0)
					varis.Add(variables[i]);
			}
			return varis;
		}

		public override void Dispose()
		{
			base.Dispose (); 
			variables.Dispose();
		}
	}

	/// <summary>
	/// Typed list of encoders. The indexer casts the stored object, and Add returns the position
	/// assigned by the underlying list.
	/// </summary>
	public class NcEncoderCollection : CollectionBase, IDisposable
	{
		public NcEncoderCollection()
		{
		}

		#region ICollection Members

		public NcEncoder this [int index]
		{
			get {return (NcEncoder) List[index];}
			set {List[index] = value;}
		}
		public int Add (NcEncoder item) 
		{
			return List.Add(item);
		}

		/// <summary>
		/// Disposes every encoder but leaves it in the list, so the entries are still reachable
		/// afterwards.
		/// </summary>
		public void Dispose()
		{
			foreach (NcEncoder item in InnerList)
			{
				item.Dispose();
			}
		}

		#endregion
	}

	/// <summary>
	/// Drive counterpart of NcEncoder, with the type string "NCDRIVE" and the same I/O variable
	/// scan.
	/// </summary>
	public class NcDrive : SmTreeItemTc2
	{
		int id=0;
		string type = "";
		IOVariableCollection variables = new IOVariableCollection();
		public NcDrive(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}
		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			type = "NCDRIVE";
			id = this.TreeItem.ItemId;
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(item.ItemType == 8)//IO
				{
					InitVariables(smAccess, item);
				}
			}
		}

		private void InitVariables(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(item.ItemType == 7)//IO Variable
				{
					variables.Add(new IOVariable(smAccess, item));
				}
			}
		}

		public int ID{get{return id;} set{id=value;}}
		public string Type{get{return type;}}
		public IOVariableCollection Variables{get{return variables;}}
		/// <summary>
		/// Same filter as the other GetLinkedVariables methods: it keeps a variable if it has a
		/// linked item or any linked element.
		/// </summary>
		public IOVariableCollection GetLinkedVariables()
		{
			IOVariableCollection varis = new IOVariableCollection();
			for(int i=0; i<variables.Count; ++i)
			{
				if(variables[i].LinkedItem.Count != 0 || variables[i].GetLinkedElements().Count != 0)
					varis.Add(variables[i]);
			}
			return varis;
		}

		public override void Dispose()
		{
			base.Dispose (); 
			variables.Dispose();
		}
	}

	/// <summary>
	/// Typed list of drives, used by Axis. Dispose disposes each drive in place without clearing
	/// the list.
	/// </summary>
	public class NcDriveCollection : CollectionBase, IDisposable
	{
		public NcDriveCollection()
		{
		}

		#region ICollection Members

		public NcDrive this [int index]
		{
			get {return (NcDrive) List[index];}
			set {List[index] = value;}
		}
		public int Add (NcDrive item) 
		{
			return List.Add(item);
		}

		public void Dispose()
		{
			foreach (NcDrive item in InnerList)
			{
				item.Dispose();
			}
		}

		#endregion
	}

	/// <summary>
	/// Controller counterpart of NcEncoder. Its ID comes from the cached TreeItem, and its
	/// variables come from its I/O children.
	/// </summary>
	public class NcController : SmTreeItemTc2
	{
		int id=0;
		string type = "";
		IOVariableCollection variables = new IOVariableCollection();
		public NcController(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}
		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			id = this.TreeItem.ItemId;
			type = "NCCONTROLLER";
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(item.ItemType == 8)//IO
				{
					InitVariables(smAccess, item);
				}
			}
		}

		private void InitVariables(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(item.ItemType == 7)//IO Variable
				{
					variables.Add(new IOVariable(smAccess, item));
				}
			}
		}

		public int ID{get{return id;} set{id=value;}}
		public string Type{get{return type;}}
		public IOVariableCollection Variables{get{return variables;}}
		public IOVariableCollection GetLinkedVariables()
		{
			IOVariableCollection varis = new IOVariableCollection();
			for(int i=0; i<variables.Count; ++i)
			{
				if(variables[i].LinkedItem.Count != 0 || variables[i].GetLinkedElements().Count != 0)
					varis.Add(variables[i]);
			}
			return varis;
		}

		public override void Dispose()
		{
			base.Dispose (); 
			variables.Dispose();
		}
	}

	/// <summary>
	/// Typed list of controllers. The indexer setter replaces an entry without disposing the old
	/// one.
	/// </summary>
	public class NcControllerCollection : CollectionBase, IDisposable
	{
		public NcControllerCollection()
		{
		}

		#region ICollection Members

		public NcController this [int index]
		{
			get {return (NcController) List[index];}
			set {List[index] = value;}
		}
		public int Add (NcController item) 
		{
			return List.Add(item);
		}

		public void Dispose()
		{
			foreach (NcController item in InnerList)
			{
				item.Dispose();
			}
		}

		#endregion
	}

	/// <summary>
	/// Holds the axes collected by NCConfig. Dispose disposes each axis, which in turn disposes its
	/// encoders, drives, controllers and variables.
	/// </summary>
	public class AxisCollection : CollectionBase, IDisposable
	{
		public AxisCollection()
		{
		}

		#region ICollection Members

		public Axis this [int index]
		{
			get {return (Axis) List[index];}
			set {List[index] = value;}
		}
		public int Add (Axis item) 
		{
			return List.Add(item);
		}

		public void Dispose()
		{
			foreach (Axis item in InnerList)
			{
				item.Dispose();
			}
		}

		#endregion
	}
}
