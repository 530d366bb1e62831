/*
 * Indexes hierarchy nodes in two dictionaries, one by item ID and one by document moniker, seeded
 * from an EventSinkCollection given at construction. Add and Remove keep both dictionaries in
 * step, and OnChangeID rekeys the ID index when a node's ID changes. The TryGet and Contains
 * members read these indexes. The virtual On methods do the dictionary work behind the public
 * calls.
 */
namespace Privalix.TwinCAT.XAE.Vsx {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Project;

	public class HierarchyNodeCache {
		private EventSinkCollection _itemMapExternal;
		private Dictionary<string, HierarchyNode> _mkDocumentDict = new Dictionary<string, HierarchyNode>();
		private Dictionary<uint, HierarchyNode> _idDict = new Dictionary<uint, HierarchyNode>();

		public HierarchyNodeCache(EventSinkCollection itemIdMap) {
			_itemMapExternal = itemIdMap;
      // Each item in the supplied collection is cast to HierarchyNode, so the collection must hold
      // only such nodes; each is also indexed by moniker.
      foreach(HierarchyNode node in _itemMapExternal) {
        this.Add(node, true);
      }
		}

		public EventSinkCollection ItemIdMap {
			get {
				return _itemMapExternal;
			}
		}

		public void Add(HierarchyNode node, bool addMkDocument = true) {
			if(node == null)
				throw new ArgumentNullException("node");
			if(node.IsDisposed == true)
				throw new ObjectDisposedException(node.GetType().ToString());

			var id = node.ID;

			// Exceptions from the virtual hook, such as a duplicate moniker, are traced and then
			// rethrown unchanged.
			try {
				this.OnAdd(node, addMkDocument);
			}
			catch(Exception ex) {
				global::TwinCAT.XAE.VsxLibModule.Trace.TraceError(ex);
				throw;
			}
		}

		protected virtual void OnAdd(HierarchyNode node, bool addMkDocument) {
			var mkDocument = node.GetMkDocument();
			var id = node.ID;
			var vNodeName = node.VirtualNodeName;

			HierarchyNode mapNode = null;
			// A node whose ID is already cached is skipped, so repeated Adds do nothing. The
			// moniker is added first, so if it duplicates another node's moniker the exception
			// leaves both indexes unchanged.
			if(_idDict.TryGetValue(node.ID, out mapNode) == false) {
				if(addMkDocument == true && string.IsNullOrEmpty(mkDocument) == false) {
					_mkDocumentDict.Add(mkDocument, node);
				}
				_idDict.Add(node.ID, node);
			}
		}

		public bool Remove(HierarchyNode node) {
			if(node == null)
				throw new ArgumentNullException("node");
			if(node.IsDisposed == true)
				throw new ObjectDisposedException(node.GetType().ToString());

			return this.Remove(node.ID);
		}

		public bool Remove(UInt32 id) {
			return this.OnRemove(id);
		}

		protected virtual bool OnRemove(uint id) {
			var removed = false;
			HierarchyNode node = null;

			if(_idDict.TryGetValue(id, out node) == true) {
				// The moniker index is searched by value. When no entry matches, FirstOrDefault
				// yields a default pair with a null key, which the next check skips.
				var ele = _mkDocumentDict.FirstOrDefault(element => element.Value.ID == id);
				if(string.IsNullOrEmpty(ele.Key) == false) {
					_mkDocumentDict.Remove(ele.Key);
				}
				removed = _idDict.Remove(id);
			}

			return removed;
		}


		public void OnChangeID(HierarchyNode node) {
			if(node == null) {
				throw new ArgumentNullException("node");
			}

			// The node is found by reference, because its ID may already differ from the key it
			// was stored under.
			var element = _idDict.FirstOrDefault(element1 => ReferenceEquals(element1.Value, node));

			if(element.Value != null) {
				var key = element.Key;
				if(node.ID != element.Key) {
					_idDict.Remove(element.Key);
					_idDict.Add(node.ID, node);
				}
			}
			else {
				var mkDocument = node.GetMkDocument();
				var traceString = string.Format("Node '{0}' not found in cache. Cannot change ID!", mkDocument);
				global::TwinCAT.XAE.VsxLibModule.Trace.TraceWarning(traceString);
			}
			var newId = node.ID;
		}

		public void Clear() {
			this.OnClear();
		}

		protected virtual void OnClear() {
			_idDict.Clear();
			_mkDocumentDict.Clear();
		}

		public bool TryGetFromMoniker(string moniker, out HierarchyNode node) {
			return _mkDocumentDict.TryGetValue(moniker, out node);
		}

		public bool TryGetFromID(UInt32 id, out HierarchyNode node) {
			return _idDict.TryGetValue(id, out node);
		}

		public bool TryGetNode(string monikerOrVirtualName, out HierarchyNode node) {
			return TryGetFromMoniker(monikerOrVirtualName, out node);
		}

		public bool Contains(HierarchyNode node) {
			HierarchyNode found = null;
			return this.TryGetFromID(node.ID, out found);
		}

		public bool Contains(UInt32 nodeID) {
			HierarchyNode found = null;
			return this.TryGetFromID(nodeID, out found);
		}

		public bool ContainsMoniker(string moniker) {
			HierarchyNode found = null;
			return this.TryGetFromMoniker(moniker, out found);
		}


	}
}
