/*
 * Partial class part whose only shown member is an empty constructor.
 */
namespace TF6420DBSrv.Errors
{
    public partial class OracleErros
    {

        public OracleErros()
            : base()
        {
        }




    }
}
