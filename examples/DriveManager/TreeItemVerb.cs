using System;
using System.IO;
using System.Xml.Linq;
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon.Helper;

namespace Examples.DriveManager
{
    /// <summary>
    /// Reads the XML of a System Manager tree item (as the item's ProduceXml gives it), prints its
    /// name, path and EtherCAT slave identity, writes it again and tells whether the XML is equal.
    /// </summary>
    public class TreeItemVerb : IVerb
    {
        public string Name => "treeitem";
        public string Usage => "<treeitem.xml>";

        public int Run(string[] args)
        {
            string xml = File.ReadAllText(args[0]);
            var item = (TreeItem)XmlUtil.DeserializeXmlString(xml, typeof(TreeItem));
            if (item == null)
            {
                Console.WriteLine("not a tree item: " + args[0]);
                return 2;
            }
            Console.WriteLine("item {0}, path {1}, type {2}/{3}", item.ItemName, item.PathName, item.ItemType, item.ItemSubType);
            EtherCATSlaveInfoType info = item.EtherCAT?.Slave?.Info;
            if (info != null)
                Console.WriteLine("EtherCAT slave {0} at {1}: vendor {2:X8}, product {3:X8}, revision {4:X8}, type {5}, after port {6}",
                    info.Name, info.PhysAddr, info.VendorId, info.ProductCode, info.RevisionNo, info.ProductRevision, item.EtherCAT.Slave.SelectedPreviousPort);
            string written = XmlUtil.SerializeXmlString(item);
            Console.WriteLine("written back equal: " + XNode.DeepEquals(XElement.Parse(xml), XElement.Parse(written)));
            return 0;
        }
    }
}
