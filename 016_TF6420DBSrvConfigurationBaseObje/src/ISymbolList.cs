/*
 * Ordered, named list of ISymbol entries with a read-only SymbolSize, predicate search and copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects {
    public interface ISymbolList : IList<ISymbol>, I_DBSrvObject, INotifyPropertyChanged {

        uint SymbolSize { get; }

        string Name { get; set; }

        ISymbol Find( Func<ISymbol, bool> predicate );

        void Copy( ISymbolList symList );
    }

}
