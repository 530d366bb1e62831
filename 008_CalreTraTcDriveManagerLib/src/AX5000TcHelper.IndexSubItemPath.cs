/*
 * Maps a drive-manager property name to the SoE parameter that holds it, returned as a tuple of
 * the numeric IDN and an optional sub-item path inside that parameter. The one static method first
 * checks the node type. A TcDMDrive or DMInverterTypeDevice node uses fixed IDN strings. A
 * DMInverterChannelType node uses IDN strings whose middle field is the caller's parameter-set
 * number. The checks run in order and the first match returns. Some names end in an index
 * character, which is decoded to pick a bit, multiplexer, input or limit switch. Names that match
 * nothing, and nodes of other types, yield null.
 */
using System;
using System.Text.RegularExpressions;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// get idn and subindex
        /// </summary>
        /// <param name="drvTree">drivetree</param>
        /// <param name="propName">name of property</param>
        /// <param name="nParaSet">number of parameter set</param>
        public static Tuple<ushort, string> GetIndexSubItemPath(IDriveTree drvTree, string propName, Int32 nParaSet = 0)
        {
            // Each branch builds a fresh tuple, stores it here and returns at once. Item1 is the
            // ushort that SoE.GetIDNfromStr produces from an IDN string such as "P-0-0201". Item2
            // is the sub-item path inside that parameter, or null where a branch gives none. The
            // variable is never read before one of these assignments.
            Tuple<ushort, string> tResult;
            // An `is` test is false for a null drvTree, so a null node skips both branches and
            // falls to the final return null. Every IDN string in this branch is a literal with 0
            // in its middle field, so nParaSet has no effect on any name resolved here.
            if (drvTree is TcDMDrive || drvTree is DMInverterTypeDevice)
            {
                #region Drive
                // All comparisons here are ordinal string equality, so a name must match in case
                // and spelling. A null propName fails every equality test in this branch without
                // throwing, because the `==` operator on strings accepts null.
                if (propName == "PowerSupplyType")
                {// IDN for Active Front End only
                    // P-0-0204 is shared by several names in this branch ("Bit0", "Bit3", "Bit4"
                    // and this enumerated field). Only the sub-item path tells these tuples apart,
                    // so changing one path changes which part of the parameter that name
                    // addresses.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0204"), "ePowerSupplyType");
                    return tResult;
                }
                if (propName == "MainVoltage")
                { // Umains [V]					
                    // Mains voltage and its two tolerances map to P-0-0201, P-0-0202 and P-0-0203,
                    // each with a null sub-item path. The tuple therefore names the whole
                    // parameter rather than a field inside it.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0201"), null);
                    return tResult;
                }
                if (propName == "UTolerancePositive")
                { // Umains + [V]					
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0202"), null);
                    return tResult;
                }
                if (propName == "UToleranceNegative")
                { // Umains - [V]					
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0203"), null);
                    return tResult;
                }
                if (propName == "UmainsPhaseErrDetection")
                { // Switch AC UmainsPhaseErrMon - [V]	
                    // Same IDN as PowerSupplyType above. The "Bit3" sub-item narrows the tuple to
                    // a single bit of P-0-0204, and the next name uses "Bit4" of the same
                    // parameter.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0204"), "Bit3");
                    return tResult;
                }
                if (propName == "LongFilterForUmainsPhaseErrDetection")
                { // Switch AC UmainsPhaseErrWarn - [V]					
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0204"), "Bit4");
                    return tResult;
                }
                if (propName == "MaxDcLinkVoltage")
                { // Udc at which failure of mains power supply is recognized [V]	
                    // MaxDcLinkVoltage is also matched in the channel branch, where it maps to
                    // P-{nParaSet}-0067. The node type alone decides which of the two IDNs a
                    // caller receives for this name.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0216"), null);
                    return tResult;
                }
                if (propName == "PowerSupply_DcLinkCurrentWarningThreshold")
                { // Udc at which failure of mains power supply is roughly recognized [V]
                    // The tuple points at the named field nDcLinkUndervoltageWarningOffThreshold_V
                    // inside P-0-0206, not at the whole parameter.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0206"), "nDcLinkUndervoltageWarningOffThreshold_V");
                    return tResult;
                }

                // Online parameters
                if (propName == "PowerSupplyType_Online")
                { // IDN for Active Front End only
                    // The "_Online" names resolve to IDNs different from their configured
                    // counterparts. PowerSupplyType gives P-0-0204, while PowerSupplyType_Online
                    // gives P-0-0222 with the same ePowerSupplyType sub-item path.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0222"), "ePowerSupplyType");
                    return tResult;
                }
                if (propName == "MainVoltage_Online")
                { // Umains [V]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0200"), null);
                    return tResult;
                }
                if (propName == "PowerSupply_DcLinkVoltage_Online")
                { // Udc - Current DC link voltage [V]
                    // S-prefixed and P-prefixed strings both go through the same SoE.GetIDNfromStr
                    // conversion. The prefix letter is part of the string the converter parses.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("S-0-0380"), null);
                    return tResult;
                }
                if (propName == "PowerSupply_DcLinkInCurrent_Online")
                { // Idc - internal brake resistor current [A]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("S-0-0381"), null);
                    return tResult;
                }

                # region online axis status parameters

                if (propName == "CatalogNo")
                { // hwi-name of the product
                    // CatalogNo and ProductCode both resolve to P-0-0324 with a null sub-item, so
                    // the two names return equal tuples.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0324"), null);
                    return tResult;
                }
                if (propName == "HardwareVersion")
                { // hardware version state 
                    // Hardware and firmware versions come from S-0-0031 and S-0-0030 with no
                    // sub-item, so the whole parameter is addressed.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("S-0-0031"), null);
                    return tResult;
                }
                if (propName == "FirmwareVersion")
                { // firmware version                                                                                   
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("S-0-0030"), null);
                    return tResult;
                }
                if (propName == "ProductCode")
                { // product code
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0324"), null);
                    return tResult;
                }
                if (propName == "SerialNr") //S-0-0432
                { // serial number of the module
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("S-0-0432"), null);
                    return tResult;
                }
                #endregion

                #region  brake chopper

                // Brake chopper //P-0-0204
                if (propName == "InternalBrakeResistorMode")
                { // Switch - internal/ext. brake resistor
                    // This is the fourth name that maps into P-0-0204. It uses "Bit0", while the
                    // mains-monitoring names above use Bit3 and Bit4.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0204"), "Bit0");
                    return tResult;
                }
                // Online parameters for brake chopper
                if (propName == "InternalBrakeResistor_Power_Online")
                { // Pbi - Brake power of the internal brake resistor [W]
                    // Brake-power readings for the internal and external resistor use separate
                    // parameters: P-0-0209 and P-0-0218 here, P-0-0210 and P-0-0219 further down.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0209"), null);
                    return tResult;
                }
                if (propName == "InternalBrakeResistor_EnergyUtil_Online")
                { // Pbi[%] - Average power of the internal brake resistor [%]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0218"), null);
                    return tResult;
                }

                #endregion

                // ext.brake resistor
                if (propName == "InternalBrakeResistor_Resistance_Online")
                { // R0i- Resistance of the internal brake resistor, ohmic [Ohm]
                    // P-0-0207 carries both the Resistance and the ContinuousPower fields. The two
                    // internal-resistor names differ only in Item2.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0207"), "Resistance");
                    return tResult;
                }
                if (propName == "InternalBrakeResistor_MaxPower_Online")
                { // Pmi- Max.power of the internal brake resistor (rated power) [W]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0207"), "ContinuousPower");
                    return tResult;
                }

                if (propName == "ExternalDCLinkConnection")
                { // P-0-0214, Brems-/DC.Bus Einstellungen
                    // ExternalDCLinkConnection and ExternalBrakeResistorMode both return P-0-0214
                    // with a null sub-item, so their tuples are equal.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0214"), null);
                    return tResult;
                }

                if (propName == "ExternalBrakeResistorMode")
                { // P-0-0214, Brems-/DC.Bus Einstellungen
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0214"), null);
                    return tResult;
                }

                // Online parameters for brake chopper
                if (propName == "ExternalBrakeResistor_Power_Online")
                { // Pbe - Brake power of the external brake resistor [W]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0210"), null);
                    return tResult;
                }

                if (propName == "ExternalBrakeResistor_EnergyUtil_Online")
                { // Pbe[%] - continuous brake power of the external brake resistor [%]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0219"), null);
                    return tResult;
                }
                if (propName == "ExternalBrakeResistor_Resistance")
                { // R0e- Resistance of the Ext.brake resistor,ohmic [Ohm]
                    // The external resistor mirrors the internal one through P-0-0208. It uses the
                    // same two sub-item names, "Resistance" and "ContinuousPower", as P-0-0207.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0208"), "Resistance");
                    return tResult;
                }
                if (propName == "ExternalBrakeResistor_MaxPower")
                { // Pme- Max.power of the Ext.brake resistor (rated power) [W]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0208"), "ContinuousPower");
                    return tResult;
                }

                // AX5021
                #region "AX5021 specific"

                if (propName == DriveManagerParaNames.Fan_SwitchOnLevel)
                { // Load limit from which the fan is switched on [%]              
                    // The fan entries apply only when the root drive of the tree reports a product
                    // revision. The null-conditional operator turns a missing root drive into a
                    // null string, which IsNullOrEmpty then rejects, so no exception is thrown.
                    string strProductRevision = IDriveTreeHelper.GetRootDMDrive(drvTree)?.ProductRevision;
                    if (!String.IsNullOrEmpty(strProductRevision))
                    {
                        // The ^ anchor makes this a prefix test. A revision string that starts
                        // with "AX5021" matches; one that starts with "AX5000" does not. When
                        // there is no match, the name falls through to the remaining checks
                        // instead of returning.
                        if (Regex.IsMatch(strProductRevision, "^AX5021"))
                        {
                            // Both fan names resolve to P-0-0063. The switch-on power level and
                            // the switch-on temperature are told apart only by their sub-item
                            // paths.
                            tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0063"), "nFanSwitchOnPowerLevel");
                            return tResult;
                        }
                    }
                }
                if (propName == DriveManagerParaNames.Fan_SwitchOnTemperature)
                { // Temperature from which the fan is switched on [C]  
                    // This repeats the root-drive lookup and the revision test from the previous
                    // entry. Both fan names therefore need an AX5021 revision before they map to
                    // anything.
                    string strProductRevision = IDriveTreeHelper.GetRootDMDrive(drvTree)?.ProductRevision;
                    if (!String.IsNullOrEmpty(strProductRevision))
                    {
                        if (Regex.IsMatch(strProductRevision, "^AX5021"))
                        {
                            tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr("P-0-0063"), "nFanSwitchOnTemperature");
                            return tResult;
                        }
                    }
                }

                #endregion

                #endregion
            }

            // In this branch nearly every IDN string is a format string with nParaSet in its
            // middle field. For example, nParaSet = 1 turns "P-{0}-0093" into "P-1-0093" before
            // conversion, and the default 0 gives "P-0-0093". ParameterSetConfiguration and
            // AdvancedTuningCommand are the only names here whose IDN does not depend on nParaSet.
            if (drvTree is DMInverterChannelType)
            { //ChannelType

                #region Inverter
                // Current
                if (propName == "ConfiguredChannelRatedCurrent")
                {	// Rated current of the selected power unit [Amps]
                    // Worked case: ConfiguredChannelRatedCurrent with nParaSet = 2 formats
                    // "P-2-0093". GetIDNfromStr converts that string, and Item2 is null.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0093", nParaSet)), null);
                    return tResult;
                }
                if (propName == "ConfiguredChannelPeakCurrent")
                { // Peak current of the selected power unit [Amps]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0092", nParaSet)), null);
                    return tResult;
                }
                if (propName == "ConfiguredChannelPeakTorque")
                { // Rated Torque of the selected power unit [Nm]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0094", nParaSet)), null);
                    return tResult;
                }

                if (propName == "ConfiguredChannelPWMFrequency")
                {	// Pulse width modulation frequency
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0001", nParaSet)), null);
                    return tResult;
                }
                if (propName == "ConfiguredMotorType")
                {	// Motor type
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0053", nParaSet)), null);
                    return tResult;
                }
                
                if (propName == "LoadInertia")
                { // Mass moment of inertia, load [kgm^2]
                    // P-{n}-0071 holds both inertias. LoadMomentOfInertia is chosen here, and
                    // RotorMomentOfInertia is chosen for MotorInertia below.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0071", nParaSet)), "LoadMomentOfInertia");
                    return tResult;
                }
                if (propName == "LoadMass")
                { // LoadMass [kg]
                    // Likewise, P-{n}-0127 carries LoadMass for this name and CoilUnitMass for
                    // MotorMass.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0127", nParaSet)), "LoadMass");
                    return tResult;
                }
                if (propName == "MotorInertia")
                { // Mass moment of inertia, motor [kgm^2]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0071", nParaSet)), "RotorMomentOfInertia");
                    return tResult;
                }
                if (propName == "MotorMass")
                { //Motor Mass [kg]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0127", nParaSet)), "CoilUnitMass");
                    return tResult;
                }
                if (propName == "LoadInertiaMass" ||
                    propName == "MotorInertiaMass")
                { // Scaling of motor- and load-inertia for AX5000 with old drive firmware (functionality obsolete)              
                    // Unlike an unknown name, which yields null, these two recognized names throw
                    // NotSupportedException. The exception propagates to the caller instead of
                    // producing a tuple.
                    throw new NotSupportedException();
                }
                if (propName == "MotorInductance")
                { // Stator inductance [H]
                    // Stator inductance and resistance share P-{n}-0066 and are selected by the
                    // WindingInductance or WindingResistance sub-item.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0066", nParaSet)), "WindingInductance");
                    return tResult;
                }
                if (propName == "MotorResistance")
                { // Stator resistance [Ohms]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0066", nParaSet)), "WindingResistance");
                    return tResult;
                }

                if (propName == "MotorControlMode")
                {	// Motor-control mode
                    // P-{n}-0451 is also used by the ASM enable flags further down. There it is
                    // read through the sub-items bEnableSlipCompensation, bEnableAccControl and
                    // bEnableStallProtection, and here through eControlMode.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0451", nParaSet)), "eControlMode");
                    return tResult;
                }
                if (propName == "MaxApplicationTorqueForce")
                { // Application torque/force limitation [Nm]
                    // MaxApplicationTorqueForce and TorqueControl_TMax both resolve to S-{n}-0092.
                    // MaxApplicationSpeed and VelocityControl_Vmax both resolve to S-{n}-0091.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0092", nParaSet)), null);
                    return tResult;
                }
                if (propName == "MaxApplicationSpeed")
                { // Application rotational speed limitation [rpm]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0091", nParaSet)), null);
                    return tResult;
                }
                if (propName == "MaxDcLinkVoltage")
                { // Maximum permissible DC voltage of axis [V]
                    // The channel-level MaxDcLinkVoltage depends on the parameter set, unlike the
                    // drive-level entry of the same name, which is fixed at P-0-0216.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0067", nParaSet)), null);
                    return tResult;
                }

                #region AxisMain_

                // AxisMain_DrvPosResoFb1_
                if (propName == "AxisMain_DrvPosResoFb1_Num")
                { // \AXIS\NcDriveConfigMain_M[1].DrvPosResoFb1.Num
                    // The AxisMain names follow the NC drive-configuration paths quoted in the
                    // comments. Each resolves to a single parameter of the selected set with no
                    // sub-item.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0079", nParaSet)), null);
                    return tResult;
                }

                // AxisMain_DrvGearRatioFb1_
                if (propName == "AxisMain_DrvGearRatioFb1_Rm")
                { // \AXIS\NcDriveConfigMain_M[1].DrvGearRatioFb1.Rm
                    // Feedback 1 gear ratio uses P-{n}-0152 and P-{n}-0153. Feedback 2 uses
                    // P-{n}-0182 and P-{n}-0183, keeping the same Rm/Rg pairing.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0152", nParaSet)), null);
                    return tResult;
                }
                if (propName == "AxisMain_DrvGearRatioFb1_Rg")
                { // \AXIS\NcDriveConfigMain_M[1].DrvGearRatioFb1.Rg
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0153", nParaSet)), null);
                    return tResult;
                }

                // AxisMain_DrvGearRatioFb2_
                if (propName == "AxisMain_DrvGearRatioFb2_Rm")
                { // \AXIS\NcDriveConfigMain_M[1].DrvGearRatioFb2.Rm
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0182", nParaSet)), null);
                    return tResult;
                }
                if (propName == "AxisMain_DrvGearRatioFb2_Rg")
                { // \AXIS\NcDriveConfigMain_M[1].DrvGearRatioFb2.Rg
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0183", nParaSet)), null);
                    return tResult;
                }

                if (propName == "Feedback2_RelativePosResolutionOfFbPerRotation")
                { // \AXIS\NcDriveConfigMain_M[1].FeedConstantLinearFb2.Num
                    // The sub-item path here is a multi-level dotted path into P-{n}-0180. The
                    // same IDN is returned for AxisMain_InvertFeedback2 with the sub-item
                    // eFbDirection.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0180", nParaSet)), "stProcessCh.uData.stSinCos1Vss.lResolutionOfFbPerRotation");
                    return tResult;
                }

                // DrvFollowingErr
                if (propName == "AxisMain_DrvFollowingErr")
                { // \AXIS\NcDriveConfigMain_M[1].DrvFollowingErr
                    // S-{n}-0189 is also returned for PositionControl_FollowingDistance, so both
                    // names address the same parameter.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0189", nParaSet)), null);
                    return tResult;
                }

                // AxisMain_DrvVeloFactor_
                if (propName == "AxisMain_DrvVeloFactor_Num")
                { // \AXIS\NcDriveConfigMain_M[1].DrvVeloFactor.Num
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0045", nParaSet)), null);
                    return tResult;
                }

                // AxisMain_DrvAccelFactor_
                if (propName == "AxisMain_DrvAccelFactor_Num")
                { // \AXIS\NcDriveConfigMain_M[1].DrvAccelFactor.Num
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0161", nParaSet)), null);
                    return tResult;
                }

                // InvertFeedback
                if (propName == "AxisMain_InvertFeedback1")
                { // \AXIS\NcDriveConfigMain_M[1].InvertFeedback1
                    // The feedback inversion flags are the eFbDirection field of P-{n}-0150 for
                    // feedback 1 and of P-{n}-0180 for feedback 2.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0150", nParaSet)), "eFbDirection");
                    return tResult;
                }
                if (propName == "AxisMain_InvertFeedback2")
                { // \AXIS\NcDriveConfigMain_M[1].InvertFeedback2
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0180", nParaSet)), "eFbDirection");
                    return tResult;
                }

                // Motor brake
                if (propName == "AxisMain_ForceMotorBrake")
                { // \AXIS\NcDriveConfigMain_M[1].ForceMotorBrake
                    // The motor brake command and its status use the adjacent parameters
                    // P-{n}-0096 and P-{n}-0097, each without a sub-item.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0096", nParaSet)), null);
                    return tResult;
                }
                if (propName == "AxisMain_MotorBrakeStatus")
                { // \AXIS\NcDriveConfigMain_M[1].MotorBrakeStatus
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0097", nParaSet)), null);
                    return tResult;
                }

                #endregion

                #region Controller

                // Position control
                if (propName == "PositionControl_Kv")
                { // \PARAM\MotCtrl.PositionController.Kv
                    // The position-controller entries from here on are single whole parameters of
                    // the chosen set, a mix of S- and P-prefixed IDNs. None of them carries a
                    // sub-item path.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0104", nParaSet)), null);
                    return tResult;
                }
                if (propName == "PositionControl_CmdLimit")
                { // \PARAM\MotCtrl.PositionController.CmdLimit
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0561", nParaSet)), null);
                    return tResult;
                }

                if (propName == "PositionControl_PSet")
                { // \PARAM\MotCtrl.PositionController.PSet
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0047", nParaSet)), null);
                    return tResult;
                }
                if (propName == "PositionControl_IPOL_Type")
                { // \PARAM\MotCtrl.PositionController.GeneratorPosControl.Type
                    // The interpolation type for position control lives in P-{n}-0556, next to the
                    // feed-forward time in P-{n}-0557.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0556", nParaSet)), null);
                    return tResult;
                }
                if (propName == "PositionControl_Accel_FeedForward_K")
                { // \PARAM\MotCtrl.PositionController.GeneratorPosControl.Accel_FeedForward_K
                    // Acceleration feed-forward is split across two parameters: the gain in
                    // S-{n}-0348 and the time constant in P-{n}-0557.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0348", nParaSet)), null);
                    return tResult;
                }
                if (propName == "PositionControl_Accel_FeedForward_T")
                { // \PARAM\MotCtrl.PositionController.GeneratorPosControl.Accel_FeedForward_T
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0557", nParaSet)), null);
                    return tResult;
                }

                if (propName == "PositionControl_Torque_FeedForward")
                { // \PARAM\MotCtrl.PositionController.GeneratorPosControl.Torque_FeedForward
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0508", nParaSet)), null);
                    return tResult;
                }

                if (propName == "PositionControl_Velo_FeedForward_K")
                { // \PARAM\MotCtrl.PositionController.GeneratorPosControl.Velo_FeedForward_K
                    // Velocity feed-forward also has two names: the gain in S-{n}-0296 and the
                    // value in P-{n}-0559.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0296", nParaSet)), null);
                    return tResult;
                }
                if (propName == "PositionControl_Velo_FeedForward")
                { // \PARAM\MotCtrl.PositionController.GeneratorPosControl.Velo_FeedForward
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0559", nParaSet)), null);
                    return tResult;
                }

                if (propName == "PositionControl_FollowingDistance")
                { // \PARAM\MotCtrl.PositionController.GeneratorPosControl.FollowingDistance
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0189", nParaSet)), null);
                    return tResult;
                }
                // PosCtrlOutput
                if (propName == "PositionControl_PosCtrlOutput")
                { // \MOTOR.CTRL.PositionController.GeneratorPosControl.PosCtrlOutput
                    // Position controller output, effective position command and the two feedback
                    // positions are online values. They still resolve through nParaSet like the
                    // configuration entries around them.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0558", nParaSet)), null);
                    return tResult;
                }

                if (propName == "PosActFb1")
                { // \MOTOR.CTRL.PositionController.GeneratorPosControl.Pos_Fb1_Value_Parameter
                    // Actual position for feedback 1 and feedback 2 comes from S-{n}-0051 and
                    // S-{n}-0053.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0051", nParaSet)), null);
                    return tResult;
                }
                if (propName == "PosActFb2")
                { // \MOTOR.CTRL.PositionController.GeneratorPosControl.Pos_Fb2_Value_Parameter
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0053", nParaSet)), null);
                    return tResult;
                }

                // EffPosCmd
                if (propName == "PositionControl_EffPosCmd")
                { // \PARAM\MotCtrl.PositionController.GeneratorPosControl.PosCtrlCmd
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0554", nParaSet)), null);
                    return tResult;
                }

                // Velocity control
                if (propName == "VelocityControl_Kp")
                { // \PARAM\MotCtrl.VelocityController.Kp
                    // Velocity-controller gain and reset time are S-{n}-0100 and S-{n}-0101. The
                    // torque controller below uses S-{n}-0106 and S-{n}-0107 for the same pair.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0100", nParaSet)), null);
                    return tResult;
                }
                if (propName == "VelocityControl_Tn")
                { // \PARAM\MotCtrl.VelocityController.Tn
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0101", nParaSet)), null);
                    return tResult;
                }
                if (propName == "VelocityControl_VeloFeedback")
                { // \PARAM\VelocityController.VeloFeedback
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0519", nParaSet)), null);
                    return tResult;
                }

                if (propName == "VelocityControl_EffVeloCmdValue")
                { // \PARAM\MotCtrl.VelocityController.EffVeloCmdValue
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0504", nParaSet)), null);
                    return tResult;
                }

                // VelocityControl_VeloError
                if (propName == "VelocityControl_VeloError")
                { // S-0-0347
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0347", nParaSet)), null);
                    return tResult;
                }

                if (propName == "VelocityControl_Vmax")
                { // \PARAM\MotCtrl.VelocityController.ClampVelocity
                    // VelocityControl_Vmax resolves to S-{n}-0091, the same IDN returned for
                    // MaxApplicationSpeed.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0091", nParaSet)), null);
                    return tResult;
                }

                if (propName == "VelocityControl_VeloStandStill")
                { // \PARAM\MotCtrl.VelocityController.MaxStandStillWindow
                    // The standstill window and the standstill time are separate parameters,
                    // S-{n}-0124 and P-{n}-0354.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0124", nParaSet)), null);
                    return tResult;
                }
                if (propName == "VelocityControl_VeloStandStillTime")
                { // \PARAM\MotCtrl.VelocityController.StandStillTime
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0354", nParaSet)), null);
                    return tResult;
                }

                if (propName == "VelocityControl_ObserverDamping")
                { // \PARAM\MotCtrl.VelocityController.VelocityObserver.Damping
                    // Four observer settings share P-{n}-0514 and differ only in sub-item:
                    // nDamping, nBandWidth_Hz, nCorrFactorIqToAcc and eMode.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0514", nParaSet)), "nDamping");
                    return tResult;
                }
                if (propName == "VelocityControl_ObserverBandwidth")
                { // \PARAM\MotCtrl.VelocityController.VelocityObserver.Bandwidth
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0514", nParaSet)), "nBandWidth_Hz");
                    return tResult;
                }
                if (propName == "VelocityControl_ObserverCorrectionFactorTorqueToAccel")
                { // \PARAM\MotCtrl.VelocityController.VelocityObserver.nCorrFactorIqToAcc
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0514", nParaSet)), "nCorrFactorIqToAcc");
                    return tResult;
                }
                if (propName == "VelocityControl_ObserverMode")
                { // \PARAM\MotCtrl.VelocityController.VelocityObserver.eMode
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0514", nParaSet)), "eMode");
                    return tResult;
                }
                if (propName == "VelocityControl_OptimizedObserverBehavior")
                { // \PARAM\MotCtrl.VelocityController.VelocityObserver.bOptimizedVelocityObserverBehavior
                    // The optimized-observer switch is a boolean field of P-{n}-0501, not of
                    // P-{n}-0514 like the other observer settings.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0501", nParaSet)), "bOptimizedVelocityObserverBehavior");
                    return tResult;
                }

                // VelocityControl_VelocitySet
                if (propName == "VelocitySet")
                {// Velo cmd value: P-0-0008
                    // VelocitySet and VelocitySetAdd resolve to S-{n}-0036 and S-{n}-0037, each
                    // addressed as a whole parameter.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0036", nParaSet)), null);
                    return tResult;
                }
                // VelocityControl_VelocitySetAdd
                if (propName == "VelocitySetAdd")
                { // Additive velo cmd value
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0037", nParaSet)), null);
                    return tResult;
                }

                if (propName == "Acceleration")
                { // Velocity increasing ramp
                    // The acceleration and deceleration ramps are the neighbouring parameters
                    // S-{n}-0136 and S-{n}-0137.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0136", nParaSet)), null);
                    return tResult;
                }

                if (propName == "Deceleration")
                { //Velocity decreasing ramp S-0-0137
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0137", nParaSet)), null);
                    return tResult;
                }

                // From here on, many checks compare against DriveManagerParaNames constants rather
                // than literals. A name matches only if the caller's string equals that constant's
                // value.
                if (propName == DriveManagerParaNames.WeightCounterbalance)
                { //Weight counter balance [1E-4 Nm]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0163", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.FrictionFeedForward)
                { //Friction compensation [Nm]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0601", nParaSet)), null);
                    return tResult;
                }

                // VelocityControl_CycleTime
                if (propName == "VelocityControl_CycleTime")
                { // \PARAM\VelocityController.Cycletime
                    // The velocity-control cycle time is read from P-{n}-0003 of the selected set.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0003", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.CoggingCompensationFeedForward)
                { //Cogging torque compensation, position dependent [Nm]
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0633", nParaSet)), null);
                    return tResult;
                }

                // Torque control
                if (propName == "TorqueControl_Kp")
                { // \PARAM\MotCtrl.TorqueController.Kp
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0106", nParaSet)), null);
                    return tResult;
                }
                if (propName == "TorqueControl_Tn")
                { // \PARAM\MotCtrl.TorqueController.Tn
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0107", nParaSet)), null);
                    return tResult;
                }
                if (propName == "TorqueControl_TAct")
                { // \PARAM\MotCtrl.TorqueController.TAct
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0084", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.TorqueControl_TMaxPlus)
                { //MotorTorque/Force Max. Limit
                    // The positive and negative torque limits are S-{n}-0082 and S-{n}-0083. TMax
                    // shares S-{n}-0092 with MaxApplicationTorqueForce.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0082", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.TorqueControl_TMaxMinus)
                {//MotorTorque/Force Min. Limit
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0083", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.TorqueControl_TMax)
                { //torque limit \PARAM\MotCtrl.TorqueController.TorqueMax         
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0092", nParaSet)), null);
                    return tResult;
                }

                if (propName == DriveManagerParaNames.TorqueSetAdd)
                { // Additive torque cmd value
                    // The additive and main torque commands use S-{n}-0081 and S-{n}-0080.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0081", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.TorqueSet)
                {// Torque cmd value
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0080", nParaSet)), null);
                    return tResult;
                }

                // Current control
                if (propName == DriveManagerParaNames.CurrentControl_EffCurrent)
                { // \PARAM\CURR.CTRL.EffCurrentValue
                    // The current-controller online values use P-{n}-0465 and P-{n}-0459. The
                    // torque demand values that follow use P-{n}-0454 and P-{n}-0505.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0465", nParaSet)), null);
                    return tResult;
                }

                if (propName == DriveManagerParaNames.CurrentControl_ActualTorqueGeneratingCurrent)
                { // \PARAM\CURR.CTRL.ActualTorqueGeneratingCurrent
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0459", nParaSet)), null);
                    return tResult;
                }

                if (propName == DriveManagerParaNames.TorqueControl_LimitedTorqueDemandValue)
                { // \PARAM\MotCtrl.TorqueController.TorqueDemmandValue
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0454", nParaSet)), null);
                    return tResult;
                }

                if (propName == DriveManagerParaNames.TorqueControll_FilteredTorqueDemandValue)
                { // \PARAM\CURR.CTRL.FilteredTorqueDemandValue
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0505", nParaSet)), null);
                    return tResult;
                }

                if (propName == DriveManagerParaNames.CurrentControl_EnableSmithPredictor)
                { // \PARAM\CURR.CTRL.bEnableSmithPredictor
                    // The Smith predictor switch is the bEnableSmithPredictor field of P-{n}-0450.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0450", nParaSet)), "bEnableSmithPredictor");
                    return tResult;
                }

                if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningModeSM)
                { // \PARAM\CURR.CTRL.eModeSM
                    // Both field-weakening modes come from P-{n}-0455. The synchronous-motor mode
                    // uses eMode and the ASM mode uses eModeASM.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0455", nParaSet)), "eMode");
                    return tResult;
                }

                if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningModeASM)
                { // \PARAM\CURR.CTRL.eModeASM
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0455", nParaSet)), "eModeASM");
                    return tResult;
                }

                if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent)
                { // \PARAM\CURR.CTRL.PropWkgCurrent_R					
                    // P-{n}-0445 is shared by three names through the nCurrentRatio,
                    // nVoltageUtilization and nIntegralActionTime sub-items.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0445", nParaSet)), "nCurrentRatio");
                    return tResult;
                }
                if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage)
                { // \PARAM\CURR.CTRL.VoltageUtilization
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0445", nParaSet)), "nVoltageUtilization");
                    return tResult;
                }

                if (propName == DriveManagerParaNames.CurrentControl_IntegralAction)
                { // \PARAM\CURR.CTRL.IntegralActionTime
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0445", nParaSet)), "nIntegralActionTime");
                    return tResult;
                }

                // Autotuning
                if (propName == DriveManagerParaNames.AutotuningTorqueOffsetRemote)
                { // AT Torque offset 
                    // The autotuning torque offset is a whole parameter, P-{n}-1103.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-1103", nParaSet)), null);
                    return tResult;
                }

                #region filter setting

                // The length test allows exactly one character after the prefix, so the prefix
                // followed by a longer suffix never matches here even though StartsWith would
                // accept it. If propName is null and no earlier equality check matched, this
                // StartsWith call throws a NullReferenceException.
                if (propName.StartsWith(DriveManagerParaNames.Filter_n) &&
                    propName.Length == DriveManagerParaNames.Filter_n.Length + 1)
                {
                    // GetFilterRelatedIDNStr receives the name, the prefix and nParaSet and
                    // returns the IDN string to convert. A null or empty result skips the return,
                    // so the name falls through to the later checks instead of yielding a tuple.
                    string strIndex = GetFilterRelatedIDNStr(propName, DriveManagerParaNames.Filter_n, nParaSet);
                    if (!string.IsNullOrEmpty(strIndex))
                    {
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(strIndex), null);
                        return tResult;
                    }
                }

                // Filter_Type
                if (propName.StartsWith(DriveManagerParaNames.Filter_Type_n) &&
                    propName.Length == DriveManagerParaNames.Filter_Type_n.Length + 1)
                {
                    string strIndex = GetFilterRelatedIDNStr(propName, DriveManagerParaNames.Filter_Type_n, nParaSet);
                    // The filter type uses the same helper-derived IDN as the plain filter entry
                    // but adds the FilterType sub-item. The sub-item is set before the empty check
                    // and is used only if the IDN string is non-empty.
                    string strSubItemPath = "FilterType";
                    if (!string.IsNullOrEmpty(strIndex))
                    {
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(strIndex), strSubItemPath);
                        return tResult;
                    }
                }

                //Filter_LowPassFrequency_n
                if (propName.StartsWith(DriveManagerParaNames.Filter_LowPassFrequency_n) &&
                    propName.Length == DriveManagerParaNames.Filter_LowPassFrequency_n.Length + 1)
                {
                    string strIndex = GetFilterRelatedIDNStr(propName, DriveManagerParaNames.Filter_LowPassFrequency_n, nParaSet);
                    // The low-pass and high-pass settings each point to a field under
                    // FilterParameter in the filter's IDN. Frequency and damping are separate
                    // sub-items.
                    string strSubItemPath = "FilterParameter.nLowPassFrequency";
                    if (!string.IsNullOrEmpty(strIndex))
                    {
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(strIndex), strSubItemPath);
                        return tResult;
                    }
                }
                //Filter_LowPassDamping_n
                if (propName.StartsWith(DriveManagerParaNames.Filter_LowPassDamping_n) &&
                    propName.Length == DriveManagerParaNames.Filter_LowPassDamping_n.Length + 1)
                {
                    string strIndex = GetFilterRelatedIDNStr(propName, DriveManagerParaNames.Filter_LowPassDamping_n, nParaSet);
                    string strSubItemPath = "FilterParameter.nLowPassDamping";
                    if (!string.IsNullOrEmpty(strIndex))
                    {
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(strIndex), strSubItemPath);
                        return tResult;
                    }
                }

                //Filter_HighPassFrequency_n
                if (propName.StartsWith(DriveManagerParaNames.Filter_HighPassFrequency_n) &&
                    propName.Length == DriveManagerParaNames.Filter_HighPassFrequency_n.Length + 1)
                {
                    string strIndex = GetFilterRelatedIDNStr(propName, DriveManagerParaNames.Filter_HighPassFrequency_n, nParaSet);
                    string strSubItemPath = "FilterParameter.nHighPassFrequency";
                    if (!string.IsNullOrEmpty(strIndex))
                    {
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(strIndex), strSubItemPath);
                        return tResult;
                    }
                }
                //Filter_HighPassDamping_n
                if (propName.StartsWith(DriveManagerParaNames.Filter_HighPassDamping_n) &&
                    propName.Length == DriveManagerParaNames.Filter_HighPassDamping_n.Length + 1)
                {
                    string strIndex = GetFilterRelatedIDNStr(propName, DriveManagerParaNames.Filter_HighPassDamping_n, nParaSet);
                    string strSubItemPath = "FilterParameter.nHighPassDamping";
                    if (!string.IsNullOrEmpty(strIndex))
                    {
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(strIndex), strSubItemPath);
                        return tResult;
                    }
                }

                #endregion

                #region ProbeProcessingUnit

                // \AXIS\NcProbePara_1[1].CtrlWord
                if (propName == DriveManagerParaNames.ProbeUnit_CtrlWord)
                {
                    // The probe-unit control word is S-{n}-0169. The edge, activation-mode and
                    // probe-mode switches further down are single bits of that same parameter.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(string.Format(@"S-{0}-0169", nParaSet)), null);
                    return tResult;
                }

                // \AXIS\NcProbePara_1[1].StatusWord
                if (propName == DriveManagerParaNames.ProbeUnit_StatusWord)
                {
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(string.Format(@"P-{0}-0252", nParaSet)), null);
                    return tResult;
                }

                // \AXIS\NcProbePara_1[1].Logic.nLogic
                if (propName == DriveManagerParaNames.ProbeUnit_Logic)
                {
                    // P-{n}-0251 holds the probe logic configuration. The nested sub-items
                    // nLogic.nLogic and nLogic.nNeg select the logic value and its negation.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(string.Format(@"P-{0}-0251", nParaSet)), "nLogic.nLogic");
                    return tResult;
                }

                // \AXIS\NcProbePara_1[1].Logic.nNeg
                if (propName == DriveManagerParaNames.ProbeUnit_Logic_OutputNeg)
                {
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(string.Format(@"P-{0}-0251", nParaSet)), "nLogic.nNeg");
                    return tResult;
                }

                // \AXIS\NcProbe_Sample[1].Logic.bOutLogic
                if (propName == DriveManagerParaNames.ProbeUnit_Logic_Online_Output)
                {
                    // The online logic output is the bOutLogic field of P-{n}-0252, the same
                    // parameter that serves as ProbeUnit_StatusWord when no sub-item is given.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(string.Format(@"P-{0}-0252", nParaSet)), "bOutLogic");
                    return tResult;
                }

                // \AXIS\NcProbePara_1[1].Multiplexer[1].nSignal
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_Source_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_Source_n.Length + 1)
                {
                    // nLength starts at 0. int.TryParse also writes 0 when the character is not a
                    // digit, so a non-digit suffix selects the first multiplexer instead of
                    // failing.
                    int nLength = 0;
                    int nMultiplexerIdx = DriveManagerParaNames.ProbeUnit_Source_n.Length;
                    // Given the length test above, the index character always exists. The bound
                    // check keeps the indexer from reading past the end of the string.
                    if (nMultiplexerIdx < propName.Length)
                    {
                        int.TryParse(propName[nMultiplexerIdx].ToString(), out nLength);
                    }

                    string sidn = string.Format(@"P-{0}-0251", nParaSet);
                    // The suffix is zero-based and the sub-item name is one-based. Suffix "0"
                    // gives nMultiplexer1.nSignal and suffix "2" gives nMultiplexer3.nSignal. A
                    // single digit allows at most nMultiplexer10.
                    string ssub = string.Format(@"nMultiplexer{0}.nSignal", nLength + 1);
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                    return tResult;
                }

                // \AXIS\NcProbePara_1[1].Multiplexer[1].nSignal
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_Source_OutputNeg_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_Source_OutputNeg_n.Length + 1)
                {
                    int nLength = 0;
                    int nMultiplexerIdx = DriveManagerParaNames.ProbeUnit_Source_OutputNeg_n.Length;
                    if (nMultiplexerIdx < propName.Length)
                    {
                        int.TryParse(propName[nMultiplexerIdx].ToString(), out nLength);
                    }

                    string sidn = string.Format(@"P-{0}-0251", nParaSet);
                    // This uses the same zero-to-one-based shift as the source entry, but selects
                    // the nNeg field of the chosen multiplexer. For example, suffix "1" gives
                    // nMultiplexer2.nNeg.
                    string ssub = string.Format(@"nMultiplexer{0}.nNeg", nLength + 1);
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                    return tResult;
                }

                // \AXIS\NcProbe_Sample[1].bOutMuxi[1]
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_Source_Online_Output_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_Source_Online_Output_n.Length + 1)
                {
                    int nLength = 0;
                    int nMultiplexerIdx = DriveManagerParaNames.ProbeUnit_Source_Online_Output_n.Length;
                    if (nMultiplexerIdx < propName.Length)
                    {
                        int.TryParse(propName[nMultiplexerIdx].ToString(), out nLength);
                    }

                    string sidn = string.Format(@"P-{0}-0252", nParaSet);
                    // The interpolated string already contains the number. string.Format receives
                    // text with no placeholders and returns it unchanged, so suffix "1" yields
                    // "bOutMux2" in P-{n}-0252.
                    string ssub = string.Format($@"bOutMux{nLength + 1}");
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                    return tResult;
                }

                // \AXIS\NcProbePara_1[1].PosEdge.Activate
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_EnablePositiveEdge_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_EnablePositiveEdge_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_EnablePositiveEdge_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    // Only probe unit 0 is mapped. Any other digit throws NotSupportedException
                    // instead of returning null. A non-digit suffix parses as 0 and is served as
                    // unit 0.
                    if (nLength == 0)
                    {
                        // Positive-edge enable is Bit0 of S-{n}-0169. Negative edge, activation
                        // mode and probe mode below use Bit1, Bit8 and Bit5 of the same parameter.
                        string sidn = string.Format(@"S-{0}-0169", nParaSet);
                        string ssub = @"Bit0";
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                    throw new NotSupportedException();
                }

                // \AXIS\NcProbePara_1[1].NegEdge.Activate
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_EnableNegativeEdge_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_EnableNegativeEdge_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_EnableNegativeEdge_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    if (nLength == 0)
                    {
                        string sidn = string.Format(@"S-{0}-0169", nParaSet);
                        string ssub = @"Bit1";
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                    throw new NotSupportedException();
                }

                // \AXIS\NcProbePara_1[1].ActivationMode.Bit0
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_ActivationMode_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_ActivationMode_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_ActivationMode_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    if (nLength == 0)
                    {
                        string sidn = string.Format(@"S-{0}-0169", nParaSet);
                        string ssub = @"Bit8";
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                    throw new NotSupportedException();
                }

                // \AXIS\NcProbePara_1[1].ProbeMode.Bit0
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_ProbeMode_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_ProbeMode_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_ProbeMode_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    if (nLength == 0)
                    {
                        string sidn = string.Format(@"S-{0}-0169", nParaSet);
                        string ssub = @"Bit5";
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                    throw new NotSupportedException();
                }

                // \AXIS\NcProbe_Sample[1].Ctrl.Enable
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_Enable_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_Enable_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_Enable_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    if (nLength == 0)
                    {
                        // Probe enable moves to a different parameter, Bit0 of S-{n}-0405. The
                        // start command that follows is the whole of S-{n}-0170 with no sub-item.
                        string sidn = string.Format(@"S-{0}-0405", nParaSet);
                        string ssub = @"Bit0";
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                    throw new NotSupportedException();
                }

                // \AXIS\NcProbe_Sample[1].Ctrl.Start[0]
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_Start_Command_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_Start_Command_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_Start_Command_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    if (nLength == 0)
                    {
                        string sidn = string.Format(@"S-{0}-0170", nParaSet);
                        string ssub = null;
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                    throw new NotSupportedException();
                }

                // \AXIS\NcProbePara_1[1].Latch0.nValueSource
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_ValueSource_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_ValueSource_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_ValueSource_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    // Unlike the probe entries above, a non-zero index here does not throw. It
                    // skips the return and continues through the remaining checks, which normally
                    // ends in null.
                    if (nLength == 0)
                    {
                        string sidn = string.Format(@"P-{0}-0250", nParaSet);
                        string ssub = @"nValueSource";
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                }

                // \AXIS\NcProbe_Value_Sample[1].PosLatchValue1
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    if (nLength == 0)
                    {
                        // Latched values for the positive and negative edge are the whole
                        // parameters S-{n}-0130 and S-{n}-0131. Like the value source, a non-zero
                        // unit index falls through instead of throwing.
                        string sidn = string.Format(@"S-{0}-0130", nParaSet);
                        string ssub = null;
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                }

                // \AXIS\NcProbe_Value_Sample[1].NegLatchValue1
                if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n) &&
                    propName.Length == DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n.Length + 1)
                {
                    int nLength = 0;
                    int nNrProbeUnitIdx = DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n.Length;
                    if (nNrProbeUnitIdx < propName.Length)
                    {
                        int.TryParse(propName[nNrProbeUnitIdx].ToString(), out nLength);
                    }
                    if (nLength == 0)
                    {
                        string sidn = string.Format(@"S-{0}-0131", nParaSet);
                        string ssub = null;
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                        return tResult;
                    }
                }
                #endregion

                #region HardwareEnable

                // This check has no length limit, so multi-digit suffixes such as "10" are
                // accepted. The whole remainder after the prefix is parsed as one Int32.
                if (propName.StartsWith(DriveManagerParaNames.Force_DigitalIO_n))
                {
                    int nLength = 0;
                    int nDigitalIOLen = DriveManagerParaNames.Force_DigitalIO_n.Length;
                    if (nDigitalIOLen < propName.Length)
                    {
                        // A suffix that is not an integer, or one outside the Int32 range, fails
                        // the parse. Such a name falls through to the later checks. Int32.TryParse
                        // also accepts a leading sign, so "-1" parses.
                        if (Int32.TryParse(propName.Substring(nDigitalIOLen, propName.Length - nDigitalIOLen), out nLength))
                        {
                            string idn = string.Format(@"P-{0}-0805", nParaSet);
                            string sub = null;
                            // Mapping examples: suffix 3 gives DigIn3, 8 gives RefSignalX11 and 11
                            // gives RefSignalX42. Any other parsed value, such as 12 or -1, leaves
                            // sub null, and the tuple for the whole P-{n}-0805 is still returned.
                            if (nLength >= 0 && nLength <= 7)
                            {
                                sub = string.Format("DigIn{0}", nLength);
                            }
                            else if (nLength == 8)
                            {
                                sub = "RefSignalX11";
                            }
                            else if (nLength == 9)
                            {
                                sub = "RefSignalX21";
                            }
                            else if (nLength == 10)
                            {
                                sub = "RefSignalX41";
                            }
                            else if (nLength == 11)
                            {
                                sub = "RefSignalX42";
                            }
                            tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(idn), sub);
                            return tResult;
                        }
                    }
                }

                // HWEnable_Ax_Configuration
                if (propName == DriveManagerParaNames.HardwareEnable_Configuration)
                { // \PARAM\HwEnable.eHwEnableInputConfing
                    // The hardware-enable configuration, input number and disable reaction are
                    // three fields of P-{n}-0400, picked by sub-item.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0400", nParaSet)), "eHwEnableInputConfing");
                    return tResult;
                }
                // HWEnable_Ax_Configuration
                if (propName == DriveManagerParaNames.HardwareEnable_InputNumber)
                { // \PARAM\HwEnable.nHwEnableInputNo
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0400", nParaSet)), "nHwEnableInputNo");
                    return tResult;
                }

                // HWEnable_Ax_DisableReaction
                if (propName == DriveManagerParaNames.HardwareEnable_DisableReaction)
                { // \PARAM\HwEnable.eDisableReaction
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0400", nParaSet)), "eDisableReaction");
                    return tResult;
                }

                #endregion

                #region Limit Switch
                if (propName.StartsWith(DriveManagerParaNames.LimitSwitch_Configuration_n) &&
                    propName.Length == DriveManagerParaNames.LimitSwitch_Configuration_n.Length + 1)
                {
                    // Idx: 0 or 1
                    int iIdx = 0;
                    // The index character selects the switch. "0" gives PosLimitSwitch and any
                    // other digit gives NegLimitSwitch. A non-digit leaves iIdx at 0, so it also
                    // maps to PosLimitSwitch.
                    int nSwitchIdx = DriveManagerParaNames.LimitSwitch_Configuration_n.Length;
                    if (nSwitchIdx < propName.Length)
                    {
                        int.TryParse(propName[nSwitchIdx].ToString(), out iIdx);
                    }

                    if (0 == iIdx)
                    {
                        // LimitSwitch1Config
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0401", nParaSet)), @"PosLimitSwitch.eConfig");
                        // All limit-switch settings live in P-{n}-0401. The sub-item combines the
                        // switch prefix with the setting name, for example PosLimitSwitch.eConfig
                        // or NegLimitSwitch.eConfig.
                        return tResult;
                    }
                    else
                    {
                        // LimitSwitch2Config
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0401", nParaSet)), @"NegLimitSwitch.eConfig");
                        return tResult;
                    }
                }

                if (propName.StartsWith(DriveManagerParaNames.LimitSwitch_InputNumber_n) &&
                    propName.Length == DriveManagerParaNames.LimitSwitch_InputNumber_n.Length + 1)
                {
                    // Idx: 0 or 1
                    int iIdx = 0;
                    int nSwitchIdx = DriveManagerParaNames.LimitSwitch_InputNumber_n.Length;
                    if (nSwitchIdx < propName.Length)
                    {
                        // The same rule applies as for the configuration entry. A suffix of "1"
                        // selects NegLimitSwitch.nInputNo, and "0" or a non-digit selects
                        // PosLimitSwitch.nInputNo.
                        int.TryParse(propName[nSwitchIdx].ToString(), out iIdx);
                    }

                    if (0 == iIdx)
                    {
                        // LimitSwitch1InputNumber
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0401", nParaSet)), @"PosLimitSwitch.nInputNo");
                        return tResult;
                    }
                    else
                    {
                        // LimitSwitch2InputNumber
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0401", nParaSet)), @"NegLimitSwitch.nInputNo");
                        return tResult;
                    }
                }

                // \PARAM\NCSAFE2.LimitSwitch[1].eReaction
                if (propName.StartsWith(DriveManagerParaNames.LimitSwitch_Reaction_n) &&
                    propName.Length == DriveManagerParaNames.LimitSwitch_Reaction_n.Length + 1)
                {
                    // Idx: 0 or 1
                    int iIdx = 0;
                    int nSwitchIdx = DriveManagerParaNames.LimitSwitch_Reaction_n.Length;
                    if (nSwitchIdx < propName.Length)
                    {
                        // The reaction entry decodes its index the same way. Index 0 maps to
                        // PosLimitSwitch.eReaction and every other parsed digit maps to
                        // NegLimitSwitch.eReaction.
                        int.TryParse(propName[nSwitchIdx].ToString(), out iIdx);
                    }

                    if (0 == iIdx)
                    {
                        // LimitSwitch1Reaction
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0401", nParaSet)), @"PosLimitSwitch.eReaction");
                        return tResult;
                    }
                    else
                    {
                        // LimitSwitch2Reaction
                        tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0401", nParaSet)), @"NegLimitSwitch.eReaction");
                        return tResult;
                    }
                }
                #endregion

                #region  Fault reaction
                if (propName == DriveManagerParaNames.ErrorReaction)
                { // P-0-0350	Behavior for handling errors
                    // ErrorReaction and ErrorMode are two fields of P-{n}-0350. The delay time
                    // that follows is the whole of P-{n}-0351.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0350", nParaSet)), @"ErrorReaction");
                    return tResult;
                }
                // P-0-0350	Behavior for handling errors
                if (propName == DriveManagerParaNames.ErrorMode)
                {
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0350", nParaSet)), @"ErrorMode");
                    return tResult;
                }
                // DriveHalt.ErrorNo delay
                if (propName == DriveManagerParaNames.ErrorReactionDelayTime)
                { // P-0-0351 The drive error reaction is delayed with the time entered in this parameter in error mode 1. The timing starts when an error status is set. A value of zero means there is no delay.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0351", nParaSet)), null);
                    return tResult;
                }

                // Torque deceleration of motion(max.value) for emergency stop in measuring systems (Torque/Force-Dim) 
                if (propName == DriveManagerParaNames.EmergencyStopDeceleration)
                { // S-0-0429 Torquedeceleration für Quickstop Befehle 
                    // The quick-stop deceleration and its jerk ramp use S-{n}-0429 and P-{n}-0353.
                    // Drive halt uses the corresponding pair S-{n}-0372 and P-{n}-0352.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0429", nParaSet)), null);
                    return tResult;
                }
                // Torque increase rate for torque deceleration of motion (QuickStop) in measuring systems (Torque/Force-Dim - quartet)
                if (propName == DriveManagerParaNames.EmergencyStopJerk)
                { // P-0-0353 Additional Quickstop Torque/Force ramp				
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0353", nParaSet)), null);
                    return tResult;
                }

                // Torque deceleration of motion(max.value) for drive halt in measuring systems (Torque/Force-Dim)
                if (propName == DriveManagerParaNames.DriveHaltDeceleration)
                { // 0-0372 Torque/Force de-/acceleration for drive-controlledhalt			
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0372", nParaSet)), null);
                    return tResult;
                }
                // Torque increse rate for torque deceleration of motion (max. value) for drive halt in measuring systems (Torque/Force-Dim - quartet)
                if (propName == DriveManagerParaNames.DriveHaltJerk)
                { // P-0-0352 Additional drive halt torque/force ramp			
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0352", nParaSet)), null);
                    return tResult;
                }
                #endregion

                #region Axis Modulo

                if (propName == DriveManagerParaNames.Modulo_IsOn)
                { // Schalter Modulo (Achsposition)
                    // The modulo switch returns the sub-item string "Bit 7" exactly as written.
                    // Whatever consumes Item2 receives that text unchanged.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0076", nParaSet)), @"Bit 7");
                    return tResult;
                }
                if (propName == DriveManagerParaNames.Modulo_Value)
                { // Normierung eines Modulo-Kreises (Maximale Positionsangabe)
                    // The modulo value is the whole of S-{n}-0103. The remainder numerator and
                    // denominator are the nNumerator and nDenominator fields of P-{n}-0279.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0103", nParaSet)), null);
                    return tResult;
                }

                // AxisModulo_Reminder.Num
                if (propName == DriveManagerParaNames.Modulo_Reminder_Num)
                { // Restwert-Zaehler
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0279", nParaSet)), @"nNumerator");
                    return tResult;
                }

                // AxisModulo_Reminder.Denom
                if (propName == DriveManagerParaNames.Modulo_Reminder_Denom)
                { // Restwert-Nenner
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0279", nParaSet)), @"nDenominator");
                    return tResult;
                }

                if (propName == DriveManagerParaNames.Modulo_ScheduleSave)
                { // \AXIS\MODULO_M[1].PersistentSave.bSave
                    // The persistent-save request is the bSave field of P-{n}-0277. The one-shot
                    // position-offset ignore flag below is the bIgnore field of P-{n}-0278.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0277", nParaSet)), @"bSave");
                    return tResult;
                }
                #endregion

                #region Position offset control

                //IgnoreOncePositionOffsetControl
                if (propName == DriveManagerParaNames.PositionOffset_IgnoreOncePositionOffsetControl)
                {
                    string sidn = string.Format(@"P-{0}-0278", nParaSet);
                    string ssub = @"bIgnore";
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(sidn), ssub);
                    return tResult;
                }
                #endregion

                # endregion

                # region "DC-Braking/Holding brake parameters"

                if (propName == "VelocityControl_Vmax")
                { // Velocity_Maximum_Bipolar_or_Useful_Range_Limit
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"S-{0}-0091", nParaSet)), null);
                    return tResult;
                }
                #region "AX5000 specific"

                if (propName == DriveManagerParaNames.VfControl_BoostVoltage)
                { //BoostVoltage [%]  
                    // The V/f control settings map to the whole parameters P-{n}-0103, P-{n}-0101
                    // and P-{n}-0102, with no sub-items.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0103", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.VfControl_NominalVoltage)
                { // Nominal Voltage [V]	
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0101", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.VfControl_NominalFrequency)
                { // Nominal Frequency	[Hz]												
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0102", nParaSet)), null);
                    return tResult;
                }

                #endregion

                if (propName == DriveManagerParaNames.DCbreak_ASM_AvailiableFor)
                {
                    // P-{n}-0356 holds the ASM DC-braking settings under stASM. eActivation,
                    // eCmdMode and nCurrentLevel_percent are separate sub-items.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0356", nParaSet)), @"stASM.eActivation");
                    return tResult;
                }
                if (propName == DriveManagerParaNames.DCbreak_ASM_CommandMode)
                {
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0356", nParaSet)), @"stASM.eCmdMode");
                    return tResult;
                }
                if (propName == DriveManagerParaNames.DCbreak_ASM_CurrentLevel)
                {
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0356", nParaSet)), @"stASM.nCurrentLevel_percent");
                    return tResult;
                }

                if (propName == DriveManagerParaNames.ASM_EnableSlipCompensation)
                {// SlipCompensationFactor
                    // The ASM enable switches are boolean fields of P-{n}-0451. Their gains, reset
                    // times and limits are separate whole parameters, P-{n}-0112 to P-{n}-0118.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0451", nParaSet)), "bEnableSlipCompensation");
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_SlipCompensationFactor)
                {// SlipCompensationFactor
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0118", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_EnableAccelerationControl)
                {// Velo_Obs_Mode
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0451", nParaSet)), "bEnableAccControl");
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_AccelerationControl_Kp)
                {// Vp
                    // The acceleration-control gain, reset time and torque limit are P-{n}-0113,
                    // P-{n}-0114 and P-{n}-0112.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0113", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_AccelerationControl_Tn)
                {// Vi
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0114", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_AccelerationControl_TorqueLimit)
                {// Vl
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0112", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_EnableStallProtectionControl)
                {// Externer_VelSet_SYS1
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0451", nParaSet)), "bEnableStallProtection");
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_StallProtectionControl_Kp)
                {// DC Current
                    // The stall-protection gain, reset time and torque limit are P-{n}-0116,
                    // P-{n}-0117 and P-{n}-0115, each without a sub-item.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0116", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_StallProtectionControl_Tn)
                {// Stromrampe
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0117", nParaSet)), null);
                    return tResult;
                }
                if (propName == DriveManagerParaNames.ASM_StallProtectionControl_TorqueLimit)
                {// Motorstromgrenze fuer die Funktion Augenblickaufschaltung
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0115", nParaSet)), null);
                    return tResult;
                }
                if (propName == "Feedback1_ElectronicNameplateConnector")
                { //AS1 = 1, AS2 = 2
                    // The connector choice is a field nested under stRequest in P-{n}-0099.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0099", nParaSet)), @"stRequest.eEncoderConnector");
                    return tResult;
                }
                #endregion

                #region "Mot Ctrl Set"
                if (propName == DriveManagerParaNames.ParameterSetConfiguration)
                { // Motion Controller Set parameter Selection BulkBuffer.MotCtrlLsSelect/BulkBuffer.MotCtrlSelect
                    // The format string has no placeholder, so String.Format ignores nParaSet.
                    // This name resolves to P-0-0361 for every parameter set.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-0-0361", nParaSet)), null);
                    return tResult;
                }
                #endregion

                # region "Feedback configuration"

                # region ReferenceSignal

                if (propName == "Feedback1_ReferenceSignalSource")
                { // \PARAM\Feedback[1].Marker[1].Source
                    // The reference-marker source and threshold share one parameter per feedback:
                    // P-{n}-0154 for feedback 1 and P-{n}-0184 for feedback 2. The Source and
                    // Threshold_mV sub-items select the field.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0154", nParaSet)), @"Source");
                    return tResult;
                }
                if (propName == "Feedback1_ReferenceThresholdVoltage")
                { // \PARAM\Feedback[1].Marker[1].Threshold_mV
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0154", nParaSet)), @"Threshold_mV");
                    return tResult;
                }

                if (propName == "Feedback2_ReferenceSignalSource")
                { // \PARAM\Feedback[2].Marker[1].Source
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0184", nParaSet)), @"Source");
                    return tResult;
                }
                if (propName == "Feedback2_ReferenceThresholdVoltage")
                { // \PARAM\Feedback[2].Marker[1].Threshold_mV
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(String.Format(@"P-{0}-0184", nParaSet)), @"Threshold_mV");
                    return tResult;
                }

                #endregion

                #endregion

                #region Auto Tunning Config
                // \tcdriveinterface\NCMAIN\AdvancedTuningCommand.Command
                if (propName == DriveManagerParaNames.AdvancedTuningCommand)
                {
                    // The IDN string is the class member IDN_Advancedtuning. It is converted as it
                    // stands, without nParaSet formatting.
                    tResult = new Tuple<ushort, string>(SoE.GetIDNfromStr(IDN_Advancedtuning), null);
                    return tResult;
                }
                #endregion

                #endregion
            }
            // Reached when drvTree is null or of another type, or when no check returned. That
            // includes the fall-through cases: a failed AX5021 test, an empty filter IDN, an
            // unparsed digital-IO suffix and a non-zero probe value index. Callers receive null,
            // not an exception.
            return null;
        }
    }
}
