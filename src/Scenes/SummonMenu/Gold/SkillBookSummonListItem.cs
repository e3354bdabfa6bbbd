/*
 * Builds one row of the skill book summon list. SetData fills in the NEW and rate-up markers, the
 * rarity icon, the shortened name and the probability from a GachaVO, and wires the button to pass
 * the row's ItemVO to the caller's callback. SetSkillIcon sets the skill icon texture separately,
 * along with frame and target-kind images chosen by SkillIconAsset. Dispose removes the button
 * listeners before destroying the row.
 */
using System;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.SummonMenu.Gold
{
	/// <summary>
	/// スキルブック召喚リストアイテム.
	/// </summary>
	public class SkillBookSummonListItem : MonoBehaviour
	{
		//NEWアイコン.
		[SerializeField] private GameObject _newCherryGO;
		//RATEアップ.
		[SerializeField] private GameObject _rateUpGO;
		//当選確率.
		[SerializeField] private Text _rateValue;
		//アイテム名称.
		[SerializeField] private Text _nameText;
		//スキルアイコン.
		[SerializeField] private GameObject _skillIconGO;
		//ボタン.
		[SerializeField] private Button _button;
		//レアリティ.
		[SerializeField] private GameObject _rarityGO;
		//レアリティアイコン.
		[SerializeField] private Texture2D[] _rarityIcons;

		//スキルアイコン.
		private GameObject _icon;
		//アイコンフレーム.
		private GameObject _iconFrame;
		private GameObject _iconTarget;
		private ItemVO _itemVO;

		/// <summary>
		/// リストアイテムを構築.
		/// </summary>
		/// <param name="gachaVO">召喚候補情報.</param>
		/// <param name="OnClickCallBack">リストアイテム選択時.</param>
		public void SetData(GachaVO gachaVO, Action<ItemVO> OnClickCallBack)
		{
			//アイテム情報.
			_itemVO = gachaVO.itemVO;
			//NEWアイコン.
			_newCherryGO.SetActive(gachaVO.is_new);
			//RATEアップ.
			_rateUpGO.SetActive(gachaVO.is_rate_up);
			//レアリティ.
			_rarityGO.GetComponent<RawImage> ().texture = _rarityIcons [_itemVO.rarity - 1];
			//召喚候補名称：技or術を取り除く.
			string itemName = string.Empty;
			// Only these two prefixes are stripped; a name with neither leaves itemName empty, so
			// the label is blank. For example, "技習得の書・X" becomes "X".
			string saveItemName = _itemVO.name;
			if (saveItemName.Contains ("技習得の書・")) {
				itemName = _itemVO.name.Replace ("技習得の書・", String.Empty);
			} else if (saveItemName.Contains ("術習得の書・")) {
				itemName = _itemVO.name.Replace ("術習得の書・", String.Empty);
			}

			_nameText.text = itemName;

			//当選確率は小数第四位＋％表記.
			_rateValue.text = gachaVO.probability.ToString ("0.000") + "%";
			// Each SetData call adds another listener; they build up until Dispose removes them
			// all.
			_button.onClick.AddListener (() => {
				OnClickCallBack(_itemVO);
			});
		}

		public void SetSkillIcon(ActiveAbilityMasterVO masterVO , Texture2D tex)
		{
			// SkillIconAsset is looked up on this same GameObject and supplies the frame and
			// target-kind textures from the master data.
			SkillIconAsset asset = GetComponent<SkillIconAsset> ();
			_icon = _skillIconGO.FindDeep ("Icon");
			_iconFrame = _skillIconGO.FindDeep ("Frame");
			_iconTarget = _skillIconGO.FindDeep ("TargetKindIcon");
			_icon.GetComponent<RawImage> ().texture = tex;
			_iconFrame.GetComponent<RawImage> ().texture = asset.GetFrame (masterVO.ability_kind, masterVO.target_kind);
			_iconTarget.GetComponent<RawImage> ().texture = asset.GetTargetKind(masterVO);
		}

		public void Dispose()
		{
			_button.onClick.RemoveAllListeners ();
			Destroy(gameObject);
		}
	}
}
