/*
 * Provides a backpack-layer item that holds up to four other items. AddItem refuses null, deleted
 * or container items and items it already holds. It detaches an item from a Mobile or Container
 * parent before listing it and calling its OnAdded. RemoveItem unlists an item and calls its
 * OnRemoved. Deleting the container deletes every item it holds.
 */
using UnityEngine;
using System;
using System.Resources;
using System.Collections.Generic;
using Shared.Scripts.Common;

namespace Item
{
    [ItemLayer(Layer.Backpack)]
    [ItemID(1)]
    public class Container : Item
    {
        public Container(Serial _Serial) : base(_Serial)
        {
            
        }
        #region 字段
        private List<Item> m_Items = new List<Item>();
        #endregion
        #region 属性
        public int MaxItems { get { return 4; } }
        public int NumItems { get { return m_Items.Count; } }
        public List<Item> Items { get { return m_Items; } }
        #endregion
        #region 方法
        public bool HasItem(Item _item)
        {
            // Compares as object references, so only the same instance counts as held, whatever
            // equality the item type defines.
            foreach (var item in m_Items)
            {
                if ((object)item == (object)_item)
                {
                    return true;
                }
            }
            return false;
        }
        public bool AddItem(Item _item)
        {
            if (_item == null || _item.Deleted)
                return false;
            // The capacity check runs before the parent checks, so a full container refuses even
            // an item it could otherwise take.
            if (m_Items.Count == MaxItems)
            {
                return false;
            }
            // Containers cannot be nested.
            if (_item is Container)
                return false;
            if (_item.Parent == this)
                return false;
            // The item is taken from its current owner first, so it is never listed by two holders
            // at once.
            if (_item.Parent is Mobile)
            {
                ((Mobile)_item.Parent).RemoveItem(_item);
            }
            else if (_item.Parent is Container)
            {
                ((Container)_item.Parent).RemoveItem(_item);
            }

            m_Items.Add(_item);

            return _item.OnAdded(this);
        }
        public bool RemoveItem(Item _item)
        {
            if (_item == null)
                return false;
            if (!m_Items.Contains(_item))
                return false;
            m_Items.Remove(_item);
            return _item.OnRemoved(this);
        }

        protected override void OnBeforeDelete()
        {
            // Iterates over a copy, so the loop is not disturbed if deleting an item changes
            // m_Items.
            var items = new List<Item>(m_Items);
            foreach (var item in items)
            {
                item.Delete();
            }
        }

        protected override void OnAfterDelete()
        {
        }

        #endregion
    }
}
