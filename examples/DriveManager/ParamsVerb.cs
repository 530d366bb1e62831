using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Privalix.TcDriveCommon.Systems;

namespace Examples.DriveManager
{
    /// <summary>
    /// Sets the parameters of a motor parameter set (speed and torque with units, cooling, pole
    /// pairs) from name=value texts, refuses values out of their range, writes the set as XML and
    /// reads it back into a new set.
    /// </summary>
    public class ParamsVerb : IVerb
    {
        public string Name => "params";
        public string Usage => "<out.xml> [name=value ...]  (MaxSpeed in rpm 0..6000, RatedTorque in Nm, Cooling Convection|Fan|Water, PolePairs 1..50)";

        public static ParameterCollection CreateMotorParameters()
        {
            var set = new ParameterCollection(new ParameterDefinition[]
            {
                new ParseValueParameterDefinition("MaxSpeed", "Maximal speed", UnitType.ROT_VELOCITY, "n", "max", new[] { "rpm" }),
                new ParseValueParameterDefinition("RatedTorque", "Rated torque", UnitType.TORQUE, "M", "n"),
                new EnumParameterDefinition("Cooling", "Cooling", new[] { "Convection", "Fan", "Water" }),
                new IntParameterDefinition("PolePairs", "Pole pairs"),
            }) { Name = "Motor" };
            // The default of 4 is set before the check callback is installed, so it is never
            // checked.
            set.SetIntParameter("PolePairs", 4);
            set.ParameterCheckCallback = idx =>
            {
                // Indices follow the definition array: 0 is MaxSpeed, 3 is PolePairs. The limit of
                // 6000 rpm is 628.3 rad/s. Both bounds are inclusive.
                if (idx == 0 && (set.GetParameter(idx) < 0 || set.GetParameter(idx) > 6000 * Math.PI / 30))
                    throw new ParametrizationRangeException(set, idx, 0, true, 6000 * Math.PI / 30, true);
                if (idx == 3 && (set.GetIntParameter(idx) < 1 || set.GetIntParameter(idx) > 50))
                    throw new ParametrizationRangeException(set, idx, 1, true, 50, true);
            };
            return set;
        }

        public int Run(string[] args)
        {
            var set = CreateMotorParameters();
            int rc = 0;
            // A refused value is reported and makes the exit code 2. The remaining arguments are
            // still applied, and the file is still written.
            foreach (var arg in args.Skip(1).Select(a => a.Split('=')))
            {
                try { set.SetTextParameter(arg[0], arg[1], CultureInfo.InvariantCulture); }
                catch (ParametrizationException e) { Console.WriteLine("refused: " + e.Message); rc = 2; }
            }
            using (var writer = XmlWriter.Create(args[0], new XmlWriterSettings { Indent = true }))
            {
                // The root element is written around WriteXml. The read side positions on it with
                // MoveToContent before ReadXml.
                writer.WriteStartElement("ParameterCollection");
                set.WriteXml(writer);
                writer.WriteEndElement();
            }
            // The read target is a new set with the same definitions and range checks, so the XML
            // is read against the same parameters.
            var read = CreateMotorParameters();
            using (var reader = XmlReader.Create(args[0]))
            {
                reader.MoveToContent();
                read.ReadXml(reader);
            }
            for (uint i = 0; i < read.NrOfParameters; i++)
                Console.WriteLine("{0} = {1} {2} (SI {3})", read.GetParameterDefinition(i).propertyName, read.GetTextParameter(i, CultureInfo.InvariantCulture), read.GetUnit(i), UnitsVerb.Fmt(read.GetParameter(i)));
            return rc;
        }
    }
}
