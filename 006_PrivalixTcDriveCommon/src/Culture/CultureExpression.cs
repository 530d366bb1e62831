/*
 * Looks up a text by the LCID of a culture and falls back step by step when that culture has no
 * entry. For the invariant culture it tries en-US first, then the current thread culture, then
 * en-US, and finally returns an empty string. The Description forms pass the found text through
 * LaTeXParser.parseDescriptionToSimpleString, while the Unparsed forms return it raw. The
 * parameterless properties use CultureHelperBase.UiCulture.
 */
using Privalix.TcDriveCommon.Helper;
using System.Collections.Generic;
using System.Globalization;

namespace Privalix.TcDriveCommon.Culture
{
    public class CultureExpression : ICultureExpression
    {
        /// <summary>
        /// Maps culture LCIDs to texts; null makes every lookup return an empty string.
        /// </summary>
        private Dictionary<int, string> expressionDict;

        public CultureExpression()
        {
            expressionDict = null;
        }

        public CultureExpression(Dictionary<int, string> expressions)
        {
            // The caller's dictionary is kept by reference, so entries the caller adds to it later
            // are seen by lookups here.
            expressionDict = expressions;
        }

        public CultureExpression(string ressourceID)
        {
            // Starts with an empty dictionary, so every lookup falls through all steps and returns
            // an empty string.
            expressionDict = new Dictionary<int, string>();
        }

        public string DescriptionUnparsed => GetDescriptionUnparsed(CultureHelperBase.UiCulture);

        public string Description => LaTeXParser.parseDescriptionToSimpleString(DescriptionUnparsed);

        public string GetDescriptionUnparsed(CultureInfo cult)
        {
            // The culture is passed through CultureHelperBase.CheckCulture before its LCID is used
            // as the key.
            cult = CultureHelperBase.CheckCulture(cult);
            string ret = "";

            if (expressionDict == null)
            {
                return ret;
            }

            if (expressionDict.TryGetValue(cult.LCID, out ret))
            {
                return ret;
            }
            else
            {
                // Only the invariant culture prefers en-US over the current culture: with entries
                // for en-US and de-DE and a German current culture, an invariant request yields
                // the en-US text.
                if (cult.LCID == CultureInfo.InvariantCulture.LCID && expressionDict.TryGetValue(CultureInfo.GetCultureInfo("en-US").LCID, out ret))
                {
                    return ret;
                }

                // get description depending on the currently set culture
                if (expressionDict.TryGetValue(CultureInfo.CurrentCulture.LCID, out ret))
                {
                    return ret;
                }

                // if there is no entry for the current culture use English (US)
                if (expressionDict.TryGetValue(CultureInfo.GetCultureInfo("en-US").LCID, out ret))
                {
                    return ret;
                }
            }

            // Reached when neither the requested culture nor any fallback has an entry.
            return "";
        }

        public string GetDescription(CultureInfo cult)
        {
            return LaTeXParser.parseDescriptionToSimpleString(GetDescriptionUnparsed(cult));
        }
    }
}
