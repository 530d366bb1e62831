using TwinCAT.Measurement.WizardBase;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard
{
    /// <summary>A prefix in a list of the wizard, shown by its name.</summary>
    public class PrefixScrollData : ScrollData<eUnitPrefix>
    {
        public PrefixScrollData(eUnitPrefix data) : base(data)
        {
        }
    }

    /// <summary>A unit (the quantity itself or a user unit of it) that can show a quantity.</summary>
    public class SuitableUnitScrollData : ScrollData<IUnit>
    {
        public SuitableUnitScrollData(IUnit data) : base(data)
        {
        }
    }

    /// <summary>A terminal type of the source dictionary, shown as its terminals are.</summary>
    public class TerminalTypeScrollData : TerminalScrollData
    {
        public TerminalTypeScrollData(Unit data) : base(data)
        {
        }
    }

    /// <summary>A transformation of the dictionary.</summary>
    public class TransformationScrollData : ScrollData<UnitTransformation>
    {
        public TransformationScrollData(UnitTransformation data) : base(data)
        {
        }
    }

    /// <summary>A user unit of the dictionary.</summary>
    public class UserUnitScrollData : ScrollData<DerivedUnit>
    {
        public UserUnitScrollData(DerivedUnit data) : base(data)
        {
        }
    }
}
