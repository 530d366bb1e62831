using System;
using System.Xml;
using NormeTra.UaBase;

namespace Examples.UaBase
{
    /// <summary>Encodes a structure known only at run time in binary or XML, decodes it and reads a field by name.</summary>
    public class StructureVerb : IVerb
    {
        public string Name { get { return "structure"; } }
        public string Usage { get { return "binary|xml <x> <y> <label>   encode a Point, decode it, compare and read Label"; } }

        public int Run(string[] args)
        {
            if (args.Length < 4) { Console.Error.WriteLine(Usage); return 1; }
            GenericStructureDataType point = SchemaVerb.Build().Find<GenericStructureDataType>("Point");
            GenericEncodeableObject value = NewPoint(point, Double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture), Double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture), args[3]);

            string encoded;
            GenericEncodeableObject decoded = RoundTrip(value, args[0] == "xml", out encoded);
            Console.WriteLine(encoded);

            Variant label;
            Console.WriteLine("equal: " + value.IsEqual(decoded));
            Console.WriteLine("Label: " + (decoded.TryGetFieldValue("Label", out label) ? label.ToString() : "(none)"));
            return 0;
        }

        public static GenericEncodeableObject NewPoint(GenericStructureDataType type, double x, double y, string label)
        {
            GenericEncodeableObject value = new GenericEncodeableObject(type);
            value["X"] = x;
            value["Y"] = y;
            value["Label"] = label;
            value["Color"] = 2;
            value["Tags"] = new int[] { 7, 8 };
            return value;
        }

        /// <summary>Encodes the value and decodes it into a new object of its type; encoded is the hex bytes or the XML.</summary>
        public static GenericEncodeableObject RoundTrip(GenericEncodeableObject value, bool xml, out string encoded)
        {
            MessageContext context = new MessageContext();
            GenericEncodeableObject decoded = new GenericEncodeableObject(value.TypeDefinition);

            if (xml)
            {
                XmlEncoder encoder = new XmlEncoder(value.TypeDefinition.Name, context);
                value.Encode(encoder);
                encoded = encoder.Close();
                XmlDocument document = new XmlDocument();
                document.LoadXml(encoded);
                decoded.Decode(new XmlDecoder(document.DocumentElement, context));
                return decoded;
            }

            BinaryEncoder binary = new BinaryEncoder(context);
            value.Encode(binary);
            byte[] bytes = binary.CloseAndReturnBuffer();
            encoded = BitConverter.ToString(bytes);
            decoded.Decode(new BinaryDecoder(bytes, context));
            return decoded;
        }
    }
}
