using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Xml.Schema;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Models;
using System.Diagnostics;

namespace CalreTra.TcDriveManagerLib
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DMInverterChannelTypeBlock : IDriveTree
    {

        private int idField;

        private InverterChannelTypeBlockPositionResolution positionResolutionField;

        private ControllerType controllerField;

        private DMMotorType motorField;

        private DMBrakeType brakeField = null;

        private List<DMFeedbackType> feedbackField = new List<DMFeedbackType>();
                
        public DMInverterChannelTypeBlock()
        {
        }

        public DMInverterChannelTypeBlock(int id)
        {
            this.Id = id;
            this.controllerField = new ControllerType(Id);
        }


        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public InverterChannelTypeBlockPositionResolution PositionResolution
        {
            get
            {
                return this.positionResolutionField;
            }
            set
            {
                this.positionResolutionField = value;
            }
        }

        public ControllerType Controller
        {
            get
            {
                return this.controllerField;
            }
            set
            {
                this.controllerField = value;
            }
        }

        public DMMotorType Motor
        {
            get
            {
                return this.motorField;
            }
            set
            {
                this.motorField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Feedback")]
        public List<DMFeedbackType> Feedback
        {
            get
            {
                return this.feedbackField;
            }
            set
            {
                this.feedbackField = value;
            }
        }

        public DMBrakeType Brake
        {
            get
            {
                return this.brakeField;
            }
            set
            {
                this.brakeField = value;
            }
        }

    
        public InverterChannelTypeBlockLoad Load { get; private set; }

        public void CreateLoad(bool isMotorRotary, bool isLinearUnitOnly)
        {
            Load = new InverterChannelTypeBlockLoad(isMotorRotary, isLinearUnitOnly);
            Load.Parent = this;
        }

        public void RemoveLoad()
        {
            Load = null;
        }

        private DMAdvancedTuningOutputModel advancedTuningOutput;

        public DMAdvancedTuningOutputModel AdvancedTuningOutput
        {
            get { return advancedTuningOutput; }
            set { advancedTuningOutput = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public DataMigrationError DM1MigrationError { get; set; }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Block");
            writer.WriteAttributeString("Id", XmlConvert.ToString(this.Id));
            if (this.motorField != null)
            {
                this.motorField.WriteXml(writer);
            }
            if (feedbackField != null && feedbackField.Count > 0)
            {
                foreach (DMFeedbackType item in this.feedbackField)
                {
                    item.GetXElement("Feedback", false).WriteTo(writer);
                }
            }
            if (brakeField != null)
            {
                brakeField.WriteXml(writer);
            }
            if (this.Load != null)
            {
                this.Load.WriteXml(writer);
            }
            if (this.controllerField != null)
            {
                this.controllerField.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XAttribute xattrId = xeleThis.Attribute("Id");
                if (xattrId != null)
                {
                    this.idField = XmlConvert.ToInt32(xattrId.Value);
                }
                XElement xelemMotor = xeleThis.Element("Motor");
                if (xelemMotor != null)
                {
                    this.motorField = new DMMotorType();
                    this.motorField.ReadXml(xelemMotor);
                    this.motorField.CurrentConfigParasetId = this.Id;
                }

                this.feedbackField.Clear();
                IEnumerable<XElement> feedbackEles = xeleThis.Elements("Feedback");
                if (feedbackEles != null)
                {
                    foreach (XElement feedbackEle in feedbackEles)
                    {
                        DMFeedbackType feedback = new DMFeedbackType();
                        feedback.ReadXml(feedbackEle);
                        this.feedbackField.Add(feedback);
                    }
                }

                XElement xelemBrake = xeleThis.Element("Brake");
                if (xelemBrake != null)
                {
                    this.brakeField = new DMBrakeType();
                    this.brakeField.ReadXml(xelemBrake);
                }

                XElement xelemLoad = xeleThis.Element("Load");

                if (xelemLoad != null)
                {
                    bool isLinearUnitOnly = false;
                    XAttribute xattrIsLinearUnitOnly = xelemLoad.Attribute("IsLinearUnitOnly");
                    if (xattrIsLinearUnitOnly != null)
                    {
                        isLinearUnitOnly = XmlConvert.ToBoolean(xattrIsLinearUnitOnly.Value);
                    }

                    bool isMotorRotary = true;
                    XElement xelemIsMotorRotary = xelemLoad.Element("IsMotorRotary");
                    if (xelemIsMotorRotary != null)
                    {
                        isMotorRotary = XmlConvert.ToBoolean(xelemIsMotorRotary.Value);
                    }

                    CreateLoad(isMotorRotary, isLinearUnitOnly);
                    this.Load.ReadXml(xelemLoad);
                }

                XElement xelemController = xeleThis.Element("Controller");
                if (xelemController != null)
                {
                    this.controllerField = new ControllerType(Id);
                    this.controllerField.ReadXml(xelemController);
                }
            }
        }

        public IDriveTree Parent
        {
            get;
            set;
        }

        internal void CopyTo(DMInverterChannelTypeBlock target)
        {
            if (target != null)
            {
                target.Id = Id;

                if (Motor != null)
                {
                    if (target.Motor == null)
                    {
                        target.Motor = new DMMotorType();
                    }

                    Motor.CopyTo(target.Motor);
                }
                else
                {
                    target.Motor = null;
                }

                if (Feedback != null)
                {
                    target.Feedback = new List<DMFeedbackType>();
                    foreach (DMFeedbackType feedback in Feedback)
                    {
                        target.Feedback.Add(feedback.Clone());
                    }
                }
                else
                {
                    target.Feedback = null;
                }

                if (Brake != null)
                {
                    target.Brake = Brake.Clone();
                }
                else
                {
                    target.Brake = null;
                }

                if (Load != null)
                {
                    if (target.Load == null)
                    {
                        target.CreateLoad(Load.IsMotorRotary, Load.IsOnlyLinearMoveAllowed);
                    }

                    Load.CopyTo(target.Load);
                }
                else
                {
                    target.Load = null;
                }

                if (Controller != null)
                {
                    if (target.Controller == null)
                    {                        
                        target.Controller = new ControllerType(this.Id);                        
                    }
                    Controller.CopyTo(target.Controller);
                }
            }
        }

        public DMInverterChannelTypeBlock Clone()
        {
            DMInverterChannelTypeBlock clone = new DMInverterChannelTypeBlock(this.Id);

            CopyTo(clone);

            return clone;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is DMInverterChannelTypeBlock))
            {
                return false;
            }

            DMInverterChannelTypeBlock other = (DMInverterChannelTypeBlock)obj;

            if (Id != other.Id)
            {
                return false;
            }

            if ((Motor == null && other.Motor != null) ||
                (Motor != null && other.Motor == null))
            {
                return false;
            }

            if ((Feedback == null && other.Feedback != null) ||
                (Feedback != null && other.Feedback == null))
            {
                return false;
            }

            if (Feedback.Count != other.Feedback.Count)
            {
                return false;
            }

            if ((Brake == null && other.Brake != null) ||
                (Brake != null && other.Brake == null))
            {
                return false;
            }


            if ((this.Load == null && other.Load != null) ||
                (this.Load != null && other.Load == null))
            {
                return false;
            }

            if ((Controller == null && other.Controller != null) ||
                (Controller != null && other.Controller == null))
            {
                return false;
            }

            if (Motor != null && !Motor.Equals(other.Motor))
            {
                return false;
            }

            // Compare "Commutation" separately.

            DMFeedbackType feedbackA = Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);

            DMFeedbackType feedbackB = other.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);

            if ((feedbackA == null && feedbackB != null) ||
                (feedbackA != null && feedbackB == null))
            {
                return false;
            }

            if (feedbackA != null && !feedbackA.Equals(feedbackB))
            {
                return false;
            }

            // Compare "Feedback2" separately.

            feedbackA = Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2);

            feedbackB = other.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2);

            if ((feedbackA == null && feedbackB != null) ||
                (feedbackA != null && feedbackB == null))
            {
                return false;
            }

            if (feedbackA != null && !feedbackA.Equals(feedbackB))
            {
                return false;
            }

            if (Brake != null && !Brake.Equals(other.Brake))
            {
                return false;
            }

            if (this.Load != null && !this.Load.Equals(other.Load))
            {
                return false;
            }

            if (Controller != null && !Controller.Equals(other.Controller))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return new { Id, Motor, FeedbackCount = Feedback == null ? 0 : Feedback.Count, Load }.GetHashCode();
        }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class InverterChannelTypeBlockPositionResolution
    {

        private object positionOffsetField;

        private object bitsSumField;

        private object bitsSingleturnField;

        private object bitsMultiturnField;

        public object PositionOffset
        {
            get
            {
                return this.positionOffsetField;
            }
            set
            {
                this.positionOffsetField = value;
            }
        }

        public object BitsSum
        {
            get
            {
                return this.bitsSumField;
            }
            set
            {
                this.bitsSumField = value;
            }
        }

        public object BitsSingleturn
        {
            get
            {
                return this.bitsSingleturnField;
            }
            set
            {
                this.bitsSingleturnField = value;
            }
        }

        public object BitsMultiturn
        {
            get
            {
                return this.bitsMultiturnField;
            }
            set
            {
                this.bitsMultiturnField = value;
            }
        }
    }
}
