using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;
using Xunit;

namespace Tests.TargetBrowserUtilities
{
    public class AdsAdaptorTests
    {
        /// <summary>
        /// Shared primitive types that serve as the base types of the enum and array below.
        /// </summary>
        private static readonly PrimitiveType Int = new PrimitiveType("INT", AdsDatatypeId.ADST_INT16);
        private static readonly PrimitiveType Real = new PrimitiveType("REAL", AdsDatatypeId.ADST_REAL32);

        [Fact]
        public void PlcStructIsShownWithMembersEnumValuesArrayDimensionsAndAttributes()
        {
            // The enum values 0 and 5 are not consecutive, so the values must come from the given
            // array and not from the names' positions.
            var state = new EnumType("E_State", Int, new[] { "Idle", "Run" }, new long[] { 0, 5 });
            var temps = new ArrayType(Real, new Dimension(1, 3));
            var pos = new Member("fPos", new PrimitiveType("LREAL", AdsDatatypeId.ADST_REAL64), 0);
            pos.AddAttribute("BaseUnit", "Length");
            // The member offsets are 0, 8 and 10: the LREAL takes 8 bytes and the INT-based enum
            // takes 2. The test expects them back unchanged from SubItemInfos.
            var axis = new StructType("ST_Axis", new[] { pos, new Member("nState", state, 8), new Member("aTemp", temps, 10) });
            var symbol = new Symbol("MAIN.stAxis", axis, 0x4020, 0);
            symbol.AddAttribute("TcLinkTo", "Axis 1");

            ISymbol shown = new AdsSymbolAdaptor(symbol);

            Assert.Equal(DataTypeCategory.Struct, shown.Category);
            Assert.Null(shown.Parent);
            // Only the symbol's own attribute shows here. The member attribute BaseUnit belongs to
            // the sub-symbol and to the member info.
            Assert.Equal("TcLinkTo", shown.Properties.Single().Name);
            // Each sub-symbol's instance path is the parent path, a dot, and the member name, in
            // declaration order.
            Assert.Equal(new[] { "MAIN.stAxis.fPos", "MAIN.stAxis.nState", "MAIN.stAxis.aTemp" }, shown.SubSymbols.Select(s => s.InstancePath));
            Assert.Equal("MAIN.stAxis", shown.SubSymbols[0].Parent.InstancePath);
            Assert.Equal("Length", shown.SubSymbols[0].Properties.Single().Value);

            var members = shown.DataType.SubItemInfos;
            Assert.Equal(new[] { 0, 8, 10 }, members.Select(m => m.ByteOffset));
            Assert.Equal("BaseUnit", members[0].Properties.Single().Name);
            IDataType enumType = members[1].DataType;
            Assert.Equal(DataTypeCategory.Enum, enumType.Category);
            Assert.Equal("INT", enumType.BaseTypeName);
            // Enum values come back boxed as long, so the expected items must be 0L and 5L, not
            // int.
            Assert.Equal(new object[] { 0L, 5L }, enumType.EnumInfos.Select(e => e.Value));
            Assert.Equal(new[] { "Idle", "Run" }, enumType.EnumInfos.Select(e => e.Name));
            IDataType arrayType = shown.SubSymbols[2].DataType;
            Assert.Equal(DataTypeCategory.Array, arrayType.Category);
            Assert.Equal("REAL", arrayType.BaseType.Name);
            Assert.Equal(1, arrayType.ArrayInfos.Single().LowerBound);
            Assert.Equal(3, arrayType.ArrayInfos.Single().ElementCount);
            // An array with bounds 1..3 expands into one sub-symbol per element.
            Assert.Equal(3, shown.SubSymbols[2].SubSymbols.Count);
        }

        [Fact]
        public void CategoriesFlagsAndMethodsOfTypes()
        {
            // A string type built with the wide flag maps to StringW. Without the flag it maps to
            // String.
            Assert.Equal(DataTypeCategory.StringW, new AdsSymbolAdaptor(new Symbol("MAIN.ws", new StringType(10, true), 0x4020, 0)).Category);
            Assert.Equal(DataTypeCategory.String, new AdsDataTypeAdaptor(new StringType(10)).Category);
            Assert.Equal(PrimitiveTypeFlags.Unsigned, new AdsDataTypeAdaptor(new PrimitiveType("UDINT", AdsDatatypeId.ADST_UINT32)).Flags);
            // Non-primitive types report no primitive flags.
            Assert.Equal(PrimitiveTypeFlags.None, new AdsDataTypeAdaptor(new StringType(10)).Flags);
            var pointer = new AdsDataTypeAdaptor(new PointerType(Real));
            Assert.Equal(DataTypeCategory.Pointer, pointer.Category);
            Assert.Equal("REAL", pointer.BaseTypeName);

            var parameter = new RpcMethodParameter("nCount", "INT") { Size = 2 };
            var method = new RpcMethod("Move", "BOOL", "moves", parameter) { ReturnTypeSize = 1 };
            // A struct that carries RPC methods exposes them as MethodInfos. The sizes set on the
            // parameter and return type are passed through.
            var fb = new AdsDataTypeAdaptor(new StructType("FB_Axis", new Member[0], null, new[] { method }));
            IMethodInfo info = fb.MethodInfos.Single();
            Assert.Equal("Move", info.Name);
            Assert.Equal("BOOL", info.ReturnType);
            Assert.Equal(1, info.ReturnTypeSize);
            Assert.Equal(2, info.ParameterInfos.Single().Size);
            // A type without methods gives an empty list, not null.
            Assert.Empty(new AdsDataTypeAdaptor(Real).MethodInfos);
        }
    }
}
