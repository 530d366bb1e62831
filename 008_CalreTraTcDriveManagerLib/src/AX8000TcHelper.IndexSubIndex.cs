/*
 * Translates a drive parameter name into the CoE object index and subindex where it lives,
 * returned as an (index, subindex) Tuple. The single static method tests its inputs in a fixed
 * order: DeviceOperatingTime first for any node, then identity and power-supply names for a
 * TcDMDrive, then device-level names for a DMInverterTypeDevice, and finally per-channel names for
 * a DMInverterChannelType under CoE_DS402. When a block finds no match, control moves on to the
 * next type test instead of stopping. Per-channel indexes are a base plus nChannel times a stride:
 * 0x400 for the 0x3xxx bases and 0x800 for the 0x6xxx bases. No state is kept between calls, and
 * any combination with no matching branch yields null, so callers must check for null before
 * reading Item1 and Item2.
 */
using System;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns the (index, subindex) pair for propName, or null when nothing matches. nChannel
        /// shifts only the per-channel entries and is not range-checked, so a negative or large
        /// value moves the index below or above its base. The new modifier hides any inherited
        /// static member of the same name. Because the method is static, which version runs is
        /// fixed by the type named at the call site and not by the runtime object.
        /// </summary>
        public static new Tuple<int, int> GetIndexSubIndex(IDriveTree drvTree, EcProtocolType protocalType, string propName, int nChannel = 0)
        {

            // This is checked before any node-type test, so it applies to every drvTree, including
            // null. For a protocol other than the two below, control falls through to the type
            // checks. A null drvTree fails every later is test and ends at a null return.
            if (propName == "DeviceOperatingTime")
            {
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // Under CoE_DS402 the operating time resolves to a fixed pair with no channel
                    // offset.
                    return new Tuple<int, int>(0xA000, 0x01);
                }
                else if (protocalType == EcProtocolType.CoE_MDPZero)
                {
                    // Under CoE_MDPZero the same name maps to a different index and subindex, so
                    // the protocol value alone decides which object is read.
                    return new Tuple<int, int>(0x2C2A, 0x60);
                }
            }

            // This is the node-level block for TcDMDrive. The is test is false for null. A name
            // that matches nothing here is not an error: control continues to the
            // DMInverterTypeDevice and DMInverterChannelType tests below.
            if (drvTree is TcDMDrive)
            {
                // The identity names are tested before the protocol split, so they resolve the
                // same under CoE_DS402, CoE_MDPZero or any other protocol value. The six names and
                // pairs are repeated unchanged in the DMInverterTypeDevice block.
                if (propName == "CatalogNo")
                {
                    return new Tuple<int, int>(0x1008, 0x00);
                }
                else if (propName == "HardwareVersion")
                {
                    return new Tuple<int, int>(0x1009, 0x00);
                }
                else if (propName == "FirmwareVersion")
                {
                    return new Tuple<int, int>(0x100A, 0x00);
                }
                else if (propName == "ProductCode")
                {
                    // ProductCode and SerialNr share index 0x1018 and differ only by subindex,
                    // 0x02 and 0x04.
                    return new Tuple<int, int>(0x1018, 0x02);
                }
                else if (propName == "SerialNr")
                {
                    return new Tuple<int, int>(0x1018, 0x04);
                }
                else if (propName == "BIC")
                {
                    return new Tuple<int, int>(0x10E2, 0x01);
                }

                // This is the DS402 power-supply table. A name that is absent here, such as
                // PowerSupply_DcInputVoltage_Online or the PowerSupplyRegenerator entries that
                // only the CoE_MDPZero table lists, falls out of the TcDMDrive block.
                if (protocalType == EcProtocolType.CoE_DS402)
                {

                    if (propName == "PowerSupplyType")
                    {
                        // Settable values in this table use index 0x8000 with varying subindexes.
                        // Names ending in _Online map outside 0x8000, to 0x6001–0x6003, 0x9006 or
                        // 0xA000.
                        return new Tuple<int, int>(0x8000, 0x04);
                    }
                    else if (propName == "MainVoltage")
                    {
                        return new Tuple<int, int>(0x8000, 0x06);
                    }
                    else if (propName == "UTolerancePositive")
                    {
                        return new Tuple<int, int>(0x8000, 0x07);
                    }
                    else if (propName == "UToleranceNegative")
                    {
                        return new Tuple<int, int>(0x8000, 0x08);
                    }
                    else if (propName == "MaxDcLinkVoltage")
                    {
                        return new Tuple<int, int>(0x8000, 0x01);
                    }
                    else if (propName == "PowerSupply_DcLinkCurrentWarningThreshold")
                    {
                        return new Tuple<int, int>(0x8000, 0x02);
                    }
                    else if (propName == "UmainsPhaseErrDetection")
                    {
                        // UmainsPhaseErrDetection, LongFilterForUmainsPhaseErrDetection and
                        // MultiPowerSupplyMode all return 0x8000:0x11, so the returned pair alone
                        // does not tell these three names apart.
                        return new Tuple<int, int>(0x8000, 0x11);
                    }
                    else if (propName == "LongFilterForUmainsPhaseErrDetection")
                    {
                        return new Tuple<int, int>(0x8000, 0x11);
                    }
                    else if (propName == "MultiPowerSupplyMode")
                    {
                        return new Tuple<int, int>(0x8000, 0x11);
                    }
                    else if (propName == "PowerSupplyType_Online")
                    {
                        // PowerSupplyType_Online uses index 0xA000, the same index
                        // DeviceOperatingTime resolves to under CoE_DS402 at the top of the
                        // method, at subindex 0x04 instead of 0x01.
                        return new Tuple<int, int>(0xA000, 0x04);
                    }
                    else if (propName == "MainVoltage_Online")
                    {
                        return new Tuple<int, int>(0x6001, 0x02);
                    }
                    else if (propName == "PowerSupply_DcLinkVoltage_Online")
                    {
                        return new Tuple<int, int>(0x6001, 0x01);
                    }
                    else if (propName == "PowerSupply_DcLinkInCurrent_Online")
                    {
                        return new Tuple<int, int>(0x6002, 0x01);
                    }
                    else if (propName == "InternalBrakeResistorMode")
                    {
                        // InternalBrakeResistorMode and ExternalBrakeResistorMode share
                        // 0x8000:0x0E. The internal and external _Power_Online and
                        // _EnergyUtil_Online readings also share 0x6003 subs 0x01 and 0x02. The
                        // resistance and power names differ: internal ones are at 0x9006 and
                        // external ones at 0x8000.
                        return new Tuple<int, int>(0x8000, 0x0E);
                    }
                    else if (propName == "InternalBrakeResistor_Power_Online")
                    {
                        return new Tuple<int, int>(0x6003, 0x01);
                    }
                    else if (propName == "InternalBrakeResistor_EnergyUtil_Online")
                    {
                        return new Tuple<int, int>(0x6003, 0x02);
                    }
                    else if (propName == "InternalBrakeResistor_Resistance_Online")
                    {
                        return new Tuple<int, int>(0x9006, 0x05);
                    }
                    else if (propName == "InternalBrakeResistor_MaxPower_Online")
                    {
                        return new Tuple<int, int>(0x9006, 0x06);
                    }
                    else if (propName == "BrakeChopperSwtichOnThresholdVoltage")
                    {
                        // BrakeChopperSwtichOnThresholdVoltage sits at 0x9006 next to the internal
                        // resistor readings, even though its name has no _Online suffix.
                        return new Tuple<int, int>(0x9006, 0x09);
                    }
                    else if (propName == "ExternalBrakeResistorMode")
                    {
                        return new Tuple<int, int>(0x8000, 0x0E);
                    }
                    else if (propName == "ExternalBrakeResistor_Power_Online")
                    {
                        return new Tuple<int, int>(0x6003, 0x01);
                    }
                    else if (propName == "ExternalBrakeResistor_EnergyUtil_Online")
                    {
                        return new Tuple<int, int>(0x6003, 0x02);
                    }
                    else if (propName == "ExternalBrakeResistor_Resistance")
                    {
                        return new Tuple<int, int>(0x8000, 0x0B);
                    }
                    else if (propName == "ExternalBrakeResistor_MaxPower")
                    {
                        return new Tuple<int, int>(0x8000, 0x0C);
                    }
                    else if (propName == "ExternalBrakeResistor_OverloadFactorAt1PercentDutyCycle")
                    {
                        // Only the DS402 table lists this overload factor. Under CoE_MDPZero the
                        // name finds no branch and falls through.
                        return new Tuple<int, int>(0x8000, 0x10);
                    }
                    else if (propName == "ExternalBrakeResistor_TimeConstant1")
                    {
                        return new Tuple<int, int>(0x8000, 0x12);
                    }
                    else if (propName == "ExternalBrakeResistor_TimeConstant2")
                    {
                        return new Tuple<int, int>(0x8000, 0x13);
                    }
                    else if (propName == "ExternalBrakeResistor_PatialFractionFactor")
                    {
                        return new Tuple<int, int>(0x8000, 0x14);
                    }
                }
                else if (protocalType == EcProtocolType.CoE_MDPZero)
                {
                    // This is the CoE_MDPZero table. Names resolve into indexes 0x2C22 to 0x2C2E.
                    // Several names shared with the DS402 table map to different pairs here: for
                    // example, MainVoltage is 0x2C27:0x03 here rather than 0x8000:0x06.
                    if (propName == "PowerSupplyType")
                    {
                        // PowerSupplyType, MainVoltage and the two tolerances use 0x2C27 subs 0x01
                        // and 0x03–0x05. The PowerSupplyRegenerator settings below repeat these
                        // subindexes at 0x2C2E.
                        return new Tuple<int, int>(0x2C27, 0x01);
                    }
                    else if (propName == "MainVoltage")
                    {
                        return new Tuple<int, int>(0x2C27, 0x03);
                    }
                    else if (propName == "UTolerancePositive")
                    {
                        return new Tuple<int, int>(0x2C27, 0x04);
                    }
                    else if (propName == "UToleranceNegative")
                    {
                        return new Tuple<int, int>(0x2C27, 0x05);
                    }
                    else if (propName == "MaxDcLinkVoltage")
                    {
                        // MaxDcLinkVoltage for a TcDMDrive resolves to 0x2C27:0x20 here,
                        // 0x8000:0x01 under DS402, and something else again for other node types.
                        // The type and protocol tests therefore decide which of several same-named
                        // entries is returned.
                        return new Tuple<int, int>(0x2C27, 0x20);
                    }
                    else if (propName == "PowerSupply_DcLinkCurrentWarningThreshold")
                    {
                        return new Tuple<int, int>(0x2C27, 0x21);
                    }
                    else if (propName == "MultiPowerSupplyMode")
                    {
                        return new Tuple<int, int>(0x2C27, 0x60);
                    }
                    else if (propName == "PowerSupplyType_Online")
                    {
                        return new Tuple<int, int>(0x2C24, 0x02);
                    }
                    else if (propName == "MainVoltage_Online")
                    {
                        return new Tuple<int, int>(0x2C22, 0x01);
                    }
                    else if (propName == "PowerSupply_DcLinkVoltage_Online")
                    {
                        // The DC-link voltages share 0x2C22 with MainVoltage_Online: sub 0x01 for
                        // mains, 0x20 for DC-link and 0x40 for DC input. The DC-link currents use
                        // 0x2C23 subs 0x20 and 0x21.
                        return new Tuple<int, int>(0x2C22, 0x20);
                    }
                    else if (propName == "PowerSupply_DcInputVoltage_Online")
                    {
                        return new Tuple<int, int>(0x2C22, 0x40);
                    }
                    else if (propName == "PowerSupply_DcLinkInCurrent_Online")
                    {
                        return new Tuple<int, int>(0x2C23, 0x20);
                    }
                    else if (propName == "PowerSupply_DcLinkOutCurrent_Online")
                    {
                        return new Tuple<int, int>(0x2C23, 0x21);
                    }
                    else if (propName == "PowerSupplyRegeneratorU12")
                    {
                        // The regenerator phase-to-phase voltages reuse 0x2C22 at subs 0x02–0x04,
                        // directly after MainVoltage_Online's sub 0x01. The regenerator phase
                        // currents use 0x2C23 subs 0x01–0x03.
                        return new Tuple<int, int>(0x2C22, 0x02);
                    }
                    else if (propName == "PowerSupplyRegeneratorU23")
                    {
                        return new Tuple<int, int>(0x2C22, 0x03);
                    }
                    else if (propName == "PowerSupplyRegeneratorU31")
                    {
                        return new Tuple<int, int>(0x2C22, 0x04);
                    }
                    else if (propName == "PowerSupplyRegeneratorCurrentL1")
                    {
                        return new Tuple<int, int>(0x2C23, 0x01);
                    }
                    else if (propName == "PowerSupplyRegeneratorCurrentL2")
                    {
                        return new Tuple<int, int>(0x2C23, 0x02);
                    }
                    else if (propName == "PowerSupplyRegeneratorCurrentL3")
                    {
                        return new Tuple<int, int>(0x2C23, 0x03);
                    }
                    else if (propName == "PowerSupplyRegeneratorDeviceLoadUilization")
                    {
                        // The regenerator utilisation entries and EnergyFeedbackToMains share
                        // 0x2C24 with PowerSupplyType_Online (sub 0x02) and the brake resistor
                        // energy utilisation (sub 0x80).
                        return new Tuple<int, int>(0x2C24, 0x23);
                    }
                    else if (propName == "PowerSupplyRegeneratorDeviceOverloadUilization")
                    {
                        return new Tuple<int, int>(0x2C24, 0x24);
                    }
                    else if (propName == "EnergyFeedbackToMains")
                    {
                        return new Tuple<int, int>(0x2C24, 0xA2);
                    }
                    else if (propName == "PowerSupplyRegeneratorPowerSupplyType")
                    {
                        // The regenerator setting names use 0x2C2E with subindexes 0x01, 0x03–0x05
                        // and 0x08–0x0A. This layout parallels the 0x2C27 entries for
                        // PowerSupplyType, MainVoltage and the tolerances.
                        return new Tuple<int, int>(0x2C2E, 0x01);
                    }
                    else if (propName == "PowerSupplyRegeneratorMainVoltage")
                    {
                        return new Tuple<int, int>(0x2C2E, 0x03);
                    }
                    else if (propName == "PowerSupplyRegeneratorUTolerancePositive")
                    {
                        return new Tuple<int, int>(0x2C2E, 0x04);
                    }
                    else if (propName == "PowerSupplyRegeneratorUToleranceNegative")
                    {
                        return new Tuple<int, int>(0x2C2E, 0x05);
                    }
                    else if (propName == "PowerSupplyRegeneratorSwitchOnVoltageThreshold")
                    {
                        return new Tuple<int, int>(0x2C2E, 0x08);
                    }
                    else if (propName == "PowerSupplyRegeneratorSwitchOffVoltageThreshold")
                    {
                        return new Tuple<int, int>(0x2C2E, 0x09);
                    }
                    else if (propName == "PowerSupplyRegeneratorPowerDerating")
                    {
                        return new Tuple<int, int>(0x2C2E, 0x0A);
                    }
                    else if (propName == "InternalBrakeResistorMode")
                    {
                        // In this table too, internal and external brake resistor names share
                        // pairs. Both modes return 0x2C27:0x30, and both EnergyUtil readings
                        // return 0x2C24:0x80.
                        return new Tuple<int, int>(0x2C27, 0x30);
                    }
                    else if (propName == "InternalBrakeResistor_Power_Online")
                    {
                        return new Tuple<int, int>(0x2C2A, 0x25);
                    }
                    else if (propName == "InternalBrakeResistor_EnergyUtil_Online")
                    {
                        return new Tuple<int, int>(0x2C24, 0x80);
                    }
                    else if (propName == "InternalBrakeResistor_Resistance_Online")
                    {
                        return new Tuple<int, int>(0x2C2A, 0x24);
                    }
                    else if (propName == "InternalBrakeResistor_MaxPower_Online")
                    {
                        return new Tuple<int, int>(0x2C2A, 0x25);
                    }
                    else if (propName == "ExternalBrakeResistorMode")
                    {
                        return new Tuple<int, int>(0x2C27, 0x30);
                    }
                    else if (propName == "ExternalBrakeResistor_Power_Online")
                    {
                        return new Tuple<int, int>(0x2C2A, 0x25);
                    }
                    else if (propName == "ExternalBrakeResistor_EnergyUtil_Online")
                    {
                        return new Tuple<int, int>(0x2C24, 0x80);
                    }
                    else if (propName == "ExternalBrakeResistor_Resistance")
                    {
                        // The external resistor parameters occupy 0x2C27 subs 0x33–0x37 in
                        // sequence. This table has no OverloadFactorAt1PercentDutyCycle entry,
                        // unlike the DS402 one.
                        return new Tuple<int, int>(0x2C27, 0x33);
                    }
                    else if (propName == "ExternalBrakeResistor_MaxPower")
                    {
                        return new Tuple<int, int>(0x2C27, 0x34);
                    }
                    else if (propName == "ExternalBrakeResistor_TimeConstant1")
                    {
                        return new Tuple<int, int>(0x2C27, 0x35);
                    }
                    else if (propName == "ExternalBrakeResistor_TimeConstant2")
                    {
                        return new Tuple<int, int>(0x2C27, 0x36);
                    }
                    else if (propName == "ExternalBrakeResistor_PatialFractionFactor")
                    {
                        return new Tuple<int, int>(0x2C27, 0x37);
                    }
                }
            }

            // This is the device-level block for DMInverterTypeDevice. Like the TcDMDrive block,
            // it starts with the six identity names, which resolve under any protocol. Its
            // remaining entries exist only under CoE_DS402 and carry no channel offset.
            if (drvTree is DMInverterTypeDevice)
            {
                if (propName == "CatalogNo")
                {
                    return new Tuple<int, int>(0x1008, 0x00);
                }
                else if (propName == "HardwareVersion")
                {
                    return new Tuple<int, int>(0x1009, 0x00);
                }
                else if (propName == "FirmwareVersion")
                {
                    return new Tuple<int, int>(0x100A, 0x00);
                }
                else if (propName == "ProductCode")
                {
                    return new Tuple<int, int>(0x1018, 0x02);
                }
                else if (propName == "SerialNr")
                {
                    return new Tuple<int, int>(0x1018, 0x04);
                }
                else if (propName == "BIC")
                {
                    return new Tuple<int, int>(0x10E2, 0x01);
                }

                // Under CoE_MDPZero or any other protocol, only the identity names above resolve
                // for this node type, and everything else falls through to the channel test.
                // MaxDcLinkVoltage reads 0x2C02:0x02 here, so the same name returns a different
                // pair for a TcDMDrive or a channel node.
                if (protocalType == EcProtocolType.CoE_DS402)
                {

                    if (propName == "MaxAllowedMainVoltage")
                    {
                        return new Tuple<int, int>(0x2C02, 0x05);
                    }
                    else if (propName == "MinDcLinkVoltage")
                    {
                        return new Tuple<int, int>(0x2C02, 0x01);
                    }
                    else if (propName == "MaxDcLinkVoltage")
                    {
                        return new Tuple<int, int>(0x2C02, 0x02);
                    }
                    else if (propName == "AxisModule_DcLinkVoltage_Online")
                    {
                        // The DC-link voltage reading for an inverter device uses an 0x6xxx index
                        // at sub 0x00. It has no nChannel term because the entry belongs to the
                        // device, not to an axis.
                        return new Tuple<int, int>(0x6079, 0x00);
                    }
                }
            }

            // This per-channel block is entered only for a DMInverterChannelType under CoE_DS402;
            // any other combination that reaches this point takes the else and returns null. Names
            // are tested in source order and the first match wins. For example, with nChannel = 1,
            // VelocityControl_Kp gives 0x3140 + 0x400 = 0x3540 sub 0x01, and VelocitySet gives
            // 0x60FF + 0x800 = 0x68FF sub 0x00.
            if (drvTree is DMInverterChannelType && protocalType == EcProtocolType.CoE_DS402)
            {
                if (propName == "ConfiguredChannelRatedCurrent")
                {
                    // The multiplier 1024 is 0x400, the same stride the hex-written entries below
                    // use. With nChannel = 2 this gives 0x3243 + 0x800 = 0x3A43, sub 0x01.
                    return new Tuple<int, int>(0x3243 + nChannel * 1024, 0x01);
                }
                else if (propName == "ConfiguredChannelPeakCurrent")
                {
                    return new Tuple<int, int>(0x3243 + nChannel * 1024, 0x02);
                }
                else if (propName == "ConfiguredChannelPWMFrequency")
                {
                    return new Tuple<int, int>(0x3243 + nChannel * 1024, 0x0A);
                }
                else if (propName == "LoadInertiaMass")
                {
                    return new Tuple<int, int>(0x3140 + nChannel * 1024, 0x07);
                }
                else if (propName == "MaxApplicationTorqueForce")
                {
                    // This entry is in the 0x6xxx range, so its stride is 2048 (0x800).
                    // TorqueControl_TMax further down returns the same pair, 0x6072 + 0x800 *
                    // nChannel at sub 0x00.
                    return new Tuple<int, int>(0x6072 + nChannel * 2048, 0x00);
                }
                else if (propName == "MaxApplicationSpeed")
                {
                    // MaxApplicationSpeed resolves to 0x3140 sub 0x03, the same pair as
                    // VelocityControl_Vmax below. LoadInertiaMass, just above it, is sub 0x07 of
                    // that index.
                    return new Tuple<int, int>(0x3140 + nChannel * 1024, 0x03);
                }
                else if (propName == "MaxDcLinkVoltage")
                {
                    // The motor entries share 0x32C0 + 0x400 * nChannel. The V/f nominal frequency
                    // (sub 0x12) and nominal voltage (sub 0x04) further down use this same index.
                    return new Tuple<int, int>(0x32C0 + nChannel * 1024, 0x05);
                }
                else if (propName == "ConfiguredMotorType")
                {
                    return new Tuple<int, int>(0x32C0 + nChannel * 1024, 0x01);
                }
                else if (propName == "MotorInertiaMass")
                {
                    return new Tuple<int, int>(0x32C0 + nChannel * 1024, 0x0B);
                }
                else if (propName == "MotorResistance")
                {
                    return new Tuple<int, int>(0x32C0 + nChannel * 1024, 0x06);
                }
                else if (propName == "MotorInductance")
                {
                    return new Tuple<int, int>(0x32C0 + nChannel * 1024, 0x08);
                }
                else if (propName == "MotorControlMode")
                {
                    return new Tuple<int, int>(0x32DF + nChannel * 1024, 0x00);
                }
                else if (propName == "MotorRatedTorque")
                {
                    // MotorRatedTorque uses the 0x800 stride of the 0x6xxx range: nChannel = 1
                    // gives 0x6876, sub 0x00.
                    return new Tuple<int, int>(0x6076 + 0x800 * nChannel, 0x00);
                }

                else if (propName == "AxisMain_DrvPosResoFb1_Num")
                {
                    // The feedback 1 position resolution keeps its numerator at sub 0x01 and its
                    // denominator at sub 0x02 of one index. The feedback 1 gear ratio follows the
                    // same pattern at 0x6091, which GearRatioMotorSide and GearRatioLoadSide
                    // further down also return.
                    int index = 0x6092 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvPosResoFb1_Denom")
                {
                    int index = 0x6092 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "AxisMain_DrvGearRatioFb1_Rm")
                {
                    int index = 0x6091 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvGearRatioFb1_Rg")
                {
                    int index = 0x6091 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "AxisMain_DrvPosResoFb2_Num")
                {
                    // The feedback 2 entries are laid out differently. Each of the four names gets
                    // its own index (0x60E9, 0x60EE, 0x60E8, 0x60ED), always at sub 0x01, instead
                    // of a sub 0x01/0x02 pair under one index.
                    int index = 0x60E9 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvPosResoFb2_Denom")
                {
                    int index = 0x60EE + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvGearRatioFb2_Rm")
                {
                    int index = 0x60E8 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvGearRatioFb2_Rg")
                {
                    int index = 0x60ED + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvFollowingErr")
                {
                    return new Tuple<int, int>(0x6065 + 0x800 * nChannel, 0x00);
                }
                else if (propName == "AxisMain_DrvVeloFactor_Num")
                {
                    // The velocity, acceleration and jerk factors each use a single index, with
                    // the numerator at sub 0x01 and the denominator at sub 0x02. The indexes are
                    // 0x6096, 0x6097 and 0x60A2, each with the 0x800 stride.
                    int index = 0x6096 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvVeloFactor_Denom")
                {
                    int index = 0x6096 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "AxisMain_DrvAccelFactor_Num")
                {
                    int index = 0x6097 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvAccelFactor_Denom")
                {
                    int index = 0x6097 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "AxisMain_DrvJerkFactor_Num")
                {
                    int index = 0x60A2 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvJerkFactor_Denom")
                {
                    int index = 0x60A2 + 0x800 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "AxisMain_DrvScalingIndex_NcPosScalingIndex")
                {
                    // The eleven scaling-index names share 0x3005 + 0x400 * nChannel and run
                    // through subindexes 0x01 to 0x0B in the order listed, from NcPosScalingIndex
                    // to InertiaMassScalingIndex.
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_DrvScalingIndex_NcVeloScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "AxisMain_DrvScalingIndex_AccelScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x03);
                }
                else if (propName == "AxisMain_DrvScalingIndex_JerkScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x04);
                }
                else if (propName == "AxisMain_DrvScalingIndex_TorqueForceScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x05);
                }
                else if (propName == "AxisMain_DrvScalingIndex_NcPosPerSecondScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x06);
                }
                else if (propName == "AxisMain_DrvScalingIndex_NcVeloPerSecondScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x07);
                }
                else if (propName == "AxisMain_DrvScalingIndex_VeloNativeScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x08);
                }
                else if (propName == "AxisMain_DrvScalingIndex_VeloProportinalGainScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x09);
                }
                else if (propName == "AxisMain_DrvScalingIndex_SpringRateGainScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x0A);
                }
                else if (propName == "AxisMain_DrvScalingIndex_InertiaMassScalingIndex")
                {
                    int index = 0x3005 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x0B);
                }
                else if (propName == "AxisMain_InvertFeedback1")
                {
                    // Both feedback inversion flags use 0x3008. Feedback 1 is at sub 0x02 and
                    // feedback 2 is at sub 0x01, the reverse of their numbering.
                    int index = 0x3008 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "AxisMain_InvertFeedback2")
                {
                    int index = 0x3008 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "AxisMain_ForceMotorBrake")
                {
                    // ForceMotorBrake and MotorBrakeStatus sit at the neighbouring indexes 0x3000
                    // and 0x3001, both at sub 0x07. Index 0x3000 also carries Modulo_DataStorage
                    // (sub 0x08) and the probe value sources (subs 18 and 19).
                    int index = 0x3000 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x07);
                }
                else if (propName == "AxisMain_MotorBrakeStatus")
                {
                    int index = 0x3001 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x07);
                }

                else if (propName == "PositionControl_Kv")
                {
                    int index = 0x30C0 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "PositionControl_CmdLimit")
                {
                    // PositionControl_CmdLimit and PositionControl_T share 0x30C3 at subs 0x03 and
                    // 0x01. PositionControl_Kv has its own index, 0x30C0.
                    int index = 0x30C3 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x03);
                }
                else if (propName == "PositionControl_T")
                {
                    int index = 0x30C3 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "PositionControl_PSet")
                {
                    // The set-point and interpolation-type entries are 0x6xxx objects at sub 0x00,
                    // so their stride is 0x800: nChannel = 1 turns 0x607A into 0x687A.
                    return new Tuple<int, int>(0x607A + 0x800 * nChannel, 0x00);
                }
                else if (propName == "PositionControl_IPOL_Type")
                {
                    return new Tuple<int, int>(0x60C0 + 0x800 * nChannel, 0x00);
                }
                else if (propName == "PositionControl_Accel_FeedForward_K")
                {
                    // Names ending in _K, _T or _P map to 0x3062: velocity K and T at subs
                    // 0x01–0x02, and acceleration K, T and P at 0x03–0x05.
                    // PositionControl_EffPosCmd, _Velo_FeedForward and _Torque_FeedForward map to
                    // 0x3061 subs 0x01–0x03.
                    int index = 0x3062 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x03);
                }
                else if (propName == "PositionControl_Accel_FeedForward_T")
                {
                    int index = 0x3062 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x04);
                }
                else if (propName == "PositionControl_Accel_FeedForward_P")
                {
                    int index = 0x3062 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x05);
                }
                else if (propName == "PositionControl_Torque_FeedForward")
                {
                    int index = 0x3061 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x03);
                }
                else if (propName == "PositionControl_Velo_FeedForward_K")
                {
                    int index = 0x3062 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "PositionControl_Velo_FeedForward_T")
                {
                    int index = 0x3062 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "PositionControl_Velo_FeedForward")
                {
                    int index = 0x3061 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x02);
                }
                else if (propName == "PositionControl_FollowingDistance")
                {
                    return new Tuple<int, int>(0x60F4 + 0x800 * nChannel, 0x00);
                }
                else if (propName == "PositionControl_EffPosCmd")
                {
                    int index = 0x3061 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "PosActFb1")
                {
                    // PosActFb1 is an 0x6xxx entry at sub 0x00, while PosActFb2 at 0x60E4 uses sub
                    // 0x01. Both take the 0x800 stride.
                    return new Tuple<int, int>(0x6064 + 0x800 * nChannel, 0x00);
                }
                else if (propName == "PosActFb2")
                {
                    return new Tuple<int, int>(0x60E4 + 0x800 * nChannel, 0x01);
                }

                else if (propName == DriveManagerParaNames.InterpolatedVeloDemmandValue)
                {
                    // InterpolatedVeloDemmandValue and InterpolatedTorqueDemmandValue return the
                    // same pairs as PositionControl_Velo_FeedForward and
                    // PositionControl_Torque_FeedForward above: 0x3061 subs 0x02 and 0x03.
                    return new Tuple<int, int>(0x3061 + 0x400 * nChannel, 0x02);
                }
                else if (propName == DriveManagerParaNames.InterpolatedTorqueDemmandValue)
                {
                    return new Tuple<int, int>(0x3061 + 0x400 * nChannel, 0x03);
                }
                else if (propName == "VelocityControl_CycleTime")
                {
                    // VelocityControl_CycleTime is sub 0x03 of 0x3142. EmergencyStopJerk further
                    // down is sub 0x02 of the same index.
                    int index = 0x3142 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x03);
                }
                else if (propName == DriveManagerParaNames.CoggingCompensationFeedForward)
                {
                    // The cogging compensation entry is sub 0x0C of 0x3241. That index also holds
                    // the limited and filtered torque demand (subs 0x03, 0x04) and
                    // TorqueControl_TAct (sub 0x09).
                    int index = 0x3241 + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x0C);
                }
                else if (propName == "VelocitySet")
                {
                    return new Tuple<int, int>(0x60FF + 0x800 * nChannel, 0x00);
                }
                else if (propName == "VelocitySetAdd")
                {
                    return new Tuple<int, int>(0x60B1 + 0x800 * nChannel, 0x00);
                }
                else if (propName == "Acceleration")
                {
                    return new Tuple<int, int>(0x60C5 + 0x800 * nChannel, 0x00);
                }
                else if (propName == "Deceleration")
                {
                    return new Tuple<int, int>(0x60C6 + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.WeightCounterbalance)
                {
                    // WeightCounterbalance and FrictionFeedForward split across 0x3140 sub 0x05
                    // and 0x3141 sub 0x08. Both indexes use the 0x400 stride.
                    return new Tuple<int, int>(0x3140 + 0x400 * nChannel, 0x05);
                }
                else if (propName == DriveManagerParaNames.FrictionFeedForward)
                {
                    return new Tuple<int, int>(0x3141 + 0x400 * nChannel, 0x08);
                }

                else if (propName == "VelocityControl_Kp")
                {
                    // VelocityControl_Kp, _Tn and _Vmax occupy 0x3140 subs 0x01–0x03. Vmax's pair
                    // is the same one MaxApplicationSpeed returns higher up.
                    return new Tuple<int, int>(0x3140 + 0x400 * nChannel, 0x01);
                }
                else if (propName == "VelocityControl_Tn")
                {
                    return new Tuple<int, int>(0x3140 + 0x400 * nChannel, 0x02);
                }
                else if (propName == "VelocityControl_VeloFeedback")
                {
                    return new Tuple<int, int>(0x606C + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.VelocityControl_VeloDemmandValue)
                {
                    // The velocity and torque demand readings share 0x3141: velocity demand at
                    // 0x01, effective command at 0x02, velocity error at 0x04, torque demand at
                    // 0x06, friction feedforward at 0x08 and active gain factor at 0x0A.
                    return new Tuple<int, int>(0x3141 + 0x400 * nChannel, 0x01);
                }
                else if (propName == "VelocityControl_EffVeloCmdValue")
                {
                    return new Tuple<int, int>(0x3141 + 0x400 * nChannel, 0x02);
                }
                else if (propName == "VelocityControl_VeloError")
                {
                    return new Tuple<int, int>(0x3141 + 0x400 * nChannel, 0x04);
                }
                else if (propName == "VelocityControl_Vmax")
                {
                    return new Tuple<int, int>(0x3140 + 0x400 * nChannel, 0x03);
                }
                else if (propName == "VelocityControl_VeloStandStill")
                {
                    // The standstill velocity and standstill time are separate 0x6xxx objects
                    // (0x606F and 0x6070) at sub 0x00, so both use the 0x800 stride.
                    return new Tuple<int, int>(0x606F + 0x800 * nChannel, 0x00);
                }
                else if (propName == "VelocityControl_VeloStandStillTime")
                {
                    return new Tuple<int, int>(0x6070 + 0x800 * nChannel, 0x00);
                }

                else if (propName == "VelocityControl_ObserverDamping")
                {
                    // The four observer entries use 0x3143 subs 0x01–0x04 in the listed order:
                    // damping, bandwidth, correction factor, mode.
                    return new Tuple<int, int>(0x3143 + 0x400 * nChannel, 0x01);
                }
                else if (propName == "VelocityControl_ObserverBandwidth")
                {
                    return new Tuple<int, int>(0x3143 + 0x400 * nChannel, 0x02);
                }
                else if (propName == "VelocityControl_ObserverCorrectionFactorTorqueToAccel")
                {
                    return new Tuple<int, int>(0x3143 + 0x400 * nChannel, 0x03);
                }
                else if (propName == "VelocityControl_ObserverMode")
                {
                    return new Tuple<int, int>(0x3143 + 0x400 * nChannel, 0x04);
                }

                else if (propName == "VelocityControl_GainSchedulingConfiguration")
                {
                    // Gain scheduling occupies 0x3146. The configuration is at sub 0x01, numbered
                    // velocity points start at sub 0x02, numbered gain factors start at sub 0x07,
                    // and the validity flag is at sub 0x0C.
                    return new Tuple<int, int>(0x3146 + 0x400 * nChannel, 0x01);
                }
                else if (propName.StartsWith("VelocityControl_GainScheduling_Velocity"))
                {
                    int nVelocityIdx = 0x0;

                    int nIndex = "VelocityControl_GainScheduling_Velocity".Length;
                    // nIndex is the position just past the literal prefix. The length check covers
                    // the bare-prefix name, where reading propName[nIndex] would throw. In that
                    // case nVelocityIdx stays 0 and the result is sub 0x02.
                    if (nIndex < propName.Length)
                    {
                        // Only this single character is parsed, so point numbers are one digit.
                        // TryParse sets the out value to 0 on a non-digit, so a malformed suffix
                        // gives sub 0x02 rather than an error.
                        Int32.TryParse(propName[nIndex].ToString(), out nVelocityIdx);
                    }

                    return new Tuple<int, int>(0x3146 + 0x400 * nChannel, (0x02 + nVelocityIdx));
                }
                else if (propName.StartsWith("VelocityControl_GainScheduling_GainFactor"))
                {
                    int nGainFactorIdx = 0x0;

                    int nIndex = "VelocityControl_GainScheduling_GainFactor".Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nGainFactorIdx);
                    }

                    return new Tuple<int, int>(0x3146 + 0x400 * nChannel, (0x07 + nGainFactorIdx));
                }
                else if (propName == "VelocityControl_GainScheduling_IsDataValid")
                {
                    return new Tuple<int, int>(0x3146 + 0x400 * nChannel, 0x0C);
                }
                else if (propName == "VelocityControl_GainScheduling_ActGainFactor")
                {
                    return new Tuple<int, int>(0x3141 + 0x400 * nChannel, 0x0A);
                }
                else if (propName == "VelocitySet")
                {
                    return new Tuple<int, int>(0x60FF + 0x800 * nChannel, 0x00);
                }
                else if (propName == "VelocitySetAdd")
                {
                    return new Tuple<int, int>(0x60B1 + 0x800 * nChannel, 0x00);
                }
                else if (propName == "Acceleration")
                {
                    return new Tuple<int, int>(0x60C5 + 0x800 * nChannel, 0x00);
                }
                else if (propName == "Deceleration")
                {
                    return new Tuple<int, int>(0x60C6 + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.CurrentControl_EffCurrent)
                {
                    // The current readings share 0x3242: effective current at sub 0x01 and
                    // torque-generating current at sub 0x03.
                    var lIndex = 0x3242 + 0x400 * nChannel;
                    return new Tuple<int, int>(lIndex, 0x01);
                }
                else if (propName == DriveManagerParaNames.CurrentControl_ActualTorqueGeneratingCurrent)
                {
                    var lIndex = 0x3242 + 0x400 * nChannel;
                    return new Tuple<int, int>(lIndex, 0x03);
                }
                else if (propName == DriveManagerParaNames.TorqueControl_LimitedTorqueDemandValue)
                {
                    return new Tuple<int, int>(0x3241 + 0x400 * nChannel, 0x03);
                }
                else if (propName == DriveManagerParaNames.TorqueControll_FilteredTorqueDemandValue)
                {
                    return new Tuple<int, int>(0x3241 + 0x400 * nChannel, 0x04);
                }
                else if (propName == "TorqueControl_Kp")
                {
                    // The torque controller gains sit at 0x3240: Kp at sub 0x01 and Tn at sub
                    // 0x02.
                    return new Tuple<int, int>(0x3240 + 0x400 * nChannel, 0x01);
                }
                else if (propName == "TorqueControl_Tn")
                {
                    return new Tuple<int, int>(0x3240 + 0x400 * nChannel, 0x02);
                }
                else if (propName == "TorqueControl_TAct")
                {
                    return new Tuple<int, int>(0x3241 + 0x400 * nChannel, 0x09);
                }
                else if (propName == DriveManagerParaNames.TorqueControl_TMaxPlus)
                {
                    // The torque limits are 0x6xxx objects at sub 0x00 with the 0x800 stride:
                    // TMaxPlus at 0x60E0, TMaxMinus at 0x60E1 and TMax at 0x6072.
                    return new Tuple<int, int>(0x60E0 + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.TorqueControl_TMaxMinus)
                {
                    return new Tuple<int, int>(0x60E1 + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.TorqueControl_TMax)
                {
                    return new Tuple<int, int>(0x6072 + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.TorqueControl_TorqueDemmandValue)
                {
                    return new Tuple<int, int>(0x3141 + 0x400 * nChannel, 0x06);
                }
                else if (propName == DriveManagerParaNames.TorqueSetAdd)
                {
                    // TorqueSetAdd (0x60B2) and TorqueSet (0x6071) are likewise sub 0x00 entries
                    // with the 0x800 stride. With nChannel = 1 they give 0x68B2 and 0x6871.
                    return new Tuple<int, int>(0x60B2 + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.TorqueSet)
                {
                    return new Tuple<int, int>(0x6071 + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningModeSM)
                {
                    // FieldWeakeningModeSM and FieldWeakeningModeASM both return 0x32D1 sub 0x01,
                    // so the two names select the same entry. The other current-control names use
                    // subs 0x02–0x04 of that index.
                    return new Tuple<int, int>(0x32D1 + 0x400 * nChannel, 0x01);
                }
                else if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningModeASM)
                {
                    return new Tuple<int, int>(0x32D1 + 0x400 * nChannel, 0x01);
                }
                else if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent)
                {
                    return new Tuple<int, int>(0x32D1 + 0x400 * nChannel, 0x02);
                }
                else if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage)
                {
                    return new Tuple<int, int>(0x32D1 + 0x400 * nChannel, 0x03);
                }
                else if (propName == DriveManagerParaNames.CurrentControl_IntegralAction)
                {
                    return new Tuple<int, int>(0x32D1 + 0x400 * nChannel, 0x04);
                }

                else if (propName == DriveManagerParaNames.AutotuningTorqueOffsetRemote)
                {
                    // The autotuning torque offset is sub 0x03 of 0x3244 with the 0x400 stride.
                    return new Tuple<int, int>(0x3244 + nChannel * 0x400, 0x03);
                }

                #region Filter index and subindex
                else if (System.Text.RegularExpressions.Regex.IsMatch(propName, DriveManagerParaNames.Filter_n + "[0-9]"))
                {
                    int nIndex = 0;
                    // The digit is read at the position right after Filter_n. If that position is
                    // past the end, or the character does not parse, nIndex stays 0.
                    if (DriveManagerParaNames.Filter_n.Length < propName.Length)
                    {
                        Int32.TryParse(propName[DriveManagerParaNames.Filter_n.Length].ToString(), out nIndex);
                    }

                    // This returns sub 0x00 of the filter block. For example, Filter_n followed by
                    // 2 with nChannel 1 gives 0x3163 + 0x40 + 0x400 = 0x35A3, sub 0x00.
                    return new Tuple<int, int>(0x3163 + 0x20 * nIndex + 0x400 * nChannel, 0x00);
                }
                else if (propName.StartsWith(DriveManagerParaNames.Filter_Type_n))
                {
                    int nFilterIdx = 0x0;

                    int nIndex = DriveManagerParaNames.Filter_Type_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nFilterIdx);
                    }

                    // Filter_Type_n followed by 1 on channel 0 gives 0x3163 + 0x20 = 0x3183, sub
                    // 0x05.
                    return new Tuple<int, int>(0x3163 + 0x20 * nFilterIdx + 0x400 * nChannel, 0x05);
                }
                else if (propName.StartsWith(DriveManagerParaNames.Filter_LowPassFrequency_n))
                {
                    int nFilterIdx = 0x0;

                    int nIndex = DriveManagerParaNames.Filter_LowPassFrequency_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nFilterIdx);
                    }

                    return new Tuple<int, int>(0x3163 + 0x20 * nFilterIdx + 0x400 * nChannel, 0x01);
                }
                else if (propName.StartsWith(DriveManagerParaNames.Filter_LowPassDamping_n))
                {
                    int nFilterIdx = 0x0;

                    int nIndex = DriveManagerParaNames.Filter_LowPassDamping_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nFilterIdx);
                    }

                    return new Tuple<int, int>(0x3163 + 0x20 * nFilterIdx + 0x400 * nChannel, 0x02);

                }
                else if (propName.StartsWith(DriveManagerParaNames.Filter_HighPassFrequency_n))
                {
                    int nFilterIdx = 0x0;

                    int nIndex = DriveManagerParaNames.Filter_HighPassFrequency_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nFilterIdx);
                    }

                    return new Tuple<int, int>(0x3163 + 0x20 * nFilterIdx + 0x400 * nChannel, 0x03);
                }
                else if (propName.StartsWith(DriveManagerParaNames.Filter_HighPassDamping_n))
                {
                    int nFilterIdx = 0x0;

                    int nIndex = DriveManagerParaNames.Filter_HighPassDamping_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nFilterIdx);
                    }

                    return new Tuple<int, int>(0x3163 + 0x20 * nFilterIdx + 0x400 * nChannel, 0x04);
                }
                #endregion

                #region attachment of employing
                else if (propName == DriveManagerParaNames.ProbeUnit_CtrlWord)
                {
                    // The probe control and status words are 0x6xxx objects at sub 0x00 and take
                    // no probe number, only the 0x800 channel stride.
                    return new Tuple<int, int>(0x60B8 + nChannel * 0x800, 0x00);
                }
                else if (propName == DriveManagerParaNames.ProbeUnit_StatusWord)
                {
                    return new Tuple<int, int>(0x60B9 + nChannel * 0x800, 0x00);
                }
                else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_Source_n))
                {
                    // The probe source uses one index with the probe number in the subindex: probe
                    // 0 gives sub 1 and probe 1 gives sub 2, both at 0x60D0 + 0x800 * nChannel.
                    int nProbeIdx = 0x0;

                    int nIndex = DriveManagerParaNames.ProbeUnit_Source_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nProbeIdx);
                    }

                    return new Tuple<int, int>(0x60D0 + nChannel * 0x800, (1 + nProbeIdx));
                }
                else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n))
                {
                    int nProbeIdx = 0x0;

                    int nIndex = DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nProbeIdx);
                    }

                    // Edge values interleave two indexes per probe: positive is 0x60BA + 2 * probe
                    // and negative is 0x60BB + 2 * probe. Probe 1 on channel 0 therefore gives
                    // 0x60BC here and 0x60BD in the next branch.
                    return new Tuple<int, int>(0x60BA + (nProbeIdx * 2) + nChannel * 0x800, 0x00);
                }
                else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n))
                {
                    int nProbeIdx = 0x0;

                    int nIndex = DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nProbeIdx);
                    }

                    return new Tuple<int, int>(0x60BB + (nProbeIdx * 2) + nChannel * 0x800, 0x00);
                }
                else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_PositiveEdge_TimeStamp_n))
                {
                    int nProbeIdx = 0x0;

                    int nIndex = DriveManagerParaNames.ProbeUnit_PositiveEdge_TimeStamp_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nProbeIdx);
                    }

                    // Timestamps follow the same interleaving from 0x60D1 (positive) and 0x60D2
                    // (negative). Probe 1 gives 0x60D3 and 0x60D4.
                    return new Tuple<int, int>(0x60D1 + (nProbeIdx * 2) + nChannel * 0x800, 0x00);
                }
                else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_NegativeEdge_TimeStamp_n))
                {
                    int nProbeIdx = 0x0;

                    int nIndex = DriveManagerParaNames.ProbeUnit_NegativeEdge_TimeStamp_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nProbeIdx);
                    }

                    return new Tuple<int, int>(0x60D2 + (nProbeIdx * 2) + nChannel * 0x800, 0x00);
                }
                else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_PositiveEdge_Counter_n))
                {
                    int nProbeIdx = 0x0;

                    int nIndex = DriveManagerParaNames.ProbeUnit_PositiveEdge_Counter_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nProbeIdx);
                    }

                    // Counters interleave from 0x60D5 (positive) and 0x60D6 (negative). Probe 1
                    // gives 0x60D7 and 0x60D8, all at sub 0x00.
                    return new Tuple<int, int>(0x60D5 + (nProbeIdx * 2) + nChannel * 0x800, 0x00);
                }
                else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_NegativeEdge_Counter_n))
                {
                    int nProbeIdx = 0x0;

                    int nIndex = DriveManagerParaNames.ProbeUnit_NegativeEdge_Counter_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nProbeIdx);
                    }

                    return new Tuple<int, int>(0x60D6 + (nProbeIdx * 2) + nChannel * 0x800, 0x00);
                }
                else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_ValueSource_n) && (propName.Length == DriveManagerParaNames.ProbeUnit_ValueSource_n.Length + 1))
                {
                    int nProbeIdx = 0x0;

                    int nIndex = DriveManagerParaNames.ProbeUnit_ValueSource_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nProbeIdx);
                    }

                    // The subindexes are written in decimal on index 0x3000. Suffix 0 gives 18 and
                    // any other digit gives 19. A non-digit suffix parses to 0 and also yields 18.
                    return new Tuple<int, int>(0x3000 + 0x400 * nChannel, ((nProbeIdx == 0) ? 18 : 19));
                }
                #endregion

                #region index and subindex for error handling & hardware enable & limit switch
                else if (propName == DriveManagerParaNames.HardwareEnable_Configuration)
                {
                    // The hardware-enable configuration, input number and disable reaction use
                    // 0x3009 subs 0x01–0x03 with the 0x400 stride.
                    return new Tuple<int, int>(0x3009 + nChannel * 0x400, 0x01);
                }
                else if (propName == DriveManagerParaNames.HardwareEnable_InputNumber)
                {
                    return new Tuple<int, int>(0x3009 + nChannel * 0x400, 0x02);
                }
                else if (propName == DriveManagerParaNames.HardwareEnable_DisableReaction)
                {
                    return new Tuple<int, int>(0x3009 + nChannel * 0x400, 0x03);
                }
                else if (propName.StartsWith(DriveManagerParaNames.LimitSwitch_Configuration_n))
                {
                    // Here the limit switch number is added to the index itself, not to the
                    // subindex. LimitSwitch_Configuration_n followed by 1 on nChannel 1 gives
                    // 0x3002 + 0x400 + 1 = 0x3403, sub 0x01.
                    int nIndex = 0x0;

                    int nValueIdx = DriveManagerParaNames.LimitSwitch_Configuration_n.Length;
                    if (nValueIdx < propName.Length)
                    {
                        Int32.TryParse(propName[nValueIdx].ToString(), out nIndex);
                    }

                    return new Tuple<int, int>(0x3002 + nChannel * 0x400 + nIndex, 0x01);
                }
                else if (propName.StartsWith(DriveManagerParaNames.LimitSwitch_InputNumber_n))
                {
                    int nIndex = 0x0;

                    int nValueIdx = DriveManagerParaNames.LimitSwitch_InputNumber_n.Length;
                    if (nValueIdx < propName.Length)
                    {
                        Int32.TryParse(propName[nValueIdx].ToString(), out nIndex);
                    }

                    // The input number is sub 0x02 of the same switch-dependent index, so switch 0
                    // on channel 0 gives 0x3002 sub 0x02.
                    return new Tuple<int, int>(0x3002 + nChannel * 0x400 + nIndex, 0x02);
                }
                else if (propName == DriveManagerParaNames.ErrorReaction)
                {
                    // The error reaction is an 0x6xxx object with the 0x800 stride. Its delay time
                    // below is sub 0x01 of 0x3004, an index that
                    // PositionOffset_IgnoreOncePositionOffsetControl also uses at sub 0x04.
                    return new Tuple<int, int>(0x605E + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.ErrorReactionDelayTime)
                {
                    return new Tuple<int, int>(0x3004 + nChannel * 0x400, 0x01);
                }
                else if (propName == DriveManagerParaNames.EmergencyStopDeceleration)
                {
                    // The emergency stop deceleration is 0x6085 with the 0x800 stride. The
                    // emergency stop jerk is sub 0x02 of 0x3142, next to VelocityControl_CycleTime
                    // at sub 0x03.
                    return new Tuple<int, int>(0x6085 + 0x800 * nChannel, 0x00);
                }
                else if (propName == DriveManagerParaNames.EmergencyStopJerk)
                {
                    return new Tuple<int, int>(0x3142 + nChannel * 0x400, 0x02);
                }
                #endregion

                #region index and subindex for modulo

                else if (propName == DriveManagerParaNames.Modulo_MinPositionRange)
                {
                    // The modulo range minimum and maximum are subs 0x01 and 0x02 of the single
                    // 0x607B object.
                    return new Tuple<int, int>(0x607B + 0x800 * nChannel, 0x01);
                }
                else if (propName == DriveManagerParaNames.Modulo_MaxPositionRange)
                {
                    return new Tuple<int, int>(0x607B + 0x800 * nChannel, 0x02);
                }
                else if (propName == DriveManagerParaNames.GearRatioMotorSide)
                {
                    // These two names return the same pairs as AxisMain_DrvGearRatioFb1_Rm and _Rg
                    // above (0x6091 subs 0x01 and 0x02).
                    return new Tuple<int, int>(0x6091 + 0x800 * nChannel, 0x01);
                }
                else if (propName == DriveManagerParaNames.GearRatioLoadSide)
                {
                    return new Tuple<int, int>(0x6091 + 0x800 * nChannel, 0x02);
                }

                else if (propName == DriveManagerParaNames.Modulo_DataStorage)
                {
                    return new Tuple<int, int>(0x3000 + 0x400 * nChannel, 0x08);
                }
                #endregion

                #region index and subindex for the functionality of "Position offset compensation"

                else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_Value_Online_n))
                {
                    // Position offset values sit at 0x3007 with two numbered slots. Slot 0 gives
                    // sub 0x01 and slot 1 gives sub 0x03. Any other digit matches neither inner
                    // case and ends at the final null return.
                    int nValueIdx = 0x0;

                    int nIndex = DriveManagerParaNames.PositionOffset_Value_Online_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nValueIdx);
                    }

                    if (nValueIdx == 0)
                    {
                        return new Tuple<int, int>(0x3007 + 0x400 * nChannel, 0x01);
                    }
                    else if (nValueIdx == 1)
                    {
                        return new Tuple<int, int>(0x3007 + 0x400 * nChannel, 0x03);
                    }
                }
                else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_NewStorage_n) || propName.StartsWith(DriveManagerParaNames.PositionOffset_Storage_Online_n))
                {
                    // The NewStorage and Storage_Online names resolve to the same pairs: slot 0
                    // gives sub 0x02 and slot 1 gives sub 0x04 of 0x3007. Any other slot number
                    // falls through to null.
                    int nvValueIdx = 0x0;

                    int nIndex = DriveManagerParaNames.PositionOffset_Value_Online_n.Length;
                    if (nIndex < propName.Length)
                    {
                        Int32.TryParse(propName[nIndex].ToString(), out nvValueIdx);
                    }

                    var lIndex = 0x3007 + 0x400 * nChannel;
                    if (nvValueIdx == 0)
                    {
                        return new Tuple<int, int>(lIndex, 0x02);
                    }
                    else if (nvValueIdx == 1)
                    {
                        return new Tuple<int, int>(lIndex, 0x04);
                    }
                }
                else if (propName == DriveManagerParaNames.PositionOffset_IgnoreOncePositionOffsetControl)
                {
                    // The ignore-once flag is sub 0x04 of 0x3004, the index that also holds
                    // ErrorReactionDelayTime at sub 0x01.
                    var lIndex = 0x3004 + nChannel * 0x400;
                    return new Tuple<int, int>(lIndex, 0x04);
                }
                #endregion

                #region index and subindex for V/f

                else if (propName == DriveManagerParaNames.VfControl_BoostVoltage)
                {
                    // The V/f boost voltage has its own index, 0x32C3. The nominal frequency and
                    // voltage below reuse the motor index 0x32C0 at subs 0x12 and 0x04.
                    var lIndex = 0x32C3 + nChannel * 0x400;
                    return new Tuple<int, int>(lIndex, 0x01);
                }
                else if (propName == DriveManagerParaNames.VfControl_NominalFrequency)
                {
                    return new Tuple<int, int>(0x32C0 + nChannel * 0x400, 0x12);
                }
                else if (propName == DriveManagerParaNames.VfControl_NominalVoltage)
                {
                    var lIndex = 0x32C0 + nChannel * 0x400;
                    return new Tuple<int, int>(lIndex, 0x04);
                }
                #endregion

                #region index and subindex for ASM
                else if (propName == DriveManagerParaNames.DCbreak_ASM_AvailiableFor)
                {
                    // The three DC braking entries use 0x32C9 subs 0x01–0x03 with the 0x400
                    // stride.
                    return new Tuple<int, int>(0x32C9 + nChannel * 0x400, 0x01);
                }
                else if (propName == DriveManagerParaNames.DCbreak_ASM_CommandMode)
                {
                    return new Tuple<int, int>(0x32C9 + nChannel * 0x400, 0x02);
                }
                else if (propName == DriveManagerParaNames.DCbreak_ASM_CurrentLevel)
                {
                    return new Tuple<int, int>(0x32C9 + nChannel * 0x400, 0x03);
                }
                else if (propName == DriveManagerParaNames.ASM_EnableSlipCompensation)
                {
                    // Both slip-compensation names return null, the same result as a name that
                    // matches nothing.
                    return null;

                }
                else if (propName == DriveManagerParaNames.ASM_SlipCompensationFactor)
                {
                    return null;
                }
                else if (propName == DriveManagerParaNames.ASM_EnableAccelerationControl)
                {
                    // Acceleration control uses 0x32C4: enable at 0x01, torque limit at 0x02, Kp
                    // at 0x03 and Tn at 0x04. Stall protection below repeats this subindex layout
                    // at 0x32C5.
                    return new Tuple<int, int>(0x32C4 + nChannel * 0x400, 0x01);
                }
                else if (propName == DriveManagerParaNames.ASM_AccelerationControl_Kp)
                {
                    return new Tuple<int, int>(0x32C4 + nChannel * 0x400, 0x03);
                }
                else if (propName == DriveManagerParaNames.ASM_AccelerationControl_Tn)
                {
                    return new Tuple<int, int>(0x32C4 + nChannel * 0x400, 0x04);
                }
                else if (propName == DriveManagerParaNames.ASM_AccelerationControl_TorqueLimit)
                {
                    return new Tuple<int, int>(0x32C4 + nChannel * 0x400, 0x02);
                }
                else if (propName == DriveManagerParaNames.ASM_EnableStallProtectionControl)
                {
                    return new Tuple<int, int>(0x32C5 + nChannel * 0x400, 0x01);
                }
                else if (propName == DriveManagerParaNames.ASM_StallProtectionControl_Kp)
                {
                    return new Tuple<int, int>(0x32C5 + nChannel * 0x400, 0x03);
                }
                else if (propName == DriveManagerParaNames.ASM_StallProtectionControl_Tn)
                {
                    return new Tuple<int, int>(0x32C5 + nChannel * 0x400, 0x04);
                }
                else if (propName == DriveManagerParaNames.ASM_StallProtectionControl_TorqueLimit)
                {
                    return new Tuple<int, int>(0x32C5 + nChannel * 0x400, 0x02);
                }
                #endregion

                else if (propName == "Feedback1_ElectronicNameplateConnector")
                {
                    // The feedback 1 entries use 0x32EF and feedback 2 uses 0x330F, a block 0x20
                    // higher. ReferenceThresholdVoltage is sub 0x0F in both.
                    int index = 0x32EF + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x01);
                }
                else if (propName == "Feedback1_ReferenceThresholdVoltage")
                {
                    int index = 0x32EF + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x0F);
                }
                else if (propName == "Feedback2_ReferenceThresholdVoltage")
                {
                    int index = 0x330F + 0x400 * nChannel;
                    return new Tuple<int, int>(index, 0x0F);
                }

                else if (propName == DriveManagerParaNames.AdvancedTuningCommand)
                {
                    // This entry takes its base from INDEX_Advancedtuning, adds the 0x400 channel
                    // stride and uses sub 0x00.
                    var lIndex = INDEX_Advancedtuning + nChannel * 0x400;
                    return new Tuple<int, int>(lIndex, 0x00);
                }
            }
            else
            {
                // This is reached for any drvTree that is not a DMInverterChannelType, including
                // null, or for any protocol other than CoE_DS402, once the earlier blocks have
                // found no match.
                return null;
            }
            // This is reached only when the channel block is entered but no branch returns, for
            // example an unlisted name or a position offset slot other than 0 or 1.
            return null;
        }
    }
}
