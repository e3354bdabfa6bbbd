/*
 * Opens the equipment sort window and keeps its own label up to date. Initialize stores the
 * callback that receives the chosen sort type and shows the default label. The window is given
 * that callback plus SetSortTypeLabel, so a choice made there both re-sorts the caller and
 * relabels this button.
 */
using System;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
    [RequireComponent(typeof(Button))]
    public class EquipmentSortButton : MonoBehaviour
    {
        [SerializeField] private GameObject _equipmentSortWindowPrefab;

        [SerializeField] private Button _button;

        /// <summary>
        /// Stays null until Initialize runs. Opening the window first would pass null along.
        /// </summary>
        private Action<int> _sortTypeChangeCallBack = null;

        public void Initialize(Action<int> sortTypeChangeCallBack)
        {
            _sortTypeChangeCallBack = sortTypeChangeCallBack;
            SetSortTypeLabel(EquipmentSortWindow.SORT_TYPE_DEFAULT_LABEL);
        }

        public void OpenEquipmentSortWindow()
        {
            var equipmentSortWindow = Instantiate(_equipmentSortWindowPrefab).GetComponent<EquipmentSortWindow>();
            // SetSortTypeLabel is passed as a delegate, so the window can rename this button after
            // a choice.
            equipmentSortWindow.Initialize(_sortTypeChangeCallBack, SetSortTypeLabel);
            WindowManager.OpenWithModal(equipmentSortWindow, true);
        }

        public void SetSortTypeLabel(string label)
        {
            // テキスト変更
            transform.FindDeep("Text").GetComponent<Text>().text = label;
        }
    }
}
