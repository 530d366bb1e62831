/*
 * Decodes a 16-bit EtherCAT slave state word into four 4-bit fields and turns them into display
 * text. The constructor and the State setter split the word the same way, so the cached fields
 * always match the raw word. The getters and text methods only read those cached fields.
 * GetPhaseText, ToString and GetSlaveStateInfo compare the fields against EcAdsDef constants, and
 * GetSlaveStateInfo builds a multi-line summary of the phase, the phase error, and the link error
 * with its port.
 */
namespace CalreTra.TcDriveManagerLib
{
    using CalreTra.TcDriveBase;
    using System.ComponentModel;
    using System.Text;

    /// <summary>
    /// The converter lets a property grid expand the struct into its nibble properties. A default
    /// instance has a zero word and zero fields, which is what the constructor decodes from 0.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public struct EcSlaveState
    {
        private ushort phase;
        private ushort phaseError;
        private ushort linkError;
        private ushort communicatePort;

        private ushort _state;

        /// <summary>
        /// The raw word is stored here and decoded into phase, errors and port.
        /// </summary>
        public EcSlaveState(ushort state)
        {
            this._state = state;
            // Bits 0-3 give the phase, 4-7 the phase error, 8-11 the link error and 12-15 the
            // port; for example 0x1208 decodes to phase 8, phase error 0, link error 2 and port 1.
            this.phase = (ushort)(state & 0x000F);
            this.phaseError = (ushort)((state & 0x00F0) >> 4);
            this.linkError = (ushort)((state & 0x0F00) >> 8);
            this.communicatePort = (ushort)((state & 0xF000) >> 12);
        }

        public ushort Phase
        {
            get
            {
                return phase;
            }
        }

        public ushort PhaseError
        {
            get
            {
                return phaseError;
            }
        }

        public ushort LinkError
        {
            get
            {
                return linkError;
            }
        }

        public ushort CommunicatePort
        {
            get
            {
                return communicatePort;
            }
        }

        /// <summary>
        /// ReadOnly only affects designers such as a property grid; code can still assign State.
        /// </summary>
        [ReadOnly(true)]
        public ushort State
        {
            get
            {
                return this._state;
            }
            set
            {
                // Decoding runs only when the value changes, and it repeats the constructor's
                // masks and shifts, so both places must be changed together.
                if (this._state != value)
                {
                    this._state = value;
                    this.phase = (ushort)(this._state & 0x000F);
                    this.phaseError = (ushort)((this._state & 0x00F0) >> 4);
                    this.linkError = (ushort)((this._state & 0x0F00) >> 8);
                    this.communicatePort = (ushort)((this._state & 0xF000) >> 12);
                }
            }
        }

        /// <summary>
        /// True for any phase error nibble other than the OK code, including codes that
        /// GetSlaveStateInfo prints only as a number.
        /// </summary>
        public bool HasPhaseError { get { return !(this.phaseError == EcAdsDef.EC_DEVICE_STATE_OK); } }
        /// <summary>
        /// A warning needs all three conditions: a port other than A, no phase error, and a link
        /// error nibble other than the OK code. A phase error therefore suppresses the warning.
        /// </summary>
        public bool HasLinkWarnig { get { return (this.communicatePort != EcAdsDef.EC_DEVICE_LINK_PORTA) && !this.HasPhaseError && !(this.linkError == EcAdsDef.EC_DEVICE_LINK_OK); } }

        public string GetPhaseText()
        {
            if (this.phase == EcAdsDef.EC_DEVICE_STATE_INIT)
            {
                return "Init";
            }
            else if (this.phase == EcAdsDef.EC_DEVICE_STATE_BOOTSTRAP)
            {
                return "Boot";
            }
            else if (this.phase == EcAdsDef.EC_DEVICE_STATE_PREOP)
            {
                return "PreOp";
            }
            else if (this.phase == EcAdsDef.EC_DEVICE_STATE_SAFEOP)
            {
                return "SafeOp";
            }
            else if (this.phase == EcAdsDef.EC_DEVICE_STATE_OP)
            {
                return "Op";
            }
            else
            {
                return "No state";
            }
        }

        /// <summary>
        /// Uses the same mapping as GetPhaseText but has no fallback, so an unmatched phase gives
        /// either an empty string or only the "Phase: " prefix.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // The prefix depends on an ordering comparison against the init code rather than on a
            // match, so phases below that code produce no text at all.
            if (this.phase >= EcAdsDef.EC_DEVICE_STATE_INIT)
            {
                sb.Append("Phase: ");
            }

            if (this.phase == EcAdsDef.EC_DEVICE_STATE_INIT)
            {
                sb.Append("Init");
            }
            else if (this.phase == EcAdsDef.EC_DEVICE_STATE_BOOTSTRAP)
            {
                sb.Append("Boot");
            }
            else if (this.phase == EcAdsDef.EC_DEVICE_STATE_PREOP)
            {
                sb.Append("PreOp");
            }
            else if (this.phase == EcAdsDef.EC_DEVICE_STATE_SAFEOP)
            {
                sb.Append("SafeOp");
            }
            else if (this.phase == EcAdsDef.EC_DEVICE_STATE_OP)
            {
                sb.Append("Op");
            }

            return sb.ToString();
        }

        /// <summary>
        /// The first line always holds the localized phase text. Error lines follow only when the
        /// phase error or link error nibble is not OK.
        /// </summary>
        public string GetSlaveStateInfo()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format(Culture.Strings.EtherCAT_current_phase_0, this.GetPhaseText()));

            string strPhaseError = null;

            if (this.phaseError != EcAdsDef.EC_DEVICE_STATE_OK)
            {
                if (this.phaseError == EcAdsDef.EC_DEVICE_STATE_ERROR)
                {
                    strPhaseError = Culture.Strings.State_Error;
                }
                else if (this.phaseError == EcAdsDef.EC_DEVICE_STATE_INVALIDID_VPRS)
                {
                    strPhaseError = Culture.Strings.Invalid_VPRSID;
                }
                else if (this.phaseError == EcAdsDef.EC_DEVICE_STATE_INITCMD_ERROR)
                {
                    strPhaseError = Culture.Strings.Initcmd_Error;
                }
                else
                {
                    // An unknown phase error code falls back to the generic error text followed by
                    // a space and the numeric nibble, e.g. 7.
                    strPhaseError = string.Format(Culture.Strings.State_Error + " {0}", this.phaseError);
                }
            }

            string strLinkError = null;
            // The ADDITIONAL link code is treated like OK here and produces no line, even though
            // it still passes the non-OK check further down.
            if (this.linkError != EcAdsDef.EC_DEVICE_LINK_OK && this.linkError != EcAdsDef.EC_DEVICE_LINK_ADDITIONAL)
            {
                if (this.linkError == EcAdsDef.EC_DEVICE_LINK_NOT_PRESENT)
                {
                    strLinkError = Culture.Strings.Link_not_present;
                }
                else if (this.linkError == EcAdsDef.EC_DEVICE_LINK_NO_COMMUNICATION)
                {
                    strLinkError = Culture.Strings.No_communication;
                }
                else if (this.linkError == EcAdsDef.EC_DEVICE_LINK_MISSING)
                {
                    strLinkError = Culture.Strings.Link_missing;
                }
                else
                {
                    strLinkError = string.Format(Culture.Strings.Link_Error_0, this.linkError);
                }
            }

            // A port value outside A-D leaves the suffix as " @Port " with no letter.
            string strPort = " @Port ";
            if (this.communicatePort == EcAdsDef.EC_DEVICE_LINK_PORTA)
            {
                strPort += "A";
            }
            else if (this.communicatePort == EcAdsDef.EC_DEVICE_LINK_PORTB)
            {
                strPort += "B";
            }
            else if (this.communicatePort == EcAdsDef.EC_DEVICE_LINK_PORTC)
            {
                strPort += "C";
            }
            else if (this.communicatePort == EcAdsDef.EC_DEVICE_LINK_PORTD)
            {
                strPort += "D";
            }

            // The port suffix goes only on the link error line; the phase error line is printed
            // without it.
            if (this.phaseError != EcAdsDef.EC_DEVICE_STATE_OK || this.linkError != EcAdsDef.EC_DEVICE_LINK_OK)
            {
                if (!string.IsNullOrEmpty(strPhaseError))
                {
                    sb.AppendLine(strPhaseError);

                }
                if (!string.IsNullOrEmpty(strLinkError))
                {
                    sb.AppendLine(strLinkError + strPort);
                }
            }

            return sb.ToString();
        }
    }
}
