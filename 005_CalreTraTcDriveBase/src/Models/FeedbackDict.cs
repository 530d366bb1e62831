/*
 * Describes motor feedback types as bit flags and translates between a flag, its order-code
 * character and its display name through one static table. Single-bit flags are the table keys.
 * Combined masks such as AllOct18Bit or All are used for filtering and set operations but have no
 * entry of their own. The connector count comes from testing a mask against the fixed set of
 * one-connector feedbacks.
 */
using Privalix.TcDriveCommon.Culture;
using System.Collections.Generic;

namespace CalreTra.TcDriveBase.Models
{
    public static class FeedbackDict
    {
        public static FeedbackEnum FeedbacksWithOneMotorConnector
        {
            get
            {
                return FeedbackEnum.Oct18BitST |
                       FeedbackEnum.Oct18BitMT |
                       FeedbackEnum.Oct23BitST |
                       FeedbackEnum.Oct23BitMT |
                       FeedbackEnum.Oct24BitST_Safe |
                       FeedbackEnum.Oct24BitMT_Safe;
            }
        }

        public static FeedbackEnum FeedbacksWithTwoMotorConnector
        {
            get
            {
                // Equals Resolver | HiperfaceSksST | HiperfaceSkmMT, the three bits left when the
                // one-connector set is removed from All.
                return FeedbackEnum.All & ~FeedbacksWithOneMotorConnector;
            }
        }

        public static uint GetNrOfConnectors(FeedbackEnum fdbk)
        {
            // One connector if any bit overlaps the one-connector set or no feedback is given;
            // e.g. Resolver alone gives 2, while Resolver | Oct23BitMT gives 1 because of the
            // overlap.
            if ((FeedbacksWithOneMotorConnector & fdbk) != 0 || fdbk == FeedbackEnum.None)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Members are distinct bits so they combine with | and test with &amp;; the All* members
        /// are masks, not single feedback types.
        /// </summary>
        [System.Flags]
        public enum FeedbackEnum : int
        {
            None = 0,
            Resolver = 1,

            Oct18BitST = 1 << 1,
            Oct18BitMT = 1 << 2,
            AllOct18Bit = Oct18BitST | Oct18BitMT,

            HiperfaceSksST = 1 << 3,
            HiperfaceSkmMT = 1 << 4,
            AllHiperfaceSkX = HiperfaceSksST | HiperfaceSkmMT,

            Oct23BitST = 1 << 10,
            Oct23BitMT = 1 << 11,
            AllOct23Bit = Oct23BitST | Oct23BitMT,

            Oct24BitST_Safe = 1 << 16,
            Oct24BitMT_Safe = 1 << 17,
            AllOct24Bit = Oct24BitST_Safe | Oct24BitMT_Safe,

            All = Resolver | AllOct18Bit | AllHiperfaceSkX | AllOct23Bit | AllOct24Bit
        };

        private class FeedbackStruct
        {
            internal char OrderChar;
            internal string Name;

            internal FeedbackStruct(char orderChar, string name)
            {
                OrderChar = orderChar;
                Name = name;
            }
        }

        /// <summary>
        /// Holds nine single-flag entries; each order character appears once, so the reverse lookup
        /// by character is unambiguous.
        /// </summary>
        private static readonly Dictionary<FeedbackEnum, FeedbackStruct> dict = new Dictionary<FeedbackEnum, FeedbackStruct>()
        {
            {FeedbackEnum.Resolver, new FeedbackStruct('0', CultureHelperBasic.Inst.GetInvariantCulture("Resolver")) },
            {FeedbackEnum.Oct18BitST, new FeedbackStruct('1', CultureHelperBasic.Inst.GetInvariantCulture("OCT18ST")) },
            {FeedbackEnum.Oct18BitMT, new FeedbackStruct('2', CultureHelperBasic.Inst.GetInvariantCulture("OCT18MT")) },
            {FeedbackEnum.HiperfaceSksST, new FeedbackStruct('3', CultureHelperBasic.Inst.GetInvariantCulture("TwoCableSKS32")) },
            {FeedbackEnum.HiperfaceSkmMT, new FeedbackStruct('4', CultureHelperBasic.Inst.GetInvariantCulture("TwoCableSKM32")) },
            {FeedbackEnum.Oct23BitST, new FeedbackStruct('A', CultureHelperBasic.Inst.GetInvariantCulture("OCT23ST")) },
            {FeedbackEnum.Oct23BitMT, new FeedbackStruct('B', CultureHelperBasic.Inst.GetInvariantCulture("OCT23MT")) },
            {FeedbackEnum.Oct24BitST_Safe, new FeedbackStruct('G', CultureHelperBasic.Inst.GetInvariantCulture("OCT24ST")) },
            {FeedbackEnum.Oct24BitMT_Safe, new FeedbackStruct('H', CultureHelperBasic.Inst.GetInvariantCulture("OCT24MT")) },
        };

        /// <summary>
        /// HasFlag is true when every bit of the key is set in x, so AllOct23Bit yields both OCT23
        /// names and None yields an empty list.
        /// </summary>
        public static List<string> GetNameList(FeedbackEnum x = FeedbackEnum.All)
        {
            List<string> result = new List<string>();

            foreach (var kvp in dict)
            {
                if (x.HasFlag(kvp.Key))
                {
                    result.Add(kvp.Value.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Only single-flag keys resolve; a mask or None returns null.
        /// </summary>
        public static string GetName(FeedbackEnum x)
        {
            FeedbackStruct feedback = null;
            if (dict.TryGetValue(x, out feedback))
            {
                return feedback.Name;
            }
            return null;
        }

        public static char GetFeedbackOrderChar(FeedbackEnum x)
        {
            if (dict.ContainsKey(x))
            {
                return dict[x].OrderChar;
            }
            // Unknown or combined flags fall back to '0', the same character as Resolver's entry.
            return '0';
        }

        /// <summary>
        /// Linear search over the table; an unknown character gives None.
        /// </summary>
        public static FeedbackEnum GetFeedbackFromOrderChar(char x)
        {
            foreach (var kvp in dict)
            {
                if (kvp.Value.OrderChar == x)
                {
                    return kvp.Key;
                }
            }
            return FeedbackEnum.None;
        }

        /// <summary>
        /// Uses string ==, which is ordinal and case-sensitive; no match gives None.
        /// </summary>
        public static FeedbackEnum GetFeedbackFromName(string name)
        {
            foreach (var kvp in dict)
            {
                if (kvp.Value.Name == name)
                {
                    return kvp.Key;
                }
            }
            return FeedbackEnum.None;
        }

        /// <summary>
        /// ORs together every flag whose name is in the list; unknown names are ignored and an
        /// empty list gives None.
        /// </summary>
        public static FeedbackEnum GetFeedbackOptionFromNameList(List<string> name)
        {
            FeedbackEnum res = FeedbackEnum.None;
            foreach (var kvp in dict)
            {
                if (name.Contains(kvp.Value.Name))
                {
                    res = res | kvp.Key;
                }
            }
            return res;
        }

        public static FeedbackEnum AllowedFeedbacks(FeedbackEnum lhs, FeedbackEnum rhs)
        {
            // Intersection of two masks; e.g. AllOct18Bit with Oct18BitMT | Resolver gives
            // Oct18BitMT.
            return lhs & rhs;
        }

        public static bool CanBeConnected(FeedbackEnum lhs, FeedbackEnum rhs)
        {
            // True when the two masks share at least one feedback bit.
            return (FeedbackEnum.None != AllowedFeedbacks(lhs, rhs));
        }
    }
}
