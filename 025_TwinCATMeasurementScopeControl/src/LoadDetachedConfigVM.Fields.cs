using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.Control
{
    public partial class LoadDetachedConfigVM
    {
        /// <summary>The detached configurations of the chosen target's scope server.</summary>
        private ListScrollControlVM _Configs;
    }
}
