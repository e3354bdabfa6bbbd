/*
 * Shows per-stat differences between two units, or between two pieces of equipment, on a detail
 * panel. Awake caches the three value groups (base, offense, defense) by name, so it must run
 * before either public compare method. Each compare method feeds 23 stat pairs into
 * SetDiffTwoStatuses. That method finds the Text and optional BlinkGraphic on the named child,
 * then shows a signed difference or hides the entry when the two values match.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.UI
{
	public class DiffDetailStatuses : MonoBehaviour
	{
		/// <summary>
		/// Index 0 holds the base-status values, 1 the offense attributes and 2 the defense
		/// attributes; both compare methods address the groups only by these indices.
		/// </summary>
		Transform[] _detailStatuses = new Transform[3];
		
		private void Awake()
		{
			// Each group is found by name anywhere below this object, and its direct child
			// MainValues is kept; the individual value labels are not cached and are looked up by
			// name again on every compare call.
			_detailStatuses[0] = transform.FindDeep("BaseStatuses").transform.FindChild("MainValues");
			_detailStatuses[1] = transform.FindDeep("OffenseStatuses").transform.FindChild("MainValues");
			_detailStatuses[2] = transform.FindDeep("DefenseStatuses").transform.FindChild("MainValues");
		}

		//ユニットのステータス比較
		public void SetDiffTwoUnitVOs(UnitVO targetUnitVO, UnitVO compareUnitVO)
		{

			//ベースステータス
			SetDiffTwoStatuses(_detailStatuses[0].FindChild("HpValue"), targetUnitVO.hp, compareUnitVO.hp);
		    // The first argument is the reference side: a positive difference means targetUnitVO's
		    // value is higher than compareUnitVO's.
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("MpValue") ,targetUnitVO.mp ,compareUnitVO.mp);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("StrengthValue") ,targetUnitVO.strength,compareUnitVO.strength);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("IntellectValue") ,targetUnitVO.intellect ,compareUnitVO.intellect);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("AgilityValue") ,targetUnitVO.agility ,compareUnitVO.agility);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("DexterityValue") ,targetUnitVO.dexterity ,compareUnitVO.dexterity);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("MindValue") ,targetUnitVO.mind ,compareUnitVO.mind);
		    
			//攻撃属性
			SetDiffTwoStatuses(_detailStatuses[1].FindChild("StrikeValue"), targetUnitVO.offense_attr1, compareUnitVO.offense_attr1);
			// Offense labels map to attribute fields by fixed numbers: Strike 1, Slash 2, Stub 3,
			// Fire 10, Water 11, Wind 12, Holy 20, Curse 21; the defense group and the equipment
			// method use the same mapping.
			SetDiffTwoStatuses(_detailStatuses[1].FindChild("SlashValue") ,targetUnitVO.offense_attr2 ,compareUnitVO.offense_attr2);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("StubValue"), targetUnitVO.offense_attr3, compareUnitVO.offense_attr3);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("FireValue"), targetUnitVO.offense_attr10, compareUnitVO.offense_attr10);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("WaterValue"), targetUnitVO.offense_attr11, compareUnitVO.offense_attr11);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("WindValue"), targetUnitVO.offense_attr12, compareUnitVO.offense_attr12);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("HolyValue"), targetUnitVO.offense_attr20, compareUnitVO.offense_attr20);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("CurseValue") ,targetUnitVO.offense_attr21 ,compareUnitVO.offense_attr21);
		    
		    //防御属性
			SetDiffTwoStatuses(_detailStatuses[2].FindChild("StrikeValue"), targetUnitVO.defense_attr1, compareUnitVO.defense_attr1);
		    // Defense labels reuse the offense child names, so the same name resolves to a
		    // different label depending on which group index it is looked up under.
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("SlashValue"), targetUnitVO.defense_attr2, compareUnitVO.defense_attr2);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("StubValue"), targetUnitVO.defense_attr3, compareUnitVO.defense_attr3);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("FireValue"), targetUnitVO.defense_attr10, compareUnitVO.defense_attr10);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("WaterValue"), targetUnitVO.defense_attr11, compareUnitVO.defense_attr11);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("WindValue"), targetUnitVO.defense_attr12, compareUnitVO.defense_attr12);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("HolyValue"), targetUnitVO.defense_attr20, compareUnitVO.defense_attr20);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("CurseValue"), targetUnitVO.defense_attr21, compareUnitVO.defense_attr21);
		}

		//装備のステータス比較
		public void SetDiffTwoEquipmentVOs(EquipmentVO targetEquipmentVO, EquipmentVO compareEquipmentVO)
		{
		    
			//ベースステータス
			SetDiffTwoStatuses(_detailStatuses[0].FindChild("HpValue"), targetEquipmentVO.hp, compareEquipmentVO.hp);
		    // Same label and field layout as the unit comparison, read from the two EquipmentVO
		    // objects instead.
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("MpValue") ,targetEquipmentVO.mp ,compareEquipmentVO.mp);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("StrengthValue") ,targetEquipmentVO.strength,compareEquipmentVO.strength);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("IntellectValue") ,targetEquipmentVO.intellect ,compareEquipmentVO.intellect);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("AgilityValue") ,targetEquipmentVO.agility ,compareEquipmentVO.agility);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("DexterityValue") ,targetEquipmentVO.dexterity ,compareEquipmentVO.dexterity);
		    SetDiffTwoStatuses(_detailStatuses[0].FindChild("MindValue") ,targetEquipmentVO.mind ,compareEquipmentVO.mind);
		    
			//攻撃属性
			SetDiffTwoStatuses(_detailStatuses[1].FindChild("StrikeValue"), targetEquipmentVO.offense_attr1, compareEquipmentVO.offense_attr1);
			SetDiffTwoStatuses(_detailStatuses[1].FindChild("SlashValue") ,targetEquipmentVO.offense_attr2 ,compareEquipmentVO.offense_attr2);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("StubValue"), targetEquipmentVO.offense_attr3, compareEquipmentVO.offense_attr3);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("FireValue"), targetEquipmentVO.offense_attr10, compareEquipmentVO.offense_attr10);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("WaterValue"), targetEquipmentVO.offense_attr11, compareEquipmentVO.offense_attr11);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("WindValue"), targetEquipmentVO.offense_attr12, compareEquipmentVO.offense_attr12);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("HolyValue"), targetEquipmentVO.offense_attr20, compareEquipmentVO.offense_attr20);
		    SetDiffTwoStatuses(_detailStatuses[1].FindChild("CurseValue") ,targetEquipmentVO.offense_attr21 ,compareEquipmentVO.offense_attr21);
		    
		    //防御属性
			SetDiffTwoStatuses(_detailStatuses[2].FindChild("StrikeValue"), targetEquipmentVO.defense_attr1, compareEquipmentVO.defense_attr1);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("SlashValue"), targetEquipmentVO.defense_attr2, compareEquipmentVO.defense_attr2);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("StubValue"), targetEquipmentVO.defense_attr3, compareEquipmentVO.defense_attr3);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("FireValue"), targetEquipmentVO.defense_attr10, compareEquipmentVO.defense_attr10);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("WaterValue"), targetEquipmentVO.defense_attr11, compareEquipmentVO.defense_attr11);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("WindValue"), targetEquipmentVO.defense_attr12, compareEquipmentVO.defense_attr12);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("HolyValue"), targetEquipmentVO.defense_attr20, compareEquipmentVO.defense_attr20);
		    SetDiffTwoStatuses(_detailStatuses[2].FindChild("CurseValue"), targetEquipmentVO.defense_attr21, compareEquipmentVO.defense_attr21);
		}

		//引数二つのステータス差を出力、targetStatusesは基準ステータス(ともに装備の数値or、ともに付近スキルの数値)
		private void SetDiffTwoStatuses(Transform tra, int targetStatuses, int compareStatuses)
		{
			// Both components are taken from the same child; the Text is required, while the
			// BlinkGraphic may be absent and is then skipped.
			Text statusText = tra.GetComponent<Text>();
			BlinkGraphic blink = tra.GetComponent<BlinkGraphic>();
			
	        // Worked example: target 120 and compare 100 take this branch and show +20; target 80
	        // and compare 100 take the next branch and show -20; equal values hide the label.
	        if (targetStatuses > compareStatuses)
	        {
	            statusText.enabled = true;
	            // The sign is written explicitly because Mathf.Abs drops it, so the label never
	            // shows a doubled sign.
	            statusText.text = "+" + (Mathf.Abs(targetStatuses - compareStatuses)).ToString();
	            // Increases and decreases each get their own fixed color, given as a packed RGBA
	            // hex value.
	            statusText.color = Utils.ConvertHexToColor(0x38FF41FF);
	            //点滅
	            if (blink != null)
	            {
	                blink.enabled = true;
	                // Initialize is called again on every call that shows a difference, so the
	                // blink is set up afresh whenever a comparison is refreshed.
	                blink.Initialize();
	            }
	        }
	        else if (targetStatuses < compareStatuses)
	        {
	            statusText.enabled = true;
	            statusText.text = "-" + (Mathf.Abs(targetStatuses - compareStatuses)).ToString();
	            statusText.color = Utils.ConvertHexToColor(0xFF414EFF);
	            //点滅
	            if (blink != null)
	            {
	                blink.enabled = true;
	                blink.Initialize();
	            }
	        }
	        else
	        {
	            // Equal values disable the label instead of writing +0, and the blink left over
	            // from an earlier comparison is switched off.
	            statusText.enabled = false;
	            //点滅
	            if (blink != null)
	            {
				    blink.enabled = false;
	            }
	        }
	    }

	}
}
