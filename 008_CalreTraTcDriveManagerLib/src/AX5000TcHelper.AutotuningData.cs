/*
 * Gathers the controller, motor, observer, filter and axis-scaling parameters of one drive channel
 * from the device and turns them into a DMAutotuningInputWrapper for autotuning. Each parameter is
 * first found in the caller's parameter list, mostly by drive-manager property name and once by
 * IDN, and a missing one ends the method at once. All found parameters, filters included, are then
 * uploaded from the device in a single awaited call, and their actual values are read in their
 * units. The motor's torque constant and rotary/linear type come from a separate device query.
 * Timing constants, the observer highpass time constant and a mechanical gain correction are
 * derived from the NC or CNC axis configuration before the wrapper is filled. Every failure
 * returns IsValid false with a message; all but the final plausibility check also return null
 * data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TwinCAT.Ads;

using CalreTra.TcBaseData;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcMbxGateway;
using Privalix.TcDriveCommon;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper
    : TcDriveHelperBase
    , ITcDriveHelper
    {
        #region Autotuning

        /// <summary>
        /// Gets and verifies necessary values for autotuning
        /// </summary>
        /// <param name="drvTree">Drive tree item</param>
        /// <param name="_parameters">Parameter List to be used</param>
        /// <returns>Valid or invalid data on the values gathered.</returns>
        public async Task<Tuple<VerifyResult, DMAutotuningInputWrapper>> GetNecessaryAutotuningData(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // One VerifyResult is shared by every exit path; it starts valid and is only switched
            // to invalid together with an error message.
            VerifyResult verifyRest = new VerifyResult();
            verifyRest.IsValid = true;

            // Collects every parameter found below so that one upload call can refresh all of them
            // together.
            List<ParaData> paraDataList = new List<ParaData>();
            // Channel-specific reads use the inverter channel's ChnId; any other tree item reads
            // channel 0. The motor query further down runs only for a DMInverterChannelType, so
            // for any other item the method later fails on the missing torque constant.
            int nChannelNr = drvTree is DMInverterChannelType drvChannel ? drvChannel.ChnId : 0;

            // Each lookup is cast straight to SoEData or SoEDataItem, and each result is added to
            // the upload list before its null check, so the list is only uploaded once every
            // lookup has succeeded.
            var kv = ((SoEData)(GetParamterPerDMPropName(drvTree, _parameters, "PositionControl_Kv")));
            paraDataList.Add(kv);
            if (kv == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for position controller gain not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var kpn = ((SoEData)(GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Kp")));
            paraDataList.Add(kpn);
            if (kpn == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity controller gain not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var tnn = ((SoEData)(GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Tn")));
            paraDataList.Add(tnn);
            if (tnn == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity loop integral action time not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var kpi = ((SoEData)(GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Kp")));
            paraDataList.Add(kpi);
            if (kpi == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for torque controller gain not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var tni = ((SoEData)(GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Tn")));
            paraDataList.Add(tni);
            if (tni == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for torque loop integral action time not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var MotorInertiaMass = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "MotorInertiaMass")));
            paraDataList.Add(MotorInertiaMass);
            if (MotorInertiaMass == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for motor inertia/mass not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var motorResistance = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "MotorResistance")));
            paraDataList.Add(motorResistance);
            if (motorResistance == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for motor resistance not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var motorInductance = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "MotorInductance")));
            paraDataList.Add(motorInductance);
            if (motorInductance == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for motor inductance not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            // Unlike the other parameters, construction type is found by its IDN string in the
            // parameter list rather than through the drive-manager name lookup. It is still
            // required: without it the method stops here.
            var constructionType = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0050"), null);
            paraDataList.Add(constructionType);
            if (constructionType == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for motor construction type not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var peakTorque = ((SoEData)(GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredChannelPeakTorque")));
            paraDataList.Add(peakTorque);
            if (peakTorque == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for configured channel peak torque not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var loadInertiaMass = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "LoadInertiaMass")));
            paraDataList.Add(loadInertiaMass);
            if (loadInertiaMass == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for load inertia/mass not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }



            // The smith predictor parameter must exist in the list, but its value is never
            // validated. If it cannot be read, the default timing constants further down are kept.
            var smithPredictor = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.CurrentControl_EnableSmithPredictor)));
            paraDataList.Add(smithPredictor);
            if (smithPredictor == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for smith predictor not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var observerMode = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverMode")));
            paraDataList.Add(observerMode);
            if (observerMode == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity observer mode not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var observerBandwidth = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverBandwidth")));
            paraDataList.Add(observerBandwidth);
            if (observerBandwidth == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity observer bandwidth not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var observerDamping = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverDamping")));
            paraDataList.Add(observerDamping);
            if (observerDamping == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity observer damping not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var observerCorrectionFactor = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverCorrectionFactorTorqueToAccel")));
            paraDataList.Add(observerCorrectionFactor);
            if (observerCorrectionFactor == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity observer correction factor not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            // This optimized-observer flag is only null-checked here. Its value is read later, in
            // the block that derives the observer highpass time constant.
            var observerOptimizedOffset = ((SoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_OptimizedObserverBehavior")));
            paraDataList.Add(observerOptimizedOffset);
            if (observerOptimizedOffset == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for optimized velocity observer behavior not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            var velocityCntrlCylceTime = ((SoEData)(GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_CycleTime")));
            paraDataList.Add(velocityCntrlCylceTime);
            if (velocityCntrlCylceTime == null)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity control cycle time not found in Parameterlist.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            // Filter parameters are optional and come back as pairs of integer filter number and
            // parameter. Each parameter is appended to the upload list so it is refreshed with the
            // rest; a null or empty result simply adds nothing.
            var filterParams = this.GetFilterParameters(drvTree, _parameters);
            if (filterParams?.Count > 0)
            {
                for (int idx = 0; idx < filterParams.Count; idx++)
                {
                    paraDataList.Add(filterParams.ElementAt(idx).Value);
                }
            }

            // Every TryGetDoubleValueInUnit call below runs only after this upload has finished.
            // All reads take the actual value (WhichValue.ActValue) for the chosen channel,
            // formatted with the logic's current culture.
            await this.TcLogic.UploadParameters(paraDataList, nChannelNr);
            // From here on, each value that is later used with .Value is checked for HasValue
            // first. That way the conversions that fill the wrapper cannot throw on an unreadable
            // parameter.
            double? kvValue = kv.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!kvValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for position controller gain is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? kpnValue = kpn.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!kpnValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity controller gain is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? tnnValue = tnn.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!tnnValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity loop integral action time is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? kpiValue = kpi.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!kpiValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for torque controller gain is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? tniValue = tni.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!tniValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for torque loop integral action time is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? MotorInertiaMassValue = MotorInertiaMass.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!MotorInertiaMassValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for motor moment of inertia is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? motorResistanceValue = motorResistance.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!motorResistanceValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for motor resistance is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? motorInductanceValue = motorInductance.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!motorInductanceValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for motor inductance is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? peakTorqueValue = peakTorque.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!peakTorqueValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for configured channel peak torque is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? loadInertiaMassValue = loadInertiaMass.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!loadInertiaMassValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for load inertia/mass is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            // A null smithPredictorValue is tolerated, unlike the other values; only a readable
            // value of exactly 0 changes the timing constants below.
            double? smithPredictorValue = smithPredictor.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            double? observerModeValue = observerMode.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!observerModeValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity observer mode is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? observerBandwidthValue = observerBandwidth.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!observerBandwidthValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity observer bandwidth is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? observerDampingValue = observerDamping.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!observerDampingValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity observer damping is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            double? observerCorrectionFactorValue = observerCorrectionFactor.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!observerCorrectionFactorValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity observer correction factor is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }


            double? velocityCntrlCylceTimeValue = velocityCntrlCylceTime.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (!velocityCntrlCylceTimeValue.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for velocity control cycle time is not valid.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            // Both motor values start as null and are set only if the device motor data provide
            // them. The checks after the block turn a missing value into a validation failure.
            double? motorKt = null;
            bool? isMotorRotary = null;

            // The motor is read from the device using the channel's current block id, with actual
            // values. The torque/force constant is taken in SI units, and the database type
            // decides whether the motor is treated as rotary or linear.
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType DMInverterChannelType = (DMInverterChannelType)drvTree;

                // A pattern cast of a matching type never yields null here, so this branch always
                // runs when the outer type test succeeds.
                if (DMInverterChannelType != null)
                {
                    //get motor kt value
                    DMMotorType motor = await TryGetChannelMotorFromDevice(drvTree, DMInverterChannelType.CurrentBlockId, _parameters, WhichValue.ActValue);
                    if (motor?.SynchronAcMotorDatabase?.TorqueForceConstant != null)
                        motorKt = motor.SynchronAcMotorDatabase.TorqueForceConstant.ValueInSI;

                    if (motor?.DatabaseType != null)
                        isMotorRotary = motor.DatabaseType.IsRotary;
                }
            }

            // Reaching here without a torque constant covers three cases: a non-channel tree item,
            // a motor the query did not return, or a motor without synchronous AC database data.
            if (!motorKt.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for torque constant is not set for motor.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            if (!isMotorRotary.HasValue)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value for motor construction type is not set.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            // These are the default timing constants, passed on as Td and TdIsr. They stay in
            // force unless the smith predictor value is readable and truncates to 0. In that case
            // Td switches to its alternative value and TdIsr becomes zero.
            double TAdc = 33.0E-6;
            double TdWordlength = 62.5E-6;

            if (smithPredictorValue.HasValue && (int)smithPredictorValue.Value == 0)
            {
                TAdc = 95.5E-6;
                TdWordlength = 0;
            }

            // The observer highpass time constant defaults to 1.0. It changes only when both the
            // observer mode and the optimized-behavior flag are readable, the mode converts to 1,
            // and the flag is false. Example: with a bandwidth of 100, TxOff = 3 / (2·π·100) ≈
            // 0.004775.
            double TxOff = 1.0;

            // Drehzahlbeobachter

            double? observerModeValueRead = observerMode.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            // The observer mode is read a second time here, alongside the optimized-behavior
            // parameter. Convert.ToInt32 rounds the double, so a value such as 1.4 also counts as
            // mode 1.
            double? observerTorqueModeRead = observerOptimizedOffset.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            if (observerModeValueRead.HasValue && observerTorqueModeRead.HasValue)
                if (Convert.ToInt32(observerModeValueRead) == 1)
                {
                    if (Convert.ToBoolean(observerTorqueModeRead))
                        TxOff = 1.0;
                    else
                        TxOff = 3.0 / (2.0 * Math.PI * observerBandwidthValue.Value);
                }

            //mechanique feedback

            double NcInc2Rad = Math.PI / 180.0;                         // scaling encoder-increments to meachnical angle (rad)
            // Example: a configured peak torque of 5000 gives a scaling of 5.0.
            double scalTIe_I2NcTrq = peakTorqueValue.Value * 0.001;    // scale torque to [Nm]
            double scalNcTrq2ServoTrq = 1.0 / 10.0;				        // nc-torque to motor torque

            // The NC path is taken only when the axis wrapper has an NC/CNC item and its axis type
            // is NC. Otherwise the ISG (CNC) wrapper is tried. If neither matches, the defaults
            // above are used unchanged.
            var driveItem = this.TcLogic.GetNcAxisDefWrapper(drvTree);
            if (driveItem?.NcCNCItem != null && driveItem?.AxisType == NcCncMcAxisType.NC)
            {

                // The drive, encoder and axis parameters are all taken from the axis tree item.
                // Where several drives or encoders exist, only the first of each is used.
                var treeItem = driveItem.NcCNCItem.GetTreeItem();

                NcAxisDefTypeDriveDrvParam drvParam = null;
                if (treeItem != null)
                {
                    if (treeItem.NcAxisDef?.Drive?.Count() > 0)
                    {
                        var drive = treeItem.NcAxisDef.Drive[0];
                        if (drive?.DrvParam != null)
                            drvParam = drive.DrvParam;
                    }
                }

                NcAxisDefTypeEncoderEncParam encParam = null;
                if (treeItem != null)
                {
                    if (treeItem.NcAxisDef?.Encoder?.Count() > 0)
                    {
                        var encoder = treeItem.NcAxisDef.Encoder[0];
                        if (encoder?.EncParam != null)
                            encParam = encoder.EncParam;
                    }
                }

                NcAxisDefTypeAxisParam axisParam = null;
                if (treeItem?.NcAxisDef?.AxisParam != null)
                {
                    axisParam = treeItem.NcAxisDef.AxisParam;
                }

                // The scalings are overridden only when drive, axis and encoder parameters all
                // exist and the incremental encoder's RefSoftSyncMask is positive. Otherwise the
                // NC path keeps the defaults.
                if (drvParam != null && axisParam != null && encParam != null && encParam != null && encParam?.Inc?.RefSoftSyncMask > 0)
                {
                    int countsPerRev = encParam.Inc.RefSoftSyncMask;
                    double scaleNum = encParam.ScaleFactorNumerator;       //enc increments rev
                    double scaleDenum = encParam.ScaleFactorDenominator;   //enc increments rev
                    // The encoder mask value is treated as counts per revolution and multiplied by
                    // the numerator/denominator ratio. Example: 1048576 counts with a ratio of 1/1
                    // gives scaleFactor 1048576, so a rotary motor gets NcInc2Rad = 2π / 1048576 ≈
                    // 5.99e-6.
                    double scaleFactor = (double)countsPerRev * scaleNum / scaleDenum;

                    if (isMotorRotary.Value)
                    {
                        NcInc2Rad = 2d * Math.PI / scaleFactor;
                    }
                    else
                    {
                        // For a linear motor the encoder-derived factor is replaced by 1.0.
                        // NcInc2Rad therefore ends up as just the unit factor: 0.001 when the axis
                        // unit is "mm" in any letter case, otherwise 1.0.
                        scaleFactor = 1.0;
                        // check unit position -> scale to m
                        double units = 1.0;
                        if (!String.IsNullOrEmpty(axisParam.Unit) && axisParam.Unit.ToLower().Equals("mm"))
                            units = 0.001;

                        // scale enc-increments to m
                        NcInc2Rad = units * scaleFactor;
                    }

                    // On the NC path, NC-to-motor torque scaling comes straight from the drive
                    // parameter that scales the actual torque input. That value replaces the
                    // default of 0.1.
                    scalNcTrq2ServoTrq = drvParam.InputScalingFactorActTorque;	// NC Torque to motor torque
                }
            }
            else
            {
                // On the CNC path the velocity scaling must be available. A null result is a hard
                // failure because there is no default to fall back on for this axis type.
                var driveItemIsg = this.TcLogic.GetIsgAxisDefWrapper(drvTree);
                if (driveItemIsg?.NcCNCItem != null && driveItemIsg?.AxisType == NcCncMcAxisType.CNC)
                {
                    /** scaling encoder-increments to meachnical angle (rad); calculate also velocity scaling! **/
                    var cncVelToRadVelScale = driveItemIsg.GetVeloScaling(true);
                    if (cncVelToRadVelScale == null)
                    {
                        verifyRest.IsValid = false;
                        verifyRest.ErrMessage = "Something went wrong while reading neccessary CNC scaling parameters.";
                        return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
                    }

                    // Only the numeric part of the velocity scaling takes part in the calculation
                    // below.
                    double veloScale = cncVelToRadVelScale.Item1;
                    string veloScaleUnit = cncVelToRadVelScale.Item2;

                    // The rotary chain inverts the scaling, divides by the fixed factor,
                    // multiplies by 0.001 and then by 10. Overall that gives veloScale = 0.01 /
                    // (scale · 5.5879E-05), and NcInc2Rad = 2π / veloScale.
                    if (isMotorRotary.Value)
                    {
                        //from cnc to rev/s ( per CNC default)
                        veloScale = 1.0 / veloScale;

                        veloScale /= 5.5879E-05;

                        // from inc/s to 1/10 mm/s
                        veloScale = 0.001 * veloScale;

                        // from 1/10 mm/s to µm/s 
                        veloScale = 10.0 * veloScale;

                        //from µm/s to rad/s
                        NcInc2Rad = 2d * Math.PI / veloScale;
                    }
                    else
                    {
                        // A linear motor on a CNC axis is rejected with its own message rather
                        // than computed with default scalings.
                        verifyRest.IsValid = false;
                        verifyRest.ErrMessage = "Autotuning is currently not supported for applications with linear motor and CNC.";
                        return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
                    }

                    // On the CNC path the NC-to-motor torque scaling is fixed at 1.0.
                    scalNcTrq2ServoTrq = 1.0;           //CNC Torque is not scaled
                }
            }

            // Both torque scalings are used as divisors in the gain correction: scalNcTrq2ServoTrq
            // directly, and scalTIe_I2NcTrq inside the logarithm's argument. Values within 1e-10
            // of zero are therefore rejected before that calculation runs.
            if (Math.Abs(scalTIe_I2NcTrq) < 1e-10)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value of drive torque scaling is null.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            if (Math.Abs(scalNcTrq2ServoTrq) < 1e-10)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = "Something went wrong while reading neccessary input data. Value of NC torque scaling is null.";
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, null);
            }

            // The torque gain ratio divides drive-to-NC scaling by NC-to-motor scaling. The
            // mechanical correction is 20·log10 of NcInc2Rad over that ratio, which gives a
            // decibel value. Example with the defaults (π/180, a peak torque of 5000, 0.1): ratio
            // 50, 0.017453 / 50 ≈ 3.49e-4, and 20·log10 gives ≈ -69.1.
            double FrequqencyResponseVeloTorqueGainCorrection = (scalTIe_I2NcTrq / scalNcTrq2ServoTrq);
            double MechanicFrequencyResponseVeloTorqueGainCorrection = 20.0 * Math.Log10(NcInc2Rad / FrequqencyResponseVeloTorqueGainCorrection);

            // From here on no value can be missing, so every .Value access below is backed by an
            // earlier HasValue check or a fixed default.
            DMAutotuningInputWrapper inputData = new DMAutotuningInputWrapper();

            inputData.Td = TAdc;
            inputData.TdIsr = TdWordlength;
            // Kv is multiplied by a fixed factor. The two integral action times and the inductance
            // are divided by 1000. Example: a Tnn of 10 becomes 0.01. Resistance, both gains and
            // Kt are passed through unchanged.
            inputData.Kv = (kvValue.Value) * 16.666666666666668;
            inputData.Kpn = kpnValue.Value;
            inputData.Tnn = (tnnValue.Value) / 1000.0;
            inputData.Kpi = kpiValue.Value;
            inputData.Tni = tniValue.Value / 1000.0;
            inputData.R_ph_ph = motorResistanceValue.Value;
            inputData.L_ph_ph = (motorInductanceValue.Value) / 1000.0;
            inputData.Kt = motorKt.Value;
            // Example: a cycle time of 125 becomes 125 / 1000 / 1000 = 0.000125 s.
            inputData.CycleTime = (velocityCntrlCylceTimeValue.Value) / 1000 / 1000; //s 
            // scale inertia to kg*m^2
            // 0.0001 config value is in kg cm^2
            inputData.MotorMomentInertia = isMotorRotary == true ? MotorInertiaMassValue.Value / 10000.0 : MotorInertiaMassValue.Value;
            // The same rotary-only division is applied to load inertia. Example: 2.5 becomes
            // 0.00025, while a linear motor's load mass is passed through as read.
            inputData.LoadMomentInertia = isMotorRotary == true ? loadInertiaMassValue.Value / 10000.0 : loadInertiaMassValue.Value;
            // The observer counts as active for any mode value whose magnitude exceeds 10e-8 (that
            // is 1e-7), not only for mode 1. This is separate from the mode-1 test used for TxOff.
            inputData.VeloCtrlObserverActive = Math.Abs(observerModeValue.Value) > 10e-8;
            inputData.VeloCtrlObserverDamping = observerDampingValue.Value;
            inputData.VeloCtrlObserverCorrectionFactor = observerCorrectionFactorValue.Value;
            inputData.VeloCtrlObserverBandwith = observerBandwidthValue.Value;
            inputData.VeloCtrlObserverHighpassTimeConstant = TxOff;

            inputData.MechanicFrequencyResponseVeloTorqueGainCorrection = MechanicFrequencyResponseVeloTorqueGainCorrection;

            // Each filter's type and its low-pass and high-pass frequency and damping are looked
            // up by appending the filter number to the base names. A filter is added only when all
            // five parameters exist and can be read. Otherwise it is skipped silently.
            if (filterParams?.Count > 0)
            {
                // filterPosition advances only when a filter is actually set. Skipped filters
                // therefore leave no gaps, and the wrapper's filter slots are filled from 0 in the
                // dictionary's iteration order.
                int filterPosition = 0;
                foreach (KeyValuePair<int, ParaData> filter in filterParams)
                {
                    var filterType = this.GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_Type_n + filter.Key.ToString()) as SoEDataItem;
                    var filterFrequency = this.GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + filter.Key.ToString()) as SoEDataItem;
                    var filterDamping = this.GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + filter.Key.ToString()) as SoEDataItem;
                    var highpassFrequency = this.GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + filter.Key.ToString()) as SoEDataItem;
                    var highpassDamping = this.GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + filter.Key.ToString()) as SoEDataItem;

                    if (filterType != null && filterFrequency != null && filterDamping != null && highpassFrequency != null && highpassDamping != null)
                    {
                        double? filterTyperRead = filterType.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
                        double? filterFrequencyRead = filterFrequency.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
                        double? filterDampingRead = filterDamping.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
                        double? highpassFrequencyRead = highpassFrequency.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);
                        double? highpassDampingRead = highpassDamping.TryGetDoubleValueInUnit(nChannelNr, WhichValue.ActValue, this.TcLogic.CurrentCulture);

                        if (filterTyperRead.HasValue && filterFrequencyRead.HasValue && filterDampingRead.HasValue && highpassFrequencyRead.HasValue && highpassDampingRead.HasValue)
                        {
                            // Type values 1 to 5 map to the five filter kinds. Any other readable
                            // value, 0 included, is still passed on as NoFilter, together with its
                            // frequencies and dampings.
                            ControllerFilterType type = ControllerFilterType.NoFilter;
                            if (filterTyperRead == 1) type = ControllerFilterType.LowPass1stOrder;
                            else if (filterTyperRead == 2) type = ControllerFilterType.PhaseCorrection1stOrder;
                            else if (filterTyperRead == 3) type = ControllerFilterType.LowPass2ndOrder;
                            else if (filterTyperRead == 4) type = ControllerFilterType.PhaseCorrection2ndOrder;
                            else if (filterTyperRead == 5) type = ControllerFilterType.Notch;
                            inputData.SetFilter(filterPosition++, type, filterFrequencyRead.Value, filterDampingRead.Value, highpassFrequencyRead.Value, highpassDampingRead.Value);
                        }
                    }
                }
            }

            // This last plausibility check does not return early. When resistance, inductance,
            // motor inertia or Kt is zero or negative, the caller gets IsValid false together with
            // the fully filled input data. The message lists the parameter indices for resistance,
            // inductance and inertia only.
            if (inputData.R_ph_ph <= 0.0 || inputData.L_ph_ph <= 0.0 || inputData.MotorMomentInertia <= 0.0 || inputData.Kt <= 0)
            {
                verifyRest.IsValid = false;
                verifyRest.ErrMessage = string.Format("Invalid value for motor resistance (Index: {0}), \nmotor inductance (Index: {1}), \nmotor inertia/mass (Index: {2}) or \nmotor torque/force constant.", motorResistance.Index, motorInductance.Index, MotorInertiaMass.Index);
            }

            // On success the result is valid and carries the filled wrapper. The only invalid
            // result that carries non-null data is the one from the final plausibility check.
            return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyRest, inputData);
        }
        #endregion
    }
}
