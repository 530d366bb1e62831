using System;
using System.Collections.Generic;
using System.Linq;
using Examples.Scope;
using TwinCAT.Ads;
using TwinCAT.Measurement.FilterDesigner;
using Xunit;

namespace Tests.FilterDesigner
{
    public class FilterTargetTests
    {
        [Fact]
        public void ScanFindsTheFilterBenchesAndDownloadAndRemoveWriteTheCoefficients()
        {
            List<AdsDevice> devices = FilterTargetVerb.SetUpTarget("10.1.1.1.1.1", "10.1.1.1.2.1", 1002, 1000f);
            try
            {
                List<Filterbench> benches = ParseTargetHelper.ParseTarget("10.1.1.1.1.1");
                Assert.Equal(new[] { 1, 2 }, benches.Select(b => b.FilterNo));
                Filterbench first = benches[0];
                Assert.Equal("10.1.1.1.2.1", first.AmsNetId);
                Assert.Equal(1002, first.AmsPort);
                Assert.EndsWith("^Term 2 (EL3751) : 1002^Filter1^Channel1", first.BenchPath);
                Assert.Equal(0x8000, first.IdxCoeSettingAdr);

                var set = FilterDesignVerb.Design(new[] { "Butterworth", "LowPass", "4", "100", "1000" });
                Assert.False(set.WriteDownFilerCoefficients(new List<Filterbench> { first }, true));
                var coe = new CoEClass(first.AmsNetId, first.AmsPort);
                int[] written = FilterTargetVerb.ReadInts(coe.fReadCoeRegGroup(first.IdxCoeCoeffAdr, first.SubIdxCoeCoeffAdr, first.FIRmaxCoeff * 4));
                Assert.Equal(set.TotalBiquad_fixedpt, written.Take(12));
                Assert.All(written.Skip(12), v => Assert.Equal(0, v));
                Assert.Equal(0x21, BitConverter.ToUInt16(coe.fReadCoeReg(first.IdxCoeSettingAdr, first.SubIdxCoeSettingAdr, 2), 0));
                Assert.Equal(0u, coe.GetCurrentF008());

                var uploaded = new FilterDesignerPlot().UploadFilterFromTerminal(benches, true);
                Assert.Equal(new[] { true, false }, uploaded.Select(u => u.Enabled));
                Assert.Equal(set.TotalBiquad_Float, uploaded[0].TotalBiquad_Float);

                Assert.Empty(set.RemoveFilter(new List<Filterbench> { first }, false));
                Assert.All(FilterTargetVerb.ReadInts(coe.fReadCoeRegGroup(first.IdxCoeCoeffAdr, first.SubIdxCoeCoeffAdr, first.FIRmaxCoeff * 4)), v => Assert.Equal(0, v));
                Assert.Equal(0, BitConverter.ToUInt16(coe.fReadCoeReg(first.IdxCoeSettingAdr, first.SubIdxCoeSettingAdr, 2), 0));
            }
            finally
            {
                devices.ForEach(d => d.Dispose());
            }
        }

        [Fact]
        public void DownloadIsRefusedForAnotherRateOrPrecision()
        {
            List<AdsDevice> devices = FilterTargetVerb.SetUpTarget("10.1.1.2.1.1", "10.1.1.2.2.1", 1003, 1000f);
            try
            {
                Filterbench first = ParseTargetHelper.ParseTarget("10.1.1.2.1.1")[0];
                var coe = new CoEClass(first.AmsNetId, first.AmsPort);
                var messages = new List<string>();
                foreach (string[] design in new[]
                {
                    new[] { "Butterworth", "LowPass", "4", "100", "2000" },
                    new[] { "Butterworth", "LowPass", "4", "100", "1000", "0", "0", "FloatingPoint64Bit" },
                })
                {
                    var set = FilterDesignVerb.Design(design);
                    set.MessageEvent += (s, e) => messages.Add(e.Message);
                    Assert.True(set.WriteDownFilerCoefficients(new List<Filterbench> { first }, false));
                }
                Assert.Equal(2, messages.Count);
                Assert.StartsWith("Sampling rate must be 1000 Hz", messages[0]);
                Assert.StartsWith("Precision must be FixedPoint32Bit", messages[1]);
                Assert.Equal(0, BitConverter.ToUInt16(coe.fReadCoeReg(first.IdxCoeSettingAdr, first.SubIdxCoeSettingAdr, 2), 0));
            }
            finally
            {
                devices.ForEach(d => d.Dispose());
            }
        }
    }
}
