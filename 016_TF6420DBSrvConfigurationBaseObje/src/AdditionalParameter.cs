/*
 * A name/value pair of strings that Table keeps in AdditionalSettings and writes out as Parameter
 * attributes.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public struct AdditionalParameter
    {
        public string ParameterName;
        public string ParameterValue;

        public AdditionalParameter(string name, string value)
        {
            ParameterName = name;
            ParameterValue = value;
        }
    }
}
