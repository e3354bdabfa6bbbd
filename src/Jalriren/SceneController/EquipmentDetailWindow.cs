/*
 * Shows one piece of equipment in a modal window and starts its produce, enchant, disenchant and
 * sell flows. Initialize must run first: it fills the shared _equipmentVO through SetData, enables
 * the enchant and sell buttons, and lays out the buttons. Each action closes this window before
 * going on. Produce and disenchant first fetch data through a proxy, then load their scene. Their
 * return button reloads the equipment list. Selling opens a confirm window and runs the caller's
 * callback after a sale.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController {
    public class EquipmentDetailWindow : EquipmentDetailWindowBase 
    {
        private const float RIGHT_ALIGNED_ANCHORED_POSX = 190;

        protected int _selectedIndex;
		
		private Action _afterSellCallBack;

        [SerializeField] private GameObject _sellEquipmentDetailWindowPrefab;
		
        [SerializeField] private RectTransform _buttonsGroup;
		[SerializeField] private ColorOutlinedTextButton _enchantButton;
		[SerializeField] private ColorOutlinedTextButton _sellButton;
		[SerializeField] private GameObject _descriptionBackGO;
		
	    /// <summary>
	    /// The list and index choose the item to show. The callback runs after a confirmed sale;
	    /// the list scene passes UpdateScrollViews so the lists are rebuilt without the sold item.
	    /// </summary>
	    public void Initialize(List<EquipmentsListItemVO> equipmentListItemVOs, int selectedIndex, Action afterSellCallBack)
        {
            SetData(equipmentListItemVOs[selectedIndex].equipmentVO, equipmentListItemVOs[selectedIndex].equipmentIconTexture, equipmentListItemVOs[selectedIndex].equippingUnitTexture);
            _selectedIndex = selectedIndex;
			_afterSellCallBack = afterSellCallBack;
			
			_enchantButton.interactable = (App.core.playerVO.IsEnableEnchant() && _equipmentVO.AbleToEnchant());
			
			// Selling needs a price of at least 1 and a unit_id of zero or less. The list code
			// only finds an equipping unit for other unit_id values. For example, an item with
			// sell_price 50 and unit_id 3 stays locked until it is unequipped.
			_sellButton.interactable = (_equipmentVO.sell_price >= 1 && _equipmentVO.unit_id <= 0);
			
			// 詳細文章があるかどうかで表示の設定を変える
			if (_equipmentVO.description.Length == 0 && _equipmentVO.enchant_description.Length == 0) {
				// With no description and no enchant description, the background is hidden and the
				// buttons move to x = 0. Otherwise the background is shown and the buttons shift
				// right to x = 190. The y position is kept either way.
				_buttonsGroup.anchoredPosition = new Vector2(0, _buttonsGroup.anchoredPosition.y);
				_descriptionBackGO.SetActive(false);
			}
			else {
				_descriptionBackGO.SetActive(true);
				_buttonsGroup.anchoredPosition = new Vector2(RIGHT_ALIGNED_ANCHORED_POSX, _buttonsGroup.anchoredPosition.y);
			}
        }
		
		/// <summary>
		/// 製造ボタンを押した
		/// </summary>
		public void OnClickProduceButton()
		{

			// The proxy's callback supplies the production info. Only then does the window close
			// and the scene load, so nothing changes if that callback never runs.
			App.proxy.productionProxy.Show(_equipmentVO, (productionInfoVOs) => {
				AnimationClose();
                var unitVO = UnitVO.FindBy(_equipmentVO.unit_id);
				// The first delegate adds the equipping unit's face icon to the assets to load. It
				// skips this when no unit equips the item. The second delegate initializes the
				// loaded controller with the equipment, production info and unit.
				SceneLoader.Instance.LoadSceneAsync(
						"ProducableEquipmentList",
						(controller) => {
                            if(unitVO != null) {
                                var targetController = controller as ProducableEquipmentListSceneController;
								targetController.BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
                            }
						},
						(controller) => {
							var targetController = controller as ProducableEquipmentListSceneController;
							targetController.Initialize(_equipmentVO, productionInfoVOs, unitVO);
                         
							targetController.onReturnButtonClick = () => {
								 // Returning reloads the equipment list with every unit's face
								 // icon queued, the same way EquipmentListSceneController.Load
								 // does.
								 SceneLoader.Instance.LoadSceneAsync(
			                        "EquipmentList",
			                        (thisController)=>{
			                            var thisTargetController = thisController as EquipmentListSceneController;
			                            thisTargetController.BuildLoadAsseBundleNameList();
			                        }
									, null
			                    );
							};

                        },
						true // インジケータ有り
						);
			});
		}
		
		/// <summary>
		/// 付与ボタンを押した
		/// </summary>
		public void OnClickEnchantButton()
		{
            AnimationClose();
			// The enchant scene gets a callback that reloads the equipment list.
			EnchantSelectSceneController.Load(_equipmentVO, () => {
				EquipmentListSceneController.Load();
			});
		}
		
		public void OnClickDisenchantButton()
		{
			// The proxy hands back an equipment VO. The unit lookup and the next scene use that
			// VO, not the window's own copy.
			App.proxy.enchantProxy.EquipInfo(_equipmentVO, (argEquipmentVO, argDisenchantItemVO) => {
				AnimationClose();
                var unitVO = UnitVO.FindBy(argEquipmentVO.unit_id);
				SceneLoader.Instance.LoadSceneAsync(
						"BeforeDisenchant",
						(controller) => {
                               if(unitVO != null) {
                           var targetController = controller as BeforeDisenchantSceneController;
                                  targetController.BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
							   }
						},
						(controller) => {
							var targetController = controller as BeforeDisenchantSceneController;
							targetController.Initialize(argEquipmentVO, unitVO);

							targetController.onReturnButtonClick = () => {
								 SceneLoader.Instance.LoadSceneAsync(
			                        "EquipmentList",
			                        (thisController)=>{
			                            var thisTargetController = thisController as EquipmentListSceneController;
			                            thisTargetController.BuildLoadAsseBundleNameList();
			                        }
									, null
			                    );
							};

                        },
						true // インジケータ有り
						);
			});
		}
		
        public void OnClickSellButton()
        {
            // Sell window
            var window = Instantiate(_sellEquipmentDetailWindowPrefab).GetComponent<SellEquipmentConfirmWindow>();
            // On a confirmed sale this window closes first, then the caller's callback refreshes
            // the data behind it.
            window.Initialize(_equipmentVO, _equipmentIconTextures, () => {
				AnimationClose();
				_afterSellCallBack();
            });
            WindowManager.OpenWithModal(window, true);
        }
    }
}
