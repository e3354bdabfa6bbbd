using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.Battle.Unit;
using Jalriren.Util;
using Jalriren.VO;

namespace Jalriren.Battle.UI
{
	/// <summary>
	/// The skill panels of the battle menu: one ActionPanel per unit of the player's party, the one
	/// of the selected unit shown, and the target selector shared by them.
	/// </summary>
	public class PanelManager : MonoBehaviour
	{
		public GameObject prefabActionPanel;
		public GameObject prefabActionButton;
		public GameObject prefabEsotericaButton;
		public TargetSelector targetSelector;

		/// <summary>Runs after a skill has been cast on a target.</summary>
		public System.Action<BattleTargetLow> OnCastAction;

		private BattleUIManager _battleUIManager;
		private List<ActionPanel> _actionPanelList = new List<ActionPanel>();

		public List<ActionPanel> actionPanelList { get { return _actionPanelList; } }
		public ActionPanel currentActionPanel { get; private set; }

		public BattleUIManager GetUIMnaager()
		{
			return _battleUIManager;
		}

		public void Init(List<OwnBattleUnit> a_ownBattleUnitList, BattleUIManager a_battleUIManager)
		{
			_battleUIManager = a_battleUIManager;
			Dispose();
			foreach (OwnBattleUnit unit in a_ownBattleUnitList)
			{
				AddPanel(unit.unitVO);
			}
			targetSelector.Init(a_battleUIManager.skillInfo);
		}

		ActionPanel AddPanel(UnitVO a_unitVO)
		{
			ActionPanel panel = Instantiate(prefabActionPanel).GetComponent<ActionPanel>();
			panel.transform.SetParent(transform, false);
			panel.Init(_battleUIManager, a_unitVO);
			panel.gameObject.SetActive(false);
			_actionPanelList.Add(panel);
			return panel;
		}

		void RemovePanel(ActionPanel a_panel)
		{
			_actionPanelList.Remove(a_panel);
			Destroy(a_panel.gameObject);
			if (currentActionPanel == a_panel) currentActionPanel = null;
		}

		/// <summary>Shows the panel of the unit (sliding in) and hides the others.</summary>
		public void SelectPanel(UnitVO a_unitVO)
		{
			currentActionPanel = FindPanel(a_unitVO.battle_index);
			_actionPanelList.ForEach(panel => panel.gameObject.SetActive(panel == currentActionPanel));
			if (currentActionPanel != null) currentActionPanel.SlideIn();
		}

		ActionPanel FindPanel(int a_battle_index)
		{
			return _actionPanelList.FirstOrDefault(panel => panel.unitVO.battle_index == a_battle_index);
		}

		/// <summary>The unit has acted.</summary>
		public void Action(UnitVO a_unitVO)
		{
			ActionPanel panel = FindPanel(a_unitVO.battle_index);
			if (panel != null) panel.Action();
		}

		public void CastAction(BattleTargetLow a_targetLow)
		{
			_battleUIManager.CastAction(a_targetLow);
			if (OnCastAction != null) OnCastAction(a_targetLow);
		}

		public void ClearOnCastAction()
		{
			OnCastAction = null;
		}

		/// <summary>Marks the unit the skill was cast on as the current target.</summary>
		public void SetTargetMark(BattleTargetLow a_targetLow)
		{
			_battleUIManager.targetManager.SetTarget(a_targetLow);
		}

		public void ShowSKillInfo(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO, Texture2D a_icon)
		{
			_battleUIManager.skillInfo.Show(a_unitVO, a_activeAbilityVO, a_icon);
		}

		/// <summary>
		/// Two slots were swapped: a unit that moved into the party (slots 0-4) gets a panel, a unit
		/// that moved to the carrier loses its panel. A battle index of -1 is an empty slot.
		/// </summary>
		public void ChangePanel(int a_slotNo, int a_battle_index, int b_slotNo, int b_battle_index)
		{
			SetPanel(a_battle_index, !ChangeUnitUtil.IsCarrierParty(b_slotNo));
			SetPanel(b_battle_index, !ChangeUnitUtil.IsCarrierParty(a_slotNo));
			if (currentActionPanel == null && _actionPanelList.Count > 0)
			{
				SelectPanel(_actionPanelList[0].unitVO);
			}
		}

		void SetPanel(int a_battle_index, bool a_inParty)
		{
			if (a_battle_index == -1) return;
			ActionPanel panel = FindPanel(a_battle_index);
			if (a_inParty && panel == null)
			{
				OwnBattleUnit unit = _battleUIManager.battleUnitManager.FindOwnBattleUnit(a_battle_index);
				if (unit != null) AddPanel(unit.unitVO);
			}
			else if (!a_inParty && panel != null)
			{
				RemovePanel(panel);
			}
		}

		public void Dispose()
		{
			_actionPanelList.ToList().ForEach(RemovePanel);
			currentActionPanel = null;
		}
	}
}
