using System;
using System.Collections.ObjectModel;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// The data of an extension: the symbols of the current target, the user's selection and the
    /// target's description.
    /// </summary>
    public interface ITargetBrowserExtensionModel
    {
        ReadOnlyCollection<ISymbol> Symbols { get; }

        ReadOnlyCollection<ISymbol> SelectedSymbols { get; set; }

        string TargetInfo { get; }

        event EventHandler<ValueEventArgs<ReadOnlyCollection<ISymbol>>> SymbolsChanged;

        event EventHandler<ValueEventArgs<string>> TargetInfoChanged;

        /// <summary>
        /// Starts showing the value of the symbol; values are passed to the callback when given.
        /// </summary>
        void OnStartValuePreview(IValueSymbol symbol, EventHandler<ValueEventArgs<object>> valueCallback);

        void OnStopValuePreview();
    }

    /// <summary>
    /// The model of an extension with historical data: its records and the user's selection.
    /// </summary>
    public interface ITargetBrowserExtensionModelHist : ITargetBrowserExtensionModel
    {
        ReadOnlyCollection<Record> Records { get; }

        ReadOnlyCollection<Record> SelectedRecords { get; set; }

        event EventHandler<ValueEventArgs<ReadOnlyCollection<Record>>> RecordsChanged;
    }
}
