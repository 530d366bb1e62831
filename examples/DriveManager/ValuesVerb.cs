using System;
using System.Globalization;
using CalreTra.TcBaseData;

namespace Examples.DriveManager
{
    /// <summary>
    /// The value helpers of the data model: a hex ("#x", "0x") or decimal number parsed as the
    /// description files write it, a hex-binary string turned into bytes, a bounds check of the
    /// number, and the display formulas of the scaling entries of an ESI file's devices.
    /// </summary>
    public class ValuesVerb : IVerb
    {
        public string Name => "values";
        public string Usage => "<esi.xml> <number> <hex binary> <min> <max>  (e.g. esi/drives.xml #x7FFF \"0A 1B FF\" 0 40000)";

        public int Run(string[] args)
        {
            string number = args[1];
            Console.WriteLine("{0}: int {1}, uint {2}, ulong {3}", number, number.ParseHexDecStringToInt(), number.ParseHexDecStringToUint(), number.ParseHexDecStringToUlong());
            try
            {
                Console.WriteLine("{0} as Int16: {1}", number, number.ParseHexDecStringToDataType(typeof(short)));
            }
            catch (Exception e) when (e is OverflowException || e is FormatException)
            {
                Console.WriteLine("{0} as Int16: {1}", number, e.Message);
            }
            Console.WriteLine("{0} within {1}..{2}: {3}", number, args[3], args[4],
                Extra.CheckValueBonds(number.ParseHexDecStringToInt(), args[3].ParseHexDecStringToInt(), args[4].ParseHexDecStringToInt(), typeof(int)));
            RegistryVerb.EnsureSeeded();
            foreach (EtherCATInfoDescriptionsDevice device in EtherCATDevicePool.Instance.GetEtherCATInfo(args[0])?.Descriptions?.Devices ?? new EtherCATInfoDescriptionsDevice[0])
                foreach (DeviceTypeProfile profile in device.Profile ?? new DeviceTypeProfile[0])
                    foreach (ProfileTypeScalingEntry entry in profile.ScalingTable ?? new ProfileTypeScalingEntry[0])
                        Console.WriteLine("{0} scaling {1}: {2}", device.Type.Value, entry.Id, entry.GetFormulaForDisplayValue(CultureInfo.InvariantCulture));
            try
            {
                Console.WriteLine("hex binary \"{0}\": {1}", args[2], BitConverter.ToString(args[2].ConvertHexBinaryStringToByteArr()));
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                Console.WriteLine("malformed hex binary \"{0}\": {1}", args[2], e.Message);
                return 2;
            }
            return 0;
        }
    }
}
