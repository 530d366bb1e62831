/*
 * Produces names for charts, axes and channels in a scope view that do not clash with names
 * already in use, by adding a "(n)" counter to a name that is taken. SetNameSuffix gathers the
 * names at the requested level from the parent's current charts and checks for a case-insensitive
 * match. On a match it strips any "(...)" tail with RemoveSuffix, then tries "(1)", "(2)" and so
 * on until a candidate is free. RemoveEndSuffix is a separate trimmer for trailing digits and
 * spaces. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2
{
    public static class ScopeNameHelper
    {
        /// <summary>
        /// Drops the last character while it is a digit or a space and stops at the first other
        /// character, so "Chart 12" becomes "Chart" and "123" becomes "". A trailing ")" stops the
        /// loop at once, so "Axis(2)" is returned unchanged.
        /// </summary>
        public static string RemoveEndSuffix(string text)
        {
            bool temp = false;
            string rtn = text;

            while (!temp && rtn.Length > 0)
            {
                char test = rtn[rtn.Length - 1];
                if (('0' <= test && test <= '9') || test == ' ')
                {
                    rtn = rtn.Substring(0, rtn.Length - 1);
                }
                else
                {
                    temp = true;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Returns the name unchanged when nothing clashes or when the level is not Chart, Axis or
        /// Channel; otherwise returns the first free "base(n)".
        /// </summary>
        public static string SetNameSuffix(IScopeView parent, string name, ScopeLevel level)
        {
            switch (level)
            {
                case ScopeLevel.Chart:
                    IScopeView pro = parent as IScopeView;

                    bool isAlreadyExist = false;
                    int i = 1;
                    foreach (IScopeChart c in pro.Charts)
                    {
                        // This clash test ignores case, but the candidate checks further down
                        // compare exactly.
                        if (string.Compare(c.Name, name, true) == 0)
                        {
                            isAlreadyExist = true;
                        }
                    }
                    if (isAlreadyExist)
                    {
                        // For example, "Chart(3)" that clashes gives the base "Chart", and the
                        // loop returns "Chart(1)" unless a chart already has that exact name, then
                        // tries "Chart(2)", and so on.
                        string current = ScopeNameHelper.RemoveSuffix(name);
                        while (isAlreadyExist)
                        {
                            isAlreadyExist = false;
                            foreach (IScopeChart c in pro.Charts)
                            {
                                if (c.Name == string.Format("{0}({1})", current, i))
                                {
                                    isAlreadyExist = true;
                                    // One matching chart is enough to reject this candidate, so
                                    // the scan stops and the counter moves on.
                                    break;
                                }
                            }
                            if (!isAlreadyExist)
                            {
                                return string.Format("{0}({1})", current, i);
                            }
                            i++;
                        }
                    }
                    break;

                case ScopeLevel.Axis:
                    pro = parent as IScopeView;
                    // Axis names are gathered from every chart, so the new name is unique across
                    // the whole view, not only within one chart.
                    List<string> names = new List<string>();

                    isAlreadyExist = false;
                    foreach (IScopeChart c in pro.Charts)
                    {
                        foreach (IScopeYAxis ax in c.YAxes)
                        {
                            names.Add(ax.Name);
                            if (string.Compare(ax.Name, name, true) == 0)
                            {
                                isAlreadyExist = true;
                            }
                        }
                        foreach (IScopeXYAxis ax in c.XYAxes)
                        {
                            // XY axes are read through the IScopeYAxis cast so that Name comes
                            // from the same member as for the Y axes.
                            names.Add(((IScopeYAxis)ax).Name);
                            if (string.Compare(((IScopeYAxis)ax).Name, name, true) == 0)
                            {
                                isAlreadyExist = true;
                            }
                        }
                    }
                    if (isAlreadyExist)
                    {
                        // i is declared in the Chart case and is shared by the whole switch, so
                        // each case must reset it before counting.
                        i = 1;
                        string current = ScopeNameHelper.RemoveSuffix(name);
                        while (isAlreadyExist)
                        {
                            string temp = string.Format("{0}({1})", current, i);
                            if (!names.Contains(temp))
                            {
                                return temp;
                            }
                            i++;
                        }
                    }
                    break;
                case ScopeLevel.Channel:
                    pro = parent as IScopeView;
                    // Channel names are likewise gathered from all charts, covering channels under
                    // Y axes and XY channels under XY axes.
                    List<string> cNames = new List<string>();

                    isAlreadyExist = false;
                    foreach (IScopeChart c in pro.Charts)
                    {
                        foreach (IScopeYAxis ax in c.YAxes)
                        {
                            foreach (IScopeChannel r in ax.Channels)
                            {
                                cNames.Add(r.Name);
                                if (string.Compare(r.Name, name, true) == 0)
                                {
                                    isAlreadyExist = true;
                                }
                            }
                        }
                        foreach (IScopeXYAxis ax in c.XYAxes)
                        {
                            foreach (IScopeChannel r in ax.XYChannels)
                            {
                                cNames.Add(r.Name);
                                if (string.Compare(r.Name, name, true) == 0)
                                {
                                    isAlreadyExist = true;
                                }
                            }
                        }
                    }
                    if (isAlreadyExist)
                    {
                        i = 1;
                        string current = ScopeNameHelper.RemoveSuffix(name);
                        while (isAlreadyExist)
                        {
                            // List.Contains compares exactly, so a taken name that differs only in
                            // case does not block the candidate.
                            string temp = string.Format("{0}({1})", current, i);
                            if (!cNames.Contains(temp))
                            {
                                return temp;
                            }
                            i++;
                        }
                    }
                    break;

                default:
                    break;
            }

            return name;
        }

        /// <summary>
        /// Cuts the name at its last "(" only when it ends in ")". "Ch(a)(2)" gives "Ch(a)". "x)"
        /// has no "(" and is returned as is.
        /// </summary>
        internal static string RemoveSuffix(string name)
        {
            string rtn = name;
            if (name.EndsWith(")"))
            {
                int index = rtn.LastIndexOf('(');
                if (index >= 0)
                {
                    rtn = rtn.Substring(0, index);
                }
            }

            return rtn;
        }
    }
}
