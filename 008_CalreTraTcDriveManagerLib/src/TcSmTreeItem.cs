/*
 * Wraps one node of a system-manager tree, which comes from one of three sources: a Tc2 wrapper
 * item, a Tc3 ITcSmTreeItem COM object or an ENI tree item. Every member checks the backing fields
 * in the fixed order Tc2, Tc3, ENI and forwards to the first one that is set. A node returned by a
 * source is wrapped in a new TcSmTreeItem. Most members swallow exceptions and return a neutral
 * value, so a failure looks like an empty result; ConsumeXml rethrows, and ChildCount only catches
 * NotImplementedException. GetTreeItem turns a node's XML into a TcBaseData.TreeItem, and Dispose
 * releases the Tc2 wrapper and drops the Tc3 reference.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using TCatSysManagerLib;

#pragma warning disable 1591

    /// <summary>
    /// Each constructor sets one of the three backing fields and leaves the other two null. Every
    /// member's dispatch relies on this to decide which source to call.
    /// </summary>
    public class TcSmTreeItem
    {
        /// <summary>
        /// The three possible sources. Members test them in this order, so the first non-null field
        /// decides which API is used.
        /// </summary>
        private Tc2AIWrapper.SystemManager.SmTreeItemTc2 smTeeeItemTc2;

        private ITcSmTreeItem smTreeItemTc3;
        private Privalix.TcMbxGateway.ENITreeItem eniTreeItem;

        public TcSmTreeItem(Tc2AIWrapper.SystemManager.SmTreeItemTc2 smTreeItemTc2)
        {
            this.smTeeeItemTc2 = smTreeItemTc2;
        }

        public TcSmTreeItem(ITcSmTreeItem smTreeItemTc3)
        {
            this.smTreeItemTc3 = smTreeItemTc3;
        }

        public TcSmTreeItem(Privalix.TcMbxGateway.ENITreeItem eniTreeItem)
        {
            this.eniTreeItem = eniTreeItem;
        }

        /// <summary>
        /// Returns an empty string on failure or when no source is set. The setter ignores
        /// failures, so a rename that did not take effect goes unnoticed.
        /// </summary>
        public string Name
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return this.smTeeeItemTc2.Name;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return this.smTreeItemTc3.Name;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        return this.eniTreeItem.Name;
                    }
                }
                catch (Exception)
                {
                }
                return String.Empty;
            }
            set
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        this.smTeeeItemTc2.Name = value;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        this.smTreeItemTc3.Name = value;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        this.eniTreeItem.Name = value;
                    }
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Same dispatch and failure handling as Name: an empty string on failure, and setter
        /// errors are ignored.
        /// </summary>
        public string Comment
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return this.smTeeeItemTc2.Comment;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return this.smTreeItemTc3.Comment;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        return this.eniTreeItem.Comment;
                    }
                }
                catch (Exception)
                {
                }
                return String.Empty;
            }
            set
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        this.smTeeeItemTc2.Comment = value;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        this.smTreeItemTc3.Comment = value;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        this.eniTreeItem.Comment = value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The Tc2 integer and the Tc3 enum are cast to DISABLED_STATE, and ENI items always report
        /// SMDS_NOT_DISABLED. A failure or a missing source gives SMDS_DISABLED_STATE_UNKNOWN.
        /// </summary>
        public DISABLED_STATE Disabled
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return (DISABLED_STATE)smTeeeItemTc2.Disabled;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return (DISABLED_STATE)smTreeItemTc3.Disabled;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        return DISABLED_STATE.SMDS_NOT_DISABLED;
                    }
                }
                catch (Exception)
                {
                }
                return DISABLED_STATE.SMDS_DISABLED_STATE_UNKNOWN;
            }
            // Tc2 receives the enum's integer value and Tc3 its own enum. Setting this on an ENI
            // item has no effect.
            set
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        smTeeeItemTc2.Disabled = (int)value;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        smTreeItemTc3.Disabled = (TCatSysManagerLib.DISABLED_STATE)value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns 0 on failure or when no source is set, so 0 also stands for an unknown type.
        /// </summary>
        public int ItemType
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return smTeeeItemTc2.ItemType;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return smTreeItemTc3.ItemType;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        return this.eniTreeItem.ItemType;
                    }
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }

        /// <summary>
        /// The getter returns 0 on failure. The setter forwards to whichever source is set and
        /// ignores errors.
        /// </summary>
        public int ItemSubType
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return smTeeeItemTc2.ItemSubType;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return smTreeItemTc3.ItemSubType;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        return this.eniTreeItem.ItemSubType;
                    }
                }
                catch (Exception)
                {
                }
                return 0;
            }
            set
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        smTeeeItemTc2.ItemSubType = value;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        smTreeItemTc3.ItemSubType = value;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        this.eniTreeItem.ItemSubType = value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public string ItemSubTypeName
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return smTeeeItemTc2.ItemSubTypeName;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return smTreeItemTc3.ItemSubTypeName;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        return this.eniTreeItem.ItemSubTypeName;
                    }
                }
                catch (Exception)
                {
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Only Tc3 items can report an id, and only when the COM object implements ITcSmTreeItem5
        /// or ITcSmTreeItem9, checked in that order. All other cases return null.
        /// </summary>
        public uint? TreeItemId
        {
            get
            {
                uint? id = null;
                try
                {
                    if (this.smTreeItemTc3 != null)
                    {
                        if (this.smTreeItemTc3 is ITcSmTreeItem5) id = ((ITcSmTreeItem5)this.smTreeItemTc3).TreeItemId;
                        else if (this.smTreeItemTc3 is ITcSmTreeItem9) id = ((ITcSmTreeItem9)this.smTreeItemTc3).TreeItemId;
                    }
                }
                catch (Exception)
                {
                }
                return id;
            }
        }

        /// <summary>
        /// Builds a new wrapper for each child. For Tc3, the children come from enumerating the COM
        /// item itself. An exception partway through returns the children collected so far, and a
        /// node with no source gives an empty list.
        /// </summary>
        public List<TcSmTreeItem> GetChilds()
        {
            List<TcSmTreeItem> tcSmChilds = new List<TcSmTreeItem>();
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    foreach (Tc2AIWrapper.SystemManager.SmTreeItemTc2 tcSmTreeItem in smTeeeItemTc2.GetChilds())
                    {
                        tcSmChilds.Add(new TcSmTreeItem(tcSmTreeItem));
                    }
                }
                else
                {
                    if (this.smTreeItemTc3 != null)
                    {
                        foreach (ITcSmTreeItem tcSmTreeItem in this.smTreeItemTc3)
                        {
                            tcSmChilds.Add(new TcSmTreeItem(tcSmTreeItem));
                        }
                    }
                    else
                    {
                        if (this.eniTreeItem != null)
                        {
                            foreach (Privalix.TcMbxGateway.ENITreeItem tcSmTreeItem in eniTreeItem.GetChilds())
                            {
                                tcSmChilds.Add(new TcSmTreeItem(tcSmTreeItem));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return tcSmChilds;
        }

        /// <summary>
        /// For Tc3, the children are enumerated and counted from 0. The child at index is wrapped,
        /// and every other child's runtime wrapper is released with Marshal.ReleaseComObject. An
        /// index past the end, an ENI item or a failure returns null.
        /// </summary>
        public TcSmTreeItem GetRealChild(int index)
        {
            TcSmTreeItem tcSmTreeItem = null;
            try
            {
                if (smTeeeItemTc2 != null)
                {
                    tcSmTreeItem = new TcSmTreeItem(smTeeeItemTc2.GetRealChild(index));
                }
                else if (smTreeItemTc3 != null)
                {
                    int iChildIdx = 0;
                    foreach (ITcSmTreeItem childTreeItem in smTreeItemTc3)
                    {
                        if (iChildIdx++ == index)
                        {
                            tcSmTreeItem = new TcSmTreeItem(childTreeItem);
                        }
                        else
                        {
                            Marshal.ReleaseComObject(childTreeItem);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return tcSmTreeItem;
        }

        /// <summary>
        /// Returns an empty string on failure or when no source is set.
        /// </summary>
        public string PathName
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return smTeeeItemTc2.PathName;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return smTreeItemTc3.PathName;
                    }
                    else if (this.eniTreeItem != null)
                    {
                        return this.eniTreeItem.PathName;
                    }
                }
                catch (Exception)
                {
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// For Tc2 and Tc3, a wrapper is built even when the source's Parent is null. Such a
        /// wrapper has no source, so its members return neutral values. Only the ENI path returns
        /// null for a missing parent.
        /// </summary>
        public TcSmTreeItem Parent
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return new TcSmTreeItem(this.smTeeeItemTc2.Parent);
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return new TcSmTreeItem(this.smTreeItemTc3.Parent);
                    }
                    else if (this.eniTreeItem != null)
                    {
                        if (this.eniTreeItem.Parent != null)
                        {
                            return new TcSmTreeItem(eniTreeItem.Parent);
                        }
                    }
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Works only for Tc2 and Tc3 items. ENI items and failures return null.
        /// </summary>
        public TcSmTreeItem GetChild(int index)
        {
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    return new TcSmTreeItem(smTeeeItemTc2.GetChild(index));
                }
                else if (this.smTreeItemTc3 != null)
                {
                    return new TcSmTreeItem(smTreeItemTc3.get_Child(index));
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Looks up a child by name through Tc2 or Tc3. ENI items and a failed lookup return null.
        /// </summary>
        public TcSmTreeItem LookupChild(string bstrName)
        {
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    return new TcSmTreeItem(smTeeeItemTc2.LookupChild(bstrName));
                }
                else if (this.smTreeItemTc3 != null)
                {
                    return new TcSmTreeItem(smTreeItemTc3.LookupChild(bstrName));
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns null for ENI items or on failure, so callers must check the result before
        /// iterating.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    return smTeeeItemTc2.GetEnumerator();
                }
                else if (this.smTreeItemTc3 != null)
                {
                    return smTreeItemTc3.GetEnumerator();
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// ENI items report 0. Only NotImplementedException is caught here, so any other exception
        /// from a source reaches the caller.
        /// </summary>
        public int ChildCount
        {
            get
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        return smTeeeItemTc2.ChildCount;
                    }
                    else if (this.smTreeItemTc3 != null)
                    {
                        return smTreeItemTc3.ChildCount;
                    }
                }
                catch (NotImplementedException)
                {
                    return 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// Creates a child through Tc2 or Tc3 and wraps it. Returns null on failure or for an ENI
        /// item.
        /// </summary>
        public TcSmTreeItem CreateChild(string name, int subType, string before, object vInfo)
        {
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    return new TcSmTreeItem(smTeeeItemTc2.CreateChild(name, subType, before, vInfo));
                }
                else if (this.smTreeItemTc3 != null)
                {
                    return new TcSmTreeItem(smTreeItemTc3.CreateChild(name, subType,before,vInfo));
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Passes null for vInfo. The overloads below also use an empty before string and subtype
        /// 0.
        /// </summary>
        public TcSmTreeItem CreateChild(string name, int subType, string before)
        {
            return CreateChild(name, subType, before, null);
        }

        public TcSmTreeItem CreateChild(string name, int subType)
        {
            return CreateChild(name, subType, "");
        }

        public TcSmTreeItem CreateChild(string name)
        {
            try
            {
                return CreateChild(name, 0, "");
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Forwards to Tc2 or Tc3 and ignores failures. Nothing happens for an ENI item.
        /// </summary>
        public void DeleteChild(string name)
        {
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    smTeeeItemTc2.DeleteChild(name);
                }
                else if (this.smTreeItemTc3 != null)
                {
                    smTreeItemTc3.DeleteChild(name);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Imports a child from filename through Tc2 or Tc3. Returns null on failure or for an ENI
        /// item.
        /// </summary>
        public TcSmTreeItem ImportChild(string filename, string before, bool bReconnect, string childName)
        {
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    return new TcSmTreeItem(smTeeeItemTc2.ImportChild(filename, before, bReconnect, childName));
                }
                else if (this.smTreeItemTc3 != null)
                {
                    return new TcSmTreeItem(smTreeItemTc3.ImportChild(filename, before, bReconnect, childName));
                }
            }
            catch (Exception)
            {
            }
            return null;
        }



        /// <summary>
        /// Tc3 is called with false as its argument. Returns null on failure or when no source is
        /// set, which GetTreeItem then treats as no tree item.
        /// </summary>
        public string ProduceXml()
        {
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    return this.smTeeeItemTc2.ProduceXML();

                }
                else
                {
                    if (this.smTreeItemTc3 != null)
                    {
                        return this.smTreeItemTc3.ProduceXml(false);
                    }
                    else
                    {
                        if (this.eniTreeItem != null)
                        {
                            return this.eniTreeItem.ProduceXml();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Passes exceptions on to the caller, unlike most other members. Does nothing when no
        /// source is set.
        /// </summary>
        public void ConsumeXml(string strXml)
        {
            try
            {
                if (this.smTeeeItemTc2 != null)
                {
                    this.smTeeeItemTc2.ConsumeXml(strXml);
                }
                else
                {
                    if (this.smTreeItemTc3 != null)
                    {
                        this.smTreeItemTc3.ConsumeXml(strXml);
                    }
                    else
                    {
                        if (this.eniTreeItem != null)
                        {
                            this.eniTreeItem.ConsumeXml(strXml);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ENI items build the TreeItem themselves. Tc2 and Tc3 items serialize their XML through
        /// ProduceXml, which is then deserialized. Returns null on any failure.
        /// </summary>
        public TcBaseData.TreeItem GetTreeItem()
        {
            try
            {
                if (this.eniTreeItem != null)
                {
                    return this.eniTreeItem.GetTreeItem();
                }
                else
                {
                    return TcSmTreeItem.GetTreeItem(ProduceXml());
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns null for null or empty text and for any deserialization error. The thread's
        /// current culture is saved first and restored in finally, so a culture change made during
        /// deserialization does not persist. XmlResolver is null, so external resources named in
        /// the XML are not resolved.
        /// </summary>
        public static TcBaseData.TreeItem GetTreeItem(string xmlStr)
        {
            if (string.IsNullOrEmpty(xmlStr)) return null;
            System.Globalization.CultureInfo tcCultureInfo = null;
            try
            {
                tcCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Xml.XmlTextReader readerXML = new System.Xml.XmlTextReader(new StringReader(xmlStr));
                readerXML.XmlResolver = null;
                System.Xml.Serialization.XmlSerializer tiSer = new System.Xml.Serialization.XmlSerializer(typeof(TcBaseData.TreeItem));
                TcBaseData.TreeItem tiDevInfo = (TcBaseData.TreeItem)tiSer.Deserialize(readerXML);
                return tiDevInfo;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (tcCultureInfo != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = tcCultureInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the node's Name, which is empty when it cannot be read.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #region IDisposable Implementation

        /// <summary>
        /// Disposes the Tc2 wrapper and only sets the Tc3 reference to null, leaving the ENI item
        /// untouched. The lock on the instance keeps concurrent Dispose calls from overlapping, and
        /// any exception is swallowed.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
        }
        private void Dispose(bool disposing)
        {
            lock (this)
            {
                try
                {
                    if (this.smTeeeItemTc2 != null)
                    {
                        smTeeeItemTc2.Dispose();
                    }
                    if (smTreeItemTc3 != null)
                    {
                        smTreeItemTc3 = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// The finalizer runs the same cleanup as Dispose.
        /// </summary>
        ~TcSmTreeItem()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
