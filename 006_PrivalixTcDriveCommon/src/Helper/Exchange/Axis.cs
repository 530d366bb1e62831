/*
 * Describes one drive axis: its motor, an optional feed constant expression with unit, a gear
 * ratio expression, and load-side limits from which motor-side limits are derived. Feed constant
 * and gear ratio are ParseNode expressions, evaluated without variables whenever a derived value
 * is read. The axis serializes itself as named child elements. ReadXml walks these using a
 * current-element name and hands nested values to ReadParseNode, ReadUnit and MDDouble.ReadXml.
 * The caller owns the enclosing element, which DriveModule writes and reads as Channel.
 */
using System;
using System.Linq;
using Privalix.TcDriveCommon.Unit;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using Privalix.TcDriveCommon.FcnParse;
using Privalix.TcDriveCommon.Exceptions;

namespace Privalix.TcDriveCommon.Helper.Exchange
{
    public class Axis : IXmlSerializable
    {
        /// <summary>
        /// constructor
        /// </summary>
        public Axis()
        {
            // Name, GearRatio and the limit values also start null, and ReadXml only overwrites
            // those whose elements it finds.
            Feedconstant = null;
            FeedconstantUnit = null;
            Motor = null;
            UnconfiguredMotorOrderCode = null;
            IsLinearMotor = false;
        }

        public string Name { get; set; }
        public string UnconfiguredMotorOrderCode { get; set; }
        public string Motor { get; set; }
        public bool IsLinearMotor { get; set; }

        /// <summary>
        /// Linear kinematics needs both the expression and its unit. The derived motor limits below
        /// switch between feed constant and gear ratio on this test.
        /// </summary>
        public bool HasLinearKinematics { get { return (Feedconstant != null) && (FeedconstantUnit != null); } }
        public bool IsLinear { get { return (FeedconstantUnit != null) && (FeedconstantUnit is LinearFeedConstantUnit); } }
        /// <summary>
        /// True for every unit that is not a LinearFeedConstantUnit, including no unit at all, so
        /// exactly one of IsLinear and IsRotary is true.
        /// </summary>
        public bool IsRotary { get { return !(FeedconstantUnit is LinearFeedConstantUnit) || (FeedconstantUnit == null); } }

        public ParseNode Feedconstant { get; set; }
        public Unit.Unit FeedconstantUnit { get; set; }

        /// <summary>
        /// Evaluates the feed constant expression with no variables and pairs the result with
        /// FeedconstantUnit. Returns null when there is no expression.
        /// </summary>
        public MDDouble FeedconstantMDDouble
        {
            get 
            { 
                if (Feedconstant != null && Feedconstant != null)
                    return new MDDouble(Feedconstant.Evaluate(), FeedconstantUnit);
                return null;
            }
        }
        public ParseNode GearRatio { get; set; }
        public MDDouble MaxInertia { get; set; }
        public MDDouble AvgInertia { get; set; }
        public MDDouble MechanicalLimitTorque { get; set; }
        public MDDouble MaxTorque { get; set; }
        public MDDouble MaxVelocityLoad { get; set; }
        /// <summary>
        /// The motor-side value is the load value divided by the feed constant when linear
        /// kinematics are set, otherwise by the evaluated gear ratio, so GearRatio must be set in
        /// that case. It is null when no load value exists. Acceleration and jerk below follow the
        /// same rule.
        /// </summary>
        public MDDouble MaxVelocityMotor { get { return MaxVelocityLoad != null ? (HasLinearKinematics ? MaxVelocityLoad / FeedconstantMDDouble : MaxVelocityLoad / GearRatio.Evaluate()) : null; } }
        public MDDouble MaxAccelerationLoad { get; set; }
        public MDDouble MaxAccelerationMotor { get { return MaxAccelerationLoad != null ? (HasLinearKinematics ? MaxAccelerationLoad / FeedconstantMDDouble : MaxAccelerationLoad / GearRatio.Evaluate()) : null; } }
        public MDDouble MaxJerkLoad { get; set; }
        public MDDouble MaxJerkMotor { get { return MaxJerkLoad != null ? (HasLinearKinematics ? MaxJerkLoad / FeedconstantMDDouble : MaxJerkLoad / GearRatio.Evaluate()) : null; } }
        /// <summary>
        /// Neither WriteXml nor ReadXml reads or writes GUID.
        /// </summary>
        public Guid GUID { get; set; }

        public override string ToString()
        {
            return Name;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// parses recursively  
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public ParseNode ReadParseNode(XmlReader reader)
        {
            // Expects the reader on a wrapper element such as Feedconstant and reads up to its end
            // tag. Returns the node for the last non-empty child element whose name
            // CreateParseNode recognizes. An empty wrapper returns null at once without moving the
            // reader, and a wrapper with no recognized child also yields null.
            ParseNode newNode = null;

            //if no subnode exists
            if (reader.IsEmptyElement)
                return newNode;

            // The wrapper's name marks where to stop. The loop breaks with the reader on that end
            // tag, which lets ReadXml clear its current element in the same pass.
            string newNodeName = reader.Name;
            while (reader.Read())
            {
                //check if this element was empty / read beyond element end
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == newNodeName))
                    break;

                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    // The child element's name is the node's short type name, as WriteXml writes
                    // it, and the node then reads its own content.
                    ParseNode node = ParseNode.CreateParseNode(reader.Name);
                    if (node != null)
                    {
                        node.ReadXml(reader);
                        newNode = node;
                    }
                }
            }


            return newNode;
        }

        /// <summary>
        /// Reads a wrapper holding UnitSystem and Unit text children and builds the unit from them.
        /// Like ReadParseNode, it stops on the wrapper's end tag, and an empty wrapper yields null.
        /// </summary>
        public Unit.Unit ReadUnit(XmlReader reader)
        {
            string unitSystemName = null;
            string unitValue = null;
            string readNodeName = null;

            if (reader.IsEmptyElement)
                return null;

            string baseNodeName = reader.Name;

            while (reader.Read())
            {
                //check if the end element of base element was reached
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == baseNodeName))
                    break;

                if (reader.NodeType == XmlNodeType.Element && !reader.IsDefault)
                    readNodeName = reader.Name;
                if (reader.NodeType == XmlNodeType.Text && readNodeName == "UnitSystem")
                    unitSystemName = reader.Value;
                if (reader.NodeType == XmlNodeType.Text && readNodeName == "Unit")
                    unitValue = reader.Value;
                // Clearing the name after a child's end tag keeps later text from being assigned
                // to that child.
                if (reader.NodeType == XmlNodeType.EndElement && readNodeName == reader.Name)
                    readNodeName = "";
            }

            // Without a UnitSystem name no unit is created, even if Unit text was read. Unit text
            // is applied only when the type name produced a unit.
            if (string.IsNullOrEmpty(unitSystemName))
                return null;
            
            Unit.Unit newUnit = Unit.Unit.CreateUnitFromTypename(unitSystemName);
            if ((newUnit != null) && !string.IsNullOrEmpty(unitValue))
            {
                newUnit.SetUnitEnumWithDisplayText(unitValue);
            }


            return newUnit;
        }

        /// <summary>
        /// Expects the reader on the axis's own element and stops on its end tag without consuming
        /// it. readNodeName holds the current non-empty child element: text nodes are assigned by
        /// that name, and nested values are read when their start element is reached. Element order
        /// does not matter, and unknown elements are skipped.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string readNodeName = "";
            string baseNodeName = reader.Name;

            while (reader.Read())
            {
                //check if the end element of base element was reached
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == baseNodeName))
                    break;

                // Empty elements never become current, so an empty element such as <Feedconstant/>
                // runs no handler and leaves its property unchanged.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                    readNodeName = reader.Name;
                if (reader.NodeType == XmlNodeType.Text && readNodeName == "Name")
                    Name = reader.Value;
                if (reader.NodeType == XmlNodeType.Text && readNodeName == "UnconfiguredMotorOrderCode")
                    UnconfiguredMotorOrderCode = reader.Value;
                if (reader.NodeType == XmlNodeType.Text && readNodeName == "Motor")
                    Motor = reader.Value;
                // Compared case-insensitively. WriteXml writes bool.ToString(), giving "True",
                // which lowercases to "true", and any other text gives false.
                if (reader.NodeType == XmlNodeType.Text && readNodeName == "IsLinearMotor")
                    IsLinearMotor = reader.Value.ToLower() == "true";

                // ReadParseNode and ReadUnit leave the reader on the wrapper's end tag, so the
                // reset at the bottom of this pass clears readNodeName.
                if (reader.NodeType == XmlNodeType.Element && readNodeName == "Feedconstant")
                    Feedconstant = ReadParseNode(reader);

                if (reader.NodeType == XmlNodeType.Element && readNodeName == "FeedconstantUnit")
                    FeedconstantUnit = ReadUnit(reader);

                if (reader.NodeType == XmlNodeType.Element && readNodeName == "GearRatio")
                    GearRatio = ReadParseNode(reader);

                // The MDDouble reads its own content, starting from its wrapper element.
                if (reader.NodeType == XmlNodeType.Element && readNodeName == "MaxInertia" && !reader.IsEmptyElement)
                {
                    MaxInertia = new MDDouble();
                    MaxInertia.ReadXml(reader);
                }

                if (reader.NodeType == XmlNodeType.Element && readNodeName == "AvgInertia" && !reader.IsEmptyElement)
                {
                    AvgInertia = new MDDouble();
                    AvgInertia.ReadXml(reader);
                }

                if (reader.NodeType == XmlNodeType.Element && readNodeName == "MechanicalLimitTorque" && !reader.IsEmptyElement)
                {
                    MechanicalLimitTorque = new MDDouble();
                    MechanicalLimitTorque.ReadXml(reader);
                }
                if (reader.NodeType == XmlNodeType.Element && readNodeName == "MaxTorque" && !reader.IsEmptyElement)
                {
                    MaxTorque = new MDDouble();
                    MaxTorque.ReadXml(reader);
                }

                if (reader.NodeType == XmlNodeType.Element && readNodeName == "MaxVelocityLoad" && !reader.IsEmptyElement)
                {
                    MaxVelocityLoad = new MDDouble();
                    MaxVelocityLoad.ReadXml(reader);
                }
                if (reader.NodeType == XmlNodeType.Element && readNodeName == "MaxAccelerationLoad" && !reader.IsEmptyElement)
                {
                    MaxAccelerationLoad = new MDDouble();
                    MaxAccelerationLoad.ReadXml(reader);
                }
                if (reader.NodeType == XmlNodeType.Element && readNodeName == "MaxJerkLoad" && !reader.IsEmptyElement)
                {
                    MaxJerkLoad = new MDDouble();
                    MaxJerkLoad.ReadXml(reader);
                }

                if ((reader.NodeType == XmlNodeType.EndElement) && (readNodeName == reader.Name))
                    readNodeName = "";
            }
        }

        /// <summary>
        /// Writes the child elements only; the caller opens and closes the enclosing element. The
        /// four text fields are always written. Every other value is skipped when null, and ReadXml
        /// then leaves that property at its default.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("UnconfiguredMotorOrderCode", UnconfiguredMotorOrderCode);
            writer.WriteElementString("Motor", Motor);
            writer.WriteElementString("IsLinearMotor", IsLinearMotor.ToString());

            if (Feedconstant != null)
            {
                writer.WriteStartElement("Feedconstant");
                // The inner element is named after the runtime type without its namespace, so a
                // ConstantNode gives <Feedconstant><ConstantNode>. On reading, ReadParseNode
                // passes that name to CreateParseNode.
                writer.WriteStartElement(Feedconstant.GetType().ToString().Split('.').LastOrDefault());
                Feedconstant.WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            if (FeedconstantUnit != null)
            {
                writer.WriteStartElement("FeedconstantUnit");
                // UnitSystem holds the unit's short type name and Unit holds its display text.
                // ReadUnit restores them with CreateUnitFromTypename and
                // SetUnitEnumWithDisplayText.
                writer.WriteElementString("UnitSystem", FeedconstantUnit.GetType().ToString().Split('.').LastOrDefault());
                writer.WriteElementString("Unit", FeedconstantUnit.Text);
                writer.WriteEndElement();
            }

            if (GearRatio != null)
            {
                writer.WriteStartElement("GearRatio");
                writer.WriteStartElement(GearRatio.GetType().ToString().Split('.').LastOrDefault());
                GearRatio.WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            if (MaxInertia != null)
            {
                writer.WriteStartElement("MaxInertia");
                MaxInertia.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (AvgInertia != null)
            {
                writer.WriteStartElement("AvgInertia");
                AvgInertia.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (MechanicalLimitTorque != null)
            {
                writer.WriteStartElement("MechanicalLimitTorque");
                MechanicalLimitTorque.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (MaxTorque != null)
            {
                writer.WriteStartElement("MaxTorque");
                MaxTorque.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (MaxVelocityLoad != null)
            {
                writer.WriteStartElement("MaxVelocityLoad");
                MaxVelocityLoad.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (MaxAccelerationLoad != null)
            {
                writer.WriteStartElement("MaxAccelerationLoad");
                MaxAccelerationLoad.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (MaxJerkLoad != null)
            {
                writer.WriteStartElement("MaxJerkLoad");
                MaxJerkLoad.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
