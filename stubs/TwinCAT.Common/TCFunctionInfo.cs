// Stand-in for the TwinCAT.Common library's TCFunctionInfo: the function information (example
// programs) that a product report hands back from IProductReport.GetFunctionInformation. Nothing
// in the suite reads its members, so it holds none.
namespace TwinCAT.Common
{
    public class TCFunctionInfo
    {
    }
}
