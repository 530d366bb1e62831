/*
 * Builds the addendum model for a rotary permanent-magnet synchronous motor from its order code,
 * then filters and describes it for motor selection. InitializeModel runs first and fills the two
 * motor-model properties, one without brake and one with brake. It either derives standard order
 * codes from the addendum's order code or takes the codes stored in ElectricalMotorModel, and
 * looks each up in MotorPoolExtra. IsPossibleMotor, IsDataConsistent, GetDescriptionUnparsed,
 * UniqueOrderCode and GetPmsmMotorDSModel all read those two properties afterwards, so they depend
 * on that initialization having run.
 */
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.Culture;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models.OrderCode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;

namespace CalreTra.TcDriveBase.Models
{
    public class RotaryPmsmAddDataModel : RotaryMotorAddDataModel, IHasPmsmMotorModelWithBrake
    {

        /// <summary>
        /// The three start-anchored alternatives here differ from the with-brake pattern in one
        /// position each: [0A] or 0 here, [1B] or 1 there. A derived order code is looked up only
        /// if it matches the pattern for its brake variant.
        /// </summary>
        const string MotModelWOBrakeRegExp = @"^(AM8\d\d\d-0[A-Z][1GH40][0A]-[09]000|AM8\d1\d-0[A-Z][1GH40]0-0000|AM8[78]\d\d-0[A-Z][1GH40]0-0xxx)";
        const string MotModelWithBrakeRegExp = @"^(AM8\d\d\d-0[A-Z][1GH40][1B]-[09]000|AM8\d1\d-0[A-Z][1GH40]1-0000|AM8[78]\d\d-0[A-Z][1GH40]1-0xxx)";

        internal RotaryPmsmAddDataModel()
        {
        }

        protected override void InitializeModel(MotorAddendumType data)
        {
            // wichtig fuer orderCode
            base.InitializeModel(data);

            var orderCode = new RotaryPmsmOrderCode(data.OrderCode, PossibleShaftOptions, PossibleFeedbacks, BrakePossible, IsForcedCooling);
            GeneralOrderCode = orderCode.GeneralOrderCode;
            PmsmMotorModelWithoutBrake = null;
            PmsmMotorModelWithBrake = null;
            // With no ElectricalMotorModel, the models come from derived order codes and a
            // fallback lookup. Otherwise the else branch looks up only the codes stored for each
            // variant, and a missing article there is not caught in this method.
            if (ElectricalMotorModel == null)
            {
            // The list order sets the priority. The first feedback whose derived code matches and
            // is found in the pool wins.
            List<FeedbackDict.FeedbackEnum> feedbackTries = new List<FeedbackDict.FeedbackEnum> { FeedbackDict.FeedbackEnum.Resolver, FeedbackDict.FeedbackEnum.Oct24BitST_Safe,
                FeedbackDict.FeedbackEnum.Oct24BitMT_Safe, FeedbackDict.FeedbackEnum.HiperfaceSkmMT};
                foreach (var feedback in feedbackTries)
                {
                    // Builds the standard order code without brake for this feedback. It is used
                    // only if it matches MotModelWOBrakeRegExp.
                    var orderCodeMotor = orderCode.StandardOrderCode(false, feedback);
                    if (Regex.Match(orderCodeMotor, MotModelWOBrakeRegExp).Success && PmsmMotorModelWithBrake == null)
                    {
                        try
                        {
                            PmsmMotorModelWithoutBrake = MotorPoolExtra.Instance.LookupSynchronACMotor(orderCodeMotor);
                            // A null result, or an ArticleNotFoundException, leaves the model null
                            // and moves on to the next feedback. A found model ends the loop.
                            if (PmsmMotorModelWithoutBrake != null)
                                break;
                        }
                        catch (ArticleNotFoundException)
                        {
                            PmsmMotorModelWithoutBrake = null;
                        }
                    }
                }
            // The with-brake search runs only when the order code allows a brake, so the
            // with-brake model stays null otherwise.
            if (BrakePossible)
            {
                    foreach (var feedback in feedbackTries)
                    {
                        var orderCodeMotor = orderCode.StandardOrderCode(true, feedback);
                        if (Regex.Match(orderCodeMotor, MotModelWithBrakeRegExp).Success && PmsmMotorModelWithBrake == null)
                        {
                            try
                            {
                                PmsmMotorModelWithBrake = MotorPoolExtra.Instance.LookupSynchronACMotor(orderCodeMotor);
                                if (PmsmMotorModelWithBrake != null)
                                    break;
                            }
                            catch (ArticleNotFoundException)
                            {
                                PmsmMotorModelWithBrake = null;
                            }
                        }
                    }
                }

                // In this case no nameplate 
                if ((PmsmMotorModelWithBrake == null) &&
                    (PmsmMotorModelWithoutBrake == null) && (orderCode.NrOfParameters == 0))
                {
                    try
                    {
                        PmsmMotorModelWithoutBrake = MotorPoolExtra.Instance.LookupSynchronACMotor(GeneralOrderCode);
                    }
                    catch (ArticleNotFoundException)
                    {
                        PmsmMotorModelWithoutBrake = null;
                    }
                }
            }
            else
            {
                string orderCodeMotor = null;
                if (ElectricalMotorModel.TryGetValue(MotorAddDataConfigEnum.PMSMwithoutBrake, out orderCodeMotor))
                {
                    PmsmMotorModelWithoutBrake = MotorPoolExtra.Instance.LookupSynchronACMotor(orderCodeMotor);
                }
                if (ElectricalMotorModel.TryGetValue(MotorAddDataConfigEnum.PMSMwithBrake, out orderCodeMotor))
                {
                    PmsmMotorModelWithBrake = MotorPoolExtra.Instance.LookupSynchronACMotor(orderCodeMotor);
                }
            }

        }


        /// <summary>
        /// Returns false at the first requirement the motor fails: hygienic design, brake, fan,
        /// feedback, shaft, an existing model for the requested brake variant, and finally the
        /// supply voltage.
        /// </summary>
        public bool IsPossibleMotor(bool withBrake, bool fanallowed, FeedbackDict.FeedbackEnum allowedFeedback,
            PrivalixMotorShaft shaftOption ,HygienicDesignEnum neededHygienicDesign, double umain, bool force400VmotFor48V)
        {
            // A motor with no hygienic-design bits fits only a request for NoHygienicDesign.
            // Otherwise at least one bit must be shared, so motor 0b01 against needed 0b10 gives 0
            // and is rejected.
            if ((HygienicDesign.Value == 0u && neededHygienicDesign.Value != HygienicDesignEnum.NoHygienicDesign.Value)
                || (HygienicDesign.Value > 0u && ((HygienicDesign.Value & neededHygienicDesign.Value) == 0u)))
            {
                return false;
            }

            if (withBrake && !BrakePossible)
            {
                return false;
            }

            if (!fanallowed && IsForcedCooling)
            {
                return false;
            }

            // Feedbacks and shaft options are flag sets. Any shared flag is enough to accept.
            if ((allowedFeedback & PossibleFeedbacks) == 0)
            {
                return false;
            }
            if ((shaftOption & PossibleShaftOptions).Value == 0u)
            {
                return false;
            }


            SynchronAcMotorModel motorMod = null;
            if (withBrake)
            {
                motorMod = PmsmMotorModelWithBrake;
            }
            else
            {
                motorMod = PmsmMotorModelWithoutBrake;
            }
            if (motorMod == null)
            {
                return false;
            }
            // special case
            double umainSpecial = 48.0 / Math.Sqrt(2.0);
            // umainSpecial is 48/√2, about 33.94. For umain = 30, a motor with MaxRmsUmain 480 is
            // rejected unless force400VmotFor48V is set. For umain = 400, that motor passes, while
            // one rated 230 fails.
            if (umain <= umainSpecial)
            {
                if (!force400VmotFor48V && motorMod.MaxRmsUmain.ValueInSI > 48.0)
                {
                    return false;
                }
            }
            else
            {
                if (motorMod.MaxRmsUmain.ValueInSI < umain)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every check runs instead of returning early, and any single failure marks the data
        /// inconsistent.
        /// </summary>
        protected override bool IsDataConsistent()
        {
            
            var consistent = true;

            // An empty brake-option set is inconsistent by itself. Each flagged option must also
            // have its matching model, for example HoldingBrake needs the with-brake model.
            if (BrakeOptions.Value == 0u)
            {
                consistent = false;
            }

            if (BrakeOptions.HasFlag(BrakeDefEnum.HoldingBrake) && PmsmMotorModelWithBrake == null)
            {
                consistent = false;
            }

            if (BrakeOptions.HasFlag(BrakeDefEnum.NoBrake) && PmsmMotorModelWithoutBrake == null)
            {
                consistent = false;
            }

            return consistent;
        }


        

        public override IArticle CreateArticle()
        {
            return new RotaryPmsmAddData(this);
        }

        public override String UniqueOrderCode
        {
            get
            {
                // Always reports the without-brake model's order code, even when only the
                // with-brake model was found.
                return PmsmMotorModelWithoutBrake.OrderCode;
            }
        }


        public override string GetDescriptionUnparsed(CultureInfo cult)
        {
            cult = Privalix.TcDriveCommon.Culture.CultureHelperBase.CheckCulture(cult);
            char nbsp = '\u00A0';
            StringBuilder desc = new StringBuilder();
            desc.Append(Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("Servomotor", cult)).Append(", ");
            // Prefers the without-brake model for the figures and falls back to the with-brake
            // one.
            var pmsmmot = PmsmMotorModelWithoutBrake;
            if (pmsmmot == null)
                pmsmmot = PmsmMotorModelWithBrake;

            // For order codes starting with AM81, the nominal rms voltage times √2 is rounded and
            // shown as DC, so 33.94 gives 48. Other codes show the truncated rms value as AC, plus
            // the highest rms voltage among the operation points as the maximum.
            if(GeneralOrderCode.StartsWith("AM81"))
            {
                desc.Append((int)System.Math.Round(pmsmmot.NomRmsUmain.ValueInSI * Math.Sqrt(2.0)));
                desc.Append(nbsp.ToString() + "V" + nbsp.ToString() + Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("DC", cult));
            }
            else
            {
                desc.Append((int)pmsmmot.NomRmsUmain.ValueInSI);
                desc.Append(nbsp.ToString() + "V" + nbsp.ToString() + Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("AC", cult));
                var maxUmain = pmsmmot.RmsOperationPoints.Max(u => u.RmsUmain.ValueInSI);
                desc.Append(" (max. ");
                desc.Append((int)maxUmain);
                desc.Append(nbsp.ToString() + "V" + nbsp.ToString() + Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("AC", cult) + ")");
            }
            desc.Append(", M_0" + nbsp.ToString() + "=" + nbsp.ToString());
            // Torque and current are written with two decimals, so 1.234 becomes 1.23.
            desc.Append(String.Format("{0:F2}", (pmsmmot.ContinousStallTorqueForce.ValueInSI)));
            desc.Append(nbsp.ToString() + "Nm");

            desc.Append(", I_0" + nbsp.ToString() + "=" + nbsp.ToString());
            desc.Append(String.Format("{0:F2}", (pmsmmot.ContinousStallCurrent.ValueInSI)));
            desc.Append(nbsp.ToString() + "A");

            desc.Append(", n_n" + nbsp.ToString() + "=" + nbsp.ToString());
            var nn = pmsmmot.RmsSpeedAtNomRmsUmain;
            if (nn != null)
            {
                var omega = new MDDouble(1.0, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute));
                // Dividing the SI speed by the SI value of one revolution per minute gives the
                // speed in min^-1. It is appended without a fixed format.
                desc.Append(nn.ValueInSI / omega.ValueInSI);
                desc.Append(nbsp.ToString() + "min^{-1}");
            }

            if (IsForcedCooling)
            {
                desc.Append(", " + Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("CoolingFan", cult));
            }

            return desc.ToString();
        }


        public SynchronAcMotorModel PmsmMotorModelWithoutBrake
        {
            get;
            private set;
        }

        public SynchronAcMotorModel PmsmMotorModelWithBrake
        {
            get;
            private set;
        }

        /// <summary>
        /// Asking for the brake variant of a motor that cannot have a brake gives null, even if a
        /// with-brake model happened to be set. Otherwise the stored model for the chosen variant
        /// is returned, which may itself be null.
        /// </summary>
        public override SynchronAcMotorModel GetPmsmMotorDSModel(bool withBrake = false)
        {

            if (withBrake && !BrakePossible)
            {
                return null;
            }
            if (withBrake)
            {
                return PmsmMotorModelWithBrake;
            }
            else
            {
                return PmsmMotorModelWithoutBrake;
            }
        }

    }
}
