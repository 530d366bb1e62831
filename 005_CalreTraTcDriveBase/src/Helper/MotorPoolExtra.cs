/*
 * Builds the motor model list from a motor data sheet and offers typed lookups over the models
 * held by the base pool class. GetModels tries the synchronous AC factory on each data-sheet motor
 * entry, then the rotary stepper factory, and drops entries that neither accepts. BasePool points
 * at the shared motor pool instance.
 */
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace CalreTra.TcDriveBase.Helper
{
    public class MotorPoolExtra : PoolExtra<MotorPoolExtra, DSMotorTypeIArticleModel, MotorDataSheet, MotorPool ,DSParameterType  >
    {
        protected override List<DSMotorTypeIArticleModel> GetModels(MotorDataSheet ds)
        {
            List<DSMotorTypeIArticleModel> motors = new List<DSMotorTypeIArticleModel>();
            // A data sheet with no Motors yields an empty list, not null.
            if (ds.Motors != null)
            {
                foreach (var motorDS in ds.Motors)
                {
                    // The AC factory is tried first, so an entry both factories would accept
                    // becomes a SynchronAcMotorModel.
                    SynchronAcMotorModel acmotor = SynchronAcMotorModel.CreateSynchronAcMotorModel(motorDS,
                        ds.SchemaVersion, ds.DataVersion, ds.Vendor.Name, ds.Parametersets.ElectricMotorParameterset);
                    if (acmotor != null)
                    {
                        motors.Add(acmotor);
                        continue;
                    }

                    RotaryStepperMotorModel rotaryMotor = RotaryStepperMotorModel.CreateRotaryStepperMotorModel(motorDS,
                        ds.SchemaVersion, ds.DataVersion, ds.Vendor.Name, ds.Parametersets.ElectricMotorParameterset);
                    if (rotaryMotor != null)
                    {
                        motors.Add(rotaryMotor);
                        continue;
                    }
                }
            }
            return motors;
        }

        protected override MotorPool BasePool
        {
            get
            {
                return Pool<MotorDataSheet, MotorPool>.Instance;
            }
        }

        public SynchronAcMotorModel LookupSynchronACMotor(string orderCode)
        {
            var model = LookupFromOrderCode(orderCode);
            // Returns null both when no model has this order code and when the match is another
            // motor type.
            if (model is SynchronAcMotorModel)
            {
                return model as SynchronAcMotorModel;
            }
            return null;
        }
        public RotaryStepperMotorModel LookupRotaryStepperMotorOrderCode(string orderCode)
        {
            var model = LookupFromOrderCode(orderCode);
            if (model is RotaryStepperMotorModel)
            {
                return model as RotaryStepperMotorModel;
            }
            return null;
        }

        public Dictionary<string, SynchronAcMotorModel> LookupMotorFromRegex(string regex)
        {
            // IsMatch finds the pattern anywhere in the order code unless the caller anchors it;
            // only synchronous AC models are kept, and ToDictionary throws if two of them share an
            // order code.
            var r = new Regex(regex);
            return modelList.Where(x => r.IsMatch(x.OrderCode) && x is SynchronAcMotorModel).ToDictionary(x => x.OrderCode, x => x as SynchronAcMotorModel);
        }
    }
}
