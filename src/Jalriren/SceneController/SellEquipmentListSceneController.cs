/*
 * Lists the equipment the player can sell. The default filter keeps items with a positive sell
 * price that no unit equips. A tap and a long tap both open the same sell detail window for the
 * item. The window gets the per-type list that matches the item's type, together with
 * UpdateScrollViews. Return loads the equipment menu.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jalriren.SceneController
{
    public class SellEquipmentListSceneController : EquipmentListSceneControllerBase
    {
        [SerializeField]
        private GameObject _sellEquipmentDetailWindowPrefab;

        public override string sceneName
        {
            get
            {
                return "SellEquipmentList";
            }
        }

        public override string explainText
        {
            get
            {
                return string.Empty;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            onReturnButtonClickDefault = () =>
            {
                // The pre-load callback is empty, and the post-load callback is omitted.
                SceneLoader.Instance.LoadSceneAsync("EquipmentMenu", (controller) =>
                {

                });
            };

        }

        protected override void OnClickListItemCallback(EquipmentVO equipmentVO, int itemIndex)
        {
            // A tap and a long tap behave the same and both go to BuildEquipmentDetailWindow.
            BuildEquipmentDetailWindow(equipmentVO, itemIndex);
        }

        protected override void OnLongTapListItemCallback(EquipmentVO equipmentVO, int itemIndex)
        {
            BuildEquipmentDetailWindow(equipmentVO, itemIndex);
        }

        private void BuildEquipmentDetailWindow(EquipmentVO equipmentVO, int itemIndex)
        {
            var window = Object.Instantiate(_sellEquipmentDetailWindowPrefab).GetComponent<SellEquipmentDetailWindow>();
            // Types 1 to 6 select the matching per-type list, and itemIndex indexes into it.
            // UpdateScrollViews is handed to the window as its callback.
            if (equipmentVO.type == 1)
            {
                window.Initialize(_weaponsListItemVOs, itemIndex, UpdateScrollViews);
            }
            else if (equipmentVO.type == 2)
            {
                window.Initialize(_shieldsListItemVOs, itemIndex, UpdateScrollViews);
            }
            else if (equipmentVO.type == 3)
            {
                window.Initialize(_armorsListItemVOs, itemIndex, UpdateScrollViews);
            }
            else if (equipmentVO.type == 4)
            {
                window.Initialize(_armsListItemVOs, itemIndex, UpdateScrollViews);
            }
            else if (equipmentVO.type == 5)
            {
                window.Initialize(_lowerPartsListItemVOs, itemIndex, UpdateScrollViews);
            }
            else if (equipmentVO.type == 6)
            {
                window.Initialize(_accessoriesListItemVOs, itemIndex, UpdateScrollViews);
            }

            // The window opens modally, whichever list was chosen.
            WindowManager.OpenWithModal(window);
        }

        protected override IEnumerable<EquipmentVO> GetDefaultFilter(IEnumerable<EquipmentVO> currentFilter)
        {
            return currentFilter.Where(equipmentVO =>
            {
                // Keeps items priced at 1 or more that have no equipping unit. A sell price of 100
                // with unit_id 0 is kept. A price of 0, or any positive unit_id, is excluded.
                return equipmentVO.sell_price >= 1 && !(equipmentVO.unit_id > 0);
            });
        }
    }
}
