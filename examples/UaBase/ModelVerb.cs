using System;
using NormeTra.UaBase;

namespace Examples.UaBase
{
    /// <summary>A .NET class that the model mapper maps onto a UA object: a motor with a speed, a read-only serial number and a nested sensor.</summary>
    [UaTypeDefinition]
    public class Motor
    {
        [UaInstanceDeclaration(NamespaceUri = "urn:example:model")]
        public double Speed { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "urn:example:model", BrowseName = "SerialNumber", AccessLevel = AccessLevels.CurrentRead)]
        public string Serial { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "urn:example:model")]
        public Sensor Temperature { get; set; }
    }

    /// <summary>A child object whose value is its Reading.</summary>
    [UaTypeDefinition]
    public class Sensor
    {
        [UaInstanceDeclaration(IsValue = true)]
        public float Reading { get; set; }
    }

    /// <summary>Maps a Motor onto a UA object model and reads and writes its values by browse path.</summary>
    public class ModelVerb : IVerb
    {
        public string Name { get { return "model"; } }
        public string Usage { get { return "<speed>   map a motor, write Speed (and SerialNumber), read every mapping"; } }

        public int Run(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine(Usage); return 1; }
            Motor motor = new Motor() { Speed = 0, Serial = "M-1", Temperature = new Sensor() { Reading = 21.5f } };
            ModelHandle handle = Map(motor);

            foreach (ModelMapping mapping in handle.Mappings)
            {
                if (mapping.ToString().EndsWith(":Speed")) Console.WriteLine("set " + mapping + ": " + ModelMapper.SetValue(null, mapping, new DataValue(new Variant(args[0], null))));
                if (mapping.ToString().EndsWith(":SerialNumber")) Console.WriteLine("set " + mapping + ": " + ModelMapper.SetValue(null, mapping, new DataValue(new Variant("M-2"))) + " " + mapping.StatusCode);
            }

            foreach (ModelMapping mapping in handle.Mappings)
            {
                DataValue value = ModelMapper.GetValue(null, mapping);
                Console.WriteLine("get " + mapping + " = " + value.WrappedValue + " (" + value.WrappedValue.TypeInfo + ", " + value.StatusCode + ")");
            }

            Console.WriteLine("motor.Speed = " + motor.Speed);
            return 0;
        }

        /// <summary>The mappings of a motor with the namespace table [UA, urn:example:model].</summary>
        public static ModelHandle Map(Motor motor)
        {
            NamespaceTable namespaces = new NamespaceTable();
            namespaces.Add("urn:example:model");
            return ModelMapper.GetModelHandle(namespaces, motor);
        }
    }
}
