using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// A parameter list page: either the drive's own parameter list (self supply) or a list handed in by
    /// another page, e.g. the parameters a drive command activates (external supply).
    /// </summary>
    public class ParameterlistViewModel : ParalistBaseViewModel<ParaViewModel>
    {
        public enum ParameterSourceMode
        {
            SelfSupply,
            ExternalSupply,
        }

        private List<Tuple<ParaData, int?>> externalList = new List<Tuple<ParaData, int?>>();

        public ParameterlistViewModel() : this(null, ParameterSourceMode.SelfSupply) { }

        public ParameterlistViewModel(DMBaseViewModel parentVM, ParameterSourceMode sourceMode)
            : base(parentVM, "Parameter list")
        {
            SourceMode = sourceMode;
        }

        public ParameterSourceMode SourceMode { get; }

        /// <summary>The channel the drive tree addresses, null for the device.</summary>
        private int? ChannelId => (DrvTree as DMInverterChannelType)?.ChnId;

        /// <summary>Shows the given parameters (external supply), each with the channel it belongs to.</summary>
        public async Task SetParameterlist(List<Tuple<ParaData, int?>> list)
        {
            externalList = list ?? new List<Tuple<ParaData, int?>>();
            await RefreshView();
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView())
                return false;
            List<Tuple<ParaData, int?>> source = SourceMode == ParameterSourceMode.ExternalSupply
                ? externalList
                : (TcLogic?.GetOfflineParameterlist() ?? new List<ParaData>()).Select(p => new Tuple<ParaData, int?>(p, ChannelId)).ToList();
            if (eRequestMode != TcDMRefreshMode.Normal && TcLogic != null)
            {
                foreach (var item in source)
                    await TcLogic.UploadParameter(item.Item1, item.Item2);
            }
            ParaViewModelItems.Clear();
            foreach (var item in source.Where(i => i.Item1 != null))
                ParaViewModelItems.Add(new ParaViewModel(item.Item1, item.Item2));
            return true;
        }

        /// <summary>Writes the listed parameters to the drive; false when one is refused.</summary>
        public override async Task<bool> Download()
        {
            if (TcLogic == null)
                return false;
            bool ok = true;
            foreach (ParaViewModel vm in ParaViewModelItems)
            {
                VerifyResult result = await TcLogic.DownloadParameter(vm.ParaData, vm.ChannelId);
                ok &= result == null || result.IsValid;
            }
            return ok;
        }

        protected override void SelectedTreeNodesChanged()
        {
            SelectedObj = (selTreeNodes?.OfType<Helper.TreeNode>().FirstOrDefault())?.Tag;
        }

        protected override void sort(string header, ListSortDirection direction)
        {
            switch (header)
            {
                case "Index":
                    sort(ParaViewModelItems, vm => vm.Index, direction);
                    break;
                case "Name":
                    sort(ParaViewModelItems, vm => vm.Name, direction);
                    break;
            }
        }
    }
}
