/*
 * Resolves motors, feedbacks and external brake resistors from the singleton database pools into
 * the drive manager's DM wrapper types, and installs or removes a motor on one parameter block of
 * an inverter channel. The static helpers build or filter database parameter lists, and the
 * TryLookup methods search each pool's data sheets by order code and attach those lists to new
 * wrapper objects. SelectMotor can first check DC-link voltage suitability and then calls
 * InternalSelectMotor. That method clears the block through ResetMotor, sets the motor, controller
 * sub-objects, commutation feedback and brake, and pushes the motor to the TwinCAT side through
 * TwinCATLogic. Results are long codes, and the code treats 0 as success.
 */
namespace CalreTra.TcDriveManagerLib
{
    using Privalix.TcDriveCommon.Unit;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public partial class DriveLogic : DMReportable, IDisposable
    {
        #region Methods
        // Combines the database parameters of dismantled motor and amplifier elements of the motor's current (or to-be selected) data sheet into a single list
        // NOTE not thread-safe. global database access (singletons), the returned types these singletons reference need to be fully allocated for thread safety.
        // (to sum it up: the object this method returns : as long as you don't change it you can use it mass times),
        // or make sure the object this method returns can only be used by the method caller.
        public static List<TcDriveBase.DSParameterType> GetDatabaseParameters(TcDriveBase.DSMotorType dsMotorType)
        {
            // The list starts empty, so a null motor type, an unknown data sheet or missing
            // parametersets give an empty list rather than null.
            List<TcDriveBase.DSParameterType> res = new List<TcDriveBase.DSParameterType>();
            if (dsMotorType != null)
            {
                // The data sheet is resolved through the motor pool singleton from the motor type
                // itself, not from an order code.
                TcDriveBase.MotorDataSheet msheet = TcDriveBase.MotorPool.Instance.LookupMotorDataSheet(dsMotorType);
                if (msheet != null)
                {
                    // get em params
                    if (msheet.Parametersets != null)
                    {
                        // Only the first electric motor parameterset whose ElectricMotorType
                        // equals the motor's is used; any later match is ignored.
                        TcDriveBase.DSParametersetType emps = msheet.Parametersets.ElectricMotorParameterset.FirstOrDefault(ep => ep.ElectricMotorType == dsMotorType.ElectricMotorType);
                        if (emps != null)
                        {
                            foreach (TcDriveBase.DSParameterType dsp in emps.Parameter)
                            {
                                // Each parameter goes through BaseTypeSerializer.Clone before it
                                // is added, whereas GetFeedbackDatabaseParameters and
                                // GetBrakeDatabaseParameters add the parameter objects they are
                                // given.
                                res.Add(BaseTypeSerializer.Clone(dsp));
                            }
                        }
                    }

                    // get amp params
                    if (msheet.Parametersets != null && msheet.Parametersets.AssemblyParameterset != null)
                    {
                        // Assembly parameters are matched on the motor's AssemblyType and appended
                        // after the electric motor parameters, so the list holds motor entries
                        // first and amplifier entries second.
                        TcDriveBase.MotorDataSheetParametersetsAssemblyParameterset aps = msheet.Parametersets.AssemblyParameterset.FirstOrDefault(ap => ap.AssemblyType == dsMotorType.AssemblyType);
                        if (aps != null)
                        {
                            foreach (TcDriveBase.DSParameterType dsp in aps.Parameter)
                            {
                                res.Add(BaseTypeSerializer.Clone(dsp));
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Returns true unless all three hold: the revision matches the AX5xxx pattern, a feedback
        /// is given, and the AX5000 feedback pool has no entry for its order code. For example, a
        /// revision that does not match gives true whatever fd is. Regex.IsMatch throws on a null
        /// input, so productRevision must not be null.
        /// </summary>
        public static bool IsFeedbackTypeConsistentForDrive(string productRevision, TcDriveBase.FeedbackType fd)
        {
            return Regex.IsMatch(productRevision, AX5xxx) == false || fd == null || AX5000FeedbackPool.Instance.GetXmlFeedbackType(fd.OrderCode) != null;
        }

        // returns the database param list.
        // NOTE not thread-safe. global database access (singletons), the returned types these singletons reference need to be fully allocated for thread safety.
        // (to sum it up: the object this method returns : as long as you don't change it you can use it mass times),
        // or make sure the object this method returns can only be used by the method caller.
        public static List<TcDriveBase.FeedbackParameterType> GetFeedbackDatabaseParameters(string orderCode)
        {
            // An order code found in no data sheet, or whose sheet has no matching parameterset,
            // gives an empty list.
            List<TcDriveBase.FeedbackParameterType> res = new List<TcDriveBase.FeedbackParameterType>();
            // The first data sheet that contains any feedback with this order code is chosen, and
            // the feedback is then looked up again inside that sheet.
            TcDriveBase.FeedbacksDataSheet d = TcDriveBase.FeedbacksPool.Instance.DataSheetList.FirstOrDefault(sheet =>
                sheet.Feedbacks.FirstOrDefault(f =>
                    f.OrderCode == orderCode) != null);
            if (d != null)
            {
                // get fb:  <FeedbackType>AFB1000</FeedbackType>
                TcDriveBase.FeedbackType fb = d.Feedbacks.FirstOrDefault(f => f.OrderCode == orderCode);
                if (fb != null)
                {

                    // The parameterset is chosen by the feedback's ElectricFeedbackType, so
                    // feedbacks that share an electric type get the same parameter set.
                    TcDriveBase.FeedbackParametersetType fps = d.Parametersets.FirstOrDefault(ep => ep.ElectricFeedbackType == fb.ElectricFeedbackType);
                    if (fps != null)
                    {
                        foreach (var p in fps.Parameter)
                        {
                            // The parameter objects of the pool's parameterset are added as they
                            // are, not cloned, so changing them changes the pool's data.
                            res.Add(p);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Gets the standard brake parameters out of motor db parameters (BrakeVoltage, ..). 
        /// NOTE not thread-safe. global database access (singletons), the returned types these singletons reference need to be fully allocated for thread safety.
        /// (to sum it up: the object this method returns : as long as you don't change it you can use it mass times)
        /// or make sure the object this method returns can only be used by the method caller.
        /// </summary>
        /// <param name="motorDatabaseParameters"></param>
        /// <returns></returns>
        public static List<TcDriveBase.DSParameterType> GetBrakeDatabaseParameters(List<TcDriveBase.DSParameterType> motorDatabaseParameters)
        {
            // A null input list gives an empty result rather than null.
            List<TcDriveBase.DSParameterType> res = new List<TcDriveBase.DSParameterType>();
            if (motorDatabaseParameters != null)
            {
                foreach (TcDriveBase.DSParameterType p in motorDatabaseParameters)
                {
                    // Exactly nine parameter names are kept. The input order is kept, and
                    // duplicates in the input stay duplicated.
                    if (p.Name == TcDriveBase.DataNameType.BrakeType ||
                        p.Name == TcDriveBase.DataNameType.BrakeVoltage ||
                        p.Name == TcDriveBase.DataNameType.BrakeCurrent ||
                        p.Name == TcDriveBase.DataNameType.QBrakeMotor ||
                        p.Name == TcDriveBase.DataNameType.MaximalAngularAcceleration ||
                        p.Name == TcDriveBase.DataNameType.MaximalAxialMotorLoad ||
                        p.Name == TcDriveBase.DataNameType.MaximalTorsionalMotorLoad ||
                        p.Name == TcDriveBase.DataNameType.MaximumRadialMotorLoad ||
                        p.Name == TcDriveBase.DataNameType.MaximalMotorMoment)
                    {
                        // The same objects as in the input list are added, so the brake list and
                        // the motor parameter list share entries.
                        res.Add(p);
                    }
                }
            }

            return res;
        }

        internal DMMotorType TryLookupDMMotorType(DMInverterChannelType drvChannel, int nBlock, string motorOrderCode)
        {
            // Data sheets are searched in pool order, and the first motor with a matching order
            // code wins; null is returned if no sheet has it.
            foreach (TcDriveBase.MotorDataSheet d in TcDriveBase.MotorPool.Instance.MotorDataSheetList)
            {
                TcDriveBase.DSMotorType m = d.Motors.FirstOrDefault(mt => mt.OrderCode == motorOrderCode);
                if (m != null)
                {
                    // The motor's parameter list comes from GetDatabaseParameters, which looks up
                    // the same data sheet again through the motor type.
                    DMMotorType dmMotor = new DMMotorType()
                    {
                        DatabaseType = m,
                        DatabaseParameters = DriveLogic.GetDatabaseParameters(m)
                    };
                    // The parameterset id and the simulation default are only set for asynchronous
                    // motors; other motors keep the defaults of DMMotorType.
                    if (dmMotor.AsynchronAcMotorDatabase != null)
                    {
                        dmMotor.CurrentConfigParasetId = nBlock;
                        // The product revision is read from the root drive of the channel, so
                        // drvChannel must be non-null for asynchronous motors.
                        string productRevision = drvChannel.GetRootDMDrive().ProductRevision;
                        if (string.IsNullOrEmpty(productRevision) == false)
                        {
                            // The default is true when the revision matches any of the AX8xxx,
                            // AMP8xxx, MD8xxx or MD6xxx patterns. InternalSelectMotor combines it
                            // with UFControl mode to add a simulated commutation feedback.
                            dmMotor.HasSimulationFeedbackAsDefault = Regex.IsMatch(productRevision, AX8xxx) || Regex.IsMatch(productRevision, AMP8xxx) || Regex.IsMatch(productRevision, MD8xxx) || Regex.IsMatch(productRevision, MD6xxx);
                        }
                    }
                    return dmMotor;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the feedback data sheets in pool order and wraps the first feedback with this
        /// order code, or returns null if none matches.
        /// </summary>
        internal DMFeedbackType TryLookupDMFeedbackType(string feedbackOrderCode, FeedbackTypeFeedbackUse feedbackUse)
        {
            foreach (TcDriveBase.FeedbacksDataSheet d in TcDriveBase.FeedbacksPool.Instance.DataSheetList)
            {
                // get fb straight:  <Feedback>AFB1000</Feedback>
                TcDriveBase.FeedbackType fd = d.Feedbacks.FirstOrDefault(
                    f => f.OrderCode == feedbackOrderCode);
                if (fd != null)
                {
                    // GetFeedbackDatabaseParameters repeats its own search over all sheets for the
                    // same order code to build the parameter list.
                    return new DMFeedbackType
                    {
                        FeedbackUse = feedbackUse,
                        DatabaseType = fd,
                        DatabaseParameters = DriveLogic.GetFeedbackDatabaseParameters(fd.OrderCode)
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the brake resistance data sheets in pool order for the first resistor with this
        /// order code, or returns null.
        /// </summary>
        internal ExternalBrakeResistorType TryLookupExternalBrakeResistorType(string extBROrderCode)
        {
            foreach (TcDriveBase.BrakeResistancesDataSheet d in TcDriveBase.BrakeResistancePool.Instance.DataSheetList)
            {
                TcDriveBase.BrakeResistanceType br = d.BrakeResistances.FirstOrDefault(
                    m => m.OrderCode == extBROrderCode);
                if (br != null)
                {
                    ExternalBrakeResistorType extbr = new ExternalBrakeResistorType
                    {
                        DatabaseType = br
                    };
                    // A null or empty Parameter array leaves DatabaseParameters as
                    // ExternalBrakeResistorType initializes it, rather than as an empty list.
                    if (br.Parameter?.Length > 0)
                    {
                        extbr.DatabaseParameters = new List<TcDriveBase.BrakeResistanceParameterType>();
                        extbr.DatabaseParameters.AddRange(br.Parameter);
                    }
                    return extbr;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks whether the external brake resistance is well suitable for the drive. Besides the basic check by <see cref="DriveLogic.IsBrakeResistancePossibleForDrive"/>,
        /// the extra Xml attributes are also verified.
        /// </summary>
        /// <param name="br"></param>
        /// <param name="drvMdule"></param>
        /// <param name="allowedResistanceRange"></param>
        /// <param name="allowedPowerRange"></param>
        /// <param name="isStrict"></param>
        /// <returns></returns>
        public static bool IsExternalBrakeResistorPossibleForDrive(TcDriveBase.BrakeResistanceType br, TcDriveBase.Models.DriveModule drvMdule, Tuple<double, double> allowedResistanceRange, Tuple<double, double> allowedPowerRange, bool isStrict = false)
        {
            // The result stays false when the drive module or the resistor is null, or when no
            // model can be created.
            bool res = false;
            if (drvMdule != null && br != null)
            {
                TcDriveBase.Models.BrakeResistanceModel brModel = TcDriveBase.Models.BrakeResistanceModel.createBrakeResistanceModel(br, true);
                if (brModel != null)
                {
                    // The primary check is the model's own list of compatible drives, keyed by the
                    // module's general order code; a match returns true without any range checks.
                    res = brModel.isCompatibleDrive(drvMdule.GeneralOrderCode);
                    // In strict mode, or when the compatibility list already accepted the drive,
                    // the fallback below is skipped.
                    if (isStrict == false && res == false)
                    {
                        // The fallback range check only applies to order codes that match the
                        // AX8xxx, AX5xxx or MD6xxx patterns, and only to resistors whose usage is
                        // External.
                        if (Regex.IsMatch(drvMdule.GeneralOrderCode, AX8xxx) || Regex.IsMatch(drvMdule.GeneralOrderCode, AX5xxx) || Regex.IsMatch(drvMdule.GeneralOrderCode, MD6xxx))
                        {
                            // check power / resistance range
                            if (brModel != null && brModel.BrakeResistanceUsage == TcDriveBase.Models.UsageEnum.External)
                            {
                                // Both values are nullable SI values; a resistor without a
                                // resistance value leaves the result false.
                                double? extResistance = brModel.Resistance?.ValueInSI;
                                double? extPower = brModel.NominalPower?.ValueInSI;
                                if (extResistance.HasValue)
                                {
                                    // The drive's chopper minimum resistance must be known, and
                                    // the external resistance must be at least that value.
                                    if (drvMdule.ChopperMinResistance?.ValueInSI is double voute && extResistance.Value >= voute)
                                    {
                                        // Lifted comparisons with a null operand are false. So an
                                        // unknown infeed current passes, while a current of 60 or
                                        // more needs a known power of at least 1000. For example,
                                        // 80 with 800 gives false, and 40 with no power gives
                                        // true.
                                        res = !(drvMdule.InfeedContCurrent?.ValueInSI >= 60) || extPower >= 1000;
                                        if (res)
                                        {
                                            // Both ranges must be given, and the bounds are
                                            // inclusive. A resistor with no nominal power fails
                                            // here because the comparisons with null are false.
                                            res = allowedResistanceRange != null &&
                                                extResistance.Value >= allowedResistanceRange.Item1 && extResistance.Value <= allowedResistanceRange.Item2 &&
                                                allowedPowerRange != null &&
                                                extPower >= allowedPowerRange.Item1 && extPower <= allowedPowerRange.Item2;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Resets the motor.
        /// </summary>
        /// <param name="drvChannel">The DM inverter channel.</param>
        /// <param name="raiseNotification"></param>
        /// <param name="shouldResetSlot"></param>
        /// <param name="nBlock">Only resets the block with this number, for motor changing/replacing the parameterset resets.</param>
        /// <returns></returns>
        public long ResetMotor(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, bool raiseNotification, bool shouldResetSlot)
        {
            // 1 is returned unchanged when drvChannel is null or has no block at nBlock.
            long ret = 1;
            if (drvChannel != null)
            {
                // Block?.Count is null for a missing list, and the comparison is then false, so no
                // block is touched.
                if (drvChannel.Block?.Count > nBlock)
                {
                    DMInverterChannelTypeBlock blk = drvChannel.Block[nBlock];
                    // A block without a motor database type gives 519, and nothing in it is
                    // changed.
                    TcDriveBase.DSMotorType m = blk?.Motor?.DatabaseType;
                    if (m != null)
                    {
                        int nActChanges = 0; // Checks if some actually have been performed by means of the PLC
                        if (tcLogic != null)
                        {
                            // The result code is the one from the PLC-side motor reset, and a
                            // later feedback reset does not change it; without tcLogic, ret stays
                            // 1 even though the block is cleared.
                            ret = tcLogic.ResetChannelMotor(drvChannel, nBlock, shouldResetSlot);
                            if (ret == 0)
                            {
                                nActChanges++;
                            }
                        }
                        // The brake is cleared only when the motor being removed declares one.
                        if (m.HasBrake)
                        {
                            blk.Brake = null;
                        }
                        // Remove the according Feedback, after resetting the InverterChannel.Feedback[Commutation]
                        if (blk.Feedback != null)
                        {
                            // Only the commutation feedback is considered; feedbacks with other
                            // uses stay on the block.
                            DMFeedbackType commFeedbType = blk.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                            if (commFeedbType != null)
                            {
                                // a motor without feedback (only Stepper Motors) may offer no commFb;
                                // in such case a simFb for Commutation is added in SelectMotor()
                                if (!string.IsNullOrEmpty(m.MotorfeedbackType) ||
                                    commFeedbType.IsSimulation) // ... , motor stipulates it
                                {
                                    // The PLC-side feedback reset counts as a change whatever it
                                    // returns.
                                    if (tcLogic != null)
                                    {
                                        tcLogic.ResetChannelFeedback(drvChannel, nBlock, FeedbackTypeFeedbackUse.Commutation, shouldResetSlot);
                                        nActChanges++;
                                    }
                                    // The feedback is removed from the block whether or not a
                                    // TwinCATLogic was given.
                                    blk.Feedback.Remove(commFeedbType);
                                    commFeedbType = null;
                                }
                            }
                        }
                        // The motor is cleared last, after the brake and feedback decisions that
                        // read its database type through m.
                        blk.Motor = null;

                        // nActChanges can only be above zero when tcLogic was non-null, so
                        // InitReset here always has a TwinCATLogic.
                        if (nActChanges > 0)
                        {
                            // adjust ControlParameters
                            tcLogic.InitReset(drvChannel, false);
                        }

                        // Callers such as InternalSelectMotor pass false to suppress this
                        // notification, because they raise their own later.
                        if (raiseNotification)
                        {
                            NotifyDataContentChanged(drvChannel);
                        }
                    }
                    else
                    {
                        ret = 519;
                    }
                }
            }
            // On success this is 0 from ResetChannelMotor; otherwise it is 1, 519 or the PLC error
            // code.
            return ret;
        }

        public long SelectMotor(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, DMMotorType dmMotorType, DMFeedbackType dmFeedbackType, string feedbackSN, bool checkmaxDclinkVoltageSuitable, bool raiseNotification)
        {
            // The result stays 1 when drvChannel or tcLogic is null, because nothing is attempted.
            long ret = 1;
            try
            {
                if (drvChannel != null && tcLogic != null)
                {
                    bool isSelectMotor = true;
                    // check for the motor suitability, suitable if motor's MaxDcLinkVoltage (attribute of SynchronAcMotor) is >= power supply's MaximumDcLinkVoltage (attribute of PowerSupply) 
                    if (checkmaxDclinkVoltageSuitable)
                    {
                        // The check reads dmMotorType.SynchronAcMotorDatabase, so a null
                        // dmMotorType throws here. The catch below reports it and ret stays 1.
                        var ret1 = CheckIfMotorMaxDcLinkgVoltageSuitable(dmMotorType.SynchronAcMotorDatabase, drvChannel.GetRootDMDrive().DataBaseModel, GetMaxDclinkVoltageBasedonPowerSupply(drvChannel), tcLogic.CurrentCulture);
                        if (ret1.IsValid is false)
                        {
                            // 515 marks a motor whose DC-link voltage check failed, and the motor
                            // is then not selected at all.
                            ret = 515;
                        }
                        isSelectMotor = ret1.IsValid;
                    }

                    if (isSelectMotor)
                    {
                        // This path never saves NC parameters and never resets the slot.
                        ret = InternalSelectMotor(tcLogic, drvChannel, nBlock, dmMotorType, dmFeedbackType, feedbackSN, false, false);
                        // Only a result of 0 leads to InitReset and the notification. A 257 from a
                        // missing motor feedback skips them, even though the motor was loaded.
                        if (ret == 0)
                        {
                            // adjust ControlParameters
                            tcLogic.InitReset(drvChannel, false);

                            if (raiseNotification)
                            {
                                NotifyDataContentChanged(drvChannel);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported and not rethrown; the caller gets whatever ret held when
                // the exception occurred.
                WriteReport(ex, GetReportSrc(drvChannel));
            }

            return ret;
        }

        private long InternalSelectMotor(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, DMMotorType dmMotorType, DMFeedbackType dmFeedbackType, string feedbackSN, bool bSaveNcSettings, bool shouldResetSlot)
        {
            long ret = 1;
            try
            {
                if (drvChannel != null)
                {
                    // The previous motor, its brake and possibly its commutation feedback are
                    // cleared first; the reset's result is ignored and its notification
                    // suppressed.
                    this.ResetMotor(tcLogic, drvChannel, nBlock, false, shouldResetSlot);
                    if (dmMotorType != null && dmMotorType.DatabaseType != null)
                    {
                        if (!string.IsNullOrEmpty(dmMotorType.DatabaseType.MotorfeedbackType) || dmFeedbackType != null) // the motor itself can have build in feedback set; delete the commutation feedback
                        {
                            this.ResetFeedbeck(tcLogic, drvChannel, nBlock, FeedbackTypeFeedbackUse.Commutation, false, false);
                        }
                    }

                    TcDMDrive rootDrv = drvChannel.GetRootDMDrive();

                    // EnsureInitBlocks is called before Block is indexed with nBlock.
                    EnsureInitBlocks(drvChannel, rootDrv);
                    DMInverterChannelTypeBlock blk = drvChannel.Block[nBlock];

                    if (blk != null)
                    {
                        // The block holds the caller's DMMotorType object itself, so later changes
                        // to dmMotorType, such as the control mode switch below, also show in
                        // blk.Motor.
                        blk.Motor = dmMotorType;
                        if (blk.Controller != null)
                        {
                            // The controller sub-objects follow the motor kind. Asynchron exists
                            // only for asynchronous motors and Stepper only for stepper motors,
                            // and an existing sub-object is reused with only its mode updated.
                            if (dmMotorType.AsynchronAcMotorDatabase != null)
                            {
                                if (blk.Controller.Asynchron == null)
                                {
                                    blk.Controller.Asynchron = new ControllerTypeAsynchron(nBlock);
                                }
                                blk.Controller.Asynchron.ICtrlMode = dmMotorType.AsynchronICtrlMode;
                            }
                            else
                            {
                                blk.Controller.Asynchron = null;
                            }
                            if (dmMotorType.RotaryStepperMotorDatabase != null)
                            {
                                if (blk.Controller.Stepper == null)
                                {
                                    blk.Controller.Stepper = new ControllerTypeStepper();
                                }
                                blk.Controller.Stepper.ControlMode = dmMotorType.StepperControlMode;
                            }
                            else
                            {
                                blk.Controller.Stepper = null;
                            }
                        }

                        TcDriveBase.DSMotorType dsm = null;
                        if (dmMotorType != null)
                        {
                            dsm = dmMotorType.DatabaseType;
                            if (dsm != null)
                            {
                                // Sensorless mode is kept only for SyncRot construction; any other
                                // synchronous motor is switched to DaldaRelWithFeedback.
                                if (dmMotorType.SynchronICtrlMode == SynchronDaldaRelMode.Sensorless &&
                                    dsm.ConstructType != TcDriveBase.ConstrTypeType.SyncRot)
                                {// use feedback for essential types
                                    dmMotorType.SynchronICtrlMode = SynchronDaldaRelMode.DaldaRelWithFeedback;
                                    blk.Motor.SynchronICtrlMode = dmMotorType.SynchronICtrlMode;
                                }

                                // && binds tighter than ||, so this reads (simulation default and
                                // UFControl) or Sensorless. A Sensorless motor gets a simulated
                                // commutation feedback whatever its simulation default is.
                                if (dmMotorType.HasSimulationFeedbackAsDefault && dmMotorType.AsynchronICtrlMode == AsynchronDaldaRelMode.UFControl || // i*frequency only
                                    dmMotorType.SynchronICtrlMode == SynchronDaldaRelMode.Sensorless) // psi*cosphi
                                {
                                    DMFeedbackType comFb = blk.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                                    // A real commutation feedback left on the block is removed so
                                    // that the simulated one replaces it.
                                    if (comFb != null && comFb.IsSimulation == false)
                                    {
                                        // It should be an old feedback
                                        blk.Feedback.Remove(comFb);
                                        comFb = null;
                                    }
                                    if (comFb == null)
                                    {
                                        // The simulated feedback's database type only carries
                                        // IsRotary, copied from the motor.
                                        comFb = new DMFeedbackType
                                        {
                                            IsSimulation = true,
                                            FeedbackUse = FeedbackTypeFeedbackUse.Commutation,
                                            DatabaseType = new TcDriveBase.FeedbackType()
                                            {
                                                IsRotary = dsm.IsRotary // no other param is essential
                                            }
                                        };
                                        blk.Feedback.Add(comFb);
                                    }
                                }
                            }
                        }

                        if (dsm != null)
                        {
                            // check feedback
                            if (!string.IsNullOrEmpty(dsm.MotorfeedbackType))
                            {
                                // If a commutation feedback already exists, for example the
                                // simulated one just added, neither the caller's feedback nor the
                                // motor's own feedback is attached.
                                DMFeedbackType commFb = blk.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                                if (commFb == null)
                                {
                                    // if param is given ....
                                    if (dmFeedbackType != null)
                                    {
                                        // The caller's feedback is forced to Commutation use; its
                                        // order code is not compared with the motor's
                                        // MotorfeedbackType.
                                        dmFeedbackType.FeedbackUse = FeedbackTypeFeedbackUse.Commutation;
                                        blk.Feedback.Add(dmFeedbackType);
                                    }
                                    else
                                    {
                                        // Without a caller feedback, the motor's own feedback
                                        // order code is looked up across all feedback data sheets,
                                        // and the first sheet that contains it is used.
                                        TcDriveBase.FeedbacksDataSheet d = TcDriveBase.FeedbacksPool.Instance.DataSheetList.FirstOrDefault(sheet => sheet.Feedbacks.FirstOrDefault(f => f.OrderCode == dsm.MotorfeedbackType) != null);
                                        if (d != null)
                                        {
                                            // ok the motor claims a fb; this fb is not configured yet
                                            commFb = new DMFeedbackType
                                            {
                                                DataSource = DMDataSource.Database
                                            };
                                            commFb.FeedbackUse = FeedbackTypeFeedbackUse.Commutation;
                                            // feedbackSN is only applied on this path; a feedback
                                            // supplied by the caller keeps its own serial number.
                                            commFb.SerialNo = feedbackSN;
                                            commFb.DatabaseType = d.Feedbacks.FirstOrDefault(f => f.OrderCode == dsm.MotorfeedbackType);
                                            commFb.DatabaseParameters = DriveLogic.GetFeedbackDatabaseParameters(dsm.MotorfeedbackType);
                                            blk.Feedback.Add(commFb);
                                        }
                                        else
                                        {
                                            // 257 marks a motor whose feedback is not in the pool;
                                            // processing goes on, so the motor and brake are still
                                            // set.
                                            ret = 257;
                                        }
                                    }
                                }
                            }

                            // check brake
                            if (dsm.HasBrake)
                            {
                                // The brake database type is built from the motor, and its
                                // parameters are filtered from the motor's parameter list.
                                TcDriveBase.DSBrakeType b = new TcDriveBase.DSBrakeType(dsm);
                                DMBrakeType dmb = new DMBrakeType();
                                dmb.DatabaseType = b;
                                dmb.DatabaseParameters = GetBrakeDatabaseParameters(dmMotorType.DatabaseParameters);
                                TcDriveBase.DSParameterType dsp = dmb.DatabaseParameters.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.BrakeType);
                                // HoldingBrake is the default when the BrakeType parameter is
                                // missing, has no data or has no numeric value.
                                TcDriveBase.BrakeTypeType btt = TcDriveBase.BrakeTypeType.HoldingBrake;
                                if (dsp != null && dsp.Data != null)
                                {
                                    double? ubt = DMUtil.GetDoubleValue(dsp.Data);
                                    if (ubt.HasValue)
                                    {
                                        // The double is truncated to int and then cast to the
                                        // enum, so 1.0 gives enum value 1; the cast does not check
                                        // that the value is defined.
                                        btt = (TcDriveBase.BrakeTypeType)(int)ubt.Value;
                                    }
                                }

                                b.BrakeType = btt;
                                blk.Brake = dmb;
                            }
                            else
                            {
                                blk.Brake = null;
                            }
                            // AdjustLoad runs after the motor and brake are set on the block.
                            this.AdjustLoad(rootDrv, blk, true); // Handle with CARE!
                            if (tcLogic != null)
                            {
                                // The motor is loaded even without its own feedback, and 257 stays the result.
                                long retFeedback = ret;
                                TcDriveBase.MainSupplyType mst = TcDriveBase.MainSupplyType.PHASE_1_AC;
                                double domp = 0;
                                // GetPowerSupplySettings fills the supply type and the voltage
                                // through the ref arguments; the voltage is then wrapped as
                                // millivolts.
                                GetPowerSupplySettings(drvChannel, ref domp, ref mst, true);
                                MDDouble effUmain = GetEffectiveUmainForMotorControl(drvChannel);
                                // The PLC result overwrites ret, including a 257 set above;
                                // retFeedback keeps that earlier value.
                                ret = tcLogic.SetChannelMotor(drvChannel, nBlock, mst, new MDDouble(domp, new VoltageUnit(VoltageUnit.VoltageUnitEnum.millivolt)), effUmain);
                                if (ret == 0)
                                {
                                    // The drive is saved and stored only when the PLC accepted the
                                    // motor.
                                    SaveAndStore(rootDrv, null, true, false);
                                    // The NC axis configuration is only updated for block 0; other
                                    // parameter blocks skip it.
                                    if (nBlock == 0)
                                    {
                                        MDDouble umainForFc = GetEffectiveUmainForMotorControl(drvChannel);
                                        NcAxisDefWrapper adw = tcLogic.UpdateNcAxisDefWrapperConfig(drvChannel, nBlock, umainForFc, true, 1d).Item1;
                                        // SelectMotor always passes false for bSaveNcSettings, so
                                        // the NC parameters are only saved on other call paths.
                                        if (bSaveNcSettings && adw != null)
                                        {
                                            tcLogic.SaveNcParameter(drvChannel, adw, null);
                                        }
                                    }
                                    WriteReport(string.Format("succeeded to load motor '{0}'", dsm.OrderCode), ReportType.Information, GetReportSrc(drvChannel));
                                    // After a successful load, 257 is restored so the caller
                                    // learns that the motor's feedback was missing; a failed load
                                    // returns the PLC code instead.
                                    if (retFeedback == 257)
                                    {
                                        ret = retFeedback;
                                    }
                                }
                                else
                                {
                                    WriteReport(string.Format("failed to load motor '{0}'", dsm.OrderCode), ReportType.Error, GetReportSrc(drvChannel));
                                }
                            }
                        }
                        else
                        {
                            // 256 is returned when the motor has no database type; the block still
                            // holds the given motor object.
                            ret = 256;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported under the channel's report source and not rethrown, and
                // ret keeps its last value.
                WriteReport(ex, GetReportSrc(drvChannel));
            }
            return ret;
        }

        #endregion Methods

    }
}
