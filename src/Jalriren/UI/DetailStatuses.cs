/*
 * Fills three status panels (base, offense, defense) with a unit's numbers from a
 * DetailStatusesVO, optionally checked against a second VO for comparison. The current display
 * type, 0 to 2, is passed to every VO getter and picks which figure is shown, and an optional
 * label names that mode. Initialize sets data and mode and draws everything; SwitchDisplayStatuses
 * cycles the mode and redraws; ClearAllInfo drops both VOs and blanks the panels. Panels are
 * located once in Awake, and each value is written through child objects named after the status
 * plus Value or Title.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.UI {
	public class DetailStatuses : MonoBehaviour {

		private DetailStatusesVO _detailStatusesVO;
		private DetailStatusesVO _compareDetailStatusesVO;
		
		/// <summary>
		/// Selects which figure each VO getter returns: 0, 1 or 2, matching the three labels set in
		/// Initialize. Mode 1 is the only one in which capped values are marked.
		/// </summary>
		private int _displayStatusType = 0;
		public int displayStatusType{
			get{
				return _displayStatusType;
			}
		}

		/// <summary>
		/// Indexed 0 base, 1 offense, 2 defense; filled in Awake and used without checks by every
		/// Set method and ClearAllStatus.
		/// </summary>
		private GameObject[] _detailStatuses = new GameObject[3];
		/// <summary>
		/// Stays null when there is no DisplayTypeSwitch child, and then the mode label is simply
		/// not updated.
		/// </summary>
		private Text _displayStatusTypeText;

		private void Awake(){
			_detailStatuses[0] = this.FindDeep("BaseStatuses", false);
			_detailStatuses[1] = this.FindDeep("OffenseStatuses", false);
			_detailStatuses[2] = this.FindDeep("DefenseStatuses", false);
			var detailSwitchGO = this.FindDeep("DisplayTypeSwitch", false);
			if(detailSwitchGO != null){
				_displayStatusTypeText = detailSwitchGO.FindDeep("Text", false).GetComponent<Text>();
			}
		}

		/// <summary>
		/// The mode and both VOs are stored before the null check. A null main VO therefore leaves
		/// the panels as they were, but still sets the mode that SwitchDisplayStatuses advances
		/// from. A mode outside 0 to 2 leaves the label text unchanged.
		/// </summary>
		public void Initialize(DetailStatusesVO detailStatusesVO, DetailStatusesVO compareDetailStatusesVO = null, int defaultDisplayStatusType = 0){
			
			_displayStatusType = defaultDisplayStatusType;
			
			_detailStatusesVO = detailStatusesVO;
			_compareDetailStatusesVO = compareDetailStatusesVO;
			if(_detailStatusesVO == null){ return; }

			SetBaseStatus();
			SetOffenseStatus();
			SetDefenseStatus();
			if(_displayStatusTypeText == null){ return; }
			switch (_displayStatusType){
				case 0: _displayStatusTypeText.text = "表示切替:合計";
					break;
				case 1: _displayStatusTypeText.text = "表示切替:ボーナス";
					break;
				case 2: _displayStatusTypeText.text = "表示切替:心技体";
					break;
			}
		}
		
		/// <summary>
		/// With a comparison VO, each row is colored against the matching value from it, but the
		/// cap always comes from the main VO. Status names must match child objects with Value and
		/// Title suffixes, e.g. HpValue and HpTitle.
		/// </summary>
		private void SetBaseStatus(){
			if(_compareDetailStatusesVO == null){
				SetText(_detailStatuses[0], "Hp",       _detailStatusesVO.Hp(_displayStatusType), _detailStatusesVO.bonus_cap_hp);
				SetText(_detailStatuses[0], "Mp",       _detailStatusesVO.Mp(_displayStatusType), _detailStatusesVO.bonus_cap_mp);
				SetText(_detailStatuses[0], "Strength", _detailStatusesVO.Strength(_displayStatusType), _detailStatusesVO.bonus_cap_strength);
				SetText(_detailStatuses[0], "Intellect",_detailStatusesVO.Intellect(_displayStatusType), _detailStatusesVO.bonus_cap_intellect);
				SetText(_detailStatuses[0], "Agility",  _detailStatusesVO.Agility(_displayStatusType), _detailStatusesVO.bonus_cap_agility);
				SetText(_detailStatuses[0], "Dexterity",_detailStatusesVO.Dexterity(_displayStatusType), _detailStatusesVO.bonus_cap_dexterity);
				SetText(_detailStatuses[0], "Mind",     _detailStatusesVO.Mind(_displayStatusType), _detailStatusesVO.bonus_cap_mind);
			}else{
				SetComparedText(_detailStatuses[0], "Hp",       _detailStatusesVO.Hp(_displayStatusType), _compareDetailStatusesVO.Hp(_displayStatusType), _detailStatusesVO.bonus_cap_hp);
				SetComparedText(_detailStatuses[0], "Mp",       _detailStatusesVO.Mp(_displayStatusType), _compareDetailStatusesVO.Mp(_displayStatusType), _detailStatusesVO.bonus_cap_mp);
				SetComparedText(_detailStatuses[0], "Strength", _detailStatusesVO.Strength(_displayStatusType), _compareDetailStatusesVO.Strength(_displayStatusType), _detailStatusesVO.bonus_cap_strength);
				SetComparedText(_detailStatuses[0], "Intellect",_detailStatusesVO.Intellect(_displayStatusType), _compareDetailStatusesVO.Intellect(_displayStatusType), _detailStatusesVO.bonus_cap_intellect);
				SetComparedText(_detailStatuses[0], "Agility",  _detailStatusesVO.Agility(_displayStatusType), _compareDetailStatusesVO.Agility(_displayStatusType), _detailStatusesVO.bonus_cap_agility);
				SetComparedText(_detailStatuses[0], "Dexterity",_detailStatusesVO.Dexterity(_displayStatusType), _compareDetailStatusesVO.Dexterity(_displayStatusType), _detailStatusesVO.bonus_cap_dexterity);
				SetComparedText(_detailStatuses[0], "Mind",     _detailStatusesVO.Mind(_displayStatusType), _compareDetailStatusesVO.Mind(_displayStatusType), _detailStatusesVO.bonus_cap_mind);
			}
		}

		/// <summary>
		/// The eight offense rows map to the VO's numbered attributes 1, 2, 3, 10, 11, 12, 20 and
		/// 21. SetDefenseStatus uses the same row names and numbers, told apart only by the parent
		/// panel.
		/// </summary>
		private void SetOffenseStatus(){
			if(_compareDetailStatusesVO == null){
				SetText(_detailStatuses[1], "Strike",    _detailStatusesVO.OffenseAttr1(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr1);
				SetText(_detailStatuses[1], "Slash",     _detailStatusesVO.OffenseAttr2(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr2);
				SetText(_detailStatuses[1], "Stub",      _detailStatusesVO.OffenseAttr3(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr3);
				SetText(_detailStatuses[1], "Fire",      _detailStatusesVO.OffenseAttr10(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr10);
				SetText(_detailStatuses[1], "Water",     _detailStatusesVO.OffenseAttr11(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr11);
				SetText(_detailStatuses[1], "Wind",      _detailStatusesVO.OffenseAttr12(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr12);
				SetText(_detailStatuses[1], "Holy",      _detailStatusesVO.OffenseAttr20(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr20);
				SetText(_detailStatuses[1], "Curse",     _detailStatusesVO.OffenseAttr21(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr21);
			}else{
				SetComparedText(_detailStatuses[1], "Strike",    _detailStatusesVO.OffenseAttr1(_displayStatusType),  _compareDetailStatusesVO.OffenseAttr1(_displayStatusType) , _detailStatusesVO.bonus_cap_offense_attr1);
				SetComparedText(_detailStatuses[1], "Slash",     _detailStatusesVO.OffenseAttr2(_displayStatusType),  _compareDetailStatusesVO.OffenseAttr2(_displayStatusType) , _detailStatusesVO.bonus_cap_offense_attr2);
				SetComparedText(_detailStatuses[1], "Stub",      _detailStatusesVO.OffenseAttr3(_displayStatusType),  _compareDetailStatusesVO.OffenseAttr3(_displayStatusType) , _detailStatusesVO.bonus_cap_offense_attr3);
				SetComparedText(_detailStatuses[1], "Fire",      _detailStatusesVO.OffenseAttr10(_displayStatusType),  _compareDetailStatusesVO.OffenseAttr10(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr10);
				SetComparedText(_detailStatuses[1], "Water",     _detailStatusesVO.OffenseAttr11(_displayStatusType),  _compareDetailStatusesVO.OffenseAttr11(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr11);
				SetComparedText(_detailStatuses[1], "Wind",      _detailStatusesVO.OffenseAttr12(_displayStatusType),  _compareDetailStatusesVO.OffenseAttr12(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr12);
				SetComparedText(_detailStatuses[1], "Holy",      _detailStatusesVO.OffenseAttr20(_displayStatusType),  _compareDetailStatusesVO.OffenseAttr20(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr20);
				SetComparedText(_detailStatuses[1], "Curse",     _detailStatusesVO.OffenseAttr21(_displayStatusType),  _compareDetailStatusesVO.OffenseAttr21(_displayStatusType), _detailStatusesVO.bonus_cap_offense_attr21);
			}
		}

		/// <summary>
		/// Same layout as SetOffenseStatus, reading the defense getters and defense caps into the
		/// third panel.
		/// </summary>
		private void SetDefenseStatus(){
			if(_compareDetailStatusesVO == null){
				SetText(_detailStatuses[2], "Strike",    _detailStatusesVO.DefenseAttr1(_displayStatusType), _detailStatusesVO.bonus_cap_defense_attr1);
				SetText(_detailStatuses[2], "Slash",     _detailStatusesVO.DefenseAttr2(_displayStatusType), _detailStatusesVO.bonus_cap_defense_attr2);
				SetText(_detailStatuses[2], "Stub",      _detailStatusesVO.DefenseAttr3(_displayStatusType), _detailStatusesVO.bonus_cap_defense_attr3);
				SetText(_detailStatuses[2], "Fire",      _detailStatusesVO.DefenseAttr10(_displayStatusType), _detailStatusesVO.bonus_cap_defense_attr10);
				SetText(_detailStatuses[2], "Water",     _detailStatusesVO.DefenseAttr11(_displayStatusType), _detailStatusesVO.bonus_cap_defense_attr11);
				SetText(_detailStatuses[2], "Wind",      _detailStatusesVO.DefenseAttr12(_displayStatusType), _detailStatusesVO.bonus_cap_defense_attr12);
				SetText(_detailStatuses[2], "Holy",      _detailStatusesVO.DefenseAttr20(_displayStatusType), _detailStatusesVO.bonus_cap_defense_attr20);
				SetText(_detailStatuses[2], "Curse",     _detailStatusesVO.DefenseAttr21(_displayStatusType), _detailStatusesVO.bonus_cap_defense_attr21);
			}else{
				SetComparedText(_detailStatuses[2], "Strike",    _detailStatusesVO.DefenseAttr1(_displayStatusType),  _compareDetailStatusesVO.DefenseAttr1(_displayStatusType) , _detailStatusesVO.bonus_cap_defense_attr1);
				SetComparedText(_detailStatuses[2], "Slash",     _detailStatusesVO.DefenseAttr2(_displayStatusType),  _compareDetailStatusesVO.DefenseAttr2(_displayStatusType) , _detailStatusesVO.bonus_cap_defense_attr2);
				SetComparedText(_detailStatuses[2], "Stub",      _detailStatusesVO.DefenseAttr3(_displayStatusType),  _compareDetailStatusesVO.DefenseAttr3(_displayStatusType) , _detailStatusesVO.bonus_cap_defense_attr3);
				SetComparedText(_detailStatuses[2], "Fire",      _detailStatusesVO.DefenseAttr10(_displayStatusType), _compareDetailStatusesVO.DefenseAttr10(_displayStatusType) , _detailStatusesVO.bonus_cap_defense_attr10);
				SetComparedText(_detailStatuses[2], "Water",     _detailStatusesVO.DefenseAttr11(_displayStatusType), _compareDetailStatusesVO.DefenseAttr11(_displayStatusType) ,_detailStatusesVO.bonus_cap_defense_attr11);
				SetComparedText(_detailStatuses[2], "Wind",      _detailStatusesVO.DefenseAttr12(_displayStatusType), _compareDetailStatusesVO.DefenseAttr12(_displayStatusType) , _detailStatusesVO.bonus_cap_defense_attr12);
				SetComparedText(_detailStatuses[2], "Holy",      _detailStatusesVO.DefenseAttr20(_displayStatusType), _compareDetailStatusesVO.DefenseAttr20(_displayStatusType) , _detailStatusesVO.bonus_cap_defense_attr20);
				SetComparedText(_detailStatuses[2], "Curse",     _detailStatusesVO.DefenseAttr21(_displayStatusType), _compareDetailStatusesVO.DefenseAttr21(_displayStatusType) , _detailStatusesVO.bonus_cap_defense_attr21);
			}	
		}

		/// <summary>
		/// Always white. The value gets a star prefix when IsReachedCap holds, e.g. in mode 1 a
		/// value of 50 with cap 50 shows ★50. The title is colored the same as the value.
		/// </summary>
		private void SetText(GameObject parent, string status_name, int origin_num, int bonus_cap){

			string display_text = string.Empty;
			Color display_text_color = default(Color);

			display_text_color = Color.white;

            if( IsReachedCap(origin_num, bonus_cap) ) {
				display_text = "★" + origin_num.ToString();
			}else{
				display_text = origin_num.ToString();
			}
            parent.FindDeep(status_name + "Value", true).GetComponent<Text>().text = display_text;
			parent.FindDeep(status_name + "Value", true).GetComponent<Text>().color = display_text_color;
			parent.FindDeep(status_name + "Title", true).GetComponent<Text>().color = display_text_color;
		}

		/// <summary>
		/// Only a main value strictly above the compared one is highlighted: green, or red when it
		/// also reaches the cap in mode 1, with no star in either case. Equal or lower values get
		/// SetText's white styling. For example, 120 against 100 shows a green 120, and 100 against
		/// 100 shows a white 100.
		/// </summary>
		private void SetComparedText(GameObject parent, string status_name, int origin_num, int compare_num, int bonus_cap){

			string display_text = string.Empty;
			Color display_text_color = default(Color);

			if (compare_num < origin_num) {
				display_text = origin_num.ToString ();
                if( IsReachedCap(origin_num, bonus_cap) ) {
					display_text_color = Color.red;
				} else {
					display_text_color = Color.green;
				}

			} else {
				display_text_color = Color.white;
				if( IsReachedCap(origin_num, bonus_cap) ) {               
                    display_text = "★" + origin_num.ToString();
				} else {
					display_text = origin_num.ToString ();
				}
			}
			parent.FindDeep(status_name + "Value", true).GetComponent<Text>().text = display_text;
			parent.FindDeep(status_name + "Value", true).GetComponent<Text>().color = display_text_color;
			parent.FindDeep(status_name + "Title", true).GetComponent<Text>().color = display_text_color;
		}

		public void SwitchDisplayStatuses(){

			// Cycles 0, 1, 2, 0; e.g. 2 becomes 3 % 3 = 0. An out-of-range mode from Initialize is
			// pulled back here, e.g. 5 becomes 0. The mode advances even when no data is set.
			_displayStatusType = (_displayStatusType + 1) % 3;

			if(_detailStatusesVO == null){ return; }
			SetBaseStatus();
			SetOffenseStatus();
			SetDefenseStatus();

			if(_displayStatusTypeText == null){ return; }
			switch (_displayStatusType){
				case 0: _displayStatusTypeText.text = "表示切替:合計";
					break;
				case 1: _displayStatusTypeText.text = "表示切替:ボーナス";
					break;
				case 2: _displayStatusTypeText.text = "表示切替:心技体";
					break;
			}
		}

		private bool IsReachedCap(int num, int max){
		    // Needs exact equality, so a value above the cap is not marked: 30 against cap 30 is
		    // true, but 31 against 30 is false. A cap of 0 never counts, and modes 0 and 2 never
		    // mark.
		    return (_displayStatusType == 1 && num == max && max != 0);
		}
		
		/// <summary>
		/// With both VOs null, a later SwitchDisplayStatuses only advances the mode until
		/// Initialize supplies data again.
		/// </summary>
		public void ClearAllInfo(){
			_detailStatusesVO = null;
			_compareDetailStatusesVO = null;
			
			ClearAllStatus();
		}
	
		private void ClearAllStatus(){
			// For each of the three panels, every direct child of its MainValues object is reset
			// to ー in white, and every direct child of its Title object is set to white. Each of
			// those children is expected to carry a Text.
			for(int detailStatusCategory = 0; detailStatusCategory < 3; detailStatusCategory++){
				foreach(Transform statusVal in _detailStatuses[detailStatusCategory].FindDeep("MainValues", true).transform){
					statusVal.GetComponent<Text>().text = "ー";
					statusVal.GetComponent<Text>().color = Color.white;
				}
				foreach(Transform statusKey in  _detailStatuses[detailStatusCategory].FindDeep("Title", true).transform){
					statusKey.GetComponent<Text>().color = Color.white;
				}
			}
		}
	}
}
