using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TwinCAT.Ads;
using TwinCAT.Measurement.FilterDesigner;

namespace Examples.Scope
{
    /// <summary>
    /// Scans a target for filter terminals and downloads a designed filter to the first filter of each, then
    /// uploads the designs back and removes the filters. The target is the ADS stand-in set up as an I/O
    /// server with one EtherCAT master and one EL3751 (one channel, two filters, 32-bit fixed point).
    /// </summary>
    public class FilterTargetVerb : IVerb
    {
        public string Name => "filter-target";
        public string Usage => "<target net id> <master net id> <terminal address> <Butterworth,LowPass,4,100,10000>  (terminal sampling rate 10000 Hz)";

        /// <summary>
        /// Coe is the object group through which the master and the terminal answer CoE object
        /// reads, and MasterObjectId is the object the I/O server lists as its only device.
        /// </summary>
        public const uint Coe = 0xF302, MasterObjectId = 0x03000001, CoeffIndex = 0x8001, DescriptionIndex = 0x8002;

        public int Run(string[] args)
        {
            // The devices must exist before ParseTarget scans the net id. The finally block
            // disposes them even when the scan or a download throws.
            var devices = SetUpTarget(args[0], args[1], ushort.Parse(args[2]), 10000f);
            try
            {
                List<Filterbench> benches = ParseTargetHelper.ParseTarget(args[0]);
                foreach (Filterbench b in benches)
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1}:{2}, up to {3} IIR coefficients at {4} Hz", b.BenchPath, b.AmsNetId, b.AmsPort, b.IIRmaxCoeff, b.SamplingRate));

                // The user checks the first filter of the terminal in the tree of the download control.
                var tree = new TreeView();
                ParseTargetHelper.getTreeViewFromFilterBenchList(tree, benches);
                // Only leaves whose parent is "Filter1" get checked, so each terminal contributes
                // its first filter and the second stays unselected.
                foreach (TreeNode node in Leaves(tree.Nodes).Where(n => n.Parent.Text == "Filter1"))
                    node.Checked = true;
                List<Filterbench> selected = ParseTargetHelper.GetCheckedList(tree, benches).ToList();

                FilterDesignerFilterSet set = FilterDesignVerb.Design(args[3].Split(','));
                set.MessageEvent += (s, e) => Console.WriteLine(e.Type + ": " + e.Message);
                bool failed = set.WriteDownFilerCoefficients(selected, false);
                foreach (Filterbench b in selected)
                {
                    var coe = new CoEClass(b.AmsNetId, b.AmsPort);
                    // Each coefficient takes four bytes, so this read covers FIRmaxCoeff values.
                    // With 64 that is 256 bytes, the size SetUpTarget writes.
                    int[] written = ReadInts(coe.fReadCoeRegGroup(b.IdxCoeCoeffAdr, b.SubIdxCoeCoeffAdr, b.FIRmaxCoeff * 4));
                    Console.WriteLine("download " + (failed ? "failed" : "done") + ": setting 0x" + BitConverter.ToUInt16(coe.fReadCoeReg(b.IdxCoeSettingAdr, b.SubIdxCoeSettingAdr, 2), 0).ToString("X")
                        + ", coefficients " + (written.Take(set.TotalBiquad_fixedpt.Length).SequenceEqual(set.TotalBiquad_fixedpt) ? "equal to" : "differ from") + " the set's " + set.TotalBiquad_fixedpt.Length + " fixed-point values"
                        + ", description \"" + Encoding.ASCII.GetString(coe.fReadCoeReg(b.IdxCoeDiscriptionAdr, b.SubIdxCoeDiscriptionAdr, b.CoeDiscriptionSize)).TrimEnd('\0') + "\"");
                }

                var plot = new FilterDesignerPlot();
                plot.MessageEvent += (s, e) => Console.WriteLine(e.Type + ": " + e.Message);
                // The upload reads every bench, not only the selected ones, so the unselected
                // second filter is listed as well.
                foreach (FilterDesignerFilterSet uploaded in plot.UploadFilterFromTerminal(benches, true))
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "uploaded {0} channel {1} filter {2}: {3}", uploaded.Title, uploaded.TerminalChannel, uploaded.TerminalFilter,
                        uploaded.Enabled ? uploaded.FilterName + " " + uploaded.FilterType + " order " + uploaded.Order + ", " + uploaded.CutOff + " Hz at " + uploaded.SampleRate + " Hz" : "none"));

                // Removal comes after the upload, so the upload sees the downloaded designs.
                List<string> errors = set.RemoveFilter(selected, false);
                foreach (Filterbench b in selected)
                {
                    var coe = new CoEClass(b.AmsNetId, b.AmsPort);
                    Console.WriteLine("remove " + (errors.Count == 0 ? "done" : string.Join("; ", errors)) + ": setting 0x" + BitConverter.ToUInt16(coe.fReadCoeReg(b.IdxCoeSettingAdr, b.SubIdxCoeSettingAdr, 2), 0).ToString("X")
                        + ", nonzero coefficients " + ReadInts(coe.fReadCoeRegGroup(b.IdxCoeCoeffAdr, b.SubIdxCoeCoeffAdr, b.FIRmaxCoeff * 4)).Count(v => v != 0));
                }
            }
            finally
            {
                devices.ForEach(d => d.Dispose());
            }
            return 0;
        }

        /// <summary>
        /// Depth-first, in tree order. A node without children is itself a leaf, even at the top
        /// level.
        /// </summary>
        private static IEnumerable<TreeNode> Leaves(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Count == 0 ? new[] { n } : Leaves(n.Nodes));

        /// <summary>
        /// Trailing bytes that do not fill a whole int are dropped: 10 bytes give 2 values. Byte
        /// order is the machine's, as BitConverter uses it.
        /// </summary>
        public static int[] ReadInts(byte[] data) => Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToInt32(data, i * 4)).ToArray();

        /// <summary>
        /// The index goes in the high 16 bits and the sub-index in the low 16. For example,
        /// Object(0x8001, 2) = 0x80010002. A sub-index above 0xFFFF would spill into the index
        /// bits.
        /// </summary>
        private static uint Object(uint index, uint subIndex) => index << 16 | subIndex;

        /// <summary>
        /// The target's part: the I/O server on port 10 lists one EtherCAT master, the master (port 0xFFFF)
        /// lists one EL3751 at the address, and the terminal's CoE objects describe two IIR filters of one
        /// channel (settings at 0x8000:16 and :19, coefficients at 0x8001:01/02, descriptions at 0x8002:01/02).
        /// </summary>
        public static List<AdsDevice> SetUpTarget(string netId, string masterNetId, ushort address, float samplingRate)
        {
            var server = new AdsDevice(new AmsAddress(netId, 10), "I/O server");
            server.ObjectGroups.Add(0x0112);
            // Every read is answered with whatever was last written at that group and offset, so
            // the writes below define the server's replies.
            server.ReadWriteHandler = (group, offset, write, length) => server.Read(group, offset, length);
            server.Write(0x0112, 1, BitConverter.GetBytes(1u));
            server.Write(0x0112, 0, BitConverter.GetBytes(MasterObjectId));
            byte[] masterInfo = new byte[24];
            // The record starts with its own length, 24.
            BitConverter.GetBytes(masterInfo.Length).CopyTo(masterInfo, 0);
            // The net id bytes start at byte 12. byte.Parse throws on a part that is not a number
            // or exceeds 255, and more than 12 parts overrun the record.
            masterNetId.Split('.').Select(byte.Parse).ToArray().CopyTo(masterInfo, 12);
            server.Write(MasterObjectId, 0x3008005, masterInfo);
            server.Write(MasterObjectId, 0x101, Padded("Device 1 (EtherCAT)", 100));

            var master = new AdsDevice(new AmsAddress(masterNetId, 0xFFFF), "EtherCAT master");
            master.ObjectGroups.Add(Coe);
            master.Write(6, 0, BitConverter.GetBytes(1u));
            // Layout: the address is at byte 2, the type name takes 16 bytes from byte 4, and the
            // device name takes 32 bytes from byte 20. The rest stays zero.
            byte[] slave = new byte[77];
            BitConverter.GetBytes(address).CopyTo(slave, 2);
            Padded("EL3751", 16).CopyTo(slave, 4);
            Padded("Term 2 (EL3751)", 32).CopyTo(slave, 20);
            master.Write(Coe, Object(0x8000, 0x100), slave);

            var terminal = new AdsDevice(new AmsAddress(masterNetId, address), "EL3751");
            terminal.ObjectGroups.Add(Coe);
            byte[] objectCount = new byte[12];
            // The count of 4 at byte 2 matches the four object indices that follow the leading 4
            // on the next write.
            BitConverter.GetBytes((ushort)4).CopyTo(objectCount, 2);
            terminal.Write(0xF3FC, 0, objectCount);
            terminal.Write(0xF3FC, 0x10000, new ushort[] { 4, 0x1000, 0x8000, 0xF008, 0xF952 }.SelectMany(BitConverter.GetBytes).ToArray());
            terminal.Write(Coe, Object(0xF008, 0), BitConverter.GetBytes(0u));
            terminal.Write(Coe, Object(0xF952, 0), new byte[] { 3, 0, 0, 0, 0, 0, 0, 0 });
            terminal.Write(Coe, Object(0xF952, 1), new byte[] { 1, 1, 2, 1, (byte)EPrecision.FixedPoint32Bit, 0, 0, 0 });
            // Per filter: the filter number sits at bytes 1, 12 and 16. The setting sub-index at
            // byte 8 is 0x16 or 0x19, matching the summary. The coefficient object is at byte 13,
            // the description size 64 at byte 15, the description object at byte 17, and the float
            // sampling rate at byte 19.
            for (byte filter = 1; filter <= 2; filter++)
            {
                byte[] bench = new byte[30];
                bench[0] = 1;
                bench[1] = filter;
                bench[2] = 3;
                BitConverter.GetBytes((ushort)60).CopyTo(bench, 3);
                BitConverter.GetBytes((ushort)64).CopyTo(bench, 5);
                bench[7] = 2;
                bench[8] = (byte)(filter == 1 ? 0x16 : 0x19);
                BitConverter.GetBytes((ushort)0x8000).CopyTo(bench, 9);
                bench[11] = 4;
                bench[12] = filter;
                BitConverter.GetBytes((ushort)CoeffIndex).CopyTo(bench, 13);
                bench[15] = 64;
                bench[16] = filter;
                BitConverter.GetBytes((ushort)DescriptionIndex).CopyTo(bench, 17);
                BitConverter.GetBytes(samplingRate).CopyTo(bench, 19);
                // Filter n goes to sub-index n + 1, so sub-index 1 keeps the channel record
                // written above.
                terminal.Write(Coe, Object(0xF952, 1u + filter), bench);
                terminal.Write(Coe, Object(0x8000, bench[8]), BitConverter.GetBytes((ushort)0));
                // For filter 1 the offset is 0x80010101. The region holds 64 zeroed four-byte
                // coefficients.
                terminal.Write(Coe, Object(CoeffIndex, filter) | 0x100, new byte[64 * 4]);
                terminal.Write(Coe, Object(DescriptionIndex, filter), Padded("N/A", 64));
            }
            return new List<AdsDevice> { server, master, terminal };
        }

        /// <summary>
        /// Text longer than length makes CopyTo throw. Non-ASCII characters become '?'.
        /// </summary>
        private static byte[] Padded(string text, int length)
        {
            byte[] data = new byte[length];
            Encoding.ASCII.GetBytes(text).CopyTo(data, 0);
            return data;
        }
    }
}
