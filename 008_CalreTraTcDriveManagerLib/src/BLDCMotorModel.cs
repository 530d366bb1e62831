using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerLib
{
	[GeneratedCode("xsd", "4.0.30319.33440")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	public class BLDCMotorModel : DSMotorTypeIArticleModel
    {
    	public BLDCMotorModel() : base()
        {
            ConstructType = ConstrTypeType.BLDCRot;
            IsAc = false; 
        }
            
        public MDDouble Inertia { get; set; }

        public MDDouble PolePairs { get; set; }

        public MDDouble PeakCurrent { get; set; }

        public MDDouble RmsCurrent { get; set; }

        public MDDouble TorqueForceConstant { get; set; }

        public MDDouble VoltageConstant { get; set; }

        public MDDouble WindingResistancePh2Ph { get; set; }

        public MDDouble WindingInductancePh2Ph { get; set; }

        public MDDouble MaxMechanicalSpeed { get; set; }

        private List<RmsOperationPoint> rmsOperationPoints = new List<RmsOperationPoint>();

        public List<RmsOperationPoint> RmsOperationPoints
        {
            get { return rmsOperationPoints; }
        }

        public static BLDCMotorModel CreateBLDCMotorModelFromParameters(DSParameterType[] paras)
        {
            try
            {
                BLDCMotorModel motor = null;
                if (paras == null)
                    return null;

                if (MotorPool.GetIntFromParameterlist(paras, DataNameType.ConstrType) == (int)ConstrTypeType.BLDCRot)
                {

                    motor = new BLDCMotorModel();

                    List<MDDoublePair> velocityCurve = new List<MDDoublePair>();
                    List<MDDoublePair> torqueCurve = new List<MDDoublePair>();

                    foreach (DSParameterType para in paras)
                    {
                        SynchronAcMotorModel.EnsureDSParameterTypeUnit(para);

                        if (para.Name == DataNameType.MotorModel) motor.VendorName = para.Data == null ? String.Empty : para.Data.Value;
                        if (para.Name == DataNameType.OrderCode)  motor.OrderCode = para.Data == null ? String.Empty : para.Data.Value;
                        if (para.Name == DataNameType.Version) motor.DataVersion = para.Data == null ? String.Empty : para.Data.Value;
                        if (para.Name == DataNameType.J) motor.Inertia = UnitUtil.CreateMDDouble(para.Data);
                        if (para.Name == DataNameType.PolePairs) motor.PolePairs = UnitUtil.CreateMDDouble(para.Data);
                        if (para.Name == DataNameType.MaxCurrentPeak) motor.PeakCurrent = UnitUtil.CreateMDDouble(para.Data);
                        if (para.Name == DataNameType.Iprms) motor.RmsCurrent = UnitUtil.CreateMDDouble(para.Data);
                        if (para.Name == DataNameType.kT) motor.TorqueForceConstant = UnitUtil.CreateMDDouble(para.Data);
                        if (para.Name == DataNameType.R) motor.WindingResistancePh2Ph = UnitUtil.CreateMDDouble(para.Data);
                        if (para.Name == DataNameType.Lq) motor.WindingInductancePh2Ph = UnitUtil.CreateMDDouble(para.Data);
                        if (para.Name == DataNameType.kErms) motor.VoltageConstant = UnitUtil.CreateMDDouble(para.Data);
                        if (para.Name == DataNameType.Nmax) motor.MaxMechanicalSpeed = UnitUtil.CreateMDDouble(para.Data);

                        if (para.Name == DataNameType.MotorTorqueAtSyncmotorVoltage) SynchronAcMotorModel.FillCharacteristicCurve(para, velocityCurve, false);
                        if (para.Name == DataNameType.MotorRmsCurrentAtSyncmotorVoltage) SynchronAcMotorModel.FillCharacteristicCurve(para, torqueCurve, false);
                    }

                    if (velocityCurve.Count > 0 && velocityCurve.Count == torqueCurve.Count)
                    {
                        bool allEmpty = false;
                        for (int i = 0; i < velocityCurve.Count; i++)
                        {
                            allEmpty |= (velocityCurve[i].x.ValueInSI == torqueCurve[i].x.ValueInSI);
                        }

                        if (allEmpty)
                        {
                            motor.RmsOperationPoints.Clear();
                            for (int i = 0; i < velocityCurve.Count; i++)
                            {
                                motor.RmsOperationPoints.Add(new RmsOperationPoint(MoveStyle.Rotary, velocityCurve[i].x, velocityCurve[i].y, torqueCurve[i].y));
                            }
                        }
                    }

                }

                return motor;
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Return defined reachable speed max value @ nominal voltage in Rpm 
        /// </summary>
        /// <param name="umain">DC link voltage</param>
        /// <returns>defined max speed in Rpm</returns>
        internal double? GetMotorVThermalMaxForNcInRpm(MDDouble umain)
        {
            double? vmax = null;
            RmsOperationPoint rop = null;
            if (RmsOperationPoints != null && RmsOperationPoints.Count > 0)
            {
                rop = RmsOperationPoints.FirstOrDefault((p) => { return p.RmsUmain != null && p.RmsUmain.ValueInSI == umain.ValueInSI; });
            }

            if(rop != null && rop.RmsSpeed != null)
            {
                vmax = rop.RmsSpeed.ValueInUnit;
            }
            else
            {
                double? sf5Vmax = GetMotorS5VMaxForNcInRpm(umain);
                if (sf5Vmax.HasValue)
                {
                    rop = RmsOperationPoints.FirstOrDefault();
                    vmax = rop != null && rop.IsValid ? Math.Min(rop.RmsSpeed.ValueInUnit, sf5Vmax.Value) : sf5Vmax;
                }
            }

            return vmax;
        }

        internal double? GetMotorS5VMaxForNcInRpm(MDDouble umain)
        {
            double? vmax = null;
            Tuple<Vector, Vector> s5Boundary = BLDCMotorCalHelper.CalculateS5Curve(this, umain);
            if (s5Boundary != null)
            {
                vmax = s5Boundary.Item1.Max();
            }

            return vmax;
        }
	}
}
