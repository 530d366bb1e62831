using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// The host's part for the scope API verbs, a .NET program of its own (the scope project
    /// registers its licence functions, which the licence stand-in refuses; see ApiSteps): it plays
    /// the PLC (an in-process ADS device at the NetId or another, port 851, with the symbols given as
    /// <c>name:TYPE</c>, TYPE a <see cref="Scope2DataType"/> name) and the Scope Server stand-in on that
    /// target, and creates a scope project with one ADS acquisition per symbol in its data pool and a YT
    /// chart whose axis group holds a channel for each.
    /// </summary>
    public sealed class ApiHost : IDisposable
    {
        private readonly AdsDevice plc;
        private readonly ScopeServer.ScopeServer server;
        private readonly Dictionary<string, Tuple<Symbol, Scope2DataType>> symbols = new Dictionary<string, Tuple<Symbol, Scope2DataType>>();

        public ScopeProject Project { get; }
        public ScopeServer.ScopeServer Server => server;
        public YTChart Chart { get; }

        /// <param name="plcNetId">Where the PLC runs when not at the project's NetId.</param>
        public ApiHost(string netId, IEnumerable<string> symbolTypes, string plcNetId = null)
        {
            var id = new AmsNetId(netId);
            plc = new AdsDevice(new AmsAddress(new AmsNetId(plcNetId ?? netId), 851), "PLC");
            server = new ScopeServer.ScopeServer(AdsRouter.LocalNetId);
            uint offset = 0;
            Project = new ScopeProject { Name = "Record" };
            Project.ProjectMessage += (s, e) => Console.WriteLine("message " + e.Type + ": " + e.Message);
            var pool = new DataPool();
            Project.AddMember(pool);
            foreach (var s in symbolTypes)
            {
                var type = (Scope2DataType)Enum.Parse(typeof(Scope2DataType), s.Split(':')[1]);
                var symbol = new Symbol(s.Split(':')[0], new PrimitiveType(type.GetTcTypeName(), DataTypeConverter.Scope2ToAdsDatatype(type)), 0x4020, offset);
                plc.AddSymbol(symbol);
                symbols[symbol.InstancePath] = Tuple.Create(symbol, type);
                offset += (uint)symbol.Size;
                pool.AddMember(new AdsAcquisition { AmsNetId = id, SymbolName = symbol.InstancePath, DataType = type });
            }
            Chart = new YTChart();
            Project.AddMember(Chart);
            var group = Chart.SubMember.OfType<AxisGroup>().FirstOrDefault();
            if (group == null) { group = new AxisGroup(); Chart.AddMember(group); }
            group.Copy(pool.SubMember.Cast<object>().ToList());
        }

        /// <summary>Sets the symbol of the PLC to the value, as the PLC program would.</summary>
        public void Write(string symbol, double value)
        {
            var s = symbols[symbol];
            plc.Write(s.Item1.IndexGroup, s.Item1.IndexOffset, ScopeHost.Bytes(s.Item2, value));
        }

        public void Dispose()
        {
            Project.Dispose();
            server.Dispose();
            plc.Dispose();
        }
    }
}
