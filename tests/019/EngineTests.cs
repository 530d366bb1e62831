using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Examples.Analytics;
using Privalix.TwinCAT.RuntimeAdapterLib;
using Privalix.TwinCAT.RuntimeProxyLib;
using TwinCAT.Analytics.Engine;
using Xunit;

namespace Tests.AnalyticsEngine
{
    public class EngineTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), "aly-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every engine is tracked so that Dispose can stop running ones before disposing them.
        /// </summary>
        private readonly List<Engine> engines = new List<Engine>();

        public EngineTests() { Directory.CreateDirectory(temp); }

        public void Dispose()
        {
            foreach (var e in engines)
            {
                // Stop is called only in Run; engines in Config, Stop or Error are just disposed.
                if (e.State == AlyEngineState.Run)
                    e.Stop();
                e.Dispose();
            }
            Directory.Delete(temp, true);
        }

        /// <summary>The example's work folder: the module classes PassThrough, Gateway and Logger.</summary>
        private static string Data
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // The first ancestor of the output folder that holds examples/Analytics/data is
                // used.
                while (!Directory.Exists(Path.Combine(dir.FullName, "examples", "Analytics", "data")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "examples", "Analytics", "data");
            }
        }

        private Engine NewEngine(bool handleExceptions = true)
        {
            var e = new Engine(Data, handleExceptions);
            engines.Add(e);
            return e;
        }

        private static ExternalInput Input(Engine engine, string name)
        {
            return engine.SourceVariables.OfType<ExternalInput>().First(i => i.Name == name);
        }

        /// <summary>Writes the values 1 ms apart (and their times to the time input), returns what reaches Result.</summary>
        private static List<TimeValuePair> Run(Engine engine, int expected, params double[] values)
        {
            var received = new List<TimeValuePair>();
            // The handler can run on another thread; the lock keeps it and the polling loop apart.
            // It stays attached after Run returns.
            engine.SinkVariables.OfType<ExternalOutput>().First().ValueUpdate += (s, e) => { lock (received) received.AddRange(e.ValuePairsBuffer); };
            // Times step by 1,000,000 per value: three values get 0, 1000000 and 2000000.
            var times = values.Select((v, i) => (ulong)i * 1000000).ToArray();
            // The time input is optional; a source without "Source.Time" only gets the values.
            engine.SourceVariables.OfType<ExternalInput>().FirstOrDefault(i => i.Name == "Source.Time")?.WriteDataBlock(times, times, times.Last());
            Input(engine, "Source.Value").WriteDataBlock(times, values, values.Last());
            // Polls at most 200 × 25 ms = 5 s and may return fewer pairs than expected, so callers
            // assert on the content.
            for (int i = 0; i < 200 && received.Count < expected; i++)
                Thread.Sleep(25);
            lock (received)
                return received.ToList();
        }

        /// <summary>
        /// Values arrive as raw bytes; the first 8 are the LREAL.
        /// </summary>
        private static double Value(TimeValuePair pair) { return BitConverter.ToDouble((byte[])pair.Value, 0); }

        [Fact]
        public void NetworkCarriesTimestampedBlockFromExternalInputToOutputThenStopsAndResets()
        {
            var engine = NewEngine();
            Assert.Equal(new[] { "PassThrough", "Gateway", "Channels" }, engine.ModuleListAnalyticsKernel.Select(m => m.Name));
            var function = NetworkVerb.Build(engine, "PassThrough", 1000000, "LREAL");
            Assert.Equal("Pass_1", function.Title);
            Assert.Equal("Hands its inputs on to its outputs.", function.Description);
            engine.Start();
            Assert.Equal(AlyEngineState.Run, engine.State);

            var received = Run(engine, 3, 1.5, 2.5, 3.5);

            Assert.Equal(new ulong[] { 0, 1000000, 2000000 }, received.Select(p => p.Time));
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, received.Select(Value));
            engine.Stop();
            Assert.Equal(AlyEngineState.Stop, engine.State);
            // Stop removes every AutoRemoveLink.
            Assert.Empty(engine.Links.OfType<AutoRemoveLink>());
            var output = function.SubMember.OfType<ModuleOutput>().First(o => o.SymbolShortName == "Value");
            // The output keeps its last value after Stop; only Reset sets it back to 0.
            Assert.Equal(3.5, output.ReadValue());
            engine.Reset();
            Assert.Equal(0.0, output.ReadValue());
        }

        [Fact]
        public void ParametersKeepDefaultInitAndOnlineValue()
        {
            var engine = NewEngine();
            engine.CreateModule(engine.ModuleList.First(m => m.Name == "PassThrough"));
            var function = engine.Functions.Single();
            var parameters = function.SubMember.OfType<ModuleParameter>().ToDictionary(p => p.SymbolShortName);
            var gain = parameters["Gain"];
            // Default is 1.0 while init and online values start at 2.5. Writes take text and read
            // back as doubles.
            Assert.Equal(new object[] { 1.0, 2.5, 2.5 }, new[] { gain.ReadDefaultValue(), gain.ReadInitValue(), gain.ReadValue() });

            gain.WriteInitValue("4");
            gain.WriteValue("7.25");
            Assert.Equal(new object[] { 1.0, 4.0, 7.25 }, new[] { gain.ReadDefaultValue(), gain.ReadInitValue(), gain.ReadValue() });
            // Function-level validation accepts a number and refuses text, and WriteParameterValue
            // reaches Gain.
            Assert.True(function.ValidateParameterValue(9.5));
            Assert.False(function.ValidateParameterValue("fast"));
            function.WriteParameterValue(9.5);
            Assert.Equal(9.5, gain.ReadValue());
            // The "Default" callback puts the online value back to the default 1.0.
            gain.Callbacks.Single(c => c.Name == "Default").Call();
            Assert.Equal(1.0, gain.ReadValue());

            parameters["Version"].WriteInitValue("7");
            // Writing 7 to Version reads back 3, so the stored init value is not always the
            // written one.
            Assert.Equal(3u, parameters["Version"].ReadInitValue());
            parameters["Filter"].WriteInitValue("Median");
            Assert.Equal("Median", parameters["Filter"].ReadInitValue());
            Assert.Equal(new object[] { "None", "Mean", "Median" }, parameters["Filter"].ValuePreview);
        }

        [Fact]
        public void AParameterThatSizesADynamicAreaRebuildsItsOutputs()
        {
            var engine = NewEngine(false);
            engine.CreateModule(engine.ModuleList.First(m => m.Name == "Channels"));
            var function = engine.Functions.Single();
            var count = function.SubMember.OfType<ModuleParameter>().Single(p => p.SymbolShortName == "nChannels");
            // nChannels rebuilds the outputs with two-digit indices and Pids 8 apart from 0x10000:
            // 0x10000, 0x10008 and 0x10010. Lowering it to 1 drops the rest.
            count.WriteValue("3");
            var outputs = function.SubMember.OfType<ModuleOutput>().ToList();
            Assert.Equal(new[] { "Channel_00", "Channel_01", "Channel_02" }, outputs.Select(o => o.SymbolShortName));
            Assert.Equal(new[] { 0, 1, 2 }, outputs.Select(o => o.DynamicIndex));
            Assert.Equal(new uint[] { 0x10000, 0x10008, 0x10010 }, outputs.Select(o => o.Pid));
            count.WriteValue("1");
            Assert.Equal("Channel_00", function.SubMember.OfType<ModuleOutput>().Single().SymbolShortName);
        }

        [Fact]
        public void SavedConfigurationLoadsIntoANewEngineAndRuns()
        {
            var engine = NewEngine();
            var function = NetworkVerb.Build(engine, "PassThrough", 1000000, "T_Temperature");
            var parameters = function.SubMember.OfType<ModuleParameter>().ToDictionary(p => p.SymbolShortName);
            // For the T_Temperature alias, ValueType gets LREAL_, while the input keeps the alias
            // as its type name.
            Assert.Equal("LREAL_", parameters["ValueType"].ReadInitValue());
            parameters["Gain"].WriteValue("7");
            string file = Path.Combine(temp, "network.xml");
            // The online Gain of 7 is saved as the init value, as the reload shows.
            engine.SaveConfig(file);

            // Both Text symbols are saved with DisplayName "Text" and a WBC_DisplayPrefix of
            // "String".
            var texts = XElement.Load(file).Descendants("Symbol").Where(s => (string)s.Element("Name") == "Text").ToList();
            Assert.Equal(2, texts.Count);
            Assert.All(texts, t => Assert.Equal("Text", (string)t.Element("DisplayName")));
            Assert.All(texts, t => Assert.Contains(t.Descendants("Property"), p => (string)p.Element("Name") == "WBC_DisplayPrefix" && (string)p.Element("Value") == "String"));

            var loaded = NewEngine();
            loaded.LoadConfig(file);
            // A loaded network lists its source, function, input link, result and output link in
            // this order.
            Assert.Equal(new[] { "Source", "Pass_1", "Link: Source.Value -> Value", "Result", "Link: Value out -> Result" }, loaded.SubMember.Select(m => m.Title));
            Assert.Equal(7.0, loaded.Functions.Single().SubMember.OfType<ModuleParameter>().First(p => p.SymbolShortName == "Gain").ReadInitValue());
            Assert.Equal("T_Temperature", Input(loaded, "Source.Value").TypeName);
            loaded.Start();
            Assert.Equal(new[] { 4.5 }, Run(loaded, 1, 4.5).Select(Value));
        }

        [Fact]
        public void ConfigurationOfAnOlderRuntimeIsSavedWithItsStringTypeRepaired()
        {
            var engine = NewEngine();
            engine.LoadConfig(Path.Combine(Data, "OldRuntime.xml"));
            string file = Path.Combine(temp, "repaired.xml");
            engine.SaveConfig(file);

            var areas = XElement.Load(file).Descendants("DataArea").ToDictionary(a => (string)a.Element("Name"));
            // Saving a configuration of the older runtime writes the output Text with BaseType
            // STRING(255) and this GUID.
            var output = areas["Outputs"].Elements("Symbol").Single(s => (string)s.Element("Name") == "Text").Element("BaseType");
            Assert.Equal("STRING(255)", output.Value);
            Assert.Equal("{18071995-0000-0000-0000-0001000000FF}", (string)output.Attribute("GUID"));
            var input = areas["Inputs"].Elements("Symbol").Single(s => (string)s.Element("Name") == "Text");
            Assert.Equal("Text", (string)input.Element("DisplayName"));
        }

        [Fact]
        public void TypeNamesGiveAnalyticsDataTypes()
        {
            Assert.Equal(EAlyDataType.LREAL_, EAlyDataTypeConverter.FromTcTypeName("lreal"));
            // Type names match case-insensitively, but an enum member name with its trailing
            // underscore and an alias are not known.
            Assert.Equal(EAlyDataType.NotInitialized, EAlyDataTypeConverter.FromTcTypeName("LREAL_"));
            Assert.Equal(EAlyDataType.NotInitialized, EAlyDataTypeConverter.FromTcTypeName("T_Temperature"));
            Assert.Equal(EAlyDataType.UDINT_, EAlyDataTypeConverter.FromDotNetTypeName("System.UInt32"));
            Assert.Equal(EAlyDataType.BOOL_, EAlyDataTypeConverter.FromDotNetTypeName("Boolean"));
            // .NET names are accepted in full or short form; String has no analytics type.
            Assert.Equal(EAlyDataType.NotInitialized, EAlyDataTypeConverter.FromDotNetTypeName("System.String"));
        }

        [Fact]
        public void ARunningEngineRefusesLoadSaveAndRemoveUntilStopped()
        {
            var engine = NewEngine(false);
            var function = NetworkVerb.Build(engine, "PassThrough", 1000000, "LREAL");
            engine.Start();
            string file = Path.Combine(temp, "running.xml");
            // While running, loading, saving, removing and resizing an input all throw. The first
            // three name the Config state in the message.
            Assert.Contains("Config-State only", Assert.Throws<AnalyticsEngineException>(() => engine.LoadConfig(file)).Message);
            Assert.Contains("Config-State only", Assert.Throws<AnalyticsEngineException>(() => engine.SaveConfig(file)).Message);
            Assert.Contains("Config-State only", Assert.Throws<AnalyticsEngineException>(() => engine.Remove(function)).Message);
            Assert.Throws<AnalyticsEngineException>(() => Input(engine, "Source.Value").ByteSize = 4);

            engine.Stop();
            // Saving after Stop puts the engine into Config.
            engine.SaveConfig(file);
            Assert.Equal(AlyEngineState.Config, engine.State);
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void StartWithoutInputSourceFailsAndLeavesTheEngineStopped()
        {
            var engine = NewEngine(false);
            engine.CreateModule(engine.ModuleList.First(m => m.Name == "PassThrough"));
            // Start without an input source throws, leaves the state at Stop and creates no task.
            Assert.Throws<AnalyticsEngineException>(() => engine.Start());
            Assert.Equal(AlyEngineState.Stop, engine.State);
            Assert.Null(engine.Functions.Single().Task);
        }

        [Fact]
        public void RelinkingAnInputDetachesTheOldLinkWhoseAdapterTheSourceReusesLater()
        {
            var engine = NewEngine();
            NetworkVerb.Build(engine, "PassThrough", 1000000, "LREAL");
            engine.InputSources.Single().AddInput("Other", "other", 8, "LREAL");
            var first = engine.Links.OfType<ExtInputLink>().Single();

            // Linking another source to the same input detaches the old link: its Sink is null and
            // its name ends in "->empty".
            engine.CreateLink("Source.Other", "PassThrough.Inputs.Value");
            Assert.Null(first.Sink);
            Assert.Equal("Map_Source.Value->empty", first.ObjectName);

            // Linking Source.Value again reuses the detached link object instead of adding a third
            // link.
            engine.CreateLink("Source.Value", "PassThrough.Inputs.Text");
            Assert.Equal(2, engine.Links.OfType<ExtInputLink>().Count());
            Assert.Equal("PassThrough.Inputs.Text", first.Sink.Name);
            Assert.Equal("Map_Source.Value->PassThrough.Inputs.Text", first.ObjectName);
        }

        [Fact]
        public void RemovingAModuleRemovesItsLinksAndRuntimeObjects()
        {
            var engine = NewEngine();
            var function = NetworkVerb.Build(engine, "PassThrough", 1000000, "LREAL");
            engine.Remove(function);
            Assert.Empty(engine.Functions);
            Assert.Empty(engine.Links);
            Assert.Equal(new[] { "Source", "Result" }, engine.SubMember.Select(m => m.Title));
            Assert.Null(engine.SinkVariables.OfType<ExternalOutput>().Single().ReadValue());
        }

        [Fact]
        public void AfterARuntimeErrorTheNextStartReinitialisesWithTheSameNetwork()
        {
            var engine = NewEngine(false);
            NetworkVerb.Build(engine, "PassThrough", 1000000, "LREAL");
            // The private field _Runtime is read by reflection to force the error state; renaming
            // that field breaks this test.
            var runtime = (TcRuntimeAdapter)typeof(Engine).GetField("_Runtime", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            runtime.Runtime.SetState(TC_ADS_STATE.TC_ADS_STATE_ERROR);
            Assert.Equal(AlyEngineState.Error, engine.State);

            // Start from Error reinitialises and runs the same network.
            engine.Start();
            Assert.Equal(AlyEngineState.Run, engine.State);
            Assert.Equal(new[] { 2.0, 3.0 }, Run(engine, 2, 2.0, 3.0).Select(Value));
        }

        [Fact]
        public void AnInputIsFinishedWhenItsLinksReachTheStopTime()
        {
            var engine = NewEngine();
            NetworkVerb.Build(engine, "PassThrough", 1000000, "LREAL");
            engine.Start();
            var input = Input(engine, "Source.Value");
            // The stop time equals the second sample's time; Finished turns true once the links
            // get there.
            input.SetStopTime(1000000);
            Assert.False(input.Finished);
            Run(engine, 2, 1.0, 2.0, 3.0);
            Assert.True(input.Finished);
        }

        [Fact]
        public void AnOutputReceivesItsValuesInBlocksOfItsBufferSize()
        {
            var engine = NewEngine();
            engine.CreateModule(engine.ModuleList.First(m => m.Name == "PassThrough"));
            engine.CreateInputSource("Source", "test", 1000000);
            engine.InputSources.Single().AddInput("Time", "t", 8, "ULINT");
            engine.InputSources.Single().AddInput("Value", "v", 8, "LREAL");
            engine.CreateOutput("Result", "r", "Result", 8, "LREAL");
            var output = engine.SinkVariables.OfType<ExternalOutput>().Single();
            output.BufferSize = 2;
            // A buffer size of 0 throws. With a size of 2, four values arrive as two blocks of 2.
            Assert.Throws<ArgumentException>(() => output.BufferSize = 0);
            engine.CreateLink("Source.Value", "PassThrough.Inputs.Value");
            engine.CreateLink("PassThrough.Outputs.Value", "Result");
            var blocks = new List<int>();
            output.ValueUpdate += (s, e) => blocks.Add(e.ValuePairsBuffer.Length);
            engine.Start();

            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, Run(engine, 4, 1.0, 2.0, 3.0, 4.0).Select(Value));
            Assert.Equal(new[] { 2, 2 }, blocks);
        }

        [Fact]
        public void AnOutputKeepsItsLastBlockForReadingAndPreview()
        {
            var engine = NewEngine();
            NetworkVerb.Build(engine, "PassThrough", 1000000, "LREAL");
            var output = engine.SinkVariables.OfType<ExternalOutput>().Single();
            engine.Start();
            Run(engine, 2, 1.5, 2.5);
            // ReadValue gives the last pair, and the preview holds only that pair.
            Assert.Equal(2.5, Value((TimeValuePair)output.ReadValue()));
            Assert.Equal(new[] { 2.5 }, output.ValuePreview.Cast<TimeValuePair>().Select(Value));
        }

        [Fact]
        public void CheckingAParameterValueLeavesTheParameterAsItIs()
        {
            var engine = NewEngine();
            engine.CreateModule(engine.ModuleList.First(m => m.Name == "PassThrough"));
            var gain = engine.Functions.Single().SubMember.OfType<ModuleParameter>().Single(p => p.SymbolShortName == "Gain");
            // Validating on the parameter itself does not write, so the online value stays 2.5.
            Assert.True(gain.ValidateParameterValue(9.5));
            Assert.Equal(2.5, gain.ReadValue());
        }

        /// <summary>
        /// Signal implements the event only through the interface declaring it; Register must
        /// accept such a type without throwing.
        /// </summary>
        public interface ISignal { event EventHandler Changed; }
        public class Signal : ISignal { public event EventHandler Changed { add { } remove { } } }

        [Fact]
        public void ATypeWhoseInterfaceDeclaresItsEventRegistersAsEventSource()
        {
            Assert.Null(Record.Exception(() => ((EventSourceManager)EventSourceManager.Instance).Register(typeof(Signal))));
        }
    }
}
