/*
 * Describes one registry value: Name is the key it is looked up by, RegKey is the value name in
 * the registry, and the subclasses fix the stored type and a default value. Setting maps the
 * abstract RegType onto a RegistryValueKind, and TypedSetting keeps the typed default and exposes
 * it boxed as StandardValue. StringSetting, DwordSetting and QwordSetting supply the type and the
 * string and integer views of that default.
 */
using Microsoft.Win32;

namespace Privalix.TcDriveCommon.Registry
{
    public abstract class Setting
    {
        public Setting(string name, string regKey)
        {
            Name = name;
            RegKey = regKey;
        }

        /// <summary>
        /// Settingname
        /// </summary>
        public string Name { get; private set; }


        /// <summary>
        /// registry key
        /// </summary>
        public string RegKey { get; private set; }


        public abstract SettingsTypeEnum RegType { get; }

        /// <summary>
        /// Any RegType other than String, QWord or DWord is written as a string value.
        /// </summary>
        public RegistryValueKind RegValueKind
        {
            get {
                switch (RegType) {
                    case SettingsTypeEnum.String:
                        return RegistryValueKind.String;
                    case SettingsTypeEnum.QWord:
                        return RegistryValueKind.QWord;
                    case SettingsTypeEnum.DWord:
                        return RegistryValueKind.DWord;
                    default:
                        return RegistryValueKind.String;
                }
            }
        }

        public abstract object StandardValue { get; }

        public abstract string StandardValueString { get; }

        public abstract long StandardValueInt { get; }
    }

    public abstract class TypedSetting<TYPE> : Setting
    {
        public TypedSetting(string name, string regKey, TYPE standardVal) : base(name, regKey)
        {
            StandardValueTyped = standardVal;
        }

        /// <summary>
        /// Set once in the constructor; the private setter keeps it fixed afterwards.
        /// </summary>
        public TYPE StandardValueTyped { get; private set; }

        /// <summary>
        /// Boxes the typed default, e.g. an int for DwordSetting and a long for QwordSetting.
        /// </summary>
        public override object StandardValue => StandardValueTyped;
    }


    /// <summary>
    /// String based setting
    /// </summary>
    public class StringSetting : TypedSetting<string>
    {
        public StringSetting(string name, string regKey, string standardVal) : base(name, regKey, standardVal)
        {
        }

        public override SettingsTypeEnum RegType => SettingsTypeEnum.String;

        public override string StandardValueString
        {
            get => StandardValueTyped;
        }

        public override long StandardValueInt {
            // A string default has no integer view, so asking for it throws NotSupportedException.
            get => throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Int based setting
    /// </summary>
    public class DwordSetting : TypedSetting<int>
    {
        public DwordSetting(string name, string regKey, int standardVal) : base(name, regKey, standardVal)
        {
        }

        public override SettingsTypeEnum RegType => SettingsTypeEnum.DWord;

        /// <summary>
        /// The int default is widened to long, so DWord and QWord settings share one integer view.
        /// </summary>
        public override long StandardValueInt { get => StandardValueTyped; }

        public override string StandardValueString { get => StandardValueTyped.ToString(); }
    }

    /// <summary>
    /// Long based setting
    /// </summary>
    public class QwordSetting : TypedSetting<long>
    {
        public QwordSetting(string name, string regKey, long standardVal) : base(name, regKey, standardVal)
        {
        }

        public override SettingsTypeEnum RegType => SettingsTypeEnum.QWord;

        public override long StandardValueInt { get => StandardValueTyped; }

        public override string StandardValueString { get => StandardValueTyped.ToString(); }
    }
}
