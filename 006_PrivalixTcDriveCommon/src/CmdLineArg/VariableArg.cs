/*
 * An optional flag followed by a fixed number of parameters. A match stores the flag plus its
 * parameters and consumes them all. The usage label appends the placeholders ARG1 to ARGn to the
 * flag spellings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privalix.TcDriveCommon.CmdLineArg
{
    public class VariableArg : FlagArg
    {
        public VariableArg(string name, string shortFlag, string shortDescr, uint paramNr = 1, string longDescr = "", string longFlag = "") : base(name, shortFlag, shortDescr, longDescr, longFlag)
        {
            ParamNr = paramNr;
        }

        internal override OptionArg clone()
        {
            return new VariableArg(Name, ShortFlag, ShortDescription, ParamNr, LongDescription, LongFlag);
        }

        uint ParamNr { get; set; }

        internal override int Parse(List<string> args, int pos)
        {
            var arg = args[pos];
            if ((arg == ShortFlag) || (arg == LongFlag))
            {
                // ParamNr items must follow the flag. Example: args {"-o", "a", "b"}, pos 0 and
                // ParamNr 2 give 0+2 < 3, so all three are stored and 3 is returned.
                if ((pos + ParamNr) < args.Count)
                {
                    // The flag itself becomes Arguments[0]; the parameters start at index 1.
                    SetArgs(args.GetRange(pos, (int)(1 + ParamNr)));
                }
                else
                {
                    throw new ArgumentException("Argument " + this.Name + " expects " + ParamNr + " parameters. But only " + (args.Count - pos-1) + "  are provided. cf. \"-h\" for more information");
                }
                return 1 + (int)ParamNr;
            }
            return 0;
        }

        public override string UsageDescription
        {
            get
            {
                var stb = new StringBuilder(base.UsageDescription);
                // With ParamNr 0, only the flag label remains and one item is consumed.
                for (int i=1; i <= ParamNr; i++)
                {
                    stb.Append(" ARG" + i);
                }
                return stb.ToString();
            }
        }
    }
}
