// Stand-in (Privalix.TwinCAT.RuntimeAdapterLib): the view model extension that an object gets when its class
// has a <ViewModel BaseParameter="..."> element: parameter values set and checked by symbol name (null: the
// base parameter) and the callbacks the class names (<Callback Id="..." Action="Reset" Parameter="...">Name</Callback>).
// The one action is Reset: of the object, its process image is cleared; of a parameter, its online value
// takes the default.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Privalix.TwinCAT.TypeSystem;

namespace Privalix.TwinCAT.RuntimeAdapterLib
{
    public interface ITcComObjectAdapterViewModel
    {
        void GetParamCallbacks(string symbolName, ref string[] callbackIds, ref string[] names, ref string[] images);
        bool ValidateParamValue(string symbolName, object value);
        void SetParamValue(string symbolName, object value);
        void ParamCallback(object pid, string callbackId);
    }

    public class TcComObjectViewModel : ITcComObjectAdapterViewModel
    {
        private readonly TcComObjectAdapter obj;
        private readonly XElement viewModel;

        public TcComObjectViewModel(TcComObjectAdapter obj)
        {
            this.obj = obj;
            viewModel = obj.Class.Description.Element("ViewModel");
        }

        private TcParameter Parameter(string symbolName)
        {
            var p = symbolName == null
                ? obj.Symbols.LookupItemByName((string)viewModel.Attribute("BaseParameter")) as TcParameter
                : obj.Symbols.OfType<TcParameter>().FirstOrDefault(x => x.Name == symbolName);
            if (p == null)
                throw new ArgumentException("No parameter " + (symbolName ?? "(base)") + " in " + obj.Name + ".");
            return p;
        }

        public void GetParamCallbacks(string symbolName, ref string[] callbackIds, ref string[] names, ref string[] images)
        {
            string shortName = symbolName == null ? null : Parameter(symbolName).ShortName;
            var cbs = viewModel.Elements("Callback").Where(c => (string)c.Attribute("Parameter") == shortName).ToArray();
            if (cbs.Length == 0)
                return;
            callbackIds = cbs.Select(c => (string)c.Attribute("Id")).ToArray();
            names = cbs.Select(c => c.Value).ToArray();
            images = cbs.Select(c => (string)c.Attribute("Image")).ToArray();
        }

        public bool ValidateParamValue(string symbolName, object value)
        {
            try
            {
                Parameter(symbolName).DataType.Encode(Convert.ToString(value, CultureInfo.InvariantCulture));
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        public void SetParamValue(string symbolName, object value)
        {
            Parameter(symbolName).GetValue().SetValueString(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public void ParamCallback(object pid, string callbackId)
        {
            var cb = viewModel.Elements("Callback").FirstOrDefault(c => (string)c.Attribute("Id") == callbackId);
            if (cb == null || (string)cb.Attribute("Action") != "Reset")
                throw new ArgumentException("No callback " + callbackId + " in " + obj.Name + ".");
            if (pid == null)
            {
                obj.ResetImage();
                return;
            }
            var p = (TcParameter)obj.Symbols.LookupItemByPid(Convert.ToUInt32(pid));
            p.GetValue().Data = p.GetValue(tcVALUEINST.TCVALUEINST_DEFAULT).Data;
        }
    }
}
