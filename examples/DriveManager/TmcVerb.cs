using System;
using System.Linq;
using Privalix.TcDriveCommon.Helper;
using Privalix.TwinCAT.Modules;

namespace Examples.DriveManager
{
    /// <summary>
    /// Reads a module instance description (TMC) as the NC axis wrapper gets it from a tree item
    /// and prints its module, parameters, data types, data areas and parameter values.
    /// </summary>
    public class TmcVerb : IVerb
    {
        public string Name => "tmc";
        public string Usage => "<tmc.xml>";

        public int Run(string[] args)
        {
            // A file that deserializes to nothing leaves instance null, which ends in the "no
            // module instance" exit with code 2. A file that is some other type makes the cast
            // throw.
            var instance = (TcModuleInstance)XmlUtil.DeserializeXmlFile(args[0], typeof(TcModuleInstance), true);
            TcModuleInstanceModule module = instance?.Module;
            if (module == null)
            {
                Console.WriteLine("no module instance in " + args[0]);
                return 2;
            }
            // A missing CLSID prints both of its fields empty.
            Console.WriteLine("module {0} of class {1} ({2})", module.Name, module.CLSID?.Value, module.CLSID?.ClassFactory);
            // A missing parameter, data type, data area or value list is printed as empty rather
            // than failing.
            foreach (SymbolType parameter in module.Parameters?.Parameter ?? new SymbolType[0])
                Console.WriteLine("  parameter {0}: PTCID {1}, {2} bits, type {3}", parameter.Name.Value, parameter.PTCID, parameter.BitSize.Value, parameter.GetParameterTypeBaseType()?.Value);
            foreach (DataTypeType dataType in instance.DataTypes?.DataType ?? new DataTypeType[0])
            {
                Console.WriteLine("  data type {0} {1}: {2} bits", dataType.Name.Value, dataType.Name.GUID, dataType.BitSize.Value);
                foreach (SubItemType subItem in dataType.GetSubItemTypes())
                    Console.WriteLine("    {0} {1} at bit {2} ({3} bits)", subItem.Name.Value, subItem.Type.Value, subItem.BitOffs.Value, subItem.BitSize.Value);
                foreach (EnumInfoType enumInfo in dataType.GetEnumInfos())
                    Console.WriteLine("    {0} = {1}", enumInfo.Text.Value, enumInfo.Enum);
            }
            foreach (DataAreaType area in module.DataAreas ?? new DataAreaType[0])
                Console.WriteLine("  data area {0} ({1}, {2} bytes): {3}", area.Name, area.AreaNo.AreaType, area.ByteSize.Value,
                    string.Join(", ", area.Symbol.Select(s => s.Name.Value + " at bit " + s.BitOffs.Value)));
            // A parameter value prints its Value item, or its EnumText item when it has no Value.
            foreach (ParameterValueType value in module.ParameterValues ?? new ParameterValueType[0])
                Console.WriteLine("  value {0} = {1}", value.Name, value.GetNoneDataItem(ItemsChoiceType.Value) ?? value.GetNoneDataItem(ItemsChoiceType.EnumText));
            return 0;
        }
    }
}
