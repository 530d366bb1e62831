namespace CalreTra.TcDriveManagerLib
{
    using Privalix.TcDriveCommon.Unit;
    using CalreTra.TcDriveBase;
    using CalreTra.TcDriveBase.Models;
    using System.Collections.Generic;


    /// <summary>
    /// the input object 
    /// </summary>
    public class AxisMainInput
    {
        private DSMotorType motorModel;

        /// <summary>
        /// the motor model carrier
        /// </summary>
        public virtual DSMotorType MotorModel
        { 
            get
            {
                return motorModel ;
            }

            // Setting the model resets all four typed views first, so only the view matching the
            // new type is non-null. Null or an unlisted type leaves all of them null.
            set
            {
                motorModel = value;

                SyncMotorModel = null;
                AsyncMotorModel = null;
                BldcMotorModel = null;
                RotStepperMotorModel = null;

                if (motorModel != null)
                {
                    // Checks run in this order and the first match wins. A type deriving from two
                    // listed types only gets the earlier view.
                    if (motorModel is SynchronAcMotorModel)
                    {
                        SyncMotorModel = (SynchronAcMotorModel)value;
                    }
                    else if (motorModel is AsynchronousMotorType)
                    {
                        AsyncMotorModel = (AsynchronousMotorType)value;
                    }
                    else if (motorModel is BLDCMotorModel)
                    {
                        BldcMotorModel = (BLDCMotorModel)value;
                    }
                    else if (motorModel is RotaryStepperMotorModel)
                    {
                        RotStepperMotorModel = (RotaryStepperMotorModel)value;
                    }
                }
            }
        }


        /// <summary>
        /// the async motor model
        /// </summary>
        public AsynchronousMotorType AsyncMotorModel { get; private set; }

        /// <summary>
        /// the sync motor model
        /// </summary>
        public SynchronAcMotorModel SyncMotorModel { get; private set; }

        /// <summary>
        /// the bldc motor model
        /// </summary>
        public BLDCMotorModel BldcMotorModel { get; private set; }


        /// <summary>
        /// the step motor model
        /// </summary>
        public RotaryStepperMotorModel RotStepperMotorModel { get; private set; }



        private DMFeedbackType dmfb1 = default;

        /// <summary>
        /// the DM-feedback 1
        /// </summary>
        public DMFeedbackType DMFeedback1
        {
            get
            {
                return dmfb1;
            }

            internal set
            {
                  dmfb1 = value;

                // FeedbackModel1 is always derived from DMFeedback1 and has no setter of its own,
                // so the two cannot disagree.
                FeedbackModel1 = dmfb1 != null ? dmfb1.FeedbackDatabaseModel : null;
            }
        }


        /// <summary>
        /// the Feedback 1
        /// </summary>
        public FeedbackModel FeedbackModel1 { get; private set; }


        
        /// <summary>
        /// true if the drive`s EncPosOffset is considered for position calculation
        /// </summary>
        public bool IsDrvConsiderEncOffset { get; set; } = false;

        /// <summary>
        /// the EncPosOffest in NcPosScaling
        /// </summary>
        public MDDouble EncPosOff { get; set; }


       

        private DMFeedbackType dmfb2 = default;

        /// <summary>
        /// the DM-feedback 2
        /// </summary>
        public DMFeedbackType DMFeedback2
        {
            get
            {
                return dmfb2;
            }

            internal set
            {
                 dmfb2 = value;

                // Same coupling as feedback 1: clearing DMFeedback2 also clears FeedbackModel2.
                FeedbackModel2 = dmfb2 != null ? dmfb2.FeedbackDatabaseModel : null;

            }
        }


        /// <summary>
        /// The Feedback 2
        /// </summary>
        public FeedbackModel FeedbackModel2 { get; private set; }



        /// <summary>
        /// the supported drive resolutions. The key is posresolution value and value is the display string for UI
        /// </summary>
        public Dictionary<double, string> SupportedDrvPosResos { get; internal set; }


        /// <summary>
        /// the load  configuration for the load type
        /// </summary>
        public InverterChannelTypeBlockLoad Load { get; internal set; }

        /// <summary>
        /// the current position resolution of feedback 1
        /// </summary>
        public ScalingFactor CurPosResoFb1 { get; internal set; }

        /// <summary>
        /// the default rotary  position resolution
        /// </summary>
        public ScalingFactor DefaultRotaryPosReso { get; internal set; }


        /// <summary>
        /// the default linear  position resolution
        /// </summary>
        public ScalingFactor DefaultLinearPosReso { get; internal set; }


        /// <summary>
        /// copies this input into the given object
        /// </summary>
        /// <param name="copy"></param>
        public void CopyTo(AxisMainInput copy)
        {
            // Members that are null in the source are not written, so the target keeps its old
            // value for them. Copying into a reused object can mix old and new state.
            if (MotorModel != null)
            {
                // Assigning through the MotorModel setter also refreshes the typed motor views on
                // the copy.
                copy.MotorModel = BaseTypeSerializer.Clone(this.MotorModel);
            }

            if (Load != null)
            {
                // The constructor takes the two flags first, then CopyTo fills the rest of the
                // load configuration.
                copy.Load = new InverterChannelTypeBlockLoad(Load.IsMotorRotary, Load.IsOnlyLinearMoveAllowed);
                Load.CopyTo(copy.Load);
            }

            if (this.SupportedDrvPosResos != null)
            {
                // A new dictionary is created so later edits to either side do not affect the
                // other. The keys are already unique, so Add cannot throw here.
                copy.SupportedDrvPosResos = new Dictionary<double, string>();

                foreach (var pair in SupportedDrvPosResos)
                {
                    copy.SupportedDrvPosResos.Add(pair.Key, pair.Value);
                }
            }


            if (this.DMFeedback1 != null) 
            {
                // Setting through the internal setter also derives FeedbackModel1 on the copy from
                // the cloned feedback.
                copy.DMFeedback1 = this.DMFeedback1.Clone();
            }


            if (this.DMFeedback2 != null)
            {
                copy.DMFeedback2 = this.DMFeedback2.Clone();
            }

            if (this.CurPosResoFb1 != null)
            {
                copy.CurPosResoFb1 = this.CurPosResoFb1.Clone();
            }

            if (this.DefaultLinearPosReso != null)
            {
                copy.DefaultLinearPosReso = this.DefaultLinearPosReso.Clone();
            }


            if (this.DefaultRotaryPosReso != null)
            {
                copy.DefaultRotaryPosReso = this.DefaultRotaryPosReso.Clone();
            }

            // The plain bool is always copied, while the reference members above are copied only
            // when they are not null.
            copy.IsDrvConsiderEncOffset = this.IsDrvConsiderEncOffset;


            if (this.EncPosOff != null)
            {
                copy.EncPosOff =  this.EncPosOff.Clone();
            }


        }
    }
}
