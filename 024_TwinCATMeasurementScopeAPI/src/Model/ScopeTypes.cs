/*
 * Defines the settings object for an image stream shown in the scope's magnifier, plus event
 * arguments carrying a timestamped image. ImageStreamStyle exposes a display color and a picture
 * count limited to 1, 3 or 5. The count setter runs validation, then the changing notification,
 * the assignment and the changed notification, in that order. _SetCopy copies the count from
 * another style, and the default constructor uses it to apply stored user settings over its
 * defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model
{
    #region Chart and positions

    #region ImageStreamStyle

    public class ImageStreamStyle : ScopeMemberBase
    {

        /// <summary>
        /// Backing field for the count. _SetCopy writes it directly, without validation or
        /// notifications.
        /// </summary>
        int _MagnifierPictureAmount;

        public ImageStreamStyle()
            : base()
        {
            ((TwinCAT.Measurement.ProjectBase.IEnvironmentSettings)this).VSHierarchySettings = TwinCAT.Measurement.ProjectBase.HierarchyVisibility.Always;
            // Defaults are set first so the user-settings copy below can override them. Setting
            // the count to 3 goes through the validating setter.
            DisplayColor = Color.Plum;
            MagnifierPictureAmount = 3;

            if (ScopeProjectBase.UseUserSettings)
                this._SetCopy(ScopeUserSettings.Instance.ImageStreamStyle);

            // The suffix is set after the copy, so it ends up as this value whatever the user
            // settings hold.
            base.Suffix = ".iss";
        }

        /// <summary>
        /// Copying is left to the base constructor, and the hierarchy visibility is forced to
        /// Always as in the default constructor.
        /// </summary>
        public ImageStreamStyle(ImageStreamStyle imageStreamStyle)
            : base(imageStreamStyle)
        {
            ((TwinCAT.Measurement.ProjectBase.IEnvironmentSettings)this).VSHierarchySettings = TwinCAT.Measurement.ProjectBase.HierarchyVisibility.Always;
        }

        /// <summary>
        /// The override only attaches designer attributes; storing and notifying stay in the base
        /// class.
        /// </summary>
        [ResourceCategory("Appearance")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("Magnifier.Color")]
        [System.ComponentModel.Description("")]
        [TwinCAT.Measurement.ProjectBase.Visible(true)]
        public override Color DisplayColor
        {
            get
            {
                return base.DisplayColor;
            }
            set
            {
                base.DisplayColor = value;
            }
        }


        #region MagnifierPictureAmount

        /// <summary>
        /// Validates the amount of magnifier pictures.
        /// </summary>
        /// <param name="value">amount of pictures (1, 3 or 5)</param>
        protected internal virtual bool OnMagnifierPictureAmountValidating(int value)
        {
            // Other counts are rejected without raising MagnifierPictureAmountValidating. For 1, 3
            // or 5, subscribers can still veto the change by setting Cancel.
            if (value == 1 || value == 3 || value == 5)
            {
                TwinCAT.Measurement.ProjectBase.ValidatingEventArgs eventArgs = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);

                if (this.MagnifierPictureAmountValidating != null)
                    MagnifierPictureAmountValidating(this, eventArgs);

                return !eventArgs.Cancel;
            }
            else
                return false;

        }

        public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> MagnifierPictureAmountValidating;
        public event EventHandler MagnifierPictureAmountChanging;

        protected internal virtual void OnBeforeMagnifierPictureAmountChanged()
        {
            if (this.MagnifierPictureAmountChanging != null)
                MagnifierPictureAmountChanging(this, System.EventArgs.Empty);
            // Subscribers to MagnifierPictureAmountChanging are notified before the generic
            // property-changing notification for the same name.
            base.RaisePropertyChanging("MagnifierPictureAmount");
        }

        public event EventHandler MagnifierPictureAmountChanged;

        protected internal virtual void OnMagnifierPictureAmountChanged()
        {
            if (this.MagnifierPictureAmountChanged != null)
                MagnifierPictureAmountChanged(this, System.EventArgs.Empty);
            // The generic changed notification follows the specific event, matching the order used
            // before the change.
            base.RaisePropertyChanged("MagnifierPictureAmount", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [TwinCAT.Measurement.ProjectBase.Visible(true)]
        [DisplayName("Magnifier Picture Amount")]
        [System.ComponentModel.Description("Amount of the pictures in the magnifier (1, 3, 5)")]
        [ResourceCategory("Picture")]
        public int MagnifierPictureAmount
        {
            get { return _MagnifierPictureAmount; }
            set
            {
                // Unchanged or rejected values are ignored silently and raise no change events, so
                // setting 4 leaves the count as it was.
                if ((this._MagnifierPictureAmount != value) && this.OnMagnifierPictureAmountValidating(value))
                {
                    this.OnBeforeMagnifierPictureAmountChanged();
                    this._MagnifierPictureAmount = value;
                    this.OnMagnifierPictureAmountChanged();
                }
            }
        }

        #endregion MagnifierPictureAmount

        #region UpdatePropertyAttributes

        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // DisplayColor becomes browsable again under the Magnifier.Color display name,
            // consistent with the attributes on the property.
            this.SetBrowsable(true, "DisplayColor");
            this.SetDisplayName(
                              "Magnifier.Color",
                              "DisplayColor");
        }

        #endregion UpdatePropertyAttributes

        #region _SetCopy

        /// <summary>
        /// Copies the settings of another member into this one.
        /// </summary>
        /// <param name="org">The member to copy from.</param>
        protected override void _SetCopy(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase org)
        {
            // The base copy runs first. The count is copied only when org is also an
            // ImageStreamStyle, and other member types copy just the base settings.
            base._SetCopy(org);

            ImageStreamStyle chartPosition = org as ImageStreamStyle;

            if (null != chartPosition)
            {
                _MagnifierPictureAmount = chartPosition.MagnifierPictureAmount;
            }
        }

        #endregion _SetCopy
    }

    #endregion ImageStreamStyle

    #endregion Chart and positions


    /// <summary>
    /// Arguments of an event that contains a bitmap.
    /// </summary>
    public class BitmapArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timestamp">Timestamp of this bitmap (at the current scope index)</param>
        /// <param name="byteImage">Bitmap</param>
        public BitmapArgs(long timestamp, ByteImage byteImage)
        {
            // Both properties have private setters, so the values fixed here cannot be reassigned
            // from outside the class.
            Timestamp = timestamp;
            ByteImage = byteImage;
        }

        /// <summary>
        /// Bitmap.
        /// </summary>
        public ByteImage ByteImage { get; private set; }

        /// <summary>
        /// Timestamp of this bitmap (at the current scope index)
        /// </summary>
        public long Timestamp { get; private set; }
    }

}
