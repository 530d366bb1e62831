using TF6420DBSrv.Errors;
using Xunit;

namespace Tests.DBSrvErrors
{
    public class TcDBSrvExceptionTests
    {
        [Fact]
        public void InternalCodeGivesInternalErrorWithItsText()
        {
            // Internal facility with code 3 gives InternalError and the text registered for that
            // code.
            int hr = new HRESULT(HRESULT.E_Facility.eTcDBSrv_Internal, true, 3).Value;
            var ex = new TcDBSrvException(hr);
            Assert.Equal(TcDBSrvException.E_ErrorType.InternalError, ex.ErrorType);
            Assert.Equal(3, ex.BaseError.ErrCode);
            Assert.Equal("Unknown database id.", ex.Message);
        }

        [Fact]
        public void DatabaseAndUnknownFacilities()
        {
            // Database-facility codes are kept as numbers in the message text.
            var db = new TcDBSrvException(new HRESULT(HRESULT.E_Facility.eTcDBSrv_DB, true, 1205));
            Assert.Equal(TcDBSrvException.E_ErrorType.DataBaseError, db.ErrorType);
            Assert.Contains("1205", db.Message);
            // An unmapped facility gives ErrorType noError and a generic message rather than an
            // exception.
            var unknown = new TcDBSrvException(new HRESULT(HRESULT.E_Facility.DBSRV, true, 0x03E8));
            Assert.Equal(TcDBSrvException.E_ErrorType.noError, unknown.ErrorType);
            Assert.Equal("Unknown internal error.", unknown.Message);
        }
    }
}
