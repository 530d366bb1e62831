/*
 * Carries settings from a DM1 XML configuration into DM2 drive objects: the infeed's external
 * brake resistor and, for each channel block, the motor, brake, load and feedbacks.
 * CanInitDM2BlockConfigWitDM1 runs first to find the tool element. Its ref result is then passed
 * to TryInitDM2InfeedWitDM1 and TryInitDM2BlockConfigWitDM1, which pick the AxisSetting whose
 * Channel attribute equals the channel id. Values come from that setting's Property name/value
 * pairs, its Parametersets and the shared InitCmds list. They are matched against the motor,
 * feedback and brake-resistor pools, with hand-built types as a fallback, or for the motor and
 * commutation feedback a read from the device through DriveLogic. Each conversion stores a
 * DataMigrationError whose flags record what could not be found, and the entry points swallow
 * exceptions, so a failure can leave a target partly filled.
 */
namespace CalreTra.TcDriveManagerLib
{
    using Privalix.TcDriveCommon;
    using Privalix.TcDriveCommon.Unit;
    using CalreTra.TcBaseData;
    using CalreTra.TcDriveBase;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Globalization;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::System.Xml.Linq;

    /// <summary>
    /// Has no fields and only static members, so calls share nothing except the singleton pools and
    /// the objects passed in.
    /// </summary>
    internal class DMConfig1To2Converter
    {
        /// <summary>
        /// Returns true only when xmlStr parses, the root is named Xml, the root has no TcDMDrive
        /// child, and an AX5XXXDriveTool or EL72xxDriveTool child exists. That child is written to
        /// dm1ConfigEle, and AX5XXXDriveTool wins when both exist. A root with a TcDMDrive child
        /// returns false and leaves dm1ConfigEle as passed.
        /// </summary>
        internal static bool CanInitDM2BlockConfigWitDM1(string xmlStr, ref XElement dm1ConfigEle)
        {
            // Null or empty input returns false before any parsing and leaves dm1ConfigEle
            // untouched.
            if (string.IsNullOrEmpty(xmlStr))
            {
                return false;
            }

            try
            {
                // Malformed XML throws here, and the empty catch below turns that into a false
                // result.
                var xDoc = XDocument.Parse(xmlStr);
                if (xDoc.Root.Name == "Xml" && xDoc.Root.Element("TcDMDrive") == null)
                {
                    dm1ConfigEle = xDoc.Root.Element("AX5XXXDriveTool");
                    if (dm1ConfigEle != null)
                    {
                        return true;
                    }

                    // Reached only after the AX5XXXDriveTool lookup has already set dm1ConfigEle
                    // to null, so a root with neither element leaves the ref argument null.
                    dm1ConfigEle = xDoc.Root.Element("EL72xxDriveTool");
                    if (dm1ConfigEle != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Sets dmDrive's external brake resistor from the BrakeResistorType property of the
        /// AxisSetting whose Channel equals nChn, and records lookup gaps in
        /// dmDrive.DM1MigrationError. Nothing changes when dmDrive or dm1ConfigEle is null or
        /// protocolType is Unknown.
        /// </summary>
        internal static void TryInitDM2InfeedWitDM1(int nChn, TcDMDrive dmDrive, XElement dm1ConfigEle, EcProtocolType protocolType)
        {
            if (dmDrive == null)
            {
                return;
            }

            try
            {
                if (dm1ConfigEle != null && protocolType != EcProtocolType.Unknown)
                {
                    // Collects the flags for this infeed. It is assigned to the drive only after
                    // all branches have run, so an exception leaves the drive's previous error
                    // object in place.
                    var migrationErr = new DataMigrationError();
                    var axisSettingsXEle = dm1ConfigEle.Element("AxisSettings");
                    if (axisSettingsXEle != null)
                    {
                        var axisSettingXEles = axisSettingsXEle.Elements("AxisSetting");
                        if (axisSettingXEles != null)
                        {
                            // Channel attributes are compared as integers. A missing or
                            // non-numeric Channel on a setting scanned before the match throws,
                            // and the outer catch absorbs it without storing an error object.
                            var axisSetting = axisSettingXEles.FirstOrDefault((a) => (int.Parse(a.Attribute("Channel").Value) == nChn));
                            if (axisSetting != null)
                            {
                                var propertyXEles = axisSetting.Elements("Property");
                                // An empty or absent BrakeResistorType leaves the resistor unset
                                // and sets no error flag.
                                var strBrakeResistorOrderCode = GetDM1ConfigPropertyValue(propertyXEles, "BrakeResistorType");
                                if (!string.IsNullOrEmpty(strBrakeResistorOrderCode))
                                {
                                    // Finds the data sheet holding an entry with exactly this
                                    // order code. The next line pulls that same entry, so a
                                    // non-null sheet implies a non-null resistance.
                                    var brakeResistanceDataSheet = BrakeResistancePool.Instance.DataSheetList.FirstOrDefault(d => (d.BrakeResistances.FirstOrDefault(b => b.OrderCode == strBrakeResistorOrderCode) != null));
                                    var brakeResistance = brakeResistanceDataSheet?.BrakeResistances.FirstOrDefault(b => b.OrderCode == strBrakeResistorOrderCode);
                                    if (brakeResistanceDataSheet != null)
                                    {                                      
                                        if (brakeResistance != null)
                                        {
                                            // A new wrapper replaces whatever resistor the drive
                                            // already had.
                                            var extBrakeRes = new ExternalBrakeResistorType
                                            {
                                                DatabaseType = brakeResistance,
                                            };

                                            dmDrive.ExternalBrakeResistor = extBrakeRes;
                                        }
                                    }
                                    else
                                    {
                                        // Set when no sheet in BrakeResistancePool lists the
                                        // configured order code.
                                        migrationErr.ConfiguredBrakeResistorCannotBeFoundInDatabase = true;
                                    }                                    
                                }
                            }
                            else
                            {
                                migrationErr.NoChannelConfigFound = true;
                            }
                        }
                        else
                        {
                            migrationErr.NoInverterConfigFound = true;
                        }
                    }
                    else
                    {
                        migrationErr.NoInverterConfigFound = true;
                    }

                    dmDrive.DM1MigrationError = migrationErr;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Entry point for one block of a channel. It pulls the AxisSetting and InitCmd sequences
        /// and hands them to TryInitDM2BlockConfigWithDM1AxisSettings. Any exception thrown there,
        /// including number-parse failures deep in the motor conversion, is swallowed here. The
        /// block then keeps whatever was set before the throw and gets no new error object.
        /// </summary>
        internal static void TryInitDM2BlockConfigWitDM1(DriveLogic driveLogic, DMInverterChannelType dmChannel, int nBlock, XElement dm1ConfigEle, EcProtocolType protocolType, TreeItem ncTreeItem)
        {
            if (dmChannel == null)
            {
                return;
            }

            try
            {
                // With no tool element or an Unknown protocol, nothing is converted and no
                // migration error is stored.
                if (dm1ConfigEle != null && protocolType != EcProtocolType.Unknown)
                {
                    var axisSettingsXEle = dm1ConfigEle.Element("AxisSettings");
                    // A missing AxisSettings or InitCmds container is passed on as null, not as an
                    // empty sequence. The callee treats a null AxisSetting sequence as
                    // NoInverterConfigFound.
                    IEnumerable<XElement> axisSettingXEles = (axisSettingsXEle != null) ? axisSettingsXEle.Elements("AxisSetting") : null;

                    var initCmdsXEle = dm1ConfigEle.Element("InitCmds");
                    IEnumerable<XElement> initCmdXEles = (initCmdsXEle != null) ? initCmdsXEle.Elements("InitCmd") : null;

                    TryInitDM2BlockConfigWithDM1AxisSettings(driveLogic, dmChannel, nBlock, axisSettingXEles, initCmdXEles, protocolType, ncTreeItem);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the text of the Value child of the first Property whose Name child equals
        /// propName. It returns null for a null or empty sequence, for no match, or for any
        /// exception while reading, so callers treat a missing property and an unreadable one
        /// alike.
        /// </summary>
        private static string GetDM1ConfigPropertyValue(IEnumerable<XElement> propertyXEles, string propName)
        {
            try
            {
                if (propertyXEles != null && propertyXEles.Count() > 0)
                {
                    var propertyXEle = propertyXEles.FirstOrDefault((p) => { return p.Element("Name").Value == propName; });
                    if (propertyXEle != null)
                    {
                        return propertyXEle.Element("Value").Value;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Fills one DMInverterChannelTypeBlock from the channel's AxisSetting in a fixed order:
        /// motor, brake and load, then commutation feedback, second feedback and the migration
        /// flags. The motor comes from stored parameters or, failing that, from the device. Parts
        /// already on the block (Motor, Brake, Load, a feedback with the same use) are not
        /// replaced, so repeated calls only fill gaps. protocalType decides which InitCmd entries
        /// become motor init commands.
        /// </summary>
        private static void TryInitDM2BlockConfigWithDM1AxisSettings(DriveLogic driveLogic, DMInverterChannelType dMInverterChannel, int nBlock, IEnumerable<XElement> axisSettingXEles, IEnumerable<XElement> initCmdXEles, EcProtocolType protocalType, TreeItem ncTreeItem)
        {
            // nBlock selects the block by list position. An index past the end gives null, which
            // leads to NoInverterConfigFound.
            DMInverterChannelTypeBlock block = (dMInverterChannel?.Block.Count > nBlock) ? dMInverterChannel?.Block?[nBlock] : null;
            // The channel's ChnId, or 0 for a null channel, is compared with each AxisSetting's
            // Channel attribute and each SoE command's DriveNo.
            int nChn = dMInverterChannel?.ChnId ?? 0;             
            // Flags gathered here are stored on the block at the end. Some are set and later
            // cleared, for example when the device read supplies the motor.
            var migrationErr = new DataMigrationError();
            if (block != null && axisSettingXEles != null)
            {
                // Matches by integer Channel attribute. A parse failure throws out to the entry
                // point's catch.
                var axisSetting = axisSettingXEles.FirstOrDefault((a)=>(int.Parse(a.Attribute("Channel").Value) == nChn));
                if (axisSetting != null)
                {
                    var propertyXEles = axisSetting.Elements("Property");
                    // MotorType holds the order code. Each of these strings is null when its
                    // property is absent.
                    var strMotorOrderCode = GetDM1ConfigPropertyValue(propertyXEles, "MotorType");
                    var strMotorType = GetDM1ConfigPropertyValue(propertyXEles, "ConfiguedMotorType");
                    var strMotorDataSchema = GetDM1ConfigPropertyValue(propertyXEles, "MotorDataSchema");
                    var strMotorDataVersion = GetDM1ConfigPropertyValue(propertyXEles, "MotorDataVersion");
                    var strFeedback1Type = GetDM1ConfigPropertyValue(propertyXEles, "Feedback1Type");
                    var strFeedback2Type = GetDM1ConfigPropertyValue(propertyXEles, "Feedback2Type");
                    var strASMControlMode = GetDM1ConfigPropertyValue(propertyXEles, "ASMControlMode");
                    DSMotorType motorDSType = null;
                    // Without a motor order code, no motor, brake or load is built and the block
                    // is flagged NoMotorConfigFound. Feedback handling below still runs.
                    if (!string.IsNullOrEmpty(strMotorOrderCode))
                    {
                        List<DSParameterType> motorDSParameters = null;
                        var parameterSetXEle = axisSetting.Element("Parametersets");
                        if (parameterSetXEle != null)
                        {
                            var parameterXEles = parameterSetXEle.Elements("Parameter");
                            if (parameterXEles != null && parameterXEles.Count() > 0)
                            {
                                // With the AxisInfo schema, the parameters are raw SoE entries
                                // that must be mapped onto data-sheet names. Any other schema
                                // stores data-sheet parameters directly.
                                if (strMotorDataSchema == "AxisInfo")
                                {
                                    // Elements on a sequence gathers the SoE children of every
                                    // Parameter element together.
                                    var soeXEles = parameterXEles.Elements("SoE");
                                    if (soeXEles != null && soeXEles.Count() > 0)
                                    {
                                        var soeParams = new List<SoEParameter>();
                                        foreach (var soeXEle in soeXEles)
                                        {
                                            var soeParam = new SoEParameter();
                                            soeParam.ReadXml(soeXEle);
                                            soeParams.Add(soeParam);
                                        }

                                        // block.Id, not nBlock, is passed as the block number used
                                        // to build IDN strings such as P-{n}-0050.
                                        motorDSParameters = ConvertSoEParameterListToDSParameterlist(nChn, block.Id, soeParams);
                                    }
                                }
                                else
                                {
                                    // Entries that BaseTypeSerializer cannot read are dropped
                                    // without a flag.
                                    motorDSParameters = new List<DSParameterType>();
                                    foreach (var par in parameterXEles)
                                    {
                                        var dsParam = new DSParameterType();
                                        if (BaseTypeSerializer.ReadXml(dsParam, par))
                                        {                                            
                                            if (dsParam.Data != null)
                                            {
                                                // Numeric scalar values are normalised to real64
                                                // with a zero unit prefix. Text values keep their
                                                // type.
                                                if (dsParam.Data.type != DataTypeType.visibleString)
                                                {
                                                    dsParam.Data.type = DataTypeType.real64;
                                                    dsParam.Data.unitPrefix = default(int);
                                                }
                                            }
                                            else if (dsParam.DataTable != null)
                                            {
                                                // Table entries get the same normalisation through
                                                // the table-specific members visibleString1 and
                                                // real641.
                                                foreach (var dttype in dsParam.DataTable)
                                                {
                                                    if (dttype.type != DataTypeType.visibleString1)
                                                    {
                                                        dttype.type = DataTypeType.real641;
                                                        dttype.unitPrefix = default(int);
                                                    }
                                                }
                                            }

                                            // Runs after the normalisation, on the parameter
                                            // exactly as it will be stored.
                                            TcDriveBase.Models.SynchronAcMotorModel.EnsureDSParameterTypeUnit(dsParam);
                                            motorDSParameters.Add(dsParam);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Set both when the Parameter list is empty and when Parametersets
                                // is missing. A later successful device read clears it again.
                                migrationErr.NoMotorParametersFound = true;
                            }
                        }
                        else
                        {
                            migrationErr.NoMotorParametersFound = true;
                        }

                        // These stay null unless InitCmds exists and the protocol is CoE_DS402,
                        // CoE_MDP742 or SoE. When created they may still be empty.
                        List<EthernCATSlaveMailboxCoEInitCmd> coeInitCmds = null;
                        List<EthernCATSlaveMailboxSoEInitCmd> soeInitCmds = null;
                        if (initCmdXEles != null)
                        {
                            // CoE commands carry no drive number, so every command with a positive
                            // MotorDataLevel is kept regardless of channel.
                            if (protocalType == EcProtocolType.CoE_DS402 || protocalType == EcProtocolType.CoE_MDP742)
                            {
                                coeInitCmds = new List<EthernCATSlaveMailboxCoEInitCmd>();
                                foreach (var initCmdEle in initCmdXEles)
                                {
                                    var motorDataLevelAttr = initCmdEle.Attribute("MotorDataLevel");
                                    if (motorDataLevelAttr != null)
                                    {
                                        int nmotorDataLevelAttr = 0;
                                        // A MotorDataLevel that is missing, non-numeric, or 0 or
                                        // below skips the command. For example MotorDataLevel="2"
                                        // is kept and "0" is not.
                                        if (int.TryParse(motorDataLevelAttr.Value, out nmotorDataLevelAttr) && nmotorDataLevelAttr > 0)
                                        {
                                            var initCmd = GetCoEInitCmd(initCmdEle);
                                            coeInitCmds.Add(initCmd);
                                        }
                                    }
                                }
                            }
                            else if (protocalType == EcProtocolType.SoE)
                            {
                                soeInitCmds = new List<EthernCATSlaveMailboxSoEInitCmd>();
                                foreach (var initCmdEle in initCmdXEles)
                                {
                                    var motorDataLevelAttr = initCmdEle.Attribute("MotorDataLevel");
                                    if (motorDataLevelAttr != null)
                                    {
                                        int nmotorDataLevelAttr = 0;
                                        if (int.TryParse(motorDataLevelAttr.Value, out nmotorDataLevelAttr) && nmotorDataLevelAttr > 0)
                                        {
                                            var initCmd = GetSoEInitCmd(initCmdEle);
                                            // SoE commands are also limited to those whose DriveNo
                                            // equals the channel id, which splits the one InitCmds
                                            // list per channel.
                                            if (initCmd.DriveNo == nChn)
                                            {
                                                soeInitCmds.Add(initCmd);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Becomes IsManualInput. It is true when the motor type had to be built by
                        // hand because the order code has no exact entry in the motor database.
                        bool bManualEditMotorType = false;
                        // The motor type is resolved only when some parameters exist. Otherwise
                        // motorDSType stays null and the device-read branch below is taken.
                        if (motorDSParameters != null && motorDSParameters.Count > 0)
                        {
                            // Makes sure the order code and the ConfiguedMotorType string are
                            // present as parameters, without overwriting values that came from the
                            // configuration.
                            if (motorDSParameters.FirstOrDefault(d => d.Name == DataNameType.Maccodetype) == null)
                            {
                                motorDSParameters.Add(new DSParameterType
                                {
                                    Name = DataNameType.Maccodetype,
                                    Data = new ParameterTypeData
                                    {
                                        type = DataTypeType.visibleString,
                                        Value = strMotorOrderCode
                                    }
                                });
                            }

                            if (motorDSParameters.FirstOrDefault(d => d.Name == DataNameType.ElecType) == null)
                            {
                                motorDSParameters.Add(new DSParameterType
                                {
                                    Name = DataNameType.ElecType,
                                    Data = new ParameterTypeData
                                    {
                                        type = DataTypeType.visibleString,
                                        Value = strMotorType
                                    }
                                });
                            }

                            // Only an entry with exactly the same order code counts. A sheet that
                            // is found but holds no such entry leaves motorDSType null.
                            var motorDataSheet = MotorPool.Instance.LookupMotorDataSheet(strMotorOrderCode);
                            if (motorDataSheet != null)
                            {
                                motorDSType = motorDataSheet.Motors.FirstOrDefault((m)=> m.OrderCode == strMotorOrderCode);
                            }

                            if (motorDSType == null)
                            {
                                bManualEditMotorType = true;
                                // A hand-built type carries the configured order code,
                                // ConfiguedMotorType string and MotorDataVersion. Construction and
                                // vendor are set by the branches below.
                                motorDSType = new DSMotorType
                                {
                                    OrderCode = strMotorOrderCode,
                                    ElectricMotorType = strMotorType,
                                    DataVersion = strMotorDataVersion,
                                };

                                // The order code prefix picks the construction: AM gives SyncRot,
                                // AL gives SyncLin and AA gives AsyncRot. All three set IsAc and a
                                // fixed vendor name. For example an order code starting AM becomes
                                // SyncRot.
                                if (motorDSType.OrderCode.StartsWith("AL") || motorDSType.OrderCode.StartsWith("AM") || motorDSType.OrderCode.StartsWith("AA"))
                                {
                                    motorDSType.IsAc = true;
                                    motorDSType.ConstructType = motorDSType.OrderCode.StartsWith("AM") ? ConstrTypeType.SyncRot : (motorDSType.OrderCode.StartsWith("AL") ? ConstrTypeType.SyncLin : ConstrTypeType.AsyncRot); ;
                                    motorDSType.VendorName = "Privalix";
                                    // Only AM motors take Feedback1Type as their motor feedback
                                    // type, which later decides the commutation feedback order
                                    // code.
                                    if (motorDSType.OrderCode.StartsWith("AM") && !string.IsNullOrEmpty(strFeedback1Type))
                                    {
                                        motorDSType.MotorfeedbackType = strFeedback1Type;
                                    }
                                }
                                else
                                {
                                    // Any other prefix relies on the Vendor and ConstrType
                                    // parameters. Without ConstrType the type keeps its default
                                    // construction and IsAc is not set.
                                    var venderParam = motorDSParameters.FirstOrDefault((p) => p.Name == DataNameType.Vendor);
                                    if (venderParam != null)
                                    {
                                        motorDSType.VendorName = venderParam.Data.Value;
                                    }

                                    var constructionTypeParam = motorDSParameters.FirstOrDefault((p) => (p.Name == DataNameType.ConstrType));
                                    if (constructionTypeParam != null)
                                    {
                                        motorDSType.IsAc = true;
                                        // ConstrType is a number string parsed with the invariant
                                        // culture and cast to the enum, so "1.0" and "1" give the
                                        // same member. A non-numeric value throws to the entry
                                        // point.
                                        double dConstructionType = double.Parse(constructionTypeParam.Data.Value, CultureInfo.InvariantCulture);
                                        motorDSType.ConstructType = (ConstrTypeType)dConstructionType;
                                    }
                                }
                            }
                        }

                        // An existing Motor is left untouched, and the brake and load steps inside
                        // this branch are skipped with it.
                        if (block.Motor == null)
                        {
                            if (motorDSType != null && motorDSParameters != null)
                            {
                                // CurrentConfigParasetId takes the block's Id.
                                block.Motor = new DMMotorType
                                {
                                    IsManualInput = bManualEditMotorType,
                                    DatabaseType = motorDSType,
                                    DatabaseParameters = motorDSParameters,
                                    CurrentConfigParasetId = block.Id,
                                };

                                // Calc is created whenever a list exists, even an empty one. Only
                                // one list can be non-null, because the protocol branches above
                                // exclude each other.
                                if (coeInitCmds != null || soeInitCmds != null)
                                {
                                    block.Motor.Calc = new DMCalc();
                                    if (coeInitCmds != null)
                                    {
                                        block.Motor.Calc.CoE = new DMCalcCoE
                                        {
                                            InitCmds = coeInitCmds
                                        };
                                    }
                                    else if (soeInitCmds != null)
                                    {
                                        var dmSoeInitCmd = new List<DMEtherCATSlaveMailboxSoEInitCmd>();
                                        foreach (var soeInitCmd in soeInitCmds)
                                        {
                                            var dmSoeInit = new DMEtherCATSlaveMailboxSoEInitCmd();
                                            // Each SoE command is copied into the DM-specific
                                            // command type rather than stored as read.
                                            soeInitCmd.CopyTo(dmSoeInit);
                                            dmSoeInitCmd.Add(dmSoeInit);
                                        }

                                        block.Motor.Calc.SoE = new DMCalcSoE
                                        {
                                            InitCmds = dmSoeInitCmd
                                        };
                                    }

                                }

                                // A ScannedDataSheet schema marks the motor data source as
                                // FeedbackMemory.
                                if (!string.IsNullOrEmpty(strMotorDataSchema) && strMotorDataSchema == "ScannedDataSheet")
                                {                                    
                                    block.Motor.DataSource = DMDataSource.FeedbackMemory;                                    
                                }

                                // BrakeType is a number string cast to BrakeTypeType. Without the
                                // parameter the motor counts as NoBrake and no brake is built.
                                var brakeTypeParam = motorDSParameters.FirstOrDefault((p) => p.Name == DataNameType.BrakeType);
                                BrakeTypeType brakeType = BrakeTypeType.NoBrake;
                                if (brakeTypeParam != null)
                                {
                                    brakeType = (BrakeTypeType)double.Parse(brakeTypeParam.Data.Value, CultureInfo.InvariantCulture);
                                    if (brakeType != BrakeTypeType.NoBrake)
                                    {
                                        // The brake type name is derived from the motor's order
                                        // code; for example motor AB1 gets AB1-brake.
                                        motorDSType.MotorbrakeType = motorDSType.OrderCode + "-brake";
                                        if (block.Brake == null)
                                        {
                                            block.Brake = new DMBrakeType();

                                            // Built only when the block has no brake. The brake's
                                            // parameters come from
                                            // DriveLogic.GetBrakeDatabaseParameters applied to the
                                            // motor parameters.
                                            var brakeDSType = new DSBrakeType(motorDSType);
                                            var brakeType11 = new DMBrakeType
                                            {
                                                DatabaseType = brakeDSType,
                                                DatabaseParameters = DriveLogic.GetBrakeDatabaseParameters(motorDSParameters),
                                            };

                                            brakeDSType.BrakeType = brakeType;                                            
                                            block.Brake = brakeType11;
                                        }
                                    }
                                }                            
                            }
                            else
                            {
                                // Reached when no motor type or parameters could be built from the
                                // configuration. The motor is then read from the device through
                                // driveLogic.GetTwinCATLogic, using the offline parameter list and
                                // set values. Waiting on Result blocks this thread until the read
                                // ends, and a failure there surfaces as an AggregateException
                                // caught by the entry point.
                                var twinCATLogic = driveLogic?.GetTwinCATLogic(dMInverterChannel);
                                if (twinCATLogic != null)
                                {
                                    block.Motor = Task.Run(async () => (await twinCATLogic.TryGetChannelMotorFromDevice(dMInverterChannel, nBlock, twinCATLogic.GetOfflineParameterlist(), WhichValue.SetValue))).Result;
                                }

                                if (block.Motor != null)
                                {
                                    motorDSType = block.Motor.DatabaseType;

                                    // Each lowercase x in the device's ElectricMotorType becomes
                                    // the regex word class \w, and the pattern is searched
                                    // anywhere in the configured order code. For example AB1x
                                    // becomes AB1\w, which matches AB12-0000, so the configured
                                    // order code is applied. Without a match the device's own
                                    // values stay.
                                    if (!string.IsNullOrEmpty(strMotorOrderCode) && !string.IsNullOrEmpty(motorDSType.ElectricMotorType) && System.Text.RegularExpressions.Regex.IsMatch(strMotorOrderCode, motorDSType.ElectricMotorType.Replace("x", "\\w")))
                                    {
                                        // The vendor is filled from the database only when the
                                        // device left it empty.
                                        if (string.IsNullOrEmpty(motorDSType.VendorName))
                                        {
                                            var motorDataSheet = MotorPool.Instance.LookupMotorDataSheet(strMotorOrderCode);
                                            if (motorDataSheet != null)
                                            {
                                                var dsType = motorDataSheet.Motors.FirstOrDefault(m => m.OrderCode == strMotorOrderCode);
                                                // Set to null when the sheet holds no exact
                                                // order-code entry.
                                                block.Motor.DatabaseType.VendorName = dsType?.VendorName;
                                            }
                                        }

                                        // The configured order code replaces the device's, and it
                                        // is added as a Maccodetype parameter if the device
                                        // parameters lack one.
                                        block.Motor.DatabaseType.OrderCode = strMotorOrderCode;
                                        var maccodeParam = block.Motor.DatabaseParameters?.FirstOrDefault((d) => d.Name == DataNameType.Maccodetype);
                                        if (maccodeParam == null)
                                        {
                                            block.Motor.DatabaseParameters.Add(new DSParameterType
                                            {
                                                Name = DataNameType.Maccodetype,
                                                Data = new ParameterTypeData
                                                {
                                                    type = DataTypeType.visibleString,
                                                    Value = strMotorOrderCode
                                                }
                                            });
                                        }
                                    }

                                    // A motor read from the device cancels the
                                    // NoMotorParametersFound flag set above.
                                    migrationErr.NoMotorParametersFound = false;
                                }
                                else
                                {
                                    // Neither the configuration nor the device produced a motor.
                                    migrationErr.NoMotorConfigFound = true;
                                }
                            }

                            // A load is created only in a pass where the block had no motor, and
                            // only if the block has no load yet.
                            if (block.Load == null)
                            {
                                if (block.Motor?.DatabaseType != null)
                                {
                                    // The first argument is IsRotary. The second is true for
                                    // non-rotary motors and for AsyncRot, otherwise false. For
                                    // example a rotary SyncRot motor gives (true, false).
                                    block.CreateLoad(block.Motor.DatabaseType.IsRotary, !block.Motor.DatabaseType.IsRotary || block.Motor.DatabaseType.ConstructType == ConstrTypeType.AsyncRot);
                                    if (ncTreeItem != null && ncTreeItem.NcAxisDef != null && ncTreeItem.NcAxisDef.AxisParam != null)
                                    {
                                        var unit = ncTreeItem.NcAxisDef.AxisParam.Unit;
                                        if (!string.IsNullOrEmpty(unit))
                                        {
                                            // A unit of mm or m, in any case, makes the load
                                            // linear. Any other non-empty unit, such as deg, makes
                                            // it rotary.
                                            block.Load.MoveStyle = (string.Compare(unit, "mm", true) == 0 || string.Compare(unit, "m", true) == 0) ? MoveStyle.Linear : MoveStyle.Rotary;
                                            block.Load.FeedConstantUnit = unit;
                                            // Cleared first, so it stays false unless the encoder
                                            // scale factor below is taken.
                                            block.Load.IsFeedConstantSetFromDM1 = false;
                                            if (ncTreeItem.NcAxisDef.Encoder != null && ncTreeItem.NcAxisDef.Encoder.Length > 0)
                                            {
                                                var encParam = ncTreeItem.NcAxisDef.Encoder.FirstOrDefault()?.EncParam;
                                                // The numerator becomes the feed constant only when
                                                // the scale factor is not specified directly and the
                                                // denominator is greater than 1. A denominator of 1
                                                // gives 0, and 0.5 gives -0.5, so neither sets it.
                                                if (encParam != null && !encParam.ScaleFactorSpecified && encParam.ScaleFactorDenominator - 1 > double.Epsilon)
                                                {
                                                    block.Load.FeedConstant = encParam.ScaleFactorNumerator;
                                                    block.Load.IsFeedConstantSetFromDM1 = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        migrationErr.NoMotorConfigFound = true;
                    }

                    // A feedback type held by the motor type wins over the Feedback1Type property.
                    // For hand-built AM motors both are the same string.
                    var feedback1OrderCode = (!string.IsNullOrEmpty(motorDSType?.MotorfeedbackType)) ? motorDSType.MotorfeedbackType : strFeedback1Type;                    
                    if (!string.IsNullOrEmpty(feedback1OrderCode))
                    {
                        if (block.Feedback == null)
                        {
                            // Created on demand, because a block may come without any feedback
                            // list.
                            block.Feedback = new List<DMFeedbackType>();
                        }

                        // An existing commutation feedback is kept. Only a missing one is added.
                        var feedback = block.Feedback.FirstOrDefault((f) => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                        if (feedback == null)
                        {
                            FeedbackType feedback1DSType = null;
                            List<FeedbackParameterType> feedback1DSParams = null;

                            // When no sheet has the code, type and parameters both stay null. A
                            // placeholder type carrying the Feedback1Type string is used, and the
                            // data source becomes FeedbackMemory.
                            var feedbackSheet = FeedbacksPool.Instance.DataSheetList.FirstOrDefault(d => (d.Feedbacks.FirstOrDefault(f => f.OrderCode == feedback1OrderCode) != null));
                            if (feedbackSheet != null)
                            {
                                feedback1DSType = feedbackSheet.Feedbacks.FirstOrDefault(f => f.OrderCode == feedback1OrderCode);
                                feedback1DSParams = DriveLogic.GetFeedbackDatabaseParameters(feedback1OrderCode);
                            }

                            if (feedback1DSType == null)
                            {
                                feedback1DSType = new FeedbackType
                                {
                                    OrderCode = strFeedback1Type
                                };
                            }

                            feedback = new DMFeedbackType
                            {
                                FeedbackUse = FeedbackTypeFeedbackUse.Commutation,
                                DatabaseType = feedback1DSType,
                                DatabaseParameters = feedback1DSParams,
                                DataSource = (feedback1DSParams == null) ? DMDataSource.FeedbackMemory : DMDataSource.Database
                            };
                            
                            block.Feedback.Add(feedback);
                            // An empty parameter list from the database is flagged the same as
                            // none.
                            migrationErr.NoFeedback1ParametersFound = (feedback1DSParams == null || feedback1DSParams?.Count == 0);
                        }
                    }
                    else if (block.Motor?.DatabaseType != null && !string.IsNullOrEmpty(strMotorDataSchema) && strMotorDataSchema == "ScannedDataSheet")
                    {
                        // A missing feedback list counts as having no commutation feedback yet.
                        DMFeedbackType feedback = block.Feedback?.FirstOrDefault((f) => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                        // With no configured feedback type, a ScannedDataSheet motor takes its
                        // commutation feedback from the device instead.
                        if (feedback == null)
                        {
                            var twinCATLogic = driveLogic?.GetTwinCATLogic(dMInverterChannel);
                            if (twinCATLogic != null)
                            {
                                // Blocks on the device read like the motor read above. A null
                                // result sets NoFeedback1ParametersFound.
                                feedback = Task.Run(async () => (await twinCATLogic.TryGetChannelFeedbackFromDevice(dMInverterChannel, nBlock, twinCATLogic.GetOfflineParameterlist(), FeedbackTypeFeedbackUse.Commutation, WhichValue.SetValue))).Result;
                                if (feedback != null)
                                {
                                    if (block.Feedback == null)
                                    {
                                        block.Feedback = new List<DMFeedbackType>();
                                    }
                                                             
                                    // Appended, since the list held no commutation entry.
                                    block.Feedback.Add(feedback);
                                    migrationErr.NoFeedback1ParametersFound = false;
                                    // When the motor has no feedback type, it takes the device
                                    // feedback's order code, and its data source switches to
                                    // FeedbackMemory.
                                    if (string.IsNullOrEmpty(block.Motor?.DatabaseType?.MotorfeedbackType))
                                    {
                                        block.Motor.DataSource = DMDataSource.FeedbackMemory;                                        
                                        block.Motor.DatabaseType.MotorfeedbackType = feedback.DatabaseType?.OrderCode;
                                    }
                                }
                                else
                                {
                                    migrationErr.NoFeedback1ParametersFound = true;
                                }
                            }
                        }                                         
                    }

                    // The second feedback follows the same database-or-placeholder steps as the
                    // first. It is keyed only by Feedback2Type and skipped when a Feedback2 entry
                    // already exists.
                    if (!string.IsNullOrEmpty(strFeedback2Type))
                    {
                        if (block.Feedback == null)
                        {
                            block.Feedback = new List<DMFeedbackType>();
                        }

                        var feedback = block.Feedback.FirstOrDefault((f) => f.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2);
                        if (feedback == null)
                        {
                            FeedbackType feedback2DSType = null;
                            List<FeedbackParameterType> feedback2DSParams = null;

                            var feedbackSheet = FeedbacksPool.Instance.DataSheetList.FirstOrDefault(d => (d.Feedbacks.FirstOrDefault(f => f.OrderCode == strFeedback2Type) != null));
                            if (feedbackSheet != null)
                            {
                                feedback2DSType = feedbackSheet.Feedbacks.FirstOrDefault(f => f.OrderCode == strFeedback2Type);
                                feedback2DSParams = DriveLogic.GetFeedbackDatabaseParameters(strFeedback2Type);
                            }

                            if (feedback2DSType == null)
                            {
                                feedback2DSType = new FeedbackType
                                {
                                    OrderCode = strFeedback2Type
                                };
                            }

                            feedback = new DMFeedbackType
                            {
                                FeedbackUse = FeedbackTypeFeedbackUse.Feedback2,
                                DatabaseType = feedback2DSType,
                                DatabaseParameters = feedback2DSParams,
                                DataSource = (feedback2DSParams == null) ? DMDataSource.FeedbackMemory : DMDataSource.Database,
                            };

                            block.Feedback.Add(feedback);
                            // As for the first feedback, an empty parameter list counts as
                            // missing.
                            migrationErr.NoFeedback2ParametersFound = (feedback2DSParams == null || feedback2DSParams?.Count == 0);
                        }                                            
                    }
                }
                else
                {
                    // No AxisSetting carries this channel id.
                    migrationErr.NoChannelConfigFound = true;
                }
            }
            else
            {
                // Reached when the block index is out of range or the configuration has no
                // AxisSettings.
                migrationErr.NoInverterConfigFound = true;
            }

            // Replaces any earlier error object on the block with the flags gathered in this pass.
            block.DM1MigrationError = migrationErr;
        }

        /// <summary>
        /// Turns SoE parameters from the DM1 file into data-sheet parameters for block nBlock,
        /// matching IDNs as strings such as S-{nBlock}-0091. It uses the mapping AX5000TcHelper
        /// returns for the construction type, channel and block. It then derives missing values
        /// (feedback source, Nmax, brake, temperature sensor, pole pairs) from specific IDNs. It
        /// returns null for a null or empty list or when no mapping exists, and a DataFLOAT that is
        /// not a number throws out of the method.
        /// </summary>
        private static List<DSParameterType> ConvertSoEParameterListToDSParameterlist(int nChn, int nBlock, List<SoEParameter> soeparameterlist)
        {
            if (soeparameterlist != null && soeparameterlist.Count > 0)
            {
                // SyncRot and rotary are the defaults when P-{nBlock}-0050 gives no usable value.
                ConstrTypeType constrType = ConstrTypeType.SyncRot;

                bool bRotary = true;                
                // Both sub-items of P-{nBlock}-0050 need a float value to be used together.
                // Otherwise the first P-{nBlock}-0050 entry is read as one construction value.
                var funcPrinciple = soeparameterlist.FirstOrDefault(s=>s.IDN== string.Format("P-{0}-0050",nBlock) && s.SubItem == "FunctionalPrinciple");
                var construction = soeparameterlist.FirstOrDefault(s => s.IDN == string.Format("P-{0}-0050", nBlock) && s.SubItem == "Construction");

                if (funcPrinciple != null && construction != null && !string.IsNullOrEmpty(funcPrinciple.DataFLOAT) && !string.IsNullOrEmpty(construction.DataFLOAT))
                {
                    bool bAsychronous = ((int)(double.Parse(funcPrinciple.DataFLOAT, CultureInfo.InvariantCulture))) == 0;
                    bRotary = ((int)(double.Parse(construction.DataFLOAT, CultureInfo.InvariantCulture))) == 0;
                    // A FunctionalPrinciple of 0 selects the Sync types and any other value the
                    // Async ones. A Construction of 0 selects rotary. For example 0 and 1 give
                    // SyncLin, and 1 and 0 give AsyncRot. Fractions are truncated first, so 0.7
                    // counts as 0.
                    constrType = (bAsychronous) ? (bRotary ? ConstrTypeType.SyncRot : ConstrTypeType.SyncLin) : (bRotary ? ConstrTypeType.AsyncRot : ConstrTypeType.AsyncLin);                        
                }
                else
                {
                    var motorConstruction = soeparameterlist.FirstOrDefault(s => s.IDN == string.Format("P-{0}-0050", nBlock));
                    if (motorConstruction != null && !string.IsNullOrEmpty(motorConstruction.DataFLOAT))
                    {
                        // The float is cast straight to the enum. A value matching neither SyncRot
                        // nor AsyncRot makes bRotary false.
                        constrType = (ConstrTypeType)double.Parse(motorConstruction.DataFLOAT, CultureInfo.InvariantCulture);
                        bRotary = (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.AsyncRot);
                    }
                }

                // A null mapping ends the conversion with null, even though parameters were
                // present.
                var sheetMapping = AX5000TcHelper.GetMotorDataSheetMapping(constrType, nChn, nBlock);
                if (sheetMapping != null)
                {
                    var dsParameterList = new List<DSParameterType>();
                    // ConstrType always comes first in the result, holding the construction enum's
                    // integer value.
                    dsParameterList.Add(new DSParameterType
                    {
                        Name = DataNameType.ConstrType,
                        Data = new ParameterTypeData()
                        {
                            type = DataTypeType.real64,
                            Value = ((int)constrType).ToString()
                        }
                    });

                    foreach (var soeparam in soeparameterlist)
                    {
                        // The numeric IDN and the sub-item pick the mapping entry. Parameters with
                        // no entry are dropped.
                        var datasheetMappingItem = sheetMapping.LookupMappingItem((int)SoE.GetIDNfromStr(soeparam.IDN), soeparam.SubItem);
                        if (datasheetMappingItem != null)
                        {
                            if (!string.IsNullOrEmpty(soeparam.DataFLOAT))
                            {
                                double? dbValue = null;
                                // S-{nBlock}-0091 given in rpm is taken as is. Every other float
                                // goes through the mapping's conversion, and a null from it skips
                                // the value.
                                if (soeparam.IDN == string.Format("S-{0}-0091", nBlock) && soeparam.DataUnit == "rpm")
                                {
                                    dbValue = double.Parse(soeparam.DataFLOAT, CultureInfo.InvariantCulture);                                    
                                }
                                else
                                {
                                    dbValue = datasheetMappingItem.GetDataBaseValue(double.Parse(soeparam.DataFLOAT, CultureInfo.InvariantCulture));
                                }
                                  
                                if (dbValue != null)
                                {
                                    // Several SoE entries can map to one data name and then share
                                    // one parameter. Table cells fill separately, while a later
                                    // scalar overwrites an earlier one.
                                    var dsParameter = dsParameterList.FirstOrDefault((d) => d.Name == datasheetMappingItem.DataName);
                                    if (dsParameter == null)
                                    {
                                        dsParameter = new DSParameterType
                                        {
                                            Name = datasheetMappingItem.DataName
                                        };
                                        dsParameterList.Add(dsParameter);
                                    }

                                    if (datasheetMappingItem.ElementId != null && datasheetMappingItem.TableId != null)
                                    {
                                        int nTableId = (int)datasheetMappingItem.TableId;
                                        int nElementId = (int)datasheetMappingItem.ElementId;
                                        // Tables are fixed at 2 rows of 10 cells, and an index
                                        // beyond that is skipped without a flag. For example
                                        // TableId 1 and ElementId 3 set DataTable[1].item[3].
                                        if (nTableId < 2 && nElementId < 10)
                                        {
                                            if (dsParameter.DataTable == null)
                                            {
                                                // The two-row array is created on the first table
                                                // value for this name. Rows and their cell arrays
                                                // are created the same way when first needed.
                                                dsParameter.DataTable = new ParameterTypeDataTable[2];
                                            }

                                            if (dsParameter.DataTable[nTableId] == null)
                                            {
                                                dsParameter.DataTable[nTableId] = new ParameterTypeDataTable
                                                {
                                                    type = DataTypeType.real641,
                                                    unitPrefix = default(int),
                                                };
                                            }

                                            if (dsParameter.DataTable[nTableId].item == null)
                                            {
                                                // Cells that no mapped entry fills stay 0.
                                                dsParameter.DataTable[nTableId].item = new double[10];
                                            }

                                            dsParameter.DataTable[nTableId].item[nElementId] = dbValue.Value;
                                        }
                                    }
                                    else
                                    {
                                        if (dsParameter.Data == null)
                                        {
                                            dsParameter.Data = new ParameterTypeData
                                            {
                                                type = DataTypeType.real64,
                                                unitPrefix = default(int),
                                            };
                                        }

                                        // Scalars are stored as invariant-culture strings, so 1.5
                                        // is written "1.5" whatever the current culture.
                                        dsParameter.Data.Value = dbValue.Value.ToString(CultureInfo.InvariantCulture);
                                    }

                                    // Runs after every numeric store, for table and scalar
                                    // parameters alike.
                                    TcDriveBase.Models.SynchronAcMotorModel.EnsureDSParameterTypeUnit(dsParameter);
                                }
                            }
                            else if (!string.IsNullOrEmpty(soeparam.DataString))
                            {
                                // A text value is added only if no parameter with this data name
                                // exists yet. A name already created by a float entry keeps its
                                // numeric data.
                                var dsParameter = dsParameterList.FirstOrDefault((d) => d.Name == datasheetMappingItem.DataName);
                                if (dsParameter == null)
                                {
                                    dsParameter = new DSParameterType
                                    {
                                        Name = datasheetMappingItem.DataName,
                                        Data = new ParameterTypeData
                                        {
                                            type = DataTypeType.visibleString,
                                            Value = soeparam.DataString
                                        }
                                    };
                                    dsParameterList.Add(dsParameter);
                                }
                            }
                        }
                    }

                    // The derived values below are added only when the mapping did not already
                    // supply them.
                    if (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.AsyncRot)
                    {
                        var feedbackTypeParam = dsParameterList.FirstOrDefault(p => (p.Name == DataNameType.MdriveCFB_source_typeType));
                        if (feedbackTypeParam == null)
                        {
                            // For rotary types, S-{nBlock}-0113 is copied unchanged into
                            // MdriveCFB_source_typeType with revolution as its unit; for example
                            // 3000 stays 3000.
                            var bIsDoubleFeedbackType = soeparameterlist.FirstOrDefault(s => s.IDN == string.Format("S-{0}-0113", nBlock));
                            if (bIsDoubleFeedbackType != null)
                            {
                                double? dDoubleFeedbackType = double.Parse(bIsDoubleFeedbackType.DataFLOAT, CultureInfo.InvariantCulture);
                                if (dDoubleFeedbackType != null)
                                {
                                    feedbackTypeParam = new DSParameterType
                                    {
                                        Name = DataNameType.MdriveCFB_source_typeType,
                                        Data = new ParameterTypeData()
                                    };

                                    feedbackTypeParam.Data.type = DataTypeType.real64;
                                    feedbackTypeParam.Data.unitSiNumerator = DataSheetDataUnitType.revolution;
                                    feedbackTypeParam.Data.Value = ((double)dDoubleFeedbackType).ToString(CultureInfo.InvariantCulture);
                                    dsParameterList.Add(feedbackTypeParam);
                                }
                            }
                        }
                    }
                    else if (constrType == ConstrTypeType.SyncLin)
                    {
                        var revMaxParam = dsParameterList.FirstOrDefault(p => (p.Name == DataNameType.Nmax));
                        if (revMaxParam == null)
                        {
                            // For SyncLin, Nmax is computed when the mapping gave none and Umaxrms
                            // is positive: S-{nBlock}-0113 times Umaxrms divided by 60, with unit
                            // metre per second. For example 120 and 3 give 120 * 3 / 60 = 6.
                            var linVeloMaxparam = dsParameterList.FirstOrDefault(p => (p.Name == DataNameType.Umaxrms));
                            if (linVeloMaxparam != null && linVeloMaxparam.Data != null)
                            {
                                double? dLinVeloMax = DMUtil.GetDoubleValue(linVeloMaxparam.Data);
                                if (dLinVeloMax != null && dLinVeloMax.Value >= double.Epsilon)
                                {
                                    var nominalVeloParam = soeparameterlist.FirstOrDefault(s => s.IDN == string.Format("S-{0}-0113", nBlock));
                                    if (nominalVeloParam != null)
                                    {
                                        double? dnominalVelo = double.Parse(nominalVeloParam.DataFLOAT, CultureInfo.InvariantCulture);
                                        if (dnominalVelo != null)
                                        {
                                            double dRevMax = (double)dnominalVelo * ((double)dLinVeloMax) / 60.0;
                                            revMaxParam = new DSParameterType
                                            {
                                                Name = DataNameType.Nmax,
                                                Data = new ParameterTypeData()
                                            };

                                            revMaxParam.Data.type = DataTypeType.real64;
                                            revMaxParam.Data.unitSiNumerator = DataSheetDataUnitType.metre;
                                            revMaxParam.Data.unitSiDenominator = DataSheetDataUnitType.second;
                                            revMaxParam.Data.Value = dRevMax.ToString(CultureInfo.InvariantCulture);
                                            dsParameterList.Add(revMaxParam);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    var brakeParam = dsParameterList.FirstOrDefault(p => (p.Name == DataNameType.BrakeType));
                    if (brakeParam == null)
                    {
                        // Only the P-{nBlock}-0060 entry without a sub-item counts. Only a
                        // truncated value of 1 creates BrakeType "1", and any other value leaves
                        // the brake parameter absent.
                        var soeBrake = soeparameterlist.FirstOrDefault(s => ((s.IDN == string.Format("P-{0}-0060", nBlock)) && (string.IsNullOrEmpty(s.SubItem))));
                        if (soeBrake != null)
                        {
                            int soeBrakeValue = (int)(double.Parse(soeBrake.DataFLOAT, CultureInfo.InvariantCulture));
                            if (soeBrakeValue == 1)
                            {
                                brakeParam = new DSParameterType
                                {
                                    Name = DataNameType.BrakeType,
                                    Data = new ParameterTypeData()
                                };

                                brakeParam.Data.type = DataTypeType.real64;
                                brakeParam.Data.Value = soeBrakeValue.ToString(CultureInfo.InvariantCulture);
                                dsParameterList.Add(brakeParam);
                            }
                        }                       
                    }

                    var tempSensorParam = dsParameterList.FirstOrDefault(p => (p.Name == DataNameType.TempSensorType));
                    var tempSensorConParam = dsParameterList.FirstOrDefault(p => (p.Name == DataNameType.TempSensorCon));
                    // Runs when either temperature parameter is missing, and then sets the values
                    // of both. An existing TempSensorType or TempSensorCon is therefore
                    // overwritten with the derived value.
                    if (tempSensorParam == null || tempSensorConParam == null)
                    {
                        TempSensorTypeEnum tempSensorDSType = TempSensorTypeEnum.Item0noswitchorsensor;
                        TempSensorConEnum tempSensorDSCon = TempSensorConEnum.Item0Noconnect;
                        // A MamplifierMotorTemperatureSource parameter with data leads to the
                        // characteristics-table sensor type for value 7 and in the fallback below.
                        var tempSensorTypeParam = dsParameterList.FirstOrDefault(p => (p.Name == DataNameType.MamplifierMotorTemperatureSource));

                        var tempSensorType = soeparameterlist.FirstOrDefault(s => s.IDN == string.Format("P-{0}-0061", nBlock));
                        if (tempSensorType != null)
                        {
                            var tempSensorValue = double.Parse(tempSensorType.DataFLOAT, CultureInfo.InvariantCulture);
                            if (tempSensorValue != null)
                            {
                                var dTempSensorValue = (double)tempSensorValue;
                                // The truncated P-{nBlock}-0061 value maps as follows: 0 and 2
                                // give Pt1000; 1, 3, 5, 6, 9 and 10 give a temperature switch; 8
                                // gives a characteristics table, all on the feedback port. A value
                                // of 4, or any unlisted value, keeps no sensor and no connection.
                                int nTempSensorValue = (int)dTempSensorValue;
                                if (nTempSensorValue == 0)
                                {
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                    tempSensorDSType = TempSensorTypeEnum.Item5Pt1000;
                                }
                                else if (nTempSensorValue == 1)
                                {
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                    tempSensorDSType = TempSensorTypeEnum.Item2Temperatureswitch;
                                }
                                else if (nTempSensorValue == 2)
                                {
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                    tempSensorDSType = TempSensorTypeEnum.Item5Pt1000;
                                }
                                else if (nTempSensorValue == 3)
                                {
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                    tempSensorDSType = TempSensorTypeEnum.Item2Temperatureswitch;
                                }
                                else if (nTempSensorValue == 4)
                                {
                                    tempSensorDSCon = TempSensorConEnum.Item0Noconnect;
                                    tempSensorDSType = TempSensorTypeEnum.Item0noswitchorsensor;
                                }
                                else if (nTempSensorValue == 5)
                                {
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                    tempSensorDSType = TempSensorTypeEnum.Item2Temperatureswitch;
                                }
                                else if (nTempSensorValue == 6)
                                {
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                    tempSensorDSType = TempSensorTypeEnum.Item2Temperatureswitch;
                                }
                                else if (nTempSensorValue == 7)
                                {
                                    // For value 7, a temperature-source parameter with data gives
                                    // a characteristics table, and without one the result is
                                    // Pt1000.
                                    if (tempSensorTypeParam != null && !DMUtil.IsDataEmpty(tempSensorTypeParam))
                                    {
                                        tempSensorDSType = TempSensorTypeEnum.Item1CharacteristicsTable;
                                    }
                                    else
                                    {
                                        tempSensorDSType = TempSensorTypeEnum.Item5Pt1000;
                                    }

                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                }
                                else if (nTempSensorValue == 8)
                                {
                                    tempSensorDSType = TempSensorTypeEnum.Item1CharacteristicsTable;
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                }
                                else if (nTempSensorValue == 9)
                                {
                                    tempSensorDSType = TempSensorTypeEnum.Item2Temperatureswitch;
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                }
                                else if (nTempSensorValue == 10)
                                {
                                    tempSensorDSType = TempSensorTypeEnum.Item2Temperatureswitch;
                                    tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                                }
                            }
                        }
                        
                        // A result still at no sensor and no connection (value 4, or an unlisted
                        // or missing P-{nBlock}-0061) becomes a characteristics table on the
                        // feedback port when a temperature-source parameter has data.
                        if (tempSensorDSType == TempSensorTypeEnum.Item0noswitchorsensor && tempSensorDSCon == TempSensorConEnum.Item0Noconnect)
                        {
                            if (tempSensorTypeParam != null && !DMUtil.IsDataEmpty(tempSensorTypeParam))
                            {
                                tempSensorDSType = TempSensorTypeEnum.Item1CharacteristicsTable;
                                tempSensorDSCon = TempSensorConEnum.Item1Feedbackport;
                            }
                        }

                        if (tempSensorParam == null)
                        {
                            tempSensorParam = new DSParameterType
                            {
                                Name = DataNameType.TempSensorType,
                                Data = new ParameterTypeData()
                            };

                            tempSensorParam.Data.type = DataTypeType.ENUM;
                            // New parameters are typed ENUM. An existing one keeps its type, and
                            // only its value is replaced below.
                            dsParameterList.Add(tempSensorParam);
                        }

                        // Enum members are stored as their integer numbers.
                        tempSensorParam.Data.Value = ((int)tempSensorDSType).ToString();

                        if (tempSensorConParam == null)
                        {
                            tempSensorConParam = new DSParameterType
                            {
                                Name = DataNameType.TempSensorCon,
                                Data = new ParameterTypeData()
                            };
                            tempSensorConParam.Data.type = DataTypeType.ENUM;
                            dsParameterList.Add(tempSensorConParam);
                        }

                        tempSensorConParam.Data.Value = ((int)tempSensorDSCon).ToString();
                    }

                    // Synchronous types get a missing pole-pair parameter derived here: PolePairs
                    // for rotary and Mlin_offsetType for linear.
                    if (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.SyncLin)
                    {
                        DSParameterType polePairParam = null;
                        if (bRotary)
                        {
                            polePairParam = dsParameterList.FirstOrDefault(p => p.Name == DataNameType.PolePairs);
                        }
                        else
                        {
                            polePairParam = dsParameterList.FirstOrDefault(p => p.Name == DataNameType.Mlin_offsetType);
                        }

                        if (polePairParam == null)
                        {
                            // Mrev_maxType must parse as a positive invariant-culture number to
                            // serve as the divisor. Otherwise nothing is derived, and a division
                            // by zero cannot occur.
                            var polePairParam11 = dsParameterList.FirstOrDefault(p => (p.Name == DataNameType.Mrev_maxType));
                            double? polePairParam2Value = null;
                            if (polePairParam11 != null)
                            {
                                double tempPolePair11 = 0;
                                if (double.TryParse(polePairParam11.Data.Value, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out tempPolePair11))
                                {
                                    polePairParam2Value = tempPolePair11;
                                }
                            }

                            if (polePairParam2Value != null && polePairParam2Value > 0)
                            {
                                if (bRotary)
                                {
                                    var nominalFreParam = soeparameterlist.FirstOrDefault(s => s.IDN == string.Format("P-{0}-0070", nBlock));
                                    if (nominalFreParam != null)
                                    {
                                        var dnominalFre = double.Parse(nominalFreParam.DataFLOAT, CultureInfo.InvariantCulture);
                                        if (dnominalFre != null && dnominalFre > 0)
                                        {
                                            // Rotary: P-{nBlock}-0070 divided by Mrev_maxType,
                                            // with unit hertz per minute. For example 300 and 100
                                            // give 3.
                                            double dPolePair = (double)dnominalFre / ((double)polePairParam2Value);
                                            polePairParam = new DSParameterType
                                            {
                                                Name = DataNameType.PolePairs,
                                                Data = new ParameterTypeData()
                                            };

                                            polePairParam.Data.type = DataTypeType.real64;
                                            polePairParam.Data.unitSiNumerator = DataSheetDataUnitType.hertz;
                                            polePairParam.Data.unitSiDenominator = DataSheetDataUnitType.minutetime;
                                            polePairParam.Data.Value = dPolePair.ToString(CultureInfo.InvariantCulture);
                                            dsParameterList.Add(polePairParam);
                                        }
                                    }                                    
                                }
                                else
                                {
                                    var overSpeedParam = soeparameterlist.FirstOrDefault(s => s.IDN == string.Format("P-{0}-0126", nBlock));
                                    if (overSpeedParam != null)
                                    {
                                        var dOverSpeed = double.Parse(overSpeedParam.DataFLOAT, CultureInfo.InvariantCulture);
                                        if (dOverSpeed != null && dOverSpeed > 0)
                                        {
                                            // Linear: P-{nBlock}-0126 divided by Mrev_maxType,
                                            // with unit metre per minute. A non-positive
                                            // P-{nBlock}-0126 adds nothing.
                                            double dPolePair = (double)dOverSpeed / ((double)polePairParam2Value);
                                            polePairParam = new DSParameterType
                                            {
                                                Name = DataNameType.Mlin_offsetType,
                                                Data = new ParameterTypeData()
                                            };

                                            polePairParam.Data.type = DataTypeType.real64;
                                            polePairParam.Data.unitSiNumerator = DataSheetDataUnitType.metre;
                                            polePairParam.Data.unitSiDenominator = DataSheetDataUnitType.minutetime;
                                            polePairParam.Data.Value = dPolePair.ToString(CultureInfo.InvariantCulture);
                                            dsParameterList.Add(polePairParam);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return dsParameterList;
                }
            }

            // Returned for a null or empty list, and when no data-sheet mapping was found.
            return null;
        }

        /// <summary>
        /// Builds an SoE init command from an InitCmd element. DriveNo and IDN are parsed as
        /// integers, so non-numeric text throws, and the Data text is converted from a hex string
        /// to bytes. An absent attribute or Data element leaves that value as constructed.
        /// </summary>
        private static EthernCATSlaveMailboxSoEInitCmd GetSoEInitCmd(XElement initcmdEle)
        {
            var initCmd = new EthernCATSlaveMailboxSoEInitCmd();
            var attr = initcmdEle.Attribute("DriveNo");
            if (attr != null)
            {
                initCmd.DriveNo = int.Parse(attr.Value);
            }

            attr = initcmdEle.Attribute("IDN");
            if (attr != null)
            {
                initCmd.IDN = int.Parse(attr.Value);
            }

            var dataEle = initcmdEle.Element("Data");
            if (dataEle != null)
            {
                initCmd.Data = Extra.ConvertHexBinaryStringToByteArr(dataEle.Value);
            }

            return initCmd;
        }

        /// <summary>
        /// Builds a CoE init command. Index and SubIndex are copied as attribute text without
        /// parsing, and the Data element's hex text is converted to bytes inside a new data
        /// wrapper.
        /// </summary>
        private static EthernCATSlaveMailboxCoEInitCmd GetCoEInitCmd(XElement initcmdEle)
        {
            var initCmd = new EthernCATSlaveMailboxCoEInitCmd();
            var attr = initcmdEle.Attribute("Index");
            if (attr != null)
            {
                initCmd.Index = attr.Value;
            }

            attr = initcmdEle.Attribute("SubIndex");
            if (attr != null)
            {
                initCmd.SubIndex = attr.Value;
            }

            var dataEle = initcmdEle.Element("Data");
            if (dataEle != null)
            {
                initCmd.Data = new DeviceTypeMailboxCoEInitCmdData()
                {
                    Value = Extra.ConvertHexBinaryStringToByteArr(dataEle.Value),
                };
            }

            return initCmd;
        }
    }
}
