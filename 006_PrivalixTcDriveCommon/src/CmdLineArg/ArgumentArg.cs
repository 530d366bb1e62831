/*
 * A positional option that is always required. It takes whatever string sits at the current
 * position, with no flag to match. It reports one consumed item, and its usage label is just its
 * name.
 */
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.CmdLineArg
{
    public class ArgumentArg : OptionArg
    {
        public ArgumentArg(string name, string shortDescr, string longDescr) : base (name, shortDescr, longDescr)
        { }
        internal override OptionArg clone()
        {
            return new ArgumentArg(Name, ShortDescription, LongDescription);
        }
        internal override int Parse(List<string> args, int pos)
        {
            // Any string is accepted. SetArgs throws if this option already holds a value.
            SetArgs(args[pos]);
            return 1;
        }
        internal override Necessity Needed
        {
            get { return Necessity.Necessary; }
        }
        public override string UsageDescription
        {
            get
            {
                return Name;
            }
        }
    }
}
