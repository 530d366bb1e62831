using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels.DataViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public interface DaldaRellerFilter
    {
        /// <summary>
        /// Defaults to online values when no WhichValue is passed.
        /// </summary>
        Task<List<FilterConfigViewModel>> GetFilterConfigVMs(WhichValue wv = WhichValue.Online);
        FilterConfigViewModel GetSelectedFilterConfigVM();
    }
}
