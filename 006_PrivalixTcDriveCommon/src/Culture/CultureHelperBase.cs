/*
 * Provides process-wide culture services: the supported cultures en-US and de-DE (held as writable
 * clones), a chosen decimal separator written into those clones, a chosen UI language, number
 * formatting, and translation in both directions through resources. Subclasses supply a
 * ResourceManager and are created once each through GetInstance, which caches them per type in a
 * static dictionary; the static constructor registers CultureHelperBasic. Forward and reverse
 * lookups first try the calling helper's resources, then fall back to each other registered
 * helper. Reverse lookups use a value-to-key map per culture name that is built lazily.
 */
namespace Privalix.TcDriveCommon.Culture
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using Privalix.TcDriveCommon.Resources.Culture;

    public abstract class CultureHelperBase
    {
        /// <summary>
        /// Cache of one helper per concrete type; UiLanguage and the lookup fallbacks iterate over
        /// it, so every registered helper takes part in translation.
        /// </summary>
        private static Dictionary<Type, CultureHelperBase> instances = null;
        protected abstract ResourceManager ResourceManager { get; }
        private static DecimalSeperatorEnum decimalSeperator = DecimalSeperatorEnum.UseOsSetting;
        /// <summary>
        /// Keyed by culture name such as "de-DE"; holds the same CultureInfo objects as
        /// validCulturesEnumDict, so a change made through one is seen through the other.
        /// </summary>
        protected static Dictionary<string, CultureInfo> validCulturesDict;
        private static Dictionary<ValidCulturesEnum, CultureInfo> validCulturesEnumDict;
        private static ValidCulturesEnum uiLanguage = ValidCulturesEnum.UseVSculture;

        /// <summary>
        /// Per culture name, maps translated text back to its resource key; null until first built,
        /// or again after a failed build.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> backwardDict = null;

        protected abstract void SetTranslationCulture(CultureInfo cult);
        protected CultureHelperBase()
        {
        }

        static CultureHelperBase()
        {
            // Clones are needed because GetCultureInfo returns read-only cached cultures, while
            // the DecimalSeperator setter writes into their NumberFormat.
            var deCult = (CultureInfo)CultureInfo.GetCultureInfo("de-DE").Clone();
            var enCult = (CultureInfo)CultureInfo.GetCultureInfo("en-US").Clone();
            validCulturesDict = new Dictionary<string, CultureInfo>
            {
                { "en-US", enCult },
                { "de-DE", deCult }
            };

            validCulturesEnumDict = new Dictionary<ValidCulturesEnum, CultureInfo>
            {
                { ValidCulturesEnum.enUS, enCult },
                { ValidCulturesEnum.deDE, deCult }
            };

            // instances must exist before GetInstance runs, and GetInstance uses validCulturesDict
            // through the DecimalSeperator setter, so both dictionaries have to be filled first.
            instances = new Dictionary<Type, CultureHelperBase>();
            GetInstance(typeof(CultureHelperBasic));
        }

        protected static CultureHelperBase GetInstance(Type t)
        {
            CultureHelperBase res = null;
            if (instances.TryGetValue(t, out res))
                return res;

            // Requires the type to declare a non-public parameterless instance constructor, as
            // CultureHelperBasic does.
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { }, null);
            res = ctor.Invoke(new Type[] { }) as CultureHelperBase;
            instances.Add(t, res);

            // Reapplies the stored separator to the supported cultures whenever a new helper is
            // created.
            DecimalSeperator = decimalSeperator;
            return res;
        }

        private static CultureHelperBase Inst
        {
            get
            {
                return GetInstance(typeof(CultureHelperBasic));
            }
        }

        public static DecimalSeperatorEnum DecimalSeperator
        {
            get
            {
                return decimalSeperator;
            }
            set
            {
                decimalSeperator = value;
                // Resolved once here: with UseOsSetting the clones take the current culture's
                // separator at this moment and do not follow later changes to it. For example,
                // Comma gives ',' to both en-US and de-DE.
                var seperatorStr = DecSeperator.ToString();
                foreach (var cult in validCulturesDict)
                {
                    cult.Value.NumberFormat.NumberDecimalSeparator = seperatorStr;
                }
            }
        }

        public static char DecSeperator
        {
            get
            {
                switch (DecimalSeperator)
                {
                    case DecimalSeperatorEnum.Comma:
                        return ',';
                    case DecimalSeperatorEnum.Point:
                        return '.';
                    case DecimalSeperatorEnum.UseOsSetting:
                        // Only the first character of the culture's separator string is used.
                        return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
                    default:
                        // Reached for any other value, such as UseVSsetting, which takes the UI
                        // culture's separator.
                        return CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator[0];
                }
            }
        }

        /// <summary>
        /// Returns null for any name other than the two supported ones; a match is the shared
        /// clone, not the system culture.
        /// </summary>
        public static CultureInfo GetCulture(string cult)
        {
            CultureInfo res = null;
            validCulturesDict.TryGetValue(cult, out res);
            return res;
        }

        public static CultureInfo GetCulture(ValidCulturesEnum cult)
        {
            CultureInfo res = null;
            validCulturesEnumDict.TryGetValue(cult, out res);
            return res;
        }

        public static IList<CultureInfo> SupportedCultures
        {
            get
            {
                return validCulturesDict.Values.ToList();
            }
        }

        /// <summary>
        /// Normalizes a culture for resource lookups: null becomes the UI culture, and en-US or
        /// invariant becomes InvariantCulture so the neutral resources are used. The == compares
        /// references, so the en-US clone returned by GetCulture differs from the cached system
        /// en-US and passes through unchanged.
        /// </summary>
        public static CultureInfo CheckCulture(CultureInfo cult)
        {
            if (cult == null)
                return UiCulture;
            if (cult == CultureInfo.GetCultureInfo("en-US") || cult == CultureInfo.InvariantCulture)
                return CultureInfo.InvariantCulture;

            return cult;
        }

        public static ValidCulturesEnum UiLanguage
        {
            get
            {
                return uiLanguage;
            }
            set
            {
                uiLanguage = value;
                var uiCult = UiCulture;

                // Every registered helper is given the new UI culture so its resource class
                // returns text in that language.
                foreach (var cult in instances)
                {
                    cult.Value.SetTranslationCulture(UiCulture);
                }
            }
        }

        public static CultureInfo UiCulture
        {
            get 
            {
                // With UseVSculture the current UI culture is used when its name is supported,
                // e.g. "de-DE"; any other name, such as "fr-FR", falls back to en-US.
                if (uiLanguage == ValidCulturesEnum.UseVSculture)
                {
                    var vsCult = GetCulture(CultureInfo.CurrentUICulture.Name);
                    if (vsCult != null)
                        return vsCult;

                    return validCulturesEnumDict[ValidCulturesEnum.enUS];
                }

                // Only enUS and deDE are keys of this dictionary; UseVSculture is handled above.
                return validCulturesEnumDict[uiLanguage];
            }
        }

        public static CultureInfo InvariantCulture
        {
            get
            {
                return CultureInfo.InvariantCulture;
            }
        }

        public const string DoubleFormat = "G3";
        public const string DoubleBigFormat = "F0";

        /// <summary>
        /// Magnitudes above 1e6 use three significant digits, e.g. 2500000 gives "2.5E+06";
        /// magnitudes from just above 1000 up to 1e6 are rounded to whole numbers, e.g. 12345.6
        /// gives "12346"; smaller values also use G3, e.g. 3.14159 gives "3.14". The decimal mark
        /// comes from the culture, which defaults to UiCulture.
        /// </summary>
        public static string FormatDouble(double x, CultureInfo cult = null)
        {
            cult = cult == null ? UiCulture : CheckCulture(cult);

            if (Math.Abs(x) > 1e6)
                return x.ToString(DoubleFormat, cult);

            if (Math.Abs(x) > 1000)
                return x.ToString(DoubleBigFormat, cult);

            return x.ToString(DoubleFormat, cult);
        }

        protected Dictionary<string, Dictionary<string, string>> BackwardDict
        {
            get
            {
                if (backwardDict == null)
                    initializeBackwardDict();

                return backwardDict;
            }
        }

        /// <summary>
        /// Builds the reverse map for every supported culture. If any culture has no resource set
        /// or yields no entries, the whole map is reset to null, so BackwardDict tries again on its
        /// next access.
        /// </summary>
        private void initializeBackwardDict()
        {
            backwardDict = new Dictionary<string, Dictionary<string, string>>();
            foreach (var cult in validCulturesDict)
            {
                backwardDict.Add(cult.Key, new Dictionary<string, string>());

                var langSet = ResourceManager.GetResourceSet(cult.Value, true, true);
                if (langSet == null)
                {
                    backwardDict = null;
                    return;
                }
                foreach (DictionaryEntry entry in langSet)
                {
                    try
                    {
                        // A text shared by several keys throws on Add and is skipped, so the first
                        // key met keeps that text.
                        backwardDict[cult.Key].Add(entry.Value.ToString(), entry.Key.ToString());
                    }
                    catch (Exception)
                    {
                    }
                }
                if (backwardDict[cult.Key].Count == 0)
                {
                    backwardDict = null;
                    return;
                }
            }
        }

        private string GetInvariantCultureInst(string key)
        {
            return ResourceManager.GetString(key, GetCulture(ValidCulturesEnum.enUS));
        }

        /// <summary>
        /// Looks the key up in en-US in this helper's resources, then in each other registered
        /// helper until one returns a non-null string; the result is null if none has it.
        /// </summary>
        public string GetInvariantCulture(string key)
        {
            string res = GetInvariantCultureInst(key);
            if (res == null)
            {
                foreach (var inst in instances)
                {
                    if (inst.Key != this.GetType())
                    {
                        res = inst.Value.GetInvariantCultureInst(key);
                        if (res != null)
                            break;
                    }
                }
            }
            string.IsNullOrEmpty(res);
            return res;
        }

        /// <summary>
        /// A key with no text is treated as an English display text: its resource key is found
        /// through the reverse map and looked up instead. Passing the English text of a resource
        /// thus yields that resource's text in cult.
        /// </summary>
        private string GetTranslationInst(string key, CultureInfo cult)
        {
            string res = null;
            if (key == null)
                return res;

            res = ResourceManager.GetString(key, cult);
            if (string.IsNullOrEmpty(res))
            {
                var enTranslation = GetKeyFromValue(key, CultureInfo.GetCultureInfo("en-US"));
                if (!string.IsNullOrEmpty(enTranslation))
                {
                    res = ResourceManager.GetString(enTranslation, cult);
                }
            }
            return res;
        }

        /// <summary>
        /// cult goes through CheckCulture, so null means the UI culture. A null result from this
        /// helper starts the search through the other registered helpers.
        /// </summary>
        public string GetTranslation(string key, CultureInfo cult = null)
        {
            cult = CheckCulture(cult);
            string res = GetTranslationInst(key, cult);
            if (res == null)
            {
                foreach (var inst in instances)
                {
                    if (inst.Key != this.GetType())
                    {
                        res = inst.Value.GetTranslationInst(key, cult);
                        if (res != null)
                            break;
                    }
                }
            }
            string.IsNullOrEmpty(res);
            return res;
        }

        private string GetKeyFromValueInst(string value, CultureInfo cult)
        {
            Dictionary<string, Dictionary<string, string>> dict = BackwardDict;
            Dictionary<string, string> cultDict;
            String resKey = null;
            // The inner map is chosen by the culture name from ToString, e.g. "en-US"; null
            // results when the map could not be built, the culture is not supported or the text is
            // unknown.
            if (dict == null || !dict.TryGetValue(cult.ToString(), out cultDict) || !cultDict.TryGetValue(value, out resKey))
            {
                return null;
            }
            return resKey;
        }

        /// <summary>
        /// A null or invariant culture is treated as en-US. When no helper knows the text, the text
        /// itself is returned, so callers can pass it on as a key.
        /// </summary>
        public string GetKeyFromValue(string value, CultureInfo cult)
        {
            if (cult == null || cult == CultureInfo.InvariantCulture)
                cult = CultureInfo.GetCultureInfo("en-US");

            string res = GetKeyFromValueInst(value, cult);
            if (res == null)
            {
                foreach (var inst in instances)
                {
                    if (inst.Key != this.GetType())
                    {
                        res = inst.Value.GetKeyFromValueInst(value, cult);
                        if (res != null)
                            break;
                    }
                }
            }
            string.IsNullOrEmpty(res);
            return res == null ? value : res;
        }

        /// <summary>
        /// Returns one entry per key in the same order; an entry can be null for a key no helper
        /// knows.
        /// </summary>
        public List<string> GetTranslation(IReadOnlyList<string> keys, CultureInfo cult = null)
        {
            cult = CheckCulture(cult);
            var res = new List<string>();
            foreach (var key in keys)
            {
                res.Add(GetTranslation(key, cult));
            }
            return res;
        }

        /// <summary>
        /// Turns an English display text into the same text in cult by finding its key and
        /// translating that; a null culture returns the text unchanged.
        /// </summary>
        public string GetInvariantStringInCulture(string text, CultureInfo cult)
        {
            if (cult == null)
                return text;

            var key = GetKeyFromValue(text, CultureInfo.GetCultureInfo("en-US"));

            return GetTranslation(key, cult);
        }

        public static String getLanguageNameTranslation(CultureInfo language, CultureInfo cult = null)
        {
            // The key is built from the culture name, e.g. "de-DE" gives "Language_de_DE".
            return Inst.GetTranslation("Language_" + language.Name.Replace('-', '_'), cult);
        }
    }
    /// <summary>
    /// Helper backed by the Translation resources; it is the helper the base class's static
    /// constructor registers.
    /// </summary>
    public class CultureHelperBasic : CultureHelperBase
    {
        /// <summary>
        /// Private, so instances come only from GetInstance, which calls it through reflection.
        /// </summary>
        private CultureHelperBasic() 
        {
        }

        protected override ResourceManager ResourceManager
        {
            get
            {
                return Translation.ResourceManager;
            }
        }

        /// <summary>
        /// Called from the UiLanguage setter to switch the culture used by the Translation
        /// resources.
        /// </summary>
        protected override void SetTranslationCulture(CultureInfo cult)
        {
            Translation.Culture = cult;
        }

        public static CultureHelperBase Inst
        {
            get
            {
                return GetInstance(typeof(CultureHelperBasic));
            }
        }
    }
}
