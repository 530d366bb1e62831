using System;
using System.Globalization;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.Configuration.BaseObjects;
using TwinCAT.Ads;

namespace Examples.Scope
{
    /// <summary>
    /// Opens an ADS client to the device of an autolog group as configured (NetId, port, timeout), with an
    /// in-process device of the ADS stand-in at that address; writes the given values to the group's symbols
    /// (LREAL as double, others as 32-bit integers) and reads them back.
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
                for (int i = 0; i < symbols.Count && i + 2 < args.Length; i++)
                {
                    ISymbol s = symbols[i];
                    bool real = s.DataType == "LREAL";
                    byte[] data = real ? BitConverter.GetBytes(double.Parse(args[i + 2], CultureInfo.InvariantCulture)) : BitConverter.GetBytes(int.Parse(args[i + 2]));
                    client.Write(s.IndexGroup, s.IndexOffset, new AdsStream(data));
                    byte[] back = new byte[s.BitSize / 8];
                    client.Read(s.IndexGroup, s.IndexOffset, back, 0, back.Length);
                    Console.WriteLine("{0} ({1}:{2} {3}): device holds {4}, read back {5}", s.Name, s.IndexGroup, s.IndexOffset, s.DataType,
                        BitConverter.ToString(target.Read(s.IndexGroup, s.IndexOffset, back.Length)),
                        real ? BitConverter.ToDouble(back, 0).ToString(CultureInfo.InvariantCulture) : BitConverter.ToInt32(back, 0).ToString());
                }
            }
            return 0;
        }
    }
}
