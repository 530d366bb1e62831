/*
 * Mirrors a DATProperties object as individually bindable flags plus an author string, and builds
 * a new DATProperties from them whenever Properties is read. Every setter marks HaveChanges when
 * its value differs, so the constructor, ResetToOldState and user edits all pass through the same
 * notification path. SaveCurrentState keeps the rebuilt object as its snapshot, and
 * ResetToOldState pushes that snapshot back through SetProperties.
 */
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    public class DATPropertySelectorVM:FormatPropertySelectorVM
    {
        /// <summary>
        /// Starts from a default DATProperties.
        /// </summary>
        public DATPropertySelectorVM() : this(new DATProperties()) { }

        /// <summary>
        /// Starts as default properties, so a reset before any save restores the defaults.
        /// </summary>
        private DATProperties oldProperties = new DATProperties();

        public DATPropertySelectorVM(DATProperties properties)
            : base("DAT-Properties")
        {
            functionality = 5;
            SetProperties(properties);
        }

        private void SetProperties(DATProperties properties)
        {
            // The view shows explicit time, while the model stores an implicit flag. The value is
            // inverted here and inverted back when Properties builds its result.
            this.TimeExplicit = !properties.ImplicitTimeStamp;
            this.TimeChannel = properties.GeneralTimeChannel;
            this.OffsetScale = properties.OffsetAndScaleFactor;
            this.Unit = properties.Unit;
            this.Author = properties.Author;
        }

        public override ExportFormat Format
        {
            get { return TwinCAT.Scope2.Communications.ExportFormat.DAT; }
        }

        public override void RefreshCurrentView()
        {

        }

        public override void ResetToOldState()
        {
            this.SetProperties(this.oldProperties);
            // Cleared after SetProperties because each setter it calls sets HaveChanges to true
            // when a value differs.
            this.HaveChanges = false;
        }

        protected override void SaveCurrentState()
        {
            // The cast holds because the Properties override always returns a DATProperties.
            this.oldProperties = (DATProperties)this.Properties;
            this.HaveChanges = false;
        }

        public override FormatProperties Properties
        {
            get 
            {
                // Arguments are passed in the order author, implicit time stamp, general time
                // channel, offset and scale factor, unit. A fresh object is built on each read.
                return new DATProperties(author, !timeExplicit, timeChannel, offsetScale, unit);
            }
        }

        private string author;
        public string Author
        {
            get
            {
                return this.author;
            }
            set
            {
                if (this.author != value)
                {
                    this.author = value;
                    this.HaveChanges = true;
                    this.RaisePropertyChanged("Author");
                }
            }
        }

        private bool timeExplicit;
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
                    this.HaveChanges = true;
                    this.RaisePropertyChanged("TimeExplicit");
                }
            }
        }

        private bool timeChannel;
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
                    this.HaveChanges = true;
                    this.RaisePropertyChanged("TimeChannel");
                }
            }
        }

        private bool offsetScale;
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
                    this.HaveChanges = true;
                    this.RaisePropertyChanged("OffsetScale");
                }
            }
        }

        private bool unit;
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
                    this.HaveChanges = true;
                    this.RaisePropertyChanged("Unit");
                }
            }
        }
    }
}
