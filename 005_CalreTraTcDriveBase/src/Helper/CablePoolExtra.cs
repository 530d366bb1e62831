using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalreTra.TcDriveBase.Models;
using static CalreTra.TcDriveBase.Models.FeedbackDict;
using CalreTra.TcDriveBase.Models.OrderCode;

namespace CalreTra.TcDriveBase.Helper
{
   /// <summary>
   /// Access to Deserialized cable pool
   /// </summary>
    public class CablePoolExtra : PoolExtra<CablePoolExtra, CableModel,
                                            CablesDataSheet, CablesPool, CableParameterType>
    {
        protected override List<CableModel> GetModels(CablesDataSheet ds)
        {
            List<CableModel> ret = new List<CableModel>();
            // A data sheet without a cable list gives an empty pool list, not null.
            if (ds.Cables != null)
                foreach (CableType a in ds.Cables)
                {
                    CableModel m = CableModel.createCableModel(a);
                    if (m != null)
                    {
                        ret.Add(m);
                    }
                }
            return ret;
        }

        protected override CablesPool BasePool => CablesPool.Instance;

        /// <summary>
        /// Lookup cables in the pool that are compatible to the devices
        /// </summary>
        /// <param name="orderCode">driveorder code</param>
        /// <param name="cableType">type of cable</param>
        /// <returns>list of compatible cables, empty if no compatible cable has been found</returns>
        public List<CableModel> LookupCompatibleCable(string orderCode, CableTypeEnum cableType)
        {
            // A cable must match the type, be compatible and not be deprecated to be returned.
            return modelList.Where(
                c => c.CableType == cableType && 
                     c.IsCompatible(orderCode) &&
                     IsNotDeprecated(c)).ToList();
        }

        /// <summary>
        /// Lookup cables in the pool that are compatible to the devices
        /// </summary>
        /// <param name="orderCode1">order code of first device that should be compatible</param>
        /// <param name="orderCode2">order code of second device that should be compatible</param>
        /// <param name="cableType">type of cable</param>
        /// <returns>list of compatible cables, empty if no compatible cable has been found</returns>
        public List<CableModel> LookupCompatibleCable(string orderCode1, string orderCode2, CableTypeEnum cableType)
        {
            return modelList.Where(
                c => c.CableType == cableType && 
                     c.IsCompatible(orderCode1, orderCode2) && 
                     IsNotDeprecated(c)).ToList();
        }

        /// <summary>
        /// Lookup Motor Cable in the pool that are compatible to the devices. The resulting
        /// list will be ordered. Cables whose description starts with "motor" come first, in ascending order of the general order code.
        /// The remaining cables follow, also in ascending order of the general order code.
        /// </summary>
        /// <param name="driveOrderCode">drive order code</param>
        /// <param name="motorOrderCode">motor order code</param>
        /// <returns>list containing cables that are compatible to both drive and motor</returns>
        public List<CableModel> LookupMotorCables(string driveOrderCode, string motorOrderCode)
        {
            List<CableModel> cables = LookupCompatibleCable(driveOrderCode, motorOrderCode, CableTypeEnum.MotorCable);
            if (cables != null)
            {
                List<CableModel> sortedCables = new List<CableModel>();
                // The prefix check uses the invariant-culture description and StartsWith("motor").
                // StartsWith here is case-sensitive and culture-sensitive, so a description
                // beginning with "Motor" falls into the second group.
                var gencbl = cables.Where(c => c.ArticleDescription.GetDescription(CultureInfo.InvariantCulture).StartsWith("motor")).ToList().OrderBy(x => x.GeneralOrderCode).ToList();
                sortedCables.AddRange(gencbl);

                // The first group is removed from the list before the rest is sorted, so no cable
                // is listed twice. Removal uses the list's equality comparison.
                foreach (var c in gencbl)
                {
                    cables.Remove(c);
                }
                sortedCables.AddRange(cables.OrderBy(x => x.GeneralOrderCode));
                return sortedCables;
            }

            // Reached only if the lookup returned null. The shown LookupCompatibleCable always
            // returns a list from ToList.
            return cables;
        }

        /// <summary>
        /// Lookup FeedbackCables in the pool that are compatible to the devices. 
        /// </summary>
        /// <param name="driveOrderCode">drive order code</param>
        /// <param name="motorOrderCode">motor order code</param>
        /// <returns>list containing cables that are compatible to both drive and motor</returns>
        public List<CableModel> LookupFeedbackCables(string driveOrderCode, string motorOrderCode)
        {
            return LookupCompatibleCable(driveOrderCode, motorOrderCode, CableTypeEnum.FeedbackCable);
        }

        /// <summary>
        /// Lookup BrakingResistorCables in the pool that are compatible to the devices. 
        /// </summary>
        /// <param name="driveOrderCode"></param>
        /// <param name="brakeResistanceCode"></param>
        /// <returns>list containing cables that are compatible to drive and braking resistor</returns>
        public List<CableModel> LookupBrakingResistanceCables(string driveOrderCode, string brakeResistanceCode)
        {
            return LookupCompatibleCable(driveOrderCode, brakeResistanceCode, CableTypeEnum.BrakingResistorCable);
        }

        /// <summary>
        /// Lookup ForcedCoolingCables in the pool that are compatible to the devices
        /// </summary>
        /// <param name="motorOrderCode">motor order code</param>
        /// <returns>list containing forced cooling cables that are compatible to motor</returns>
        public List<CableModel> LookupForcedCoolingCables(string motorOrderCode)
        {
            return LookupCompatibleCable(motorOrderCode, CableTypeEnum.ForcedCoolingPowerCable);
        }

        /// <summary>
        /// Lookup ForcedCoolingCables in the pool that are compatible to the devices
        /// </summary>
        /// <param name="motor"></param>
        /// <returns>list containing forced cooling cables that are compatible to motor</returns>
        public List<CableModel> LookupForcedCoolingCables(IMotorAddData motor)
        {
            // Motors that are not forced-cooled get an empty list, and the order code is not read.
            if (motor.BaseModel.IsForcedCooling)
            {
                // Requires the order code configuration to be a RotaryPmsmOrderCode. Any other
                // type makes the cast throw InvalidCastException.
                return LookupForcedCoolingCables(((RotaryPmsmOrderCode)motor.OrderCodeConfiguration).StandardOrderCode());
            }
            else
            {
                return new List<CableModel>();
            }
        }

        /// <summary>
        /// Cast a list containing CableModels to a list containing Cables. This is an explicit cast, essentially creating a copy of the data.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<Cable> ConvertToCableList(IEnumerable<CableModel> list)
        {
            // A null list gives null back, not an empty list.
            if (list == null)
                return null;

            List<Cable> cbl = new List<Cable>();
            foreach (CableModel c in list)
            {
                cbl.Add(new Cable(c));
            }
            return cbl;
        }

        /// <summary>
        /// Cast a list containing IArticleModels to a list containing Cables. This is an explicit cast, essentially creating a copy of the data.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<Cable> ConvertToCableList(IEnumerable<IArticleModel> list)
        {
            if (list == null)
                return null;

            List<Cable> cbl = new List<Cable>();
            foreach (IArticleModel a in list)
            {
                // Items that are not CableModel are skipped, so the output may be shorter than the
                // input.
                if (a is CableModel c)
                {
                    cbl.Add(new Cable(c));
                }
            }
            return cbl;
        }
    }
}
