/*
 * Finds every filter bank reachable from one target and maps those banks to and from a WinForms
 * tree. ParseTarget asks the target on port 10 for its EtherCAT master object IDs, builds each
 * master's AmsNetId, lists that master's slaves over port 0xFFFF, keeps only slaves whose object
 * list contains 0xF952, then reads each kept terminal's header and bank records. Every Filterbench
 * carries a BenchPath whose '^'-separated parts become tree levels in
 * getTreeViewFromFilterBenchList. GetCheckedList walks the tree again and collects banks whose
 * node path equals a BenchPath into the shared static _checkedFilterBenches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TwinCAT.Measurement.FilterDesigner
{
    public class ParseTargetHelper
    {

        /// <summary>
        /// GetCheckedList clears and returns this same instance, so a list returned by an earlier
        /// call is emptied and refilled by the next call.
        /// </summary>
        private static List<Filterbench> _checkedFilterBenches = new List<Filterbench>();

        public static List<Filterbench> ParseTarget(string _netId)
        {
            List<Filterbench> Terminalfilterbanks = new List<Filterbench>();


            // Read Coe index information of port 10 (EtherCat connection) of Target1
            CoEClass target1 = new CoEClass(_netId, 10);

            // Reads the master count as 4 bytes through fReadWriteGeneral; that helper returns an
            // empty array on a failed read, which ToUInt32 cannot convert, so the whole parse
            // throws.
            UInt32 nbrEtherCatMasters = target1.getNbrEtherCatMaster(0x0112, 0x1, 4);


            // Read Coe index information of port 10 (EtherCat connection) of Target1
            List<UInt32> EtherCatMasterObjectIds = target1.EtherCatMasterObjectIds(0x0112, 0x0, System.Convert.ToInt32(nbrEtherCatMasters) * 4);

            // The IDs come from a read of count * 4 bytes split into 4-byte values, e.g. 2 masters
            // give 8 bytes and two IDs.
            foreach (UInt32 EtherCatMasterObjectId in EtherCatMasterObjectIds) //each EtherCatMaster in Cofiguration
            {
                // The first 4 bytes at this offset give the full length of the master's data
                // block, which the next line reads in one piece.
                UInt32 headerData = BitConverter.ToUInt32(target1.fReadCoeRegGeneral(EtherCatMasterObjectId, 0x3008005, 4), 0);
                Byte[] byteEtherCatMasterData = target1.fReadCoeRegGeneral(EtherCatMasterObjectId, 0x3008005, System.Convert.ToInt32(headerData));
                string tmpTargetNetID = string.Empty;

                    // if the first four bytes of the device AmsNetId are 0, take them from the target AmsNetId
                    if (((byteEtherCatMasterData[12] == byteEtherCatMasterData[13]) && ((byteEtherCatMasterData[13] == byteEtherCatMasterData[14]))
                        && (byteEtherCatMasterData[14] == byteEtherCatMasterData[15])) && (byteEtherCatMasterData[15] == 0))
                    {
                        // When bytes 12 to 15 are all zero, the first four parts come from the
                        // target's own netId and only the last two from bytes 16 and 17, e.g.
                        // "5.1.2.3.1.1" with bytes 2 and 1 gives "5.1.2.3.2.1"; a netId without
                        // six parts leaves tmpTargetNetID empty.
                        string[] AmsNetId = _netId.Split('.');
                        if (AmsNetId.Length == 6)
                        {
                            AmsNetId[4] = byteEtherCatMasterData[16].ToString();
                            AmsNetId[5] = byteEtherCatMasterData[17].ToString();
                            tmpTargetNetID = AmsNetId[0] + '.' + AmsNetId[1] + '.' + AmsNetId[2] + '.' + AmsNetId[3] + '.' + AmsNetId[4] + '.' + AmsNetId[5];
                         
                        }
                    }
                    else
                    {
                        
                        // Otherwise all six parts of the master's AmsNetId are bytes 12 to 17 of
                        // the block.
                        tmpTargetNetID = System.String.Format("{0}.{1}.{2}.{3}.{4}.{5}", byteEtherCatMasterData[12], byteEtherCatMasterData[13], byteEtherCatMasterData[14], byteEtherCatMasterData[15],                                   //4 bytes
																									  byteEtherCatMasterData[16], byteEtherCatMasterData[17]);    //AmsNetId
                        
                    }
                    
                    // The process image name is read as 100 bytes in the system default code page.
                    byte[] arrByteOfProcessImageInfo = target1.fReadCoeRegGeneral(EtherCatMasterObjectId, 0x101, 100);
                    string processImageInfo = System.Text.Encoding.Default.GetString(arrByteOfProcessImageInfo, 0, 100);
                    processImageInfo = processImageInfo.TrimEnd('\0'); // This will remove the ending \0 and leave only the process image name.
                    
                    CoEClass EtherCatMaster = new CoEClass(tmpTargetNetID, 0xFFFF);
                    
                    // The slave count comes from index group 0x6 on the master's own netId at port
                    // 0xFFFF.
                    UInt32 nbrOfSlaves = BitConverter.ToUInt32(EtherCatMaster.fReadCoeRegGeneral(0x6, 0x0, 4), 0);
                    //get all slaves On 
                    List<EcSlaveConfigData> EtherCatSlaveParameterList = new List<EcSlaveConfigData>();
                    
                    uint CoeFieldSlave = 0x8000;
                    uint CoeSubIndexSlave = 0x100; // starting position for size of object
                    for (uint i = 0; i < nbrOfSlaves; i++)
                    {
                        // Packs the slave's index (0x8000 + i) into the high 16 bits and 0x100
                        // into the low bits, the same layout fReadCoeRegGroup builds; e.g. i = 2
                        // gives 0x80020100.
                        long lSubIndex = (CoeFieldSlave + i) << 16 | CoeSubIndexSlave;
                        byte[] arrByteOfTerminalParameter = EtherCatMaster.fReadCoeRegGeneral(0xF302, lSubIndex, 77);
                        EcSlaveConfigData terminalParameter = new EcSlaveConfigData();
                        // Record layout: address in bytes 2-3, type in the 16 bytes from 4, name
                        // in the 32 bytes from 20, each text padded with NULs.
                        terminalParameter.Addres = (BitConverter.ToUInt16(arrByteOfTerminalParameter, 2));                       // Terminal address
                        terminalParameter.Type = System.Text.Encoding.Default.GetString(arrByteOfTerminalParameter, 4, 16);     // Type of the terminal
                        terminalParameter.Type = terminalParameter.Type.TrimEnd('\0');
                        terminalParameter.Name = System.Text.Encoding.Default.GetString(arrByteOfTerminalParameter, 20, 32);    // Name of the terminal
                        terminalParameter.Name = terminalParameter.Name.TrimEnd('\0');
                        // Each '^' starts a new tree level; getFilterBenchInfos later appends
                        // "^FilterN^ChannelM" to this path.
                        terminalParameter.path = @"TargetNetID: " + _netId + "^I/O^" + processImageInfo + " : " + tmpTargetNetID + "^" + terminalParameter.Name + " : " + terminalParameter.Addres.ToString();

                        EtherCatSlaveParameterList.Add(terminalParameter);
                    } // end all slaves on 

                    // Narrows the slaves to those that expose object 0xF952.
                    List<EcSlaveConfigData> terminals = getAllTerminals(EtherCatSlaveParameterList, tmpTargetNetID);

                    List<Filterbench> FilterBanks = getFilterBenches(terminals, tmpTargetNetID);

                    Terminalfilterbanks.AddRange(FilterBanks);
            }

            return Terminalfilterbanks;         
            
        }

        /// <summary>
        /// Each slave is addressed with its EtherCAT address as the ADS port on the master's netId.
        /// Bytes 2-3 of a 12-byte read at offset 0 give an element count, then (count + 1) * 2
        /// bytes at offset 0x10000 are scanned as 16-bit values from the end for 0xF952; e.g. a
        /// count of 3 reads 8 bytes and checks offsets 6, 4, 2 and 0.
        /// </summary>
        private static List<EcSlaveConfigData> getAllTerminals(List<EcSlaveConfigData> listSlave, string AmsNetId)
        {
            List<EcSlaveConfigData> terminalsS = new List<EcSlaveConfigData>();
            CoEClass tArray;

            foreach (EcSlaveConfigData curTerminalInfo in listSlave)
            {

                tArray = new CoEClass(AmsNetId, curTerminalInfo.Addres);


                long IndexGroup = 0xF3FC;
                long offSet = 0;
                int readlength = 12;

                byte[] readData = tArray.fReadCoeRegGeneral(IndexGroup, offSet, readlength);

                int nbrOfElements = 0;
                // A failed read yields an empty array, so the count stays 0 and the slave is
                // skipped.
                if (readData.Length > 3)
                {
                    nbrOfElements = BitConverter.ToUInt16(readData, 2);
                }

                if (nbrOfElements > 0)
                {

                    long IndexGroup_Data = 0xF3FC;
                    long offSet_Data = 0x10000;
                    byte[] readData_Data = tArray.fReadCoeRegGeneral(IndexGroup_Data, offSet_Data, ((nbrOfElements + 1) * 2));

                    if (readData_Data.Length != 0)
                    {
                        for (int i = readData_Data.Length - 2; i >= 0; i -= 2)
                        {

                            if (BitConverter.ToUInt16(readData_Data, i) == 0xF952)
                            {
                                terminalsS.Add(curTerminalInfo);
                                // Stopping at the first match adds each terminal at most once.
                                break;
                            }
                        }
                    }
                }

            }

            return terminalsS;
        } 

        private static List<Filterbench> getFilterBenches(List<EcSlaveConfigData> terminals, string AmsNetId)
        {

            
            List<Filterbench> Terminalfilterbanks = new List<Filterbench>();

            foreach (EcSlaveConfigData curTerminalInfo in terminals)
            {

                CoEClass terminal = new CoEClass(AmsNetId, curTerminalInfo.Addres);

                FilterInfoHeader header = terminal.getFilterInfoHeader();

                // getFilterInfoHeader fills Version only after its ADS state check and 0xF952
                // probe succeed, so a zero Version skips the terminal.
                if (header.Version != 0)
                {

                    // getFilterBenchInfos copies these header values into every Filterbench it
                    // builds.
                    header.TerminalPath = curTerminalInfo.path;
                    header.AmsNetId = AmsNetId;
                    header.AmsPort = curTerminalInfo.Addres;

                    List<Filterbench> termianlFilters = terminal.getFilterBenchInfos(header);

                    Terminalfilterbanks.AddRange(termianlFilters);

                }
            }
            
            return Terminalfilterbanks;
        } 

        public static void getTreeViewFromFilterBenchList(TreeView treeView, List<Filterbench> filterBenches)
        {
            foreach (Filterbench curfilter in filterBenches)
            {
                CreatePath(treeView.Nodes, curfilter.BenchPath);
            }
        }

        /// <summary>
        /// Splits off the text before the first '^', reuses a child with that exact text or adds
        /// one, and recurses on the rest; e.g. "A^B^C" yields A, B under A, C under B, and paths
        /// with the same prefix share nodes. If several children match, the last one found is used.
        /// </summary>
        private static void CreatePath(TreeNodeCollection nodeList, string path)
        {
            TreeNode node = null;
            string folderName = string.Empty;

            int length = path.IndexOf('^');

            if (length == -1)
            {
                folderName = path;
                path = "";
            }
            else
            {
                folderName = path.Substring(0, length);
                path = path.Substring(length + 1, path.Length - (length + 1));
            }


            foreach (TreeNode curNode in nodeList)
            {
                if (curNode.Text == folderName)
                {
                    node = curNode;
                }
            }

            if (node == null)
            {
                node = new TreeNode(folderName);
                nodeList.Add(node);
            }

            // Recursion ends once no '^' remains.
            if (path != "")
            {
                CreatePath(node.Nodes, path);
            }
        }


        /// <summary>
        /// Only a node whose full path equals a BenchPath exactly adds anything, so checking a
        /// terminal or master node adds no banks; child nodes are walked whether or not the parent
        /// is checked, and banks with identical paths are all added.
        /// </summary>
        public static void checkTreeNodes(TreeNode oParentNode, List<Filterbench> CompleteDeviceList, List<Filterbench> targetlList)
        {
            if (oParentNode.Checked)
            {
                // FullPath joins node texts with the tree's PathSeparator, a backslash by default,
                // so swapping it for '^' gives back the BenchPath format.
                string fullPathAsString = oParentNode.FullPath.Replace(@"\", @"^");

                foreach (Filterbench curFilterBench in CompleteDeviceList)
                {
                    if (fullPathAsString.CompareTo(curFilterBench.BenchPath) == 0)
                    {
                        _checkedFilterBenches.Add(curFilterBench);
                    }
                }
            }

            foreach (TreeNode oSubNode in oParentNode.Nodes)
            {
                checkTreeNodes(oSubNode, CompleteDeviceList, _checkedFilterBenches);
            }
        }


        /// <summary>
        /// On any exception the message is shown and the shared list is cleared and returned empty.
        /// </summary>
        public static List<Filterbench> GetCheckedList(TreeView treeview, List<Filterbench> List)
        {
            try
            {
                _checkedFilterBenches.Clear();
                foreach (TreeNode node in treeview.Nodes)
                {
                    checkTreeNodes(node, List, _checkedFilterBenches);
                }


                return _checkedFilterBenches;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                _checkedFilterBenches.Clear();
                return _checkedFilterBenches;
            }
        }
    }
}
