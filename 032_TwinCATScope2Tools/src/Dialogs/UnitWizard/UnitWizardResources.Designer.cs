namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard
{
    /// <summary>
    /// The texts of the unit wizard pages (UnitWizardResources.resx).
    /// </summary>
    internal class UnitWizardResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardResources", typeof(UnitWizardResources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string PrefixSelector_Header => ResourceManager.GetString("PrefixSelector_Header", Culture);

        internal static string PrefixSelector_InfoText => ResourceManager.GetString("PrefixSelector_InfoText", Culture);

        internal static string ScaledValue_firstPage => ResourceManager.GetString("ScaledValue_firstPage", Culture);

        internal static string ScaledValue_Header => ResourceManager.GetString("ScaledValue_Header", Culture);

        internal static string ScaledValue_InfoText => ResourceManager.GetString("ScaledValue_InfoText", Culture);

        internal static string TerminalValue_firstPage => ResourceManager.GetString("TerminalValue_firstPage", Culture);

        internal static string TerminalValue_Header => ResourceManager.GetString("TerminalValue_Header", Culture);

        internal static string TerminalValue_PresentationSelection_InfoText => ResourceManager.GetString("TerminalValue_PresentationSelection_InfoText", Culture);

        internal static string TerminalValue_additionalPage => ResourceManager.GetString("TerminalValue_additionalPage", Culture);

        internal static string TerminalValue_TransformationSelection_InfoText => ResourceManager.GetString("TerminalValue_TransformationSelection_InfoText", Culture);

        internal static string TerminalValue_thirdPage => ResourceManager.GetString("TerminalValue_thirdPage", Culture);

        internal static string TerminalValue_UserUnitSelection_InfoText => ResourceManager.GetString("TerminalValue_UserUnitSelection_InfoText", Culture);
    }
}
