namespace TwinCAT.Measurement.WizardBase
{
    using System;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.Extensibility.Interop;

    /// <summary>
    /// A command of a wizard page that runs an action taking no parameter.
    /// </summary>
    public class NoParameterCommand : RelayCommand
    {
        public NoParameterCommand(Action action) : base(o => action())
        {
        }
    }

    /// <summary>
    /// Creates the collections that the wizard's lists hold their entries in.
    /// </summary>
    public static class CollectionInitializer
    {
        public static IScrollDataCollection CreateScrollDataCollection()
        {
            return new ScrollDataCollection();
        }
    }
}
