/*
 * Detail window for one equipment piece in the sell flow. Initialize takes the list and an index,
 * and shows the entry at that index. Selling asks for yes/no confirmation and closes this window.
 * It then calls the shop proxy. When the proxy completes, a sound plays, a completion window opens
 * and the caller's optional after-sell callback runs.
 */
using System;
using System.Collections.Generic;
using Jalriren.Sound;
using Jalriren.VO;
using Jalriren.Core;
using UnityEngine;

namespace Jalriren.SceneController {
    public class SellEquipmentDetailWindow : EquipmentDetailWindowBase
    {
        protected int _selectedIndex;
        private Action _afterSellCallBack;
        private SEContainer _seContainer;
        
        [SerializeField]
        private GameObject _sellEquipmentCompleteWindowPrefab;

        public void Initialize(List<EquipmentsListItemVO> equipmentListItemVOs, int selectedIndex, Action afterSellCallBack)
        {
            // selectedIndex must be within the list. The List indexer throws
            // ArgumentOutOfRangeException otherwise.
            SetData(equipmentListItemVOs[selectedIndex].equipmentVO, equipmentListItemVOs[selectedIndex].equipmentIconTexture, equipmentListItemVOs[selectedIndex].equippingUnitTexture);
            _selectedIndex = selectedIndex;
            _afterSellCallBack = afterSellCallBack;
            // The sound player is taken from the same GameObject, so it must be on the window's
            // prefab.
            _seContainer = GetComponent<SEContainer>();
        }

        public void OnClickSellButton()
        {
            WindowManager.OpenWithModal(YesNoWindow.Build("確認", "装備を売却します\nよろしいですか？",
                () =>
                {
                    SellEquipment();
                }, null, "はい", "いいえ"), true);
        }
        
        private void SellEquipment()
        {
            // The window closes before the request is sent, so nothing here handles a failed sale.
            AnimationClose();
            App.proxy.shopProxy.SellEquipment(_equipmentVO, () =>
            {
                // All of these steps run only in the success callback, after the server has
                // accepted the sale.
                _seContainer.PlaySE();
                GameObject windowGameObject = Instantiate(_sellEquipmentCompleteWindowPrefab);
                var sellEquipmentCompleteWindow = windowGameObject.GetComponent<SellEquipmentCompleteWindow>();
                sellEquipmentCompleteWindow.Initialize(_equipmentVO, _equipmentIconTextures);
                WindowManager.OpenWithModal(sellEquipmentCompleteWindow, true);

                // The callback is optional, so null is allowed.
                if (_afterSellCallBack != null)
                {
                    _afterSellCallBack();
                }
            });
        }
    }
}
