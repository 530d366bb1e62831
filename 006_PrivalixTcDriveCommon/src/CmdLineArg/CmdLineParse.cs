/*
 * Parses a command line against a set of option prototypes. Each prototype is cloned, so parse
 * results live in this parser and never in the caller's objects. The clones are split into
 * optional and necessary groups. ParseCmdArgs offers each position to the optional group first,
 * then to the unset necessary options, and stops at the first position nobody claims. Results are
 * read afterwards through Options, keyed by Name. When the help flag was given, a usage text is
 * printed that lists every option's label and long description, wrapped to the console width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Privalix.TcDriveCommon.CmdLineArg
{
    public class CmdLineParse
    {
        public CmdLineParse(IList<OptionArg> options, bool autoHelp = true)
        {
            optionalOptions = new List<OptionArg>();
            neccessaryOptions = new List<OptionArg>();
            // The help flag is added to a copy, so the caller's list or array stays as given.
            if (autoHelp)
            {
                options = new List<OptionArg>(options) { new FlagArg("PARSE_INFO_HELP", "-h", "Info", "Prints this help", "--help") };
            }

            Dictionary<string, OptionArg> allOptions = new Dictionary<string, OptionArg>();

            foreach (var x in options)
            {
                // Only clones are parsed, so the same option list can build several parsers.
                var newArg = x.clone();
                if (x.Needed == Necessity.Optional)
                {
                    optionalOptions.Add(newArg);
                }
                else
                {
                    neccessaryOptions.Add(newArg);
                }
                // Dictionary.Add throws ArgumentException on a duplicate Name. That includes a
                // caller option named PARSE_INFO_HELP when autoHelp is on.
                allOptions.Add(newArg.Name, newArg);
            }

            Options = new ReadOnlyDictionary<string, OptionArg>(allOptions);
        }

        public ReadOnlyDictionary<string, OptionArg> Options { get; private set; }

        public string ProgramName { get; set; }

        public string AddHelp { get; set; }

        /// <summary>
        /// At each index the optional options get the first try, so a positional value equal to a
        /// flag string is taken as that flag. Parsing ends silently at the first unclaimed
        /// argument: later arguments are ignored and unfilled necessary options stay unset.
        /// Exceptions thrown by Parse propagate. Example: args {"-h", "in.txt"} with one
        /// ArgumentArg: index 0 matches the help flag, index 1 fills the argument, then help is
        /// printed.
        /// </summary>
        public void ParseCmdArgs(string[] args)
        {
            List<string> strArgs = new List<string>(args);
            int idx = 0;
            int prevIdx = idx;
            while (idx < strArgs.Count)
            {
                prevIdx = idx;
                foreach (var x in optionalOptions)
                {
                    var parsedForwards = x.Parse(strArgs, idx);
                    if (parsedForwards > 0)
                    {
                        idx += parsedForwards;
                        break;
                    }
                }
                // No optional option matched, so the position goes to the first still-empty
                // necessary option that accepts it.
                if (prevIdx == idx)
                {
                    foreach (var x in neccessaryOptions)
                    {
                        if (!x.IsSet)
                        {
                            var parsedForwards = x.Parse(strArgs, idx);
                            if (parsedForwards > 0)
                            {
                                idx += parsedForwards;
                                break;
                            }
                        }
                    }

                    // Nothing consumed this position; stopping here keeps the loop from retrying
                    // the same index forever.
                    if (prevIdx == idx) // if still no 
                    {
                        break;
                    }

                }
            }

            // Printing help does not stop or exit; the caller gets control back with all parsed
            // values.
            if (Options.TryGetValue("PARSE_INFO_HELP", out OptionArg helpArg) && helpArg.IsSet)
            {
                Console.WriteLine(GetHelpString());
            }
        }

        /// <summary>
        /// A bufferWidth of 0 or less means the console width is used.
        /// </summary>
        private StringBuilder GetHelpString(int bufferWidth=0)
        {
            StringBuilder stb = new StringBuilder();
            if (bufferWidth <= 0)
            {
                // Console.BufferWidth can throw when no console is attached, for example when
                // output is redirected; the width then stays 0 and the rows are not wrapped.
                try { bufferWidth = Console.BufferWidth; }
                catch (System.IO.IOException) { }
            }


            stb.Append(AddHelp);
            List<Tuple<string, string>> helpString = new List<Tuple<string, string>>();
            int longestDescrBlock = 0;
            stb.Append("Usage:" + Environment.NewLine);
            stb.Append(ProgramName);
            var firstDescriptPos = stb.Length;
            foreach (var x in Options)
            {
                helpString.Add(new Tuple<string, string>(x.Value.UsageDescription, x.Value.LongDescription));
                // Tracks the widest usage label, which sets where the description column starts.
                longestDescrBlock = Math.Max(longestDescrBlock, helpString.Last().Item1.Length);
                bool isOptional = (x.Value.Needed == Necessity.Optional);
                // Optional options are shown in square brackets, for example [-h, --help].
                stb.Append(" ").Append(isOptional ? "[" : "").Append(x.Value.UsageDescription).Append(isOptional ? "]":"");
            }

            stb.Append(Environment.NewLine + Environment.NewLine);

            // The description column starts 4 past the longest label: 2 leading spaces, the colon
            // and one gap. Example: a longest label "-h, --help" (10) gives column 14, so the row
            // "  -h, --help:" (13 chars) gets one space of padding.
            longestDescrBlock += 4;

            firstDescriptPos = stb.Length;
            foreach (var x in helpString)
            {
                stb.Append("  ").Append(x.Item1).Append(":");
                // firstDescriptPos marks the row start, so this pads the current row out to the
                // description column.
                stb.Append(' ', longestDescrBlock - (stb.Length - firstDescriptPos));
                stb.Append(x.Item2);

                // wrap lines
                int lastWhiteSpace;
                // Wraps only when the width leaves more than 20 columns after the label column.
                // Each wrap breaks at the last space in the description column before the width
                // limit; a word longer than the column stays whole, the row breaking at the next space.
                for (; ((stb.Length - firstDescriptPos) > (bufferWidth-1)) && ((bufferWidth) > (longestDescrBlock+20)); firstDescriptPos = lastWhiteSpace)
                {
                    // Searches backwards from the last column that fits. The search window covers
                    // only the description part, so a break never lands inside the label or the
                    // indent of a continued row.
                    lastWhiteSpace = stb.ToString().LastIndexOf(' ', firstDescriptPos + bufferWidth - 1, bufferWidth - longestDescrBlock - Environment.NewLine.Length);
                    // With no space in the window, the first space beyond the width is used. With
                    // no space at all, the row stays long.
                    if (lastWhiteSpace < 0 && (lastWhiteSpace = stb.ToString().IndexOf(' ', firstDescriptPos + bufferWidth)) < 0)
                    {
                        break;
                    }
                    // The newline goes in before the space, which together with
                    // longestDescrBlock-1 padding indents the continuation to the description
                    // column. The loop then moves firstDescriptPos to the break, so the next pass
                    // measures the new row.
                    stb.Insert(lastWhiteSpace, Environment.NewLine + new string(' ', longestDescrBlock-1));
                }


                stb.Append(Environment.NewLine);
                // The start marker is reset for each row, so the padding arithmetic measures only
                // that row.
                firstDescriptPos = stb.Length;
            }
            return stb;
        }

        /// <summary>
        /// Clones of Optional options, tried first at every position.
        /// </summary>
        private List<OptionArg> optionalOptions;
        /// <summary>
        /// Clones of all other options; each is filled at most once, because only unset ones are
        /// offered input.
        /// </summary>
        private List<OptionArg> neccessaryOptions;
    }
}
