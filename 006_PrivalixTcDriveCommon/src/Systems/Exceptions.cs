/*
 * Builds readable error messages for parameter blocks whose values are invalid, out of range or
 * unparsable. All constructors end in the three-argument-plus-inner constructor of
 * ParametrizationException, which stores the block, the parameter index and the detail text. Each
 * subclass only composes that detail text from its bounds or parse error and keeps the bounds as
 * read-only properties. OwnMessage then prefixes the detail with the parameter's definition name
 * and the block name when the message is read. The caller file, member and line fill in
 * automatically through the compiler caller-info attributes unless passed explicitly.
 */
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.FcnParse;
using System.Runtime.CompilerServices;

namespace Privalix.TcDriveCommon.Systems
{
    public class ParametrizationException : BaseException
    {
        /// <summary>
        /// Block whose parameter failed; OwnMessage reads both its name and the parameter
        /// definition from it lazily, so it must stay usable until the message is built.
        /// </summary>
        protected IParameterBlock param;

        /// <summary>
        /// Index passed to GetParameterDefinition to look up the failing parameter's name.
        /// </summary>
        protected uint paramIdx;

        /// <summary>
        /// Detail text only; the full sentence is assembled in OwnMessage.
        /// </summary>
        protected string msg;

        public ParametrizationException(IParameterBlock parameter, uint paramIdx, string msg, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : this(parameter, paramIdx, msg, null, source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Puts the caller line number first so callers can omit source entirely; source and inner
        /// are then passed on as null.
        /// </summary>
        public ParametrizationException(IParameterBlock parameter, uint paramIdx, string msg, [CallerLineNumber] int line = 0, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "")
            : this(parameter, paramIdx, msg, null, null, file, callerMember, line)
        {
        }

        public ParametrizationException(IParameterBlock parameter, uint paramIdx, string msg, System.Exception inner, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base(msg, inner, source, file, callerMember, line)
        {
            param = parameter;
            this.paramIdx = paramIdx;
            this.msg = msg;
        }

        /// <summary>
        /// Built on every read rather than stored, so it reflects the block's current name; a null
        /// block or invalid index makes the getter throw instead of returning text.
        /// </summary>
        public override string OwnMessage
        {
            get
            {
                // For a block "B" and parameter "p" with detail "x", the text reads: Parameter 'p'
                // of block 'B has an error: x
                return "Parameter '" + param.GetParameterDefinition(paramIdx).name + "' of block '" + param.Name + " has an error: " + msg;
            }
        }
    }

    public class ParametrizationRangeException : ParametrizationException
    {
        public ParametrizationRangeException(IParameterBlock parameter, uint paramIdx, double lowBound, bool lowBoundIncluded, double highBound, bool highBoundIncluded, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : this(parameter, paramIdx, lowBound, lowBoundIncluded, highBound, highBoundIncluded, null, source, file, callerMember, line)
        {
        }

        public ParametrizationRangeException(IParameterBlock parameter, uint paramIdx, double lowBound, bool lowBoundIncluded, double highBound, bool highBoundIncluded, [CallerLineNumber] int line = 0, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "")
            : this(parameter, paramIdx, lowBound, lowBoundIncluded, highBound, highBoundIncluded, null, null, file, callerMember, line)
        {
        }

        /// <summary>
        /// Example detail for bounds 0 (included) and 10 (excluded): "The range is from included 0
        /// to 10." The numbers are concatenated with the current culture's default formatting.
        /// </summary>
        public ParametrizationRangeException(IParameterBlock parameter, uint paramIdx, double lowBound, bool lowBoundIncluded, double highBound, bool highBoundIncluded, System.Exception inner, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base(parameter, paramIdx, "The range is from " + (lowBoundIncluded ? "included " : "") + lowBound + " to " + (highBoundIncluded ? "included " : "") + highBound + ".", inner, source, file, callerMember, line)
        {
            LowBound = lowBound;
            HighBound = highBound;
            LowBoundIncl = lowBoundIncluded;
            HighBoundIncl = highBoundIncluded;
        }

        public double LowBound { get; private set; }

        public double HighBound { get; private set; }

        public bool LowBoundIncl { get; private set; }

        public bool HighBoundIncl { get; private set; }
    }

    public class ParametrizationLowBoundException : ParametrizationException
    {
        /// <summary>
        /// Only this constructor defaults lowBoundIncluded to true and source to null, so the
        /// shortest call needs just block, index and bound.
        /// </summary>
        public ParametrizationLowBoundException(IParameterBlock parameter, uint paramIdx, double lowBound, bool lowBoundIncluded = true, string source = null, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : this(parameter, paramIdx, lowBound, lowBoundIncluded, null, source, file, callerMember, line)
        {
        }

        public ParametrizationLowBoundException(IParameterBlock parameter, uint paramIdx, double lowBound, bool lowBoundIncluded, System.Exception inner, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base(parameter, paramIdx, "The value must be greater " + (lowBoundIncluded ? "equal " : "") + "than " + lowBound + ".", inner, source, file, callerMember, line)
        {
            LowBound = lowBound;
            LowBoundIncl = lowBoundIncluded;
        }

        public double LowBound { get; private set; }

        public bool LowBoundIncl { get; private set; }
    }

    public class ParametrizationHighBoundException : ParametrizationException
    {
        public ParametrizationHighBoundException(IParameterBlock parameter, uint paramIdx, double highBound, bool highBoundIncluded, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : this(parameter, paramIdx, highBound, highBoundIncluded, null, source, file, callerMember, line)
        {
        }

        public ParametrizationHighBoundException(IParameterBlock parameter, uint paramIdx, double highBound, bool highBoundIncluded, System.Exception inner, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base(parameter, paramIdx, "The value must be less " + (highBoundIncluded ? "equal " : "") + "than " + highBound + ".", inner, source, file, callerMember, line)
        {
            HighBound = highBound;
            HighBoundIncl = highBoundIncluded;
        }

        public double HighBound { get; private set; }

        public bool HighBoundIncl { get; private set; }
    }

    public class ParametrizationParseException : ParametrizationException
    {
        /// <summary>
        /// Reuses the parse error's Message as the detail and keeps the parse error as the inner
        /// exception, so the original parse location stays reachable.
        /// </summary>
        public ParametrizationParseException(IParameterBlock param, uint paramIdx, ParseException parseExc, string source, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int line = 0)
            : base(param, paramIdx, parseExc.Message, parseExc, source, file, callerMember, line)
        {
        }

        /// <summary>
        /// Caller line comes first here as well, letting callers omit source, which is forwarded as
        /// null.
        /// </summary>
        public ParametrizationParseException(IParameterBlock param, uint paramIdx, ParseException parseExc, [CallerLineNumber] int line = 0, [CallerFilePath] string file = "", [CallerMemberName] string callerMember = "")
            : this(param, paramIdx, parseExc, null, file, callerMember, line)
        {
        }
    }
}
