/*
 * Combines two conditions into one whose Value is true when either is true, read again from the
 * inputs each time.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    public class OrFunction: DoubleInputFunction
    {
        public OrFunction(ICondition Input1, ICondition Input2): base(Input1, Input2)
        {
        }
        public override bool Value
        {
            get
            {
                // || skips reading Input2.Value when Input1.Value is true.
                if(Input1.Value||Input2.Value)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
