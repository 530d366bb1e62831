using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Examples.Scope;
using TwinCAT.TargetBrowser.Control;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;
using Xunit;
using Record = TwinCAT.TargetBrowser.Definition.Record;

namespace Tests.TargetBrowserControl
{
    public class SymbolExportTests
    {
        [Fact]
        public void SelectedPlcSymbolsAreExportedWithTheirTypesAndTheSelectedRecord()
        {
            string plc = Path.GetTempFileName();
            File.WriteAllLines(plc, new[]
            {
                "enum E_State INT Idle=0 Run=1",
                "struct ST_Axis fPos:LREAL nState:E_State aTemp:REAL[0..1]",
                "symbol MAIN.stAxis ST_Axis",
                "symbol MAIN.nCount DINT",
                "attr MAIN.stAxis TcDisplay Axis",
                "attr ST_Axis.fPos BaseUnit Length",
            });
            using (var device = PlcFile.Load(plc))
            {
                var extension = new AdsTargetBrowserExtension();
                extension.Init();
                var start = new DateTime(2024, 5, 1, 8, 0, 0);
                var tags = new TagCollection { new Tag("Line", "2") };
                var record = new RecordVM(new Record(7, new TimeRange(start, start.AddHours(1)), "Run 7", tags),
                    new[] { new TimeRange(start.AddMinutes(5), start.AddMinutes(10)) });
                // The member is not among the extension's symbols and is added by hand.
                ISymbol member = new AdsSymbolAdaptor(device.FindSymbol("MAIN.stAxis.nState"));

                var xml = XElement.Parse(new SymbolExportInfoProvider(extension).ExportInfo(extension.TargetInfo, new List<RecordVM> { record },
                    extension.Symbols.ToArray().Concat(new[] { member }).ToArray()));

                Assert.Equal("10.1.2.3.1.1", xml.Element("TargetInfo").Element("AmsAddress").Element("AmsNetId").Value);
                XElement rec = xml.Element("TargetInfo").Element("Records").Element("Record");
                Assert.Equal("7", rec.Element("Id").Value);
                // The exported start is the start of the selection, not of the record, written as
                // a file time.
                Assert.Equal(start.AddMinutes(5).ToFileTime().ToString(), rec.Element("TimeRangeSelections").Element("TimeRangeSelection").Element("StartTime").Value);
                Assert.Equal("2", rec.Element("Tags").Element("Tag").Element("Value").Value);

                var types = xml.Element("DataTypes").Elements("DataType").ToDictionary(t => t.Element("Name").Value);
                // Every type that is reached is exported: the struct, its member types, the enum's
                // base INT, the array and its element REAL.
                Assert.Equal(new[] { "ST_Axis", "LREAL", "E_State", "INT", "ARRAY [0..1] OF REAL", "REAL", "DINT" }.OrderBy(n => n), types.Keys.OrderBy(n => n));
                // fPos is at bit 0, nState follows the 64-bit LREAL at bit 64, and aTemp follows
                // the 16-bit INT-based enum at bit 80.
                Assert.Equal(new[] { "0", "64", "80" }, types["ST_Axis"].Elements("SubItem").Select(s => s.Element("BitOffs").Value));
                Assert.Equal(new[] { "Idle", "Run" }, types["E_State"].Elements("EnumInfo").Select(e => e.Element("Text").Value));
                // [0..1] holds 2 elements.
                Assert.Equal("2", types["ARRAY [0..1] OF REAL"].Element("ArrayInfo").Element("Elements").Value);
                // An array type name carries no Namespace attribute.
                Assert.Null(types["ARRAY [0..1] OF REAL"].Element("Name").Attribute("Namespace"));

                var symbols = xml.Element("Symbols").Elements("Symbol").ToList();
                // Symbols come out in the order they were passed in, with the member last.
                Assert.Equal(new[] { "MAIN.stAxis", "MAIN.nCount", "MAIN.stAxis.nState" }, symbols.Select(s => s.Element("Name").Value));
                Assert.Equal("E_State", symbols[2].Element("BaseType").Value);
                // A member inherits the attributes of the symbols above it.
                Assert.Equal("TcDisplay", symbols[2].Element("Properties").Element("Property").Element("Name").Value);
                // 8 equals nState's bit offset of 64 divided by 8.
                Assert.Equal("8", symbols[2].Element("IndexOffset").Value);
                // The control is closed while the device is still loaded.
                extension.OnCloseControl();
            }
        }
    }
}
