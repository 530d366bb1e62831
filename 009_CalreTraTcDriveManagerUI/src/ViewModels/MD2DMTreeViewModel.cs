/*
 * Builds a display tree from a TcMD2TcDM project, with DC links, then drive modules, then axes.
 * Each node constructor stores its model and then calls LoadChildren, so the whole tree is created
 * eagerly; axis nodes are the leaves. Axis nodes build a multi-line Info text from the axis sizing
 * values and set IsErrInfo when no motor is given or the motor order code is absent from the motor
 * pool. GetDMInverterChannelTypeBlock turns an axis into a new DMInverterChannelTypeBlock with
 * motor, feedback, brake and load settings taken from the pools and the axis.
 * GetFeedConstantAndGearRatio splits a parsed feed constant expression into feed constant and gear
 * ratio, and both the Info text and the conversion use it.
 */
using System;
using System.Linq;
using System.Globalization;

using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.FcnParse;
using TcDriveManagerLib = CalreTra.TcDriveManagerLib;
using TcDriveBase = CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Helper.Exchange;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MD2DMPrjTreeViewModel : TreeViewItemViewModel
    {
        private TcMD2TcDM md2dmPrj = null;

        /// <summary>
        /// The base receives null as parent, so this node is the tree root.
        /// </summary>
        public MD2DMPrjTreeViewModel(string md2dmPrjFullPath, TcMD2TcDM md2dmPrj)
            : base(null)
        {
            this.md2dmPrj = md2dmPrj;
            this.MD2DMPrjFullPath = md2dmPrjFullPath;
            if (md2dmPrj != null)
            {
                Text = md2dmPrj.Name;
                Info = md2dmPrjFullPath;
            }

            // Runs after md2dmPrj is assigned; called earlier, LoadChildren would see null and add
            // no DC links.
            LoadChildren();
        }

        /// <summary>
        /// A null project adds no children and leaves Text and Info at their defaults.
        /// </summary>
        protected override void LoadChildren()
        {
            if (md2dmPrj != null)
            {
                foreach (var dcLink in md2dmPrj.DcLinks)
                {
                    Children.Add(new MD2DMDCLinkTreeViewModel(this, dcLink));
                }
            }
        }

        public TcMD2TcDM MD2DMPrj
        {
            get { return md2dmPrj; }
        }

        public string MD2DMPrjFullPath
        {
            get;
            private set;
        }
    }

    public class MD2DMDCLinkTreeViewModel : TreeViewItemViewModel
    {
        private DcLink md2dmDcink;
        public MD2DMDCLinkTreeViewModel(MD2DMPrjTreeViewModel md2dmPrj, DcLink md2dmDclink)
            : base(md2dmPrj)
        {
            md2dmDcink = md2dmDclink;
            if (md2dmDcink != null)
            {
                // Text is the link name, then UMain formatted in the installed UI culture, then
                // SupplyType cast to MainSupplyType so the enum member name is printed instead of
                // the raw number.
                Text = $"{md2dmDcink.Name}: {md2dmDcink.UMain.ToString(System.Globalization.CultureInfo.InstalledUICulture)} {(CalreTra.TcDriveBase.MainSupplyType)md2dmDcink.SupplyType}";
            }

            LoadChildren();
        }

        protected override void LoadChildren()
        {
            if (md2dmDcink != null)
            {
                foreach (var driveModule in md2dmDcink.Drives)
                {
                    Children.Add(new MD2DMDriveModuleTreeViewModel(this, driveModule));
                }
            }
        }

        public DcLink MD2DMDcLink
        {
            get
            {
                return md2dmDcink;
            }
        }
    }

    public class MD2DMDriveModuleTreeViewModel : TreeViewItemViewModel
    {
        private DriveModule md2dmDriveModule;
        public MD2DMDriveModuleTreeViewModel(MD2DMDCLinkTreeViewModel parent, DriveModule md2dmDriveModule)
            : base(parent)
        {
            this.md2dmDriveModule = md2dmDriveModule;
            if (md2dmDriveModule != null)
            {
                // The order code is the label; a brake resistance is appended only when its string
                // is non-empty.
                Text = md2dmDriveModule.OrderCode;
                if (!String.IsNullOrEmpty(md2dmDriveModule.BrakeResistance))
                {
                    Text += string.Format(" BrakeResistance: {0}", md2dmDriveModule.BrakeResistance);
                }
            }

            LoadChildren();
        }

        protected override void LoadChildren()
        {
            if (md2dmDriveModule != null)
            {
                // nChn is the zero-based position in Channels, so the first axis becomes channel
                // 0. This index is what GetInvChnText turns into the channel label.
                int nChn = 0;
                foreach (var axis in md2dmDriveModule.Channels)
                {
                    Children.Add(new MD2DMAxisTreeViewModel(this, axis, nChn));
                    nChn += 1;
                }
            }
        }

        public DriveModule MD2dDMriveModule
        {
            get
            {
                return md2dmDriveModule;
            }
        }
    }

    public class MD2DMAxisTreeViewModel : TreeViewItemViewModel
    {
        private Axis md2dmAxis;
        private int nChn;

        public MD2DMAxisTreeViewModel(MD2DMDriveModuleTreeViewModel parent, Axis md2dmAxis, int nChn)
            : base(parent)
        {
            this.md2dmAxis = md2dmAxis;
            this.nChn = nChn;
            // A null axis leaves Text and Info unset, and SetInfo is not called.
            if (md2dmAxis != null)
            {
                Text = String.Format("{0} ({1})", CalreTra.TcDriveManagerLib.DriveLogic.GetInvChnText(nChn), md2dmAxis.Name);
                SetInfo(md2dmAxis);
            }
        }

        /// <summary>
        /// The text starts with the node Text and a colon, then one tab-indented line per value
        /// that is present. The velocity line has no line ending, so each error line starts with
        /// its own "\r\n". Any exception is swallowed, and Info then keeps its previous value.
        /// </summary>
        private void SetInfo(Axis md2dmAxis)
        {
            try
            {
                if (md2dmAxis != null)
                {
                    TcDriveBase.DSMotorType dSMotorType = null;
                    var info = new System.Text.StringBuilder();
                    info.AppendLine(Text + ":");

                    if (!string.IsNullOrEmpty(md2dmAxis.Motor))
                    {
                        info.AppendFormat("\t" + TcDriveManagerUI.Culture.Strings.Motor + ": {0}\r\n", md2dmAxis.Motor);
                        // Takes the first pool model whose OrderCode equals the axis motor; null
                        // means the motor is not in the pool, which the error check below reports.
                        dSMotorType = CalreTra.TcDriveBase.Helper.MotorPoolExtra.Instance.ModelList.FirstOrDefault(d => d.OrderCode == md2dmAxis.Motor);
                    }
                    if (md2dmAxis.Feedconstant != null || md2dmAxis.GearRatio != null)
                    {
                        // The feed constant value comes first and the unit text is appended
                        // directly after it.
                        info.AppendFormat("\t" + TcDriveManagerUI.Culture.Strings.Feed_constant + ": {0}", GetFeedConstantText(md2dmAxis.Feedconstant, md2dmAxis.GearRatio));
                        if (md2dmAxis.FeedconstantUnit != null)
                            info.Append(md2dmAxis.FeedconstantUnit.Text);
                        info.AppendLine();
                    }
                    if (md2dmAxis.MaxInertia != null)
                    {
                        info.AppendFormat("\t" + TcDriveManagerUI.Culture.Strings.Max_load_inertia_reflected_on_ + ": {0}\r\n", md2dmAxis.MaxInertia.ToString(Culture));
                    }
                    if (md2dmAxis.MaxTorque != null)
                    {
                        info.AppendFormat("\t" + TcDriveManagerUI.Culture.Strings.Max_mechanical_torque_on_motor + ": {0}\r\n", md2dmAxis.MaxTorque.ToString(Culture));
                    }
                    if (md2dmAxis.MaxVelocityMotor != null)
                    {
                        info.AppendFormat("\t" + TcDriveManagerUI.Culture.Strings.Max_mechanical_velocity_on_motor + ": {0}", md2dmAxis.MaxVelocityMotor.ToString(Culture));
                    }

                    // There are two error cases. A motor that is named but not found gives a
                    // "cannot be found" line; an empty motor gives "no motor is sized". Both set
                    // IsErrInfo.
                    if (!String.IsNullOrEmpty(md2dmAxis.Motor))
                    {
                        if (dSMotorType == null)
                        {
                            info.AppendLine("\r\n! " + String.Format(TcDriveManagerUI.Culture.Strings._0_can_not_be_found_in_the_data, md2dmAxis.Motor));
                            IsErrInfo = true;
                        }
                    }
                    else
                    {
                        info.AppendLine("\r\n! " + TcDriveManagerUI.Culture.Strings.No_motor_is_sized);
                        IsErrInfo = true;
                    }

                    // Info is assigned last, so a failure above leaves it unchanged even if
                    // IsErrInfo was already set.
                    Info = info.ToString();
                }
            }
            catch
            {

            }
        }

        public Axis MD2DMAxis
        {
            get
            {
                return md2dmAxis;
            }
        }

        public int ChannelNo
        {
            get { return nChn; }
        }

        /// <summary>
        /// When the gear ratio is not 1:1 the text reads "feed x (Rg:Rm) = final"; otherwise only
        /// the final value is shown.
        /// </summary>
        private string GetFeedConstantText(ParseNode fdParseNode, ParseNode grParseNode)
        {
            double feedConstant;
            TcDriveManagerLib.GearRatio gearRatio;
            double finalFeedConstant;
            GetFeedConstantAndGearRatio(fdParseNode, grParseNode, out feedConstant, out gearRatio, out finalFeedConstant);

            if (gearRatio.Rg != 1 || gearRatio.Rm != 1)
            {
                return String.Format("{0} x ({1}:{2}) = {3}",
                                    feedConstant.ToString(Culture),
                                    gearRatio.Rg.ToString(Culture),
                                    gearRatio.Rm.ToString(Culture),
                                    finalFeedConstant.ToString(Culture));
            }
            else
            {
                return finalFeedConstant.ToString(Culture);
            }
        }

        /// <summary>
        /// finalFeedConstant is always the evaluated feed constant node, or 0 for a null node.
        /// feedConstant and gearRatio are split out of the expression tree where its shape allows.
        /// </summary>
        private void GetFeedConstantAndGearRatio(ParseNode fdParseNode, ParseNode grParseNode, out double feedConstant, out TcDriveManagerLib.GearRatio gearRatio, out double finalFeedConstant)
        {
            finalFeedConstant = feedConstant = fdParseNode == null ? 0 : fdParseNode.Evaluate();
            gearRatio = new TcDriveManagerLib.GearRatio();
            if (fdParseNode != null)
            {
                // When the root is an operator node whose left operand is also an operator, the
                // inner left and right operands become Rg and Rm, and the outer right operand is
                // the feed constant. When the left operand is a leaf, the feed constant is 1 and
                // the root's two operands are Rg and Rm.
                if (fdParseNode is OperatorNode)
                {
                    var opNode = (OperatorNode)fdParseNode;
                    var lhs = opNode.Lhs;
                    if (lhs.IsOperator)
                    {
                        var opLhs = (OperatorNode)lhs;
                        gearRatio.Rg = opLhs.Lhs.Evaluate();
                        gearRatio.Rm = opLhs.Rhs.Evaluate();
                        feedConstant = opNode.Rhs.Evaluate();
                    }
                    else
                    {
                        feedConstant = 1;
                        gearRatio.Rg = opNode.Lhs.Evaluate();
                        gearRatio.Rm = opNode.Rhs.Evaluate();
                    }
                }
                else if (grParseNode != null)
                {
                    double gearRatioVaue = grParseNode.Evaluate();
                    int num = 1, denom = 1;
                    // The gear value is converted to a fraction: num goes to Rm and denom to Rg.
                    // If TryGetNumDenom yields 1/2, then Rm = 1 and Rg = 2. feedConstant becomes
                    // the product of both nodes, while finalFeedConstant keeps the feed node
                    // alone.
                    if (TcDriveManagerLib.DMUtil.TryGetNumDenom(gearRatioVaue, ref num, ref denom))
                    {
                        gearRatio.Rm = num;
                        gearRatio.Rg = denom;
                        var equ = fdParseNode * grParseNode;
                        feedConstant = equ.Evaluate();
                    }
                }
            }
        }

        /// <summary>
        /// md2dmAxis must be non-null, since Motor is read without a check. If no motor is given or
        /// the motor is not in the pool, the new block is returned without motor, feedback, brake
        /// or load.
        /// </summary>
        internal TcDriveManagerLib.DMInverterChannelTypeBlock GetDMInverterChannelTypeBlock()
        {
            TcDriveManagerLib.DMInverterChannelTypeBlock newChnBlock = new TcDriveManagerLib.DMInverterChannelTypeBlock(0);
            if (!string.IsNullOrEmpty(md2dmAxis.Motor))
            {
                var dsmotor = TcDriveBase.Helper.MotorPoolExtra.Instance.ModelList.FirstOrDefault(d => d.OrderCode == md2dmAxis.Motor);
                if (dsmotor != null)
                {
                    newChnBlock.Motor = new TcDriveManagerLib.DMMotorType();
                    newChnBlock.Motor.DatabaseType = dsmotor;
                    newChnBlock.Motor.DatabaseParameters = TcDriveManagerLib.DriveLogic.GetDatabaseParameters(dsmotor);
                    if (!String.IsNullOrEmpty(dsmotor.MotorfeedbackType))
                    {
                        // Finds the first feedback data sheet that lists a feedback with the
                        // motor's feedback order code; that feedback is then taken from the sheet.
                        var feedbackDs = TcDriveBase.FeedbacksPool.Instance.DataSheetList.FirstOrDefault(d => d.Feedbacks.FirstOrDefault(f => f.OrderCode == dsmotor.MotorfeedbackType) != null);
                        if (feedbackDs != null)
                        {
                            var feedback = new TcDriveManagerLib.DMFeedbackType();
                            feedback.FeedbackUse = TcDriveManagerLib.FeedbackTypeFeedbackUse.Commutation;
                            feedback.DataSource = TcDriveManagerLib.DMDataSource.Database;
                            feedback.FeedbackUse = TcDriveManagerLib.FeedbackTypeFeedbackUse.Commutation;
                            feedback.DatabaseType = feedbackDs.Feedbacks.FirstOrDefault(f => f.OrderCode == dsmotor.MotorfeedbackType);
                            feedback.DatabaseParameters = TcDriveManagerLib.DriveLogic.GetFeedbackDatabaseParameters(dsmotor.MotorfeedbackType);

                            newChnBlock.Feedback.Add(feedback);
                        }
                    }

                    if (!String.IsNullOrEmpty(dsmotor.MotorbrakeType))
                    {
                        var brake = new TcDriveManagerLib.DMBrakeType();
                        // The brake type is built from the motor data sheet itself.
                        brake.DatabaseType = new TcDriveBase.DSBrakeType(dsmotor);

                        newChnBlock.Brake = brake;
                    }

                    newChnBlock.CreateLoad(dsmotor.IsRotary, !dsmotor.IsRotary ||
                        dsmotor.ConstructType == TcDriveBase.ConstrTypeType.SyncLinActuator);
                    // The feed constant and gear ratio are transferred only for linear kinematics
                    // with a feed constant. A rotary motor otherwise gets 360 ° per revolution,
                    // and all other cases leave the load feed constant as CreateLoad set it.
                    if (md2dmAxis.HasLinearKinematics && md2dmAxis.Feedconstant != null)
                    {
                        ParseNode fdParseNode = md2dmAxis.Feedconstant;
                        double feedConstant;
                        TcDriveManagerLib.GearRatio gearRatio;
                        double finalFeedConstant;
                        GetFeedConstantAndGearRatio(fdParseNode, md2dmAxis.GearRatio, out feedConstant, out gearRatio, out finalFeedConstant);
                        double Rg = gearRatio.Rg;
                        double Rm = gearRatio.Rm;

                        if (md2dmAxis.FeedconstantUnit is Privalix.TcDriveCommon.Unit.LinearFeedConstantUnit)
                        {
                            newChnBlock.Load.MoveStyle = Privalix.TcDriveCommon.Unit.MoveStyle.Linear;
                            var unit = md2dmAxis.FeedconstantUnit as Privalix.TcDriveCommon.Unit.LinearFeedConstantUnit;
                            // unit is the axis's own FeedconstantUnit object, so setting UnitEnum
                            // here also changes the unit the axis reports afterwards. The value is
                            // converted from the MDDouble's unit text into mm per revolution.
                            unit.UnitEnum = Privalix.TcDriveCommon.Unit.LinearFeedConstantUnit.LinearFeedConstantUnitEnum.millimeterPerRev;

                            feedConstant = unit.ConvertFromTo(feedConstant, md2dmAxis.FeedconstantMDDouble.Unit.Text, unit.Text);

                            newChnBlock.Load.FeedConstantUnit = "mm";
                        }
                        else if (md2dmAxis.FeedconstantUnit is Privalix.TcDriveCommon.Unit.RotaryFeedConstantUnit)
                        {
                            newChnBlock.Load.MoveStyle = Privalix.TcDriveCommon.Unit.MoveStyle.Rotary;
                            var unit = md2dmAxis.FeedconstantUnit as Privalix.TcDriveCommon.Unit.RotaryFeedConstantUnit;
                            // Same as the linear case, with the axis unit object switched to
                            // degrees per revolution and the value converted into it.
                            unit.UnitEnum = Privalix.TcDriveCommon.Unit.RotaryFeedConstantUnit.RotaryFeedConstantUnitEnum.degreePerRev;

                            feedConstant = unit.ConvertFromTo(feedConstant, md2dmAxis.FeedconstantMDDouble.Unit.Text, unit.Text);

                            newChnBlock.Load.FeedConstantUnit = "°";
                        }

                        // If the unit is neither linear nor rotary, MoveStyle and the unit string
                        // stay unchanged, and the value is stored without conversion.
                        newChnBlock.Load.FeedConstant = feedConstant;

                        int num = 1, denom = 1;
                        // Rg and Rm may be fractional, so each becomes a fraction and the ratio
                        // (num/denom)/(num2/denom2) is formed as num*denom2 over denom*num2. If
                        // the fractions come out as Rg 3/2 and Rm 2/1, this gives 3 over 4. If
                        // either conversion fails, both values are truncated to long.
                        bool b1 = TcDriveManagerLib.DMUtil.TryGetNumDenom(Rg, ref num, ref denom);

                        int num2 = 1, denom2 = 1;
                        bool b2 = TcDriveManagerLib.DMUtil.TryGetNumDenom(Rm, ref num2, ref denom2);

                        long num_ = (b1 && b2 ? num * denom2 : (long)Rg);
                        long denom_ = (b1 && b2 ? denom * num2 : (long)Rm);
                        // The pair is reduced before being narrowed to int for the load and motor
                        // side gear ratio.
                        TcDriveManagerLib.DMUtil.CancellingOut(ref num_, ref denom_);

                        newChnBlock.Load.GearRatioLoadSide = (int)num_;
                        newChnBlock.Load.GearRatioMotorSide = (int)denom_;
                    }
                    else if (dsmotor.IsRotary)
                    {
                        newChnBlock.Load.FeedConstant = 360;
                        newChnBlock.Load.FeedConstantUnit = "°";
                    }
                    if (md2dmAxis.MaxInertia != null)
                    {
                        // Inertia, torque and velocity limits are copied as SI values; each is set
                        // only when the axis has it.
                        newChnBlock.Load.LoadInertiaMass = md2dmAxis.MaxInertia.ValueInSI;
                    }
                    if (md2dmAxis.MaxTorque != null)
                    {
                        newChnBlock.Load.MaxApplicationTorqueForce = md2dmAxis.MaxTorque.ValueInSI;
                    }
                    if (md2dmAxis.MaxVelocityMotor != null)
                    {
                        newChnBlock.Load.MaxApplicationSpeed = md2dmAxis.MaxVelocityMotor.ValueInSI;
                    }
                }
            }

            return newChnBlock;
        }
    }
}
