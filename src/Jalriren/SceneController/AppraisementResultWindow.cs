/*
 * Shows the outcome of an appraisal in a window: the received item or equipment with a long-tap
 * detail view, and a scrolling list built from the appraisal's result items. Initialize must be
 * called first. It stores the data and fills both areas, then uses retry_flg to pick the expanded
 * re-appraise panel or the collapsed panel with a message. Accepting asks for confirmation, then
 * either sends a receive request or reloads the inventory. When the resulting dialog is closed,
 * the window closes and the AppraisementList scene loads. Re-appraising checks how many retry
 * items the player holds, confirms use of one, closes the window and hands the result id to the
 * caller's callback.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using Scenes.ItemMenu.Appraisement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class AppraisementResultWindow : WindowBase {
		/// <summary>
		/// Fixed width and target height used by ExtentionMove, which grows the window to
		/// WINDOW_HEIGHT_LARGE when the re-appraise panel opens.
		/// </summary>
		private const float WINDOW_WIDTH = 620.0f;
		private const float WINDOW_HEIGHT_LARGE = 1045.0f;

		public Transform _itemIconPrefab;
		public Transform _equipmentIconPrefab;
		private EquipmentIconTextures _equipmentIconTextures;
		private ItemIconTextures _itemIconTextures;

		[SerializeField]
		private GameObject _equipmentDetailWindowPrefab;
		[SerializeField]
		private GameObject _itemDetailWindowPrefab;
		[SerializeField]
		private GameObject _appraiseEstimateItemsListItemPrefab;
		[SerializeField]
		private GameObject _appraiseEffectPrefab;

		private AppraisementVO _appraisementVO;
		private AppraisementResultVO _appraisementResultVO;
		/// <summary>
		/// Supplied by the caller; ReAppraise invokes it with the appraisal result id after closing
		/// this window.
		/// </summary>
		private Action<int> _reAppraiseCallBack;

		public AppraisementResultWindow() { }

		public void Initialize(AppraisementResultVO appraisementResultVO, AppraisementVO appraisementVO,
			Action<int> reAppraiseCallback,
			EquipmentIconTextures equipmentIconTextures, ItemIconTextures itemIconTextures) {
			_appraisementResultVO = appraisementResultVO;
			_appraisementVO = appraisementVO;
			_reAppraiseCallBack = reAppraiseCallback;
			_equipmentIconTextures = equipmentIconTextures;
			_itemIconTextures = itemIconTextures;
			// Both areas are filled before the panel choice below, so they are populated whichever
			// panel is shown.
			SetAppraisedItem();
			InstantiateAppraiseEstimateItemsListItem();
			// With retry_flg set, the re-appraise panel opens at once, which also starts the
			// height animation; otherwise the collapsed panel stays, its icon is hidden and a
			// message says the item cannot be re-appraised.
			if (_appraisementResultVO.retry_flg) {
				OnClickReAppraiseDetail();
			} else {
				GameObject beforeExpand = transform.FindDeep("BeforeExpand", true);
				GameObject afterExpand = transform.FindDeep("AfterExpand", true);
				GameObject description = beforeExpand.FindDeep("Description");
				beforeExpand.SetActive(true);
				afterExpand.SetActive(false);
				description.FindDeep("Icon").SetActive(false);
				Text errorMessage = description.FindDeep("Text")
					.GetComponent<Text>();
				errorMessage.text = "このアイテムは再鑑定できません。";
			}
		}

		private void SetAppraisedItem() {
			GameObject appraised = transform.FindDeep("Appraised");
			GameObject name = appraised.FindDeep("AppraisedNameText");
			name.GetComponent<Text>().text = _appraisementResultVO.resultItemVO.name;
			GameObject iconParent = transform.FindDeep("IconParent");
			// itemVO wins when set, and equipmentVO is used only when itemVO is null; if both are
			// null no icon is created and no long-tap handler is assigned.
			if(_appraisementResultVO.resultItemVO.itemVO != null) {
				Transform item = Instantiate(_itemIconPrefab);
				item.GetComponent<ItemIcon>().SetItemIcon(_appraisementResultVO.resultItemVO.itemVO);
				item.SetParent(iconParent.transform, false);
				// Each long tap instantiates a fresh detail window from the prefab and opens it
				// modally.
				appraised.GetComponent<LongTap>().onLongTap = () => {
					ItemDetailWindowBase window = Instantiate(_itemDetailWindowPrefab)
						.GetComponent<ItemDetailWindowBase>();
					window.SetData(_appraisementResultVO.resultItemVO.itemVO);
					WindowManager.OpenWithModal(window, true);
				};
			} else if (_appraisementResultVO.resultItemVO.equipmentVO != null) {
				Transform equipment = Instantiate(_equipmentIconPrefab);
				equipment.GetComponent<EquipmentIcon>().SetEquipmentIcon(_appraisementResultVO.resultItemVO.equipmentVO, _equipmentIconTextures);
				equipment.SetParent(iconParent.transform, false);
				appraised.GetComponent<LongTap>().onLongTap = () => {
					EquipmentDetailWindowBase window = Instantiate(_equipmentDetailWindowPrefab)
						.GetComponent<EquipmentDetailWindowBase>();
					window.SetData(_appraisementResultVO.resultItemVO.equipmentVO, _equipmentIconTextures, null);
					window.SetCurrentEquipment(null);
					WindowManager.OpenWithModal(window, true);
				};
			}
		}

		private void InstantiateAppraiseEstimateItemsListItem() {
			GameObject reAppraiseWindow = transform.FindDeep("ReAppraise");
			GameObject scrollView = reAppraiseWindow.FindDeep("AppraiseEstimateItemsList");
			GameObject content = scrollView.FindDeep("Content");
			// One row per entry in the appraisal's resultItemVOs, appended to the scroll view's
			// Content in list order; an empty list leaves the list blank.
			for (int i = 0; i < _appraisementVO.resultItemVOs.Count; ++i) {
				AppraisementResultItemVO item = _appraisementVO.resultItemVOs[i];
				Transform instance = Instantiate(_appraiseEstimateItemsListItemPrefab).transform;
				instance.SetParent(content.transform, false);
				instance.GetComponent<AppriseEstimateItemsListItem>().SetDate(item, _equipmentIconTextures, _itemIconTextures);
			}
		}

		public void OnClickAccepptButton() {
			// Accept runs only when the yes button is chosen; the no button has no handler.
			WindowManager.OpenWithModal(YesNoWindow.Build("確認", "鑑定品を受け取りますか？", () => {
				Accept();
			}, null, "はい", "いいえ", true), true);
		}

		private void Accept() {
			// With retry_flg the server is asked to receive this result id; otherwise only the
			// inventory is reloaded. Both branches show the same done dialog, and only when it is
			// closed does the window close and AppraisementList load. Neither request is given a
			// failure callback.
			if (_appraisementResultVO.retry_flg) {
				App.proxy.appraiseProxy.Receive(_appraisementResultVO.id,
					() => {
						WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "鑑定品を受け取りました", () => {
							AnimationClose();
							SceneLoader.Instance.LoadSceneAsync("AppraisementList");
						}, "閉じる"), true);
					}, null);
			} else {
				App.proxy.inventoryProxy.LoadInventory(() => {
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "鑑定品を受け取りました", () => {
						AnimationClose();
						SceneLoader.Instance.LoadSceneAsync("AppraisementList");
					}, "閉じる"), true);
				});
			}
		}

		public void OnClickReAppraiseDetail() {
			GameObject beforeExpand = transform.FindDeep("BeforeExpand", true);
			GameObject afterExpand = transform.FindDeep("AfterExpand", true);
			beforeExpand.SetActive(false);
			afterExpand.SetActive(true);
			Text numText = afterExpand.FindDeep("HavePoints")
				.FindDeep("HavePointsValue")
				.GetComponent<Text>();
			// Counts the retry item held, using the item code from the game info. With 0, the
			// re-appraise button is made non-interactable and the count and message take the error
			// color; with 1 or more, the button is only set active.
			int totalItemNum = App.proxy.inventoryProxy.GetItemTotalNum(App.core.gameInfoVO.retry_appraisement_item_code);
			bool isNotZero = totalItemNum >= 1;
			numText.text = Utils.ConvertIntegerToCommaString(totalItemNum);
			if (isNotZero) {
				afterExpand.FindDeep("ReAppraiseButton", true).SetActive(true);
			} else {
				afterExpand.FindDeep("ReAppraiseButton", true)
					.GetComponent<ColorOutlinedTextButton>().interactable = false;
				numText.color = Utils.ConvertHexToColor(0xFF4E4EFFu);
				GameObject description = afterExpand.FindDeep("Description");
				description.FindDeep("Icon").SetActive(false);
				Text errorMessage = description.FindDeep("Text")
				.GetComponent<Text>();
				errorMessage.color = Utils.ConvertHexToColor(0xFF4E4EFFu);
				errorMessage.text = "再鑑定申状が足りません。";
			}
			// Started by method name, so renaming ExtentionMove requires updating this string.
			StartCoroutine("ExtentionMove");
		}

		public void OnClickReAppraiseButton() {
			int totalItemNum = App.proxy.inventoryProxy.GetItemTotalNum(App.core.gameInfoVO.retry_appraisement_item_code);
			// Used only for the preview text; for example, holding 3 shows 3 → 2. The count is
			// read again at click time rather than taken from the panel.
			int decreasedItemNum = totalItemNum - 1;
			WindowManager.OpenWithModal(YesNoWindow.Build("確認", "再鑑定申状を1個使用して再鑑定を実行しますか？" +
				"\n\n再鑑定申状所持数：" + totalItemNum.ToString() + " → " + decreasedItemNum.ToString(), () => {
				ReAppraise();
			}, null, "はい", "いいえ", true), true);
		}

		private void ReAppraise() {
			// Closes this window before handing the result id to the caller.
			AnimationClose();
			_reAppraiseCallBack.Invoke(_appraisementResultVO.id);
		}

		public IEnumerator ExtentionMove() {
			RectTransform rt = transform as RectTransform;
			// Grows the height by 4500 units per second, once per frame. Example: at height 1000
			// with a 0.016 s frame, 1000 + 72 = 1072 passes 1045, so the height snaps to 1045 and
			// the coroutine ends. A window already 1045 or taller is left untouched.
			while (rt.sizeDelta.y < WINDOW_HEIGHT_LARGE) {
					float tmpHeight = rt.sizeDelta.y + 4500 * Time.deltaTime;
					if (tmpHeight < WINDOW_HEIGHT_LARGE) {
							rt.sizeDelta = new Vector2(WINDOW_WIDTH, rt.sizeDelta.y + 4500 * Time.deltaTime);
						} else {
							rt.sizeDelta = new Vector2(WINDOW_WIDTH, WINDOW_HEIGHT_LARGE);
							yield break;
						}
					yield return null;
				}
		}

		protected override void Dispose() {
			base.Dispose();
			// Destroys the whole window object after base cleanup.
			Destroy(gameObject);
		}

	}
}
