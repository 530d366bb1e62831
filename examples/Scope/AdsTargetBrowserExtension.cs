using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using TwinCAT.Ads;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// The ADS extension that a target browser installation brings (none is part of the sources):
    /// the symbols of the PLC at PlcFile.NetId:Port, read through the ADS symbol loader and shown
    /// through the ADS adaptors of the target browser utilities. Its tab, a WPF view, is left out.
    /// </summary>
    public class AdsTargetBrowserExtension : ITargetBrowserExtension, ITargetBrowserExtensionModel
    {
        private readonly TcAdsClient _client = new TcAdsClient();
        private ReadOnlyCollection<ISymbol> _symbols = new List<ISymbol>().AsReadOnly();

        public string Name => "ADS";

        public ITargetBrowserExtensionModel Model => this;

        public ReadOnlyCollection<ExtensionTabControl> TabControls => new List<ExtensionTabControl>().AsReadOnly();

        public ReadOnlyCollection<ISymbol> Symbols => _symbols;

        public ReadOnlyCollection<ISymbol> SelectedSymbols { get; set; } = new List<ISymbol>().AsReadOnly();

        public string TargetInfo => "<AmsAddress><AmsNetId>" + PlcFile.NetId + "</AmsNetId><Port>" + PlcFile.Port + "</Port></AmsAddress>";

        public event EventHandler<MessageEventArgs> MessageCallback;
        public event EventHandler<ValueEventArgs<ReadOnlyCollection<ISymbol>>> SymbolsChanged;
        public event EventHandler<ValueEventArgs<string>> TargetInfoChanged;

        /// <summary>Reads the PLC's symbols.</summary>
        public void Init(params object[] args)
        {
            _symbols = PlcFile.ReadSymbols(_client).Select(s => (ISymbol)new AdsSymbolAdaptor(s)).ToList().AsReadOnly();
            MessageCallback?.Invoke(this, new MessageEventArgs(Message.Trace(_symbols.Count + " symbols read from " + PlcFile.NetId)));
            SymbolsChanged?.Invoke(this, new ValueEventArgs<ReadOnlyCollection<ISymbol>>(_symbols));
            TargetInfoChanged?.Invoke(this, new ValueEventArgs<string>(TargetInfo));
        }

        /// <summary>Where the symbol's value lies on the device.</summary>
        public void AddSymbolProperties(XmlWriter writer, ISymbol symbol)
        {
            var adsSymbol = (symbol as AdsSymbolAdaptor)?.Wrapped as TwinCAT.Ads.TypeSystem.Symbol;
            if (adsSymbol == null)
                return;
            writer.WriteElementString("IndexGroup", adsSymbol.IndexGroup.ToString());
            writer.WriteElementString("IndexOffset", adsSymbol.IndexOffset.ToString());
        }

        /// <summary>Values are not previewed by this extension.</summary>
        public void OnStartValuePreview(IValueSymbol symbol, EventHandler<ValueEventArgs<object>> valueCallback)
        {
        }

        public void OnStopValuePreview()
        {
        }

        public void OnCloseControl()
        {
            _client.Dispose();
        }
    }
}
