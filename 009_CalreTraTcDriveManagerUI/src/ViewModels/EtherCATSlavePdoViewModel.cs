/*
 * Provides an observable view model with only a parameterless constructor and no fields or
 * behaviour of its own.
 */
using CalreTra.TcBaseData;
using Privalix.TcDriveUICommon.ViewModels;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class EtherCATSlavePdoViewModel : ObservableObject
    {
        public EtherCATSlavePdoViewModel()
        {

        }
    }
}
