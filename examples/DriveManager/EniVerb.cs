using System;
using System.Linq;
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon.Helper;

namespace Examples.DriveManager
{
    /// <summary>
    /// Reads an EtherCAT network information (ENI) file as the mailbox gateway opens it and prints
    /// its master, slaves, cyclic frames and process image.
    /// </summary>
    public class EniVerb : IVerb
    {
        public string Name => "eni";
        public string Usage => "<eni.xml>";

        public int Run(string[] args)
        {
            // A null result passes through the cast, while a result of another type throws.
            var eni = (EtherCATConfig)XmlUtil.DeserializeXmlFile(args[0], typeof(EtherCATConfig), true);
            EtherCATConfigConfig config = eni?.Config;
            // A file without Config or Master exits with 2.
            if (config?.Master == null)
            {
                Console.WriteLine("no EtherCAT configuration in " + args[0]);
                return 2;
            }
            Console.WriteLine("master {0}, {1} init commands", config.Master.Info?.Name, config.Master.InitCmds?.Length ?? 0);
            // Arrays absent from the XML are null, so each is read as empty.
            foreach (EtherCATSlaveType slave in config.Slave ?? new EtherCATSlaveType[0])
            {
                EtherCATSlaveInfoType info = slave.Info;
                Console.WriteLine("slave {0} at {1}: {2} (product {3:X8}, revision {4:X8}), after {5}", info.Name, info.PhysAddr, info.ProductRevision,
                    info.ProductCode, info.RevisionNo, slave.SelectedPreviousPort?.ToString() ?? "the master");
                Console.WriteLine("  Tx PDOs {0}, Rx PDOs {1}, mailbox {2}, init commands {3}", slave.ProcessData?.TxPdos?.Count ?? 0, slave.ProcessData?.RxPdos?.Count ?? 0,
                    slave.Mailbox?.Protocols == null ? "none" : string.Join(" ", slave.Mailbox.Protocols), slave.InitCmds?.Length ?? 0);
            }
            foreach (EtherCATConfigCyclic cyclic in config.Cyclic ?? new EtherCATConfigCyclic[0])
            {
                Console.WriteLine("cyclic {0}: {1} µs", cyclic.Comment, cyclic.CycleTime);
                foreach (ECatCmdType cmd in cyclic.Frame.SelectMany(f => f.Cmd))
                    Console.WriteLine("  cmd {0} ({1}): {2}, {3} bytes, working counter {4}", cmd.Cmd, cmd.Comment,
                        string.Join(" ", cmd.ItemsElementName.Select((e, i) => e + "=" + cmd.Items[i])), cmd.Item, cmd.Cnt);
            }
            // Inputs and outputs are printed alike, and a missing area shows 0 bytes and no
            // variables.
            foreach (var area in new[] { Tuple.Create("inputs", config.ProcessImage?.Inputs), Tuple.Create("outputs", config.ProcessImage?.Outputs) })
            {
                Console.WriteLine("{0}: {1} bytes", area.Item1, area.Item2?.ByteSize ?? 0);
                foreach (VariableType variable in area.Item2?.Variable ?? new VariableType[0])
                    Console.WriteLine("  {0} {1} at bit {2} ({3} bits)", variable.Name, variable.DataType, variable.BitOffs, variable.BitSize);
            }
            return 0;
        }
    }
}
