/*
 * Provides a Visual Studio options page for drive manager defaults: the load movement style, the
 * feed constant value and unit for linear and rotary loads, and silent drive search together with
 * the project and EtherCAT master IDs it uses. Each property is backed by a field.
 * LoadSettingsFromStorage fills these fields from a key under HKEY_CURRENT_USER and
 * SaveSettingsToStorage writes them back, with each feed constant kept in its own subkey. When the
 * page is applied, OnApply copies the values into static settings on DriveLogic and
 * TcDriveManagerProjectNode. Turning silent search on or off flips the Browsable flag of the two
 * ID properties, so the property grid shows them only while silent search is enabled.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveManagerLib;
using Microsoft.Win32;

namespace CalreTra.TcDriveManager
{
    [ComVisible(true)]
    [Guid("3187594C-6C3D-4DE8-8697-0646BFF86CA6")]
    public class DriveManagerOptionsPage : DialogPage
    {
        /// <summary>
        /// Resolved under HKEY_CURRENT_USER by both load and save, so the settings are kept per
        /// Windows user.
        /// </summary>
        private static readonly string DM2OptionRegistrypath = @"Software\Privalix\TE5950\Options";
        private MoveStyle defaultLoadMoveStyle = MoveStyle.Linear;
        /// <summary>
        /// Built for Linear movement. Loading updates FeedConstant and FeedConstantUnit on this
        /// same instance instead of replacing it.
        /// </summary>
        private LoadFeedConstantValueUnit defaultTranslatoryFeedConstantValueUnit = new LoadFeedConstantValueUnit(MoveStyle.Linear);
        private LoadFeedConstantValueUnit defaultRotatoryFeedConstantValueUnit    = new LoadFeedConstantValueUnit(MoveStyle.Rotary);
        /// <summary>
        /// Besides holding its own value, this flag decides whether the two silent-default ID
        /// properties are browsable; see SilentSearchDrives.
        /// </summary>
        private bool silentSearch = false;
        /// <summary>
        /// Both IDs default to 0. They are saved and loaded even while silent search is off and
        /// they are hidden.
        /// </summary>
        private int defaultTwinCATProjetId = 0;
        private int defaultEtherCATMasterId = 0;

        /// <summary>
        /// DefaultValue lets the property grid show any value other than Linear in bold and offer
        /// Reset back to Linear.
        /// </summary>
        [Category("Load")]
        [DisplayName("Default movement style")]
        [Description("Favorite default movement style: linear or rotary.")]
        [DefaultValue(MoveStyle.Linear)]
        public MoveStyle DefaultLoadMoveStyle
        {
            get { return defaultLoadMoveStyle; }
            set { defaultLoadMoveStyle = value; }
        }

        /// <summary>
        /// ExpandableObjectConverter lets the grid expand the object so its members can be edited
        /// one by one.
        /// </summary>
        [Category("Load")]
        [DisplayName("Default feed constant value and unit for linear movement")]
        [Description("Favorite default feed constant value and unit for linear movement, e.g 60 mm which is set als default value after a motor configurated.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public LoadFeedConstantValueUnit DefaultTranslatoryFeedConstantValueUnit
        {
            get { return defaultTranslatoryFeedConstantValueUnit; }
            set { defaultTranslatoryFeedConstantValueUnit = value; }
        }

        [Category("Load")]
        [DisplayName("Default feed constant value and unit for rotatory movement")]
        [Description("Favorite default feed constant value and unit for rotatory movement, e.g 360° which is set als default value after a motor configurated.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public LoadFeedConstantValueUnit DefaultRotatoryFeedConstantValueUnit
        {
            get { return defaultRotatoryFeedConstantValueUnit; }
            set { defaultRotatoryFeedConstantValueUnit = value; }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-read every property descriptor after this value
        /// changes, which is how the Browsable flags written in the setter show up on screen.
        /// </summary>
        [Category("Behavior")]
        [DisplayName("Search and accept the drives silently")]
        [Description("Search the drives silently and accept the results automatically")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool SilentSearchDrives
        {
            get { return silentSearch; }
            set 
            { 
                silentSearch = value;
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this.GetType());
                if (pdc != null)
                {
                    // The properties are found by these name strings, so renaming either ID
                    // property without updating its string leaves that property's visibility
                    // unchanged.
                    SetBrowsableAttribute(pdc, "DefaultTwinCATProjetId", silentSearch);
                    SetBrowsableAttribute(pdc, "DefaultEtherCATMasterId", silentSearch);
                }
            }
        }

        /// <summary>
        /// Changes the Browsable flag in place on the attribute attached to the named property.
        /// BrowsableAttribute has no setter, so this is done by reflection on its private field. A
        /// null collection, an unknown property name or a missing attribute each make the method do
        /// nothing.
        /// </summary>
        private void SetBrowsableAttribute(PropertyDescriptorCollection props, string propName, bool visible)
        {
            if (props != null)
            {
                PropertyDescriptor prop = props[propName];
                if (prop != null)
                {
                    BrowsableAttribute browsableAttribute = (BrowsableAttribute)prop.Attributes[typeof(BrowsableAttribute)];
                    if (browsableAttribute != null)
                    {
                        // Mono's runtime keeps the flag in the field of an auto-property.
                        FieldInfo fieldInfo = browsableAttribute.GetType().GetField("browsable", BindingFlags.Instance | BindingFlags.NonPublic)
                            ?? browsableAttribute.GetType().GetField("<Browsable>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                        fieldInfo.SetValue(browsableAttribute, visible);
                    }
                }
            }
        }

        [Category("Behavior")]
        [DisplayName("Silent default TwinCAT project Id")]
        [Description("Silent default TwinCAT project Id if more than one TwinCAT projects are found during 'Search the drives'")]
        [DefaultValue(0)]
        [Browsable(false)]
        public int DefaultTwinCATProjetId
        {
            get { return defaultTwinCATProjetId; }
            set { defaultTwinCATProjetId = value; }
        }

        [Category("Behavior")]
        [DisplayName("Silent default EtherCAT master Id")]
        [Description("silent Default EtherCAT master Id if more than one EtherCAT masters are found during 'Search the drives'")]
        [DefaultValue(0)]
        [Browsable(false)]
        public int DefaultEtherCATMasterId
        {
            get { return defaultEtherCATMasterId; }
            set { defaultEtherCATMasterId = value; }
        }

        /// <summary>
        /// Returns defaultValue when the key is null or, through RegistryKey.GetValue, when the
        /// named value is absent. Otherwise the stored object is cast directly to T: a DWORD comes
        /// back as int and works for T = int, but a value of another registry type throws
        /// InvalidCastException instead of being converted.
        /// </summary>
        protected T GetValueFromRegistry<T>(RegistryKey registryKey, string propertyName, T defaultValue)
        {
            if (registryKey == null)
                return defaultValue;

            object regValue = registryKey.GetValue(propertyName, defaultValue);
            return (T)regValue;
        }
        /// <summary>
        /// A null key is ignored. SetValue picks the registry type from the runtime type, so the
        /// ints written here are stored as DWORDs, which matches the int reads in
        /// LoadSettingsFromStorage.
        /// </summary>
        protected void SetValueInRegistry<T>(RegistryKey registryKey, string propertyName, T value)
        {
            registryKey?.SetValue(propertyName, value);
        }

        public override void LoadSettingsFromStorage()
        {
            // Any failure stops loading at that step, for example a value of an unexpected
            // registry type or a feed constant that does not parse. The empty catch swallows it,
            // so values already read stay and the rest keep their previous values.
            try
            {
                // OpenSubKey opens the key read-only and returns null when the key is absent, for
                // example before the first save. In that case every field keeps its initializer
                // default.
                using (RegistryKey dm2OptionRegistryKey = Registry.CurrentUser.OpenSubKey(DM2OptionRegistrypath))
                {
                    if (dm2OptionRegistryKey != null)
                    {
                        // Enums and booleans are stored as ints: Rotary is saved as
                        // (int)MoveStyle.Rotary, and true is saved as 1.
                        DefaultLoadMoveStyle = (MoveStyle)GetValueFromRegistry<int>(dm2OptionRegistryKey, nameof(DefaultLoadMoveStyle), (int)defaultLoadMoveStyle);
                        GetLoadFeedConstantValueUnitRegistry(dm2OptionRegistryKey, nameof(DefaultTranslatoryFeedConstantValueUnit), ref defaultTranslatoryFeedConstantValueUnit);
                        GetLoadFeedConstantValueUnitRegistry(dm2OptionRegistryKey, nameof(DefaultRotatoryFeedConstantValueUnit), ref defaultRotatoryFeedConstantValueUnit);
                        // Assigning through the property rather than the field runs its setter, so
                        // the visibility of the ID properties matches the loaded value.
                        SilentSearchDrives = Convert.ToBoolean(GetValueFromRegistry<int>(dm2OptionRegistryKey, nameof(SilentSearchDrives), Convert.ToInt32(silentSearch)));
                        DefaultTwinCATProjetId = GetValueFromRegistry<int>(dm2OptionRegistryKey, nameof(DefaultTwinCATProjetId), defaultTwinCATProjetId);
                        DefaultEtherCATMasterId = GetValueFromRegistry<int>(dm2OptionRegistryKey, nameof(DefaultEtherCATMasterId), defaultEtherCATMasterId);
                    }
                }
            }
            catch (Exception) { }
        }

        public override void SaveSettingsToStorage()
        {
            try
            {
                // CreateSubKey opens the key for writing and creates the path if needed, so the
                // first save creates what LoadSettingsFromStorage later reads.
                using (RegistryKey dm2OptionRegistryKey = Registry.CurrentUser.CreateSubKey(DM2OptionRegistrypath))
                {
                    if (dm2OptionRegistryKey != null)
                    {
                        SetValueInRegistry<int>(dm2OptionRegistryKey, nameof(DefaultLoadMoveStyle), (int)defaultLoadMoveStyle);
                        SetLoadFeedConstantValueUnitRegistry(dm2OptionRegistryKey, nameof(DefaultTranslatoryFeedConstantValueUnit), defaultTranslatoryFeedConstantValueUnit);
                        SetLoadFeedConstantValueUnitRegistry(dm2OptionRegistryKey, nameof(DefaultRotatoryFeedConstantValueUnit), defaultRotatoryFeedConstantValueUnit);
                        // Written as 0 or 1, matching the int read and Convert.ToBoolean in
                        // LoadSettingsFromStorage.
                        SetValueInRegistry<int>(dm2OptionRegistryKey, nameof(SilentSearchDrives), Convert.ToInt32(silentSearch));
                        SetValueInRegistry<int>(dm2OptionRegistryKey, nameof(DefaultTwinCATProjetId), defaultTwinCATProjetId);
                        SetValueInRegistry<int>(dm2OptionRegistryKey, nameof(DefaultEtherCATMasterId), defaultEtherCATMasterId);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stores a feed constant in a subkey named after the property, with two string values. The
        /// number is formatted with the invariant culture, so 60.5 is saved as "60.5" on any
        /// locale; the unit text is saved as is.
        /// </summary>
        private void SetLoadFeedConstantValueUnitRegistry(RegistryKey dm2OptionRegistryKey, string propName, LoadFeedConstantValueUnit loadFeedConstantValueUnit)
        {
            if (dm2OptionRegistryKey is null)
                return;

            using (RegistryKey regKey = dm2OptionRegistryKey.CreateSubKey(propName))
            {
                if (regKey != null)
                {
                    regKey.SetValue("FeedConstant", loadFeedConstantValueUnit.FeedConstant.ToString(CultureInfo.InvariantCulture));
                    regKey.SetValue("FeedConstantUnit", loadFeedConstantValueUnit.FeedConstantUnit);
                }
            }
        }
        /// <summary>
        /// Reads the two strings written by SetLoadFeedConstantValueUnitRegistry and sets them on
        /// the given instance. A missing or empty value leaves that member unchanged, while a
        /// number that does not parse throws to the caller's catch.
        /// </summary>
        private void GetLoadFeedConstantValueUnitRegistry(RegistryKey dm2OptionRegistryKey, string propName, ref LoadFeedConstantValueUnit loadFeedConstantValueUnit)
        {
            if (dm2OptionRegistryKey is null)
                return;

            using (RegistryKey regKey = dm2OptionRegistryKey.OpenSubKey(propName))
            {
                if (regKey != null)
                {
                    string strFeedConstant = (string)regKey.GetValue("FeedConstant");
                    if (!string.IsNullOrEmpty(strFeedConstant))
                        loadFeedConstantValueUnit.FeedConstant = double.Parse(strFeedConstant, CultureInfo.InvariantCulture);
                    strFeedConstant = (string)regKey.GetValue("FeedConstantUnit");
                    if (!string.IsNullOrEmpty(strFeedConstant))
                        loadFeedConstantValueUnit.FeedConstantUnit = strFeedConstant;
                }
            }
        }

        /// <summary>
        /// base.OnApply runs first; then the page values are copied into static members. The
        /// statics are assigned in order, so an exception part way through is swallowed and leaves
        /// the earlier statics updated and the later ones not.
        /// </summary>
        protected override void OnApply(PageApplyEventArgs e)
        {
            base.OnApply(e);
            try
            {
                DriveLogic.DefaultLoadMoveStyle = DefaultLoadMoveStyle;
                DriveLogic.DefaultTranslatoryFeedConstantValueUnit = DefaultTranslatoryFeedConstantValueUnit;
                DriveLogic.DefaultRotatoryFeedConstantValueUnit = DefaultRotatoryFeedConstantValueUnit;
                TcDriveManagerProjectNode.SilentSearchDrives = SilentSearchDrives;
                TcDriveManagerProjectNode.DefaultTwinCATProjetId = DefaultTwinCATProjetId;
                TcDriveManagerProjectNode.DefaultEtherCATMasterId = DefaultEtherCATMasterId;

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Converts a feed constant to and from text of the form "&lt;number&gt; &lt;unit&gt;".
        /// When reading text, it picks linear or rotary movement by whichever unit list contains
        /// the unit.
        /// </summary>
        private class FeedConstantValueUnitTypeConverter : ExpandableObjectConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return destinationType == typeof(LoadFeedConstantValueUnit) || base.CanConvertTo(context, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // The text is split on spaces, so "60 mm" gives "60" and "mm". Text without a
                // space gives only one part and throws when the unit is read; a non-string value
                // throws at Split.
                string[] strFeedConstantWithUnit = (value as string).Split(' ');
                // The number is parsed with the culture passed in, so "60,5" is read as 60.5 under
                // a culture that uses a decimal comma.
                double feedConstant = double.Parse(strFeedConstantWithUnit[0], culture);
                string feedUnit = strFeedConstantWithUnit[1];
                LoadFeedConstantValueUnit linearLoadFeedConstantValueUnit = new LoadFeedConstantValueUnit(MoveStyle.Linear);
                // Linear units are checked first, so a unit found in both lists produces a linear
                // value.
                if (linearLoadFeedConstantValueUnit.FeedConstantUnits.Contains(feedUnit))
                {
                    linearLoadFeedConstantValueUnit.FeedConstant = feedConstant;
                    linearLoadFeedConstantValueUnit.FeedConstantUnit = feedUnit;

                    return linearLoadFeedConstantValueUnit;
                }
                LoadFeedConstantValueUnit rotatoryLoadFeedConstantValueUnit = new LoadFeedConstantValueUnit(MoveStyle.Rotary);
                if (rotatoryLoadFeedConstantValueUnit.FeedConstantUnits.Contains(feedUnit))
                {
                    rotatoryLoadFeedConstantValueUnit.FeedConstant = feedConstant;
                    rotatoryLoadFeedConstantValueUnit.FeedConstantUnit = feedUnit;

                    return rotatoryLoadFeedConstantValueUnit;
                }

                // A unit found in neither list is handed to the base converter.
                return base.ConvertFrom(context, culture, value);
            }

            /// <summary>
            /// Formats "&lt;number&gt; &lt;unit&gt;" with the given culture, whatever
            /// destinationType is asked for: 60 with "mm" gives "60 mm". If value is not a
            /// LoadFeedConstantValueUnit, the exception from the null reference is caught and the
            /// base converter handles the value.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                try
                {
                    LoadFeedConstantValueUnit slf = value as LoadFeedConstantValueUnit;
                    return string.Format("{0} {1}", slf.FeedConstant.ToString(culture), slf.FeedConstantUnit);
                }
                catch (Exception) { };

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
