/*
 * Button that opens the sort-type window and shows the current sort label. Initialize must run
 * before OpenItemSortWindow. It stores the callback that is passed on to the window and sets the
 * default label. The window receives that callback and SetSortTypeLabel, so it can change both the
 * list's sort and this button's text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    [RequireComponent(typeof(Button))]
    public class ItemSortButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject _itemSortWindowPrefab;

        private Action<int> _sortTypeChangeCallBack;

        public void Initialize(Action<int> sortTypeChangeCallBack)
        {
            _sortTypeChangeCallBack = sortTypeChangeCallBack;
            SetSortTypeLabel(ItemSortWindow.SORT_TYPE_DEFAULT_LABEL);
        }

        public void OpenItemSortWindow()
        {
            // A new window is made from the prefab on each click.
            var itemSortWindow =
                Instantiate(_itemSortWindowPrefab).GetComponent<ItemSortWindow>();
            itemSortWindow.Initialize(_sortTypeChangeCallBack, SetSortTypeLabel);
            WindowManager.OpenWithModal(itemSortWindow, true);
        }

        public void SetSortTypeLabel(string label)
        {
            // The label is set on the Text component of the object that FindDeep finds by the name
            // Text.
            transform.FindDeep("Text").GetComponent<Text>().text = label;

        }
    }
}
