using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace Examples.Scope
{
    /// <summary>
    /// The unit wizard's pages as the user goes through them: the value type, then for a scaled
    /// value the quantity, its unit and a prefix, for an unscaled one the quantity, its unit, scale
    /// factor and offset; the prefix page on a unit configuration (base unit and user unit
    /// attributes) gives the resulting unit. The wizard window itself (MainUnitWizardVM, which
    /// creates the WPF pages) runs on Windows only; elsewhere the verb says so.
    /// </summary>
    public class ToolsUnitWizardVerb : IVerb
    {
        public string Name => "unitwizard";
        public string Usage => "scaled <quantity> <unit symbol> <prefix> | unscaled <quantity> <unit symbol> <factor> <offset> | prefix <base unit attribute> <user unit attribute|-> <prefix>";

        public int Run(string[] args)
        {
            var chooser = new ValueTypeChooserVM(true);
            switch (args[0])
            {
                case "scaled":
                    chooser.SelectedValueType = ValueTypes.ScaledValue;
                    var scaled = new ScaledValueUnitSelectorVM();
                    Select(scaled.QuantityListVM, args[1]);
                    Select(scaled.SuitableUnitListVM, args[2]);
                    Select(scaled.PrefixListVM, args[3]);
                    Console.WriteLine("value type " + chooser.SelectedValueType + ": quantity " + scaled.SelectedQuantity.BaseUnit + ", unit " + scaled.SelectedSuitableUnit.Symbol
                        + ", prefix " + scaled.SelectedPrefix + " -> " + scaled.Result + (scaled.IsReady ? " (ready" : " (not ready") + (scaled.UseCreate ? ", Create)" : ")"));
                    break;
                case "unscaled":
                    chooser.SelectedValueType = ValueTypes.UnScaledValue;
                    var unscaled = new UnscaledValueUnitSelectorVM();
                    Select(unscaled.QuantityListVM, args[1]);
                    Select(unscaled.SuitableUnitListVM, args[2]);
                    unscaled.ScaleFactor = double.Parse(args[3], CultureInfo.InvariantCulture);
                    unscaled.Offset = double.Parse(args[4], CultureInfo.InvariantCulture);
                    Console.WriteLine("value type " + chooser.SelectedValueType + ": quantity " + unscaled.SelectedQuantity.BaseUnit + ", unit " + unscaled.Result
                        + ", raw * " + unscaled.ScaleFactor.ToString(CultureInfo.InvariantCulture) + " + " + unscaled.Offset.ToString(CultureInfo.InvariantCulture) + (unscaled.IsReady ? " (ready)" : " (not ready)"));
                    break;
                default:
                    var config = new UnitConfiguration(Unit.ReadBaseUnitAttribute(args[1]), args[2] == "-" ? new DerivedUnit() : DerivedUnit.ReadUserUnitAttribute(args[2]), new UnitTransformation());
                    var prefix = new PrefixSelectorVM(config);
                    Select(prefix.PrefixListVM, args[3]);
                    UnitConfiguration result = prefix.ResultUnit;
                    Console.WriteLine("prefix " + prefix.SelectedPrefix + " -> " + prefix.Result + ": unit " + result.Unit.BaseUnit + " prefix " + result.Unit.Prefix
                        + ", user unit " + result.UserUnit.Name + " prefix " + result.UserUnit.Prefix + "; resulting unit " + result);
                    break;
            }
            return ToolsDialogsVerb.OnWindowsThread(() => Console.WriteLine("wizard opens on: " + OpenWizard())) ? 0 : 3;
        }

        /// <summary>Selects the list entry shown with the text.</summary>
        private static void Select(ListScrollControlVM list, string text)
        {
            int index = list.DataList.ToList().FindIndex(entry => entry.Text == text || entry.Text.StartsWith(text + " "));
            if (index < 0)
                throw new ArgumentException("no entry \"" + text + "\" in: " + string.Join(", ", list.DataList.Select(entry => entry.Text)));
            list.SelectedPoint = index;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string OpenWizard()
        {
            return new MainUnitWizardVM(true).SelectedOpenViewModel.MenuTitle;
        }
    }
}
