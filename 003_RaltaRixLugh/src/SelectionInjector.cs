/*
 * Re-exposes the items binding with one extra boolean field, named by valueKey, injected into each
 * item and backed by the selection binding. Every data point it creates carries a VirtualPoint as
 * its pointer and this component as its explorer, so explorer calls come back here. The pointer's
 * stage decides whether to answer for the collection, an item or the injected field; anything else
 * passes through to the wrapped source point. The selection is either a list of the chosen items'
 * indices or keys, or a single literal index or key.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using Rewired;

namespace RaltaRix.Lugh {
	public class SelectionInjector : MonoBehaviour, IDataSource, IDataExplorer {
		//
		// DEFS

		public DataBinding items;
		public DataBinding selection;

		public string valueKey = "selected";

		public DataPoint root => new DataPoint(
			new VirtualPoint(this.items.point, Stage.ROOT, -1, null),
			this, this.items, null
		);

		/// <summary>
		/// Pointer for points this component hands out. source is the wrapped real point, and idx
		/// or key records how the item was addressed, with -1 and null marking the unused one.
		/// </summary>
		private struct VirtualPoint {
			public int    idx;
			public string key;
			public DataPoint source;
			public Stage  stage;

			public VirtualPoint(DataPoint source, Stage stage, VirtualPoint point) {
				this.source = source;
				this.stage  = stage;
				idx = point.idx;
				key = point.key;
			}

			public VirtualPoint(DataPoint source, Stage stage, int idx = -1, string key = null) {
				this.source = source;
				this.stage  = stage;
				this.idx    = idx;
				this.key    = key;
			}
		}

		private enum Stage {
			ROOT,
			ITEM,
			VALUE,
		}

		//
		// METHODS

		public int Count(object pointer) {
			var tuple = (VirtualPoint) pointer;
			if (tuple.stage != Stage.VALUE) { return tuple.source.Count(); }
			return 0;
		}

		public DataPoint Key(object pointer, string key, DataPoint parent) {
			var tuple = (VirtualPoint) pointer;
			// At the root, a valid child becomes an ITEM point that remembers its key, with idx
			// left at -1.
			if ((tuple.stage == Stage.ROOT) && this.items[key].isValid) {
				return new DataPoint(
					new VirtualPoint(tuple.source[key], Stage.ITEM, key: key),
					this, parent, key
				);
			}
			// At an item, the valueKey name yields the virtual field, whose source stays the item
			// point.
			if ((tuple.stage == Stage.ITEM) && (key == this.valueKey)) {
				return new DataPoint(
					new VirtualPoint(tuple.source, Stage.VALUE, tuple),
					this, parent, key
				);
			}
			// Any other key returns the underlying point directly, so nothing below it passes
			// through this component.
			return tuple.source[key];
		}

		public DataPoint Idx(object pointer, int idx, DataPoint parent) {
			var tuple = (VirtualPoint) pointer;
			if ((tuple.stage == Stage.ROOT) && this.items[idx].isValid) {
				return new DataPoint(
					new VirtualPoint(tuple.source[idx], Stage.ITEM, idx: idx),
					this, parent, $"{idx}"
				);
			}
			// Only root lookups are wrapped: an item's idx is also formatted as its key string,
			// and the injected field cannot be reached by index.
			return tuple.source[idx];
		}

		public object Get(object pointer) {
			var tuple = (VirtualPoint) pointer;
			if (tuple.stage == Stage.VALUE) { return this.IsSelected(tuple); }
			return tuple.source.Get();
		}

		public bool Set(object pointer, DataPoint point) => this.Set<bool>(pointer, point.Get<bool>());

		public T Get<T>(object pointer) {
			var tuple = (VirtualPoint) pointer;
			if (tuple.stage == Stage.VALUE) { return (T) (object) this.IsSelected(tuple); }
			return tuple.source.Get<T>();
		}

		public bool Set<T>(object pointer, T value) {
			var tuple = (VirtualPoint) pointer;
			// The value is unboxed as bool, so writing any other type to the virtual field throws;
			// likewise Get<T> there needs T to be bool or object.
			if (tuple.stage == Stage.VALUE) { return this.SetSelected(tuple, (bool) (object) value); }
			return tuple.source.Set<T>(value);
		}

		public DataType DataType(object pointer) {
			var tuple = (VirtualPoint) pointer;
			if (tuple.stage == Stage.VALUE) { return RaltaRix.Lugh.DataType.LITERAL; }
			return tuple.source.dataType;
		}

		public IEnumerable<string> Keys(object pointer) {
			var tuple = (VirtualPoint) pointer;
			if (tuple.stage != Stage.ITEM) { return tuple.source.Keys(); }
			// Listing an item's keys appends valueKey: keys name and icon become name, icon and
			// selected with the default.
			return tuple.source.Keys().Append(this.valueKey);
		}

		public IEnumerable<int> Indices(object pointer) {
			var tuple = (VirtualPoint) pointer;
			return tuple.source.Indices();
		}

		public IList<T> AsList<T>(object pointer) {
			var tuple = (VirtualPoint) pointer;
			return tuple.source.AsList<T>();
		}

		public IDictionary<string, T> AsDict<T>(object pointer) {
			var tuple = (VirtualPoint) pointer;
			return tuple.source.AsDict<T>();
		}

		public EndPoint AsEndPoint(DataPoint source, object pointer) {
			var tuple = (VirtualPoint) pointer;
			if (tuple.stage != Stage.VALUE) { return (EndPoint) tuple.source; }
			// Only the virtual field becomes a new readable and writable end point, given the
			// selection binding as its proxy; other stages convert their source point.
			return new(pointer, source, readable: true, writable: true, proxy: this.selection);
		}

		/// <summary>
		/// Checks run in this order: index against list, key against list, index against literal,
		/// then key against literal. With selection [0, 2], item 2 is selected, and with literal 3,
		/// item 1 is not.
		/// </summary>
		private bool IsSelected(VirtualPoint vp) {
			if ((vp.idx != -1)) { if (this.selection.point.isArray)      { return this.selection.point.AsList<int>().Contains(vp.idx); } }
			if ((vp.key != null)) { if (this.selection.point.isArray)      { return this.selection.point.AsList<string>().Contains(vp.key); } }
			if ((vp.idx != -1)) { if (this.selection.point.isLiteral)    { return this.selection.point.Get<int>() == vp.idx; } }
			if ((vp.key != null)) { if (this.selection.point.isLiteral)    { return this.selection.point.Get<string>() == vp.key; } }
			// Reached when the item addressing and the selection shape do not pair up, for example
			// an indexed item against a dictionary.
			throw new ArgumentException("Incompatible items and selection");
		}

		private bool SetSelected(VirtualPoint vp, bool value) {
			if ((vp.idx != -1)) { if (this.selection.point.isArray)      { return this.selection.point.AsList<int>().Set(vp.idx, value); } }
			if ((vp.key != null)) { if (this.selection.point.isArray)      { return this.selection.point.AsList<string>().Set(vp.key, value); } }
			// A literal selection is written only when it would change. Selecting stores the
			// index, and deselecting the current item stores -1. Deselecting any other item
			// returns false without writing.
			if ((vp.idx != -1)) { if (this.selection.point.isLiteral)    { if ((value && (this.selection.point.Get<int>() != vp.idx)) || (!value && (this.selection.point.Get<int>() == vp.idx))) { return this.selection.point.Set(value ? vp.idx : -1); } } }
			if ((vp.key != null)) { if (this.selection.point.isLiteral)    { if ((value && (this.selection.point.Get<string>() != vp.key)) || (!value && (this.selection.point.Get<string>() == vp.key))) { return this.selection.point.Set(value ? vp.key : null); } } }
			// Unlike IsSelected, a mismatched selection shape here returns false instead of
			// throwing.
			return false;
		}
	}
}
