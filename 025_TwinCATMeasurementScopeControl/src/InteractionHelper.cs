/*
 * Reads the list of configurations stored under the "Configurations" format of a drag-and-drop or
 * clipboard data object.
 */
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
    internal static class InteractionHelper
    {
         /// <summary>
         /// Returns an empty list if the format is missing or its data is neither a List of string
         /// nor a List of object. A string list is copied item by item. An object list is returned
         /// as the instance GetData produced.
         /// </summary>
         internal static System.Collections.Generic.List<object> GetConfigurations(IDataObject dataObject)
        {
            var configurations = new System.Collections.Generic.List<object>(); 
            if (dataObject.GetDataPresent(@"Configurations"))
            {
                var data = dataObject.GetData(@"Configurations");
                if (data is System.Collections.Generic.List<string> lstconList)
                {
                    foreach (var con in lstconList)
                    {
                        configurations.Add(con);
                    }
                }
                else if (data is System.Collections.Generic.List<object> lstObjectList)
                {
                    configurations = lstObjectList;
                }                
            }
            return configurations;
        }
    }
}
