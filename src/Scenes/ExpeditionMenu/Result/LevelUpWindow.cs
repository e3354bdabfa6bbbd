/*
 * Fills the level-up window for one unit with the old and new level, the unit card, the current
 * detailed statuses with per-status gains, and the abilities learned. Initialize stores all of its
 * inputs in fields first and then runs the Set steps in order, because each step reads those
 * fields. It starts the level-up effect last. Ability rows are active, then passive, then heroine
 * passives deduplicated by kind, and each has a long-tap tooltip. Closing clears all effects, and
 * Dispose destroys the rows, drops the stored references and destroys the window.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Scenes.ExpeditionMenu.Result
{
	public class LevelUpWindow : WindowBase
	{
		/// <summary>
		/// Expected to hold the unit after leveling, since SetLevelInfo treats its job_level as the
		/// new level.
		/// </summary>
		private UnitVO _unitVO;

		/// <summary>
		/// Number of levels gained; SetLevelInfo subtracts it from job_level to get the old level.
		/// </summary>
		private int _levelUpTimes;

		/// <summary>
		/// Per-status gains; only positive values appear in the diff overlay.
		/// </summary>
		private DetailStatusesVO _diffVO;

		private List<ActiveAbilityVO> _learnedActiveAbilityVOs;

		private List<PassiveAbilityVO> _learnedPassiveAbilityVOs;

		private List<PassiveAbilityVO> _learnedHeroinePassiveAbilityVOs;

		private Texture2D _unitIconTexture;

		[SerializeField]
		private GameObject _levelupEffectPrefab;

		[SerializeField]
		private GameObject _learnedAbilitiesListItemPrefab;

		[SerializeField]
		private GameObject _learnedAbilitiesScrollViewGO;

		[SerializeField]
		private Text _oldLevelText;

		[SerializeField]
		private Text _newLevelText;

		[SerializeField]
		private GameObject _unitInfoGO;

		[SerializeField]
		private GameObject _detailsStatusesGO;

		[SerializeField]
		private GameObject _diffStatusesGO;

		/// <summary>
		/// The fields must be set before the Set calls below, because each of those calls reads
		/// them. The three lists must not be null, since InstantiateLearnedAbilitiesListItems
		/// enumerates them directly.
		/// </summary>
		public void Initialize(UnitVO unitVO, int levelUpTimes, DetailStatusesVO diffVO, List<ActiveAbilityVO> learnedActiveAbilityVOs, List<PassiveAbilityVO> learnedPassiveAbilityVOs, List<PassiveAbilityVO> learnedHeroinePassiveAbilityVOs, Texture2D unitIconTexture)
		{
			_unitVO = unitVO;
			_levelUpTimes = levelUpTimes;
			_diffVO = diffVO;
			_learnedActiveAbilityVOs = learnedActiveAbilityVOs;
			_learnedPassiveAbilityVOs = learnedPassiveAbilityVOs;
			_learnedHeroinePassiveAbilityVOs = learnedHeroinePassiveAbilityVOs;
			_unitIconTexture = unitIconTexture;
			SetLevelInfo();
			SetUnitInfo();
			SetDetailStatuses();
			InstantiateLearnedAbilitiesListItems();
			// OnClickCloseButton later removes this effect through ClearAllEffects.
			EffectManager.PlayEffect(_levelupEffectPrefab, null, false);
		}

		private void SetUnitInfo()
		{
			_unitInfoGO.GetComponent<UnitInfoGameObject>().SetData(_unitVO, _unitIconTexture);
			// player_unit_flg picks one of two fixed label strings for the same Text object.
			if (_unitVO.player_unit_flg)
			{
				_unitInfoGO.FindDeep("Label").FindDeep("Text").GetComponent<Text>().text = "主人公";
			}
			else
			{
				_unitInfoGO.FindDeep("Label").FindDeep("Text").GetComponent<Text>().text = "式姫";
			}
		}

		private void SetLevelInfo()
		{
			// The old level is derived: job_level 12 with levelUpTimes 3 shows Lv.9, then Lv.12.
			_oldLevelText.text = "Lv." + (_unitVO.job_level - _levelUpTimes);
			_newLevelText.text = "Lv." + _unitVO.job_level;
		}

		private void SetDetailStatuses()
		{
			// The detailed panel shows the current statuses built from the UnitVO. The gains then
			// go into the separate _diffStatusesGO, which uses matching child names.
			_detailsStatusesGO.GetComponent<DetailStatuses>().Initialize(DetailStatusesVO.BuildDetailStatusesVOFromUnitVO(_unitVO), null, 0);
			SetDiffStatuses();
		}

		private void SetDiffStatuses()
		{
			// Each line pairs one diff field with a Text found by group and child name. The
			// offense and defense groups reuse the same child names, so the group lookup is what
			// tells them apart.
			SetDiffStatusesColor(_diffVO.hp, _diffStatusesGO.FindDeep("BaseStatuses", true).FindDeep("HpValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.mp, _diffStatusesGO.FindDeep("BaseStatuses", true).FindDeep("MpValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.strength, _diffStatusesGO.FindDeep("BaseStatuses", true).FindDeep("StrengthValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.intellect, _diffStatusesGO.FindDeep("BaseStatuses", true).FindDeep("IntellectValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.agility, _diffStatusesGO.FindDeep("BaseStatuses", true).FindDeep("AgilityValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.dexterity, _diffStatusesGO.FindDeep("BaseStatuses", true).FindDeep("DexterityValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.mind, _diffStatusesGO.FindDeep("BaseStatuses", true).FindDeep("MindValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.offense_attr1, _diffStatusesGO.FindDeep("OffenseStatuses", true).FindDeep("StrikeValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.offense_attr2, _diffStatusesGO.FindDeep("OffenseStatuses", true).FindDeep("SlashValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.offense_attr3, _diffStatusesGO.FindDeep("OffenseStatuses", true).FindDeep("StubValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.offense_attr10, _diffStatusesGO.FindDeep("OffenseStatuses", true).FindDeep("FireValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.offense_attr11, _diffStatusesGO.FindDeep("OffenseStatuses", true).FindDeep("WaterValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.offense_attr12, _diffStatusesGO.FindDeep("OffenseStatuses", true).FindDeep("WindValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.offense_attr20, _diffStatusesGO.FindDeep("OffenseStatuses", true).FindDeep("HolyValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.offense_attr21, _diffStatusesGO.FindDeep("OffenseStatuses", true).FindDeep("CurseValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.defense_attr1, _diffStatusesGO.FindDeep("DefenseStatuses", true).FindDeep("StrikeValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.defense_attr2, _diffStatusesGO.FindDeep("DefenseStatuses", true).FindDeep("SlashValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.defense_attr3, _diffStatusesGO.FindDeep("DefenseStatuses", true).FindDeep("StubValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.defense_attr10, _diffStatusesGO.FindDeep("DefenseStatuses", true).FindDeep("FireValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.defense_attr11, _diffStatusesGO.FindDeep("DefenseStatuses", true).FindDeep("WaterValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.defense_attr12, _diffStatusesGO.FindDeep("DefenseStatuses", true).FindDeep("WindValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.defense_attr20, _diffStatusesGO.FindDeep("DefenseStatuses", true).FindDeep("HolyValue", true).GetComponent<Text>());
			SetDiffStatusesColor(_diffVO.defense_attr21, _diffStatusesGO.FindDeep("DefenseStatuses", true).FindDeep("CurseValue", true).GetComponent<Text>());
		}

		private void SetDiffStatusesColor(int param, Text targetText)
		{
			// Only gains are shown: 3 becomes "+3" in a fixed colour, while 0 or a negative value
			// clears the text. The colour is set only on the positive branch, so a cleared text
			// keeps whatever colour it had.
			if (param > 0)
			{
				targetText.text = "+" + param;
				targetText.color = Jalriren.Util.Utils.ConvertHexToColor(956252671u);
			}
			else
			{
				targetText.text = string.Empty;
			}
		}

		private void InstantiateLearnedAbilitiesListItems()
		{
			foreach (ActiveAbilityVO learnedActiveAbilityVO in _learnedActiveAbilityVOs)
			{
				if (learnedActiveAbilityVO == null)
				{
					continue;
				}
				// A per-iteration copy, so each row's closure opens the tooltip for its own
				// ability.
				ActiveAbilityVO tmpVO = learnedActiveAbilityVO;
				Transform transform = Object.Instantiate(_learnedAbilitiesListItemPrefab).transform;
				transform.FindDeep("AbilityNameText").GetComponent<Text>().text = learnedActiveAbilityVO.name;
				transform.SetParent(_learnedAbilitiesScrollViewGO.transform, false);
				transform.GetComponent<Jalriren.UI.LongTap>().onLongTap = delegate
				{
					OnLongTapActiveAbilityListItem(tmpVO);
				};
			}
			foreach (PassiveAbilityVO learnedPassiveAbilityVO in _learnedPassiveAbilityVOs)
			{
				if (learnedPassiveAbilityVO == null)
				{
					continue;
				}
				PassiveAbilityVO tmpVO = learnedPassiveAbilityVO;
				Transform transform = Object.Instantiate(_learnedAbilitiesListItemPrefab).transform;
				Text component = transform.FindDeep("AbilityNameText").GetComponent<Text>();
				component.text = learnedPassiveAbilityVO.name;
				transform.SetParent(_learnedAbilitiesScrollViewGO.transform, false);
				transform.GetComponent<Jalriren.UI.LongTap>().onLongTap = delegate
				{
					OnLongTapPassiveAbilityListItem(tmpVO);
				};
			}
			// One row per heroine passive kind, named from the App.core.passiveAbilityVOs entry
			// for that kind and tinted with the fixed colour. A kind is recorded only after that
			// entry is found.
			List<int> list = new List<int>();
			foreach (PassiveAbilityVO learnedHeroinePassiveAbilityVO in _learnedHeroinePassiveAbilityVOs)
			{
				if (learnedHeroinePassiveAbilityVO == null || list.Contains(learnedHeroinePassiveAbilityVO.kind))
				{
					continue;
				}
				PassiveAbilityVO tmpVO = App.core.passiveAbilityVOs.FirstOrDefault((PassiveAbilityVO a) => a.kind == learnedHeroinePassiveAbilityVO.kind);
				if (tmpVO == null)
				{
					continue;
				}
				list.Add(learnedHeroinePassiveAbilityVO.kind);
				Transform transform2 = Object.Instantiate(_learnedAbilitiesListItemPrefab).transform;
				Text component = transform2.FindDeep("AbilityNameText").GetComponent<Text>();
				component.text = tmpVO.name;
				component.color = Jalriren.Util.Utils.ConvertHexToColor(956252671u);
				transform2.SetParent(_learnedAbilitiesScrollViewGO.transform, false);
				transform2.GetComponent<Jalriren.UI.LongTap>().onLongTap = delegate
				{
					OnLongTapPassiveAbilityListItem(tmpVO);
				};
			}
		}

		public void OnClickCloseButton()
		{
			// Clears every running effect, including the level-up effect started in Initialize,
			// before the close animation.
			EffectManager.ClearAllEffects();
			AnimationClose();
		}

		private void OnLongTapActiveAbilityListItem(ActiveAbilityVO vo)
		{
			ActiveAbilityToolTip toolTip = ActiveAbilityToolTip.Build(vo, true);
			ToolTipManager.Open(toolTip, false);
		}

		private void OnLongTapPassiveAbilityListItem(PassiveAbilityVO vo)
		{
			PassiveAbilityToolTip toolTip = PassiveAbilityToolTip.Build(vo);
			ToolTipManager.Open(toolTip, false);
		}

		protected override void Dispose()
		{
			base.Dispose();
			// Destroys the ability rows, along with any other children of the scroll view object.
			// Object.Destroy takes effect at the end of the frame, so enumerating the transform
			// while destroying does not skip children.
			foreach (Transform item in _learnedAbilitiesScrollViewGO.transform)
			{
				Object.Destroy(item.gameObject);
			}
			_unitVO = null;
			_diffVO = null;
			_learnedActiveAbilityVOs = null;
			_learnedPassiveAbilityVOs = null;
			_learnedHeroinePassiveAbilityVOs = null;
			Object.DestroyObject(base.gameObject);
		}
	}
}
