/*
 * Wraps one COM tree item of the System Manager, forwarding name, comment, disabled state and type
 * to it. Each child, parent, created, imported or linked item is returned as a new wrapper that
 * the caller owns. In import mode of the shared SystemManagerAccess, every wrapper adds itself to
 * activeTreeItems when built and removes itself on Dispose. The item's XML is deserialized once
 * into a cached TreeItem that subclasses read their settings from. COM errors from create, delete,
 * import and XML calls are traced; the listed "not found" or "invalid type" codes become warnings,
 * and any other code becomes a CompilationErrorException.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using CalreTra.TcBaseData;
using Tc2AIWrapper.Diagnostics;
using TCatSysManagerLib;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for SmTreeItemTc2.
	/// </summary>
	public class SmTreeItemTc2 : IDisposable
	{
		private SystemManagerAccess smAccess = null;
		/// <summary>
		/// Set to null by Dispose, so every forwarding member fails if it is used after disposal.
		/// </summary>
		public ITcSmTreeItem2 smTreeItem;
		TreeItem treeItem = null;

		public SmTreeItemTc2(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			this.smTreeItem = smTreeItem;
			this.smAccess = smAccess;
			// The wrapper instance itself is the key; Dispose removes it again, which keeps the
			// registry limited to live wrappers.
			if(smAccess.IsImport)
				smAccess.activeTreeItems.Add(this, null);
		}

		public string Name
		{
			get{return smTreeItem.Name;}
			set{smTreeItem.Name = value;}
		}

		public string Comment
		{
			get{return smTreeItem.Comment;}
			set{smTreeItem.Comment = value;}
		}

		public int Disabled
		{
			get{return (int)smTreeItem.Disabled;}
			// Plain casts between int and DISABLED_STATE; the value is not range-checked.
			set{smTreeItem.Disabled = (DISABLED_STATE)value;}
		}


		public int ItemType
		{
			get{return smTreeItem.ItemType;}
		}

		public int ItemSubType
		{
			get{return smTreeItem.ItemSubType;}
			set{smTreeItem.ItemSubType = value;}
		}
		public string ItemSubTypeName
		{
			get{return smTreeItem.ItemSubTypeName;}
		}


		/// <summary>
		/// Builds new wrappers on every call. Disposing the returned collection releases them all.
		/// </summary>
		public SmTreeItemTc2Collection GetChilds()
		{
			SmTreeItemTc2Collection childs = new SmTreeItemTc2Collection();
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				childs.Add(new SmTreeItemTc2(smAccess, item));
			}
			return childs;
		}

		/// <summary>
		/// Counts from zero in enumeration order. For example, index 2 wraps the third child and
		/// releases the COM references of all the others. It returns null when the index is
		/// negative or not below the number of children.
		/// </summary>
		public SmTreeItemTc2 GetRealChild(int index)
		{
			SmTreeItemTc2 nextChild = null;
			int i=0;
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(i==index) {nextChild = new SmTreeItemTc2(smAccess, item);}
				else if (System.Runtime.InteropServices.Marshal.IsComObject(item)) System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
				++i;
			}
			return nextChild;
		}

		public string PathName
		{
			get{return smTreeItem.PathName;}
		}

		public SmTreeItemTc2 Parent
		{
			// Every read creates a new wrapper, so two reads give two distinct objects that each
			// need disposing.
			get{return new SmTreeItemTc2(smAccess, (ITcSmTreeItem2) smTreeItem.Parent);}
		}

		public SmTreeItemTc2 GetChild(int index)
		{
			// Any exception is turned into null, so a missing child and a COM failure look the
			// same to the caller.
			try
			{
				return new SmTreeItemTc2(smAccess, (ITcSmTreeItem2) smTreeItem.get_Child(index));}
			catch
			{
				return null;
			}
		}

		public SmTreeItemTc2 LookupChild(string bstrName)
		{
			try
			{
				return new SmTreeItemTc2(smAccess, (ITcSmTreeItem2) smTreeItem.LookupChild(bstrName));}
			catch
			{
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			try
			{
				// Lets foreach run directly over the wrapper; it yields null if the COM call
				// fails.
				return smTreeItem.GetEnumerator();}
			catch
			{
				return null;
			}
		}
		

		public int ChildCount
		{
			get
			{
				// Only NotImplementedException becomes 0; any other error reaches the caller.
				try
				{
					return smTreeItem.ChildCount;}
				catch(NotImplementedException)
				{
					return 0;
				}
			}
		}

		public SmTreeItemTc2 CreateChild(string name, int subType, string before, object vInfo)
		{
			return new SmTreeItemTc2(smAccess, (ITcSmTreeItem2) smTreeItem.CreateChild(name, subType, before, vInfo));
		}

		public SmTreeItemTc2 CreateChild(string name, int subType, string before)
		{
			// This overload passes null as vInfo. The two-argument overload passes "" for before.
			return new SmTreeItemTc2(smAccess, (ITcSmTreeItem2) smTreeItem.CreateChild(name, subType, before, null));
		}

		public SmTreeItemTc2 CreateChild(string name, int subType)
		{
			return CreateChild(name,subType,"");
		}

		public SmTreeItemTc2 CreateChild(string name)
		{
			// Only this overload catches COM errors. After an invalid-type warning it falls
			// through and returns null, so callers must check for null.
			try
			{
				return CreateChild(name, 0, "");
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// Error code: invalid item type (0x98510002)
				if (ex.ErrorCode == -1739522046)
				{
					Tracing.GeneralWarningLine("Cannot create '{0}' because it has invalid item type.", new object[] {name});
				}
				else
				{
					Tracing.GeneralErrorLine("Cannot create '{0}' from System Manager:\r\n{1}", new object[] { name, ex.ToString() });
					throw new CompilationErrorException();
				}
			}
			return null;
		}

		public  void DeleteChild(string name)
		{
			try
			{
				smTreeItem.DeleteChild(name);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// Error code: item not found (0x98510001)
				if (ex.ErrorCode == -1739522047)
				{
					// Treating "not found" as a warning lets the same name be deleted twice
					// without failing.
					Tracing.GeneralWarningLine("Cannot delete '{0}' because it is already removed.", new object[] { name });
				}
				else
				{
					Tracing.GeneralErrorLine("Cannot delete '{0}' from System Manager:\r\n{1}", new object[] { name, ex.ToString() });
					throw new CompilationErrorException();
				}
			}
		}

		public SmTreeItemTc2 ImportChild(string filename, string before, bool bReconnect, string childName)
		{
			try
			{
				return new SmTreeItemTc2(smAccess, (ITcSmTreeItem2) smTreeItem.ImportChild(filename, before, bReconnect, childName));
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// Unlike delete and create, every COM error here ends in a
				// CompilationErrorException; the original exception appears only in the trace.
				Tracing.GeneralErrorLine("Cannot import child '{0}' from '{1}':\r\n{2}", new object[] { childName, filename, ex.ToString() });
				throw new CompilationErrorException();
			}
		}

		public string ProduceXML()
		{
			try
			{
				return smTreeItem.ProduceXml(false);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// Error code: item not found (0x98510001)
				if (ex.ErrorCode == -1739522047)
				{
					// In this case the method returns null instead of XML.
					Tracing.GeneralWarningLine("Cannot produceXML '{0}' because item is not found.", new object[] { smTreeItem.Name });
				}
				else
				{
					Tracing.GeneralErrorLine("Cannot produceXML '{0}' from System Manager:\r\n{1}", new object[] { smTreeItem.Name, ex.ToString() });
					throw new CompilationErrorException();
				}
			}
			return null;
		}

		public void ConsumeXml(string strXml)
		{
			try
			{
				smTreeItem.ConsumeXml(strXml);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// Error code: item not found (0x98510001)
				if (ex.ErrorCode == -1739522047)
				{
					// The warning includes the whole XML string that was passed in.
					Tracing.GeneralWarningLine("Cannot consume '{0}' because item is not found.", new object[] { strXml });
				}
				else
				{
					Tracing.GeneralErrorLine("Cannot consume '{0}' from System Manager:\r\n{1}", new object[] { strXml, ex.ToString() });
					throw new CompilationErrorException();
				}
			}
		}

		public TreeItem TreeItem
		{
			get
			{
				// Lazy: the first read costs a ProduceXML call and a deserialization. Later reads
				// return the cached object even if the tree has changed since.
				if(treeItem == null) treeItem = GetTreeItem();
				return treeItem;
			}
		}
		private TreeItem GetTreeItem()
		{
			XmlTextReader xmlReader = new XmlTextReader(new StringReader(ProduceXML()));
			// With no resolver, the reader does not fetch external resources referenced by the
			// XML.
			xmlReader.XmlResolver = null;
			XmlSerializer ser = new XmlSerializer(typeof(TreeItem));
			return (TreeItem)ser.Deserialize(xmlReader);
		}
		public SmTreeItemTc2 GetLinkedItem(string linkedWith)
		{
			// Only strings containing '^' are looked up, and the whole string is used as the path.
			// For example, "A^B" splits into two parts and is looked up; "A" returns null.
			if(linkedWith.Split('^').Length > 1)
			{
				return new SmTreeItemTc2(smAccess, smAccess.LookupTreeItem(linkedWith));
			}
			return null;
		}
		//IDisposable methods
		public virtual void Dispose()
		{
			Dispose(true);
		}
		private void Dispose(bool disposing)
		{
			// The lock stops an explicit Dispose and another Dispose on the same instance from
			// running this block at the same time.
			lock(this)
			{
				if(smAccess != null && smAccess.IsImport == true) {
					smAccess.activeTreeItems.Remove(this);
				}
				// Only a real COM object is released. The field is then cleared, so a second
				// Dispose skips the release.
				if(smTreeItem != null && System.Runtime.InteropServices.Marshal.IsComObject(smTreeItem))
					while(System.Runtime.InteropServices.Marshal.ReleaseComObject(smTreeItem) < 0);
				smTreeItem = null;
			}
		}
		/// <summary>
		/// Runs the same release and unregister step when the wrapper was never disposed
		/// explicitly.
		/// </summary>
		~SmTreeItemTc2()
		{
			Dispose(false);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Summary description for SmTreeItemTc2Collection.
	/// </summary>
	public class SmTreeItemTc2Collection : System.Collections.CollectionBase, IDisposable
	{
		public SmTreeItemTc2Collection()
		{
		}

		/// <summary>
		/// Writes to InnerList directly and returns nothing, unlike the other typed collections,
		/// whose Add returns the index.
		/// </summary>
		public void Add (SmTreeItemTc2 item) 
		{
			InnerList.Add(item);
		}

		public SmTreeItemTc2 this [int index]
		{
			get {return (SmTreeItemTc2) List[index];}
			set {List[index] = value;}
		}

		/// <summary>
		/// Linear scan that returns the first item whose PathName matches exactly, with a
		/// case-sensitive comparison, or null when none does.
		/// </summary>
		public SmTreeItemTc2 Find(string pathName)
		{
			foreach(SmTreeItemTc2 item in List)
			{
				if(item.PathName == pathName) return item;
			}
			return null;
		}

		#region IDisposable Members

		/// <summary>
		/// Null entries are skipped, and the list is cleared afterwards, so a second call does
		/// nothing.
		/// </summary>
		public void Dispose()
		{
			foreach (SmTreeItemTc2 item in InnerList)
			{
				if(item != null) item.Dispose();
			}
			InnerList.Clear();
		}

		#endregion
	}
}
