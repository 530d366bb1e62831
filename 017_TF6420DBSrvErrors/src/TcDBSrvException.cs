/*
 * Defines an exception that carries an HRESULT, an error category derived from its facility, a
 * base error made of an SQL state and a numeric code, a message and an optional stack trace. The
 * int and HRESULT constructors work out the category, base code and message themselves, with the
 * message coming from ErrorMessage.GetErrorMsg. The other two constructors take every value as
 * given. The Message and StackTrace overrides return the stored values instead of those of
 * Exception.
 */
using System;

namespace TF6420DBSrv.Errors
{
    /// <summary>
    /// Pairs an SQL state text with a numeric error code; the constructors here that build it from
    /// a code pass an empty state.
    /// </summary>
    public struct ErrorStrc
    {
        public string SQLState;
        public int ErrCode;

        public ErrorStrc(string state, int code)
        {
            SQLState = state;
            ErrCode = code;
        }
    }

    public class TcDBSrvException : Exception
    {
        #region inner classes

        public enum E_ErrorType
        {
            noError,
            InternalError,
            DataBaseError,
            ADSError,
            NoSqlDBError
        }

        #endregion

        #region private struct members

        private E_ErrorType _errorType;
        private ErrorStrc _baseError;
        /// <summary>
        /// Starts as S_OK, but every constructor assigns it again.
        /// </summary>
        private HRESULT _errorCode = HRESULT.S_OK;
        private string _message;
        /// <summary>
        /// Left empty by the HRESULT-based constructors so that StackTrace falls back to the
        /// runtime trace.
        /// </summary>
        private string _stackTrace;

        #endregion

        #region constructor/destructor

        public TcDBSrvException(int hrErrCode)
        {
            // Wraps the raw int first, because the facility switch and the base code both read
            // from the HRESULT.
            _errorCode = new HRESULT(hrErrCode);
            
            // resolve error type
            switch (_errorCode.Facility)
            {
                case HRESULT.E_Facility.eTcDbSrv_NoSqlDB:
                    _errorType = E_ErrorType.NoSqlDBError;
                    break;

                case HRESULT.E_Facility.eTcDBSrv_DB:
                    _errorType = E_ErrorType.DataBaseError;
                    break;

                case HRESULT.E_Facility.eTcDBSrv_ADSDev:
                    _errorType = E_ErrorType.ADSError;
                    break;

                case HRESULT.E_Facility.eUNDEF:
                case HRESULT.E_Facility.eTcDBSrv_Internal:
                    _errorType = E_ErrorType.InternalError;
                    break;

                default:
                    _errorType = E_ErrorType.noError;
                    break;
            }

            // The base error holds only the Code part of the HRESULT, with an empty SQL state.
            _baseError = new ErrorStrc("", _errorCode.Code);

            // create the error message
            ErrorMessage err = new ErrorMessage();
            _message = err.GetErrorMsg(_errorCode);

            _stackTrace = string.Empty;
        }

        /// <summary>
        /// Uses the caller's values unchanged; only the int base code is wrapped, with an empty SQL
        /// state.
        /// </summary>
        public TcDBSrvException(E_ErrorType errType, HRESULT hr, int baseErrCode, string msg, string stack)
        {
            _errorType = errType;
            _errorCode = hr;
            _baseError = new ErrorStrc("", baseErrCode);
            _message = msg;
            _stackTrace = stack;
        }

        public TcDBSrvException(HRESULT hr)
        {
            // resolve error type
            switch (hr.Facility)
            {
                case HRESULT.E_Facility.eTcDbSrv_NoSqlDB:
                    _errorType = E_ErrorType.NoSqlDBError;
                    break;

                case HRESULT.E_Facility.eTcDBSrv_DB:
                    _errorType = E_ErrorType.DataBaseError;
                    break;

                case HRESULT.E_Facility.eTcDBSrv_ADSDev:
                    _errorType = E_ErrorType.ADSError;
                    break;

                case HRESULT.E_Facility.eUNDEF:
                case HRESULT.E_Facility.eTcDBSrv_Internal:
                    _errorType = E_ErrorType.InternalError;
                    break;

                default:
                    _errorType = E_ErrorType.noError;
                    break;
            }
    
            _errorCode = hr;
            _baseError = new ErrorStrc("", hr.Code);

            // create the error message
            ErrorMessage err = new ErrorMessage();
            _message = err.GetErrorMsg(hr);

            _stackTrace = string.Empty;
        }

       
        /// <summary>
        /// Keeps the caller's ErrorStrc, so a non-empty SQL state is preserved only through this
        /// constructor.
        /// </summary>
        public TcDBSrvException(E_ErrorType errType, HRESULT hr, ErrorStrc baseError, string msg, string stack)
        {
            _errorType = errType;
            _errorCode = hr;
            _baseError = baseError;
            _message = msg;
            _stackTrace = stack;
        }

        #endregion constructor/destructor

        #region methods

        public E_ErrorType ErrorType
        {
            get
            {
                return this._errorType;
            }
        }

        public HRESULT ErrorCode
        {
            get
            {
                return this._errorCode;
            }
        }

        public ErrorStrc BaseError
        {
            get
            {
                return this._baseError;
            }
        }

        public override string Message
        {
            get
            {
                return this._message;
            }
        }

        public override string StackTrace
        {
            get
            {
                // Null or empty stored trace means none was supplied, so the trace Exception
                // records when thrown is returned.
                if (String.IsNullOrEmpty(_stackTrace))
                {
                    return base.StackTrace;
                }
                else
                {
                    return _stackTrace;
                }
            }
        }

        #endregion

    }
}
