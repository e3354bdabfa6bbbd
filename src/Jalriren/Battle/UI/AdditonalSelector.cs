/*
 * Shows a panel of target buttons, ordered by each ally's party position, and hides it again. Show
 * suspends the target manager and takes the list from the given BattleTarget. It sorts the entries
 * and sets up one TargetSelectButton per entry, switching off the buttons it doesn't need. Hide is
 * the counterpart of Show: it resumes the target manager, restores the tab menus, removes the
 * target mask and skill info, and disposes every button.
 */
using UnityEngine;
using System.Linq;
using Jalriren.Core;
using Jalriren.Battle.UI;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Battle.Unit;


namespace Jalriren.Battle.UI {
	public class AdditonalSelector : MonoBehaviour {

		public BattleUIManager battleUIManager;
        public UnityEngine.UI.Button cancelButton;
        public TargetSelectButton[] buttonList;

        private BattleTarget _battleTarget; 


        public void Show(BattleTarget a_battletarget, UnitVO a_invokeUnitVO) {

        battleUIManager.targetManager.Suspend();
        Debug.Log("[AddtionalSelector.Show] called");

            gameObject.SetActive(true);

            _battleTarget = a_battletarget;



            var list = _battleTarget.GetTargetList();
            // Each entry's sort key is its party position. The party is looked up by player id,
            // then by battle index. If neither lookup finds a party, the key is 99, which sorts
            // after every real position.
            var toList = from low in list
                         let num = 99 // setting big value default to managed as after
                         let uvo = low.allyUnitVO
                         let partyvo = BattlePartyVO.FindByPlayerId(uvo.player_id) ?? BattlePartyVO.FindByBattleIndex(uvo.battle_index)
                         let pos_index = (partyvo != null) ? BattleUnitManager.GetPositionIndex(partyvo, uvo.current_party_index - 1) : num
                         select new { low = low, index = pos_index };



        // OrderBy is a stable sort, so entries with equal keys, such as several at 99, keep their
        // original list order.
        var result = toList.OrderBy(i => i.index).Select(i => i.low).ToList();






        for (int i = 0; i < buttonList.Length; i++) {

            var button = buttonList[i];

            // If there are more targets than buttons, the extra targets get no button.
            if (i < result.Count) {
            button.gameObject.SetActive(true);              

            button.Init(battleUIManager.panelManager, battleUIManager.faceIcons, result[i], a_invokeUnitVO);
				
			} else {
				button.gameObject.SetActive(false);
			}
			
		}
			
	}
		
	public void Hide() {

            battleUIManager.targetManager.Resume();

            gameObject.SetActive(false);

            _battleTarget = null;

            battleUIManager.ShowTabMenus();
            battleUIManager.HideTargetMask();
            battleUIManager.skillInfo.Hide();

            foreach (TargetSelectButton tb in buttonList){
                tb.Dispose();
            }
		}
	}



}
