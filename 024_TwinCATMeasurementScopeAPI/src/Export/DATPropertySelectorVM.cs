/*
 * Holds the DAT export settings a user edits and turns them back into a DATProperties object. The
 * constructor loads a DATProperties through SetProperties, which routes each value through the
 * public setters. Each setter stores a changed value, sets HasChanges and raises a change
 * notification. Reading Properties builds a fresh DATProperties from the current fields, and
 * SaveCurrentState clears HasChanges without touching the values. Because loading goes through the
 * setters, HasChanges can already be true after construction whenever a loaded value differs from
 * that field's default.
 */
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    #region Use
    /***
    Класс DATPropertySelectorVM наследует FormatPropertySelectorVM
    для выбора свойств формата DAT (настройки вывода).
    Конструктор инициализирует поля из переданных свойств формата (DATProperties) через метод SetProperties.
    Методы и свойства дают доступ к релевантным флагам и информации для конфигурирования настроек.
    Изменение свойств выставляет флаг HasChanges, SaveCurrentState его сбрасывает.
    ***/

    //Создание VM для DAT-конфигуратора
    //Задача:
    //DAT-Format имеет особые свойства (explicit timestamp, channel, unit и т.д).
    //Класс реализует MVVM (ViewModel для FormatPropertySelectorVM)
    public class DATPropertySelectorVM : FormatPropertySelectorVM
    {
        #region Private Fields

        private string author;

        private bool timeExplicit;

        private bool timeChannel;

        private bool offsetScale;

        private bool unit;
        #endregion

        #region Public Constructors

        /// <summary>
        /// Delegates to the main constructor with a newly created DATProperties, so the view model
        /// starts from whatever values that object carries.
        /// </summary>
        public DATPropertySelectorVM() : this(new DATProperties())
        {
        }

        public DATPropertySelectorVM(DATProperties properties) : base(Resource.DATPropertySelectorVM_DATPropertySelectorVM_DAT_Properties)
        {
            this.functionality = 5;

            this.SetProperties(properties);
        }

        #endregion

        #region Private Methods

        //SetProperties - заполняет поля из объекта DATProperties.
        private void SetProperties(DATProperties properties)
        {
            // The view model stores the opposite of ImplicitTimeStamp, and the Properties getter
            // negates it again. For example, ImplicitTimeStamp true gives TimeExplicit false, and
            // reading Properties passes true back, so a load followed by a read keeps the original
            // flag.
            this.TimeExplicit = !properties.ImplicitTimeStamp;

            this.TimeChannel = properties.GeneralTimeChannel;

            this.OffsetScale = properties.OffsetAndScaleFactor;

            this.Unit = properties.Unit;

            this.Author = properties.Author;
        }
        #endregion

        #region Public Properties

        public override ExportFormat Format
        {
            get
            {
                return ExportFormat.DAT;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Marks the current values as the saved baseline by clearing the flag only; nothing is
        /// copied or persisted here, and any later edit through a setter sets HasChanges again.
        /// </summary>
        protected   override void SaveCurrentState()
        {
            base.HasChanges = false;
        }

        #endregion

        #region Public Properties

        //Properties – создаёт объект DATProperties из текущих значений.
        public override FormatProperties Properties
        {
            // Each read builds a new instance, so two reads return separate objects holding equal
            // values, and changes made to a returned object do not flow back into this view model.
            get { return new DATProperties(this.Author, !this.TimeExplicit, this.TimeChannel, this.OffsetScale, this.Unit); }
        }

        public string Author
        {
            get
            {
                return this.author;
            }

            //Все свойства поддерживают изменение и уведомление об изменениях.
            set
            {
                // The inequality check means assigning the value already held neither sets
                // HasChanges nor raises a notification. For strings, != compares contents, so an
                // equal but separate string counts as no change. The four boolean properties below
                // follow the same rule.
                if (this.author != value)
                {
                    this.author = value;
                    this.HasChanges = true;

                    this.RaisePropertyChanged("Author");
                }
            }
        }

        public bool TimeExplicit
        {
            get
            {
                return this.timeExplicit;
            }

            set
            {
                if (this.timeExplicit != value)
                {
                    this.timeExplicit = value;
                    this.HasChanges = true;

                    this.RaisePropertyChanged("TimeExplicit");
                }
            }
        }

        public bool TimeChannel
        {
            get
            {
                return this.timeChannel;
            }

            set
            {
                if (this.timeChannel != value)
                {
                    this.timeChannel = value;
                    this.HasChanges = true;

                    this.RaisePropertyChanged("TimeChannel");
                }
            }
        }

        public bool OffsetScale
        {
            get
            {
                return this.offsetScale;
            }

            set
            {
                if (this.offsetScale != value)
                {
                    this.offsetScale = value;
                    this.HasChanges = true;

                    this.RaisePropertyChanged("OffsetScale");
                }
            }
        }

        public bool Unit
        {
            get
            {
                return this.unit;
            }

            set
            {
                if (this.unit != value)
                {
                    this.unit = value;
                    this.HasChanges = true;

                    this.RaisePropertyChanged("Unit");
                }
            }
        }
        #endregion
    }
    #endregion
}
