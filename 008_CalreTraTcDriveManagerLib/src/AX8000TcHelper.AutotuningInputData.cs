/*
 * Collects and checks the inputs an autotuning calculation needs for one drive channel, and packs
 * them into a DMAutotuningInputWrapper. The single async method first looks up fifteen named
 * controller, motor and observer parameters plus any filter parameters, and stops at the first one
 * that is missing. It then uploads them all through TcLogic, so their actual values are current
 * before they are read. Next it takes the torque constant and construction type from the device's
 * motor data and derives a velocity-to-torque gain correction in dB from NC or CNC axis scaling.
 * Last, it appends the configured filters. A failed check sets IsValid to false with a message;
 * all checks except the last also return a null wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ads = TwinCAT.Ads;
using TwinCAT.TypeSystem;
using static CalreTra.TcDriveManagerLib.CoETcDriveHelperBase;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns the VerifyResult paired with the wrapper. nChannelNr is passed only to the
        /// parameter upload, while every lookup goes through drvTree and _parameters. The final
        /// motor-value check can mark the result invalid and still return a filled wrapper, so
        /// callers must test IsValid rather than test the wrapper for null.
        /// </summary>
        public async Task<Tuple<VerifyResult, DMAutotuningInputWrapper>> TryGetAutotuningInputData(IDriveTree drvTree, List<ParaData> _parameters, int nChannelNr = 0)
        {
            // Starts valid and is set to false by whichever check fails first; this same instance
            // is returned on every path.
            VerifyResult verifyResult = new VerifyResult()
            { IsValid = true };

            //Read out all parameters which are neccessary
            List<ParaData> voparaDataNeeded = new List<ParaData>();
            // The "as CoEDataItem" cast turns an item of another type into null, which is then
            // reported as not found. Each lookup is added to the upload list before its null
            // check, but a null ends the method before the upload, so these fifteen lookups never
            // pass a null to it.
            CoEDataItem paraKvDataItem = GetParamterPerDMPropName(drvTree, _parameters, "PositionControl_Kv") as CoEDataItem;
            voparaDataNeeded.Add(paraKvDataItem);
            if (paraKvDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for position controller gain not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraKpItem = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Kp") as CoEDataItem;
            voparaDataNeeded.Add(paraKpItem);
            if (paraKpItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity controller gain not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraTnDataItem = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Tn") as CoEDataItem;
            voparaDataNeeded.Add(paraTnDataItem);
            if (paraTnDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity loop integral action time not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraKpIDataItem = GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Kp") as CoEDataItem;
            voparaDataNeeded.Add(paraKpIDataItem);
            if (paraKpIDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for torque controller gain not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraKpITnataItem = GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Tn") as CoEDataItem;
            voparaDataNeeded.Add(paraKpITnataItem);
            if (paraKpITnataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for torque loop integral action time not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraMotorIntertiaDataItem = GetParamterPerDMPropName(drvTree, _parameters, "MotorInertiaMass") as CoEDataItem;
            voparaDataNeeded.Add(paraMotorIntertiaDataItem);
            if (paraMotorIntertiaDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor inertia/mass not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraMotorResistanceDataItem = GetParamterPerDMPropName(drvTree, _parameters, "MotorResistance") as CoEDataItem;
            voparaDataNeeded.Add(paraMotorResistanceDataItem);
            if (paraMotorResistanceDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor resistance not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraMotorInductanceDataItem = GetParamterPerDMPropName(drvTree, _parameters, "MotorInductance") as CoEDataItem;
            voparaDataNeeded.Add(paraMotorInductanceDataItem);
            if (paraMotorInductanceDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor inductance not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraMotorRatedTorqueDataItem = GetParamterPerDMPropName(drvTree, _parameters, "MotorRatedTorque") as CoEDataItem;
            voparaDataNeeded.Add(paraMotorRatedTorqueDataItem);
            if (paraMotorRatedTorqueDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor rated torque not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraLoadIntertiaDataItem = GetParamterPerDMPropName(drvTree, _parameters, "LoadInertiaMass") as CoEDataItem;
            voparaDataNeeded.Add(paraLoadIntertiaDataItem);
            if (paraLoadIntertiaDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor inertia/mass not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            // Observer mode, bandwidth, damping and correction factor are required even when the
            // observer is off, because a missing one ends the method here.
            CoEDataItem paraVelocityObserverModeDataItem = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverMode") as CoEDataItem;
            voparaDataNeeded.Add(paraVelocityObserverModeDataItem);
            if (paraVelocityObserverModeDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for observer mode not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraVelocityObserverBandwithDataItem = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverBandwidth") as CoEDataItem;
            voparaDataNeeded.Add(paraVelocityObserverBandwithDataItem);
            if (paraVelocityObserverBandwithDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for observer bandwidth not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraVelocityObserverDampingDataItem = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverDamping") as CoEDataItem;
            voparaDataNeeded.Add(paraVelocityObserverDampingDataItem);
            if (paraVelocityObserverDampingDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for observer damping not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            CoEDataItem paraVelocityObserverCorrectionFactorDataItem = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverCorrectionFactorTorqueToAccel") as CoEDataItem;
            voparaDataNeeded.Add(paraVelocityObserverCorrectionFactorDataItem);
            if (paraVelocityObserverCorrectionFactorDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for observer correction factor not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            // The velocity cycle time is the last required lookup; after it, no failure can come
            // from a missing named parameter until the filter section, which skips incomplete
            // filters instead of failing.
            CoEDataItem paraVelocityCycleTimeDataItem = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_CycleTime") as CoEDataItem;
            voparaDataNeeded.Add(paraVelocityCycleTimeDataItem);
            if (paraVelocityCycleTimeDataItem == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity control cycle time not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            // Filter parameters arrive keyed by filter number. Their values join the upload list
            // so they are refreshed in the same upload as the controller parameters. A null or
            // empty dictionary adds nothing.
            Dictionary<int, ParaData> dDict = GetFilterParameters(drvTree, _parameters);
            if (dDict?.Count > 0)
            {
                for (int i = 0; i < dDict.Count; i++)
                {
                    voparaDataNeeded.Add(dDict.ElementAt(i).Value);
                }
            }

            //Once they are read out all parameters are uploaded to be sure that the values are current.
            await TcLogic.UploadParameters(voparaDataNeeded, nChannelNr);

            //Get all values out
            double? dKv = paraKvDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            // Values are read only after the upload, each converted into its unit with the current
            // culture. A value that cannot be converted yields null and ends the method with a
            // "not valid" message that names that value.
            if (!dKv.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for position controller gain is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dKp = paraKpItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dKp.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity controller gain is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dTn = paraTnDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dTn.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity loop integral action time is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dKpI = paraKpIDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dKpI.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for torque controller gain is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dKpITn = paraKpITnataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dKpITn.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for torque loop integral action time is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dMI = paraMotorIntertiaDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dMI.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor moment of inertia is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dMR = paraMotorResistanceDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dMR.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor resistance is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dML = paraMotorInductanceDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dML.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor inductance is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dMRT = paraMotorRatedTorqueDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dMRT.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor rated torque is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dLI = paraLoadIntertiaDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dLI.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for load inertia/mass is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            // The mode is read here as a double for the observer-active flag. The high-pass choice
            // further down converts the raw ActValue instead.
            double? dVelocityObserverMode = paraVelocityObserverModeDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dVelocityObserverMode.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity observer mode is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dVelocityObserverBandwith = paraVelocityObserverBandwithDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dVelocityObserverBandwith.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity observer bandwidth is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dVelocityObserverDamping = paraVelocityObserverDampingDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dVelocityObserverDamping.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity observer damping is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dVelocityObserverCorectionFactor = paraVelocityObserverCorrectionFactorDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dVelocityObserverCorectionFactor.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity observer correction factor is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            double? dVelocityCycleTime = paraVelocityCycleTimeDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            if (!dVelocityCycleTime.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for velocity control cycle time is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            // Both stay null unless drvTree is an inverter channel whose motor data holds them, so
            // any other tree type always ends in the torque constant error below.
            double? dMotorTorqueConstant = null;
            bool? isRotary = null;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType vochnAx = drvTree as DMInverterChannelType;
                if (vochnAx != null)
                {
                    // Motor data is fetched for the channel's current block using actual values.
                    // SynchronAcMotorDatabase supplies the torque/force constant in SI, and
                    // DatabaseType gives IsRotary.
                    DMMotorType dm = await TryGetChannelMotorFromDevice(drvTree, vochnAx.CurrentBlockId, _parameters, WhichValue.ActValue);
                    if (dm?.SynchronAcMotorDatabase?.TorqueForceConstant != null)
                        dMotorTorqueConstant = dm.SynchronAcMotorDatabase.TorqueForceConstant.ValueInSI;
                    if (dm?.DatabaseType != null)
                        isRotary = dm.DatabaseType.IsRotary;
                }

            }
            if (!dMotorTorqueConstant.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for torque constant is not set for motor.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            // The rotary/linear flag is needed because it selects the scaling formula in both the
            // NC and the CNC branch.
            if (!isRotary.HasValue)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value for motor construction type is not set.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            //Default High Pass 1st order filter for velocity controller
            double highpassVelTimeConstant = 1;
            // The high-pass time constant is computed only when the raw mode converts to 4;
            // otherwise it stays at 1. Example: bandwidth 100 gives 3 / (2π·100) ≈ 0.00477.
            if (Convert.ToInt32(paraVelocityObserverModeDataItem.ActValue) == 4)
            {
                highpassVelTimeConstant = 3 / (2 * Math.PI * dVelocityObserverBandwith.Value);
            }

            // These defaults apply when no usable NC or CNC axis data is found: torque scaling
            // 2π/360 ≈ 0.01745 and velocity-to-torque scaling 0.1.
            double torqueScaling = 2 * Math.PI / 360;
            // Rated torque times 0.001; for example, 2000 gives 2. This is the numerator of the
            // ratio that the dB correction below divides by.
            double ampforonscaling = dMRT.Value * 0.001;
            double velToTorqueconScaling = 1e-1;
            int nAxisId = 0;
            // Only axis id 0 is examined. An NC axis takes the first branch; anything else,
            // including no axis at all, goes to the CNC lookup.
            NcAxisDefWrapper ax = TcLogic.GetNcAxisDefWrapper(drvTree, nAxisId);
            if (ax?.NcCNCItem != null && ax?.AxisType == NcCncMcAxisType.NC)
            {
                // Only the first Drive entry and the first Encoder entry of the axis definition
                // are used. An empty or missing list leaves channelInfo or encoderInfo null.
                TreeItem vochNcAxis = ax.NcCNCItem.GetTreeItem();
                NcAxisDefTypeDriveDrvParam channelInfo = null;
                if (vochNcAxis != null && vochNcAxis.NcAxisDef?.Drive?.Count() > 0)
                {
                    NcAxisDefTypeDrive drv = vochNcAxis.NcAxisDef.Drive[0];
                    if (drv?.DrvParam != null)
                    {
                        channelInfo = drv.DrvParam;
                    }
                }
                NcAxisDefTypeEncoderEncParam encoderInfo = null;
                if (vochNcAxis != null && vochNcAxis.NcAxisDef?.Encoder?.Count() > 0)
                {
                    NcAxisDefTypeEncoder enc = vochNcAxis.NcAxisDef.Encoder[0];
                    if (enc?.EncParam != null)
                    {
                        encoderInfo = enc.EncParam;
                    }
                }
                NcAxisDefTypeAxisParam axisParam = null;
                if (vochNcAxis?.NcAxisDef?.AxisParam != null)
                {
                    axisParam = vochNcAxis.NcAxisDef.AxisParam;
                }

                // Scaling is replaced only when drive, axis and encoder parameters are all present
                // and the encoder's RefSoftSyncMask is positive; otherwise the defaults stay in
                // force.
                if (channelInfo != null && axisParam != null && encoderInfo != null && encoderInfo != null)
                {
                    if (encoderInfo.Inc?.RefSoftSyncMask > 0)
                    {
                        int incAmount = encoderInfo.Inc.RefSoftSyncMask;
                        double scaleNum = encoderInfo.ScaleFactorNumerator;
                        double scaleDenom = encoderInfo.ScaleFactorDenominator;
                        // Example: RefSoftSyncMask 1000, numerator 0.36 and denominator 1 give
                        // newScale 360, so a rotary motor again gets 2π/360 ≈ 0.01745.
                        double newScale = incAmount * scaleNum / scaleDenom;
                        if (isRotary == true)
                        {
                            torqueScaling = 2 * Math.PI / newScale;
                        }
                        else
                        {
                            // For a linear motor the scale is multiplied by 1e6 when the axis unit
                            // is "m" in any letter case, and is used unchanged for any other unit.
                            // Example: newScale 0.001 with unit m gives 1000.
                            double axisParamScaling = 1.0;
                            if (!string.IsNullOrEmpty(axisParam.Unit) && axisParam.Unit.ToLower().Equals("m"))
                            {
                                axisParamScaling = 1e6;
                            }
                            torqueScaling = axisParamScaling * newScale;
                        }
                        // The drive's actual-torque input scaling replaces the 0.1 default. A
                        // value of zero is caught by the guard below rather than here.
                        velToTorqueconScaling = channelInfo.InputScalingFactorActTorque;
                    }
                }
            }
            else
            {
                //Case CNC - Use ISgAxis
                IsgAxisDefWrapper ax2 = TcLogic.GetIsgAxisDefWrapper(drvTree, 0);
                // The CNC path needs the ISG axis wrapper to report type CNC; if it does not, both
                // default scalings remain.
                if (ax2?.NcCNCItem != null && ax2?.AxisType == NcCncMcAxisType.CNC)
                {
                    Tuple<double, string> veloScale = ax2.GetVeloScaling(true);
                    // Without a velocity scaling the CNC case cannot form a torque scaling, so the
                    // method stops with a null wrapper.
                    if (veloScale == null)
                    {
                        verifyResult.IsValid = false;
                        verifyResult.ErrMessage = "Something went wrong while reading neccessary CNC scaling parameters.";
                        return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
                    }
                    double newScale = veloScale.Item1;
                    string veloscaletyp = veloScale.Item2;
                    if (isRotary == true)
                    {
                        // Rotary CNC axes invert the factor and multiply it by 100 before forming
                        // 2π/newScale. Example: 0.5 becomes 2, then 200, giving torqueScaling ≈
                        // 0.0314.
                        newScale = 1 / newScale;
                        newScale = 100 * newScale;
                        torqueScaling = 2 * Math.PI / newScale;
                    }
                    else
                    {
                        // Linear motors combined with a CNC axis are rejected outright, so no
                        // linear CNC scaling is ever computed.
                        verifyResult.IsValid = false;
                        verifyResult.ErrMessage = "Autotuning is currently not supported for applications with linear motor and CNC.";
                        return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
                    }
                    // CNC fixes the velocity-to-torque scaling at 1, so the ratio below equals
                    // ampforonscaling.
                    velToTorqueconScaling = 1;
                }
            }
            // The two guards keep the division below away from zero or near-zero divisors. They
            // test the absolute value against 1e-10, so negative values pass.
            if (Math.Abs(ampforonscaling) < 1e-10)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value of drive torque scaling is null.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }
            if (Math.Abs(velToTorqueconScaling) < 1e-10)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = "Something went wrong while reading neccessary input data." +
                    " Value of NC torque scaling is null.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            // Worked with the defaults: rated torque 2000 gives 2, and 2 / 0.1 = 20. Then
            // 20·log10(0.01745 / 20) ≈ −61.2 dB.
            double ampforffeedratio = ampforonscaling / velToTorqueconScaling;
            double torqueScalingdB = 20 * Math.Log10(torqueScaling / ampforffeedratio);

            // The wrapper is created only after every read and scaling step has succeeded.
            DMAutotuningInputWrapper dmAutotuningInputWrapper = new DMAutotuningInputWrapper();
            // Td and TdIsr are fixed values set here, not values read from the drive.
            dmAutotuningInputWrapper.Td = 0.04e-3;
            dmAutotuningInputWrapper.TdIsr = 62.5e-6;
            dmAutotuningInputWrapper.Kv = dKv.Value; //in 1/s
            dmAutotuningInputWrapper.Kpn = dKp.Value; //in Nm/(rad/s)
            dmAutotuningInputWrapper.Tnn = dTn.Value; //in ms
            dmAutotuningInputWrapper.Kpi = dKpI.Value; //in V/A
            dmAutotuningInputWrapper.Tni = dKpITn.Value; //in ms
            dmAutotuningInputWrapper.MotorMomentInertia = dMI.Value; //in kgm^2 or kg
            dmAutotuningInputWrapper.LoadMomentInertia = dLI.Value; //in kgm^2 or kg
            dmAutotuningInputWrapper.R_ph_ph = dMR.Value; //in Ohm
            dmAutotuningInputWrapper.L_ph_ph = dML.Value; // in H
            dmAutotuningInputWrapper.Kt = dMotorTorqueConstant.Value; // in Nm/A
            dmAutotuningInputWrapper.CycleTime = dVelocityCycleTime.Value; //in ms
            // Any observer mode whose magnitude exceeds 1e-7 counts as active, whereas the
            // high-pass time constant above is computed only for mode 4.
            dmAutotuningInputWrapper.VeloCtrlObserverActive = Math.Abs(dVelocityObserverMode.Value) > 1e-7;
            dmAutotuningInputWrapper.VeloCtrlObserverDamping = dVelocityObserverDamping.Value;
            dmAutotuningInputWrapper.VeloCtrlObserverCorrectionFactor = dVelocityObserverCorectionFactor.Value;
            dmAutotuningInputWrapper.VeloCtrlObserverBandwith = dVelocityObserverBandwith.Value;
            dmAutotuningInputWrapper.VeloCtrlObserverHighpassTimeConstant = highpassVelTimeConstant;
            dmAutotuningInputWrapper.MechanicFrequencyResponseVeloTorqueGainCorrection = torqueScalingdB;//Unit in db

            // Each filter key is turned into five parameter names by appending the key to the base
            // names. A key whose five items are not all found is skipped without any error.
            if (dDict?.Count > 0)
            {
                // nFilterNr advances only for filters that were set, so the wrapper's filter slots
                // run 0, 1, 2 with no gaps. Example: with keys 1, 2 and 3, where key 2 is
                // incomplete, keys 1 and 3 fill slots 0 and 1.
                int nFilterNr = 0;
                foreach (KeyValuePair<int, ParaData> item in dDict)
                {
                    CoEDataItem n1t02enabledDataItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_Type_n + item.Key.ToString()) as CoEDataItem;
                    CoEDataItem n1t02freqDataItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + item.Key.ToString()) as CoEDataItem;
                    CoEDataItem n1t02damDataItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + item.Key.ToString()) as CoEDataItem;
                    CoEDataItem n1t02noFreqDataItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + item.Key.ToString()) as CoEDataItem;
                    CoEDataItem n1t02noDamDataItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + item.Key.ToString()) as CoEDataItem;

                    if (n1t02enabledDataItem != null && n1t02freqDataItem != null && n1t02damDataItem != null
                        && n1t02noFreqDataItem != null && n1t02noDamDataItem != null)
                    {
                        // int.Parse throws a FormatException if the text of ActValue is not an
                        // integer, and that exception leaves the method instead of a VerifyResult.
                        // Codes 1 to 5 map to the listed types; any other value gives NoFilter.
                        int valFilterType = int.Parse(n1t02enabledDataItem.ActValue.ToString());
                        ControllerFilterType filterType = ControllerFilterType.NoFilter;
                        if (valFilterType == 1)
                            filterType = ControllerFilterType.LowPass1stOrder;
                        else if (valFilterType == 2)
                            filterType = ControllerFilterType.PhaseCorrection1stOrder;
                        else if (valFilterType == 3)
                            filterType = ControllerFilterType.LowPass2ndOrder;
                        else if (valFilterType == 4)
                            filterType = ControllerFilterType.PhaseCorrection2ndOrder;
                        else if (valFilterType == 5)
                            filterType = ControllerFilterType.Notch;

                        // The display text is requested with locale id 1033 and parsed with the
                        // same culture, so the decimal separators match.
                        double lowPassFreq = double.Parse(n1t02freqDataItem.GetDisplayValue(WhichValue.ActValue, 1033, true, false),
                                        System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));
                        // Damping and both high-pass values go through the same display-text round
                        // trip as the low-pass frequency, so all four are parsed with one format.
                        double lowPassDamp = double.Parse(n1t02damDataItem.GetDisplayValue(WhichValue.ActValue, 1033, true, false),
                            System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));
                        double highPassFreq = double.Parse(n1t02noFreqDataItem.GetDisplayValue(WhichValue.ActValue, 1033, true, false),
                            System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));
                        double highPassDamp = double.Parse(n1t02noDamDataItem.GetDisplayValue(WhichValue.ActValue, 1033, true, false),
                            System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));
                        // SetFilter receives all four numbers whatever the filter type, including
                        // NoFilter.
                        dmAutotuningInputWrapper.SetFilter(nFilterNr++, filterType, lowPassFreq, lowPassDamp, highPassFreq, highPassDamp);
                    }
                }
            }

            // This last check runs after the wrapper is filled and does not return early, so the
            // filled wrapper is returned with IsValid false. The message gives the object indices
            // of resistance, inductance and inertia; the torque constant has no index because it
            // comes from the motor data rather than a parameter.
            if (dmAutotuningInputWrapper.R_ph_ph <= 0 || dmAutotuningInputWrapper.L_ph_ph <= 0
                || dmAutotuningInputWrapper.MotorMomentInertia <= 0 || dmAutotuningInputWrapper.Kt <= 0)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = string.Format("Invalid value for motor resistance (Index: {0}), \n" +
                    "motor inductance (Index: {1}) or \n" +
                    "motor inertia/mass (Index: {2}) or \n" +
                    "motor torque/force constant.", paraMotorResistanceDataItem.Index, paraMotorInductanceDataItem.Index,
                    paraMotorIntertiaDataItem.Index);
            }

            // This return is reached with a filled wrapper both when every check passed and when
            // only the motor-value check above failed.
            return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, dmAutotuningInputWrapper);
        }
    }
}
