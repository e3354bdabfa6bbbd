/*
 * Shows a detail panel for one enemy in the current battle: name, face sprite, current HP with a
 * bar, its non-zero elemental resistances, and its buffs and debuffs. Show finds the unit in the
 * current battle data by battle index and reads its resistances from the current enemy group's
 * entries, then fills the panel. While the panel is open, Update rebuilds the whole buff list and
 * refreshes HP every frame. Hide, the close button or a pointer release clear the stored
 * references. Destroying the panel sets the battle's enemy group code to -1.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Jalriren.Battle.BattleInfo;
using Jalriren.Battle.Unit;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Battle.UI {
	public class EnemyDetailInfo : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		[SerializeField] Scenes.ExpeditionMenu.Battle.BuffIconAsset buffIconAsset;
		[SerializeField] Scenes.ExpeditionMenu.Battle.FaceIconAsset faceIconAsset;
		[SerializeField] Text unitName;
		[SerializeField] Text hp;
		[SerializeField] Image hpBar;
		[SerializeField] Image faceIcon;
		[SerializeField] Button closePanel;
		[SerializeField] Image colorFrame;
		[SerializeField] GameObject buffContentGO;
		[SerializeField] GameObject buffListItemGO;
		[SerializeField] GameObject weakPoint;

		EnemyUnitVO enemyVO;
		EnemyBattleUnit enemyBattleUnit;
		List<BuffListItem> buffListItemList = new List<BuffListItem>();
		List<BuffListItem> debuffListItemList = new List<BuffListItem>();
		Resist resist;

		public void Show(EnemyBattleUnit unit) {
			// 選択した敵ユニットを確認する-----------------
			foreach (var u in App.core.currentBattleVO.enemy_unitVOs)
			{
				// The clicked unit is matched to its battle entry by battle_index. Opening is
				// skipped if the panel is already open or that enemy is dead.
				if (unit.enemyUnitVO.battle_index == u.battle_index)
				{
					if (gameObject.activeSelf == true)
					{
						// すでにパネル展開しているときは何もしない
						return;
					}
					if (u.alive == false)
					{
						return;
					}

					enemyVO = u;
					enemyBattleUnit = unit;

					// 選択中の敵グループにある同じ敵情報を取得してリストに格納しておく---------
					int groupCode = App.core.currentBattleVO.iEnemyGroupCode;

					// 不具合対策（死亡するとgroupCodeが-1になる）
					if(groupCode < 0)
					{
						return;
					}

					EnemyGroupVO groupVO = App.core.EnemyGroupVOs[groupCode];
					var duplicateEnimies = groupVO.enemy_units.Where(enemyUnitMaster => enemyUnitMaster.id == enemyVO.id);
					var duplicateEnimieLists = duplicateEnimies.ToList();
					// Each group entry with the same enemy id rebuilds resist, so the last
					// matching entry wins.
					foreach (var item in duplicateEnimieLists)
					{
						this.resist = BuildResist(item);
					}
				}
			}

			if (enemyVO != null)
			{
				unitName.text = enemyVO.name;

				faceIcon.sprite = faceIconAsset.GetEnemySprite(enemyVO.chip_path);
				// pannelへの描画
				SetResistance ();			// 属性
				UpdateBuff();				// バフ
				UpdateParam(enemyVO);			// パラメータ表示

				gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Copies the eight total resistance values into the Resist fields that GetAttr reads as
		/// ids 1 to 8.
		/// </summary>
		private Resist BuildResist(Enemy master)
		{
			var resist = new Resist();
			resist.attr01 = master.total_resistance_attr1;
			resist.attr02 = master.total_resistance_attr2;
			resist.attr03 = master.total_resistance_attr3;
			resist.attr10 = master.total_resistance_attr10;
			resist.attr11 = master.total_resistance_attr11;
			resist.attr12 = master.total_resistance_attr12;
			resist.attr20 = master.total_resistance_attr20;
			resist.attr21 = master.total_resistance_attr21;
			return resist;
		}

		public void Hide() {
			transform.parent.gameObject.SetActive(false);
			gameObject.SetActive(false);
			ClearInfo();
			enemyVO = null;
			enemyBattleUnit = null;
			resist = null;
		}

		void SetResistance() {
			if(resist == null) {
				return;
			}

			// Non-zero resistances are packed into consecutive children of weakPoint, which needs
			// at least eight children. If only attributes 2 and 5 are non-zero, child 0 gets
			// statusName[1] plus its text, child 1 gets statusName[4], and children 2 to 7 end up
			// hidden.
			int nextIndex = 0;
			string str = string.Empty;
			string[] statusName = {"打", "斬", "突", "火", "水", "風", "聖", "呪"};
			for (int i = 1; i <= 8; i++) {
				GameObject resistGo = weakPoint.transform.GetChild (nextIndex).gameObject;
				int param = resist.GetAttr (i);
				if(param != 0) {
					resistGo.SetActive(true);
					resistGo.GetComponent<Text>().text = statusName[i-1] + GetResistText(param);
					nextIndex++;
				}
				else
				{
					// A zero value hides the child at nextIndex for now; a later non-zero
					// attribute can reuse that same child.
					resistGo.SetActive(false);
				}
			}
			for (int j = nextIndex; j < 8; j++) {
				weakPoint.transform.GetChild (j).gameObject.SetActive(false);
			}
		}

		string GetResistText(int value)
		{
			string str = string.Empty;

			// The bands mirror each other around zero: 1 to 200, 201 to 500 and 501 up are the
			// strong side, while -1 to -200, -201 to -500 and -501 down are the weak side. For
			// example, 300 gives the "strong" text. Only 0 reaches the warning branch, and
			// SetResistance never passes 0.
			if(501 <= value)
			{
				// 非常に強い
				str = "属性に非常に強い";
			}
			else if(201 <= value && value <= 500)
			{
				// 強い
				str = "属性に強い";
			}
			else if(1 <= value && value <= 200)
			{
				// 少し強い
				str = "属性に少し強い";
			}
			else if(-200 <= value && value <= -1)
			{
				// 少し弱い
				str = "属性に少し弱い";
			}
			else if(-500 <= value && value <= -201)
			{
				// 弱い
				str = "属性に弱い";
			}
			else if(value <= -501)
			{
				// 非常に弱い
				str = "属性に非常に弱い";
			}
			else
			{
				// 異常値
				str = string.Empty;
				Debug.logger.LogWarning("Warning", "属性の設定値が正しくありません。");
			}
			return str;
		}

		void BuffNotify(Buff buff) {
			if (buff.start) BuffStart(buff);
			else BuffEnd(buff);
		}
		
		void UpdateBuff() {
			if (enemyBattleUnit == null) {
				return;
			}
			foreach (Transform child in buffContentGO.transform) {
				if (!child.gameObject.activeSelf) continue;
				Destroy(child.gameObject);
			}

			// Items are read straight from the unit's buff frame, buffs first and then debuffs, so
			// the panel follows the frame's own order.
			List<BattleBuffIcon> buffLeftList = enemyBattleUnit._buffFrame.buffIconList;
			List<BattleBuffIcon> debuffLeftList = enemyBattleUnit._buffFrame.debuffIconList;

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

		void UpdateParam(EnemyUnitVO unit) {
			if (unit == null) {
				return;
			}
			hp.text = string.Empty + unit.real_hp;
			// The text is only the current HP, while the bar divides battle_real_hp by max_hp; for
			// example, 45 of 90 fills half the bar.
			hpBar.fillAmount = (float)unit.battle_real_hp / (float) unit.max_hp;
		}

		void ClearInfo() {
			buffListItemList.Clear();
			debuffListItemList.Clear();
			faceIcon.sprite = null;
		}

		void Start() {
			closePanel.onClick.AddListener(Hide);
		}

		void Update() {
			if (enemyVO == null) {
				return;
			}
			// While the panel is open, the buff list is rebuilt from the unit's buff frame every
			// frame, so it follows the unit without buff notifications.
			if (gameObject.activeSelf) {
				UpdateBuff();
				UpdateParam(enemyVO);
			}
		}

		void OnDestroy() {
			closePanel.onClick.RemoveAllListeners();
			enemyVO = null;
			enemyBattleUnit = null;
			resist = null;
			// Sets the shared group code to -1, which Show treats as no valid group. The battle
			// data is checked first because it may already be gone.
			if(App.core.currentBattleVO != null)
			{
				App.core.currentBattleVO.iEnemyGroupCode = -1;
			}
		}

		public void OnPointerDown(PointerEventData eventData) {}
		/// <summary>
		/// Releasing a press on the panel closes it; the empty OnPointerDown is what lets Unity
		/// deliver this event.
		/// </summary>
		public void OnPointerUp(PointerEventData eventData) {
			Hide();
		}

		void BuffStart(Buff buff) {
			if (buff.buff) AddBuffIcon(buffListItemList, buffContentGO, buff);
			else AddBuffIcon(debuffListItemList, buffContentGO, buff);
		}

		/// <summary>
		/// Uses the same duplicate rule and placement as the player panel: a buff is inserted after
		/// the leading run of buff items, and a debuff is appended at the end.
		/// </summary>
		void AddBuffIcon(List<BuffListItem> itemList, GameObject parentGO, Buff buff) {
			// まったく同じアイコンがあったら作成しない
			BuffListItem sameIcon = FindSameIcon(itemList, buff);
			if (sameIcon != null) {
				return;
			}
			BuffListItem item = CreateBuffListItem(buff);
			if (item != null) {
				itemList.Add(item);
				int createIndex = 0;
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
			BuffListItem sameIcon = FindSameIcon(itemList, buff);
			if (sameIcon == null) {
				return;
			}

			itemList.Remove(sameIcon);
			Destroy(sameIcon.gameObject);
		}
		
		/// <summary>
		/// Returns the first item with the same ability kind and attribute, or null if there is
		/// none.
		/// </summary>
		BuffListItem FindSameIcon(List<BuffListItem> iconList, Buff buff) {
			return iconList
				.FirstOrDefault(icon => icon.buff.ability_kind == buff.ability_kind && icon.buff.attr == buff.attr);
		}
	}
}
