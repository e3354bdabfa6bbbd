/*
 * Shows one unit's details on the raid result screen: the unit card with the player name, the name
 * of each equipped item, and the set active abilities placed into fixed skill slots. Initialize
 * stores the unit, a texture dictionary keyed by image path and a skill icon asset, then fills the
 * three sections in order. Every texture lookup uses the dictionary indexer, so the face icon path
 * and the icon path of each set ability must be present as keys.
 */
using System.Collections.Generic;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Scenes.ExpeditionMenu.Result
{
	public class RaidResultUnitDetailWindow : WindowBase
	{
		private UnitVO _unitVO;

		private Dictionary<string, Texture2D> _textures;

		private global::Scenes.ExpeditionMenu.Battle.SkillIconAsset _asset;

		[SerializeField]
		private GameObject _unitInfoGO;

		[SerializeField]
		private GameObject _weaponGO;

		[SerializeField]
		private GameObject _shieldGO;

		[SerializeField]
		private GameObject _armGO;

		[SerializeField]
		private GameObject _armorGO;

		[SerializeField]
		private GameObject _lower_partGO;

		[SerializeField]
		private GameObject _accessoryGO;

		[SerializeField]
		private GameObject[] _skillGOs;

		/// <summary>
		/// Maps an ability's index to a position in _skillGOs, so index 11 goes to slot 4 and index
		/// 31 to slot 10. An index that isn't listed maps to -1 and fills no slot.
		/// </summary>
		private List<int> _icon_position = new List<int> { 1, 2, 3, 4, 11, 12, 13, 14, 21, 22, 31, 32 };

		public void Initialize(UnitVO unitVO, Dictionary<string, Texture2D> textures, global::Scenes.ExpeditionMenu.Battle.SkillIconAsset asset)
		{
			_unitVO = unitVO;
			_textures = textures;
			_asset = asset;
			SetUnitInfo();
			SetEquipmentInfo();
			SetActiveAbilitiesInfo();
		}

		private void SetUnitInfo()
		{
			_unitInfoGO.GetComponent<UnitInfoGameObject>().SetData(_unitVO, _textures[_unitVO.face_icon_image_path]);
			_unitInfoGO.FindDeep("PlayerNameText").GetComponent<Text>().text = _unitVO.player_name;
		}

		private void SetEquipmentInfo()
		{
			// An empty equipment slot shows a fixed placeholder string instead of a name.
			_weaponGO.FindDeep("Name").GetComponent<Text>().text = ((_unitVO.weapon != null) ? _unitVO.weapon.name : "装備していません");
			_shieldGO.FindDeep("Name").GetComponent<Text>().text = ((_unitVO.shield != null) ? _unitVO.shield.name : "装備していません");
			_armGO.FindDeep("Name").GetComponent<Text>().text = ((_unitVO.arm != null) ? _unitVO.arm.name : "装備していません");
			_armorGO.FindDeep("Name").GetComponent<Text>().text = ((_unitVO.armor != null) ? _unitVO.armor.name : "装備していません");
			_lower_partGO.FindDeep("Name").GetComponent<Text>().text = ((_unitVO.lower_part != null) ? _unitVO.lower_part.name : "装備していません");
			_accessoryGO.FindDeep("Name").GetComponent<Text>().text = ((_unitVO.accessory != null) ? _unitVO.accessory.name : "装備していません");
		}

		private void SetActiveAbilitiesInfo()
		{
			Dictionary<int, ActiveAbilityVO> dictionary = new Dictionary<int, ActiveAbilityVO>();
			IEnumerable<ActiveAbilityVO> source = _unitVO.active_abilities.Where((ActiveAbilityVO a) => a.is_set);
			foreach (ActiveAbilityVO item in source)
			{
				// Dictionary.Add throws on a repeated key. Two set abilities that map to the same
				// slot, including two unlisted indexes that both map to -1, therefore stop this
				// method.
				dictionary.Add(_icon_position.IndexOf(item.index), item);
			}
			for (int i = 0; i < _skillGOs.Length; i++)
			{
				// A filled slot gets its icon and level label, and its lock is hidden; an empty
				// slot hides only the skill icon.
				if (dictionary.ContainsKey(i))
				{
					_skillGOs[i].FindDeep("SkillIcon").GetComponent<SkillIcon>().SetData(dictionary[i], _textures[dictionary[i].icon_image_path], _asset);
					_skillGOs[i].FindDeep("LevelText").GetComponent<Text>().text = dictionary[i].level_label;
					_skillGOs[i].FindDeep("IconLock").SetActive(false);
				}
				else
				{
					_skillGOs[i].FindDeep("SkillIcon").SetActive(false);
				}
			}
		}

		public void OnClickCloseButton()
		{
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			Object.Destroy(base.gameObject);
		}
	}
}
