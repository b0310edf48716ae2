/*
 * Maps numeric item IDs to item classes and creates item instances from an ID and a serial. The
 * static constructor scans every loaded assembly once for classes carrying ItemID, before the
 * registry is first used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using Shared.Scripts.Common;

namespace Item {
	public class ItemRegistry {
        #region Statics
        private static Dictionary<UInt32, Type> m_Items;
        static ItemRegistry() {
            m_Items = new Dictionary<UInt32, Type>();
            RegisterAllItems();
        }
        /// <summary>
        /// Get object class type by item id
        /// </summary>
        public static Type GetTypeByID(UInt32 _ItemId) {
            Type type;
            if (!m_Items.TryGetValue(_ItemId, out type)) {
                Debug.LogError("Cant find item with id = " + _ItemId);
				return null;
            }
            return type;
        }
        /// <summary>
        /// Create item by it id
        /// </summary>
        public static Item Create(UInt32 _ItemId, Serial _Serial) {
            Type type = GetTypeByID(_ItemId);
            if(type != null)
                return Activator.CreateInstance(type, _Serial) as Item;
            return null;
		}
		#endregion
		#region Metods
		private static void RegisterItem(Type _ItemType) {
			UInt32 id = ItemID.Get(_ItemType);
			// With duplicate IDs the first registered type keeps the slot and later ones only log
			// an error.
			if(m_Items.ContainsKey(id)) {
				Debug.LogError("Item "+_ItemType.ToString()+"("+id+") already exist and and registered as " + m_Items[id].ToString());
			} else {
				m_Items.Add(id, _ItemType);
			}
		}
        private static void RegisterAllItems() {
			Type[] types;
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach(Assembly assembly in assemblies) {
				// An assembly whose types cannot be loaded is skipped without any message.
				try {
					types = assembly.GetTypes();
					foreach (Type type in types) {
						if(type.IsDefined(typeof(ItemID), true)) RegisterItem(type);
					}
				} catch(Exception) { }
			}
			Debug.Log("Items was registered");
		}
		#endregion
    }
}
