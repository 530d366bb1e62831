/*
 * Simple value-and-label pairs used as combo box entries in the unit dictionary editor. Each class
 * holds one unit-related value (a derived unit, prefix, source unit, base unit or transformation)
 * next to the string shown for it. TerminalPresentationList instead pairs one unit with a
 * collection of units.
 */
using System.Collections.ObjectModel;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    public class ComboBoxItemUserUnit
    {
        public DerivedUnit ValueUserUnitEnum { get; set; }
        public string ValueUserUnitString { get; set; }
    }

    public class ComboBoxItemPrefix
    {
        public eUnitPrefix ValuePrefixEnum { get; set; }
        public string ValuePrefixString { get; set; }
    }
    public class ComboBoxItemSourceUnit
    {
        public Unit ValueSourceUnitEnum { get; set; }
        public string ValueSourceUnitString { get; set; }
    }

    public class TerminalPresentationList
    {
        public Unit TerminalType { get; set; }
        public ObservableCollection<Unit> TerminalPresentations { get; set; }
    }

    public class ComboBoxItemBaseUnit
    {
        public eUnitBase ValueBaseUnitEnum { get; set; }
        public string ValueBaseUnitString { get; set; }
    }


    /// <summary>
    /// TransformationEditorViewModel fills these from a UnitTransformation, using the
    /// transformation's Name as the label.
    /// </summary>
    public class ComboBoxItemTransformation
    {
        public UnitTransformation ValueTransformationEnum { get; set; }
        public string ValueTransformationString { get; set; }
    }


}
