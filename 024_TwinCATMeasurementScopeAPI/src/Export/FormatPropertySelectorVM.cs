using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    #region Use
    /***
     FormatPropertySelectorVM — базовый класс для ViewModel-ов, задающих конкретный выбор форматов (например, вывод в CSV, DAT и т.д).
     Этот класс служит универсальной основой, чтобы реализовать поведение по выбору свойств для различных форматов вывода.
     Пользователь может выбирать, нужно ли масштабировать значения при экспорте, и какие свойства форматирования использовать.
     Упрощает реализацию новых ViewModel для других форматирующих свойств без дублирования базовых свойств и логики.

     Фактическое применение выбранного формата к экспорту из этого класса не выполняется, это только конфиг.
     ***/

    //Базовый класс для ViewModel-оболочек выбора формата
    public abstract class FormatPropertySelectorVM : UserControlViewModelBase
    {
        #region Private Fields

        private bool scaleValues;
        #endregion

        #region Public Constructors

        public FormatPropertySelectorVM(string title) : base(title)
        {
            // The step can be passed at once, because every format setting has a usable default
            // and no input is required.
            this.CanNext = true;

            this.IsReady = true;
        }

        #region Public Properties

        // Properties возвращает конкретные объекты свойств формата
        public abstract FormatProperties Properties { get; }

        /// <summary>
        /// Derived classes return a constant here, which ties the view model to exactly one export
        /// format.
        /// </summary>
        public abstract ExportFormat Format { get; }
        #endregion

        /// <summary>
        /// ScaledValues is kept apart from Properties and does not set HasChanges, so callers must
        /// read it separately.
        /// </summary>
        public bool ScaledValues
        {
            get
            {
                return this.scaleValues;
            }

            set
            {
                // Like the other setters, a repeated value raises no PropertyChanged.
                if (this.scaleValues != value)
                {
                    this.scaleValues = value;

                    this.RaisePropertyChanged("ScaledValues");
                }
            }
        }
        #endregion
    }
    #endregion
}
