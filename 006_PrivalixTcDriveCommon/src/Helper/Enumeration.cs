using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Privalix.TcDriveCommon.Helper
{
    /// <summary>
    /// Base of the enumeration classes: each value is a public static readonly field of the
    /// subclass with a number and a display name.
    /// </summary>
    public abstract class Enumeration : IComparable
    {
        protected Enumeration() { }

        protected Enumeration(uint value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public uint Value { get; set; }

        public string DisplayName { get; set; }

        public override string ToString() { return DisplayName; }

        /// <summary>All values declared as static fields of T.</summary>
        public static IEnumerable<T> GetAll<T>() where T : Enumeration
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(f => f.FieldType == typeof(T)).Select(f => (T)f.GetValue(null));
        }

        /// <summary>The declared value with this number, or null.</summary>
        public static T FromValue<T>(uint value) where T : Enumeration
        {
            return GetAll<T>().FirstOrDefault(e => e.Value == value);
        }

        /// <summary>The declared value with this display name, or null.</summary>
        public static T FromDisplayName<T>(string displayName) where T : Enumeration
        {
            return GetAll<T>().FirstOrDefault(e => e.DisplayName == displayName);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Enumeration;
            return other != null && other.GetType() == GetType() && other.Value == Value;
        }

        public override int GetHashCode() { return Value.GetHashCode(); }

        /// <summary>Orders by number, as the sorted sets of the values (e.g. the drive pool's device types) need.</summary>
        public int CompareTo(object obj) { return Value.CompareTo(((Enumeration)obj).Value); }

        public static bool operator >(Enumeration a, Enumeration b) { return a.Value > b.Value; }

        public static bool operator <(Enumeration a, Enumeration b) { return a.Value < b.Value; }
    }

    /// <summary>An enumeration whose values have a key for their translated text.</summary>
    public abstract class EnumerationTranslation : Enumeration
    {
        protected EnumerationTranslation() { }

        protected EnumerationTranslation(uint value, string displayName, string translKey) : base(value, displayName)
        {
            TranslationKey = translKey;
        }

        public string TranslationKey { get; set; }
    }

    /// <summary>
    /// An enumeration of bit flags: a number may combine several declared values. The subclass
    /// creates the objects for such combinations.
    /// </summary>
    public abstract class EnumerationBaseFlag : Enumeration
    {
        protected EnumerationBaseFlag() { }

        protected EnumerationBaseFlag(uint value, string displayName) : base(value, displayName) { }

        /// <summary>Creates an object of the subclass for a (combined) number.</summary>
        public abstract EnumerationBaseFlag CreateEnumerationFlag(uint value, string dispName);

        /// <summary>True for a single flag (exactly one bit set), false for none or a combination.</summary>
        public bool IsFlag { get { return Value != 0 && (Value & (Value - 1)) == 0; } }

        /// <summary>True if all bits of the flag are set here.</summary>
        public bool HasFlag(EnumerationBaseFlag flag) { return (Value & flag.Value) == flag.Value; }
    }

    /// <summary>Bit flags of the enumeration class T.</summary>
    public abstract class EnumerationFlag<T> : EnumerationBaseFlag where T : EnumerationFlag<T>, new()
    {
        protected EnumerationFlag() { }

        protected EnumerationFlag(uint value, string displayName) : base(value, displayName) { }

        /// <summary>The declared single flags (exactly one bit set).</summary>
        public static IEnumerable<T> GetAllFlags()
        {
            return GetAll<T>().Where(f => f.IsFlag);
        }

        /// <summary>
        /// The declared value with this number; another number gives a new combination named
        /// after its flags, e.g. "SmoothShaft|FeatherKeyGroove".
        /// </summary>
        public static T FromValue(uint value)
        {
            var res = FromValue<T>(value);
            if (res != null)
                return res;
            var name = string.Join("|", GetAllFlags().Where(f => (value & f.Value) == f.Value).Select(f => f.DisplayName));
            return (T)new T().CreateEnumerationFlag(value, name);
        }

        public static T FromDisplayName(string displayName) { return FromDisplayName<T>(displayName); }

        public static T operator |(EnumerationFlag<T> a, EnumerationFlag<T> b) { return FromValue(a.Value | b.Value); }

        public static T operator &(EnumerationFlag<T> a, EnumerationFlag<T> b) { return FromValue(a.Value & b.Value); }
    }

    /// <summary>Bit flags of the enumeration class T whose values have a key for their translated text.</summary>
    public abstract class EnumerationFlagTranslation<T> : EnumerationFlag<T> where T : EnumerationFlag<T>, new()
    {
        protected EnumerationFlagTranslation() { }

        protected EnumerationFlagTranslation(uint value, string displayName, string translKey) : base(value, displayName)
        {
            TranslationKey = translKey;
        }

        public string TranslationKey { get; set; }
    }
}
