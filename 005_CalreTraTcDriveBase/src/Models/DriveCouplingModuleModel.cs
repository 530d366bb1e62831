/*
 * Builds the channel count and per-channel continuous current of a drive module's coupling module
 * from the drive type and data sheet. The constructor does every lookup once. IsDataConsistent,
 * NrOfChannels and getContCurrent only read the two stored fields. For a module that is not a
 * coupling module, the channel count is zero and the current is null, and getContCurrent then
 * throws NullReferenceException.
 */
using Privalix.TcDriveCommon.Unit;
using System.Linq;
namespace CalreTra.TcDriveBase.Models
{
    public class DriveCouplingModuleModel
    {
        private uint nrOfChannels;

        private DriveTuple<MDDouble> channelCurrent;

        public DriveCouplingModuleModel(DriveModuleModel mod, DriveType t, DrivesDataSheet ds)
        {
            if (mod.isCouplingModule)
            {
                DriveParameterType[] parameterSet = null;
                // With no coupling type named, parameterSet stays null and GetStringParam receives
                // null.
                if (!string.IsNullOrEmpty(t.CouplingModule))
                {
                    // Takes the first coupling parameter set whose CouplingType equals the type's
                    // coupling module, or null if none matches.
                    parameterSet = ds.Parametersets.CouplingParameterset.Where((CouplingParametersetType set) => set.CouplingType == t.CouplingModule).Select((CouplingParametersetType set) => set.Parameter).FirstOrDefault();
                }
                // uint.Parse throws if the returned text is not an unsigned integer, so
                // construction stops on a malformed channel count.
                nrOfChannels = uint.Parse(DriveModuleModel.GetStringParam(t, parameterSet, DriveDataNameType.CouplingNrChannels));
                DriveParameterType parameterType = parameterSet?.Where((DriveParameterType type) => type.Name == DriveDataNameType.CouplingChannelMaxCurrent).FirstOrDefault();
                // Start at double.MaxValue so the loop keeps the smallest current in the first
                // table row; with no parameter set or table the value stays double.MaxValue.
                double val = double.MaxValue;
                if (parameterType?.DataTable != null)
                {
                    // Only the first table row is read; e.g. a row of 8, 6, 10 leaves val at 6.
                    double[] itemAsDouble = parameterType.DataTable[0].itemAsDouble;
                    foreach (double num in itemAsDouble)
                    {
                        val = System.Math.Min(num, val);
                    }
                }
                channelCurrent = new DriveTuple<MDDouble>(new MDDouble(val, new CurrentUnit()));
            }
            else
            {
                nrOfChannels = 0u;
                channelCurrent = null;
            }
        }

        public bool IsDataConsistent(string orderCode)
        {
            if (nrOfChannels > 0 && channelCurrent != null)
            {
                // With channels and a current present, the result is whatever DriveTuple's !=
                // operator gives against a tuple holding 0 A; zero channels or a null current
                // always counts as inconsistent.
                return channelCurrent != new DriveTuple<MDDouble>(new MDDouble(0.0, new CurrentUnit()));
            }
            return false;
        }

        public uint NrOfChannels => nrOfChannels;

        public MDDouble getContCurrent(MainSupplyType t)
        {
            return channelCurrent[t];
        }
    }
}
