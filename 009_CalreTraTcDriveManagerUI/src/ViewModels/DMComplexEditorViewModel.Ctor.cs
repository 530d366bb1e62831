using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public partial class DMComplexEditorViewModel
    {
        /// <summary>An editor without a unit (text, enumeration or plain number).</summary>
        public DMComplexEditorViewModel()
        {
        }

        /// <summary>An editor of a value of a unit type, shown in that type's base display unit.</summary>
        public DMComplexEditorViewModel(UnitType unitType)
        {
            this.unit = UnitHelper.GetUnitFromUnitType(unitType)?.Clone();
        }

        /// <summary>Composite format of the displayed value, with the value as argument 0.</summary>
        public string DisplayFormat { get; set; } = "{0:G6}";
    }
}
