/*
 * Translates drive-manager settings for motor, feedback, brake, filters, modulo, probe units and
 * controllers into CoE object-dictionary entries for one drive family, in either a CoE_MDP742 or a
 * CoE_DS402 layout of index and subindex. GetIndexSubIndex is the central table from parameter
 * name to object, and most other methods resolve names through it via GetParamterPerDMPropName,
 * then read or write the matching CoEDataItem in TcLogic's offline parameter list. Write paths
 * change an item's SetValue, ensure a CoE init command in TcLogic.Startuplist, often copy that
 * command into a DMCalcCoE record, and save the startup list. Read paths go the other way and fill
 * model blocks from drive values. Three static lists cache datasheet mappings per protocol; they
 * are filled on first request and shared by all instances.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib.Exceptions;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Drive helper built on EL7TcDriveHelperBase. Instance methods work through the TcLogic handed
    /// to the constructor. The three mapping caches below are static, so every instance and every
    /// protocol shares them.
    /// </summary>
    public class AMI8000TcHelper : EL7TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Passes tcLogic to the base constructor. This class declares no instance fields of its
        /// own, so all per-instance state it touches comes through TcLogic.
        /// </summary>
        public AMI8000TcHelper(TwinCATLogic tcLogic)
            : base(tcLogic)
        {
        }

        /// <summary>
        /// Motor datasheet mappings, one per protocol and construction type that
        /// GetMotorDataSheetMapping has built. Entries are added on first use and never removed, so
        /// later callers get the very same mapping object back, and any change made to a returned
        /// mapping is seen by all of them.
        /// </summary>
        static List<MotorDataSheetMapping> motorMappingList = new List<MotorDataSheetMapping>();
        /// <summary>
        /// Brake datasheet mappings, one per protocol. GetMotorBrakeDataSheetMapping fills this
        /// list on first use and returns the cached object on later calls.
        /// </summary>
        static List<MotorBrakeDataSheetMapping> motorBrakeMappingList = new List<MotorBrakeDataSheetMapping>();
        /// <summary>
        /// Feedback datasheet mappings, keyed by protocol, absolute interface, feedback use and
        /// rotary flag. Only combinations that GetFeedbackDataSheetMapping knows how to build ever
        /// end up in this list.
        /// </summary>
        static List<FeedbackDataSheetMapping> feedbackMappingList = new List<FeedbackDataSheetMapping>();

        /// <summary>
        /// Returns the cached mapping between motor datasheet names and CoE objects for
        /// protocalType and contrType, and builds it on the first request. Only SyncRot is built,
        /// and only for CoE_MDP742 or CoE_DS402. Any other combination returns null unless a
        /// matching entry is already in the cache. Both layouts list the same sixteen datasheet
        /// names. They differ in the objects used (0x8011/0x8012 versus 0x2003/0x2004) and in Lq,
        /// which the DS402 layout places in 0x6075:0.
        /// </summary>
        public static MotorDataSheetMapping GetMotorDataSheetMapping(EcProtocolType protocalType, ConstrTypeType contrType)
        {
            // The lookup comes first, so repeated calls return the same instance and the list
            // gains at most one entry per pair built below.
            MotorDataSheetMapping dsMapping = motorMappingList.FirstOrDefault(m => m.ProtocalType == protocalType && m.MotorConstructType == contrType);
            // On a cache miss for any construction type other than SyncRot, control falls through
            // to the return with dsMapping still null.
            if (dsMapping == null && contrType == ConstrTypeType.SyncRot)
            {
                if (protocalType == EcProtocolType.CoE_MDP742)
                {
                    // The mapping starts empty. Every AddMappingItem call ties one index and
                    // subindex to a datasheet name. Its last argument is 1 for every item except
                    // J, which gets 10000000.
                    dsMapping = new MotorDataSheetMapping(protocalType, contrType, 0, 0);
                    dsMapping.AddMappingItem(0x8011, 0x11, DataNameType.R, 1);
                    dsMapping.AddMappingItem(0x8011, 0x12, DataNameType.Lq, 1);
                    dsMapping.AddMappingItem(0x8011, 0x13, DataNameType.KLSPEICHER, 1);
                    // MechComOffs is the only motor item with conversion expressions, so the
                    // returned item is kept in order to set them.
                    DataSheetMappingItem<DataNameType> dsItem = dsMapping.AddMappingItem(0x8011, 0x15, DataNameType.MechComOffs, 1);   //Commutation position offset
                    // Expr is written in terms of the database variable and BackExpr in terms of
                    // the parameter variable, so the two apply opposite offsets. A datasheet
                    // offset of 30 becomes 300 on the drive, and 300 read back becomes 30 again.
                    // SetCalMotorDataPara writes 270 directly when the datasheet has no offset,
                    // which is what a datasheet value of 0 would give.
                    dsItem.Expr = string.Format("{0}+270", dsItem.DatabaseVariable);
                    dsItem.BackExpr = string.Format("{0}-270", dsItem.ParaVariable);
                    dsMapping.AddMappingItem(0x8011, 0x16, DataNameType.kT, 1);
                    dsMapping.AddMappingItem(0x8011, 0x18, DataNameType.J, 10000000);
                    dsMapping.AddMappingItem(0x8011, 0x19, DataNameType.Iprms, 1);
                    dsMapping.AddMappingItem(0x8011, 0x1B, DataNameType.Nmax, 1);
                    dsMapping.AddMappingItem(0x8011, 0x2B, DataNameType.ConstrType, 1);
                    dsMapping.AddMappingItem(0x8011, 0x2C, DataNameType.PolePairs, 1);
                    dsMapping.AddMappingItem(0x8011, 0x2D, DataNameType.Mtc, 1);
                    dsMapping.AddMappingItem(0x8011, 0x30, DataNameType.CEJEXT, 1);
                    dsMapping.AddMappingItem(0x8011, 0x31, DataNameType.CEDEGRESIST, 1);
                    // These two items sit in the second object, 0x8012. They repeat the entries
                    // that GetMotorBrakeDataSheetMapping builds for the same protocol.
                    dsMapping.AddMappingItem(0x8012, 0x11, DataNameType.DRVVELOMAXIDC, 1);
                    dsMapping.AddMappingItem(0x8012, 0x12, DataNameType.DRVVELOMAXIQC, 1);

                    // The mapping is cached only after all of its items are added, so later
                    // lookups never see a partly built mapping from this method.
                    motorMappingList.Add(dsMapping);
                }
                // This test is separate from the MDP742 one above. The protocol values are
                // distinct, so at most one of the two blocks runs.
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    dsMapping = new MotorDataSheetMapping(protocalType, contrType, 0, 0);
                    dsMapping.AddMappingItem(0x2003, 0x11, DataNameType.R, 1);
                    // Lq is the one item that leaves the 0x2003 object in this layout. It uses
                    // profile object 0x6075 subindex 0, the same pair GetIndexSubIndex returns for
                    // MotorRatedCurrent under DS402.
                    dsMapping.AddMappingItem(0x6075, 0x0, DataNameType.Lq, 1);
                    dsMapping.AddMappingItem(0x2003, 0x13, DataNameType.KLSPEICHER, 1);
                    DataSheetMappingItem<DataNameType> dsItem = dsMapping.AddMappingItem(0x2003, 0x15, DataNameType.MechComOffs, 1);   //Commutation position offset
                    dsItem.Expr = string.Format("{0}+270", dsItem.DatabaseVariable);
                    dsItem.BackExpr = string.Format("{0}-270", dsItem.ParaVariable);
                    dsMapping.AddMappingItem(0x2003, 0x16, DataNameType.kT, 1);
                    dsMapping.AddMappingItem(0x2003, 0x18, DataNameType.J, 10000000);
                    dsMapping.AddMappingItem(0x2003, 0x19, DataNameType.Iprms, 1);
                    dsMapping.AddMappingItem(0x2003, 0x1B, DataNameType.Nmax, 1);
                    dsMapping.AddMappingItem(0x2003, 0x2B, DataNameType.ConstrType, 1);
                    dsMapping.AddMappingItem(0x2003, 0x2C, DataNameType.PolePairs, 1);
                    dsMapping.AddMappingItem(0x2003, 0x2D, DataNameType.Mtc, 1);
                    dsMapping.AddMappingItem(0x2003, 0x30, DataNameType.CEJEXT, 1);
                    dsMapping.AddMappingItem(0x2003, 0x31, DataNameType.CEDEGRESIST, 1);
                    dsMapping.AddMappingItem(0x2004, 0x11, DataNameType.DRVVELOMAXIDC, 1);
                    dsMapping.AddMappingItem(0x2004, 0x12, DataNameType.DRVVELOMAXIQC, 1);

                    motorMappingList.Add(dsMapping);
                }
            }
            // Returns the cached or newly built mapping, or null when no layout applies.
            return dsMapping;
        }
        /// <summary>
        /// Returns the cached brake-datasheet mapping for protocalType, and builds it on first use.
        /// Unlike the motor mapping, it is built for any protocol value: DS402 uses index 0x2004,
        /// and every other value uses 0x8012, each with subindices 0x11 and 0x12.
        /// </summary>
        public static MotorBrakeDataSheetMapping GetMotorBrakeDataSheetMapping(EcProtocolType protocalType)
        {
            // Protocol is the only key, so one mapping per protocol value is ever created here.
            MotorBrakeDataSheetMapping dsMapping = motorBrakeMappingList.FirstOrDefault(m => m.ProtocalType == protocalType);
            if (dsMapping == null)
            {
                dsMapping = new MotorBrakeDataSheetMapping(protocalType, 0, 0);
                int nIndex = 0x8012;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2004;
                }
                // Both items use the same index. Only the subindex separates the two datasheet
                // names.
                dsMapping.AddMappingItem(nIndex, 0x11, DataNameType.DRVVELOMAXIDC, 1);
                dsMapping.AddMappingItem(nIndex, 0x12, DataNameType.DRVVELOMAXIQC, 1);
                motorBrakeMappingList.Add(dsMapping);
            }
            return dsMapping;
        }

        /// <summary>
        /// Returns the cached feedback-datasheet mapping for the four-part key, and builds it on
        /// the first request. Only a rotary feedback with the Item30Privalixinternal interface is
        /// built. Linear feedbacks and other interfaces return null. feedbackUse is part of the
        /// cache key but does not change the items, so each feedback use gets its own mapping with
        /// identical content.
        /// </summary>
        public static FeedbackDataSheetMapping GetFeedbackDataSheetMapping(EcProtocolType protocalType, AbsolutePositionInterfaceType absInterface, FeedbackTypeFeedbackUse feedbackUse, bool isRotary)
        {
            // All four key parts must match. A request that differs only in feedbackUse misses the
            // cache and builds a separate entry.
            FeedbackDataSheetMapping dsMapping = feedbackMappingList.FirstOrDefault(m => m.ProtocalType == protocalType && m.AbsoluteInterface == absInterface && m.IsRotary == isRotary && m.FeedbackUse == feedbackUse);
            if (dsMapping == null)
            {
                if (isRotary)
                {
                    if (absInterface == AbsolutePositionInterfaceType.Item30Privalixinternal)
                    {
                        // The relative interface is fixed to none, matching the completion calls
                        // elsewhere in this class that also pass Item0Nointerface.
                        dsMapping = new FeedbackDataSheetMapping(protocalType, absInterface, RelativePositionInterfaceType.Item0Nointerface, feedbackUse, isRotary, 0);
                        int nIndex = 0x8000;
                        if (protocalType == EcProtocolType.CoE_DS402)
                        {
                            nIndex = 0x2010;
                        }
                        // Subindices 18 and 19 are 0x12 and 0x13. These are the same objects that
                        // GetIndexSubIndex returns for Feedback1_SingleTurnBits and
                        // Feedback1_MutiTurnBits.
                        dsMapping.AddMappingItem(nIndex, 18, FeedbackDataNameType.RelativePositonData_ResolutionPerRotation, 1);
                        dsMapping.AddMappingItem(nIndex, 19, FeedbackDataNameType.GearRatio, 1);
                        feedbackMappingList.Add(dsMapping);
                    }
                }
            }
            return dsMapping;
        }

        /// <summary>
        /// Builds the watch-log item list for a drive-tree node. The TcDMDrive root gets identity
        /// and supply values. A DMInverterChannelType channel gets status word, operation mode,
        /// velocity and torque. Any other node type, or an Unknown protocol, gives null. Every item
        /// stores only the CoE index and subindex found through GetIndexSubIndex, under a display
        /// alias.
        /// </summary>
        internal static TcDMDriveWatchLog NewWatchLog(IDriveTree drvTree, EcProtocolType protocalType)
        {
            // This early return also guarantees a tuple for the four identity lookups below.
            // GetIndexSubIndex returns null for those names only when the protocol is Unknown.
            if (protocalType == EcProtocolType.Unknown)
            {
                return null;
            }
            // The node type decides which set of items is built. A node that is neither type falls
            // through to the final null.
            if (drvTree is TcDMDrive)
            {
                // The device-level log is created without a channel id.
                TcDMDriveWatchLog tcDMDriveWatchLog = new TcDMDriveWatchLog(null);

                // ProductCode, SerialNr, BIC and FirmwareVersion map to the fixed pairs 0x1018:2,
                // 0x1018:4, 0x10E2:1 and 0x100A:0 for every protocol. That is why these four are
                // added without a null check.
                Tuple<int, int> idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "ProductCode");
                tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                {
                    Alias = "Type",
                    WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                });

                idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "SerialNr");
                tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                {
                    Alias = "Serial Nr",
                    WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                });

                idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "BIC");
                tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                {
                    Alias = "BIC",
                    WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                });

                idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "FirmwareVersion");
                tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                {
                    Alias = "Firmware version",
                    WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                });

                // Supply values depend on the protocol: 0x9010 by default and 0x2040 under DS402,
                // at subindex 18 for the DC link voltage and 17 for the temperature. The item is
                // skipped when no pair comes back.
                idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "PowerSupply_DcLinkVoltage_Online");
                if (idxSubIdx != null)
                {
                    tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "DC link voltage",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                    });
                }

                idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "AmplifierTemperature");
                if (idxSubIdx != null)
                {
                    tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Amplifier temperature",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                    });
                }
                // The device log is returned with four to six items, depending on which supply
                // values resolved.
                return tcDMDriveWatchLog;
            }
            else if (drvTree is DMInverterChannelType)
            {
                // The channel log is tagged with the channel id converted to int, so its entries
                // can be told apart from other channels.
                TcDMDriveWatchLog tcDMDriveWatchLog = new TcDMDriveWatchLog(((int)(drvTree as DMInverterChannelType).ChnId));

                // The status word resolves to 0x6010:1, or to 0x6041:0 under DS402. Each channel
                // item is added only when a pair exists.
                Tuple<int, int> idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "DriveStatus");
                if (idxSubIdx != null)
                {
                    tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Status word",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                    });
                }

                // The operation mode resolves to 0x7010:3, or to 0x6060:0 under DS402.
                idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "Controller_OperationMode");
                if (idxSubIdx != null)
                {
                    tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Actual operation mode",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                    });
                }

                // The velocity feedback resolves to 0x6010:7, or to 0x606C:0 under DS402.
                idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "VelocityControl_VeloFeedback");
                if (idxSubIdx != null)
                {
                    tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Actual velocity",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                    });
                }

                // The actual torque resolves to 0x6010:8, or to 0x6077:0 under DS402.
                idxSubIdx = GetIndexSubIndex(drvTree, protocalType, "TorqueControl_TAct");
                if (idxSubIdx != null)
                {
                    tcDMDriveWatchLog.WathLogItems.Add(new TcDMDriveWatchLogItem()
                    {
                        Alias = "Actual torque",
                        WatchLogParaCoE = new TcDMDriveWatchLogParaCoE() { Index = idxSubIdx.Item1, SubIndex = idxSubIdx.Item2 }
                    });
                }

                return tcDMDriveWatchLog;
            }
            // Reached for nodes that are neither the drive root nor a channel.
            return null;
        }

        /// <summary>
        /// Maps a drive-manager parameter name to a CoE (index, subindex) pair for this drive.
        /// Branches are tested in order and the first match returns. Prefix tests match any name
        /// that starts with the prefix. For most names the non-DS402 pair is set first and then
        /// replaced when protocalType is CoE_DS402, so any protocol other than DS402 and Unknown
        /// gets the first layout. A null result means the name has no object here, either
        /// explicitly or because no branch matched.
        /// </summary>
        public static Tuple<int, int> GetIndexSubIndex(IDriveTree drvTree, EcProtocolType protocalType, string propName)
        {
            // Unknown gives null for every name, including the fixed identity objects below.
            if (protocalType == EcProtocolType.Unknown)
            {
                return null;
            }
            // These two locals are filled by the protocol-dependent branches and returned as a new
            // tuple. A branch that does not set the subindex returns 0.
            int nIndex = 0;
            int nSubIndex = 0;
            // Identity objects use the same pair for every protocol, so these branches return at
            // once without the DS402 check.
            if (propName == "HardwareVersion")
            {
                return new Tuple<int, int>(0x1009, 0);
            }
            else if (propName == "FirmwareVersion")
            {
                return new Tuple<int, int>(0x100A, 0);
            }
            else if (propName == "ProductCode")
            {
                return new Tuple<int, int>(0x1018, 2);
            }
            else if (propName == "SerialNr")
            {
                return new Tuple<int, int>(0x1018, 4);
            }
            else if (propName == "BIC")
            {
                return new Tuple<int, int>(0x10E2, 1);
            }
            else if (propName == "PowerSupply_DcLinkVoltage_Online")
            {
                // Subindex 18 here is decimal. AxisModule_DcLinkVoltage_Online further down
                // resolves to the same pair.
                nIndex = 0x9010;
                nSubIndex = 18;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2040;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "AmplifierTemperature")
            {
                nIndex = 0x9010;
                nSubIndex = 17;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2040;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "DriveStatus")
            {
                // DriveStatus changes both index and subindex under DS402, to 0x6041:0. Every
                // entry that moves into the 0x60xx profile range under DS402 drops its subindex to
                // 0 the same way.
                nIndex = 0x6010;
                nSubIndex = 1;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6041;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "AxisModule_DcLinkVoltage_Online")
            {
                nIndex = 0x9010;
                nSubIndex = 18;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2040;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "MaxAllowedMainVoltage")
            {
                // The three voltage limits are the consecutive subindices 25, 26 and 27 of 0x8010,
                // or of 0x2002 under DS402.
                nIndex = 0x8010;
                nSubIndex = 25;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "MinDcLinkVoltage")
            {
                nIndex = 0x8010;
                nSubIndex = 26;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "MaxDcLinkVoltage")
            {
                nIndex = 0x8010;
                nSubIndex = 27;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "ConfiguredChannelRatedCurrent")
            {
                // The subindices are written as sums: 1 + 17 gives 18 for the rated current, and 1
                // + 16 gives 17 for the peak current. Only the index changes under DS402.
                nIndex = 0x801F;
                nSubIndex = 1 + 17;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2020;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "ConfiguredChannelPeakCurrent")
            {
                nIndex = 0x801F;
                nSubIndex = 1 + 16;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2020;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "AxisMain_InvertFeedback1")
            {
                // Inverting feedback 1 is subindex 1 of the feedback object, 0x8000 or 0x2010.
                // SetFeedbackCalcParameter uses this name for the commutation feedback.
                nIndex = 0x8000;
                nSubIndex = 1;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2010;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "AxisMain_ForceMotorBrake")
            {
                // Forcing the brake and the brake status live in different objects: 0x8012:1
                // versus 0x9010:0x28, or 0x2004 and 0x2040 under DS402.
                nIndex = 0x8012;
                nSubIndex = 1;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2004;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "AxisMain_MotorBrakeStatus")
            {
                nIndex = 0x9010;
                nSubIndex = 0x28;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2040;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "AxisMain_DrvPosResoFb1_Num")
            {
                // Explicit null. GetPositionResolutionNumDenom in this class computes its
                // numerator from Feedback1_SingleTurnBits instead.
                return null;
            }
            else if (propName == "Controller_OperationMode")
            {
                // The operation mode is the parameter that GetOperationModeParameters hands out
                // and that the watch log reads.
                nIndex = 0x7010;
                nSubIndex = 3;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6060;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "CurrentControl_Kp")
            {
                // CurrentControl_Kp and TorqueControl_Kp resolve to the same object, 0x8010:19,
                // and both Tn names to 0x8010:18. Writing either name therefore changes the same
                // drive value, and SetICtrlParameter works through the CurrentControl names.
                nIndex = 0x8010;
                nSubIndex = 19;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "CurrentControl_Tn")
            {
                nIndex = 0x8010;
                nSubIndex = 18;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.MaxApplicationTorqueForce)
            {
                // MaxApplicationTorqueForce and TorqueControl_TMax share 0x7010:0x0B, or 0x6072:0
                // under DS402. TrySetDriveManagerParameter writes this object with the value from
                // CalculateAppMaxTorqueInPermil.
                nIndex = 0x7010;
                nSubIndex = 0x0b;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6072;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "MaxApplicationSpeed")
            {
                // Under MDP742 this is the same pair as the Nmax item in the motor datasheet
                // mapping. DS402 moves it to 0x6080:0 rather than to 0x2003:0x1B.
                nIndex = 0x8011;
                nSubIndex = 0x1B;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6080;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "CommutationOffs")
            {
                // Same object as the MechComOffs datasheet item. The 270 written by
                // SetCalMotorDataPara and a converted datasheet offset therefore end up in one
                // place.
                nIndex = 0x8011;
                nSubIndex = 0x15;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2003;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "MotorPeakCurrent")
            {
                nIndex = 0x8011;
                nSubIndex = 0x11;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2003;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "MotorRatedCurrent")
            {
                nIndex = 0x8011;
                nSubIndex = 0x12;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6075;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "MotorTorqueConstant")
            {
                nIndex = 0x8011;
                nSubIndex = 0x16;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2003;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "PositionControl_Kv")
            {
                // Kv of the position controller is subindex 0x17 of the controller settings object
                // 0x8010, or of 0x2002 under DS402.
                nIndex = 0x8010;
                nSubIndex = 0x17;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "PositionControl_T")
            {
                // Names marked not applicable return null. GetParamterPerDMPropName then gives a
                // null parameter, and callers skip the name.
                return null;//not applicable
            }
            else if (propName == "PositionControl_PSet")
            {
                // The position setpoint resolves to 0x7010:5, or to 0x607A:0 under DS402.
                nIndex = 0x7010;
                nSubIndex = 5;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x607A;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "PositionControl_IPOL_Type")
            {
                return null;//not applicable
            }
            else if (propName == "PositionControl_Accel_FeedForward_K")
            {
                // The acceleration feed-forward values use subindices 0x6D and 0x6E, and the
                // velocity feed-forward gain uses 0x57, all in 0x8010 (0x2002 under DS402).
                nIndex = 0x8010;
                nSubIndex = 0x6D;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "PositionControl_Accel_FeedForward_T")
            {
                nIndex = 0x8010;
                nSubIndex = 0x6E;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "PositionControl_Torque_FeedForward")
            {
                return null;//not applicable
            }
            else if (propName == "PositionControl_Velo_FeedForward_K")
            {
                nIndex = 0x8010;
                nSubIndex = 0x57;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "PositionControl_Velo_FeedForward_T")
            {
                return null;//not applicable
            }
            else if (propName == "PositionControl_Velo_FeedForward")
            {
                return null;//not applicable
            }
            else if (propName == "PositionControl_FollowingDistance")
            {
                // The following distance resolves to 0x6010:6, or to 0x60F4:0 under DS402.
                nIndex = 0x6010;
                nSubIndex = 6;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x60F4;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "PosActFb1")
            {
                // The actual position of feedback 1 resolves to 0x6000:0x11, or to 0x6064:0 under
                // DS402.
                nIndex = 0x6000;
                nSubIndex = 0x11;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6064;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);

            }
            else if (propName == "PositionControl_EffPosCmd")
            {
                return null;//not applicable
            }
            else if (propName == DriveManagerParaNames.InterpolatedVeloDemmandValue)
            {
                return null;//not applicable
            }
            else if (propName == DriveManagerParaNames.InterpolatedTorqueDemmandValue)
            {
                return null;//not applicable
            }
            else if (propName == "VelocityControl_Kp")
            {
                // The velocity controller values are subindices 0x15 (Kp) and 0x14 (Tn) of 0x8010.
                // SetVCtrlParameter and SuggestVCtrlKpTn write them under these names.
                nIndex = 0x8010;
                nSubIndex = 0x15;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "VelocityControl_Tn")
            {
                nIndex = 0x8010;
                nSubIndex = 0x14;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);

            }
            else if (propName == "VelocityControl_VeloFeedback")
            {
                nIndex = 0x6010;
                nSubIndex = 0x7;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x606C;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.VelocityControl_VeloDemmandValue)
            {
                return null;//not applicable
            }
            else if (propName == "VelocityControl_EffVeloCmdValue")
            {
                return null;//not applicable
            }
            else if (propName == "VelocityControl_VeloError")
            {
                return null;//not applicable
            }
            else if (propName == "VelocityControl_Vmax")
            {
                // Subindices 49 and 51 are decimal, that is 0x31 and 0x33. SetCalMotorDataPara
                // writes the standstill threshold for motors with a brake.
                nIndex = 0x8010;
                nSubIndex = 49;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "VelocityControl_VeloStandStill")
            {
                nIndex = 0x8010;
                nSubIndex = 51;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);

            }
            else if (propName == "VelocityControl_VeloStandStillTime")
            {
                // Explicit null. The standstill time has no object for this drive.
                return null;
            }
            else if (propName == "VelocityControl_ObserverDamping")
            {
                return null;//not applicable
            }
            else if (propName == "VelocityControl_ObserverBandwidth")
            {
                // The observer values live in the feedback object 0x8000 (0x2010 under DS402), at
                // subindices 20 and 21, not in the controller object.
                nIndex = 0x8000;
                nSubIndex = 20;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2010;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "VelocityControl_ObserverFeedforward")
            {
                nIndex = 0x8000;
                nSubIndex = 21;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2010;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.Modulo_MinPositionRange)
            {
                // The modulo range limits are 0x8000 subindices 27 and 28. Under DS402 they move
                // to 0x607B subindices 1 and 2.
                nIndex = 0x8000;
                nSubIndex = 27;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x607B;
                    nSubIndex = 1;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);

            }
            else if (propName == DriveManagerParaNames.Modulo_MaxPositionRange)
            {
                nIndex = 0x8000;
                nSubIndex = 28;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x607B;
                    nSubIndex = 2;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.GearRatioMotorSide||propName=="AxisMain_DrvGearRatioFb1_Rm")
            {
                // Both the drive-manager name and the AxisMain alias resolve here. DS402 uses
                // 0x6091:1 for the motor side and 0x6091:2 for the load side.
                nIndex = 0x8000;
                nSubIndex = 25;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6091;
                    nSubIndex = 1;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);

            }
            else if (propName == DriveManagerParaNames.GearRatioLoadSide || propName == "AxisMain_DrvGearRatioFb1_Rg")
            {
                // The load-side ratio follows the motor-side ratio at subindex 26.
                nIndex = 0x8000;
                nSubIndex = 26;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6091;
                    nSubIndex = 2;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);

            }
            else if (propName == DriveManagerParaNames.Modulo_DataStorage)
            {
                // The modulo storage mode is 0x8000:9, or 0x2010:9 under DS402. Mode 0 means off
                // in TrySetDriveManagerParameter.
                nIndex = 0x8000;
                nSubIndex = 9;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2010;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_MemorySource_n))
            {
                int nFeedback = 0;
                int nStrIndex = DriveManagerParaNames.PositionOffset_MemorySource_n.Length;
                if (nStrIndex < propName.Length)
                {
                    // int.TryParse sets the out value to 0 when the character is not a digit, so
                    // such names count as feedback 0.
                    int.TryParse(propName[nStrIndex].ToString(), out nFeedback);
                }

                // Memory source of feedback 0 is 0x8000:13, or 0x2010:13 under DS402.
                if (nFeedback == 0)
                {
                    nIndex = 0x8000;
                    nSubIndex = 13;
                    if (protocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x2010;
                    }
                    return new Tuple<int, int>(nIndex, nSubIndex);
                }
            }
            else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_NewValue_n))
            {
                int nFeedback = 0;
                int nStrIndex = DriveManagerParaNames.PositionOffset_NewValue_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nFeedback);
                }
                if (nFeedback == 0)
                {
                    nIndex = 0x8000;
                    nSubIndex = 23;
                    if (protocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x2010;
                    }
                    return new Tuple<int, int>(nIndex, nSubIndex);
                }
            }
            else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_Enc_MemoryCommand_n))
            {
                int nFeedback = 0;
                int nStrIndex = DriveManagerParaNames.PositionOffset_Enc_MemoryCommand_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nFeedback);
                }

                if (nFeedback == 0)
                {
                    // nSubIndex is not assigned in this branch, so it keeps its initial 0 for both
                    // protocols.
                    nIndex = 0xB001;
                    if (protocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x2019;
                    }
                    return new Tuple<int, int>(nIndex, nSubIndex);
                }
            }
            else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_Enc_NewValue_n))
            {
                int nFeedback = 0;
                int nStrIndex = DriveManagerParaNames.PositionOffset_Enc_NewValue_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nFeedback);
                }
                if (nFeedback == 0)
                {
                    // The encoder new value is 0x9008:32, or 0x2058:32 under DS402.
                    nIndex = 0x9008;
                    nSubIndex = 32;
                    if (protocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x2058;
                    }
                    return new Tuple<int, int>(nIndex, nSubIndex);
                }
            }
            else if (propName == "VelocityControl_ObserverCorrectionFactorTorqueToAccel")
            {
                return null;//not applicable
            }
            else if (propName == "VelocityControl_ObserverMode")
            {
                return null;//not applicable
            }
            else if (propName == DriveManagerParaNames.VelocitySet)
            {

                // The velocity setpoint resolves to 0x7010:6, or to 0x60FF:0 under DS402.
                nIndex = 0x7010;
                nSubIndex = 6;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x60FF;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);

            }
            else if (propName == DriveManagerParaNames.VelocitySetAdd)
            {
                return null;//not applicable
            }
            else if (propName == DriveManagerParaNames.Acceleration)
            {
                return null;//not applicable
            }
            else if (propName == DriveManagerParaNames.Deceleration)
            {
                return null;//not applicable
            }
            else if (propName == "TorqueControl_Kp")
            {
                // These two names share objects with the CurrentControl Kp and Tn names above.
                nIndex = 0x8010;
                nSubIndex = 19;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "TorqueControl_Tn")
            {
                nIndex = 0x8010;
                nSubIndex = 18;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "TorqueControl_TAct")
            {
                // The actual torque is the object that the channel watch log reads.
                nIndex = 0x6010;
                nSubIndex = 8;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6077;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TMaxPlus)
            {
                // The positive and negative torque limits are 0x7010 subindices 0x10 and 0x11.
                // Under DS402 they become 0x60E0:0 and 0x60E1:0.
                nIndex = 0x7010;
                nSubIndex = 0x10;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x60E0;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TMaxMinus)
            {
                nIndex = 0x7010;
                nSubIndex = 0x11;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x60E1;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TMax)
            {
                nIndex = 0x7010;
                nSubIndex = 0xB;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6072;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TorqueDemmandValue)
            {
                // Explicit null for this drive.
                return null;//not applicable in AMI8000
            }
            else if (propName == DriveManagerParaNames.TorqueSetAdd)
            {
                return null;//not applicable
            }
            else if (propName == DriveManagerParaNames.TorqueSet)
            {
                // The torque setpoint resolves to 0x7010:9, or to 0x6071:0 under DS402.
                nIndex = 0x7010;
                nSubIndex = 0x9;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x6071;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.CurrentControl_EffCurrent)
            {
                return null;//not applicable AMI8000
            }
            else if (propName == DriveManagerParaNames.CurrentControl_ActualTorqueGeneratingCurrent)
            {
                return null;//not applicable AMI8000
            }
            else if (propName == DriveManagerParaNames.TorqueControl_LimitedTorqueDemandValue)
            {
                return null;//not applicable 
            }
            else if (propName == DriveManagerParaNames.TorqueControll_FilteredTorqueDemandValue)
            {
                return null;//not applicable
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_Type_n))
            {
                int nFilter = 0;
                int nStrIndex = DriveManagerParaNames.Filter_Type_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nFilter);
                }
                nIndex = 0x8013;
                // Worked case: filter 1 gives 0x14 + 5 = 0x19.
                nSubIndex = 0x14 + nFilter * 5;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2005;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_LowPassFrequency_n))
            {
                int nFilter = 0;
                int nStrIndex = DriveManagerParaNames.Filter_LowPassFrequency_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nFilter);
                }
                nIndex = 0x8013;
                // The low-pass frequency starts at 0x10, so filter 1 gives 0x15.
                nSubIndex = 0x10 + nFilter * 5;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2005;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_LowPassDamping_n))
            {
                int nFilter = 0;
                int nStrIndex = DriveManagerParaNames.Filter_LowPassDamping_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nFilter);
                }
                nIndex = 0x8013;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2005;
                }
                // The damping and high-pass values continue at 0x11, 0x12 and 0x13. Filter 0 thus
                // uses 0x10 to 0x14 and filter 1 uses 0x15 to 0x19, with no overlap.
                nSubIndex = 0x11 + nFilter * 5;
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_HighPassFrequency_n))
            {
                int nFilter = 0;
                int nStrIndex = DriveManagerParaNames.Filter_HighPassFrequency_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nFilter);
                }
                nIndex = 0x8013;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2005;
                }
                // The high-pass frequency is at 0x12 + 5n, so filter 1 gives 0x17.
                nSubIndex = 0x12 + nFilter * 5;
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_HighPassDamping_n))
            {
                int nFilter = 0;
                int nStrIndex = DriveManagerParaNames.Filter_HighPassDamping_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nFilter);
                }
                nIndex = 0x8013;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2005;
                }
                // The high-pass damping is at 0x13 + 5n, so filter 1 gives 0x18.
                nSubIndex = 0x13 + nFilter * 5;
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.ProbeUnit_CtrlWord)
            {
                // The probe control word resolves to 0x7001:1, or to 0x60B8:0 under DS402.
                nIndex = 0x7001;
                nSubIndex = 1;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x60B8;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.ProbeUnit_StatusWord)
            {
                // The probe status word resolves to 0x6001:1, or to 0x60B9:0 under DS402.
                nIndex = 0x6001;
                nSubIndex = 1;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x60B9;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_Source_n))
            {
                // There is no probe source object. The result is null for every suffix.
                return null;
            }
            else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n))
            {
                // Positive and negative edge values take turns. Under MDP742, probe 0 uses
                // 0x6001:0x11 and probe 1 uses 0x6001:0x13. Under DS402 each edge has its own
                // index, 0x60BA for probe 0 and 0x60BC for probe 1. TrySetProbeUnitParameter
                // computes the same pairs itself from the probe ID.
                int nProbeUnit = 0;
                int nStrIndex = DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nProbeUnit);
                }
                nIndex = 0x6001;
                nSubIndex = 0x11 + 2 * nProbeUnit;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x60BA + 2 * nProbeUnit;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n))
            {
                int nProbeUnit = 0;
                int nStrIndex = DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n.Length;
                if (nStrIndex < propName.Length)
                {
                    int.TryParse(propName[nStrIndex].ToString(), out nProbeUnit);
                }
                nIndex = 0x6001;
                // The negative edge is one above the positive edge: 0x12 + 2n, or index 0x60BB +
                // 2n under DS402. Probe 1 therefore gives 0x6001:0x14, or 0x60BD:0.
                nSubIndex = 0x12 + 2 * nProbeUnit;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x60BB + 2 * nProbeUnit;
                    nSubIndex = 0;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == DriveManagerParaNames.ErrorReaction)
            {
                return null;
            }
            else if (propName == DriveManagerParaNames.ErrorReactionDelayTime)
            {
                // The error reaction delay is 0x8012:0x13, or 0x2004:0x13 under DS402.
                // SetCalMotorDataPara writes 0 here for motors with a brake.
                nIndex = 0x8012;
                nSubIndex = 0x13;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2004;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "Feedback1_SingleTurnBits")
            {
                // The single-turn and multi-turn bit counts are 0x12 and 0x13 of the feedback
                // object. These are the same objects as the two feedback datasheet mapping items.
                nIndex = 0x8000;
                nSubIndex = 0x12;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2010;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }
            else if (propName == "Feedback1_MutiTurnBits")
            {
                nIndex = 0x8000;

                nSubIndex = 0x13;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2010;
                }
                return new Tuple<int, int>(nIndex, nSubIndex);
            }

            // Unmatched names end here. So do position-offset names whose suffix is not 0.
            return null;
        }
        /// <summary>
        /// Detects the motor and feedback on a channel. It loads the file "nameplte" over FoE and
        /// builds one ConnectedFeedback from it, together with encoder data read from the drive. It
        /// returns a one-element list when the file loads. It returns null when the node is not a
        /// channel, the file gives null, or anything throws.
        /// </summary>
        public override async Task<List<ConnectedFeedback>> DetectConnectedFeedbackAtChn(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackUse, int? nConnector)
        {
            // Any exception while loading or reading is reported and turns into a null result.
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    {
                        // The file is requested at position 0 with the CoE encoding. A null result
                        // means no nameplate, and the method returns null.
                        var nameplte = await TcLogic.FoELoadFile("nameplte", 0, CoE.Encoding);
                        if (nameplte != null)
                        {
                            // The feedback is taken to be rotary with the internal interface. That
                            // is the only interface GetSupportedFeedbackInterfaces offers, and
                            // only for commutation.
                            AbsolutePositionInterfaceType eFbInterfaceType = AbsolutePositionInterfaceType.Item30Privalixinternal;
                            bool isRotary = true;
                            ConnectedFeedback conFb = new ConnectedFeedback() { AbsPositionInterface = eFbInterfaceType, IsDefault = true, IsRotary = isRotary };
                            conFb.DMMotorType = new DMMotorType();
                            // The nameplate is parsed first, and the motor datasheet is derived
                            // from that parsed nameplate. A nameplate that yields no datasheet
                            // leaves DatabaseType null, so the serial number below is skipped.
                            conFb.ElectronicNameplate = ElectronicDataSheet.GetNamePlate(nameplte, CoE.Encoding);
                            conFb.DMMotorType.DatabaseType = ElectronicDataSheet.GetDSMotorFromNameplate(conFb.ElectronicNameplate, CoE.Encoding);
                            if (conFb.DMMotorType.DatabaseType != null && conFb.DMMotorType.DatabaseType.Parameter != null)
                            {
                                // The motor serial number is taken from the datasheet's SerialNr
                                // parameter, and only when it exists and carries data.
                                DSParameterType dSParameterType = conFb.DMMotorType.DatabaseType.Parameter.FirstOrDefault(p => p.Name == DataNameType.SerialNr);
                                if (dSParameterType != null && dSParameterType.Data != null)
                                {
                                    conFb.DMMotorType.SerialNo = dSParameterType.Data.Value;
                                }
                            }

                            // The offline parameter list is the lookup table for all objects read
                            // below. Uploads refresh individual items in it.
                            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                            // The feedback is marked as coming from feedback memory. Its order
                            // code starts as "xxx" and is replaced below when the encoder name
                            // object can be read.
                            DMFeedbackType dMFeedback = new DMFeedbackType() { DataSource = DMDataSource.FeedbackMemory, FeedbackUse = feedbackUse };
                            dMFeedback.DatabaseType = new FeedbackType() { IsRotary = isRotary, AbsolutePosInterface = eFbInterfaceType, OrderCode = "xxx" };
                            // Feedback datasheet values are read as actual values from the device
                            // through the cached feedback mapping. This is null when no mapping
                            // exists for the interface.
                            dMFeedback.DatabaseParameters = await TryGetFeedbackParameterTypeListFromDevice(_parameters, feedbackUse, WhichValue.ActValue, null, drvChannel.ChnId, eFbInterfaceType, isRotary);
                            // Encoder information object: 0x9009, or 0x2059 under DS402. Subindex
                            // 4 supplies the order code and subindex 3 the serial number.
                            int nIndexEncInfo = 0x9009;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                nIndexEncInfo = 0x2059;
                            }
                            CoEDataItem coeDataItemEncBaseName = LookupCoEDataItem(_parameters, nIndexEncInfo, 4);
                            if (coeDataItemEncBaseName != null)
                            {
                                // Each item is uploaded before GetDisplayValue reads ActValue, so
                                // the strings come from the drive and not from the offline list.
                                await TcLogic.UploadParameter(coeDataItemEncBaseName, null, false);
                                dMFeedback.DatabaseType.OrderCode = coeDataItemEncBaseName.GetDisplayValue(WhichValue.ActValue, 0x0409, true, false);
                            }
                            CoEDataItem coeDataItemEncSerialNr = LookupCoEDataItem(_parameters, nIndexEncInfo, 3);
                            if (coeDataItemEncSerialNr != null)
                            {
                                await TcLogic.UploadParameter(coeDataItemEncSerialNr, null, false);
                                dMFeedback.SerialNo = coeDataItemEncSerialNr.GetDisplayValue(WhichValue.ActValue, 0x0409, true, false);
                            }
                            conFb.DMFeedbackType = dMFeedback;

                            return new List<ConnectedFeedback>() { conFb };
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Errors are logged at information level, and the method falls through to return
                // null.
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return null;
        }

        /// <summary>
        /// Reads the feedback datasheet values through the cached mapping and completes the list
        /// with the interface-dependent entries from TcDriveHelperBase. Returns null when no
        /// mapping exists for the combination or when the read yields null. eFbKind follows
        /// isRotary and is only used for the completion step.
        /// </summary>
        private async Task<List<FeedbackParameterType>> TryGetFeedbackParameterTypeListFromDevice(List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackuse, WhichValue whichValue, Startuplist startuplist, int nChn, AbsolutePositionInterfaceType eFbInterfaceType, bool isRotary)
        {
            KindType eFbKind = isRotary ? KindType.Item0Rotatory : KindType.Item1Linear;
            FeedbackDataSheetMapping dsMapping = GetFeedbackDataSheetMapping(TcLogic.ProtocalType, eFbInterfaceType, feedbackuse, isRotary);
            // The read is skipped entirely when no mapping exists, which keeps
            // TryResumeDatabaseParameterFromParas from being called with nothing to map.
            List<FeedbackParameterType> databaseParameters = dsMapping != null ? await TryResumeDatabaseParameterFromParas(isRotary, _parameters, dsMapping.Items, whichValue) : null;
            if (databaseParameters != null)
            {
                // Completion runs only on a non-null list. The relative interface is always none.
                TcDriveHelperBase.CompleteFeedbackParameterTypeListFromDevice(eFbInterfaceType, RelativePositionInterfaceType.Item0Nointerface, eFbKind, databaseParameters);
            }
            return databaseParameters;
        }

        /// <summary>
        /// Offline counterpart used by SetChannelMotor. It reads SetValue or DefaultValue from the
        /// offline parameters through the synchronous helper, with no device access. Otherwise it
        /// follows the same mapping and completion steps as the async variant.
        /// </summary>
        private List<FeedbackParameterType> TryGetFeedbackParameterTypeListFromDeviceOffline(List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackuse, WhichValue whichValue, Startuplist startuplist, int nChn, AbsolutePositionInterfaceType eFbInterfaceType, bool isRotary)
        {
            // ActValue is rejected with an InvalidOperationException, so callers must use the
            // async variant for live values.
            if (whichValue == WhichValue.ActValue)
            {
                throw new InvalidOperationException("Use TryGetFeedbackParameterTypeListFromDevice instead");
            }
            KindType eFbKind = isRotary ? KindType.Item0Rotatory : KindType.Item1Linear;
            FeedbackDataSheetMapping dsMapping = GetFeedbackDataSheetMapping(TcLogic.ProtocalType, eFbInterfaceType, feedbackuse, isRotary);
            List<FeedbackParameterType> databaseParameters = dsMapping != null ? TryResumeDatabaseParameterFromParasOffline(isRotary, _parameters, dsMapping.Items, whichValue) : null;
            if (databaseParameters != null)
            {
                TcDriveHelperBase.CompleteFeedbackParameterTypeListFromDevice(eFbInterfaceType, RelativePositionInterfaceType.Item0Nointerface, eFbKind, databaseParameters);
            }
            return databaseParameters;
        }

        /// <summary>
        /// Rebuilds feedback datasheet parameters from offline CoE values in two passes. The first
        /// pass handles single values, meaning items with neither TableId nor ElementId. The second
        /// handles tables, meaning items with both. Items with only one of the two ids are ignored.
        /// Returns null when TcLogic, the parameter list or the item list is null. Otherwise it
        /// returns a list that may be empty.
        /// </summary>
        private List<FeedbackParameterType> TryResumeDatabaseParameterFromParasOffline(
  bool isRotary,
  List<ParaData> _parameters,
  List<DataSheetMappingItem<FeedbackDataNameType>> dsMappingItemlist,  WhichValue whichValue)
        {
            // All three inputs must be present. Otherwise the method returns null rather than an
            // empty list.
            if (TcLogic != null && _parameters != null && dsMappingItemlist != null)
            {
                // The startup list is passed to every value read along with the requested
                // WhichValue.
                Startuplist startuplist = TcLogic.Startuplist;
                List<FeedbackParameterType> databaseParameterlist = new List<FeedbackParameterType>();
                foreach (var mappingItem in dsMappingItemlist)
                {
                    CoEMappingParaRef mappingPara = mappingItem.ParaRef as CoEMappingParaRef;
                    CoEDataItem paraItem = LookupCoEDataItem(_parameters, mappingPara);
                    // Items whose object is not in the offline list are skipped without error.
                    if (paraItem != null)
                    {
                        // Single-value pass: only items without TableId and without ElementId are
                        // handled here.
                        if (!mappingItem.TableId.HasValue)
                        {
                            if (!mappingItem.ElementId.HasValue)
                            {
                                // If an earlier item with the same DataName has already produced a
                                // value, this item is skipped. An earlier item that produced no
                                // value does not block it.
                                FeedbackParameterType databasePara = databaseParameterlist.FirstOrDefault(d => d.Name == mappingItem.DataName);
                                if (databasePara == null)
                                {
                                    databasePara = new FeedbackParameterType();
                                    databasePara.Name = mappingItem.DataName;
                                    databasePara.Data = new DataType();
                                    // Non-string parameters become real64 values. The display
                                    // value is converted with the mapping item's GetDataBaseValue
                                    // and given the default SI unit for the name and the rotary
                                    // flag.
                                    if (paraItem.ValueType != typeof(string))
                                    {
                                        databasePara.Data.type = DataTypeType.real64;
                                        double? dDispVal = TryGetDoubleFromParaOffline(startuplist, paraItem, whichValue, TcLogic.CurrentCulture, true);
                                        if (dDispVal.HasValue)
                                        {
                                            double? databaseVal = mappingItem.GetDataBaseValue(dDispVal.Value);
                                            if (databaseVal.HasValue)
                                            {
                                                // The invariant culture keeps the stored string
                                                // independent of TcLogic.CurrentCulture, for example
                                                // 0.5 rather than 0,5.
                                                databasePara.Data.Value = databaseVal.Value.ToString(CultureInfo.InvariantCulture);
                                                UnitFraction unit = FeedbackModel.GetDefaultParameterUnit(mappingItem.DataName, isRotary);
                                                databasePara.Data.unitSiNumerator = unit.Numerator;
                                                databasePara.Data.unitSiDenominator = unit.Denominator;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        databasePara.Data.type = DataTypeType.visibleString;
                                        // String parameters are stored as visible strings without
                                        // conversion or unit.
                                        databasePara.Data.Value = TryGetTextFromParaOffline(startuplist, paraItem, whichValue, TcLogic.CurrentCulture);
                                    }
                                    // A parameter is kept only if it ends up with a non-empty
                                    // value. A failed conversion leaves Value unset and drops it.
                                    if (!string.IsNullOrEmpty(databasePara.Data.Value))
                                    {
                                        databaseParameterlist.Add(databasePara);
                                    }
                                }
                            }
                        }
                    }
                }
                // Groups table items by DataName, so each name becomes one FeedbackParameterType
                // holding a set of tables.
                Dictionary<FeedbackDataNameType, List<DataSheetMappingItem<FeedbackDataNameType>>>
               arrayDataDic = new Dictionary<FeedbackDataNameType, List<DataSheetMappingItem<FeedbackDataNameType>>>();

                // Table pass: only items with both TableId and ElementId are grouped.
                foreach (var mappingItem in dsMappingItemlist)
                {
                    if (mappingItem.TableId.HasValue)
                    {
                        if (mappingItem.ElementId.HasValue)
                        {
                            List<DataSheetMappingItem<FeedbackDataNameType>> arrLst;
                            if (!arrayDataDic.TryGetValue(mappingItem.DataName, out arrLst))
                            {
                                arrLst = new List<DataSheetMappingItem<FeedbackDataNameType>>();
                                arrayDataDic.Add(mappingItem.DataName, arrLst);
                            }
                            arrLst.Add(mappingItem);
                        }
                    }
                }
                foreach (var item in arrayDataDic)
                {
                    // A name that already has a single value from the first pass is not built
                    // again as a table.
                    FeedbackParameterType databasePara = databaseParameterlist.FirstOrDefault(d => d.Name == item.Key);
                    if (databasePara == null)
                    {
                        var arry = item.Value;
                        // The table size comes from the largest ids. Items at (0,0), (0,2) and
                        // (1,1) give two tables of three strings each, and slots without an item
                        // stay null.
                        int maxTableid = 0;
                        int maxElementid = 0;
                        foreach (var fd in arry)
                        {
                            maxTableid = Math.Max(fd.TableId.Value, maxTableid);
                            maxElementid = Math.Max(fd.ElementId.Value, maxElementid);
                        }
                        int tableCount = maxTableid + 1;
                        int numberofTableItems = maxElementid + 1;
                        databasePara = new FeedbackParameterType();
                        databasePara.Name = item.Key;
                        // All tables of one name get the same length, taken from the largest
                        // ElementId over all its tables.
                        databasePara.DataTable = new DataTableType[tableCount];
                        for (int i = 0; i < tableCount; i++)
                        {
                            databasePara.DataTable[i] = new DataTableType();
                            var dataTable = databasePara.DataTable[i];
                            dataTable.type = DataTypeType.real641;
                            dataTable.item = new string[numberofTableItems];
                        }
                        int dataCnt = 0;
                        foreach (var layoutTable in arry)
                        {
                            CoEMappingParaRef mappingPara = layoutTable.ParaRef as CoEMappingParaRef;
                            CoEDataItem paraItem = LookupCoEDataItem(_parameters, mappingPara);
                            if (paraItem != null)
                            {
                                // TableId and ElementId are known to be present here, because only
                                // such items were grouped.
                                DataTableType dataTable = databasePara.DataTable[layoutTable.TableId.Value];
                                double? dDispVal = TryGetDoubleFromParaOffline(startuplist, paraItem, whichValue, TcLogic.CurrentCulture, true);
                                if (dDispVal.HasValue)
                                {
                                    double? databaseVal = layoutTable.GetDataBaseValue(dDispVal.Value);
                                    if (databaseVal.HasValue)
                                    {
                                        // Cells are written in the invariant culture, the same as
                                        // single values.
                                        dataTable.item[layoutTable.ElementId.Value] = databaseVal.Value.ToString(CultureInfo.InvariantCulture);
                                        dataCnt++;
                                    }
                                }
                            }

                        }
                        // A table is added only when at least one cell received a value.
                        if (dataCnt > 0)
                        {
                            databaseParameterlist.Add(databasePara);
                        }
                    }
                }



                // The list holds single values first, then tables, in mapping order.
                return databaseParameterlist;
            }
            // Reached only when TcLogic, the parameter list or the mapping items are null.
            return null;
        }

        /// <summary>
        /// Collects the type parameter of filters 0 and 1 for a channel, keyed by filter number.
        /// Returns null, not an empty dictionary, when the node is not a channel or when neither
        /// type parameter is found.
        /// </summary>
        public Dictionary<int, ParaData> GetFilterParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            Dictionary<int, ParaData> filterItemList = null;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                // Exactly two filters are probed, 0 and 1.
                for (int i = 0; i < 2; i++)
                {
                    // The name is the Filter_Type_n prefix plus the digit. GetIndexSubIndex turns
                    // this into 0x8013:0x14 or 0x8013:0x19, with 0x2005 under DS402.
                    CoEDataItem param = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_Type_n + i.ToString(), 0);
                    if (param != null)
                    {
                        if (filterItemList == null)
                        {
                            filterItemList = new Dictionary<int, ParaData>();
                        }
                        filterItemList.Add(i, param);
                    }
                }
            }
            return filterItemList;
        }

        /// <summary>
        /// Returns a pair of empty strings for any input. No device value is read.
        /// </summary>
        public async Task<Tuple<string, string>> GetMotorOnlineTypeAndSerialNr(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            return await Task.FromResult(new Tuple<string, string>(string.Empty, string.Empty));
        }

        /// <summary>
        /// Reads the digital input object from the drive and returns a map from input number to
        /// state. It uses 0x6020 by default and 0x60FD under DS402. The result is an empty
        /// dictionary when the node is null or not a channel, or when the object is not in the
        /// offline list.
        /// </summary>
        public async Task<Dictionary<int, int>> GetOnlineDigitalIOStateFromPara(IDriveTree drvTree)
        {
            Dictionary<int, int> onlineDigitalIOStateDic = new Dictionary<int, int>();
            if (drvTree != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    // The offline list supplies the object. The upload below refreshes it with the
                    // drive's value.
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    int nIndex = 0x6020;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x60FD;
                    }
                    // Each entry is cast to CoEData and compared on Index only. The first object
                    // with that index is used.
                    CoEData coeData = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex);
                    if (coeData!=null)
                    {
                        // Uploaded first, so the ActValue reads below return the drive's current
                        // value.
                        await TcLogic.UploadParameter(coeData);
                        if (coeData.IsList)
                        {
                            // For a list object, item 0 is skipped and item i becomes input i - 1.
                            // Three items therefore give inputs 0 and 1. Items without a numeric
                            // value are left out.
                            for (int i = 1; i < coeData.Items.Count; i++)
                            {
                                double? dVal = ((CoEDataItem)coeData.Items[i]).TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture,true);
                                if (dVal.HasValue)
                                {
                                    int onlineVal = (int)dVal.Value;
                                    onlineDigitalIOStateDic.Add(i - 1, onlineVal);
                                }
                            }
                        }
                        else
                        {
                            // For a single value, bits 16 to 19 become inputs 0 to 3, each as 0 or
                            // 1. A value of 0x30000 gives inputs 0 and 1 set and inputs 2 and 3
                            // clear.
                            double? dVal = coeData.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                            if (dVal.HasValue)
                            {
                                UInt32 value = (UInt32)dVal.Value;
                                onlineDigitalIOStateDic.Add(0, ((int)value & 0x10000) >> 16);
                                onlineDigitalIOStateDic.Add(1, ((int)value & 0x20000) >> 17);
                                onlineDigitalIOStateDic.Add(2, ((int)value & 0x40000) >> 18);
                                onlineDigitalIOStateDic.Add(3, ((int)value & 0x80000) >> 19);
                            }
                        }
                    }
                }
            }
            return onlineDigitalIOStateDic;
        }
        /// <summary>
        /// Returns the operation-mode parameter of a channel as a single tuple flagged true.
        /// Returns null when the node is not a channel or no such parameter is found. The parameter
        /// resolves to 0x7010:3, or to 0x6060:0 under DS402.
        /// </summary>
        public List<Tuple<ParaData, bool>> GetOperationModeParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            ParaData operationModePara = null;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                // The block index passed is 0, since the lookup does not depend on the block.
                operationModePara = GetParamterPerDMPropName(drvTree, _parameters, "Controller_OperationMode", 0);
                if (operationModePara != null)
                {
                    return new List<Tuple<ParaData, bool>>() { new Tuple<ParaData, bool>(operationModePara, true) };
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a drive-manager name through GetIndexSubIndex with the current protocol, then
        /// looks the pair up in the given parameter list. Any exception is swallowed and gives
        /// null, as does an unmapped name, so callers only need a null check. nBlock plays no part
        /// in the lookup.
        /// </summary>
        public ParaData GetParamterPerDMPropName(IDriveTree drvTree, List<ParaData> _parameters, string dmParaName, int nBlock = 0)
        {
            try
            {
                // TcLogic.ProtocalType decides the layout, so the same name can give different
                // objects on DS402 and MDP742 drives.
                Tuple<int, int> idxSubIdx = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, dmParaName);
                if (idxSubIdx != null)
                {
                    return LookupCoEDataItem(_parameters, idxSubIdx.Item1, idxSubIdx.Item2);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Convenience overload that uses the offline parameter list from TcLogic.
        /// </summary>
        public async Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, WhichValue wv)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            return await GetPositionResolutionNumDenom(drvTree, _parameters, wv);
        }
        /// <summary>
        /// Computes the position scaling as 2 to the power of the single-turn bit count, over 1.
        /// Without a readable value the default is 2^20 = 1048576. A reading of 24 bits gives
        /// 16777216. Non-channel nodes return null.
        /// </summary>
        public async Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, List<ParaData> _parameters, WhichValue wv)
        {
            ScalingFactor scaleFact = null;
            if (drvTree is DMInverterChannelType)
            {
                // The default numerator of 2^20 is kept when the parameter is missing or has no
                // numeric value. The denominator is always 1.
                double dnumerator = Math.Pow(2, 20), ddivisor = 1.0;
                CoEDataItem coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_SingleTurnBits", 0);
                if (coeDataItem != null)
                {
                    if (coeDataItem != null && wv == WhichValue.ActValue)
                    {
                        // Only ActValue needs the upload. SetValue and DefaultValue are read from
                        // the offline item.
                        await TcLogic.UploadParameter(coeDataItem);
                    }
                    double? dVal = coeDataItem.TryGetDoubleValueInUnit(wv, TcLogic.CurrentCulture, true);
                    if (dVal.HasValue)
                    {
                        // The bit count is used as a double exponent without rounding.
                        dnumerator = Math.Pow(2, dVal.Value);
                    }
                }
                scaleFact = new ScalingFactor() { Numerator = dnumerator, Denominator = ddivisor };
            }
            // Task.FromResult wraps the value already computed. All awaited work happens above.
            return await Task.FromResult<ScalingFactor>(scaleFact);

        }
        /// <summary>
        /// Reports the feedback interfaces a channel supports. Only the commutation feedback has
        /// one, the rotary Item30Privalixinternal interface. relPosInterfaceList is always null.
        /// absPosInterfaceList is also null for other feedback uses or for non-channel nodes.
        /// </summary>
        public void GetSupportedFeedbackInterfaces(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse,
out Dictionary<KindType, List<AbsolutePositionInterfaceType>> absPosInterfaceList,
out Dictionary<KindType, List<RelativePositionInterfaceType>> relPosInterfaceList)
        {
            absPosInterfaceList = null;
            relPosInterfaceList = null;
            if (drvTree is DMInverterChannelType)
            {
                if (feedbackuse == FeedbackTypeFeedbackUse.Commutation)
                {
                    absPosInterfaceList = new Dictionary<KindType, List<AbsolutePositionInterfaceType>>()
                    {
                        {KindType.Item0Rotatory, new List<AbsolutePositionInterfaceType>() { AbsolutePositionInterfaceType.Item30Privalixinternal } },
                    };
                }
            }
        }

        /// <summary>
        /// Lists the selectable position resolutions with display labels. 2^20 is always included,
        /// and 2^32 as well when TcLogic reports modulo storage for the node. Keys are the
        /// resolutions as doubles, 1048576 and 4294967296. Each label combines the number with the
        /// base and the superscripted exponent.
        /// </summary>
        public Dictionary<double, string> GetSupportedPositionResolutionsDic(IDriveTree drvTree)
        {
            Dictionary<double, string> supportedResolutions = new Dictionary<double, string>();
            int nBase = 2, nPow = 20;

            // Math.Pow returns a double. The cast to long is exact for these powers of two.
            long lRes = (long)Math.Pow(nBase, nPow);
            supportedResolutions.Add(lRes, string.Format("{0} ({1}{2})", lRes, nBase, Extra.ToSuperscriptNumber((long)nPow)));
            // The larger resolution depends on TcLogic.IsDriveModuloStorageAvailable for this
            // node.
            if (TcLogic.IsDriveModuloStorageAvailable(drvTree))
            {
                nPow = 32;
                lRes = (long)Math.Pow(nBase, nPow);
                supportedResolutions.Add(lRes, string.Format("{0} ({1}{2})", lRes, nBase, Extra.ToSuperscriptNumber((long)nPow)));
            }
            return supportedResolutions;
        }

        /// <summary>
        /// Recomputes the velocity controller Kp, Tn and observer feedforward for block nBlock with
        /// the block's current load inertia. It writes them as init commands into the motor's
        /// calculation record and saves the startup list. Returns true whenever a motor model
        /// exists, even if no value changed, and false otherwise.
        /// </summary>
        public bool RecalVCtrlKpTn(IDriveTree drvTree, int nBlock)
        {
            if (drvTree is DMInverterChannelType)
            {
                // Block is indexed directly, so nBlock must be a valid index.
                DMInverterChannelTypeBlock workBlock = ((DMInverterChannelType)drvTree).Block[nBlock];
                if (workBlock != null && workBlock.Motor != null && workBlock.Load != null)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    // The motor model is read only when a datasheet type is set. Without one the
                    // method returns false.
                    var currDbMotor = workBlock.Motor.DatabaseType;
                    SynchronAcMotorModel motorModel = null;
                    if (currDbMotor != null)
                    {
                        motorModel = workBlock.Motor.SynchronAcMotorDatabase;
                    }
                    if (motorModel != null)
                    {
                        if (workBlock.Motor.Calc == null)
                        {
                            // A missing calculation record is created so that the copied init
                            // commands have somewhere to go.
                            workBlock.Motor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                        }
                        // Unlike SetChannelMotor, which uses zero, this call passes the block's
                        // load inertia, so the observer feedforward reflects the load.
                        SetVCtrlParameter(drvTree, workBlock.Motor.Calc.CoE, motorModel, workBlock.Load.LoadInertiaMass, TcLogic.Startuplist, _parameters);
                        // Saved unconditionally once the parameters have been processed.
                        TcLogic.SaveStartuplist(false);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Puts every writable parameter mapped for the chosen feedback back to its default and
        /// removes their init commands from the startup list. It also resets the feedback's
        /// calculation record through ResetDMCalcCoE. Returns 0 when at least one command was
        /// affected and the list was saved, 0x0300 when nothing was affected, 0x0303 when the block
        /// has no feedback, and 1 for a non-channel node or a missing startup list.
        /// </summary>
        public long ResetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse, bool shouldResetSlot)
        {
            long lRet = 1;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                    DMInverterChannelTypeBlock workBlock = dmChannel.Block[nBlock];
                    // A null block, a null feedback list or an empty one all lead to 0x0303.
                    if (workBlock != null && workBlock.Feedback != null && workBlock.Feedback.Count > 0)
                    {
                        int nCommandCnt = 0;
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        Startuplist startuplist = TcLogic.Startuplist;
                        if (startuplist != null)
                        {
                            // Only the first feedback with the requested use is reset. If none
                            // exists, the count stays 0 and the result is 0x0300.
                            DMFeedbackType dmFeedback = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                            if (dmFeedback != null)
                            {
                                if (dmFeedback.DatabaseType != null)
                                {
                                    AbsolutePositionInterfaceType eFbInterfaceType = dmFeedback.DatabaseType.AbsolutePosInterface;
                                    bool isRotary = dmFeedback.DatabaseType.IsRotary;
                                    // With no absolute interface there is no datasheet mapping to
                                    // reset. Only the calculation record below is handled.
                                    if (eFbInterfaceType != AbsolutePositionInterfaceType.Item0Nointerface)
                                    {
                                        // The mapping is looked up with the feedback's own rotary
                                        // flag. A linear feedback has no mapping, so only its
                                        // calculation record is reset.
                                        FeedbackDataSheetMapping dsMapping = GetFeedbackDataSheetMapping(TcLogic.ProtocalType, eFbInterfaceType, feedbackUse, isRotary);
                                        if (dsMapping != null && dsMapping.Items.Count > 0)
                                        {
                                            foreach (var dsItem in dsMapping.Items)
                                            {
                                                CoEMappingParaRef mappingPara = dsItem.ParaRef as CoEMappingParaRef;
                                                CoEDataItem paraItem = LookupCoEDataItem(_parameters, mappingPara);
                                                // Read-only objects are left alone and not counted.
                                                if (paraItem != null && !paraItem.IsReadOnly)
                                                {
                                                    // The default is copied in binary form into
                                                    // SetValue, so no unit or culture conversion is
                                                    // involved. A null default skips the item.
                                                    byte[] defaultVal = paraItem.GetBinaryArrFromValue(WhichValue.DefaultValue);
                                                    if (defaultVal != null)
                                                    {
                                                        paraItem.SetValueFromBinaryArr(WhichValue.SetValue, defaultVal, 0);
                                                        // After removal the startup list no longer carries a
                                                        // write for this object. The item still counts as a
                                                        // change.
                                                        startuplist.RemoveCoEInitCmd(paraItem);
                                                        nCommandCnt++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (dmFeedback.Calc != null && dmFeedback.Calc.CoE != null)
                                {
                                    // ResetDMCalcCoE returns how many commands it handled, and
                                    // that number is added to the same count.
                                    int nRet = ResetDMCalcCoE(dmChannel, dmFeedback.Calc.CoE, startuplist, _parameters);
                                    nCommandCnt += nRet;
                                }
                            }
                            // A single affected item is enough to save and return 0.
                            if (nCommandCnt > 0)
                            {
                                TcLogic.SaveStartuplist(false);
                                lRet = 0;
                            }
                            else
                            {
                                lRet = 0x0300;/*CTRLRESFBKNOTUNED*/
                            }

                        }
                    }
                    else
                    {
                        lRet = 0x0303;/*CTRLRESFBKNODATA*/
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            return lRet;
        }

        /// <summary>
        /// Motor counterpart of ResetChannelFeedback. It resets every writable object in the
        /// SyncRot motor mapping to its default, drops their init commands, resets the motor's
        /// calculation record, and saves when anything was affected. Returns 0 on change, 0x0208
        /// when nothing changed, 0x0207 when the block or its motor is missing, and 1 for a
        /// non-channel node or a missing startup list.
        /// </summary>
        public long ResetChannelMotor(IDriveTree drvTree, int nBlock, bool shouldResetSlot)
        {
            long lRet = 1;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                DMInverterChannelTypeBlock workBlock = dmChannel.Block[nBlock];
                if (workBlock != null && workBlock.Motor != null)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    Startuplist startuplist = TcLogic.Startuplist;
                    if (startuplist != null)
                    {
                        DSMotorType dsMotorType = workBlock.Motor.DatabaseType;
                        List<DSParameterType> databaseParams = workBlock.Motor.DatabaseParameters;
                        bool? isStandardMotor = true;
                        if (isStandardMotor != null)
                        {
                            // isStandardMotor is set to true just above, so the SyncRot mapping is
                            // the one used.
                            ConstrTypeType eMotorType = isStandardMotor == true ? ConstrTypeType.SyncRot : ConstrTypeType.SyncLin;
                            MotorDataSheetMapping dsMapping = GetMotorDataSheetMapping(TcLogic.ProtocalType, eMotorType);
                            int nCommandCnt = 0;
                            if (dsMapping != null)
                            {
                                foreach (var dsItem in dsMapping.Items)
                                {
                                    CoEMappingParaRef mappingPara = dsItem.ParaRef as CoEMappingParaRef;
                                    CoEDataItem paraItem = LookupCoEDataItem(_parameters, mappingPara);
                                    // Same per-item rule as the feedback reset: the item must be
                                    // writable and have a default value.
                                    if (paraItem != null && !paraItem.IsReadOnly)
                                    {
                                        byte[] defaultVal = paraItem.GetBinaryArrFromValue(WhichValue.DefaultValue);
                                        if (defaultVal != null)
                                        {
                                            paraItem.SetValueFromBinaryArr(WhichValue.SetValue, defaultVal, 0);
                                            startuplist.RemoveCoEInitCmd(paraItem);
                                            nCommandCnt++;
                                        }
                                    }
                                }
                            }

                            // The calculation record is reset even when no mapping exists for the
                            // protocol.
                            if (workBlock.Motor.Calc != null && workBlock.Motor.Calc.CoE != null)
                            {
                                int nRet = ResetDMCalcCoE(dmChannel, workBlock.Motor.Calc.CoE, startuplist, _parameters);
                                nCommandCnt += nRet;
                            }

                            if (nCommandCnt > 0)
                            {
                                TcLogic.SaveStartuplist(false);
                                lRet = 0;
                            }
                            else
                            {
                                lRet = 0x0208; /*device parameters remain unchanged*/
                            }
                        }
                    }
                }
                else
                {
                    lRet = 0x0207;
                }
            }
            return lRet;
        }

        /// <summary>
        /// Applies the settings for one feedback use of block nBlock, and saves the startup list
        /// when SetFeedbackParameter returns 0. Returns 772 when the feedback has no database model
        /// and 0x303 when no feedback of that use exists. Otherwise it returns
        /// SetFeedbackParameter's code when that runs, or 1 when the node is not a channel, the
        /// block has no feedback, or there is no startup list.
        /// </summary>
        public long SetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse)
        {
            long lRet = 1;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                    DMInverterChannelTypeBlock workBlock = dmChannel.Block[nBlock];
                    if (workBlock != null && workBlock.Feedback != null && workBlock.Feedback.Count > 0)
                    {
                        // The first feedback entry with the requested use is the one configured.
                        DMFeedbackType dmFeedback = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                        if (dmFeedback != null)
                        {
                            // FeedbackDatabaseModel must exist. SetFeedbackParameter relies on it
                            // for the interface type.
                            if (dmFeedback.FeedbackDatabaseModel != null)
                            {
                                Startuplist startuplist = TcLogic.Startuplist;
                                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                                if (startuplist != null)
                                {
                                    // The startup list is saved only after a full success, so a
                                    // failing code leaves the stored list as it was.
                                    lRet = SetFeedbackParameter(dmChannel, dmFeedback, startuplist, _parameters, feedbackUse);
                                    if (lRet == 0)
                                    {
                                        TcLogic.SaveStartuplist(false);
                                    }
                                }
                            }
                            else
                            {
                                /*CA_MTYPENORATEDCURRENT*/
                                lRet = 772;
                            }
                        }
                        else
                        {
                            /*CA_INVMISSINGFB*/
                            lRet = 0x303;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return lRet;
        }
        /// <summary>
        /// set feedback calculation parameters for the given feedback
        /// </summary>
        private long SetFeedbackParameter(IDriveTree drvTree, DMFeedbackType dmFeedback, Startuplist startuplist, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse)
        {
            // Return codes: 0 after the calculation parameters were written, 773 when no datasheet
            // mapping exists for the model's interface, 772 when the model or its parameter list
            // is missing, and 771 when the feedback or its type is missing.
            long lRet = 1;
            try
            {
                if (dmFeedback != null && dmFeedback.DatabaseType != null)
                {
                    FeedbackModel dbFbModel = dmFeedback.FeedbackDatabaseModel;
                    List<FeedbackParameterType> dbParameterCollection = dmFeedback.DatabaseParameters;
                    if (dbFbModel != null && dbParameterCollection != null)
                    {
                        // The mapping only gates the call. Its items are not written here, and
                        // SetFeedbackCalcParameter handles only the invert setting.
                        FeedbackDataSheetMapping dsMapping = GetFeedbackDataSheetMapping(TcLogic.ProtocalType, dbFbModel.AbsolutePositionInterface, feedbackUse, dmFeedback.DatabaseType.IsRotary);
                        if (dsMapping != null)
                        {
                            // Success is reported once the call returns, whether or not the invert
                            // parameter actually changed.
                            SetFeedbackCalcParameter(drvTree, dmFeedback, startuplist, _parameters);
                            lRet = 0;
                        }
                        else
                        {
                            lRet = 773;/*CA_CTRLTYPENOTSUPP*/
                        }
                    }
                    else
                    {
                        /*CA_MTYPENORATEDCURRENT*/
                        lRet = 772;
                    }
                }
                else
                {
                    /*CA_INVMISSINGFB*/
                    lRet = 771;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return lRet;
        }

        /// <summary>
        /// Replaces the feedback's calculation record with a new, empty one. It then sets the
        /// feedback invert parameter back to its default and records the init command in that new
        /// record. Any commands copied into the earlier record are dropped by the replacement.
        /// </summary>
        private void SetFeedbackCalcParameter(IDriveTree drvTree, DMFeedbackType dmFeedback, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (dmFeedback != null)
            {
                FeedbackModel fbModel = dmFeedback.FeedbackDatabaseModel;
                if (fbModel != null)
                {
                    // The new record is created before the parameter lookup, so the record is
                    // reset even when no invert parameter is found.
                    dmFeedback.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                    // Commutation uses AxisMain_InvertFeedback1, which is 0x8000:1 or 0x2010:1.
                    // Feedback2 looks up AxisMain_InvertFeedback2. Any other use gets no
                    // parameter.
                    CoEDataItem setModeParam = dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation ? (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_InvertFeedback1", 0) : dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2 ? (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_InvertFeedback2", 0) : null;
                    if (setModeParam != null && !setModeParam.IsReadOnly)
                    {
                        // The default becomes the set value. EnsureCoEInitCmd then adds or updates
                        // the startup command for it.
                        setModeParam.SetValue = setModeParam.DefaultValue;
                        var ensureRet = startuplist.EnsureCoEInitCmd(setModeParam);
                        if (ensureRet != null)
                        {
                            EnsureCopiedInitCmdInCalCoE(dmFeedback.Calc.CoE, ensureRet.Item1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Configures a channel for the motor in block nBlock. It checks the temperature sensor
        /// settings, maps the motor datasheet onto drive objects, then writes motor data, device
        /// settings, current controller and velocity controller values into a fresh calculation
        /// record, in that order. The velocity controller is computed for zero load inertia. It
        /// then builds or refreshes the commutation feedback from offline defaults, applies its
        /// settings, saves the startup list and returns 0.
        /// </summary>
        public long SetChannelMotor(IDriveTree drvTree, int nBlock, MainSupplyType mainSupplyType, MDDouble uMainForDeviceCurrent, MDDouble uMainForMotorSpeed)
        {
            long lRet = 1;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                    DMInverterChannelTypeBlock workBlock = dmChannel.Block[nBlock];
                    int nChn = dmChannel.ChnId;
                    if (workBlock != null && workBlock.Motor != null)
                    {
                        // This runs before the motor type checks, so it takes effect even when the
                        // method later returns an error code.
                        CheckAndModifyTemperatureSensorSettings(workBlock);
                        DSMotorType dbMotor = workBlock.Motor.DatabaseType;
                        List<DSParameterType> dbMotorParameterCollection = workBlock.Motor.DatabaseParameters;
                        SynchronAcMotorModel motorModel = workBlock.Motor.SynchronAcMotorDatabase;
                        if (dbMotor != null && motorModel != null)
                        {
                            // The commutation feedback is picked before any change is made. When
                            // none exists, a new one is added to the block below.
                            DMFeedbackType commuDmFeedback = workBlock.Feedback != null && workBlock.Feedback.Count > 0 ? workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation) : null;
                            // The motor's own construction type selects the mapping. Only SyncRot
                            // has one, so other types lead to 517.
                            MotorDataSheetMapping dsMapping = GetMotorDataSheetMapping(TcLogic.ProtocalType, dbMotor.ConstructType);
                            if (dbMotorParameterCollection != null && dsMapping != null)
                            {
                                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                                Startuplist startuplist = TcLogic.Startuplist;
                                if (startuplist != null)
                                {
                                    // Datasheet values go into the drive objects first, so the
                                    // calculation steps that follow see the mapped motor data.
                                    MappingParaDataWithMotorDatasheet(_parameters, startuplist, dbMotorParameterCollection, dsMapping);
                                    // A fresh calculation record discards the commands of an
                                    // earlier configuration. Each step below copies the init
                                    // commands it creates into this record.
                                    workBlock.Motor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                                    SetCalMotorDataPara(dmChannel, workBlock.Motor.Calc.CoE, workBlock.Motor, motorModel, startuplist, _parameters, dsMapping);
                                    SetDeviceSettingPara(dmChannel, workBlock.Motor.Calc.CoE, motorModel, startuplist, _parameters);
                                    SetICtrlParameter(dmChannel, workBlock.Motor.Calc.CoE, motorModel, startuplist, _parameters);
                                    // Load inertia 0 is used here. RecalVCtrlKpTn later recomputes
                                    // with the block's load inertia. With zero load, the observer
                                    // feedforward comes out as 100 percent.
                                    SetVCtrlParameter(dmChannel, workBlock.Motor.Calc.CoE, motorModel, 0, startuplist, _parameters);

                                    // The commutation feedback always uses the internal interface,
                                    // the only one offered for commutation.
                                    AbsolutePositionInterfaceType eFbInterfaceType = AbsolutePositionInterfaceType.Item30Privalixinternal;
                                    FeedbackTypeFeedbackUse feedbackUse = FeedbackTypeFeedbackUse.Commutation;
                                    if (commuDmFeedback == null)
                                    {
                                        commuDmFeedback = new DMFeedbackType() { DataSource = DMDataSource.FeedbackMemory, FeedbackUse = feedbackUse };
                                        workBlock.Feedback.Add(commuDmFeedback);
                                    }

                                    commuDmFeedback.DataSource = DMDataSource.FeedbackMemory;
                                    commuDmFeedback.FeedbackUse = feedbackUse;
                                    // The feedback type gets the internal interface, the motor's
                                    // IsRotary flag and the order code "xxx".
                                    commuDmFeedback.DatabaseType = new FeedbackType() { IsRotary = dbMotor.IsRotary, AbsolutePosInterface = eFbInterfaceType, OrderCode = "xxx" };
                                    // DefaultValue is used because the offline variant rejects
                                    // ActValue. The mapping exists only for rotary feedback, so a
                                    // linear motor gets null parameters here.
                                    commuDmFeedback.DatabaseParameters = TryGetFeedbackParameterTypeListFromDeviceOffline(_parameters, feedbackUse, WhichValue.DefaultValue, null, nChn, eFbInterfaceType, dbMotor.IsRotary);
                                    // The motor's feedback type takes the order code of the
                                    // feedback just built.
                                    dbMotor.MotorfeedbackType = commuDmFeedback.DatabaseType.OrderCode;
                                    if (commuDmFeedback != null && commuDmFeedback.DatabaseType != null && string.Compare(commuDmFeedback.DatabaseType.OrderCode, dbMotor.MotorfeedbackType, true) == 0)
                                    {
                                        SetFeedbackParameter(dmChannel, commuDmFeedback, startuplist, _parameters, FeedbackTypeFeedbackUse.Commutation);
                                    }
                                    // Saved once for all the steps above, after every write has
                                    // been made.
                                    TcLogic.SaveStartuplist(false);
                                    lRet = 0;
                                }
                            }
                            else
                            {
                                // When both are missing, the later assignment wins: a missing
                                // mapping reports 517 even if the parameter list is missing too.
                                if (dbMotorParameterCollection == null)
                                {
                                    lRet = 258;/*CA_DEVNOMOTDATA*/
                                }
                                if (dsMapping == null)
                                {
                                    lRet = 517;/*CA_DEVMOTORNSUP*/
                                }
                            }
                        }
                        else
                        {
                            // In the same way, 518 overrides 256 when both the datasheet type and
                            // the motor model are missing.
                            if (dbMotor == null)
                            {
                                lRet = 256;/*CA_MTYPENOECDS*/
                            }
                            if (motorModel == null)
                            {
                                lRet = 518;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return lRet;
        }

        /// <summary>
        /// Derives the current controller gain and reset time from the phase-to-phase winding
        /// resistance and inductance. Each value is clamped to the parameter's limits and written,
        /// and the init command is copied into calcCoE. Nothing is written when either motor value
        /// is missing or not above double.Epsilon.
        /// </summary>
        public void SetICtrlParameter(IDriveTree drvTree, DMCalcCoE calcCoE, SynchronAcMotorModel motorModel, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (motorModel != null && motorModel.WindingResistancePh2Ph != null && motorModel.WindingInductancePh2Ph != null)
            {
                double dR = motorModel.WindingResistancePh2Ph.ValueInSI; // in Ohm
                double dL = motorModel.WindingInductancePh2Ph.ValueInSI; // in H
                // Both values must be positive. A zero inductance would otherwise give a zero
                // gain.
                if (dR > double.Epsilon && dL > double.Epsilon)
                {
                    // With a sample time of 31.25 µs, the delay is 46.875 µs and the factor is 1 +
                    // 2 * 1.4 = 3.8. For L = 10 mH, Kp = 0.01 / (3.8 * 46.875e-6), about 56.1. The
                    // lower bound on Tn is 3.8² * 46.875e-6, about 0.677 ms.
                    const double dTs = 3.125e-5; // in s
                    double dTsDelay = 1.5 * dTs; // in s
                    double dDamping = 1.4;
                    double dFactor = 1 + 2 * dDamping;
                    double dKp = dL / (dFactor * dTsDelay);
                    double dTnMin = dFactor * dFactor * dTsDelay; // in s
                    const float fMinimalResistance = 0.001f; // in Ohm
                    // Tn starts from L/R, except that resistances at or below 1 mΩ use 0.001
                    // directly. With R = 2 Ω and L = 10 mH, L/R is 5 ms, which is above the 0.677
                    // ms floor and is used as it stands.
                    double dKi = fMinimalResistance;
                    if (dR > fMinimalResistance)
                        dKi = dL / dR;

                    // The floor keeps Tn from falling below the delay-based minimum. For L/R = 0.2
                    // ms, Tn becomes 0.677 ms.
                    double dTn = Math.Max(dKi, dTnMin);
                    // Two passes: n = 0 writes Kp and n = 1 writes Tn.
                    for (int n = 0; n < 2; n++)
                    {
                        string strPropName = "CurrentControl_Kp";
                        double dPropVal = dKp;
                        if (n == 1)
                        {
                            strPropName = "CurrentControl_Tn";
                            dPropVal = dTn;
                        }
                        // The parameters are looked up by the CurrentControl names, which share
                        // their objects with the TorqueControl Kp and Tn names.
                        CoEDataItem setModeParam = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, strPropName, 0);
                        if (setModeParam != null && !setModeParam.IsReadOnly)
                        {
                            double? dMinVal = setModeParam.TryGetDoubleValueInUnit(WhichValue.MinValue, TcLogic.CurrentCulture, true);
                            double? dMaxVal = setModeParam.TryGetDoubleValueInUnit(WhichValue.MaxValue, TcLogic.CurrentCulture, true);
                            // Only one bound applies per value: a value below the minimum is
                            // raised to it, otherwise a value above the maximum is lowered to it.
                            // Missing limits are not applied.
                            if (dMinVal.HasValue && dPropVal < dMinVal)
                            {
                                dPropVal = dMinVal.Value;
                            }
                            else if (dMaxVal.HasValue && dPropVal > dMaxVal)
                            {
                                dPropVal = dMaxVal.Value;
                            }
                            // The value is formatted with TcLogic.CurrentCulture, matching the
                            // culture passed for parsing.
                            bool isSetValueChanged = setModeParam.SetDisplayValue(WhichValue.SetValue, dPropVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true, true);
                            if (isSetValueChanged)
                            {
                                var ensureRet = startuplist.EnsureCoEInitCmd(setModeParam);
                                if (ensureRet != null && ensureRet.Item1 != null)
                                {
                                    EnsureCopiedInitCmdInCalCoE(calcCoE, ensureRet.Item1);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes the suggested velocity controller Kp, Tn and observer feedforward for a given
        /// load inertia. The values come from the private SuggestVCtrlKpTn. If that returns false,
        /// nothing is written.
        /// </summary>
        private void SetVCtrlParameter(IDriveTree drvTree, DMCalcCoE calcCoE, SynchronAcMotorModel motorModel, double dJLoad, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (motorModel != null)
            {
                float dKp = 0;
                float dTn = 0;
                float dObserverFeedforwardInPercent = 100;
                // The starting values are 0, 0 and 100. They are replaced only when the suggestion
                // succeeds.
                if (SuggestVCtrlKpTn(motorModel, dJLoad, ref dKp, ref dTn, ref dObserverFeedforwardInPercent))
                {
                    // Three passes: Kp, then Tn, then the observer feedforward in percent. Each
                    // value is written as a culture-formatted string.
                    for (int n = 0; n < 3; n++)
                    {
                        string strPropName = "VelocityControl_Kp";
                        string strPropVal = dKp.ToString(TcLogic.CurrentCulture);
                        if (n == 1)
                        {
                            strPropName = "VelocityControl_Tn";
                            strPropVal = dTn.ToString(TcLogic.CurrentCulture);
                        }
                        else if (n == 2)
                        {
                            strPropName = "VelocityControl_ObserverFeedforward";
                            strPropVal = dObserverFeedforwardInPercent.ToString(TcLogic.CurrentCulture);
                        }
                        CoEDataItem setModeParam = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, strPropName, 0);
                        if (setModeParam != null && !setModeParam.IsReadOnly)
                        {
                            // As with the current controller, init commands are touched only when
                            // the set value really changed. No clamping is done here.
                            bool isSetValueChanged = setModeParam.SetDisplayValue(WhichValue.SetValue, strPropVal, TcLogic.CurrentCulture, true, true);
                            if (isSetValueChanged)
                            {
                                var ensureRet = startuplist.EnsureCoEInitCmd(setModeParam);
                                if (ensureRet != null && ensureRet.Item1 != null)
                                {
                                    EnsureCopiedInitCmdInCalCoE(calcCoE, ensureRet.Item1);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes fixed motor-related settings. The commutation offset is set to 270 when the motor
        /// datasheet has no MechComOffs value. For a motor with a brake, the error reaction delay
        /// is set to 0 and the standstill velocity threshold to 10. Each changed value gets an init
        /// command copied into calcCoE.
        /// </summary>
        public void SetCalMotorDataPara(IDriveTree drvTree, DMCalcCoE calcCoE, DMMotorType dmMotorType, SynchronAcMotorModel motorModel, Startuplist startuplist, List<ParaData> _parameters, MotorDataSheetMapping dsMapping)
        {
            if (dmMotorType != null && dmMotorType.DatabaseParameters != null)
            {
                // When the datasheet supplies MechComOffs, the offset is left to the datasheet
                // mapping, whose Expr adds 270 to it.
                if (dmMotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.MechComOffs) == null)
                {
                    // CommutationOffs resolves to 0x8011:0x15, or to 0x2003:0x15 under DS402.
                    CoEDataItem setModeParam = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "CommutationOffs", 0);
                    if (setModeParam != null && !setModeParam.IsReadOnly)
                    {
                        double dPropVal = 270;
                        bool isSetValueChanged = setModeParam.SetDisplayValue(WhichValue.SetValue, dPropVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true, true);
                        if (isSetValueChanged)
                        {
                            var ensureRet = startuplist.EnsureCoEInitCmd(setModeParam);
                            if (ensureRet != null && ensureRet.Item1 != null)
                            {
                                EnsureCopiedInitCmdInCalCoE(calcCoE, ensureRet.Item1);
                            }
                        }
                    }
                }
            }
            // motorModel must not be null here. SetChannelMotor checks this before calling.
            if (motorModel.HasBrake)
            {
                // ErrorReactionDelayTime resolves to 0x8012:0x13, or to 0x2004:0x13 under DS402.
                CoEDataItem setModeParam = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ErrorReactionDelayTime, 0);
                if (setModeParam != null && !setModeParam.IsReadOnly)
                {
                    double dPropVal = 0;
                    bool isSetValueChanged = setModeParam.SetDisplayValue(WhichValue.SetValue, dPropVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true, true);
                    if (isSetValueChanged)
                    {
                        var ensureRet = startuplist.EnsureCoEInitCmd(setModeParam);
                        if (ensureRet != null && ensureRet.Item1 != null)
                        {
                            EnsureCopiedInitCmdInCalCoE(calcCoE, ensureRet.Item1);
                        }
                    }
                }
                // The standstill threshold is 0x8010:51, or 0x2002:51 under DS402.
                setModeParam = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_VeloStandStill", 0);
                if (setModeParam != null && !setModeParam.IsReadOnly)
                {
                    double dPropVal = 10;
                    bool isSetValueChanged = setModeParam.SetDisplayValue(WhichValue.SetValue, dPropVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true, true);
                    if (isSetValueChanged)
                    {
                        var ensureRet = startuplist.EnsureCoEInitCmd(setModeParam);
                        if (ensureRet != null && ensureRet.Item1 != null)
                        {
                            EnsureCopiedInitCmdInCalCoE(calcCoE, ensureRet.Item1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies a scanned feedback by its feedback use through SetChannelFeedback. Returns 1
        /// when connectedFeedback or its feedback type is null.
        /// </summary>
        public long SetChannelScannedFeedback(IDriveTree drvTree, int nBlock, ConnectedFeedback connectedFeedback)
        {
            long lRet = 1;
            if (connectedFeedback != null && connectedFeedback.DMFeedbackType != null)
            {
                lRet = SetChannelFeedback(drvTree, nBlock, connectedFeedback.DMFeedbackType.FeedbackUse);
            }
            return lRet;
        }

        /// <summary>
        /// Copies one parameter from a DMInverterTypeDevice block into the matching drive object.
        /// It saves the startup list when an init command was created or updated. Other block
        /// types, unmapped names and names the block does not hold are ignored.
        /// </summary>
        public void SetDriveParaWithDMPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName)
        {
            if (iparablock is DMInverterTypeDevice)
            {
                CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                if (coeItem != null && iparablock.HasParameter(propName))
                {
                    double dPropVal = iparablock.GetParameter(propName);
                    // The result of the write is not checked. EnsureCoEInitCmd decides whether the
                    // startup list changed.
                    coeItem.SetDisplayValue(WhichValue.SetValue, dPropVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true, true);
                    // Only CreateNew and UpdateExisted lead to a save. Any other result leaves the
                    // stored list as it was.
                    var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                    if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                    {
                        TcLogic.SaveStartuplist(false);
                    }
                }
            }
        }
        /// <summary>
        /// Includes the process data objects that the new operation mode needs. In Compact mode it
        /// also excludes the other PDOs among seven known ones, in PDO groups 2 and 3. Returns the
        /// number of PDOs switched. The process data is saved only when that number is positive.
        /// Exceptions are logged as information and the count reached so far is returned.
        /// </summary>
        protected override int AdjustProcessDataDueToOperationMode(CoEDataItem operationModePara, ModifyProcessDataModedOnOperationmodeChanged mode)
        {
            int nPdoChangedCnt = 0;
            try
            {
                if (operationModePara != null)
                {
                    // The new mode is the operation-mode parameter's set value, truncated to int.
                    double? dVal = operationModePara.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                    if (dVal.HasValue)
                    {
                        int nNewValue = (int)dVal.Value;
                        List<int> addPdoMap = new List<int>();
                        List<int> cpmpactPdoMap = new List<int>();
                        // Both known protocols use the same PDO indices. For any other protocol
                        // nothing is changed.
                        if (TcLogic.ProtocalType == EcProtocolType.CoE_MDP742 || TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                        {
                            int nRxPdoIndex6 = 0x1606;
                            int nTxPdoIndex0 = 0x1A00;
                            int nTxPdoIndex6 = 0x1A06;
                            int nRxPdoIndex1 = 0x1601;
                            int nRxPdoIndex2 = 0x1602;
                            int nRxPdoIndex3 = 0x1603;
                            int nTxPdoIndex3 = 0x1A03;
                            // The seven PDOs that Compact mode may exclude. PDOs outside this list
                            // are never touched here.
                            List<int> allPdoMap = new List<int>() { nRxPdoIndex6, nTxPdoIndex0, nTxPdoIndex6, nRxPdoIndex1, nRxPdoIndex2, nRxPdoIndex3, nTxPdoIndex3 };
                            // Modes 8 to 11 each select a set. Any other value leaves addPdoMap
                            // empty, which also turns off the Compact exclusion below.
                            if (8 == nNewValue)
                            {
                                addPdoMap.Add(nRxPdoIndex6);
                                addPdoMap.Add(nTxPdoIndex0);
                                addPdoMap.Add(nTxPdoIndex6);
                            }
                            else if (9 == nNewValue)
                            {
                                addPdoMap.Add(nRxPdoIndex1);
                                addPdoMap.Add(nTxPdoIndex0);
                            }
                            else if (10 == nNewValue)
                            {
                                addPdoMap.Add(nRxPdoIndex2);
                                addPdoMap.Add(nTxPdoIndex0);
                                addPdoMap.Add(nTxPdoIndex3);
                            }
                            else if (11 == nNewValue)
                            {
                                addPdoMap.Add(nRxPdoIndex2);
                                addPdoMap.Add(nRxPdoIndex3);
                                addPdoMap.Add(nTxPdoIndex0);
                            }
                            // Compact excludes every listed PDO the mode does not need. Mode 9,
                            // for example, keeps 0x1601 and 0x1A00 and excludes 0x1606, 0x1A06,
                            // 0x1602, 0x1603 and 0x1A03.
                            if (addPdoMap.Count > 0 && mode == ModifyProcessDataModedOnOperationmodeChanged.Compact)
                            {
                                foreach (var pdoIndex in allPdoMap)
                                {
                                    if (!addPdoMap.Contains(pdoIndex))
                                    {
                                        cpmpactPdoMap.Add(pdoIndex);
                                    }
                                }
                            }
                        }
                        // Both lists are empty for unsupported modes or protocols, which skips the
                        // group scan.
                        if (addPdoMap.Count > 0 || cpmpactPdoMap.Count > 0)
                        {
                            foreach (var pdoGrp in TcLogic.ProcessData.PdoGroups)
                            {
                                // Only groups 2 and 3 are edited, the same groups that
                                // TrySetProbeUnitParameter searches.
                                if (pdoGrp.Key == 2 || pdoGrp.Key == 3)
                                {
                                    foreach (var nPdoIndex in addPdoMap)
                                    {
                                        // PDO indices are stored as strings and parsed with
                                        // Extra.ParseHexDecStringToInt before comparison.
                                        DMPdoType addPdo = pdoGrp.Value.AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                                        // A PDO counts only when its state actually flips, so
                                        // repeated calls with the same mode return 0 and do not
                                        // save.
                                        if (addPdo != null && !addPdo.IsIncluded)
                                        {
                                            addPdo.IsIncluded = true;
                                            nPdoChangedCnt++;
                                        }
                                    }
                                    foreach (var nPdoIndex in cpmpactPdoMap)
                                    {
                                        DMPdoType removePdo = pdoGrp.Value.AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                                        if (removePdo != null && removePdo.IsIncluded)
                                        {
                                            removePdo.IsIncluded = false;
                                            nPdoChangedCnt++;
                                        }
                                    }
                                }
                            }
                            // Saving after all groups means one save per call.
                            if (nPdoChangedCnt > 0)
                            {
                                TcLogic.SaveProcessData(false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // PDO flags changed before an exception stay changed in memory but are not saved
                // here.
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return nPdoChangedCnt;
        }

        /// <summary>
        /// Suggests velocity controller Kp and Tn for block nBlock from the motor model and the
        /// block's load inertia. Kp is passed through a clone of the drive's Kp parameter, so the
        /// caller gets the value as the parameter stores it and the real parameter is not changed.
        /// The observer feedforward, however, is written to the real parameter and saved.
        /// </summary>
        public bool SuggestVCtrlKpTn(IDriveTree drvTree, int nBlock, ref float Kp, ref float Tn)
        {
            bool hasSuggested = false;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelTypeBlock workBlock = ((DMInverterChannelType)drvTree).Block[nBlock];
                if (workBlock != null && workBlock.Motor != null && workBlock.Load != null)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    // A motor datasheet type is required. Without one the result stays false.
                    if (workBlock.Motor.DatabaseType != null)
                    {
                        SynchronAcMotorModel motorModel = workBlock.Motor.SynchronAcMotorDatabase;
                        if (motorModel != null)
                        {
                            float dUnusedObserverFeedforwardInPercent = 100;
                            // This first result is overwritten by the Kp round trip below whenever
                            // that parameter exists and is writable.
                            hasSuggested = SuggestVCtrlKpTn(motorModel, workBlock.Load.LoadInertiaMass, ref Kp, ref Tn, ref dUnusedObserverFeedforwardInPercent);
                            CoEDataItem paraCoeItemKp = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Kp", 0);
                            if (paraCoeItemKp != null && !paraCoeItemKp.IsReadOnly)
                            {
                                // Writing to the clone and reading it back in unit gives Kp after
                                // the parameter's own conversion.
                                CoEDataItem copyParaItemKp = (CoEDataItem)paraCoeItemKp.Clone(null);
                                hasSuggested = copyParaItemKp.SetDisplayValue(WhichValue.SetValue, Kp.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true, true);
                                double? dVal = copyParaItemKp.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                                // hasSuggested ends up as whether that read returned a value,
                                // whatever the write reported.
                                hasSuggested = dVal != null;
                                if (hasSuggested)
                                {
                                    Kp = (float)dVal.Value;
                                }
                            }
                            // The computed observer feedforward is written to the drive parameter.
                            // When the startup list changes, the init command is copied into the
                            // motor's calculation record, or null is passed when there is none,
                            // and the list is saved.
                            CoEDataItem paraCoeItemObserverFeedforward = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverFeedforward", 0);
                            if (paraCoeItemObserverFeedforward != null && !paraCoeItemObserverFeedforward.IsReadOnly)
                            {
                                if (paraCoeItemObserverFeedforward.SetDisplayValue(WhichValue.SetValue, dUnusedObserverFeedforwardInPercent.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true, true))
                                {
                                    var ensureRet = TcLogic.Startuplist?.EnsureCoEInitCmd(paraCoeItemObserverFeedforward);
                                    if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        EnsureCopiedInitCmdInCalCoE(workBlock.Motor.Calc?.CoE, ensureRet.Item1);
                                        TcLogic.SaveStartuplist(false);
                                    }
                                }
                            }
                            return hasSuggested;
                        }
                    }
                }
            }
            return hasSuggested;
        }
        /// <summary>
        /// Computes velocity controller values. Kp = (Jmotor + Jload) / ((2D + 1) * T) * 0.4 / Kt,
        /// with T = 0.1875 ms and D = 0.707. Tn is fixed at 15 ms. The observer feedforward is the
        /// motor's share of the total inertia, in percent. Returns false when the model or its
        /// inertia is missing, or when an exception is caught and logged.
        /// </summary>
        private bool SuggestVCtrlKpTn(SynchronAcMotorModel motorModel, double dJLoad, ref float dKp, ref float dTn, ref float dObserverFeedforwardInPercent)
        {

            try
            {
                if (motorModel != null && motorModel.Inertia != null)
                {
                    // nSmoothstop is 0, which selects the first Kp formula.
                    int nSmoothstop = 0;
                    double dJMotor = motorModel.Inertia.ValueInSI;
                    // TorqueForceConstant is not null-checked like Inertia. A null value throws,
                    // is caught below, and gives false.
                    double dKtForVCtrl = motorModel.TorqueForceConstant.ValueInSI;
                    double T = 0.0001875;
                    double dKpTimeFactor = 0.400d;
                    double D = 0.707;
                    // Example: Jmotor = Jload = 1e-4 kg·m² and Kt = 0.5 in SI units give 2e-4 /
                    // (2.414 * 0.1875e-3) = 0.442. Times 0.4 that is 0.177, and divided by 0.5 it
                    // is 0.353.
                    dKp = (float)((dJMotor + dJLoad) / ((2 * D + 1) * T) * dKpTimeFactor / dKtForVCtrl);
                    // Tn does not depend on the motor or the load.
                    dTn = 15e-3f;
                    if (nSmoothstop == 1)
                    {
                        T = 0.0003125;
                        D = 0.7;
                        dKp = (float)(dKpTimeFactor * (dJMotor + dJLoad) / ((2 * D + 1) * 1.5 * T));
                    }
                    // The feedforward is Jmotor / (Jmotor + Jload) * 100. Equal inertias give 50
                    // percent. Zero load inertia, or zero motor inertia, gives 100.
                    if (dJLoad > Double.Epsilon && dJMotor > Double.Epsilon)
                    {
                        dObserverFeedforwardInPercent = (float)((dJMotor / (dJMotor + dJLoad)) * 100);
                    }
                    else
                    {
                        dObserverFeedforwardInPercent = 100;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return false;
        }

        /// <summary>
        /// Reads one feedback of a channel, using the drive or the offline list as selected by
        /// whichValue. The interface comes from GetSupportedFeedbackInterfaces and must be the
        /// single rotary entry. The feedback is always treated as rotary. The block's existing
        /// calculation commands for this feedback are rebuilt from current values. Returns null for
        /// non-channel nodes, an empty list, a missing startup list, no supported interface, or any
        /// exception.
        /// </summary>
        public async Task<DMFeedbackType> TryGetChannelFeedbackFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse, WhichValue whichValue)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                    {
                        Startuplist startuplist = TcLogic.Startuplist;
                        if (drvChannel != null && startuplist != null)
                        {
                            // Block is indexed directly, so nBlock must be valid. An out-of-range
                            // index throws and is swallowed into null.
                            DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                            int nChn = drvChannel.ChnId;
                            AbsolutePositionInterfaceType eFbInterfaceType = AbsolutePositionInterfaceType.Item0Nointerface;
                            bool isRotary = true;
                            // isRotary is fixed to true above, so the kind is always rotary.
                            KindType eFbKind = isRotary ? KindType.Item0Rotatory : KindType.Item1Linear;
                            Dictionary<KindType, List<AbsolutePositionInterfaceType>> absPosInterfaceList;
                            Dictionary<KindType, List<RelativePositionInterfaceType>> relPosInterfaceList;
                            // For uses other than commutation the list comes back null, and the
                            // method returns null.
                            GetSupportedFeedbackInterfaces(drvChannel, feedbackUse, out absPosInterfaceList, out relPosInterfaceList);
                            if (absPosInterfaceList!=null)
                            {
                                // Only an unambiguous choice is taken: exactly one rotary
                                // interface.
                                if (absPosInterfaceList != null && absPosInterfaceList.ContainsKey(eFbKind) && absPosInterfaceList[eFbKind] != null && absPosInterfaceList[eFbKind].Count == 1)
                                {
                                    eFbInterfaceType = absPosInterfaceList[eFbKind].First();
                                }
                                if (eFbInterfaceType != AbsolutePositionInterfaceType.Item0Nointerface)
                                {
                                    // The new feedback is built separately and not stored in the
                                    // block. The caller decides what to do with it.
                                    DMFeedbackType dmFeedback = new DMFeedbackType() { FeedbackUse = feedbackUse };
                                    dmFeedback.DatabaseType = new FeedbackType() { IsRotary = isRotary, AbsolutePosInterface = eFbInterfaceType };
                                    List<FeedbackParameterType> databaseParameters = await TryGetFeedbackParameterTypeListFromDevice(_parameters, feedbackUse, whichValue, startuplist, nChn, eFbInterfaceType, isRotary);
                                    dmFeedback.DatabaseParameters = databaseParameters;
                                    if (workBlock != null && workBlock.Feedback != null)
                                    {
                                        DMFeedbackType workFeedback = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                                        if (workFeedback != null && workFeedback.Calc != null && workFeedback.Calc.CoE != null)
                                        {
                                            dmFeedback.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                                            // Each init command's index and subindex strings are
                                            // parsed and the object is looked up. Commands whose
                                            // object is not in the list are dropped.
                                            foreach (var initCmd in workFeedback.Calc.CoE.InitCmds)
                                            {
                                                int nIndex = Extra.ParseHexDecStringToInt(initCmd.Index);
                                                int nSubIndex = Extra.ParseHexDecStringToInt(initCmd.SubIndex);
                                                CoEDataItem calCoeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                                                if (calCoeDataItem != null)
                                                {
                                                    // For ActValue the object is uploaded first, so the
                                                    // new command carries the drive's value.
                                                    if (calCoeDataItem != null && whichValue == WhichValue.ActValue)
                                                    {
                                                        await TcLogic.UploadParameter(calCoeDataItem);
                                                    }
                                                    // NewCoEInitCmd builds the command from the
                                                    // requested value. A null result is skipped.
                                                    EthernCATSlaveMailboxCoEInitCmd initCmdEx = NewCoEInitCmd(startuplist, calCoeDataItem, whichValue);
                                                    if (initCmdEx != null)
                                                    {
                                                        dmFeedback.Calc.CoE.InitCmds.Add(initCmdEx);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    return dmFeedback;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// Detects a holding brake from the value at subindex 17 (0x11) of 0x8012, or of 0x2004
        /// under DS402. Only a value above double.Epsilon counts as a brake. The brake datasheet
        /// values are then read through the cached brake mapping. Returns null when there is no
        /// brake, no values, a non-channel node, an empty list, or any exception.
        /// </summary>
        public async Task<DMBrakeType> TryGetChannelMotorBrakeFromDrive(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                    {
                        Startuplist startuplist = TcLogic.Startuplist;
                        if (drvChannel != null && startuplist != null)
                        {
                            // The same object and subindex as the brake mapping's DRVVELOMAXIDC
                            // item.
                            int nIndex = 0x8012;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                nIndex = 0x2004;
                            }
                            int nSubIndex = 17;
                            CoEDataItem brakeRatedCurrentPara = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                            double? dDispVal = await TryGetDoubleFromPara(startuplist, brakeRatedCurrentPara, whichValue, TcLogic.CurrentCulture, true);
                            // Zero, negative or unreadable values mean no brake, and the method
                            // returns null.
                            if (dDispVal.HasValue && dDispVal.Value > Double.Epsilon)
                            {
                                // The brake mapping is built for any protocol, so it is not null
                                // here.
                                MotorBrakeDataSheetMapping dsMapping = GetMotorBrakeDataSheetMapping(TcLogic.ProtocalType);
                                if (dsMapping != null)
                                {
                                    // Datasheet values are read with the same whichValue as the
                                    // detection read.
                                    List<DSParameterType> databaseParameters = await TryResumeDatabaseParameterFromParas(_parameters, dsMapping.Items, whichValue);
                                    if (databaseParameters != null)
                                    {
                                        DMBrakeType dmBrakeType = new DMBrakeType();
                                        dmBrakeType.DatabaseType = new DSBrakeType();
                                        // A detected brake is always reported as a holding brake.
                                        dmBrakeType.DatabaseType.BrakeType = BrakeTypeType.HoldingBrake;
                                        dmBrakeType.DatabaseParameters = databaseParameters;

                                        return dmBrakeType;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Reads the motor through the SyncRot mapping for the current protocol. The mapping is
        /// passed on as it is, null included, to TryGetChannelSynRotMotorFromDevice.
        /// </summary>
        public async Task<DMMotorType> TryGetChannelMotorFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            MotorDataSheetMapping dsMapping = GetMotorDataSheetMapping(TcLogic.ProtocalType, ConstrTypeType.SyncRot);
            return await TryGetChannelSynRotMotorFromDevice(drvTree, nBlock, _parameters, whichValue, dsMapping);
        }
        /// <summary>
        /// No external brake resistor is read. The result is always null.
        /// </summary>
        public async Task<ExternalBrakeResistorType> TryGetExternalBrakeResistorFromDevice(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            return await Task.FromResult<ExternalBrakeResistorType>(null);
        }

        /// <summary>
        /// Brings the process data in line with one probe unit. It includes or excludes the shared
        /// probe control PDO (0x1607) and status PDO (0x1A07), and adds or removes the PDO entries
        /// for the probe's positive and negative edge values. Returns a valid result only when at
        /// least one PDO changed, after saving the process data and relinking the axis. Otherwise
        /// it returns null.
        /// </summary>
        protected override VerifyResult TrySetProbeUnitParameter(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitType probeUnit)
        {
            VerifyResult verRet = null;
            // Null inputs, or a node that is not a channel, give null with no change.
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null && probeUnit != null)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                if (TcLogic.ProcessData != null)
                {
                    // The control and status PDOs are shared by both probe units.
                    int probeUnitCtrlPdoIndex = 0x1607;
                    int probeUnitStatusPdoIndex = 0x1A07;
                    DMPdoType dmFoundPdoProbeUnitCtrl = null;
                    DMPdoType dmFoundPdoStatusPdoProbeUnit = null;
                    int[] nPdoGrps = new int[] { 2, 3 };
                    // Process data is first refreshed from the parameters for groups 2 and 3, so
                    // the search below sees current PDOs.
                    TcLogic.UpdateProcessDataWithParameters(_parameters, nPdoGrps);
                    for (int i = 0; i < nPdoGrps.Length; i++)
                    {
                        int nGrp = nPdoGrps[i];
                        DMPdoList drvPdoList = null;
                        if (TcLogic.ProcessData.PdoGroups.TryGetValue(nGrp, out drvPdoList) && drvPdoList != null)
                        {
                            // If both groups hold the PDO, the one from group 3 is used, because
                            // later finds overwrite earlier ones.
                            DMPdoType pdo = drvPdoList.AllPdos.FirstOrDefault(p => p.Pdo?.Index?.Value != null && Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == probeUnitCtrlPdoIndex);
                            if (pdo != null)
                            {
                                dmFoundPdoProbeUnitCtrl = pdo;
                            }
                            pdo = drvPdoList.AllPdos.FirstOrDefault(p => p.Pdo?.Index?.Value != null && Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == probeUnitStatusPdoIndex);
                            if (pdo != null)
                            {
                                dmFoundPdoStatusPdoProbeUnit = pdo;
                            }
                        }
                    }
                    // Every include, exclude, add or remove that takes effect adds to this count
                    // through the ref parameter.
                    int nModifiedPdoCnt = 0;
                    int[] arrbyNoCnt = new int[] { 3 };

                    int nIndexEncInfoProbeUnitPosEdgVal = 0x6001;
                    // The edge-value objects follow GetIndexSubIndex. Probe 1 uses 0x6001:0x13 and
                    // 0x6001:0x14, or 0x60BC:0 and 0x60BD:0 under DS402.
                    int nSubIndexEncInfoProbeUnitPosEdgVal = 0x11 + 2 * probeUnit.ID;
                    int nIndexEncInfoProbeUnitNegEdgVal = 0x6001;
                    int nSubIndexEncInfoProbeUnitNegEdgVal = 0x12 + 2 * probeUnit.ID;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndexEncInfoProbeUnitPosEdgVal = 0x60BA + 2 * probeUnit.ID;
                        nSubIndexEncInfoProbeUnitPosEdgVal = 0;
                        nIndexEncInfoProbeUnitNegEdgVal = 0x60BB + 2 * probeUnit.ID;
                        nSubIndexEncInfoProbeUnitNegEdgVal = 0;
                    }

                    CoEDataItem coeDataItemEncInfoProbeUnitPosEdgVal = LookupCoEDataItem(_parameters, nIndexEncInfoProbeUnitPosEdgVal, nSubIndexEncInfoProbeUnitPosEdgVal);
                    CoEDataItem coeDataItemEncInfoProbeUnitNegEdgVal = LookupCoEDataItem(_parameters, nIndexEncInfoProbeUnitNegEdgVal, nSubIndexEncInfoProbeUnitNegEdgVal);
                    // Nothing changes when either edge object is missing from the parameter list.
                    if (coeDataItemEncInfoProbeUnitPosEdgVal != null && coeDataItemEncInfoProbeUnitNegEdgVal != null)
                    {
                        // A configured probe needs both shared PDOs included, whatever the state
                        // of the other probe.
                        if (probeUnit.IsConfigured)
                        {
                            if (dmFoundPdoProbeUnitCtrl != null && !dmFoundPdoProbeUnitCtrl.IsIncluded)
                            {
                                dmFoundPdoProbeUnitCtrl.IsIncluded = true;
                                nModifiedPdoCnt++;
                            }
                            if (dmFoundPdoStatusPdoProbeUnit != null && !dmFoundPdoStatusPdoProbeUnit.IsIncluded)
                            {
                                dmFoundPdoStatusPdoProbeUnit.IsIncluded = true;
                                nModifiedPdoCnt++;
                            }

                            // Each edge's entry follows its own active flag.
                            if (probeUnit.ProbeControl.ActivePositiveEdge)
                            {
                                EnsureAddProbeUnitProcessDataEntry(coeDataItemEncInfoProbeUnitPosEdgVal.Index, coeDataItemEncInfoProbeUnitPosEdgVal.SubIndex.HasValue ? coeDataItemEncInfoProbeUnitPosEdgVal.SubIndex.Value : 0, arrbyNoCnt, ref nModifiedPdoCnt);
                            }
                            else
                            {
                                EnsureRemoveProbeUnitPdo(coeDataItemEncInfoProbeUnitPosEdgVal.Index, coeDataItemEncInfoProbeUnitPosEdgVal.SubIndex.HasValue ? coeDataItemEncInfoProbeUnitPosEdgVal.SubIndex.Value : 0, arrbyNoCnt, ref nModifiedPdoCnt);
                            }
                            if (probeUnit.ProbeControl.ActiveNegativeEdge)
                            {
                                EnsureAddProbeUnitProcessDataEntry(coeDataItemEncInfoProbeUnitNegEdgVal.Index, coeDataItemEncInfoProbeUnitNegEdgVal.SubIndex.HasValue ? coeDataItemEncInfoProbeUnitNegEdgVal.SubIndex.Value : 0, arrbyNoCnt, ref nModifiedPdoCnt);
                            }
                            else
                            {
                                EnsureRemoveProbeUnitPdo(coeDataItemEncInfoProbeUnitNegEdgVal.Index, coeDataItemEncInfoProbeUnitNegEdgVal.SubIndex.HasValue ? coeDataItemEncInfoProbeUnitNegEdgVal.SubIndex.Value : 0, arrbyNoCnt, ref nModifiedPdoCnt);
                            }
                        }
                        else
                        {
                            // The two probes share the control and status PDOs. These are excluded
                            // only when the other probe (ID 0 for probe 1, otherwise ID 1) is
                            // absent or not configured. This probe's own edge entries are removed
                            // either way.
                            int nAnotherOne = probeUnit.ID == 0 ? 1 : 0;
                            ProbeUnitType anotherProbe = drvChannel.ProbeUnit.FirstOrDefault(p => p.ID == nAnotherOne);
                            if (anotherProbe == null || !anotherProbe.IsConfigured) //remove shared PDO ProbeUnitControl when this is the last probe to disable
                            {
                                if (dmFoundPdoProbeUnitCtrl != null && dmFoundPdoProbeUnitCtrl.IsIncluded)
                                {
                                    dmFoundPdoProbeUnitCtrl.IsIncluded = false;
                                    nModifiedPdoCnt++;
                                }
                                if (dmFoundPdoStatusPdoProbeUnit != null && dmFoundPdoStatusPdoProbeUnit.IsIncluded)
                                {
                                    dmFoundPdoStatusPdoProbeUnit.IsIncluded = false;
                                    nModifiedPdoCnt++;
                                }
                            }
                            EnsureRemoveProbeUnitPdo(coeDataItemEncInfoProbeUnitPosEdgVal.Index, coeDataItemEncInfoProbeUnitPosEdgVal.SubIndex.HasValue ? coeDataItemEncInfoProbeUnitPosEdgVal.SubIndex.Value : 0, arrbyNoCnt, ref nModifiedPdoCnt);
                            EnsureRemoveProbeUnitPdo(coeDataItemEncInfoProbeUnitNegEdgVal.Index, coeDataItemEncInfoProbeUnitNegEdgVal.SubIndex.HasValue ? coeDataItemEncInfoProbeUnitNegEdgVal.SubIndex.Value : 0, arrbyNoCnt, ref nModifiedPdoCnt);
                        }
                    }
                   
                    // Saving and relinking happen only when some PDO changed. An unchanged state
                    // returns null.
                    if (verRet == null && nModifiedPdoCnt > 0)
                    {
                        TcLogic.SaveProcessData(false);
                        RelinkNcCncMcAxisAndMore(drvChannel, _parameters);
                        return new VerifyResult() { IsValid = true };
                    }
                }
            }
            return verRet;
        }

        /// <summary>
        /// Convenience overload that uses the offline parameter list from TcLogic.
        /// </summary>
        public VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, IParameterBlock iparablock, string propName, double dVal)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            return TrySetDriveManagerParameter(drvTree, _parameters, iparablock, propName, dVal);
        }
        /// <summary>
        /// Writes one drive-manager parameter, given in SI units, into the drive object for the
        /// block type and updates the model block. Device, load and filter blocks map by name, and
        /// filter names get the filter id appended. Modulo settings follow their own rules and may
        /// call this method again for the range limits. Returns a valid result when a value
        /// changed, an invalid one carrying a DMException's message in the device branch, and null
        /// when nothing was written.
        /// </summary>
        public VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName, double dValInSI)
        {
            VerifyResult verRet = null;
            bool isSetValueChanged = false;
            // Device parameters are written with their SI value as it stands.
            if (iparablock is DMInverterTypeDevice)
            {
                CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                if (coeItem != null)
                {
                    if (iparablock.HasParameter(propName))
                    {
                        try
                        {
                            // Only a changed value updates the block, the startup list and the
                            // root's dirty state.
                            isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                            if (isSetValueChanged)
                            {
                                // The model block is updated only after the drive object accepted
                                // the new value.
                                iparablock.SetParameter(propName, dValInSI);
                                int nCommandCnt = 0;
                                var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                                if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {
                                    nCommandCnt++;
                                }
                                if (nCommandCnt > 0)
                                {
                                    TcLogic.SaveStartuplist(false);
                                }
                                verRet = new VerifyResult() { IsValid = true };
                                // The root drive is marked dirty even when the startup list did
                                // not change.
                                TcLogic.RootTcDMDrive.SetDirty();
                            }
                        }
                        catch (DMException ex)
                        {
                            verRet = new VerifyResult() { IsValid = false, ErrMessage = ex.Message };
                        }
                    }
                }
            }
            // This test is a separate if. After the device branch, the else-if chain below is
            // still tested, and a block that is not a load goes on to the filter and modulo tests.
            if (iparablock is InverterChannelTypeBlockLoad)
            {
                InverterChannelTypeBlockLoad device = (InverterChannelTypeBlockLoad)iparablock;
                if (device.Parent is DMInverterChannelTypeBlock)
                {
                    CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                    if (coeItem != null)
                    {
                        if (iparablock.HasParameter(propName))
                        {
                            // Only the torque and speed names are written in this branch. Any
                            // other load name leaves isSetValueChanged false, and nothing is
                            // saved.
                            if (propName == DriveManagerParaNames.MaxApplicationTorqueForce)
                            {
                                // The SI torque is turned into the value returned by
                                // CalculateAppMaxTorqueInPermil. A null result writes nothing.
                                int? iTorquePermil = CalculateAppMaxTorqueInPermil(drvTree, _parameters, dValInSI);
                                if (iTorquePermil.HasValue)
                                {
                                    isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, iTorquePermil.Value.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                                }
                            }
                            // The speed is written in rpm for rotary motors, rounded to whole
                            // rpm. For example, 104.72 rad/s gives 1000.
                            else if (propName == DriveManagerParaNames.MaxApplicationSpeed)
                            {
                                // For a linear motor the SI value is written unchanged.
                                double dVal = dValInSI;//m/s
                                if (device.IsMotorRotary)
                                {
                                    dVal = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertFromSI(dValInSI));
                                }
                                isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, dVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                            }
                        }
                        if (isSetValueChanged)
                        {
                            // The model stores the SI value, not the converted drive value.
                            iparablock.SetObjectParameter(propName, dValInSI);
                            int nCommandCnt = 0;
                            var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                            if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                nCommandCnt++;
                            }
                            if (nCommandCnt > 0)
                            {
                                TcLogic.SaveStartuplist(false);
                            }
                            verRet = new VerifyResult() { IsValid = true };
                        }
                    }
                }
            }
            else if (iparablock is ControllerFilter)
            {
                // The id of the filter block selects which five subindices are addressed.
                ControllerFilter filterBlock = (object)iparablock as ControllerFilter;
                // Filter objects are found by appending the filter id to the name, for example the
                // type prefix plus 1 for filter 1.
                CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + filterBlock.Id.ToString(), 0);
                if (coeItem != null)
                {
                    if (iparablock.HasParameter(propName))
                    {
                        if (propName == DriveManagerParaNames.Filter_Type_n)
                        {
                            // The SI value carries the enum value. It is written as drive code 0
                            // to 5, in the order NoFilter, LowPass1stOrder,
                            // PhaseCorrection1stOrder, LowPass2ndOrder, PhaseCorrection2ndOrder,
                            // Notch.
                            ControllerFilterType filterType = (ControllerFilterType)dValInSI;
                            if (filterType == ControllerFilterType.NoFilter)
                            {
                                isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, "0", TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.LowPass1stOrder)
                            {
                                isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, "1", TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.PhaseCorrection1stOrder)
                            {
                                isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, "2", TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.LowPass2ndOrder)
                            {
                                isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, "3", TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.PhaseCorrection2ndOrder)
                            {
                                isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, "4", TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.Notch)
                            {
                                isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, "5", TcLogic.CurrentCulture, false, true);
                            }
                            // The dependent defaults below are checked only when the type actually
                            // changed.
                            if (isSetValueChanged)
                            {
                                List<CoEDataItem> drvChangedCoeParas = new List<CoEDataItem>();
                                drvChangedCoeParas.Add(coeItem);
                                // The filter block is refreshed from the drive set values before
                                // the dependent defaults are checked.
                                UpdateModelWithPara(drvTree, _parameters, iparablock, WhichValue.SetValue);
                                if (filterType == ControllerFilterType.PhaseCorrection1stOrder)
                                {
                                    // A first-order phase correction needs the high-pass frequency
                                    // above the low-pass one. Both are adjusted, using a ratio of
                                    // one half, only when that is not already so.
                                    if (filterBlock.HighPassFrequency <= filterBlock.LowPassFrequency)
                                    {
                                        // With a ratio of 0.5, the high-pass frequency ends up at
                                        // twice the low-pass frequency, or at the maximum.
                                        double dDampingRatio = 1.0 / 2.0;
                                        CoEDataItem paramLowPassFrequencyPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + filterBlock.Id.ToString(), 0);
                                        CoEDataItem paramHighPassFrequencyPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + filterBlock.Id.ToString(), 0);
                                        if (paramLowPassFrequencyPara != null && paramHighPassFrequencyPara != null)
                                        {
                                            double? dMaxLowPassFrequency = paramLowPassFrequencyPara.TryGetDoubleValueInUnit(WhichValue.MaxValue, TcLogic.CurrentCulture, false);
                                            if (dMaxLowPassFrequency.HasValue)
                                            {
                                                // At or above the maximum, the low-pass frequency
                                                // becomes half the maximum and the high-pass
                                                // frequency becomes the maximum. A maximum of 1000
                                                // gives 500 and 1000.
                                                if (filterBlock.LowPassFrequency >= dMaxLowPassFrequency.Value)
                                                {
                                                    double dLowPassFrequency = dMaxLowPassFrequency.Value;
                                                    double dHighPassFrequency = dDampingRatio * dLowPassFrequency;
                                                    if (paramLowPassFrequencyPara.SetDisplayValue(WhichValue.SetValue, dHighPassFrequency.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true)
                                                    && paramHighPassFrequencyPara.SetDisplayValue(WhichValue.SetValue, dLowPassFrequency.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                                    {
                                                        filterBlock.LowPassFrequency = dHighPassFrequency;
                                                        filterBlock.HighPassFrequency = dLowPassFrequency;
                                                        if (!drvChangedCoeParas.Contains(paramLowPassFrequencyPara))
                                                        {
                                                            drvChangedCoeParas.Add(paramLowPassFrequencyPara);
                                                        }
                                                        if (!drvChangedCoeParas.Contains(paramHighPassFrequencyPara))
                                                        {
                                                            drvChangedCoeParas.Add(paramHighPassFrequencyPara);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Otherwise the high-pass frequency becomes twice
                                                    // the low-pass frequency, capped at the low-pass
                                                    // maximum. 200 gives 400.
                                                    double dHighPassFrequency = Math.Min(dMaxLowPassFrequency.Value, filterBlock.LowPassFrequency / dDampingRatio);
                                                    if (paramHighPassFrequencyPara.SetDisplayValue(WhichValue.SetValue, dHighPassFrequency.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                                    {
                                                        filterBlock.HighPassFrequency = dHighPassFrequency;
                                                        if (!drvChangedCoeParas.Contains(paramHighPassFrequencyPara))
                                                        {
                                                            drvChangedCoeParas.Add(paramHighPassFrequencyPara);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (filterType == ControllerFilterType.LowPass2ndOrder || filterType == ControllerFilterType.PhaseCorrection2ndOrder)
                                {
                                    // Second-order types need a positive damping. A zero or
                                    // negative low-pass damping is set to 0.5.
                                    if (filterBlock.LowPassDamping <= Double.Epsilon)
                                    {
                                        CoEDataItem paramLowPassDampingPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + filterBlock.Id.ToString(), 0);
                                        if (paramLowPassDampingPara != null)
                                        {
                                            double dfLowPassDamping = 0.5;
                                            if (paramLowPassDampingPara.SetDisplayValue(WhichValue.SetValue, dfLowPassDamping.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                filterBlock.LowPassDamping = dfLowPassDamping;
                                                if (!drvChangedCoeParas.Contains(paramLowPassDampingPara))
                                                {
                                                    drvChangedCoeParas.Add(paramLowPassDampingPara);
                                                }
                                            }
                                        }
                                    }
                                    // The phase-correction variant also needs a positive high-pass
                                    // damping, which defaults to 0.5 as well.
                                    if (filterType == ControllerFilterType.PhaseCorrection2ndOrder && filterBlock.HighPassDamping <= Double.Epsilon)
                                    {
                                        CoEDataItem paramHighPassDampingPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + filterBlock.Id.ToString(), 0);
                                        if (paramHighPassDampingPara != null)
                                        {
                                            double dfHighPassDamping = 0.5;
                                            if (paramHighPassDampingPara.SetDisplayValue(WhichValue.SetValue, dfHighPassDamping.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                filterBlock.HighPassDamping = dfHighPassDamping;
                                                if (!drvChangedCoeParas.Contains(paramHighPassDampingPara))
                                                {
                                                    drvChangedCoeParas.Add(paramHighPassDampingPara);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (filterType == ControllerFilterType.Notch)
                                {
                                    // A notch uses equal frequencies. A missing low-pass frequency
                                    // becomes 10, and the high-pass frequency is set to match it.
                                    const double dDefaultLowPassFrequency = 10.0;
                                    if (filterBlock.LowPassFrequency <= double.Epsilon)
                                    {
                                        CoEDataItem paramLowPassFrequencyPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + filterBlock.Id.ToString(), 0);
                                        if (paramLowPassFrequencyPara != null)
                                        {
                                            double dLowPassFrequency = dDefaultLowPassFrequency;
                                            if (paramLowPassFrequencyPara.SetDisplayValue(WhichValue.SetValue, dLowPassFrequency.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                filterBlock.LowPassFrequency = dLowPassFrequency;
                                                if (!drvChangedCoeParas.Contains(paramLowPassFrequencyPara))
                                                {
                                                    drvChangedCoeParas.Add(paramLowPassFrequencyPara);
                                                }
                                            }
                                        }
                                    }
                                    // Matching runs after the default above, so a new notch ends
                                    // with both frequencies at 10.
                                    if (filterBlock.HighPassFrequency != filterBlock.LowPassFrequency)
                                    {
                                        CoEDataItem paramHighPassFrequencyPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + filterBlock.Id.ToString(), 0);
                                        if (paramHighPassFrequencyPara != null)
                                        {
                                            if (paramHighPassFrequencyPara.SetDisplayValue(WhichValue.SetValue, filterBlock.LowPassFrequency.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                filterBlock.HighPassFrequency = filterBlock.LowPassFrequency;
                                                if (!drvChangedCoeParas.Contains(paramHighPassFrequencyPara))
                                                {
                                                    drvChangedCoeParas.Add(paramHighPassFrequencyPara);
                                                }
                                            }
                                        }
                                    }
                                    // The notch also needs a positive low-pass damping, which
                                    // defaults to 0.5.
                                    if (filterBlock.LowPassDamping <= Double.Epsilon)
                                    {
                                        CoEDataItem paramLowPassDampingPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + filterBlock.Id.ToString(), 0);
                                        if (paramLowPassDampingPara != null)
                                        {
                                            double dfHighPassDamping = 0.5;
                                            if (paramLowPassDampingPara.SetDisplayValue(WhichValue.SetValue, dfHighPassDamping.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                filterBlock.LowPassDamping = dfHighPassDamping;
                                                if (!drvChangedCoeParas.Contains(paramLowPassDampingPara))
                                                {
                                                    drvChangedCoeParas.Add(paramLowPassDampingPara);
                                                }
                                            }
                                        }
                                    }
                                    // The high-pass damping must stay below the low-pass damping.
                                    // It is set 20 dB lower, that is divided by 10^(20/20) = 10,
                                    // so 0.5 gives 0.05.
                                    if (filterBlock.HighPassDamping <= Double.Epsilon || filterBlock.HighPassDamping >= filterBlock.LowPassDamping)
                                    {
                                        CoEDataItem paramHighPassDampingPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + filterBlock.Id.ToString(), 0);
                                        if (paramHighPassDampingPara != null)
                                        {
                                            const double dDefaultNotchRange = 20;
                                            double dHighPassDamping = filterBlock.LowPassDamping / Math.Pow(10, (dDefaultNotchRange / 20.0));
                                            if (paramHighPassDampingPara.SetDisplayValue(WhichValue.SetValue, dHighPassDamping.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                filterBlock.HighPassDamping = dHighPassDamping;
                                                if (!drvChangedCoeParas.Contains(paramHighPassDampingPara))
                                                {
                                                    drvChangedCoeParas.Add(paramHighPassDampingPara);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The type change and every adjusted dependency are committed
                                // together. The list always holds at least the type item at this
                                // point.
                                if (drvChangedCoeParas.Count > 0)
                                {
                                    // CanRefreshCRC is asked before the startup list is saved, and
                                    // RefreshCRC runs only after a save.
                                    bool refreshCRC = TcLogic.CanRefreshCRC();
                                    int changeCnt = 0;
                                    foreach (CoEDataItem drvPara in drvChangedCoeParas)
                                    {
                                        var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(drvPara);
                                        if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            changeCnt++;
                                        }
                                    }
                                    if (changeCnt > 0)
                                    {
                                        TcLogic.SaveStartuplist(false);
                                        if (refreshCRC)
                                        {
                                            TcLogic.RefreshCRC();
                                        }
                                    }
                                    verRet = new VerifyResult() { IsValid = true };
                                }
                            }
                        }
                        else
                        {
                            // Filter values other than the type are written as their SI value.
                            isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                            if (isSetValueChanged)
                            {
                                iparablock.SetObjectParameter(propName, dValInSI);
                                bool refreshCRC = TcLogic.CanRefreshCRC();
                                var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                                if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {
                                    TcLogic.SaveStartuplist(false);
                                    if (refreshCRC)
                                    {
                                        TcLogic.RefreshCRC();
                                    }
                                }
                                verRet = new VerifyResult() { IsValid = true };
                            }
                        }
                    }
                }
            }
            else if (iparablock is DriveModuloType)
            {
                // Modulo settings are stored on the DriveModuloType block, and some of them write
                // several drive objects.
                DriveModuloType modulo = (DriveModuloType)iparablock;
                if (propName == DriveManagerParaNames.Modulo_IsOn)
                {
                    // Modulo is switched through Modulo_DataStorage on this drive, so setting IsOn
                    // directly throws NotSupportedException.
                    throw new NotSupportedException("In case of AMI8000, you should use set storage source to activate modulo funktion");
                }
                else if (propName == DriveManagerParaNames.Modulo_DataStorage)
                {
                    DMInverterChannelType drvChannel = drvTree is DMInverterChannelType ? (DMInverterChannelType)drvTree : null;
                    // The requested storage mode is tried on the axis input and verified. The old
                    // mode is restored before the result is checked, so a failed verification
                    // leaves the axis input unchanged and returns its result.
                    DriveModuloDataStorageMode tempDataStorageMode = (DriveModuloDataStorageMode)((int)dValInSI);
                    UpdateAxisMainInput(drvChannel, 0, _parameters);
                    EL7ServoAxisMainInput axisInput = (EL7ServoAxisMainInput)GetAxisMainInput(drvChannel, 0, _parameters);
                    DriveModuloDataStorageMode oldMode = axisInput.DrvModulo.ModuloDataStorage;
                    axisInput.DrvModulo.ModuloDataStorage = tempDataStorageMode;
                    AxisMainVerifyResult tempVerRes = EL7ServoAxisMainBuilder.Verify(axisInput);
                    axisInput.DrvModulo.ModuloDataStorage = oldMode;
                    if (tempVerRes != null && !tempVerRes.IsValid)
                    {
                        return tempVerRes;
                    }

                    CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                    if (coeItem != null && !coeItem.IsReadOnly)
                    {
                        long lVal = (long)dValInSI;
                        // Mode 0 turns modulo off. The storage mode, the single-turn and
                        // multi-turn bits and both range limits go back to their defaults.
                        if (lVal == 0)
                        {
                            List<CoEDataItem> drvChangedCoeParas = new List<CoEDataItem>();
                            drvChangedCoeParas.Add(coeItem);
                            // Objects that are missing from the list are simply left out of the
                            // reset.
                            CoEDataItem singleTurnBitsPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_SingleTurnBits", 0);
                            if (singleTurnBitsPara != null)
                            {
                                drvChangedCoeParas.Add(singleTurnBitsPara);
                            }
                            CoEDataItem multiTurnBitsPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_MutiTurnBits", 0);
                            if (multiTurnBitsPara != null)
                            {
                                drvChangedCoeParas.Add(multiTurnBitsPara);
                            }
                            CoEDataItem minPosRangePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_MinPositionRange, 0);
                            if (minPosRangePara != null)
                            {
                                drvChangedCoeParas.Add(minPosRangePara);
                            }
                            CoEDataItem maxPosRangePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_MaxPositionRange, 0);
                            if (maxPosRangePara != null)
                            {
                                drvChangedCoeParas.Add(maxPosRangePara);
                            }

                            int nChangedCnt = 0;
                            Startuplist startuplist = TcLogic.Startuplist;
                            foreach (CoEDataItem coedataitem in drvChangedCoeParas)
                            {
                                if (coedataitem != null && !coedataitem.IsReadOnly)
                                {
                                    try
                                    {
                                        // A binary copy of the default into SetValue avoids unit
                                        // and culture conversion.
                                        coedataitem.SetValueFromBinaryArr(WhichValue.SetValue, coedataitem.GetBinaryArrFromValue(WhichValue.DefaultValue), 0);
                                        // Only objects that already have an init command in the
                                        // startup list get it updated. The others are reset in the
                                        // parameter list only. Errors on single objects are
                                        // ignored, so the rest are still reset.
                                        if (startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && Extra.ParseHexDecStringToInt(c.Index) == coedataitem.Index && coedataitem.SubIndex.HasValue && !string.IsNullOrEmpty(c.SubIndex) && Extra.ParseHexDecStringToInt(c.SubIndex) == coedataitem.SubIndex) != null)
                                        {
                                            var ensureRet = startuplist.EnsureCoEInitCmd(coedataitem);
                                            if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                            {
                                                nChangedCnt++;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            // The save happens once, after all resets.
                            if (nChangedCnt > 0)
                            {
                                TcLogic.SaveStartuplist(false);
                            }
                            // The model follows the reset maximum. A maximum of 1048575 gives a
                            // modulo value of 1048576. Without a readable maximum, verRet stays
                            // null.
                            double? dVttMaxPos = maxPosRangePara?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                            if (dVttMaxPos.HasValue)
                            {
                                modulo.IsModuloOn = false;
                                modulo.ModuloDataStorage = DriveModuloDataStorageMode.Disabled;
                                modulo.ModuloValue = dVttMaxPos.Value + 1;
                                modulo.MaxPosRangeLimit = dVttMaxPos.Value;
                                double? dVttMinPos = minPosRangePara?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                                if (dVttMinPos.HasValue)
                                {
                                    modulo.MinPosRangeLimit = dVttMinPos.Value;
                                }
                                verRet = new VerifyResult() { IsValid = true };
                            }
                        }
                        else
                        {
                            // Non-zero modes are written as whole numbers. The modulo value is
                            // then set by calling this method again with Modulo_Value.
                            string strPropVal = lVal.ToString();
                            isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, strPropVal, TcLogic.CurrentCulture, false, false);
                            if (isSetValueChanged)
                            {
                                modulo.ModuloDataStorage = (DriveModuloDataStorageMode)((int)lVal);
                                var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                                if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {
                                    TcLogic.SaveStartuplist(false);
                                }
                                // The modulo value to apply is the largest resolution the axis
                                // input supports, for example 4294967296 when 2^32 is offered.
                                double dVal = modulo.ModuloValue;
                                if (axisInput != null)
                                {
                                    dVal = axisInput.SupportedDrvPosResos.Keys.Max();
                                }
                                // The storage mode counts as on only when that recursive write
                                // reports success.
                                verRet = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_Value, dVal);
                                if (verRet != null && verRet.IsValid)
                                {
                                    modulo.IsModuloOn = true;
                                }
                            }
                        }
                    }

                }
                else if (propName == DriveManagerParaNames.Modulo_Value)
                {
                    // Modulo_Value is accepted only while a storage mode is active and for values
                    // above 0. It is written as the range limits 0 to value - 1.
                    if (modulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                    {
                        double dVtt = dValInSI;
                        long lVal = (long)dVtt;
                        if (lVal > 0)
                        {
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_MDP742)
                            {
                                // MDP742 limits the maximum to UInt32.MaxValue. 1048576 gives a
                                // maximum of 1048575, while any value above 2^32 uses 0xFFFFFFFF.
                                if (lVal - 1 <= UInt32.MaxValue)
                                {
                                    VerifyResult vRetMax = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_MaxPositionRange, lVal - 1);
                                    VerifyResult vRetMin = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_MinPositionRange, 0);
                                    // ModuloValue is updated only when both limit writes changed
                                    // their objects. An unchanged limit returns null and leaves
                                    // the model as it was.
                                    if (vRetMax != null && vRetMax.IsValid && vRetMin != null && vRetMin.IsValid)
                                    {
                                        modulo.ModuloValue = lVal;
                                        verRet = new VerifyResult() { IsValid = true };
                                    }
                                }
                                else
                                {
                                    // Values above 2^32 are still stored as the model's modulo
                                    // value, even though the drive range is capped.
                                    VerifyResult vRetMax = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_MaxPositionRange, 0xFFFFFFFF);
                                    VerifyResult vRetMin = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_MinPositionRange, 0);
                                    if (vRetMax != null && vRetMax.IsValid && vRetMin != null && vRetMin.IsValid)
                                    {
                                        modulo.ModuloValue = lVal;
                                        verRet = new VerifyResult() { IsValid = true };
                                    }
                                }
                            }
                            else if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                // DS402 uses signed limits. Up to Int32.MaxValue + 1, the range is
                                // 0 to value - 1. Beyond that it is the full range from
                                // -2147483648 to 0x7FFFFFFF.
                                if (lVal - 1 <= Int32.MaxValue)
                                {
                                    VerifyResult vRetMax = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_MaxPositionRange, lVal - 1);
                                    VerifyResult vRetMin = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_MinPositionRange, 0);
                                    if (vRetMax != null && vRetMax.IsValid && vRetMin != null && vRetMin.IsValid)
                                    {
                                        modulo.ModuloValue = lVal;
                                        verRet = new VerifyResult() { IsValid = true };
                                    }
                                }
                                else
                                {
                                    // The fallback covers the whole signed 32-bit range.
                                    VerifyResult vRetMax = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_MaxPositionRange, 0x7FFFFFFF);
                                    VerifyResult vRetMin = TrySetDriveManagerParameter(drvTree, _parameters, modulo, DriveManagerParaNames.Modulo_MinPositionRange, -2147483648);
                                    if (vRetMax != null && vRetMax.IsValid && vRetMin != null && vRetMin.IsValid)
                                    {
                                        modulo.ModuloValue = lVal;
                                        verRet = new VerifyResult() { IsValid = true };
                                    }
                                }
                            }
                        }
                    }
                }
                else if (propName == DriveManagerParaNames.Modulo_MaxPositionRange || propName == DriveManagerParaNames.Modulo_MinPositionRange)
                {
                    // Limits are truncated to whole numbers and written as integer strings.
                    long lVal = (long)dValInSI;
                    CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                    if (coeItem != null && !coeItem.IsReadOnly)
                    {
                        isSetValueChanged = coeItem.SetDisplayValue(WhichValue.SetValue, lVal.ToString(), TcLogic.CurrentCulture, false, false);
                        if (isSetValueChanged)
                        {
                            // The model stores the truncated value, so it matches what the drive
                            // object holds.
                            modulo.SetObjectParameter(propName, lVal);
                            var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                            if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                TcLogic.SaveStartuplist(false);
                            }
                            verRet = new VerifyResult() { IsValid = true };
                        }
                    }
                }
            }
            return verRet;
        }
        /// <summary>
        /// Writes every parameter of a filter block into the drive objects for that filter's id.
        /// The startup list is saved only when all writes succeeded and at least one init command
        /// changed. Failing writes are collected into one invalid VerifyResult, with one message
        /// line each, and the loop carries on after a failure. A null parameter list returns null.
        /// </summary>
        public VerifyResult TrySetFilterParameter(IDriveTree drvTree, ControllerFilter filter, List<ParaData> _parameters)
        {
            VerifyResult verRet = null;
            if (_parameters != null)
            {
                int nCommandCnt = 0;
                TcLogic.CanRefreshCRC();
                // Each parameter definition is resolved by its property name plus the filter id.
                for (int i = 0; i < filter.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = filter.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        // Missing or read-only objects are skipped without an error entry.
                        CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id.ToString(), 0);
                        if (coeItem != null && !coeItem.IsReadOnly)
                        {
                            if (propName == DriveManagerParaNames.Filter_Type_n)
                            {
                                // The type codes match those in TrySetDriveManagerParameter. Any
                                // type not listed, including NoFilter, writes 0.
                                int iFilterType = 0;
                                if (filter.FilterType == ControllerFilterType.LowPass1stOrder)
                                {
                                    iFilterType = 1;
                                }
                                else if (filter.FilterType == ControllerFilterType.PhaseCorrection1stOrder)
                                {
                                    iFilterType = 2;
                                }
                                else if (filter.FilterType == ControllerFilterType.LowPass2ndOrder)
                                {
                                    iFilterType = 3;
                                }
                                else if (filter.FilterType == ControllerFilterType.PhaseCorrection2ndOrder)
                                {
                                    iFilterType = 4;
                                }
                                else if (filter.FilterType == ControllerFilterType.Notch)
                                {
                                    iFilterType = 5;
                                }
                                string strNewPropVal = (iFilterType).ToString(TcLogic.CurrentCulture);
                                try
                                {
                                    if (coeItem.SetDisplayValue(WhichValue.SetValue, strNewPropVal, TcLogic.CurrentCulture, false, true))
                                    {
                                        var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                                        if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            nCommandCnt++;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The first failure creates the result, and later failures
                                    // append their messages to it.
                                    if (verRet == null)
                                    {
                                        verRet = new VerifyResult();
                                    }
                                    verRet.IsValid = false;
                                    verRet.ErrMessage += (ex.Message + "\r\n");
                                }

                            }
                            else
                            {
                                // Other filter values are taken from the block by parameter number
                                // and written in the current culture.
                                double dVal = filter.GetParameter((uint)i);
                                string strNewPropVal = dVal.ToString(TcLogic.CurrentCulture);
                                try
                                {
                                    if (coeItem.SetDisplayValue(WhichValue.SetValue, strNewPropVal, TcLogic.CurrentCulture, false, true))
                                    {
                                        var ensureRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                                        if (ensureRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ensureRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            nCommandCnt++;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (verRet == null)
                                    {
                                        verRet = new VerifyResult();
                                    }
                                    verRet.IsValid = false;
                                    verRet.ErrMessage += (ex.Message + "\r\n");
                                }
                            }
                        }
                    }
                }
                // Any error blocks the save, even if other writes created init commands.
                if (verRet == null && nCommandCnt > 0)
                {
                    TcLogic.SaveStartuplist(false);
                }
            }
            return verRet;
        }

        /// <summary>
        /// Convenience overload that uses the offline parameter list from TcLogic.
        /// </summary>
        public async Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, IParameterBlock iparablock, string propName, WhichValue whichValue)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            return await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue);
        }
        /// <summary>
        /// Reads one drive object and copies it into the model block. Returns true when the model
        /// changed. Most comparisons call Extra.HasMinimalDifference with 5, or with 3 for the
        /// speed, and a value it reports as differing only minimally is not written back.
        /// </summary>
        public async Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName, WhichValue whichValue)
        {
            bool ret = false;
            if (iparablock is DMInverterTypeDevice)
            {
                DMInverterTypeDevice inverterDevice = (DMInverterTypeDevice)iparablock;
                if (iparablock.HasParameter(propName))
                {
                    CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                    if (coeItem != null)
                    {
                        double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeItem, whichValue, TcLogic.CurrentCulture, false);
                        if (dVal.HasValue)
                        {
                            // Only a difference that Extra.HasMinimalDifference does not report as
                            // minimal updates the device block.
                            if (!Extra.HasMinimalDifference(inverterDevice.GetParameter(propName), dVal.Value, 5))
                            {
                                inverterDevice.SetParameter(propName, dVal.Value);
                                ret = true;
                            }
                        }
                    }
                }

            }
            // This is a separate if again, so non-load blocks go on to the filter and modulo tests
            // below.
            if (iparablock is InverterChannelTypeBlockLoad)
            {
                InverterChannelTypeBlockLoad load = (InverterChannelTypeBlockLoad)iparablock;
                if (load.Parent is DMInverterChannelTypeBlock)
                {
                    DMInverterChannelTypeBlock parentBlock = (DMInverterChannelTypeBlock)load.Parent;
                    SynchronAcMotorModel motorModel = parentBlock.Motor != null && parentBlock.Motor.DatabaseType != null ? parentBlock.Motor.SynchronAcMotorDatabase : null;
                    if (iparablock.HasParameter(propName))
                    {
                        CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                        if (coeItem != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeItem, whichValue, TcLogic.CurrentCulture, false);
                            if (dVal.HasValue)
                            {
                                // Only load inertia, maximum torque, maximum speed and the gear
                                // ratios are read back for a load.
                                if (propName == DriveManagerParaNames.LoadInertiaMass)
                                {
                                    if (!Extra.HasMinimalDifference(load.LoadInertiaMass, dVal.Value, 5))
                                    {
                                        // The inertia is stored rounded to 5 decimals.
                                        load.LoadInertiaMass = Math.Round(dVal.Value, 5);
                                        ret = true;
                                    }
                                }
                                else if (propName == DriveManagerParaNames.MaxApplicationTorqueForce)
                                {
                                    // The drive value is converted back to a torque by
                                    // CalculateAppMaxTorqueInNm before comparing. A null
                                    // conversion leaves the model unchanged.
                                    double? dTorqueInNm = CalculateAppMaxTorqueInNm(drvTree, _parameters, dVal.Value);
                                    if (dTorqueInNm.HasValue && !Extra.HasMinimalDifference(load.MaxApplicationTorqueForce, dTorqueInNm.Value, 5))
                                    {
                                        load.MaxApplicationTorqueForce = (dTorqueInNm.Value);
                                        ret = true;
                                    }
                                }
                                else if (propName == DriveManagerParaNames.MaxApplicationSpeed)
                                {
                                    double dVelocityInSI = dVal.Value;//m/s
                                    if (load.IsMotorRotary)
                                    {
                                        // Rotary speeds arrive in rpm and are converted to SI,
                                        // rounded to 5 decimals. 1000 rpm gives 104.71976 rad/s.
                                        dVelocityInSI = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertToSI(dVal.Value), 5);
                                    }
                                    if (!Extra.HasMinimalDifference(load.MaxApplicationSpeed, dVelocityInSI, 3))
                                    {
                                        load.MaxApplicationSpeed = (dVelocityInSI);
                                        ret = true;
                                    }
                                }
                                else if (propName == DriveManagerParaNames.GearRatioLoadSide || propName == DriveManagerParaNames.GearRatioMotorSide)
                                {
                                    // The gear ratio is read back only when modulo storage is in
                                    // use.
                                    double? dModuloVal = null;
                                    CoEDataItem coeParamModuloItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_DataStorage, 0);
                                    if (coeParamModuloItem != null)
                                    {
                                        dModuloVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeParamModuloItem, whichValue, TcLogic.CurrentCulture, false);
                                    }
                                    // Gear ratios are taken only while the modulo storage value is
                                    // above 0, and they are stored as truncated integers.
                                    if (dModuloVal.HasValue && (int)dModuloVal.Value > 0)
                                    {
                                        int nVal = (int)dVal.Value;
                                        load.SetIntParameter(propName, nVal);
                                        ret = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (iparablock is ControllerFilter)
            {
                // Filter objects are addressed by property name plus filter id, as in the write
                // path.
                ControllerFilter filter = (object)iparablock as ControllerFilter;
                if (iparablock.HasParameter(propName))
                {
                    // The filter type is only changed when the type object itself is read.
                    CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id.ToString(), 0);
                    // A missing object or an unreadable value leaves the filter unchanged and the
                    // result false.
                    if (coeItem != null)
                    {
                        double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeItem, whichValue, TcLogic.CurrentCulture, false);
                        if (dVal.HasValue)
                        {
                            if (propName == DriveManagerParaNames.Filter_Type_n)
                            {
                                ControllerFilterType enumFilterType = ControllerFilterType.NoFilter;
                                // Drive codes 1 to 5 map back to the filter types. 0 or any other
                                // code gives NoFilter.
                                if ((int)dVal.Value == 1)
                                {
                                    enumFilterType = ControllerFilterType.LowPass1stOrder;
                                }
                                if ((int)dVal.Value == 2)
                                {
                                    enumFilterType = ControllerFilterType.PhaseCorrection1stOrder;
                                }
                                if ((int)dVal.Value == 3)
                                {
                                    enumFilterType = ControllerFilterType.LowPass2ndOrder;
                                }
                                if ((int)dVal.Value == 4)
                                {
                                    enumFilterType = ControllerFilterType.PhaseCorrection2ndOrder;
                                }
                                if ((int)dVal.Value == 5)
                                {
                                    enumFilterType = ControllerFilterType.Notch;
                                }
                                // The result is true only when the mapped type differs from the
                                // block's type.
                                if (filter.FilterType != enumFilterType)
                                {
                                    filter.FilterType = enumFilterType;
                                    ret = true;
                                }
                            }
                            else
                            {
                                if (!Extra.HasMinimalDifference(filter.GetParameter(propName), dVal.Value, 5))
                                {
                                    filter.SetParameter(propName, dVal.Value);
                                    ret = true;
                                }
                            }
                        }
                    }
                }

            }
            else if (iparablock is DriveModuloType)
            {
                // Modulo parameters are copied without a difference check, so any readable value
                // counts as a change.
                DriveModuloType modulo = (DriveModuloType)iparablock;
                if (iparablock.HasParameter(propName))
                {
                    CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                    if (coeItem != null)
                    {
                        double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeItem, whichValue, TcLogic.CurrentCulture, false);
                        if (dVal.HasValue)
                        {
                            // Range limits keep their double value. Other modulo objects, such as
                            // the storage mode, are truncated to int.
                            if (propName == DriveManagerParaNames.Modulo_MinPositionRange || propName == DriveManagerParaNames.Modulo_MaxPositionRange)
                            {
                                modulo.SetObjectParameter(propName, dVal.Value);
                            }
                            else
                            {
                                int nVal = (int)dVal.Value;
                                modulo.SetObjectParameter(propName, nVal);
                            }
                            // Any readable value sets the result to true, even if it equals the
                            // model.
                            ret = true;
                        }
                    }
                    else if (propName == DriveManagerParaNames.Modulo_IsOn)
                    {
                        // When no object is mapped for IsOn, it is derived from the storage mode,
                        // which is read first. Any non-zero mode means on.
                        if (await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_DataStorage, whichValue))
                        {
                            modulo.IsModuloOn = (uint)((int)modulo.ModuloDataStorage) != 0;
                            ret = true;
                        }
                    }
                    else if (propName == DriveManagerParaNames.Modulo_Value)
                    {
                        // The modulo value is derived from both limits, read in turn. The minimum
                        // is read only when the maximum read returned a value, and the result is
                        // computed only when both did.
                        bool eligeblems = await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_MaxPositionRange, whichValue);
                        if (eligeblems)
                        {
                            eligeblems = await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_MinPositionRange, whichValue);
                        }
                        if (eligeblems)
                        {
                            // The range is inclusive: limits 0 and 1048575 give 1048576.
                            modulo.ModuloValue = modulo.MaxPosRangeLimit - modulo.MinPosRangeLimit + 1;
                            ret = true;
                        }
                    }
                }

            }
            return ret;
        }
        /// <summary>
        /// Convenience overload that uses the offline parameter list from TcLogic.
        /// </summary>
        public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, IParameterBlock iparablock, WhichValue whichValue)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            return await UpdateModelWithPara(drvTree, _parameters, iparablock, whichValue);
        }
        /// <summary>
        /// Refreshes a whole model block from the drive. Each parameter definition of a device,
        /// load or filter block is resolved to its object and read with whichValue, and changed
        /// values are written into the block. A null or empty parameter list returns false without
        /// reading.
        /// </summary>
        public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, WhichValue whichValue)
        {
            // Without parameters there is nothing to resolve, so the model stays as it is.
            if (_parameters == null || _parameters.Count == 0)
            {
                return false;
            }
            bool ret = false;
            int nSucceedCount = 0;
            // Device parameters are compared with Extra.HasMinimalDifference and updated one by
            // one.
            if (iparablock is DMInverterTypeDevice)
            {
                DMInverterTypeDevice inverterDevice = (DMInverterTypeDevice)iparablock;
                for (int i = 0; i < inverterDevice.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = inverterDevice.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        CoEDataItem coeItem;
                        coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                        if (coeItem != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeItem, whichValue, TcLogic.CurrentCulture, false);
                            if (dVal.HasValue)
                            {
                                // The comparison uses 5, as in the single-parameter variant.
                                if (!Extra.HasMinimalDifference(inverterDevice.GetParameter(paradef.propertyName), dVal.Value, 5))
                                {
                                    inverterDevice.SetParameter(paradef.propertyName, dVal.Value);
                                    nSucceedCount++;
                                }
                            }
                        }
                    }
                }

            }
            // This is a separate if, so a block that is not a load goes on to the filter test.
            if (iparablock is InverterChannelTypeBlockLoad)
            {
                InverterChannelTypeBlockLoad load = (InverterChannelTypeBlockLoad)iparablock;
                if (load.Parent is DMInverterChannelTypeBlock)
                {
                    DMInverterChannelTypeBlock parentBlock = (DMInverterChannelTypeBlock)load.Parent;
                    SynchronAcMotorModel motorModel = parentBlock.Motor != null && parentBlock.Motor.DatabaseType != null ? parentBlock.Motor.SynchronAcMotorDatabase : null;
                    // The load loop covers every definition, but only the three names below are
                    // handled. Other names are read and ignored.
                    for (int i = 0; i < load.NrOfParameters; i++)
                    {
                        ParameterDefinition paradef = load.GetParameterDefinition((uint)i);
                        if (paradef != null)
                        {
                            string propName = paradef.propertyName;
                            CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName, 0);
                            if (coeItem != null)
                            {
                                double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeItem, whichValue, TcLogic.CurrentCulture, false);
                                if (dVal.HasValue)
                                {
                                    // Same conversions and rounding as
                                    // TryUpdateDMParaWithDrivePara: inertia to 5 decimals, torque
                                    // through CalculateAppMaxTorqueInNm, and rotary speed from rpm
                                    // to SI.
                                    if (propName == DriveManagerParaNames.LoadInertiaMass)
                                    {
                                        if (!Extra.HasMinimalDifference(load.LoadInertiaMass, dVal.Value, 5))
                                        {
                                            load.LoadInertiaMass = Math.Round(dVal.Value, 5);
                                            nSucceedCount++;
                                        }
                                    }
                                    else if (propName == DriveManagerParaNames.MaxApplicationTorqueForce)
                                    {
                                        double? dTorqueInNm = CalculateAppMaxTorqueInNm(drvTree, _parameters, dVal.Value);
                                        if (dTorqueInNm.HasValue && !Extra.HasMinimalDifference(load.MaxApplicationTorqueForce, dTorqueInNm.Value, 5))
                                        {
                                            load.MaxApplicationTorqueForce = (dTorqueInNm.Value);
                                            nSucceedCount++;
                                        }
                                    }
                                    else if (propName == DriveManagerParaNames.MaxApplicationSpeed)
                                    {
                                        double dVelocityInSI = dVal.Value;//m/s
                                        if (load.IsMotorRotary)
                                        {
                                            // Worked case: 3000 rpm read from the drive becomes
                                            // 314.15927 rad/s.
                                            dVelocityInSI = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertToSI(dVal.Value), 5);
                                        }
                                        if (!Extra.HasMinimalDifference(load.MaxApplicationSpeed, dVelocityInSI, 3))
                                        {
                                            load.MaxApplicationSpeed = (dVelocityInSI);
                                            nSucceedCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // For a load block the result is true when at least one value changed.
                    ret = nSucceedCount > 0;
                }
            }
            else if (iparablock is ControllerFilter)
            {
                // The filter block's own parameter count drives the loop.
                ControllerFilter filter = (object)iparablock as ControllerFilter;
                for (int i = 0; i < filter.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = filter.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        // Each filter object is found by property name plus filter id, as in the
                        // write path.
                        CoEDataItem coeItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id.ToString(), 0);
                        if (coeItem != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeItem, whichValue, TcLogic.CurrentCulture, false);
                            if (dVal.HasValue)
                            {
                                // Drive codes 1 to 5 map back to filter types here too, and other
                                // codes give NoFilter.
                                if (propName == DriveManagerParaNames.Filter_Type_n)
                                {
                                    ControllerFilterType enumFilterType = ControllerFilterType.NoFilter;
                                    if ((int)dVal.Value == 1)
                                    {
                                        enumFilterType = ControllerFilterType.LowPass1stOrder;
                                    }
                                    if ((int)dVal.Value == 2)
                                    {
                                        enumFilterType = ControllerFilterType.PhaseCorrection1stOrder;
                                    }
                                    if ((int)dVal.Value == 3)
                                    {
                                        enumFilterType = ControllerFilterType.LowPass2ndOrder;
                                    }
                                    if ((int)dVal.Value == 4)
                                    {
                                        enumFilterType = ControllerFilterType.PhaseCorrection2ndOrder;
                                    }
                                    if ((int)dVal.Value == 5)
                                    {
                                        enumFilterType = ControllerFilterType.Notch;
                                    }
                                    if (filter.FilterType != enumFilterType)
                                    {
                                        filter.FilterType = enumFilterType;
                                        nSucceedCount++;
                                    }
                                }
                                else
                                {
                                    if (!Extra.HasMinimalDifference(filter.GetParameter(paradef.propertyName), dVal.Value, 5))
                                    {
                                        filter.SetParameter(paradef.propertyName, dVal.Value);
                                        nSucceedCount++;
                                    }
                                }
                            }
                        }
                    }
                }
                ret = nSucceedCount == filter.NrOfParameters;
            }
            return ret;
        }
        /// <summary>
        /// This helper always reports the axis builder as supported.
        /// </summary>
        public bool IsAxisBuilderVisibleSupported
        {
            get
            {
                return true;
            }
        }
    }
}
