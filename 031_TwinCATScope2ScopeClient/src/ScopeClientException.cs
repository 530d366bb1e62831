/*
 * Carries a ScopeClientErrorCode and a caller-supplied tag with an exception whose message is
 * built from a format string chosen by that code. The public constructors look that format up
 * through getMessage and fill its placeholders from the tag. The private constructor and the
 * static Throw helper take a ready message and skip the lookup. ErrorCode and Tag let a catch
 * block see what failed without parsing the message text.
 */
namespace TwinCAT.Scope2.ScopeClient {
    using System;

    public class ScopeClientException : Exception {
        /// <summary>
        /// Set in every constructor and only read afterwards through ErrorCode.
        /// </summary>
        private ScopeClientErrorCode errorCode;
        /// <summary>
        /// Holds whatever the chosen constructor received: a single object from the one-tag
        /// constructors, or the whole argument array from the params constructor.
        /// </summary>
        private object tag;

        /// <summary>
        /// A call with exactly one non-array tag binds here rather than to the params constructor,
        /// because C# prefers an overload that needs no params expansion. The tag is turned into
        /// text with ToString before formatting, so a null tag throws NullReferenceException
        /// instead of producing this exception. The text fills placeholder {0}: for example, a
        /// format such as "Channel {0} not found" with tag 42 gives "Channel 42 not found".
        /// </summary>
        public ScopeClientException(ScopeClientErrorCode errorCode, object tag) : this(errorCode, string.Format(getMessage(errorCode), tag.ToString()), tag) {
        }

        /// <summary>
        /// Uses the message exactly as given, with no resource lookup, so the text need not match
        /// the code; being private, it is reached only through Throw and the public one-tag
        /// constructor.
        /// </summary>
        private ScopeClientException(ScopeClientErrorCode errorCode, string message, object tag) : base(message) {
            this.errorCode = errorCode;
            this.tag = tag;
        }

        /// <summary>
        /// Always throws and never returns, so a caller can report a custom message with an error
        /// code in one statement; the message is not passed through string.Format, so any braces in
        /// it stay literal.
        /// </summary>
        public static void Throw(ScopeClientErrorCode errorCode, string message, object tag) {
            throw new ScopeClientException(errorCode, message, tag);
        }

        /// <summary>
        /// Each element of tag fills the placeholder with the same index: tag {"Ch1", 3} puts Ch1
        /// in {0} and 3 in {1}. A format that uses a higher index than the array holds throws
        /// FormatException, and a null array throws ArgumentNullException. Zero tags, two or more
        /// tags, or a single object[] argument bind here. Tag then returns the array itself, not
        /// its first element.
        /// </summary>
        public ScopeClientException(ScopeClientErrorCode errorCode, params object[] tag) : base(string.Format(getMessage(errorCode), tag)) {
            this.errorCode = errorCode;
            this.tag = tag;
        }

        /// <summary>
        /// The inner exception's Message is appended after a CR LF pair, so the outer message shows
        /// both texts. Both tag and innerException are dereferenced while the message is built, so
        /// either being null throws NullReferenceException.
        /// </summary>
        public ScopeClientException(ScopeClientErrorCode errorCode, object tag, Exception innerException) : base(string.Format(getMessage(errorCode), tag.ToString()) + "\r\n" + innerException.Message, innerException) {
            this.errorCode = errorCode;
            this.tag = tag;
        }

        /// <summary>
        /// Set in every constructor, so it always reports the code the exception was built with.
        /// </summary>
        public ScopeClientErrorCode ErrorCode {
            get {
                return this.errorCode;
            }
        }

        /// <summary>
        /// Callers must check its runtime type: it is an object[] when the params constructor was
        /// used, and the single tag object otherwise.
        /// </summary>
        public object Tag {
            get {
                return this.tag;
            }
        }

        /// <summary>
        /// Returns a format string, not final text: the public constructors pass it to
        /// string.Format, so any braces in a resource must form valid placeholders for the tags
        /// callers supply.
        /// </summary>
        private static string getMessage(ScopeClientErrorCode errorCode) {
            switch (errorCode) {
                // NoError has its own text, so an exception built with it still gets a message.
                case ScopeClientErrorCode.NoError:
                    return Properties.Resources.Exception_ErrorCode_NoError;

                case ScopeClientErrorCode.ScopeServerNotFound:
                    return Properties.Resources.Exception_ErrorCode_ScopeServerNotFound;

                case ScopeClientErrorCode.ClientStateInvalid:
                    return Properties.Resources.Exception_ErrorCode_ClientStateInvalid;

                case ScopeClientErrorCode.ClientInvalidParameter:
                    return Properties.Resources.Exception_ErrorCode_ClientInvalidParameter;

                case ScopeClientErrorCode.ServerStateInvalid:
                    return Properties.Resources.Exception_ErrorCode_ServerStateInvalid;

                case ScopeClientErrorCode.ServerWrongResponse:
                    return Properties.Resources.Exception_ErrorCode_ServerWrongResponse;

                case ScopeClientErrorCode.ChannelInvalidOperation:
                    return Properties.Resources.Exception_ErrorCode_ChannelInvalidOperation;

                case ScopeClientErrorCode.ServerTimeDiverge:
                    return Properties.Resources.Exception_ErrorCode_ServerTimeDiverge;

                case ScopeClientErrorCode.TimeOutOnServerStatus:
                    return Properties.Resources.Exception_ErrorCode_TimeOutOnServerStatus;

                case ScopeClientErrorCode.UnkownNotification:
                    return Properties.Resources.Exception_ErrorCode_UnkownNotification;

                case ScopeClientErrorCode.ChannelNotConnected:
                    return Properties.Resources.Exception_ErrorCode_ChannelNotConnected;

                // Some codes map to resources whose names differ from the code, as here and for
                // example SaveDataError, ServerResponseError, OpcErrorOnConnect and
                // InvalidParameterValue; renaming either side must keep these pairs matched.
                case ScopeClientErrorCode.ChannelNotFound:
                    return Properties.Resources.Exception_ErrorCode_ChannelHandleNotFound;

                case ScopeClientErrorCode.ChannelInvalidParameter:
                    return Properties.Resources.Exception_ErrorCode_ChannelInvalidParameter;

                case ScopeClientErrorCode.ChannelInvalidDatatype:
                    return Properties.Resources.Exception_ErrorCode_ChannelInvalidDatatype;

                case ScopeClientErrorCode.ArgumentNull:
                    return Properties.Resources.Exception_ErrorCode_ArgumentNull;

                case ScopeClientErrorCode.DisplayWidthToSmall:
                    return Properties.Resources.Exception_ErrorCode_DisplayWidthToSmall;

                case ScopeClientErrorCode.DisplayWidthToBig:
                    return Properties.Resources.Exception_ErrorCode_DisplayWidthToBig;

                case ScopeClientErrorCode.ResolutionToSmall:
                    return Properties.Resources.Exception_ErrorCode_ResolutionToSmall;

                case ScopeClientErrorCode.ResolutionToBig:
                    return Properties.Resources.Exception_ErrorCode_ResolutionToBig;

                case ScopeClientErrorCode.TimeValueOutOffRange:
                    return Properties.Resources.Exception_ErrorCode_TimeValueOutOffRange;

                case ScopeClientErrorCode.SamplesPerFrameOutOfRange:
                    return Properties.Resources.Exception_ErrorCode_SamplesPerFrameOutOfRange;

                case ScopeClientErrorCode.DisconnectOnOperation:
                    return Properties.Resources.Exception_ErrorCode_DisconnectOnOperation;

                case ScopeClientErrorCode.TargetNotConnected:
                    return Properties.Resources.Exception_ErrorCode_TargetNotConnected;

                case ScopeClientErrorCode.GroupDisplayStopt:
                    return Properties.Resources.Exception_ErrorCode_GroupDisplayStopt;

                case ScopeClientErrorCode.TimeoutOnReceive:
                    return Properties.Resources.Exception_ErrorCode_TimeoutOnReceive;

                case ScopeClientErrorCode.ChannelStillConnected:
                    return Properties.Resources.Exception_ErrorCode_ChannelStillConnected;

                case ScopeClientErrorCode.DataTypeNotSupported:
                    return Properties.Resources.Exception_ErrorCode_DataTypeNotSupported;

                case ScopeClientErrorCode.ChannelInvalidSampleTime:
                    return Properties.Resources.Exception_ErrorCode_ChannelInvalidSampleTime;

                case ScopeClientErrorCode.NoElementConnected:
                    return Properties.Resources.Exception_ErrorCode_NoElementConnected;

                case ScopeClientErrorCode.DataPathInvalid:
                    return Properties.Resources.Exception_ErrorCode_DataPathInvalid;

                case ScopeClientErrorCode.DataPathEmpty:
                    return Properties.Resources.Exception_ErrorCode_DataPathEmpty;

                case ScopeClientErrorCode.SendGroupLiveMode:
                    return Properties.Resources.Exception_ErrorCode_SendGroupLiveMode;

                case ScopeClientErrorCode.LocalScopeServerNotFound:
                    return Properties.Resources.Exception_ErrorCode_LocalScopeServerNotFound;

                case ScopeClientErrorCode.ServerWorkfolderNotFound:
                    return Properties.Resources.Exception_ErrorCode_ServerWorkfolderNotFound;

                case ScopeClientErrorCode.ServerWorkfolderToSmall:
                    return Properties.Resources.Exception_ErrorCode_ServerWorkfolderToSmall;

                case ScopeClientErrorCode.ServerOutOffMemory:
                    return Properties.Resources.Exception_ErrorCode_ServerOutOffMemory;

                case ScopeClientErrorCode.SymbolnameNotFound:
                    return Properties.Resources.Exception_ErrorCode_SymbolnameNotFound;

                case ScopeClientErrorCode.TimeOut:
                    return Properties.Resources.Exception_ErrorCode_TimeOut;

                case ScopeClientErrorCode.SystemStateInvalid:
                    return Properties.Resources.Exception_ErrorCode_SystemStateInvalid;

                case ScopeClientErrorCode.ConnectServerFailed:
                    return Properties.Resources.Exception_ErrorCode_ConnectServerFailed;

                case ScopeClientErrorCode.AddChannelFailed:
                    return Properties.Resources.Exception_ErrorCode_AddChannelFailed;

                case ScopeClientErrorCode.SetRecordModeFailed:
                    return Properties.Resources.Exception_ErrorCode_SetRecordModeFailed;

                case ScopeClientErrorCode.StartRecordFailed:
                    return Properties.Resources.Exception_ErrorCode_StartRecordFailed;

                case ScopeClientErrorCode.StopRecordFailed:
                    return Properties.Resources.Exception_ErrorCode_StopRecordFailed;

                case ScopeClientErrorCode.SaveDataError:
                    return Properties.Resources.Exception_ErrorCode_SaveDataFailed;

                case ScopeClientErrorCode.ServerResponseError:
                    return Properties.Resources.Exception_ErrorCode_ServerResponse;

                case ScopeClientErrorCode.ChannelNotReachable:
                    return Properties.Resources.Exception_ErrorCode_ChannelNotReachable;

                case ScopeClientErrorCode.SubRecordMaximumReached:
                    return Properties.Resources.Exception_ErrorCode_SubRecordMaximumReached;

                case ScopeClientErrorCode.ArrayTypeIsNotSupported:
                    return Properties.Resources.Exception_ErrorCode_ArrayTypeIsNotSupported;

                case ScopeClientErrorCode.OrderedDataError:
                    return Properties.Resources.Exception_ErrorCode_OrderedDataError;

                case ScopeClientErrorCode.ServerInvalidProductLevel:
                    return Properties.Resources.Exception_ErrorCode_ServerInvalidProductLevel;

                case ScopeClientErrorCode.ChannelInvalidNotificationSize:
                    return Properties.Resources.Exception_ErrorCode_ChannelInvalidNotificationSize;

                case ScopeClientErrorCode.ServerRecorderError:
                    return Properties.Resources.Exception_ErrorCode_ServerRecorderError;

                case ScopeClientErrorCode.OpcServerNotTrusted:
                    return Properties.Resources.Exception_ErrorCode_OpcServerNotTrusted;

                case ScopeClientErrorCode.OpcErrorOnConnect:
                    return Properties.Resources.Exception_ErrorCode_ErrorConnectToOpcServer;

                case ScopeClientErrorCode.OpcBadChannel:
                    return Properties.Resources.Exception_ErrorCode_ErrorOpcBadChannel;

                case ScopeClientErrorCode.OpcWrongCredentials:
                    return Properties.Resources.Exception_ErrorCode_ErrorOpcWrongCredentials;

                case ScopeClientErrorCode.ChannelTimeDiverge:
                    return Properties.Resources.Exception_ErrorCode_ChannelTimeDiverge;

                case ScopeClientErrorCode.MqttTopicNotFound:
                    return Properties.Resources.Exception_ErrorCode_MqttTopicNotFound;

                case ScopeClientErrorCode.MqttRecordNotFound:
                    return Properties.Resources.Exception_ErrorCode_MqttRecordNotFound;

                case ScopeClientErrorCode.MqttStreamNotFound:
                    return Properties.Resources.Exception_ErrorCode_MqttStreamNotFound;

                case ScopeClientErrorCode.MqttHostNotFound:
                    return Properties.Resources.Exception_ErrorCode_MqttHostNotFound;

                case ScopeClientErrorCode.MqttInvaldiPass:
                    return Properties.Resources.Exception_ErrorCode_MqttInvalidPass;

                case ScopeClientErrorCode.MqttNotAuthorized:
                    return Properties.Resources.Exception_ErrorCode_MqttNotAuthorized;

                case ScopeClientErrorCode.MqttNotConnected:
                    return Properties.Resources.Exception_ErrorCode_MqttNotConnected;
                case ScopeClientErrorCode.InvalidParameterValue:
                    return Properties.Resources.Exception_ErrorCode_InvalidAnalyticsParameter;
                case ScopeClientErrorCode.ImageToLarge:
                    return Properties.Resources.Exception_ErrorCode_ImageToLarge;
                case ScopeClientErrorCode.ImageMissing:
                    // These last resource names use different casing (Exception_errorCode_,
                    // Exception_errorcode_); C# property names are case-sensitive, so they must be
                    // written exactly as the resource class defines them.
                    return Properties.Resources.Exception_errorCode_ImageMissing;
                case ScopeClientErrorCode.AnalyticsRecordFailed:
                    return Properties.Resources.Exception_errorcode_AnalyticsRecordFailed;
            }
            // Reached for any code without a case above, including integers cast to the enum
            // outside its defined values; a code newly added to ScopeClientErrorCode gets this
            // generic text until a case is added here.
            return Properties.Resources.Exception_ErrorCode_UnknownError;
        }
    }
}
