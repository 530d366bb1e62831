using System;
using System.Collections.Generic;
using System.Globalization;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.Configuration.BaseObjects;
using TwinCAT.Ads;

namespace Examples.Scope
{
    /// <summary>
    /// Opens an ADS client to the device of an autolog group as configured (NetId, port, timeout), with an
    /// in-process device of the ADS stand-in at that address; writes the given values to the group's symbols
    /// (each by the symbol's data type) and reads them back.
    /// </summary>
    public class DbAdsVerb : IVerb
    {
        public string Name => "dbads";
        public string Usage => "<config.xml> <group id> <value>...";

        public int Run(string[] args)
        {
            var file = new ConfigurationFile();
            if (!file.ReadConfigXML(args[0]))
                return 2;
            IAutoLogGroup group = file.Config.AutoLogGroupList[uint.Parse(args[1])];
            IADSDevice dev = file.Config.AdsDeviceList[group.ADSDevID];
            using (var target = new AdsDevice(new AmsAddress(dev.DeviceNetID, (int)dev.DevicePort), dev.Name))
            using (TcAdsClient client = ((ADSDevice)dev).CreateTcClient())
            {
                Console.WriteLine("device '{0}' at {1}: client timeout {2}, state {3}", dev.Name, client.Address, client.Timeout, client.ReadState().AdsState);
                ISymbolList symbols = file.Config.SymbolsList[group.SymbolListID];
                // Value i + 2 goes to symbol i. The loop stops at whichever runs out first,
                // symbols or values.
                for (int i = 0; i < symbols.Count && i + 2 < args.Length; i++)
                {
                    ISymbol s = symbols[i];
                    // Throws KeyNotFoundException for a data type missing from Types, such as a
                    // string type.
                    Type type = Types[s.DataType];
                    // A one-element array lets Buffer.BlockCopy take the raw bytes in machine
                    // order. On a little-endian machine, INT 300 gives 2C-01. BOOL gives one byte.
                    Array value = Array.CreateInstance(type, 1);
                    // Converting to bool accepts only "True" or "False" in any case. "1" throws
                    // FormatException.
                    value.SetValue(Convert.ChangeType(args[i + 2], type, CultureInfo.InvariantCulture), 0);
                    byte[] data = new byte[Buffer.ByteLength(value)];
                    Buffer.BlockCopy(value, 0, data, 0, data.Length);
                    client.Write(s.IndexGroup, s.IndexOffset, new AdsStream(data));
                    // The device is read for BitSize / 8 bytes, so a size under 8 bits reads none.
                    Console.WriteLine("{0} ({1}:{2} {3}): device holds {4}, read back {5}", s.Name, s.IndexGroup, s.IndexOffset, s.DataType,
                        BitConverter.ToString(target.Read(s.IndexGroup, s.IndexOffset, (int)s.BitSize / 8)),
                        Convert.ToString(client.ReadAny(s.IndexGroup, s.IndexOffset, type), CultureInfo.InvariantCulture));
                }
            }
            return 0;
        }

        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
        {
            { "BOOL", typeof(bool) }, { "SINT", typeof(sbyte) }, { "USINT", typeof(byte) }, { "BYTE", typeof(byte) },
            { "INT", typeof(short) }, { "UINT", typeof(ushort) }, { "WORD", typeof(ushort) }, { "DINT", typeof(int) },
            { "UDINT", typeof(uint) }, { "DWORD", typeof(uint) }, { "LINT", typeof(long) }, { "ULINT", typeof(ulong) },
            { "LWORD", typeof(ulong) }, { "REAL", typeof(float) }, { "LREAL", typeof(double) },
        };
    }
}
