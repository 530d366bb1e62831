/*
 * Holds two small configuration records: a feedback connected to a motor at a numbered connector,
 * which can render itself as readable text, and the settings of one AMP port.
 */
using System.Linq;
using System.Text;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon;
using System.Reflection;

using System.Xml.XPath;
using System.Xml.Serialization;
using Privalix.TcMbxGateway;


namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Feedback tied to a module and a specific connector, with the connector also kept as a number
    /// in the inherited connection field.
    /// </summary>
    internal class AX8yxxConnectedFeedback : ConnectedFeedback
    {
        public ModuleType Module { get; private set; }

        private AX8yxxFeedbackConnector fbConnector;
        public AX8yxxConnectedFeedback(ModuleType moduleType, AbsolutePositionInterfaceType absPositionInterface, bool isRotary, AX8yxxFeedbackConnector fbConnector, DMMotorType dmMotorType)
        {
            Module = moduleType;
            AbsPositionInterface = absPositionInterface;
            IsRotary = isRotary;
            this.fbConnector = fbConnector;
            DMMotorType = dmMotorType;

           
            // The connector enum's underlying integer becomes the connection number, so the enum
            // values decide the numbering.
            nConnect = (int)fbConnector;
        }

        /// <summary>
        /// Produces the XML enum name of the position interface, the word rotary or linear, and the
        /// connector name, for example "&lt;name&gt; rotary  at &lt;connector&gt;", with two spaces
        /// before "at" because both appended parts carry a space.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sBld = new StringBuilder();
            sBld.Append(DMUtil.GetXmlEnumName(AbsPositionInterface));
            sBld.Append(IsRotary ? " rotary " : " linear ");
            sBld.Append(" at ");
            sBld.Append(fbConnector.ToString());
            return sBld.ToString();
        }

    }

    /// <summary>
    /// Plain settings of one AMP port: its number, current measurement mode and display label.
    /// </summary>
    public class AMPPortConfig
    {
        public int Port;

        /// <summary>
        /// Only AM1100 support AMPCurrentMeasurementMode
        /// </summary>
        public AMPCurrentMeasurementMode CurrentMeasurementMode;
        public string Label;
    }
}
