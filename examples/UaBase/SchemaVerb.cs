using System;
using System.IO;
using System.Xml;
using NormeTra.UaBase;

namespace Examples.UaBase
{
    /// <summary>Builds a type dictionary for custom types, writes it as .bsd and .xsd and reads both back.</summary>
    public class SchemaVerb : IVerb
    {
        public const string NamespaceUri = "urn:example:types";

        public string Name { get { return "schema"; } }
        public string Usage { get { return "<outdir>   write Types.bsd and Types.xsd (enumeration, structure, union) and read them back"; } }

        public int Run(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine(Usage); return 1; }
            Directory.CreateDirectory(args[0]);
            SchemaBuilder builder = Build();
            string bsd = Path.Combine(args[0], "Types.bsd");
            string xsd = Path.Combine(args[0], "Types.xsd");
            File.WriteAllBytes(bsd, builder.GetBinaryDictionary());
            File.WriteAllBytes(xsd, builder.GetXmlDictionary());
            Console.WriteLine("wrote " + bsd + " and " + xsd);

            BinarySchemaBuilder binary = new BinarySchemaBuilder(File.ReadAllBytes(bsd));
            XmlSchemaBuilder xml = new XmlSchemaBuilder(File.ReadAllBytes(xsd));

            foreach (string type in new[] { "Color", "Point", "Shape" })
            {
                XmlQualifiedName name = new XmlQualifiedName(type, NamespaceUri);
                Console.WriteLine("bsd " + Describe(binary.NewTypeFromDictionary(name)));
                Console.WriteLine("xsd " + Describe(xml.NewTypeFromDictionary(name)));
            }

            return 0;
        }

        /// <summary>An enumeration Color, a structure Point (X, Y, Label, Color, Tags[]) and a union Shape (Radius or Side).</summary>
        public static SchemaBuilder Build()
        {
            SchemaBuilder builder = new SchemaBuilder(NamespaceUri, NamespaceUri);
            GenericEnumeratedDataType color = builder.NewEnumeration("Color");
            color.Add("Red", 0);
            color.Add("Green", 1);
            color.Add("Blue", 2);
            builder.Add(color);

            GenericStructureDataType point = builder.NewStructure("Point");
            builder.AddField(point, "X", BuiltInType.Double);
            builder.AddField(point, "Y", BuiltInType.Double);
            builder.AddField(point, "Label", BuiltInType.String);
            builder.AddField(point, "Color", color, ValueRanks.Scalar);
            builder.AddField(point, "Tags", BuiltInType.Int32, ValueRanks.OneDimension);
            builder.Add(point);

            GenericUnionDataType shape = builder.NewUnion("Shape");
            builder.AddField(shape, "Radius", BuiltInType.Double);
            builder.AddField(shape, "Side", BuiltInType.Float);
            builder.Add(shape);
            return builder;
        }

        public static string Describe(GenericDataType type)
        {
            string text = type.Name.Name + " (" + type.TypeClass + ")";
            GenericStructureDataType structure = type as GenericStructureDataType;
            if (structure != null)
                foreach (var field in structure)
                    text += " " + field.Key + ":" + field.Value.TypeDescription.Name.Name + (field.Value.ValueRank >= 0 ? "[]" : "");
            GenericEnumeratedDataType enumeration = type as GenericEnumeratedDataType;
            if (enumeration != null) text += " " + enumeration.ToString();
            return text;
        }
    }
}
