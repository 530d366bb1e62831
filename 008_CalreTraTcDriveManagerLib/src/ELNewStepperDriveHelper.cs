/*
 * Maps CoE object indices of a multi-channel drive between channels and parameter groups, and
 * builds per-channel data-sheet mappings and watch-log definitions for the MDP742 and DS402
 * profiles. The PDO mapping ranges 0x1600–0x17FF and 0x1A00–0x1BFF use one channel offset for both
 * profiles, while module objects use a profile-specific offset. The data-sheet builders multiply
 * that module offset by the channel number to reach each channel's objects. The three data-sheet
 * getters share static cache lists: each searches its list first and only on a miss builds,
 * appends and returns a new entry, so a repeated call gets the same instance. NewWatchLog chooses
 * drive-level or channel-level items from the tree node's type and resolves each item's index and
 * subindex through GetIndexSubIndex.
 */
using System;
using System.Linq;
using CalreTra.TcDriveBase;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public partial class ELNewStepperDriveHelper : EL7TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Passes tcLogic to the EL7TcDriveHelperBase constructor and does nothing else.
        /// </summary>
        public ELNewStepperDriveHelper(TwinCATLogic tcLogic)
            : base(tcLogic)
        { }

        /// <summary>
        /// Picks the per-channel index offset from the logic's protocol and the index range of
        /// coeData.Index. Example: index 0x6040 gets the MDP742 module offset under MDP742 and the
        /// DS402 module offset under DS402, while 0x1A00 gets the PDO offset under either.
        /// </summary>
        public static int GetIndexOffsetAtAnotherChannel(TwinCATLogic sourceTcLogic, CoEData coeData)
        {
            // A null logic or null CoE data falls through to 0, as does any protocol other than
            // the two handled and any index outside every range.
            if (sourceTcLogic != null && coeData != null)
            {
                if (sourceTcLogic.ProtocalType == EcProtocolType.CoE_MDP742)
                {
                    // && binds tighter than ||, so each pair of bounds forms one closed range; the
                    // PDO ranges are tested before the module range.
                    if (coeData.Index >= 0x1600 && coeData.Index <= 0x17ff
                        || coeData.Index >= 0x1a00 && coeData.Index <= 0x1bff)
                    {
                        return ELNewStepper_PdoChnIndexOffset;
                    }
                    else if (coeData.Index >= 0x6000 && coeData.Index <= 0xbfff)
                    {
                        return ELNewStepper_ModuleChnIndexOffset_MDP742;
                    }
                }
                else if (sourceTcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                {
                    if (coeData.Index >= 0x1600 && coeData.Index <= 0x17ff
                        || coeData.Index >= 0x1a00 && coeData.Index <= 0x1bff)
                    {
                        return ELNewStepper_PdoChnIndexOffset;
                    }
                    else if (coeData.Index >= 0x2000 && coeData.Index < 0xf000)
                    {
                        return ELNewStepper_ModuleChnIndexOffset_DS402;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns 1 or 2 for indices inside a profile's module or PDO range, and 0 for anything
        /// else, including unknown protocols.
        /// </summary>
        public static int GetParameterGroupId(int nIndex, EcProtocolType protocolType)
        {
            int nGroupId = 0;
            if (protocolType == EcProtocolType.CoE_MDP742)
            {
                if (nIndex >= 0x6000 && nIndex <= 0xbfff)
                {
                    // Group 2 when every bit of the MDP742 module offset is also set in the index,
                    // otherwise 1.
                    nGroupId = ((nIndex & ELNewStepper_ModuleChnIndexOffset_MDP742) == ELNewStepper_ModuleChnIndexOffset_MDP742) ? 2 : 1;
                }
                // The module and PDO ranges do not overlap, so at most one of the two checks
                // assigns nGroupId and their order does not matter.
                if (nIndex >= 0x1600 && nIndex <= 0x17ff || nIndex >= 0x1a00 && nIndex <= 0x1bff)
                {
                    nGroupId = ((nIndex & ELNewStepper_PdoChnIndexOffset) == ELNewStepper_PdoChnIndexOffset) ? 2 : 1;
                }
            }
            else if (protocolType == EcProtocolType.CoE_DS402)
            {
                // Same bit test as for MDP742, but over the wider DS402 module range
                // 0x2000–0xEFFF; 0xF000 and above stay 0.
                if (nIndex >= 0x2000 && nIndex < 0xf000)
                {
                    nGroupId = ((nIndex & ELNewStepper_ModuleChnIndexOffset_DS402) == ELNewStepper_ModuleChnIndexOffset_DS402) ? 2 : 1;
                }
                if (nIndex >= 0x1600 && nIndex <= 0x17ff || nIndex >= 0x1a00 && nIndex <= 0x1bff)
                {
                    nGroupId = ((nIndex & ELNewStepper_PdoChnIndexOffset) == ELNewStepper_PdoChnIndexOffset) ? 2 : 1;
                }
            }
            return nGroupId;
        }

        /// <summary>
        /// Returns the cached motor mapping for this protocol, construct type and channel, or
        /// builds one on a miss.
        /// </summary>
        public static MotorDataSheetMapping GetMotorDataSheetMapping(EcProtocolType protocalType, ConstrTypeType contrType, int nChn)
        {
            MotorDataSheetMapping mapping = motorMappingList.FirstOrDefault((m) =>
            {
                return m.ProtocalType == protocalType && m.MotorConstructType == contrType && m.Channel == nChn;
            });
            // Only StepperRot motors are built on a miss; any other construct type not yet in the
            // list returns null, and StepperRot with an unhandled protocol also returns null and
            // caches nothing.
            if (mapping == null && contrType == ConstrTypeType.StepperRot)
            {
                if (protocalType == EcProtocolType.CoE_MDP742)
                {
                    // Channel 0 uses 0x8011 unchanged; each further channel adds one more MDP742
                    // module offset.
                    int nIndex1 = 0x8011 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                    mapping = new MotorDataSheetMapping(protocalType, contrType, nChn, 0);
                    mapping.AddMappingItem(nIndex1, 0x12, DataNameType.PolePairs, 1);
                    mapping.AddMappingItem(nIndex1, 0x16, DataNameType.MOT_NR_POLE, 1.0);
                    // CTRL_FACTOR_GEAR is the one item given 10000000 as its last argument where
                    // the others get 1 or 1.0.
                    mapping.AddMappingItem(nIndex1, 0x18, DataNameType.CTRL_FACTOR_GEAR, 10000000);
                    mapping.AddMappingItem(nIndex1, 0x19, DataNameType.CTRL_FACTOR_ENC, 1.0);
                    mapping.AddMappingItem(nIndex1, 0x30, DataNameType.R, 1.0);
                    mapping.AddMappingItem(nIndex1, 0x31, DataNameType.Lq, 1.0);
                    mapping.AddMappingItem(nIndex1, 0x33, DataNameType.MOT_NR_GEAR_INERT, 1.0);
                    // The current items sit one object above the motor object, at 0x8012 plus the
                    // same channel shift.
                    int nIndex2 = 0x8012 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                    mapping.AddMappingItem(nIndex2, 0x11, DataNameType.Inrms, 1);
                    mapping.AddMappingItem(nIndex2, 0x12, DataNameType.Iprms, 1);
                    // Appending caches the new mapping, so the next call with the same key returns
                    // it from the list.
                    motorMappingList.Add(mapping);
                }
                else if (protocalType == EcProtocolType.CoE_DS402)
                {
                    int nBaseIndex = 0x2003 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mapping = new MotorDataSheetMapping(protocalType, contrType, nChn, 0);
                    // Under DS402 the pole pairs come from 0x6075 subindex 0, shifted by channel,
                    // not from the 0x2003 base object used by the other motor items.
                    mapping.AddMappingItem(0x6075 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn, 0x00, DataNameType.PolePairs, 1);
                    mapping.AddMappingItem(nBaseIndex, 0x16, DataNameType.MOT_NR_POLE, 1.0);
                    mapping.AddMappingItem(nBaseIndex, 0x18, DataNameType.CTRL_FACTOR_GEAR, 10000000);
                    mapping.AddMappingItem(nBaseIndex, 0x19, DataNameType.CTRL_FACTOR_ENC, 1.0);
                    mapping.AddMappingItem(nBaseIndex, 0x30, DataNameType.R, 1.0);
                    mapping.AddMappingItem(nBaseIndex, 0x31, DataNameType.Lq, 1.0);
                    mapping.AddMappingItem(nBaseIndex, 0x33, DataNameType.MOT_NR_GEAR_INERT, 1.0);
                    // 0x2004 holds the current items here, paralleling 0x8012 under MDP742.
                    int nBaseIndex2 = 0x2004 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mapping.AddMappingItem(nBaseIndex2, 0x11, DataNameType.Inrms, 1);
                    mapping.AddMappingItem(nBaseIndex2, 0x12, DataNameType.Iprms, 1);                    
                    motorMappingList.Add(mapping);
                }
            }
            return mapping;
        }

        /// <summary>
        /// The cached entry is matched on protocol and channel.
        /// </summary>
        public static MotorBrakeDataSheetMapping GetMotorBrakeDataSheetMapping(EcProtocolType protocalType, int nChn)
        {
            // A miss builds the entry for either handled protocol; any other protocol returns null
            // without adding to the list.
            MotorBrakeDataSheetMapping mapping = motorBrakeMappingList.FirstOrDefault((m) =>
            {
                return m.ProtocalType == protocalType && m.Channel == nChn;
            });
            if (mapping == null)
            {
                if (protocalType == EcProtocolType.CoE_MDP742 || protocalType == EcProtocolType.CoE_DS402)
                {
                    mapping = new MotorBrakeDataSheetMapping(protocalType, nChn, 0);
                    // Starts from the MDP742 address and replaces it only for DS402; these are the
                    // same Inrms and Iprms objects the motor mapping reads.
                    int nIndex = 0x8012 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                    if (protocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x2004 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    }
                    mapping.AddMappingItem(nIndex, 0x11, DataNameType.Inrms, 1);
                    mapping.AddMappingItem(nIndex, 0x12, DataNameType.Iprms, 1);
                    motorBrakeMappingList.Add(mapping);
                }
            }
            return mapping;
        }

        public static FeedbackDataSheetMapping GetFeedbackDataSheetMapping(EcProtocolType protocalType,
            AbsolutePositionInterfaceType absInterface, RelativePositionInterfaceType relInterface,
            FeedbackTypeFeedbackUse feedbackUse, bool isRotary, int nChn)
        {
            // The cache key does not include relInterface, so a cached entry for the other fields
            // is returned whatever relative interface is passed.
            FeedbackDataSheetMapping mapping = feedbackMappingList.FirstOrDefault((m) =>
            {
                return m.ProtocalType == protocalType && m.AbsoluteInterface == absInterface &&
                        m.IsRotary == isRotary && m.FeedbackUse == feedbackUse && m.Channel == nChn;
            });
            if (mapping == null)
            {
                // Only a rotary Item2EnDat21 absolute interface paired with an Item1Sinecosine1Vpp
                // relative interface is built; every other combination returns null and caches
                // nothing.
                if (isRotary && absInterface == AbsolutePositionInterfaceType.Item2EnDat21 && relInterface == RelativePositionInterfaceType.Item1Sinecosine1Vpp)
                {
                    mapping = new FeedbackDataSheetMapping(protocalType, absInterface, relInterface, feedbackUse, isRotary, nChn);
                    // Defaults to the MDP742 object and switches to 0x2000 only for DS402; any
                    // other protocol keeps the MDP742 address.
                    int nBaseIndex = 0x8008 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                    if (protocalType == EcProtocolType.CoE_DS402)
                    {
                        nBaseIndex = 0x2000 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    }
                    // Adds ABS_LENGTH at subindex 0x13 with 0x04 as its last argument.
                    mapping.AddMappingItem(nBaseIndex, 0x13, FeedbackDataNameType.ABS_LENGTH, 0x04);
                    feedbackMappingList.Add(mapping);
                }
            }
            return mapping;
        }

        /// <summary>
        /// Returns null for an Unknown protocol or for a tree node that is neither a TcDMDrive nor
        /// a DMInverterChannelType.
        /// </summary>
        internal static TcDMDriveWatchLog NewWatchLog(IDriveTree drvTree, EcProtocolType protocalType)
        {
            if (protocalType == EcProtocolType.Unknown)
            {
                return null;
            }

            if (drvTree is TcDMDrive)
            {
                // The drive-level log is created with null, unlike the channel branch which passes
                // the channel id, and every lookup here uses channel 0.
                TcDMDriveWatchLog watchLog = new TcDMDriveWatchLog(null);
                Tuple<int, int>  tuple = GetIndexSubIndex(drvTree, protocalType, "ProductCode", 0);
                // Items appear in the order they are added: type, serial number, BIC, firmware
                // version, then the two optional entries.
                watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                {
                    Alias = "Type",
                    WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                });
                tuple = GetIndexSubIndex(drvTree, protocalType, "SerialNr", 0);
                watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                {
                    Alias = "Serial Nr",
                    WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                });
                tuple = GetIndexSubIndex(drvTree, protocalType, "BIC", 0);
                watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                {
                    Alias = "BIC",
                    WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                });
                tuple = GetIndexSubIndex(drvTree, protocalType, "FirmwareVersion", 0);
                watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                {
                    Alias = "Firmware version",
                    WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                });
                // A null tuple from GetIndexSubIndex leaves this entry out of the list.
                tuple = GetIndexSubIndex(drvTree, protocalType, "PowerSupply_DcLinkVoltage_Online", 0);
                if (tuple != null)
                {
                    watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "DC link voltage",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                    });
                }
                tuple = GetIndexSubIndex(drvTree, protocalType, "AmplifierTemperature", 0);
                if (tuple != null)
                {
                    watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Amplifier temperature",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                    });
                }
                return watchLog;
            }
            else if (drvTree is DMInverterChannelType)
            {
                // The as cast cannot give null here because the is test on this branch has already
                // passed.
                int nChnId = (drvTree as DMInverterChannelType).ChnId;
                TcDMDriveWatchLog watchLog = new TcDMDriveWatchLog(nChnId);
                Tuple<int, int> tuple = GetIndexSubIndex(drvTree, protocalType, "DriveStatus", nChnId);
                // Every channel item is optional: each one that GetIndexSubIndex cannot resolve
                // for this channel is skipped, so the log may come back with no items.
                if (tuple != null)
                {
                    watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Status word",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                    });
                }
                tuple = GetIndexSubIndex(drvTree, protocalType, "Controller_OperationMode", nChnId);
                if (tuple != null)
                {
                    watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Actual operation mode",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                    });
                }
                tuple = GetIndexSubIndex(drvTree, protocalType, "VelocityControl_VeloFeedback", nChnId);
                if (tuple != null)
                {
                    watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Actual velocity",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                    });
                }
                tuple = GetIndexSubIndex(drvTree, protocalType, "TorqueControl_TAct", nChnId);
                if (tuple != null)
                {
                    watchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Actual torque",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = tuple.Item1, SubIndex = tuple.Item2 }
                    });
                }
                return watchLog;
            }
            return null;
        }
    }
}
