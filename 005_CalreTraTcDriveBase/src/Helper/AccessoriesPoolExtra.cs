/*
 * Turns an accessories data sheet into accessory models and answers compatibility queries over
 * them. GetModels and BasePool override hooks of the generic PoolExtra base. Each search reads the
 * inherited modelList and keeps an entry only if it passes three tests: the accessory type, that
 * type's own compatibility check, and IsNotDeprecated. Each search returns a new list. The two
 * static converters wrap models into Accessory objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using CalreTra.TcDriveBase.Models;
using System.Linq;

namespace CalreTra.TcDriveBase.Helper
{
    public class AccessoriesPoolExtra : PoolExtra<AccessoriesPoolExtra, AccessoryModel, AccessoriesDataSheet, AccessoriesPool, AccessoryParameterType>
    {
        #region Override base class

        /// <summary>
        /// Accessories for which CreateAccessoryModel returns null are skipped, so the list can be
        /// shorter than ds.Accessories. A null Accessories array gives an empty list, not null.
        /// </summary>
        protected override List<AccessoryModel> GetModels(AccessoriesDataSheet ds)
        {
            List<AccessoryModel> mList = new List<AccessoryModel>();
            if (ds.Accessories != null)
            {
                foreach (var acc in ds.Accessories)
                {
                    var accMod = AccessoryModel.CreateAccessoryModel(acc);
                    if (accMod != null)
                    {
                        mList.Add(accMod);
                    }
                }
            }
            return mList;
        }

        /// <summary>
        /// Supplies the shared singleton pool that the generic base works against.
        /// </summary>
        protected override AccessoriesPool BasePool
        {
            get { return AccessoriesPool.Instance; }
        }

        #endregion

        #region Search functions

        public List<AccessoryModel> LookupMotorChoke(string driveOrderCode)
        {
            // The && short-circuits, so the cast to MotorChokeModel runs only for entries whose
            // AccType is MotorChoke. The cast throws InvalidCastException if a model with that
            // type is of another class. The same pattern holds for every lookup below, and each
            // returns an empty list when nothing matches.
            return modelList.Where(c => c.AccType == AccessoryTypeEnum.MotorChoke
                 && ((MotorChokeModel)c).IsCompatibleDrive(driveOrderCode)
                 && IsNotDeprecated(c)).ToList();
        }

        /// <summary>
        /// supply defaults to MainSupplyType.NONE and is passed unchanged to the drive accessory's
        /// own compatibility check.
        /// </summary>
        public List<AccessoryModel> LookupDriveAccessory(string driveOrderCode, MainSupplyType supply = MainSupplyType.NONE)
        {
            return modelList.Where(c => c.AccType == AccessoryTypeEnum.DriveAccessory
                 && ((DriveAccessoryModel)c).IsCompatibleDrive(driveOrderCode, supply)
                 && IsNotDeprecated(c)).ToList();
        }

        public List<AccessoryModel> LookupDCLinkAccessory(string productGroup)
        {
            return modelList.Where(c => c.AccType == AccessoryTypeEnum.DCLinkAccessory
                 && ((DcLinkAccessoryModel)c).IsCompatibleProductGroup(productGroup)
                 && IsNotDeprecated(c)).ToList();
        }

        public List<AccessoryModel> LookupBrakeResistanceAccessory(string brakeResOrderCode)
        {
            return modelList.Where(c => c.AccType == AccessoryTypeEnum.BrakeResistanceAccessory
                 && ((BrakeResistanceAccessoryModel)c).IsCompatibleBrakeResistance(brakeResOrderCode) 
                 && IsNotDeprecated(c)).ToList();
        }

        public List<AccessoryModel> LookupCableAccessory(string cableOrderCode)
        {
            return modelList.Where(c => c.AccType == AccessoryTypeEnum.CableAccessory
                 && ((CableAccessoryModel)c).IsCompatibleCable(cableOrderCode)
                 && IsNotDeprecated(c)).ToList();
        }

        public List<AccessoryModel> LookupLinearMotorSecondaryPart(string linearMotor)
        {
            return modelList.Where(c => c.AccType == AccessoryTypeEnum.LinearMotorSecondaryPart
                 && ((LinearMotorSecondaryPartModel)c).IsCompatibleMotor(linearMotor)
                 && IsNotDeprecated(c)).ToList();
        }

        /// <summary>
        /// Both the motor and the drive code go to the model's check, so a match depends on the
        /// pair, not on the motor alone.
        /// </summary>
        public List<AccessoryModel> LookupMotorAccessory(string motor, string drive)
        {
            return modelList.Where(c => c.AccType == AccessoryTypeEnum.MotorAccessory
                 && ((MotorAccessoryModel)c).IsCompatibleMotor(motor, drive)
                 && IsNotDeprecated(c)).ToList();
        }

        /// <summary>
        /// Null input gives null. Otherwise the result holds one Accessory per element, in input
        /// order.
        /// </summary>
        public static List<Accessory> ConvertToDriveAccessoryList(IEnumerable<AccessoryModel> list)
        {
            if (list == null)
                return null;

            List<Accessory> accList = new List<Accessory>();
            foreach (var acc in list)
            {
                accList.Add(new Accessory(acc));
            }
            return accList;
        }

        /// <summary>
        /// Unlike the overload above, elements that are not AccessoryModel are dropped without
        /// notice, so the result can be shorter than the input.
        /// </summary>
        public static List<Accessory> ConvertToDriveAccessoryList(IEnumerable<IArticleModel> list)
        {
            if (list == null)
                return null;

            List<Accessory> accList = new List<Accessory>();
            foreach (var acc in list)
            {
                AccessoryModel accMod = acc as AccessoryModel;
                if (accMod != null)
                {
                    accList.Add(new Accessory(accMod));
                }
            }
            return accList;
        }

        #endregion

    }

}
