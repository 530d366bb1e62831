using System;
using System.Linq;
using System.Text;


namespace TwinCAT.Scope2.Tools
{
    public static class StringWorker
    {
        public static Boolean Contains(String baseString, String pattern)
        {
            return baseString.Contains(pattern);
        }

        /// <summary>
        /// Splits the string at every occurrence of pattern. 
        /// </summary>
        /// <param name="baseString"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static String[] Split(String baseString, String pattern)
        {
            // StringSplitOptions.None keeps empty parts, so "a//b" splits into three.
            return baseString.Split(new String[] { pattern }, StringSplitOptions.None);
        }

        /// <summary>
        /// Keeps only the last parts of the string, separated by pattern.
        /// </summary>
        /// <param name="baseString"></param>
        /// <param name="pattern"></param>
        /// <param name="patternCnt">How many parts should remain in the result?</param>
        /// <returns></returns>
        public static String TrimToPattern(String baseString, String pattern, int patternCnt)
        {
            String[] splitParts = Split(baseString, pattern);
            // A patternCnt at least as large as the part count returns the string unchanged, e.g.
            // "a/b" with 5.
            if (patternCnt >= splitParts.Length)
            {
                return baseString;
            }

            StringBuilder builder = new StringBuilder();
            // Append the last patternCnt parts in their original order
            for (int i = patternCnt - 1; i >= 0; i--)
            {
                builder.Append(splitParts[splitParts.Length - 1 - i]);
                if (i > 0)
                    builder.Append(pattern);
            }
            return builder.ToString();
        }
    }
}
