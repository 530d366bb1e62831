/*
 * Maps a drive parameter name and a channel number to a CoE object address for one stepper
 * terminal family, returned as a Tuple whose Item1 is the object index and Item2 the subindex.
 * GetIndexSubIndex walks a single if/else chain in order, so the first matching name or prefix
 * wins. Most per-channel entries are first computed in a default layout, built from a base index
 * plus ELNewStepper_ModuleChnIndexOffset_MDP742 times nChn. When the protocol is CoE_DS402, that
 * index is replaced by one built from ELNewStepper_ModuleChnIndexOffset_DS402, often a standard
 * CiA 402 object with subindex 0. Names with a numeric suffix read one digit after their prefix
 * and shift the subindex or index by it, and any name left unmapped yields null.
 */
using System;
using System.CodeDom.Compiler;
using TwinCAT.Ads;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public partial class ELNewStepperDriveHelper : EL7TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// The result depends only on protocalType, propName and nChn, with no shared state, so
        /// calls can run in any order. A non-null result is a newly created (index, subindex) pair,
        /// and null means the name has no address for this device. nChn is multiplied by a
        /// per-channel offset with no range check, so the caller decides which channel numbers are
        /// valid.
        /// </summary>
        public static Tuple<int, int> GetIndexSubIndex(IDriveTree drvTree, EcProtocolType protocalType, string propName, int nChn)
        {
            // The Unknown protocol is rejected before any name is compared, so even the fixed
            // identity entries below return null in that case.
            if (protocalType == EcProtocolType.Unknown)
                return null;
            // These hold the working pair for the per-channel branches. The zeros never reach a
            // caller, because every branch that returns assigns both values first.
            int mdpIndex = 0x0, mdpSI = 0;

            // The identity entries use standard CoE communication objects: 0x1009 hardware
            // version, 0x100A software version, and 0x1018 identity with subindex 2 for the
            // product code and 4 for the serial number. They ignore nChn and the protocol type, so
            // every channel of a device reports the same address.
            if (propName == DriveManagerParaNames.HardwareVersion)
            {
                //设备硬件版本
                return new Tuple<int, int>(0x1009, 0x00);
            }
            else if (propName == DriveManagerParaNames.FirmwareVersion)
            {
                //设备固件版本
                return new Tuple<int, int>(0x100A, 0x00);
            }
            else if (propName == DriveManagerParaNames.ProductCode)
            {
                //产品代码
                return new Tuple<int, int>(0x1018, 0x02);
            }
            else if (propName == DriveManagerParaNames.SerialNr)
            {
                //序列号
                return new Tuple<int, int>(0x1018, 0x04);
            }
            else if (propName == DriveManagerParaNames.BIC)
            {
                 // This entry is also independent of channel and protocol, so the same fixed pair
                 // comes back for either layout.
                 return new Tuple<int, int>(0x10E2, 0x01);
            }
            else if (propName == DriveManagerParaNames.PowerSupply_DcLinkVoltage_Online)
            {
                //独立供电模块直流电压
                mdpIndex = 0xF900;
                // Device-level values in object 0xF900 take no channel offset and have no DS402
                // alternative, so both protocols read the same entry.
                mdpSI = 0x12;
                // AxisModule_DcLinkVoltage_Online below builds exactly this pair too, so the two
                // names read one device value.
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.AmplifierTemperature)
            {
                //设备内部温度
                mdpIndex = 0xF900;
                // The internal temperature sits in the same 0xF900 object, one subindex below the
                // DC-link voltage, and is channel-independent as well.
                mdpSI = 0x11;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }

            else if (propName == DriveManagerParaNames.DriveStatus)
            {
                //驱动器状态
                mdpIndex = 0x6010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // This is the pattern most branches follow. The default-layout index is computed
                // first, then both index and subindex are overwritten when the protocol is
                // CoE_DS402. Example with nChn = 1: the default gives 0x6010 plus one MDP742
                // offset with subindex 1. Under DS402 it becomes 0x6041 plus one DS402 offset with
                // subindex 0.
                mdpSI = 0x01;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x6041 is the CiA 402 statusword. The CiA 402 objects used in this method
                    // are mostly single entries, so their subindex is 0.
                    mdpIndex = 0x6041 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                // Any protocol other than Unknown and CoE_DS402 keeps the default-layout pair
                // computed above.
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.AxisModule_DcLinkVoltage_Online)
            {
                //PowerSupply
                mdpIndex = 0xF900;
                // This is the same 0xF900 subindex 0x12 that PowerSupply_DcLinkVoltage_Online
                // returns, with no channel offset.
                mdpSI = 0x12;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.MaxAllowedMainVoltage)
            {
                //最大允许电压
                mdpIndex = 0xF800;
                // The voltage limits in object 0xF800 are channel-independent.
                // MaxAllowedMainVoltage, MinDcLinkVoltage and MaxDcLinkVoltage occupy consecutive
                // subindices 0x10, 0x11 and 0x12.
                mdpSI = 0x10;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.MinDcLinkVoltage)
            {
                //最小DcLink电压
                mdpIndex = 0xF800;
                mdpSI = 0x11;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.MaxDcLinkVoltage)
            {
                //最大DcLink电压
                mdpIndex = 0xF800;
                mdpSI = 0x12;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.AxisMain_InvertFeedback1)
            {
                //反馈1反向
            }
            else if (propName == DriveManagerParaNames.ConfiguredChannelRatedCurrent)
            {
                //通道的额定电流
                mdpIndex = 0x8011 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // The configured rated current is subindex 0x34 of the per-channel 0x8011 object.
                mdpSI = 0x34;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x6075 is the CiA 402 motor rated current. MotorRatedCurrent below also
                    // resolves to 0x6075:00 under DS402, so the two names share one address only
                    // in that protocol.
                    mdpIndex = 0x6075 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.ConfiguredChannelPeakCurrent)
            {
                //通道的瞬时电流
            }
            else if(propName == DriveManagerParaNames.AxisMain_ForceMotorBrake)
            {
                //强制松闸
                mdpIndex = 0x8012 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // The DS402 override in this branch changes only the index.
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2004 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                // The subindex is assigned after the protocol check, so 0x01 applies to both
                // layouts.
                mdpSI = 0x01;
                return new Tuple<int, int>(mdpIndex, mdpSI);

            }
            else if (propName == DriveManagerParaNames.Controller_OperationMode)
            {
                //模式控制
                mdpIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // By default the operation mode is subindex 3 of the per-channel 0x7010 object.
                mdpSI = 0x03;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x6060 is the CiA 402 modes-of-operation object.
                    mdpIndex = 0x6060 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.CurrentControl_Kp)
            {
                //电流环Kp
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // In the DS402 layout, control-loop parameters sit in object 0x2002 plus the
                // channel offset, and that object keeps the default subindex. Only the index is
                // replaced, so CurrentControl_Kp yields subindex 0x13 in both layouts.
                mdpSI = 0x13;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.CurrentControl_Tn)
            {
                //电流环Tn
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Tn is one subindex below Kp in the same object. TorqueControl_Tn further down
                // builds the identical pair.
                mdpSI = 0x12;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.MaxApplicationTorqueForce)
            {
                //运行最大扭矩
                mdpIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // TorqueControl_TMax further down returns this same 0x7010:0x0B pair.
                mdpSI = 0x0B;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x6072 is the CiA 402 max torque object.
                    mdpIndex = 0x6072 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.MaxApplicationSpeed)
            {
                //运行最大速度
                mdpIndex = 0x8011 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // The application speed limit is subindex 0x1B of 0x8011 by default.
                mdpSI = 0x1B;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x6080 is the CiA 402 max motor speed object.
                    mdpIndex = 0x6080 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if(propName == DriveManagerParaNames.CommutationOffs)
            {
                //驱动器偏移
            }
            else if (propName == DriveManagerParaNames.MotorRatedTorque)
            {

            }
            else if (propName == DriveManagerParaNames.MotorPeakCurrent)
            {

            }
            else if (propName == DriveManagerParaNames.MotorRatedCurrent)
            {
                //电机额定电流
                mdpIndex = 0x8011 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // In the default layout the motor rated current is subindex 0x12 of 0x8011, which
                // is distinct from the channel rated current at 0x34. Under DS402 both names
                // resolve to 0x6075:00.
                mdpSI = 0x12;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x6075 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.MotorTorqueConstant)
            {
                //电机扭矩常量
                mdpIndex = 0x8011 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // The torque constant keeps subindex 0x16 under DS402, where only the index moves
                // to 0x2003 plus the channel offset.
                mdpSI = 0x16;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2003 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.PositionControl_Kv)
            {
                //位置环增益
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // The position-loop gain is subindex 0x17 of the shared control-parameter object,
                // and the same index-only DS402 swap applies.
                mdpSI = 0x17;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.PositionControl_T)
            {
                //位置环积分时间常数
            }
            else if (propName == DriveManagerParaNames.PositionControl_PSet)
            {
                //位置设置值
                mdpIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // By default the target position is subindex 5 of 0x7010.
                mdpSI = 0x05;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x607A is the CiA 402 target position object.
                    mdpIndex = 0x607A + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.PositionControl_IPOL_Type)
            {
                //插补模式下，对PID的各项补偿
            }
            else if (propName == DriveManagerParaNames.PositionControl_Accel_FeedForward_K)
            {
                // The acceleration feed-forward gain and its time constant use adjacent subindices
                // 0x6D and 0x6E of one object.
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x6D;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // As with the other control parameters, DS402 replaces only the index and
                    // keeps subindex 0x6D.
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.PositionControl_Accel_FeedForward_T)
            {
                // This is the time-constant partner of the previous branch, one subindex higher at
                // 0x6E.
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x6E;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }

            else if (propName == DriveManagerParaNames.PositionControl_Torque_FeedForward)
            {
            }
            else if (propName == DriveManagerParaNames.PositionControl_Velo_FeedForward_K)
            {
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // The velocity feed-forward gain is subindex 0x57. The neighbouring feed-forward
                // names have empty branches and end in null.
                mdpSI = 0x57;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.PositionControl_Velo_FeedForward_T)
            {
            }
            else if (propName == DriveManagerParaNames.PositionControl_Velo_FeedForward)
            {
            }
            else if (propName == DriveManagerParaNames.PositionControl_FollowingDistance)
            {
                //跟随误差
                mdpIndex = 0x6010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // The following error is subindex 6 of 0x6010 by default.
                mdpSI = 0x06;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x60F4 is the CiA 402 following error actual value.
                    mdpIndex = 0x60F4 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.PosActFb1)
            {
                //反馈1实际值
            }
            else if (propName == DriveManagerParaNames.PositionControl_EffPosCmd)
            {
                //输出给速度环的当前目标值
            }
            else if (propName == DriveManagerParaNames.InterpolatedVeloDemmandValue)
            {
                //插补目标速度值
            }
            else if (propName == DriveManagerParaNames.InterpolatedTorqueDemmandValue)
            {
                //输出到扭矩环的前馈值
            }
            else if (propName == DriveManagerParaNames.VelocityControl_Kp)
            {
                //速度环控制 P增益
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Velocity-loop Kp is subindex 0x15, and Tn below is 0x14, one slot under it. Both
                // follow the same index-only DS402 override as the current loop.
                mdpSI = 0x15;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.VelocityControl_Tn)
            {
                //速度环控制 Tn
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x14;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.VelocityControl_VeloFeedback)
            {
                //速度反馈值
                mdpIndex = 0x6010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // The actual velocity is subindex 7 of 0x6010 by default.
                mdpSI = 0x07;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x606C is the CiA 402 velocity actual value.
                    mdpIndex = 0x606C + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.VelocityControl_VeloDemmandValue)
            {
                //输入到前馈输入值
            }
            else if (propName == DriveManagerParaNames.VelocityControl_EffVeloCmdValue)
            {
                //运动核心提供的速度设定值
            }
            else if (propName == DriveManagerParaNames.VelocityControl_VeloError)
            {
            }
            else if (propName == DriveManagerParaNames.VelocityControl_Vmax)
            {
                // Vmax is subindex 0x31, and the standstill velocity below is 0x33. Under DS402
                // only the index changes for both.
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x31;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.VelocityControl_VeloStandStill)
            {
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x33;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.VelocityControl_VeloStandStillTime)
            {
            }

            else if (propName == DriveManagerParaNames.VelocityControl_ObserverDamping)
            {
            }
            else if (propName == DriveManagerParaNames.VelocityControl_ObserverBandwidth)
            {
                // The observer bandwidth lives in the 0x8000 object by default and in the 0x2010
                // object under DS402, with subindex 0x14 in both.
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x14;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2010 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.Modulo_MinPositionRange)
            {
                // The modulo range limits are subindices 0x1B and 0x1C of 0x8000 by default.
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x1B;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // Under DS402 the limits map to the two subindices of 0x607B, the CiA 402
                    // position range limit: 1 for the minimum and 2 for the maximum.
                    mdpIndex = 0x607B + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x01;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }

            else if (propName == DriveManagerParaNames.Modulo_MaxPositionRange)
            {
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x1C;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x607B + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x02;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.GearRatioMotorSide)
            {
                // The motor-side gear ratio is subindex 0x19 of 0x8000 by default.
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x19;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x6091 is the CiA 402 gear ratio object. Subindex 1 is the motor side, and
                    // the load-side branch below uses 2.
                    mdpIndex = 0x6091 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x01;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == "AxisMain_DrvGearRatioFb1_Rm")
            {
                // This literal name is matched exactly and case-sensitively, and it returns the
                // same pair as GearRatioMotorSide.
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x19;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x6091 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x01;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);

            }
            else if (propName == DriveManagerParaNames.GearRatioLoadSide)
            {
                // The load-side gear ratio is one subindex above the motor side in the default
                // layout.
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x1A;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x6091 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x02;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == "AxisMain_DrvGearRatioFb1_Rg")
            {
                // This literal name returns the pair that GearRatioLoadSide builds.
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x1A;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x6091 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x02;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.Modulo_DataStorage)
            {
            }
            else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_MemorySource_n))
            {

            }
            else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_NewValue_n))
            {
                // This code is reached only after a StartsWith call on propName succeeded, so
                // propName is not null here.
                int nPositionOffsetSubIndex = 0;
                // The single character right after the prefix is read as the offset number.
                int nPosOffPreLen = DriveManagerParaNames.PositionOffset_NewValue_n.Length;
                if(nPosOffPreLen < propName.Length)
                {
                    // If that character is not a digit, int.TryParse sets the output to 0. A name
                    // with no character after the prefix skips this call and also keeps 0.
                    int.TryParse(propName[nPosOffPreLen].ToString(), out nPositionOffsetSubIndex);
                }
                
                // Only offset 0 has an address. Any other digit skips this block, and the method
                // ends by returning null.
                if (nPositionOffsetSubIndex == 0)
                {
                    // Offset 0 shares object 0x8000 in the vendor layout and 0x2010 under DS402,
                    // with subindex 0x17 in both.
                    mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                    mdpSI = 0x17;
                    if (protocalType == EcProtocolType.CoE_DS402)
                    {
                        mdpIndex = 0x2010 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    }
                    return new Tuple<int, int>(mdpIndex, mdpSI);
                }
            }
            else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_Enc_MemoryCommand_n))
            {
            }
            else if (propName.StartsWith(DriveManagerParaNames.PositionOffset_Enc_NewValue_n))
            {
            }
            else if (propName == DriveManagerParaNames.VelocityControl_ObserverCorrectionFactorTorqueToAccel)
            {
            }
            else if (propName == DriveManagerParaNames.VelocityControl_ObserverMode)
            {
            }
            else if (propName == DriveManagerParaNames.VelocitySet)
            {
                // The velocity setpoint is subindex 6 of 0x7010 by default.
                mdpIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x06;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x60FF is the CiA 402 target velocity.
                    mdpIndex = 0x60FF + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.VelocitySetAdd)
            {
            }
            else if (propName == DriveManagerParaNames.Acceleration)
            {
            }
            else if (propName == DriveManagerParaNames.Deceleration)
            {
            }
            else if (propName == DriveManagerParaNames.TorqueControl_Kp)
            {
                // This resolves to the same pair as CurrentControl_Kp, in both layouts.
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x13;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_Tn)
            {
                // This resolves to the same pair as CurrentControl_Tn, in both layouts.
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x12;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TAct)
            {
                // The actual torque is subindex 8 of 0x6010 by default.
                mdpIndex = 0x6010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x08;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x6077 is the CiA 402 torque actual value.
                    mdpIndex = 0x6077 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TMaxPlus)
            {
                // The positive torque limit is subindex 0x10 and the negative limit below is 0x11,
                // both of 0x7010.
                mdpIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x10;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x60E0 and 0x60E1 are the CiA 402 positive and negative torque limits.
                    mdpIndex = 0x60E0 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TMaxMinus)
            {
                mdpIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x11;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x60E1 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TMax)
            {
                // This is the same pair that MaxApplicationTorqueForce builds, including 0x6072:00
                // under DS402.
                mdpIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x0B;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x6072 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.TorqueControl_TorqueDemmandValue)
            {
            }
            else if (propName == DriveManagerParaNames.TorqueSetAdd)
            {
            }
            else if (propName == DriveManagerParaNames.TorqueSet)
            {
                // The torque setpoint is subindex 9 of 0x7010 by default.
                mdpIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x09;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x6071 is the CiA 402 target torque.
                    mdpIndex = 0x6071 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.CurrentControl_EffCurrent)
            {
            }
            else if (propName == DriveManagerParaNames.CurrentControl_ActualTorqueGeneratingCurrent)
            {
            }
            else if (propName == DriveManagerParaNames.TorqueControl_LimitedTorqueDemandValue)
            {
                // The limited torque demand is subindex 0x72 of the control-parameter object, and
                // DS402 again swaps only the index.
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x72;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.TorqueControll_FilteredTorqueDemandValue)
            {
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_Type_n))
            {
                // Filter parameters are grouped in blocks of five subindices per filter number n.
                // Low-pass frequency sits at 0x10, low-pass damping at 0x11, high-pass frequency
                // at 0x12, high-pass damping at 0x13 and type at 0x14, each shifted by 5 × n.
                int nSubIndex = 0;
                int length = DriveManagerParaNames.Filter_Type_n.Length;
                if (length < propName.Length)
                {
                    // Only one character is read, so a name ending in "12" resolves as filter 1. A
                    // non-digit character or a missing suffix gives filter 0.
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                mdpIndex = 0x8013 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Example: the prefix followed by 2 gives 0x14 + 10 = 0x1E. With no suffix the
                // subindex stays at 0x14.
                mdpSI = 0x14 + 5 * nSubIndex;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // DS402 replaces only the index, so the computed subindex, including the 5 × n
                    // shift, is kept.
                    mdpIndex = 0x2005 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_LowPassFrequency_n))
            {
                int nSubIndex = 0;
                int length = DriveManagerParaNames.Filter_LowPassFrequency_n.Length;
                if (length < propName.Length)
                {
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                mdpIndex = 0x8013 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Example: filter 1 low-pass frequency gives 0x10 + 5 = 0x15, the slot right after
                // filter 0's type at 0x14.
                mdpSI = 0x10 + 5 * nSubIndex;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2005 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_LowPassDamping_n))
            {
                int nSubIndex = 0;
                int length = DriveManagerParaNames.Filter_LowPassDamping_n.Length;
                if (length < propName.Length)
                {
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                mdpIndex = 0x8013 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Example: filter 1 low-pass damping gives 0x11 + 5 = 0x16.
                mdpSI = 0x11 + 5 * nSubIndex;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2005 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_HighPassFrequency_n))
            {
                int nSubIndex = 0;
                int length = DriveManagerParaNames.Filter_HighPassFrequency_n.Length;
                if (length < propName.Length)
                {
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                mdpIndex = 0x8013 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Example: filter 1 high-pass frequency gives 0x12 + 5 = 0x17.
                mdpSI = 0x12 + 5 * nSubIndex;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2005 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName.StartsWith(DriveManagerParaNames.Filter_HighPassDamping_n))
            {
                int nSubIndex = 0;
                int length = DriveManagerParaNames.Filter_HighPassDamping_n.Length;
                if (length < propName.Length)
                {
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                mdpIndex = 0x8013 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Example: filter 1 high-pass damping gives 0x13 + 5 = 0x18, leaving 0x19 for
                // filter 1's type.
                mdpSI = 0x13 + 5 * nSubIndex;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2005 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.ProbeUnit_CtrlWord)
            {
                // The touch-probe control word is 0x7001:01 by default.
                mdpIndex = 0x7001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x01;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x60B8 is the CiA 402 touch probe function object.
                    mdpIndex = 0x60B8 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.ProbeUnit_StatusWord)
            {
                // The probe status word is 0x6001:01 by default.
                mdpIndex = 0x6001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x01;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x60B9 is the CiA 402 touch probe status.
                    mdpIndex = 0x60B9 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_Source_n))
            {
                int nSubIndex = 0;
                int length = DriveManagerParaNames.ProbeUnit_Source_n.Length;
                if (length < propName.Length)
                {
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                // This branch has no DS402 override, so the default-layout pair is returned under
                // CoE_DS402 as well.
                mdpIndex = 0x8001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Example: the suffix 1 gives subindex 0x11 + 1 = 0x12.
                mdpSI = 0x11 + nSubIndex;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_ValueSource_n) && propName.Length == DriveManagerParaNames.ProbeUnit_ValueSource_n.Length + 1)
            {
                int nSubIndex = 0;
                // The branch condition already requires exactly one character after the prefix, so
                // that character is the one parsed here. Longer names skip this branch and are
                // tested against the later branches.
                int length = DriveManagerParaNames.ProbeUnit_ValueSource_n.Length;
                if (length < propName.Length)
                {
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                mdpIndex = 0x8001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Example: the suffix 2 gives 0x15 + 2 = 0x17. This branch also has no DS402
                // override.
                mdpSI = 0x15 + nSubIndex;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n))
            {
                int nSubIndex = 0;
                int length = DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n.Length;
                if (length < propName.Length)
                {
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                mdpIndex = 0x6001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // In the default layout the edge values interleave two per probe: positive edges
                // at 0x11 + 2n and negative edges at 0x12 + 2n. Example with n = 1: the subindex
                // is 0x13.
                mdpSI = 0x11 + 2 * nSubIndex;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // Under DS402 the probe number steps the index by 2 instead. With n = 0 the
                    // index is 0x60BA, the CiA 402 probe 1 positive edge, and with n = 1 it is
                    // 0x60BC, the probe 2 positive edge.
                    mdpIndex = 0x60BA + 2 * nSubIndex + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }

            else if (propName.StartsWith(DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n))
            {
                int nSubIndex = 0;
                int length = DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n.Length;
                if (length < propName.Length)
                {
                    int.TryParse(propName[length].ToString(), out nSubIndex);
                }
                mdpIndex = 0x6001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                // Example with n = 1: the subindex is 0x12 + 2 = 0x14, the slot after that probe's
                // positive edge at 0x13.
                mdpSI = 0x12 + 2 * nSubIndex;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // With n = 0 the index is 0x60BB and with n = 1 it is 0x60BD, the CiA 402
                    // negative-edge objects for probes 1 and 2.
                    mdpIndex = 0x60BB + 2 * nSubIndex + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                    mdpSI = 0x00;
                }
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.ErrorReaction)
            {
            }
            else if (propName == DriveManagerParaNames.ErrorReactionDelayTime)
            {
                // The error reaction delay is subindex 0x13 of 0x8012 by default.
                mdpIndex = 0x8012 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                mdpSI = 0x13;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    // 0x2004 plus the channel offset is also the DS402 object for the brake entry.
                    // The subindex 0x13 is kept.
                    mdpIndex = 0x2004 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }

                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == "Feedback1_SingleTurnBits")
            {
                // This literal name is compared exactly. The single-turn bit count is subindex
                // 0x12 of 0x8000 by default, or of 0x2010 under DS402.
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2010 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                // The subindex is assigned after the protocol check, so it holds for both layouts.
                mdpSI = 0x12;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == "Feedback1_MutiTurnBits")
            {
                // The multi-turn bit count is subindex 0x13, directly after the single-turn count
                // in the same object.
                mdpIndex = 0x8000 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2010 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                mdpSI = 0x13;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.Stepper_CommutationType)
            {
                // The commutation type is subindex 0x64 of 0x8010, or of 0x2002 under DS402.
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                mdpSI = 0x64;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.Stepper_Enc_Type)
            {
                // The encoder settings live in 0x8008 by default and in 0x2000 plus the DS402
                // channel offset otherwise. Direction is subindex 0x01, type 0x12 and resolution
                // 0x13.
                mdpIndex = 0x8008 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2000 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                mdpSI = 0x12;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.Stepper_Enc_PosResolution)
            {
                mdpIndex = 0x8008 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2000 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                mdpSI = 0x13;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.Stepper_Enc_Direction)
            {
                mdpIndex = 0x8008 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2000 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                mdpSI = 0x01;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }
            else if (propName == DriveManagerParaNames.Stepper_Enc_RepeatFindCommutation)
            {
                // The repeat-find-commutation flag is subindex 0x04 of the control-parameter
                // object.
                mdpIndex = 0x8010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                if (protocalType == EcProtocolType.CoE_DS402)
                {
                    mdpIndex = 0x2002 + ELNewStepper_ModuleChnIndexOffset_DS402 * nChn;
                }
                mdpSI = 0x04;
                return new Tuple<int, int>(mdpIndex, mdpSI);
            }

            // This return is reached by names that match no test, by every branch with an empty
            // body and by offset values other than 0. A name that hits an empty branch stops there
            // and never reaches later tests, so callers get null, the same as for an Unknown
            // protocol.
            return null;
        }
    }
}
