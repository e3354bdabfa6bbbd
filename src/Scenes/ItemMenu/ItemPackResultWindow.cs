/*
 * Fills a result window after an item pack is used, with one row for each distinct item code. It
 * opens an item detail window when an icon is clicked. Closing runs the caller's callback before
 * the close animation, and Dispose destroys the rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.SceneController;

namespace Scenes.ItemMenu
{
    //　アイテムパック使用後の結果ウインドウ
    public class ItemPackResultWindow : WindowBase
    {
        [SerializeField] private Text _resultText;

        [SerializeField] private GameObject _resultsGO;

        [SerializeField] private GameObject _resultListItemPrefab;

        [SerializeField] private GameObject _simpleItemDetailWindow;

        private Action _onCloseAction;
        private Dictionary<ItemVO, int> _result;
        private List<ItemPackResultListItem> _listItemList = new List<ItemPackResultListItem>();

        public void Initialize(string mainText, Dictionary<ItemVO, int> result, Action onCloseAction)
        {
            this._result = result;
            this._onCloseAction = onCloseAction;

            _resultText.text = mainText;

            // Keys are ItemVO objects, so two different objects can share a code. The second one
            // adds its count to the existing row. For example, two code-5 entries with counts 2
            // and 3 give one row showing × 5.
            var addedCodeList = new List<int>();
            foreach(var pair in result)
            {
                if(addedCodeList.Contains(pair.Key.code))
                {
                    _listItemList.FirstOrDefault(item => item.code == pair.Key.code).AddCount(pair.Value);
                    continue;
                }
                var resultListItem = Instantiate(_resultListItemPrefab);
                resultListItem.GetComponent<ItemPackResultListItem>().Initialize(pair.Key, pair.Value, OnClickItemIcon);
                // Passing false keeps the row's local layout under the results container.
                resultListItem.transform.SetParent(_resultsGO.transform, false);
                addedCodeList.Add(pair.Key.code);
                _listItemList.Add(resultListItem.GetComponent<ItemPackResultListItem>());
            }
        }

        public void OnClickCloseButton()
        {
            if(this._onCloseAction != null)
            {
                // The callback runs before AnimationClose and may be null, in which case it is
                // skipped.
                this._onCloseAction();
            }
            this.AnimationClose();
        }

        public void OnClickItemIcon(ItemVO vo)
        {
            // Each click creates a fresh detail window and opens it modally over this one.
            var window = Instantiate(_simpleItemDetailWindow).GetComponent<ItemDetailWindowBase>();
            window.SetData(vo);
            WindowManager.OpenWithModal(window, true);
        }

        protected override void Dispose()
        {
            base.Dispose();
            _listItemList.Clear();
            // The rows are destroyed as children of the container, and the callback is dropped so
            // it cannot run after disposal.
            foreach(Transform t in _resultsGO.transform) Destroy(t.gameObject);
            _onCloseAction = null;
            Destroy(this.gameObject);
        }
    }
}
