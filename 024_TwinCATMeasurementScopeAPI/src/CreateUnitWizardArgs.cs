namespace TwinCAT.Measurement.Scope.API;

using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;

/// <summary>
/// Defines a set of parameters that are transmitted in the CreateUnitWizard EventArgs.
/// </summary>
public class CreateUnitWizardArgs : System.EventArgs
{
    /// <summary>
    /// Creates a new instance of <see cref="CreateUnitWizardArgs"/>
    /// </summary>
    public CreateUnitWizardArgs(bool UseTerminal = false)
    {
            // The wizard starts with no configuration and no created unit. Handlers fill in
            // UnitConfiguration, and the calling application sets CreatedUnit once it has created
            // a unit.
            this.CanUseTerminal = UseTerminal;
            this.UnitConfiguration = null;
            this.CreatedUnit = false;
    }

        /// <summary>
        /// Represents a <see cref="UnitConfiguration"/> , that could be received from the wizard.
        /// </summary>
    public UnitConfiguration UnitConfiguration { get; set; }
        /// <summary>
        /// This property will be set from the calling application, if a <see cref="Acquisitor"/> was successful created.
        /// </summary>
    public bool CreatedUnit { get; set; }
        /// <summary>
        /// This property will be set from within the wizard, if it is allowed to use a terminal.
        /// </summary>
    public bool CanUseTerminal { get; internal set; }
}
