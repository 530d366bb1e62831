using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Measurement.FilterDesigner;
using Xunit;

namespace Tests.FilterDesigner
{
    /// <summary>
    /// Scanning a PLC solution folder for filter declarations and writing a design into the checked
    /// ones.
    /// </summary>
    public class FilterPlcTests
    {
        /// <summary>
        /// One declaration sits after a // comment and another type name sits inside a (* *)
        /// comment, so comments in the source are tested.
        /// </summary>
        private const string Pou = @"<?xml version=""1.0"" encoding=""utf-8""?>
<TcPlcObject Version=""1.1.0.1"">
  <POU Name=""MAIN"" Id=""{3c2d1a55-0c0b-4f7e-9a51-2f4c8f0e1a01}"" SpecialFunc=""None"">
    <Declaration><![CDATA[PROGRAM MAIN
VAR
	stSpec : ST_FTR_IIRSpec; // design of the low pass
	(* coefficients; ST_FTR_IIRSos in a comment is no declaration *)
	stCoeff : ST_FTR_IIRCoeff := (pCoefficientArrayAdr_A := ADR(aA), nCoefficientArraySize_A := SIZEOF(aA), pCoefficientArrayAdr_B := ADR(aB), nCoefficientArraySize_B := SIZEOF(aB));
	aA : ARRAY [1..3] OF LREAL := [1, 0, 0];
	aB : ARRAY [1..3] OF LREAL := [1, 0, 0]; // old numerator
END_VAR
]]></Declaration>
    <Implementation>
      <ST><![CDATA[]]></ST>
    </Implementation>
  </POU>
</TcPlcObject>";

        /// <summary>
        /// The only filter declaration in this file has a trailing comment and must come out
        /// unchanged.
        /// </summary>
        private const string Gvl = @"<?xml version=""1.0"" encoding=""utf-8""?>
<TcPlcObject Version=""1.1.0.1"">
  <GVL Name=""GVL"" Id=""{3c2d1a55-0c0b-4f7e-9a51-2f4c8f0e1a02}"">
    <Declaration><![CDATA[VAR_GLOBAL
	stSos : ST_FTR_IIRSos := (nOversamples := 1); (* kept *)
END_VAR
]]></Declaration>
  </GVL>
</TcPlcObject>";

        /// <summary>
        /// MAIN lies in a subfolder to test the recursive scan; Other.TcDUT has GVL content, but
        /// the scan lists only two files.
        /// </summary>
        private static string Folder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fdplc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "POUs"));
            File.WriteAllText(Path.Combine(dir, "POUs", "MAIN.TcPOU"), Pou);
            File.WriteAllText(Path.Combine(dir, "GVL.TcGVL"), Gvl);
            File.WriteAllText(Path.Combine(dir, "Other.TcDUT"), Gvl);
            return dir;
        }

        /// <summary>
        /// A second-order Butterworth low pass at 100 Hz and 1 kHz, with the precision and PLC
        /// options a transfer needs; every message is collected.
        /// </summary>
        private static FilterDesignerFilterSet Set(List<string> messages)
        {
            var set = FilterDesignVerb.Design(new[] { "Butterworth", "LowPass", "2", "100", "1000" });
            set.Precision = EPrecision.FloatingPoint64Bit;
            set.EnablePLCOptions = true;
            set.MessageEvent += (s, e) => messages.Add(e.Message);
            return set;
        }

        /// <summary>
        /// The tree is the only TreeView in the only TableLayoutPanel of the scan control.
        /// </summary>
        private static TreeView Tree(Control scan) => scan.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<TreeView>().Single();

        [Fact]
        public void CheckedDeclarationsGetTheDesignAndCommentsStay()
        {
            UiThread.Run(() =>
            {
                string dir = Folder();
                var messages = new List<string>();
                FilterDesignerFilterSet set = Set(messages);
                using (var scan = new FilterDesignerParsePlcSolutionFolder { FilterSet = set, SolutionFolder = dir })
                {
                    scan.ScanSolutionFolder();
                    Assert.Equal(2, scan.FileList.Count);
                    TreeNode main = Tree(scan).Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text.EndsWith("MAIN.TcPOU"));
                    // The type in the comment gets no node; each node is the type plus its index
                    // in the file.
                    Assert.Equal(new[] { "ST_FTR_IIRSpec 0", "ST_FTR_IIRCoeff 1" }, main.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    // Only the coefficient declaration is checked, so only it receives the design.
                    main.Nodes[1].Checked = true;
                    scan.TransferFilterToPlc();
                }
                Assert.Equal(new[] { "1 files changed" }, messages);
                string text = File.ReadAllText(Path.Combine(dir, "POUs", "MAIN.TcPOU"));
                Assert.Contains("stSpec : ST_FTR_IIRSpec; // design of the low pass", text);
                Assert.Contains("(* coefficients; ST_FTR_IIRSos in a comment is no declaration *)", text);
                // The transfer adds nOversamples := 1 to the checked declaration.
                Assert.Contains("nOversamples := 1,", text);
                // The denominator starts with a0 = 1; the name is followed by a tab after
                // rewriting.
                Assert.Contains("aA\t: ARRAY [1..3] OF LREAL := [1, -1.1429805025399, 0.412801598096189];", text);
                // The numerator replaces the old values and keeps the trailing comment.
                Assert.Contains("[0.0674552738890719, 0.134910547778144, 0.0674552738890719]; // old numerator", text);
                // Nothing in the GVL was checked, so it stays byte for byte.
                Assert.Equal(Gvl, File.ReadAllText(Path.Combine(dir, "GVL.TcGVL")));
            });
        }

        [Fact]
        public void TransferNeedsPlcOptionsDoublePrecisionAndTheScannedFolder()
        {
            UiThread.Run(() =>
            {
                string dir = Folder();
                var messages = new List<string>();
                FilterDesignerFilterSet set = Set(messages);
                set.Precision = EPrecision.FixedPoint32Bit;
                using (var scan = new FilterDesignerParsePlcSolutionFolder { FilterSet = set, SolutionFolder = dir })
                {
                    scan.ScanSolutionFolder();
                    // Nothing is checked yet, which gives the first message.
                    scan.TransferFilterToPlc();
                    // Checks the first declaration in every scanned file.
                    foreach (TreeNode file in Tree(scan).Nodes[0].Nodes)
                        file.Nodes[0].Checked = true;
                    scan.TransferFilterToPlc();
                    set.Precision = EPrecision.FloatingPoint64Bit;
                    set.EnablePLCOptions = false;
                    scan.TransferFilterToPlc();
                    // A folder different from the scanned one.
                    scan.SolutionFolder = Path.Combine(dir, "POUs");
                    scan.TransferFilterToPlc();
                }
                // One message per refused transfer, in the order the checks run; the accent in
                // "Don´t" must match the text exactly.
                Assert.Equal(new[] { "Please choose a node first", "Precision must be FloatingPoint64Bit.", "Please set EnablePLCOptions to true.", "Don´t change the solution folder after the scan." }, messages);
                // Every transfer was refused, so MAIN is unchanged.
                Assert.Equal(Pou, File.ReadAllText(Path.Combine(dir, "POUs", "MAIN.TcPOU")));
            });
        }
    }
}
