/*
 * Holds seven static colors and writes each one into a shared resource dictionary as a
 * SolidColorBrush. Each brush is keyed by the name of the property that set it, which
 * CallerMemberName supplies. When the dictionary at resourceUri is not yet available, UpdateValue
 * returns false and a one-time listener is attached. When that dictionary is added, the listener
 * writes all seven current values and then detaches itself.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using TwinCAT.Measurement.ControlBase;

namespace TwinCAT.Measurement.Scope.Control
{
    public static class DataScoutColorsVM
    {
        private static Color _DataScoutBackground;
        private static Color _DataScoutTextColor;
        private static Color _DataScoutMouseOver;
        private static Color _DataScoutMouseDown;
        private static Color _DataScoutInactiveText;
        private static Color _DataScoutControl;
        private static Color _DataScoutNormal;
        /// <summary>
        /// Pack URI of the color dictionary inside this assembly; ResourceAdded events for any
        /// other URI are ignored.
        /// </summary>
        static readonly Uri resourceUri = UriHelper.CreateAbsolutePackUri(typeof(DataScoutColorsVM).Assembly.GetName(), "data scout/data overview/view/DataScoutColors.xaml");

        #region Colors
        public static Color DataScoutBackground
        {
            get
            {
                return _DataScoutBackground;
            }
            set
            {
                _DataScoutBackground = value;
                // CallerMemberName supplies "DataScoutBackground" as the key passed to
                // UpdateValue, so each property's name must match its resource key.
                SetResourceColor(DataScoutBackground);
            }
        }
        public static Color DataScoutTextColor
        {
            get
            {
                return _DataScoutTextColor;
            }
            set
            {
                _DataScoutTextColor = value;
                SetResourceColor(DataScoutTextColor);
            }
        }
        public static Color DataScoutMouseOver
        {
            get
            {
                return _DataScoutMouseOver;
            }
            set
            {
                _DataScoutMouseOver = value;
                SetResourceColor(DataScoutMouseOver);
            }
        }
        public static Color DataScoutMouseDown
        {
            get
            {
                return _DataScoutMouseDown;
            }
            set
            {
                _DataScoutMouseDown = value;
                SetResourceColor(DataScoutMouseDown);
            }
        }
        public static Color DataScoutInactiveText
        {
            get
            {
                return _DataScoutInactiveText;
            }
            set
            {
                _DataScoutInactiveText = value;
                SetResourceColor(DataScoutInactiveText);
            }
        }
        public static Color DataScoutControl
        {
            get
            {
                return _DataScoutControl;
            }
            set
            {
                _DataScoutControl = value;
                SetResourceColor(DataScoutControl);
            }
        }
        public static Color DataScoutNormal
        {
            get
            {
                return _DataScoutNormal;
            }
            set
            {
                _DataScoutNormal = value;
                SetResourceColor(DataScoutNormal);
            }
        }
        #endregion

        #region Methods
        private static void SetResourceColor(Color color, [CallerMemberName]string resourceName = "")
        {
            // A false result from UpdateValue means the brush could not be written yet, so the
            // listener is attached to write it later.
            if (!SharedResourceDictionary.UpdateValue(resourceUri, resourceName, new SolidColorBrush(color)))
            {
                AttachLoader();
            }
        }

        /// <summary>
        /// Keeps the ResourceAdded handler from being subscribed more than once when several colors
        /// are set before the dictionary loads.
        /// </summary>
        private static bool LoaderAttached;

        private static void AttachLoader()
        {
            if (!LoaderAttached)
            {
                SharedResourceDictionary.ResourceAdded += SharedResourceDictionary_ResourceAdded;
                LoaderAttached = true;
            }
        }

        private static void SharedResourceDictionary_ResourceAdded(object sender, Uri e)
        {
            if (e.Equals(resourceUri))
            {
                // The handler unsubscribes before writing, so it replays the colors only once.
                // Names are passed explicitly, because CallerMemberName would otherwise supply
                // this handler's own name as the key.
                SharedResourceDictionary.ResourceAdded -= SharedResourceDictionary_ResourceAdded;
                SetResourceColor(DataScoutBackground, nameof(DataScoutBackground));
                SetResourceColor(DataScoutTextColor, nameof(DataScoutTextColor));
                SetResourceColor(DataScoutMouseOver, nameof(DataScoutMouseOver));
                SetResourceColor(DataScoutMouseDown, nameof(DataScoutMouseDown));
                SetResourceColor(DataScoutInactiveText, nameof(DataScoutInactiveText));
                SetResourceColor(DataScoutControl, nameof(DataScoutControl));
                SetResourceColor(DataScoutNormal, nameof(DataScoutNormal));
            }
        }
        #endregion
    }
}
