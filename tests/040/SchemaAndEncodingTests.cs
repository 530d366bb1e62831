using System;
using System.Xml;
using Examples.UaBase;
using NormeTra.UaBase;
using Xunit;

namespace Tests.UaBase
{
    public class SchemaAndEncodingTests
    {
        [Fact]
        public void DictionariesReadBackTheStructureEnumerationAndUnion()
        {
            SchemaBuilder builder = SchemaVerb.Build();
            BinarySchemaBuilder binary = new BinarySchemaBuilder(builder.GetBinaryDictionary());
            XmlSchemaBuilder xml = new XmlSchemaBuilder(builder.GetXmlDictionary());

            // The binary and XML dictionaries must yield the same structure, enumeration and
            // union.
            foreach (var reader in new Func<XmlQualifiedName, GenericDataType>[] { binary.NewTypeFromDictionary, xml.NewTypeFromDictionary })
            {
                var point = (GenericStructureDataType)reader(new XmlQualifiedName("Point", SchemaVerb.NamespaceUri));
                Assert.Equal(new[] { "X", "Y", "Label", "Color", "Tags" }, point.Fields);
                // A ValueRank of 1 marks Tags as a one-dimensional array.
                Assert.Equal(1, point["Tags"].ValueRank);
                Assert.Equal(GenericDataTypeClass.Enumerated, point["Color"].TypeDescription.TypeClass);
                Assert.Equal(GenericDataTypeClass.Union, reader(new XmlQualifiedName("Shape", SchemaVerb.NamespaceUri)).TypeClass);
            }
        }

        /// <summary>
        /// Union and optional-field types that were never passed to Add must still be written into
        /// the dictionary as field types and read back.
        /// </summary>
        [Fact]
        public void StructureWithFieldsOfNotAddedUnionAndOptionalTypesReadsBackFromItsBinaryDictionary()
        {
            SchemaBuilder builder = new SchemaBuilder(SchemaVerb.NamespaceUri, SchemaVerb.NamespaceUri);
            GenericUnionDataType shape = builder.NewUnion("Shape");
            builder.AddField(shape, "Radius", BuiltInType.Double);
            GenericOptionalFieldListDataType style = builder.NewOptionalFieldList("Style");
            builder.AddOptionalField(style, "Width", BuiltInType.Double);
            GenericStructureDataType drawing = builder.NewStructure("Drawing");
            builder.AddField(drawing, "Shape", shape);
            builder.AddField(drawing, "Style", style);
            builder.Add(drawing);

            var read = (GenericStructureDataType)new BinarySchemaBuilder(builder.GetBinaryDictionary()).NewTypeFromDictionary(new XmlQualifiedName("Drawing", SchemaVerb.NamespaceUri));
            Assert.Equal(GenericDataTypeClass.Union, read["Shape"].TypeDescription.TypeClass);
            // The encoding mask fields of the optional-field list must survive the round trip.
            Assert.Equal(style.EncodingMaskFields, ((GenericOptionalFieldListDataType)read["Style"].TypeDescription).EncodingMaskFields);
        }

        [Fact]
        public void XmlDictionaryKeepsEnumerationValuesNestedUnionsAndDateTimeArrays()
        {
            SchemaBuilder builder = new SchemaBuilder(SchemaVerb.NamespaceUri, SchemaVerb.NamespaceUri);
            GenericEnumeratedDataType mode = builder.NewEnumeration("Mode");
            // The value 5 is not the ordinal, and the name contains an underscore. Both must be
            // kept by the XML dictionary.
            mode.Add("Auto_Run", 5);
            builder.Add(mode);
            GenericEnumeratedDataType level = builder.NewEnumeration("Level");
            level.Add("Low", 3);
            GenericUnionDataType shape = builder.NewUnion("Shape");
            builder.AddField(shape, "Radius", BuiltInType.Double);
            GenericStructureDataType record = builder.NewStructure("Record");
            builder.AddField(record, "Level", level, ValueRanks.Scalar);
            // The cast selects the GenericDataType overload, so the union is added as a nested
            // type.
            builder.AddField(record, "Shape", (GenericDataType)shape);
            builder.AddField(record, "Times", BuiltInType.DateTime, ValueRanks.OneDimension);
            builder.Add(record);

            XmlSchemaBuilder xml = new XmlSchemaBuilder(builder.GetXmlDictionary());
            var read = (GenericStructureDataType)xml.NewTypeFromDictionary(new XmlQualifiedName("Record", SchemaVerb.NamespaceUri));
            Assert.Equal(5, ((GenericEnumeratedDataType)xml.NewTypeFromDictionary(new XmlQualifiedName("Mode", SchemaVerb.NamespaceUri)))["Auto_Run"]);
            Assert.Equal(3, ((GenericEnumeratedDataType)read["Level"].TypeDescription)["Low"]);
            // A union read back lists SwitchField before its own fields.
            Assert.Equal(new[] { "SwitchField", "Radius" }, ((GenericUnionDataType)read["Shape"].TypeDescription).Fields);
            Assert.Equal(BuiltInType.DateTime, ((GenericSimpleDataType)read["Times"].TypeDescription).BuiltInType);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RunTimeStructureRoundTripsAndReadsAFieldByName(bool xml)
        {
            var type = SchemaVerb.Build().Find<GenericStructureDataType>("Point");
            GenericEncodeableObject value = StructureVerb.NewPoint(type, 1.5, -2, "hello");
            string encoded;
            // This runs once with binary and once with XML encoding, and the decoded object must
            // equal the original.
            GenericEncodeableObject decoded = StructureVerb.RoundTrip(value, xml, out encoded);

            Assert.True(value.IsEqual(decoded));
            Variant label;
            Assert.True(decoded.TryGetFieldValue("Label", out label));
            Assert.Equal("hello", label.Value);
            Assert.Equal(new[] { 7, 8 }, decoded["Tags"].ToInt32Array());
        }

        [Fact]
        public void EncodingAStillEncodedStructureFieldFailsAndAnUntypedObjectIsNotEqual()
        {
            SchemaBuilder builder = SchemaVerb.Build();
            // An object with no type description never equals a typed one.
            Assert.False(StructureVerb.NewPoint(builder.Find<GenericStructureDataType>("Point"), 1, 2, "a").IsEqual(new GenericEncodeableObject()));

            GenericStructureDataType line = builder.NewStructure("Line");
            builder.AddField(line, "Start", builder.Find<GenericStructureDataType>("Point"));
            GenericEncodeableObject value = new GenericEncodeableObject(line);
            // The field holds a still-encoded body instead of a decoded structure, so encoding the
            // outer structure throws.
            value["Start"] = new ExtensionObject(ExpandedNodeId.Null, new byte[] { 1 });
            Assert.Throws<StatusException>(() => value.Encode(new BinaryEncoder(new MessageContext())));
        }

        [Fact]
        public void WrittenDataTypeDefinitionIsReadBack()
        {
            DataTypeDefinitionSettings definition = SchemaVerb.Build().Find<GenericStructureDataType>("Point").DataTypeDefinition(new NamespaceTable());
            DataTypeNode node = new DataTypeNode();
            Assert.Equal(StatusCodes.Good, node.Write(Attributes.DataTypeDefinition, new ExtensionObject(definition)).Code);

            Variant value;
            node.Read(null, Attributes.DataTypeDefinition, RequestEncoding.Binary, out value);
            // Reading the attribute returns the definition re-encoded as a binary extension
            // object.
            Assert.Equal(definition.ToExtensionObject(RequestEncoding.Binary), value.Value);
        }

        [Fact]
        public void BinaryLayoutFollowsThePartSixEncodings()
        {
            BinaryEncoder encoder = new BinaryEncoder(new MessageContext());
            encoder.WriteNodeId(null, new NodeId(5u));
            encoder.WriteNodeId(null, new NodeId(1000u, 2));
            encoder.WriteNodeId(null, new NodeId(70000u, 300));
            encoder.WriteNodeId(null, new NodeId("A", 1));
            encoder.WriteString(null, null);
            encoder.WriteDateTime(null, new DateTime(1601, 1, 1, 0, 0, 1, DateTimeKind.Utc));
            encoder.WriteVariant(null, new Variant(new short[] { 3 }));
            byte[] bytes = encoder.CloseAndReturnBuffer();

            // The expected bytes follow from the inputs. 1000 is written little-endian as E8 03.
            // Namespace 300 is 2C 01, and 70000 is 70 11 01 00. A null string has length -1, which
            // is FF FF FF FF. One second after 1601 is 10,000,000 ticks of 100 ns, which is 80 96
            // 98. The final 84 marks an Int16 array, followed by a count of 1 and the value 3.
            Assert.Equal(new byte[] {
                0x00, 5,
                0x01, 2, 0xE8, 0x03,
                0x02, 0x2C, 0x01, 0x70, 0x11, 0x01, 0x00,
                0x03, 1, 0, 1, 0, 0, 0, (byte)'A',
                0xFF, 0xFF, 0xFF, 0xFF,
                0x80, 0x96, 0x98, 0, 0, 0, 0, 0,
                0x84, 1, 0, 0, 0, 3, 0 }, bytes);
        }

        [Fact]
        public void DecoderRejectsALengthBeyondTheData()
        {
            // The length prefix says 16 bytes, but only one follows, so decoding must fail instead
            // of reading past the data.
            byte[] bytes = { 0x10, 0, 0, 0, (byte)'a' };
            var e = Assert.Throws<StatusException>(() => new BinaryDecoder(bytes, new MessageContext()).ReadString(null));
            Assert.Equal(StatusCodes.BadDecodingError, e.StatusCode.Code);
        }

        [Fact]
        public void XmlVariantKeepsTypeAndArrayRank()
        {
            XmlEncoder encoder = new XmlEncoder(new XmlQualifiedName("Root", Namespaces.OpcUaXsd), new MessageContext());
            encoder.WriteVariant("V", new Variant(new uint[] { 1, 2 }));
            encoder.WriteVariant("S", new Variant(new LocalizedText("en", "Hi")));
            XmlDocument document = new XmlDocument();
            document.LoadXml(encoder.Close());

            XmlDecoder decoder = new XmlDecoder(document.DocumentElement, new MessageContext());
            Variant array = decoder.ReadVariant("V");
            Variant text = decoder.ReadVariant("S");
            // The XML form must keep both the built-in type and the array rank, not just the
            // values.
            Assert.Equal(new TypeInfo(BuiltInType.UInt32, ValueRanks.OneDimension), array.TypeInfo);
            Assert.Equal(new uint[] { 1, 2 }, array.Value);
            Assert.Equal(new LocalizedText("en", "Hi"), text.Value);
        }
    }
}
