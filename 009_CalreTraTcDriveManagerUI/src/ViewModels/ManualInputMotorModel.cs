/*
 * Holds WPF helpers for manual motor input. A value converter lets one control per motor shaft
 * bind to a single shaft property. It reports true when the bound shaft equals the shaft named by
 * the binding's parameter, and on the way back it writes that named shaft. A wrapper pairs a motor
 * description with its source location; its equality and hash rules mirror the feedback wrapper's,
 * using DMUtil.IsSameDMMotorType. A small class bundles a motor type name, a motor model and a
 * verify result.
 */
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using System;
using System.Globalization;
using System.Windows.Data;

using Privalix.TcDriveCommon.Systems;
using static Privalix.TcDriveCommon.Systems.ParameterDefinition;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using System.Windows;

using Privalix.TcDriveUICommon.ViewModels;

using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PrivalixShaftBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name = parameter as string;
            if (name != null) {
                if (value is PrivalixMotorShaft) {
                    // The parameter string is resolved through EnumerationFlag.FromDisplayName on
                    // every call, and the result is compared with the bound value using ==.
                    return (PrivalixMotorShaft)value == EnumerationFlag<PrivalixMotorShaft>.FromDisplayName(name);
                }
                // Returns UnsetValue when the bound value is not a PrivalixMotorShaft or when no
                // parameter string is given.
                return DependencyProperty.UnsetValue;
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Only the checked state should write back: the named shaft is returned unless the
        /// incoming value is false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source unchanged, so when another control takes the
            // choice, the control being cleared cannot overwrite it.
            if (value is bool && !(bool)value) {
                return Binding.DoNothing;
            }
            string name = parameter as string;
            if (name != null) {
                return EnumerationFlag<PrivalixMotorShaft>.FromDisplayName(name);
            }
            return DependencyProperty.UnsetValue;
        }
    }
    public class ManualInputMotorUIWrapper
    {
        public ManualInputMotorUIWrapper(DMMotorType dmMotor, string location)
        {
            this.DMMotor = dmMotor;
            this.Fullpath = location;
            // Vendor and OrderCode come from the database type and stay null when it or the motor
            // is missing; Equals uses OrderCode but not Vendor.
            if (dmMotor != null && dmMotor.DatabaseType != null) {
                this.Vendor = dmMotor.DatabaseType.VendorName;
                this.OrderCode = dmMotor.DatabaseType.OrderCode;
            }
        }
        public string Vendor {
            get;
            set;
        }
        public string OrderCode {
            get;
            set;
        }
        public DMMotorType DMMotor {
            get;
            set;
        }
        public string Fullpath {
            get; set;
        }
        override public bool Equals(object obj)
        {
            if (obj == null) {
                return false;
            }
            if (!(obj is ManualInputMotorUIWrapper)) {
                return false;
            }
            ManualInputMotorUIWrapper p = (ManualInputMotorUIWrapper)obj;
            if (String.Compare(this.Fullpath, p.Fullpath, true) != 0) {
                return false;
            }
            if (String.Compare(this.OrderCode, p.OrderCode, true) != 0) {
                return false;
            }
            if (this.DMMotor == null && p.DMMotor != null) {
                return false;
            }
            if (this.DMMotor != null && p.DMMotor == null) {
                return false;
            }
            if (!DMUtil.IsSameDMMotorType(this.DMMotor, p.DMMotor)) {
                return false;
            }
            return true;
        }
        public override int GetHashCode()
        {
            // Case-insensitive current-culture hashing puts paths and order codes that differ only
            // in case, and so compare equal, on the same hash.
            int h1 = OrderCode == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(OrderCode);
            int h2 = DMMotor?.GetHashCode() ?? 0;
            int h3 = Fullpath == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(Fullpath);
            return h1 ^ h2 ^ h3;
        }
    }
    /// <summary>
    /// Public fields only, with no logic of its own.
    /// </summary>
    class SortMotorActivator
    {
        public string EleMotorType;
        public CalreTra.TcDriveBase.Models.DSMotorTypeIArticleModel MotorModel;
        public VerifyResult VerfiyRet;
    }
}
