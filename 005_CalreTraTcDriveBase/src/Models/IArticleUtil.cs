using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Culture;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Reads the parts that every article model takes alike from its data sheet entry: the release
    /// state for the running program and the texts per language.
    /// </summary>
    public static class IArticleUtil
    {
        /// <summary>
        /// The release state that the entry gives for the running program; an entry without one is
        /// taken as released, as the pools take it when they filter the articles.
        /// </summary>
        public static ReleaseEnumType getLocalReleaseDefinition(this ReleaseType[] releaseDefinition)
        {
            var program = Pool<MotorDataSheet, MotorPool>.GetProgram();
            var own = releaseDefinition?.FirstOrDefault(r => r.Program == program);
            return own != null ? own.ReleaseState : ReleaseEnumType.release;
        }

        /// <summary>The names of the entry, one per language (LCID); a name without a valid LCID is English.</summary>
        public static ICultureExpression GetArticleDescription(NameType[] names)
        {
            var texts = new Dictionary<int, string>();
            foreach (var name in names ?? new NameType[0])
            {
                texts[int.TryParse(name.LcId, out int lcid) ? lcid : 1033] = name.Value;
            }
            return new CultureExpression(texts);
        }

        /// <summary>An additional description table: the first column the LCIDs, the second the texts.</summary>
        public static ICultureExpression GetArticleAdditionalDescription(DataTableType[] table)
        {
            var texts = new Dictionary<int, string>();
            if (table != null && table.Length >= 2 && table[0].item != null && table[1].item != null)
            {
                int[] lcids = table[0].itemAsInt;
                for (int i = 0; i < lcids.Length && i < table[1].item.Length; i++)
                {
                    texts[lcids[i]] = table[1].item[i];
                }
            }
            return new CultureExpression(texts);
        }
    }
}
