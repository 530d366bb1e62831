/*
 * Combines two conditions into one whose Value is true when exactly one input is true.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    public class XORFunction: DoubleInputFunction
    {
        public XORFunction(ICondition Input1, ICondition Input2): base(Input1, Input2)
        {
        }
        public override bool Value
        {
            get
            {
                // Unlike && and ||, ^ always reads both inputs.
                return (Input1.Value ^ Input2.Value);
            }
        }
    }
}
