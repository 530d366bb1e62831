/*
 * Data model for a linear PMSM addendum that finds its motor data from the order code and builds a
 * one-line localized description. InitializeModel keeps the general order code, replaces each 'x'
 * with '0' and looks the result up in the motor pool. IsDataConsistent holds only when that lookup
 * succeeded, and UniqueOrderCode, the description and GetPmsmMotorDSModel all read the found
 * motor, returning the same model whether or not a brake is asked for.
 */
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Models.OrderCode;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;
using Privalix.TcDriveCommon.Culture;

namespace CalreTra.TcDriveBase.Models
{
    public class LinearPmsmAddDataModel : MotorAddDataModel, IHasPmsmMotorModelWithoutBrake
    {
        internal LinearPmsmAddDataModel() : base() { }

        protected override void InitializeModel(MotorAddendumType data)
        {
            GeneralOrderCode = data.OrderCode;
            string ordercode = data.OrderCode.Replace('x', '0');
            PmsmMotorModel = MotorPoolExtra.Instance.LookupSynchronACMotor(ordercode);
        }

        protected override bool IsDataConsistent()
        {
            return (PmsmMotorModel != null);
        }

        public override IArticle CreateArticle()
        {
            return new LinearPmsmAddData(this);
        }

        public override string UniqueOrderCode { get { return PmsmMotorModel.OrderCode; } }

        public override string GetDescriptionUnparsed(System.Globalization.CultureInfo cult)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            // A non-breaking space keeps each symbol, value and unit together on one line.
            char space = '\u00A0';
            // create new word
            StringBuilder desc = new StringBuilder();
            desc.Append("Linear ").Append(CultureHelperBasic.Inst.GetTranslation("Servomotor", cult)).Append(" ");

            int low = 0;
            int high = 0;
            string suffix = null;
            // AL81 codes get a fixed 24…48 V DC range. Other codes span from the truncated nominal
            // RMS voltage up to the highest operation-point voltage; a nominal 230 with points at
            // 230 and 400 gives 230…400 V AC.
            if (GeneralOrderCode.StartsWith("AL81"))
            {
                low = 24;
                high = 48;
                suffix = "DC";
            }
            else
            {
                low = (int)PmsmMotorModel.NomRmsUmain.ValueInSI;
                suffix = "AC";
                high = low;
                if (PmsmMotorModel.RmsOperationPoints != null && PmsmMotorModel.RmsOperationPoints.Count > 0)
                {
                    high = (int)PmsmMotorModel.RmsOperationPoints.Max(u => u.RmsUmain.ValueInSI);
                }
            }
            desc.Append($"{low}…{high} V {CultureHelperBasic.Inst.GetTranslation(suffix, cult)}");
            desc.Append(", F_{max}" + space + "=" + space + $"{PmsmMotorModel.PeakTorqueForce.ValueInSI:F2}" + space + "N");
            desc.Append(", I_{max}" + space + "=" + space + $"{PmsmMotorModel.PeakCurrent.ValueInSI:F2}" + space + "A");
            desc.Append(", F_c" + space + "=" + space + $"{PmsmMotorModel.ContinousStallTorqueForce.ValueInSI:F2}" + space + "N");
            desc.Append(", I_c" + space + "=" + space + $"{PmsmMotorModel.ContinousStallCurrent.ValueInSI:F2}" + space + "A");
            MDDouble v_max = PmsmMotorModel.RmsSpeedAtNomRmsUmain;
            // The velocity part is left out when the motor has no speed at nominal voltage.
            if (v_max != null)
            {
                desc.Append(", v_{max}" + space + "=" + space + $"{v_max.ValueInSI:F2}" + space + "m/s");
            }

            return desc.ToString();
        }

        protected override void SetParameterShaftOption(MotorAddendumParameterType param) { }
        protected override void SetParameterIPclass(MotorAddendumParameterType param)
        {
            // Only a two-row data table is read, and the class is the first integer of its second
            // row; otherwise IPClass keeps its default.
            if (param.DataTable != null && param.DataTable.Length == 2)
            {
                IPClass = (IPClassEnumType)param.DataTable[1].itemAsInt[0];
            }
        }

        public override Privalix.TcDriveCommon.Unit.MoveStyle MovingStyle { get { return Privalix.TcDriveCommon.Unit.MoveStyle.Linear; } }

        public override SynchronAcMotorModel GetPmsmMotorDSModel(bool withBrake = false)
        {
            return PmsmMotorModel;
        }
        public SynchronAcMotorModel PmsmMotorModel { get; private set; }

        public IPClassEnumType IPClass { get; private set; }

        public MDDouble Mass
        {
            get
            {
                // Mass is looked up with the none configuration, since this model has no brake
                // variants.
                return GetMotorMass(MotorAddDataConfigEnum.none);
            }
        }
    }
}
