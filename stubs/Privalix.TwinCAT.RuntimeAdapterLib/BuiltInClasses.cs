// Stand-in (Privalix.TwinCAT.RuntimeAdapterLib): the classes of the runtime itself, in the class file form.
namespace Privalix.TwinCAT.RuntimeAdapterLib
{
    internal static class BuiltInClasses
    {
        internal const string Factory = "TcApplicationRuntimeModules";
        internal const string TaskClsid = "{e3de9140-8259-45b8-8653-5e5f552bed31}";
        internal const string MappingClsid = "{3282adf5-0d4e-48bf-83da-8a9b1ffb0bcc}";
        private const string Adapters = "Privalix.TwinCAT.ApplicationRuntimeModuleAdapterLib";

        /// <summary>Task: cycle time in ns. Mapping: copies ByteSize bytes from the source object's
        /// process image (ADI, PID = index offset) to the target's after the source ran. The external
        /// source adapter writes the samples it is given into its target, the external sink adapter
        /// reads samples from its target (its source of data) and hands them on in blocks of BufferSize.</summary>
        internal const string Xml = @"<ModuleClasses>
  <Module><Name>Task</Name><CLSID ClassFactory='" + Factory + "'>" + TaskClsid + @"</CLSID><Hidden>true</Hidden>
    <Parameters>
      <Parameter PTCID='#x02001001'><Name>CycleTime</Name><BaseType>UDINT</BaseType><Default>1000000</Default></Parameter>
      <Parameter PTCID='#x02001002'><Name>Priority</Name><BaseType>UDINT</BaseType><Default>1</Default></Parameter>
      <Parameter PTCID='#x02001003'><Name>Affinity</Name><BaseType>UDINT</BaseType><Default>0</Default></Parameter>
    </Parameters></Module>
  <Module><Name>Mapping</Name><CLSID ClassFactory='" + Factory + "'>" + MappingClsid + @"</CLSID><Hidden>true</Hidden>
    <Parameters>
      <Parameter PTCID='1'><Name>Source.PID</Name><BaseType>PTCID</BaseType></Parameter>
      <Parameter PTCID='2'><Name>Source.Context</Name><BaseType>UDINT</BaseType></Parameter>
      <Parameter PTCID='4'><Name>Target.PID</Name><BaseType>PTCID</BaseType></Parameter>
      <Parameter PTCID='5'><Name>Target.Context</Name><BaseType>UDINT</BaseType></Parameter>
      <Parameter PTCID='7'><Name>ByteSize</Name><BaseType>UDINT</BaseType></Parameter>
      <Parameter PTCID='8'><Name>Map.SrcADI</Name><BaseType>OTCID</BaseType></Parameter>
      <Parameter PTCID='9'><Name>Map.DstADI</Name><BaseType>OTCID</BaseType></Parameter>
    </Parameters></Module>
  <Module><Name>ExternalSource</Name><CLSID ClassFactory='" + Factory + @"'>{b08a088b-8421-4422-9208-a4c55670e939}</CLSID><Hidden>true</Hidden>
    <Extension>" + Adapters + ".TcExternalSourceAdapter, " + Adapters + @"</Extension>
    <Parameters>
      <Parameter PTCID='2'><Name>Target.PID</Name><BaseType>PTCID</BaseType></Parameter>
      <Parameter PTCID='3'><Name>ByteSize</Name><BaseType>UDINT</BaseType></Parameter>
      <Parameter PTCID='4'><Name>Target.ADI</Name><BaseType>OTCID</BaseType></Parameter>
      <Parameter PTCID='5'><Name>Target.Context</Name><BaseType>UDINT</BaseType></Parameter>
      <Parameter PTCID='6'><Name>MaxBufferSamples</Name><BaseType>UDINT</BaseType><Default>10000</Default></Parameter>
    </Parameters></Module>
  <Module><Name>ExternalSink</Name><CLSID ClassFactory='" + Factory + @"'>{62b6fdc4-c25d-47e3-8221-b33e7491936e}</CLSID><Hidden>true</Hidden>
    <Extension>" + Adapters + ".TcExternalSinkAdapter, " + Adapters + @"</Extension>
    <Parameters>
      <Parameter PTCID='2'><Name>Target.PID</Name><BaseType>PTCID</BaseType></Parameter>
      <Parameter PTCID='3'><Name>ByteSize</Name><BaseType>UDINT</BaseType></Parameter>
      <Parameter PTCID='4'><Name>Target.ADI</Name><BaseType>OTCID</BaseType></Parameter>
      <Parameter PTCID='5'><Name>Target.Context</Name><BaseType>UDINT</BaseType></Parameter>
      <Parameter PTCID='6'><Name>MaxBufferSamples</Name><BaseType>UDINT</BaseType><Default>10000</Default></Parameter>
      <Parameter PTCID='8'><Name>BufferSize</Name><BaseType>UDINT</BaseType><Default>1</Default></Parameter>
    </Parameters></Module>
</ModuleClasses>";
    }
}
