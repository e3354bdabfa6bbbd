/*
 * Shows a detail panel for one player battle unit: name, face, job-coloured frame, HP and MP text
 * and bars, a death mark, and a list of its buffs and debuffs. Show fills the panel and subscribes
 * to the unit's buff notifications. After that, start and end events add or remove single list
 * items instead of rebuilding the whole list. Update refreshes HP, MP and the death mark every
 * frame while a unit is set. Hide, the close button or a pointer release deactivate the panel and
 * drop the subscription.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Jalriren.UI;
using Jalriren.Battle.BattleInfo;
using Jalriren.Battle.Unit;

namespace Jalriren.Battle.UI {
	public class DetailInfo : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		[SerializeField] Scenes.ExpeditionMenu.Battle.BuffIconAsset
		buffIconAsset;
		[SerializeField] Text unitName;
		[SerializeField] Text hp;
		[SerializeField] Text mp;
		[SerializeField] Image hpBar;
		[SerializeField] Image mpBar;
		[SerializeField] JobKindIcon jobKindIcon;
		[SerializeField] RawImage faceIcon;
		[SerializeField] GameObject deathMarkGO;
		[SerializeField] Button closePanel;
		[SerializeField] Image colorFrame;
		[SerializeField] GameObject buffContentGO;
		[SerializeField] GameObject buffListItemGO;

		/// <summary>
		/// Unit currently shown; it is null while the panel is hidden, which makes Update do
		/// nothing.
		/// </summary>
		PlayerBattleUnitInfo _info;
		/// <summary>
		/// Buff and debuff items are kept in separate lists, so lookups by ability kind and
		/// attribute only search the matching side.
		/// </summary>
		List<BuffListItem> buffListItemList = new List<BuffListItem>();
		List<BuffListItem> debuffListItemList = new List<BuffListItem>();
		
		public void Show(PlayerBattleUnitInfo info) {
			// When the panel is already open for another unit, its old subscription is removed
			// first, so that unit's buff events stop reaching this panel.
			if (gameObject.activeSelf) {
				// データを初期化
				ClearInfo();

				_info.OnBuffNotify -= BuffNotify;
				_info = null;
			}

			_info = info;

			// pannelへの描画
			unitName.text = _info.name;
			Texture2D crt = BattleAssets.Instance.GetAsset<Texture2D>(info.face_name);
			faceIcon.texture = crt;
			jobKindIcon.SetJobKindIconFromJobKind(_info.job_kind);
			colorFrame.color = UIConstValues.COLOR_JOB[_info.job_kind];

			// バフ
			UpdateBuff(_info);
			// The subscription is made after the initial rebuild, so later notifications only
			// patch the list built above.
			_info.OnBuffNotify += BuffNotify;

			// パラメータ
			UpdateParam(_info);

			// 死亡時
			deathMarkGO.SetActive(!_info.alive);

			gameObject.SetActive(true);
		}

		public void Hide() {
			transform.parent.gameObject.SetActive(false);
			gameObject.SetActive(false);
			ClearInfo();
			if (_info != null) {
				_info.OnBuffNotify -= BuffNotify;
			}
			_info = null;
		}

		void BuffNotify(Buff buff) {
			if (buff.start) BuffStart(buff);
			else BuffEnd(buff);
		}

		void UpdateBuff(PlayerBattleUnitInfo info) {
			// Only active children are destroyed; inactive children under the content are left in
			// place. Unity applies Destroy at the end of the frame.
			foreach (Transform child in buffContentGO.transform) {
				if (!child.gameObject.activeSelf) continue;
				Destroy(child.gameObject);
			}

			List<BattleBuffIcon> buffLeftList = info.buffFrame.buffIconList;
			List<BattleBuffIcon> debuffLeftList = info.buffFrame.debuffIconList;

			foreach(var buffIcon in buffLeftList) {
				var buffItem = CreateBuffListItem(buffIcon.buff);
				if (buffItem != null) {
					buffItem.transform.SetParent(buffContentGO.transform, false);
					buffListItemList.Add(buffItem);
				}
			}

			foreach(var debuffIcon in debuffLeftList) {
				var buffItem = CreateBuffListItem(debuffIcon.buff);
				if (buffItem != null) {
					buffItem.transform.SetParent(buffContentGO.transform, false);
					debuffListItemList.Add(buffItem);
				}
			}
		}

		BuffListItem CreateBuffListItem(Buff buff) {
			// The template is kept inactive, so each copy is activated here. If the copy has no
			// BuffListItem, null is returned and the callers skip it.
			GameObject newBuffItem = Instantiate(buffListItemGO);
			newBuffItem.SetActive(true); // Item側でSetActive(false)している
			BuffListItem buffItem = newBuffItem.GetComponent<BuffListItem>();
			string buffName = string.Empty;

			if (buffItem != null) {
				Texture2D icon = buffIconAsset.GetIcon(buff, out buffName);
				buffItem.buffIcon.texture = icon;
				buffItem.buffName.text = buffName;
				buffItem.buff = buff;
			}
			return buffItem;
		}

		void UpdateParam(PlayerBattleUnitInfo info) {
			if (info == null) {
				return;
			}
			// The text shows current over maximum: real_hp 30 and max_hp 120 give "30/120". The
			// bar uses battle_real_hp instead of real_hp.
			hp.text = info.real_hp + "/" + info.max_hp;
			mp.text = info.real_mp + "/" + info.max_mp;
			hpBar.fillAmount = (float)info.battle_real_hp / (float) info.max_hp;
			mpBar.fillAmount = (float)info.real_mp / (float)info.max_mp;
		}

		void ClearInfo() {
			buffListItemList.Clear();
			debuffListItemList.Clear();
			faceIcon.texture = null;
		}

		void Start() {
			closePanel.onClick.AddListener(Hide);
		}

		void Update() {
			if (_info == null) {
				return;
			}
			UpdateParam(_info);
			deathMarkGO.SetActive(!_info.alive);
		}

		void OnDestroy() {
			closePanel.onClick.RemoveAllListeners();
			_info = null;
		}

		/// <summary>
		/// This is empty, but Unity's event system only sends pointer-up to an object that received
		/// the pointer-down. Having it lets OnPointerUp close the panel.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData) {}
		public void OnPointerUp(PointerEventData eventData) {
			Hide();
		}
		
		// buff処理----------------------------------------------------------------
		void BuffStart(Buff buff) {
			// buff.buff picks the list, and with it whether the item joins the buff block or the
			// debuff tail.
			if (buff.buff) AddBuffIcon(buffListItemList, buffContentGO, buff);
			else AddBuffIcon(debuffListItemList, buffContentGO, buff);
		}

		void AddBuffIcon(List<BuffListItem> itemList, GameObject parentGO, Buff buff) {
			// まったく同じアイコンがあったら作成しない
			BuffListItem sameIcon = FindSameIcon(itemList, buff);
			// If an item with the same ability kind and attribute is already shown, the new buff
			// is ignored.
			if (sameIcon != null) {
				return;
			}
			BuffListItem item = CreateBuffListItem(buff);
			if (item != null) {
				itemList.Add(item);
				int createIndex = 0;
				// A buff goes after the leading run of buff items and before the first debuff. For
				// children [buffA, buffB, debuffC], createIndex becomes 2, so the new buff lands
				// between buffB and debuffC. A debuff is simply appended at the end.
				if (buff.buff)	{
					// 自分よりもbuffのindexが小さいものの数を取得する
					foreach (Transform child in parentGO.transform) {
						BuffListItem listItem = child.GetComponent<BuffListItem>();
						if (listItem == null) continue;

						if (listItem.buff == null) continue;

						if (listItem.buff.buff) createIndex++;
						else break;
					}
					item.transform.SetParent(parentGO.transform, false);
					item.transform.SetSiblingIndex(createIndex);
				}
				else {
					item.transform.SetParent(parentGO.transform, false);
				}
			}
		}

		void BuffEnd(Buff buff) {
			if (buff.buff) RemoveBuffIcon(buffListItemList, buff);
			else RemoveBuffIcon(debuffListItemList, buff);
		}
		
		void RemoveBuffIcon(List<BuffListItem> itemList, Buff buff) {
			// Only the first item with a matching ability kind and attribute is removed, once per
			// end event. Nothing happens if no item matches.
			BuffListItem sameIcon = FindSameIcon(itemList, buff);
			if (sameIcon == null) {
				return;
			}

			itemList.Remove(sameIcon);
			Destroy(sameIcon.gameObject);
		}
		
		BuffListItem FindSameIcon(List<BuffListItem> iconList, Buff buff) {
			return iconList
				.FirstOrDefault(icon => icon.buff.ability_kind == buff.ability_kind && icon.buff.attr == buff.attr);
		}
	}
}
