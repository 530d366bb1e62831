using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    #region Use
    /***
        Это простая ViewModel, которая предоставляет обёртку над значением Timelines,
        без дополнительных методов или логики. Свойство Value оборачивается для
        поддержки привязки (binding) и уведомления об изменениях.
     ***/
    #endregion
    public class CSVTimestampVM : ModelBase
    {
        #region Private Fields

        private Timelines _Value;
        #endregion

        #region Public Constructors

        /// <summary>
        /// The value goes through the property setter, so a PropertyChanged for "Value" can fire
        /// during construction when it differs from the default.
        /// </summary>
        public CSVTimestampVM(Timelines value)
        {
            Value = value;
        }
        #endregion

        #region Public Properties

        public Timelines Value
        {
            get { return _Value; }
            set
            {
                // Setting the same value again raises no notification, so bound views only refresh
                // on a real change.
                if (_Value != value)
                {
                    _Value = value;

                    OnValueChanged();
                }
            }
        }

        #endregion

        #region Private Methods

        private void OnValueChanged()
        {
            RaisePropertyChanged("Value");
        }
        #endregion
    }
}
