using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase.Helper
{
    /// <summary>
    /// Access to Deserialized brake resistance pool
    /// </summary>
    public class BrakeResistancePoolExtra : PoolExtra<BrakeResistancePoolExtra, BrakeResistanceModel,
                                              BrakeResistancesDataSheet, BrakeResistancePool, BrakeResistanceParameterType>
    {
        protected override List<BrakeResistanceModel> GetModels(BrakeResistancesDataSheet ds)
        {
            List<BrakeResistanceModel> ret = new List<BrakeResistanceModel>();
            // A data sheet without a resistor list gives an empty list, not null.
            if(ds.BrakeResistances != null)
                foreach (BrakeResistanceType a in ds.BrakeResistances)
                {
                    BrakeResistanceModel m = BrakeResistanceModel.createBrakeResistanceModel(a, true);
                    // Entries that the factory cannot turn into a model are skipped.
                    if (m != null)
                    {
                        ret.Add(m);
                    }
                }
            return ret;
        }

        protected override BrakeResistancePool BasePool => BrakeResistancePool.Instance;

        /// <summary>
        /// returns a list with all external brake resistances
        /// </summary>
        public IList<BrakeResistanceModel> ExternalBrakeResistors
        {
            get
            {
                // The External flag is tested with HasFlag, so a resistor whose usage combines
                // External with other flags is included too.
                return ModelList.Where(
                    c =>
                    c.BrakeResistanceUsage.HasFlag(UsageEnum.External)).ToList();
            }
        }


        /// <summary>
        /// Lookup the brake resistors compatible to a drive
        /// </summary>
        /// <param name="driveOrderCode"></param>
        /// <returns></returns>
        public List<BrakeResistanceModel> LookupResistanceFromDrive(string driveOrderCode)
        {
            // Deprecated resistors are left out even when they are compatible with the drive.
            return ModelList.Where(
                c => c.isCompatibleDrive(driveOrderCode) && IsNotDeprecated(c)).ToList();
        }

        /// <summary>
        /// Cast list of brake resistances models to brake resistance list
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<BrakeResistance> ConvertToBrakeResistanceList(IList<BrakeResistanceModel> list)
        {
            // A null list gives null back, not an empty list.
            if (list == null)
                return null;

            List<BrakeResistance> br = new  List<BrakeResistance>();
            foreach (BrakeResistanceModel m in list)
            {
                br.Add(new BrakeResistance(m));
            }
            return br;
        }

        /// <summary>
        /// Cast list of brake resistances models to brake resistance list
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<BrakeResistance> ConvertToBrakeResistanceList(IList<IArticleModel> list)
        {
            if (list == null)
                return null;

            List<BrakeResistance> br = new List<BrakeResistance>();
            foreach (IArticleModel a in list)
            {
                // Items that are not BrakeResistanceModel are skipped, so the result can be
                // shorter than the input.
                if (a is BrakeResistanceModel m)
                {
                    br.Add(new BrakeResistance(m));
                }
            }
            return br;
        }


    }
}
