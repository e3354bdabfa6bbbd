/*
 * Lets the player spend solo-field items on units through one scroll view that shows two lists in
 * turn. First it lists items as "name[count]". Choosing an item replaces that list with one button
 * per unit showing HP and MP. Choosing a unit applies the item and hides the scroll view.
 * ApplyItem writes unit stats and usage counts into SaveData and saves, then calls OnApplyItem,
 * which Init sets to a logging callback.
 */
using UnityEngine;
using System;
using System.Linq;
using Jalriren.Battle.Solo;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;

namespace Scenes.ExpeditionMenu.Solo
{
	public class UseItem : MonoBehaviour
	{
		public GameObject itemButtonPrefab;

		public UnityEngine.UI.ScrollRect itemScroll;
		
		public Action OnApplyItem;

		public void Init()
		{
			OnApplyItem = () =>
			{
				Debug.logger.Log("used items count: " + SaveData.Instance.usedItemsCount);
			};
		}

		private void InitItemButtons()
		{
			itemScroll.gameObject.SetActive(true);
		
			// Clears the previous buttons before rebuilding the list, so entries do not pile up
			// across openings.
			foreach (Transform child in itemScroll.content.transform) {
				UnityEngine.Object.Destroy(child.gameObject);
			}

			foreach (var itemVO in App.core.currentSoloBattleFieldVO.playerItemVOs)
			{
				// An item named A with num 3 is labelled "A[3]".
				string labelText = String.Format("{0}[{1}]", itemVO.name, itemVO.num);
				CreateItemButton(labelText, () =>
				{
					OnClickItemButton(itemVO);
				});
			}
		
		}

		private void CreateItemButton(string labelText, UnityEngine.Events.UnityAction onClick)
		{
			var buttonInstance = UnityEngine.Object.Instantiate(itemButtonPrefab) as GameObject;
			buttonInstance.transform.SetParent(itemScroll.content.transform, false);
			var button = buttonInstance.GetComponent<UnityEngine.UI.Button>();
			var labelTextComp = buttonInstance.GetComponentsInChildren<UnityEngine.UI.Text>(true)[0];
			labelTextComp.text = labelText;
			button.onClick.AddListener(onClick);
		}

		private void OnClickItemButton(SoloBattlePlayerItemVO item) 
		{
			foreach (Transform child in itemScroll.content.transform) {
				UnityEngine.Object.Destroy(child.gameObject);
			}
		
			foreach (var unitVO in App.core.unitVOs) {
				string labelText = String.Format("{0} hp:{1} mp:{2}", unitVO.name, unitVO.real_hp, unitVO.real_mp);
				CreateItemButton(labelText, () => {
					ApplyItem(item, unitVO);
					
					itemScroll.gameObject.SetActive(false);
				});
			
			}
		}
	

		private void ApplyItem(SoloBattlePlayerItemVO item, UnitVO unitVO) 
		{
			var saveData = SaveData.Instance;
			// The limit counts all items used on this field, read from SaveData. When the limit is
			// reached or the stock is empty, a modal is shown and the item list is rebuilt without
			// changing anything.
			if (saveData.usedItemsCount >= App.core.currentSoloBattleFieldVO.item_use_count_limit) {
				var confirmWindow = ConfirmWindow.Build(
					"アイテム使用上限です", 
					item.num.ToString(),
					confirmButtonLabel: "閉じる");
				WindowManager.OpenWithModal(confirmWindow);			
				InitItemButtons();
			
				return;
			
			}
			if (item.num <= 0)
			{
				var confirmWindow = ConfirmWindow.Build("アイテムが不足しています", item.num.ToString(), confirmButtonLabel: "閉じる");
				WindowManager.OpenWithModal(confirmWindow);
				InitItemButtons();					
				return;
			}
			
			// Type 1 restores HP and type 2 restores MP, each capped at the maximum: real_hp 80,
			// hp 50 and max_hp 100 give 100. Any other type throws before SaveData is touched.
			switch(item.item_type)
			{
				case 1:
					unitVO.real_hp = Math.Min(unitVO.real_hp + item.hp, unitVO.max_hp);
					break;
				case 2:
					unitVO.real_mp = Math.Min(unitVO.real_mp + item.mp, unitVO.max_mp);
					break;
				default:
					throw new NotSupportedException("item_type: " + item.item_type);
			}
			
			// Updates the unit's saved entry if one exists, otherwise adds one. Either way the
			// saved HP and MP match the new values.
			var unitData = saveData.unitDatas.FirstOrDefault(ud => ud.id == unitVO.id);
			if (unitData != null)
			{
				unitData.hp = unitVO.real_hp;
				unitData.mp = unitVO.real_mp;
			}
			else
			{
				saveData.unitDatas.Add(new UnitData(unitVO.id, unitVO.real_hp, unitVO.real_mp));
			}
			
			// Used items are tallied per item code: a repeat use increments the existing entry,
			// and a first use adds an entry with num 1.
			var usedItem = saveData.usedItems.FirstOrDefault(usedItem0 => usedItem0.code == item.code);
			if (usedItem != null)
			{
				usedItem.num++;
			}
			else
			{
				usedItem = new Item();
				usedItem.code = item.code;
				usedItem.num = 1;
				saveData.usedItems.Add(usedItem);
			}
			
			saveData.Save();
			// The in-memory stock is decremented after saving, so the displayed count drops only
			// on success.
			item.num -= 1;
			if (OnApplyItem != null) OnApplyItem();
		}
	}
}
