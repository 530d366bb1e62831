using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerLib
{
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class AsynchronousMotorType : DSMotorTypeIArticleModel
    {
        private MDDouble nominalSpeedField;

        private MDDouble nominalVoltageField;

        private MDDouble nominalFrequencyField;

        private MDDouble boostVoltageField;

        private MDDouble powerFactorField;

        private AsynchronousMotorTypeConnectionType connectionTypeField;

        private MDDouble magnetizingCurrentField;

        private MDDouble statorResistanceField;

        private MDDouble statorLeakageInductanceField;

        private MDDouble motorMagnetizingInductanceField;

        private MDDouble rotorLeakageInductanceField;

        /// <summary>
        /// Constructor
        /// </summary>
        public AsynchronousMotorType() : base()
        {
            IpeakToIn = 1.5;
            this.IsAc = true;
            this.ConstructType = ConstrTypeType.AsyncRot;
        }

        // Additional parameters so we get closer to the properties of a synchronous one
        public MDDouble NominalCurrent
        {
            get; set;
        }

        public MDDouble NominalPower
        {
            get; set;
        }

        public MDDouble NominalTorque
        {
            get; set;
        }
        public MDDouble PolePairs
        {
            get; set;
        }

        public MDDouble MaxSynchronSpeed
        {
            get; set;
        }

        public MDDouble MaxSpeedAtMaxTorque
        {
            get; set;
        }

        public MDDouble MaxMechanicalSpeed
        {
            get; set;
        }

        public MDDouble NominalSpeed
        {
            get
            {
                return this.nominalSpeedField;
            }
            set
            {
                this.nominalSpeedField = value;
            }
        }

        /// <summary>
        /// Nominal Stator Voltage
        /// </summary>
        public MDDouble NominalVoltage
        {
            get
            {
                return this.nominalVoltageField;
            }
            set
            {
                this.nominalVoltageField = value;
            }
        }

        public MDDouble NominalFrequency
        {
            get
            {
                return this.nominalFrequencyField;
            }
            set
            {
                this.nominalFrequencyField = value;
            }
        }

        public MDDouble BoostVoltage
        {
            get
            {
                return this.boostVoltageField;
            }
            set
            {
                this.boostVoltageField = value;
            }
        }

        public MDDouble PowerFactor
        {
            get
            {
                return this.powerFactorField;
            }
            set
            {
                this.powerFactorField = value;
            }
        }

        public AsynchronousMotorTypeConnectionType ConnectionType
        {
            get
            {
                return this.connectionTypeField;
            }
            set
            {
                this.connectionTypeField = value;
            }
        }

        public MDDouble MagnetizingCurrent
        {
            get
            {
                return this.magnetizingCurrentField;
            }
            set
            {
                this.magnetizingCurrentField = value;
            }
        }

        public MDDouble StatorResistance
        {
            get
            {
                return this.statorResistanceField;
            }
            set
            {
                this.statorResistanceField = value;
            }
        }

        public MDDouble StatorLeakageInductance
        {
            get
            {
                return this.statorLeakageInductanceField;
            }
            set
            {
                this.statorLeakageInductanceField = value;
            }
        }

        public MDDouble MotorMagnetizingInductance
        {
            get
            {
                return this.motorMagnetizingInductanceField;
            }
            set
            {
                this.motorMagnetizingInductanceField = value;
            }
        }

        public MDDouble RotorLeakageInductance
        {
            get
            {
                return this.rotorLeakageInductanceField;
            }
            set
            {
                this.rotorLeakageInductanceField = value;
            }
        }

        public double IpeakToIn { get; set; }

        public BrakeTypeType MotorBrakeKind { get; set; }

        public static AsynchronousMotorType CreateAsynchronousAcMotorModelFromParameters(DSParameterType[] paras)
        {
            try
            {
                AsynchronousMotorType motorModel = null;
                if (paras != null)
                {
                    ConstrTypeType constrType =
                         (ConstrTypeType)MotorPool.GetIntFromParameterlist(paras, DataNameType.ElecType);
                    if (constrType == ConstrTypeType.AsyncRot)
                    {
                        motorModel = new AsynchronousMotorType();
                        motorModel.ConstructType = constrType;

                        MDDouble peakCurrent = null;

                        foreach (DSParameterType para in paras)
                        {
                            SynchronAcMotorModel.EnsureDSParameterTypeUnit(para);

                            if (para.Name == DataNameType.Vendor)
                            {
                                motorModel.VendorName = para.Data == null ? string.Empty : para.Data.Value;
                            }
                            if (para.Name == DataNameType.ListerOrderNumberBuildingBrick)
                            {
                                motorModel.OrderCode = para.Data == null ? string.Empty : para.Data.Value;
                            }
                            if (para.Name == DataNameType.Version)
                            {
                                motorModel.DataVersion = para.Data == null ? string.Empty : para.Data.Value;
                            }

                            if (para.Name == DataNameType.MotorConnectType)
                            {
                                MDDouble connection = UnitUtil.CreateMDDouble(para.Data);
                                if (connection != null)
                                {
                                    motorModel.ConnectionType = (AsynchronousMotorTypeConnectionType)connection.ValueInSI;
                                }
                            }

                            if (para.Name == DataNameType.Unrms)
                            {
                                motorModel.NominalVoltage = UnitUtil.CreateMDDouble(para.Data);
                            }

                            if (para.Name == DataNameType.Inrms)
                            {
                                motorModel.NominalCurrent = UnitUtil.CreateMDDouble(para.Data);
                            }

                            if (para.Name == DataNameType.ASMPnrms)
                            {
                                motorModel.NominalPower = UnitUtil.CreateMDDouble(para.Data);
                            }

                            if (para.Name == DataNameType.PowerFactorMin)
                            {
                                motorModel.PowerFactor = UnitUtil.CreateMDDouble(para.Data);
                            }

                            if (para.Name == DataNameType.NnUnrms)
                            {
                                motorModel.NominalSpeed = UnitUtil.CreateMDDouble(para.Data);
                            }

                            if (para.Name == DataNameType.ASMFRQnrms)
                            {
                                motorModel.NominalFrequency = UnitUtil.CreateMDDouble(para.Data);
                            }

                            if (para.Name == DataNameType.ApCCategoryMaxCurrent)
                            {
                                peakCurrent = UnitUtil.CreateMDDouble(para.Data);
                            }

                            if (para.Name == DataNameType.Nmax)
                            {
                                motorModel.MaxMechanicalSpeed = UnitUtil.CreateMDDouble(para.Data);
                            }

                            if (para.Name == DataNameType.BrakeType)
                            {
                                if (para.Data != null && Int32.TryParse(para.Data.Value, out int val))
                                {
                                    motorModel.MotorBrakeKind = (BrakeTypeType)val;
                                    if (motorModel.MotorBrakeKind != BrakeTypeType.NoBrake)
                                    {
                                        //set motor brake type
                                        motorModel.MotorbrakeType = motorModel.OrderCode + "-brake";
                                    }
                                }
                            }
                        }

                        // Calculate the missing parameter for the motor that are present in synchronous motors

                        if (motorModel.NominalFrequency != null && motorModel.NominalSpeed != null)
                        {
                            ((AngularSpeedUnit)motorModel.NominalSpeed.Unit).UnitEnum = AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute;
                            int nPolePairs = (int)(60 * motorModel.NominalFrequency.ValueInSI / motorModel.NominalSpeed.ValueInUnit);
                            motorModel.PolePairs = new MDDouble() { ValueInSI = nPolePairs };

                            double nNominalSpeed = motorModel.NominalSpeed.ValueInUnit;
                            motorModel.MaxSynchronSpeed = new MDDouble(nNominalSpeed, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute));

                            double nMaxSpeedAtMaxTorque = nNominalSpeed;
                            if (motorModel.NominalVoltage != null && motorModel.ConnectionType == AsynchronousMotorTypeConnectionType.DeltaConnection)
                            {
                                nMaxSpeedAtMaxTorque = Math.Round(nNominalSpeed * 400 / motorModel.NominalVoltage.ValueInSI); // formula given by Product Management
                            }
                            motorModel.MaxSpeedAtMaxTorque = new MDDouble(nMaxSpeedAtMaxTorque, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute));

                            if (motorModel.NominalPower != null)
                            {
                                double nominalTorque = motorModel.NominalPower.ValueInSI * 60 / (2 * Math.PI * motorModel.NominalSpeed.ValueInUnit);
                                motorModel.NominalTorque = new MDDouble(nominalTorque, new TorqueUnit());
                            }
                            else
                            {
                                if (motorModel.NominalCurrent != null &&
                                    motorModel.NominalVoltage != null)
                                {
                                    // calculate the power in W
                                    motorModel.NominalPower = new MDDouble(motorModel.NominalCurrent.ValueInSI * motorModel.NominalVoltage.ValueInSI, new PowerUnit());
                                }
                                if (motorModel.NominalPower != null)
                                {
                                    double nominalTorque = motorModel.NominalPower.ValueInSI * 60 / (2 * Math.PI * motorModel.NominalSpeed.ValueInUnit);

                                    motorModel.NominalTorque = new MDDouble(nominalTorque, new TorqueUnit());
                                }
                            }
                        }


                        if (peakCurrent != null &&
                            peakCurrent.ValueInSI > Double.Epsilon &&
                            motorModel.NominalCurrent != null &&
                            motorModel.NominalCurrent.ValueInSI > Double.Epsilon)
                        {
                            motorModel.IpeakToIn = peakCurrent.ValueInSI / motorModel.NominalCurrent.ValueInSI;
                        }
                    }
                }
                return motorModel;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
