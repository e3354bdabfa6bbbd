/*
 * Shows a dialog listing the abilities one unit learned on a level-up result, one row per ability.
 * Build instantiates the prefab and fills it at once, adding active rows, then passive rows, then
 * heroine passive rows under the same parent, and plays a sound when done. Long-tapping a row
 * opens the matching tooltip, and Dispose destroys the whole dialog object.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Scenes.ExpeditionMenu.Result
{
	public class LearnedAbilitiesDialog : WindowBase
	{
		[SerializeField]
		private GameObject _itemPrefab;

		[SerializeField]
		private GameObject _itemParent;

		/// <summary>
		/// The prefab must carry a LearnedAbilitiesDialog component; otherwise GetComponent returns
		/// null and the Initialize call throws.
		/// </summary>
		public static LearnedAbilitiesDialog Build(GameObject prefab, LevelUpResultUnitVO unitVO)
		{
			LearnedAbilitiesDialog component = Object.Instantiate(prefab).GetComponent<LearnedAbilitiesDialog>();
			component.Initialize(unitVO);
			return component;
		}

		private void Initialize(LevelUpResultUnitVO unitVO)
		{
			// Null entries are skipped. Each row's long-tap closure captures the ability of its
			// own iteration, so every row opens its own tooltip.
			foreach (ActiveAbilityVO ability in unitVO.learnedActiveAbilityVOs)
			{
				if (ability == null)
				{
					continue;
				}
				Transform transform = Object.Instantiate(_itemPrefab).transform;
				transform.FindDeep("AbilityNameText").GetComponent<Text>().text = ability.name;
				// Passing false to SetParent keeps the prefab's local layout rather than its world
				// position.
				transform.SetParent(_itemParent.transform, false);
				transform.GetComponent<Jalriren.UI.LongTap>().onLongTap = delegate
				{
					OnLongTapActiveAbilityListItem(ability);
				};
			}
			foreach (PassiveAbilityVO ability2 in unitVO.learnedPassiveAbilityVOs)
			{
				if (ability2 == null)
				{
					continue;
				}
				Transform transform2 = Object.Instantiate(_itemPrefab).transform;
				transform2.FindDeep("AbilityNameText").GetComponent<Text>().text = ability2.name;
				transform2.SetParent(_itemParent.transform, false);
				transform2.GetComponent<Jalriren.UI.LongTap>().onLongTap = delegate
				{
					OnLongTapPassiveAbilityListItem(ability2);
				};
			}
			// Holds the kinds already shown, so heroine passives get one row per kind. The row
			// name comes from the App.core.passiveAbilityVOs entry with that kind, not from the
			// learned entry. For example, learned kinds 5, 5, 7 give two rows if both kinds exist
			// there, and a kind with no entry gives no row.
			List<int> list = new List<int>();
			foreach (PassiveAbilityVO learnedHeroinePassiveAbilityVO in unitVO.learnedHeroinePassiveAbilityVOs)
			{
				if (learnedHeroinePassiveAbilityVO == null || list.Contains(learnedHeroinePassiveAbilityVO.kind))
				{
					continue;
				}
				PassiveAbilityVO passiveAbilityVO = App.core.passiveAbilityVOs.FirstOrDefault((PassiveAbilityVO a) => a.kind == learnedHeroinePassiveAbilityVO.kind);
				if (passiveAbilityVO == null)
				{
					continue;
				}
				list.Add(learnedHeroinePassiveAbilityVO.kind);
				Transform transform3 = Object.Instantiate(_itemPrefab).transform;
				Text component = transform3.FindDeep("AbilityNameText").GetComponent<Text>();
				component.text = passiveAbilityVO.name;
				// Heroine rows get a fixed text colour that the other rows in this dialog don't
				// set.
				component.color = Jalriren.Util.Utils.ConvertHexToColor(956252671u);
				transform3.SetParent(_itemParent.transform, false);
				transform3.GetComponent<Jalriren.UI.LongTap>().onLongTap = delegate
				{
					OnLongTapPassiveAbilityListItem(passiveAbilityVO);
				};
			}
			GetComponent<SEContainer>().PlaySE();
		}

		protected override void Dispose()
		{
			base.Dispose();
			Object.Destroy(base.gameObject);
		}

		public void OnClickCloseButton()
		{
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
	}
}
