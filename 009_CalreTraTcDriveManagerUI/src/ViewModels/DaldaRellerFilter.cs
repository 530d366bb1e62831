using CalreTra.TcDriveManagerLib;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public interface DaldaRellerFilter
    {
        /// <summary>
        /// Defaults to the actual (online) values when no WhichValue is passed.
        /// </summary>
        Task<List<FilterConfigViewModel>> GetFilterConfigVMs(WhichValue wv = WhichValue.ActValue);
        FilterConfigViewModel GetSelectedFilterConfigVM();
    }
}
