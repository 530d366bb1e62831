/*
 * Base view model for a named group of technical data rows. The constructor sets invariant culture
 * and an empty row collection. Each derived class implements FillTechnicalData and sets Name and
 * Info through the protected setters; the constructor does not call FillTechnicalData itself.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
using System.Collections.ObjectModel;
using System.Globalization;

    public abstract class TechnicalDataViewModel :  Privalix.TcDriveUICommon.ViewModels.ObservableObject
    {
        protected CultureInfo currentCulture;
        // derivation implementation
        protected abstract void FillTechnicalData();

        public TechnicalDataViewModel()
        {
            currentCulture = CultureInfo.InvariantCulture;
            // init of data store which is filled in derivation
            this.TechnicalDatas = new ObservableCollection<BaseTechnicalDataItemViewModel>();
        }

        public virtual string Name { get; protected set; }

        public virtual string Info { get; protected set; }

        public ObservableCollection<BaseTechnicalDataItemViewModel> TechnicalDatas { get; protected set; }
    }
}
