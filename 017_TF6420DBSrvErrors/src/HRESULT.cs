namespace TF6420DBSrv.Errors
{
    /// <summary>
    /// Result code of the database server: bit 31 is the error flag, bits 16-26 the facility and
    /// bits 0-15 the code.
    /// </summary>
    public struct HRESULT
    {
        public enum E_Facility
        {
            eUNDEF = 0,
            eTcDBSrv_Internal = 1,
            eTcDBSrv_DB = 2,
            eTcDBSrv_ADSDev = 3,
            eTcDbSrv_NoSqlDB = 4,
            DBSRV = 0x7E
        }

        public static readonly HRESULT S_OK = new HRESULT(0);

        private readonly int _value;

        public HRESULT(int value)
        {
            _value = value;
        }

        public HRESULT(E_Facility facility, bool isError, int code)
        {
            _value = (isError ? unchecked((int)0x80000000) : 0) | (((int)facility & 0x7FF) << 16) | (code & 0xFFFF);
        }

        public int Value => _value;

        public bool IsError => _value < 0;

        public E_Facility Facility => (E_Facility)((_value >> 16) & 0x7FF);

        public int Code => _value & 0xFFFF;

        public override string ToString() => "0x" + _value.ToString("X8");
    }
}
