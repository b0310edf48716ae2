/*
 * Base for all items, plus the attributes that tag item classes with a numeric type ID and an
 * equipment layer. Every constructed item registers itself in a static table keyed by serial,
 * reads its ID and layer from attributes on its concrete type, and loads its icon. Find looks
 * items up by serial, Delete unregisters an item and detaches it from a Mobile or Container
 * parent, and Reset clears the table. OnAdded and OnRemoved keep Parent in step with the object
 * holding the item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Shared.Scripts.Common;

namespace Item {
	public abstract class Item {
		#region Static
		/// <summary>
		/// Serial-to-item table; a second item built with the same serial replaces the first entry.
		/// </summary>
		private static Dictionary<Serial, Item> m_Array = new Dictionary<Serial, Item>();
		#endregion
		#region Variables
		uint							m_ID;
		Layer							m_Layer;					//layer wear item
		object							m_Parent;					// parent container item
		Texture2D						m_Icon;						// icon items
		bool							m_Deleted;					// item was deleted from memory
		Serial							m_Serial;
		#endregion
		#region Properies
		public Layer Layer { get { return m_Layer; } set { m_Layer = value; } }
		public uint ID { get { return m_ID; } }
		public object Parent { get { return m_Parent; } set { m_Parent = value; } }
		public Texture2D Icon { get { return m_Icon; } }
		public bool Deleted { get { return m_Deleted; } }
		public virtual string IconPath { get { return string.Empty; } }
		public Serial Serial { get { return m_Serial; } }
		public virtual string Property { get { return string.Empty; } }
		#endregion
		public Item(Serial _Serial) {
			m_Array[_Serial] = this;
			// GetType is the concrete subclass, and lookups include inherited attributes; a type
			// without ItemID gets 0 and one without ItemLayer gets Invalid.
			m_ID = ItemID.Get(GetType());
			m_Layer = ItemLayer.Get(GetType());
			m_Serial = _Serial;
			// An empty IconPath skips loading and leaves Icon null.
			if(IconPath != string.Empty) {
				m_Icon = Resources.Load(IconPath, typeof(Texture2D)) as Texture2D;
				if(m_Icon == null) {
					Debug.LogError("For item "+GetType()+" cant find icon file: "+IconPath);
				}
			}
		}
		#region Statics
		/// <summary>
		/// Reset items
		/// </summary>
		public static void Reset() {
			m_Array.Clear();
		}
		public static Item Find(Serial _Serial) {
			Item ret;
			// An unknown serial returns null.
			m_Array.TryGetValue(_Serial, out ret);
			return ret;
		}
		#endregion
		#region Mehods
		/// <summary>
		/// Mark item to release from memory
		/// </summary>
		public void Delete() {
			// Unregistered first, so Find no longer returns the item while the delete hooks and
			// parent removal run.
			m_Array.Remove(m_Serial);
			OnBeforeDelete();
			m_Deleted = true;
			// Only Mobile and Container parents are asked to drop the item.
			if (Parent is Mobile) ((Mobile)Parent).RemoveItem(this);
			else if (Parent is Container) ((Container)Parent).RemoveItem(this);
			OnAfterDelete();
		}
		/// <summary>
		/// On check can equip items
		/// </summary>
		public virtual bool CanEquip(Mobile _mobile) {
			if (Deleted) return false;
			if (m_Layer == Layer.Invalid) return false;
			// One item per layer: equipping fails while the mobile already holds something on this
			// item's layer.
			if (_mobile.FindItemOnLayer(m_Layer) != null) return false;
			return true;
		}
		public virtual bool OnAdded(object _parent) {
			if (Deleted) return false;
			// A deleted item refuses to be added and its parent is left as it was.
			m_Parent = _parent;
			return true;
		}
		public virtual bool OnRemoved(object _parent) {
			// Unlike OnAdded, removal does not check Deleted and always returns true here.
			m_Parent = null;
			return true;
		}
		/// <summary>
		/// Use item
		/// </summary>
		public virtual bool OnUse(Mobile _mobile) {
			if (Deleted) return false;
			return true;
		}
		protected virtual void OnBeforeDelete() {}
		protected virtual void OnAfterDelete() { }
		#endregion
	}
}

[AttributeUsage(AttributeTargets.Class)]
public class ItemID : System.Attribute {
    private UInt32 m_ItemID;

    public ItemID(UInt32 itemID) {
        m_ItemID = itemID;
    }
	public UInt32 ID { get { return m_ItemID; } }

	public static UInt32 Get(Type type) {
		if(type.IsDefined(typeof(ItemID), true)) {
			object[] attribs = type.GetCustomAttributes(typeof(ItemID), true);
			// When several matching attributes are found, only the first is used.
			if (attribs != null && attribs.Length > 0) return ((ItemID)attribs[0]).ID;
		}
		return 0;
	}
    public override int GetHashCode() {
        // Hash and equality depend only on the numeric ID.
        return (int)m_ItemID;
    }

    public override bool Equals(object obj) {
        if (!(obj is ItemID))
            return false;
        return (((ItemID)obj).m_ItemID == m_ItemID);
    }
}
[AttributeUsage(AttributeTargets.Class)]
public class ItemLayer : System.Attribute {
    private Item.Layer m_layer;

    public ItemLayer(Item.Layer itemLayer) {
        m_layer = itemLayer;
    }
	public Item.Layer Layer { get { return m_layer; } }

	public static Item.Layer Get(Type type) {
		if (type.IsDefined(typeof(ItemLayer), true)) {
			object[] attribs = type.GetCustomAttributes(typeof(ItemLayer), true);
			if (attribs != null && attribs.Length > 0) return ((ItemLayer)attribs[0]).Layer;
		}
		return Item.Layer.Invalid;
	}
}
