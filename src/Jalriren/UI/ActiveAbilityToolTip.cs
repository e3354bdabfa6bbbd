/*
 * Fills an active ability tooltip from an ActiveAbilityVO by locating named children with FindDeep
 * and writing their text and images. Build creates the object from the manager's prefab and runs
 * Initialize once. After that, Update resizes the content every frame from the heights of the five
 * sections.
 */
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
namespace Jalriren.UI {
	
	public class ActiveAbilityToolTip : ToolTipBase
	{
		private const float BUFFER_HEIGHT = 50f;
		private GameObject _activeAbilityName;
		private AttributeIconsComplex _attributeIconsComplex;
		private GameObject _statuses;
		private GameObject _descriptionText;
		private GameObject _expInfo;
		
		private ActiveAbilityVO _activeAbilityVO;
		
		public ActiveAbilityToolTip ()
		{
		}
		
		/// <summary>
		/// Reads the prefab from ToolTipManager, so the manager's Awake must have run.
		/// </summary>
		public static ActiveAbilityToolTip Build (ActiveAbilityVO activeAbilityVO, bool shikihime_flg = true)
		{
			GameObject prefab = ToolTipManager.activeAbilityToolTipPrefab;
			
			ActiveAbilityToolTip tooltip = ((GameObject)UnityEngine.Object.Instantiate (prefab)).GetComponent<ActiveAbilityToolTip> ();
			
			tooltip.Initialize (activeAbilityVO, shikihime_flg);
			return tooltip;
		}
		
		private void Initialize (ActiveAbilityVO activeAbilityVO, bool shikihime_flg)
		{
			_activeAbilityVO = activeAbilityVO;
			_activeAbilityName = transform.FindDeep ("ActiveAbilityName").gameObject;
			_attributeIconsComplex = transform.FindDeep ("AttributeIconsComplex").GetComponent<AttributeIconsComplex> ();
			_statuses = transform.FindDeep ("Statuses").gameObject;
			_descriptionText = transform.FindDeep ("DescriptionText").gameObject;
			_expInfo = transform.FindDeep ("ExpInfo").gameObject;
			
			_attributeIconsComplex.SetAttr (_activeAbilityVO.bonus1_attrs, _activeAbilityVO.bonus2_attrs, _activeAbilityVO.bonus3_attrs);
			 // A custom name is shown as it is. When the name equals kind_name, the level label is
			 // appended after a space.
			 if(_activeAbilityVO.name!=_activeAbilityVO.kind_name){
				_activeAbilityName.FindDeep ("ActiveAbilityNameText").GetComponent<Text> ().text = _activeAbilityVO.name;
			} else {
				
				_activeAbilityName.FindDeep ("ActiveAbilityNameText").GetComponent<Text> ().text = _activeAbilityVO.kind_name+" "+_activeAbilityVO.level_label;
			}
			
			// Kind 30 lists every entry of dual_abilities as numbered lines, so two entries give
			// "1:A" and "2:B" separated by a newline, for both effect and target.
			if (_activeAbilityVO.ability_kind == 30) {
				string effectText = string.Empty;
				string targetText = string.Empty;
				
				for (int i = 0; i < _activeAbilityVO.dual_abilities.Count; i++) {
					
					if (i == 0) {
						effectText += (i + 1) + ":" + _activeAbilityVO.dual_abilities [i].ability_kind_label ();
						targetText += (i + 1) + ":" + _activeAbilityVO.dual_abilities [i].ability_target_label ();
					} else {
						effectText += "\n" + (i + 1) + ":" + _activeAbilityVO.dual_abilities [i].ability_kind_label ();
						targetText += "\n" + (i + 1) + ":" + _activeAbilityVO.dual_abilities [i].ability_target_label ();
					}
				}
				
				_statuses.FindDeep ("Effect").FindDeep ("Text").GetComponent<Text> ().text = effectText;
				_statuses.FindDeep ("Target").FindDeep ("Text").GetComponent<Text> ().text = targetText;
			} else {
				_statuses.FindDeep ("Effect").FindDeep ("Text").GetComponent<Text> ().text = _activeAbilityVO.ability_kind_label ();
				_statuses.FindDeep ("Target").FindDeep ("Text").GetComponent<Text> ().text = _activeAbilityVO.ability_target_label ();
			}
			
			_statuses.FindDeep ("RequireMp").FindDeep ("Value").GetComponent<Text> ().text = _activeAbilityVO.mp.ToString ();
			// The recast seconds are followed by a fixed unit suffix.
			_statuses.FindDeep ("Recast").FindDeep ("Value").GetComponent<Text> ().text = _activeAbilityVO.recast_sec + "秒";
			Text conditionText = _statuses.FindDeep ("Condition").FindDeep ("Text").GetComponent<Text> ();
			conditionText.text = ActiveAbilityDef.GetEquipmentType (_activeAbilityVO.equipment_type);
			
			_descriptionText.GetComponent<Text> ().text = _activeAbilityVO.description;
			
			// Exp
			var masters = Core.App.core.activeAbilityExpMasters;
			float progress = 0f;
			_expInfo.FindDeep ("SkillLevelText").GetComponent<Text> ().text = "Lv." + _activeAbilityVO.level;
			// The master table maps a level to an exp threshold. ExpText shows the exp still
			// needed for the next level, or "0" when no next level exists.
			if (masters.Keys.Contains (_activeAbilityVO.level + 1)) {
				
				_expInfo.FindDeep ("ExpText").GetComponent<Text> ().text = (masters [_activeAbilityVO.level + 1] - _activeAbilityVO.exp).ToString ();
			} else {
				
				_expInfo.FindDeep ("ExpText").GetComponent<Text> ().text = "0";
			}
			
			if ((_activeAbilityVO != null) && masters.Keys.Contains (_activeAbilityVO.level + 1)) 
			{
				// Progress is the share of the current level's span already earned. For example,
				// with level 2, masters[2] = 100, masters[3] = 250 and exp 160, it gives 60 / 150
				// = 0.4. The table must contain the current level whenever it contains the next
				// one, and at the top level the bar stays at 0.
				progress = (float)(_activeAbilityVO.exp-masters[_activeAbilityVO.level]) / (float)(masters [_activeAbilityVO.level + 1] - masters [_activeAbilityVO.level]);
			}
			_expInfo.FindDeep ("ExpImage").GetComponent<Image> ().fillAmount = progress;
		}
		
		/// <summary>
		/// Uses the fields set by Initialize. The total is recomputed every frame so that Content
		/// tracks the sections as their text sizes settle.
		/// </summary>
		private void Update ()
		{
			float height;
			
			height = ((RectTransform)_activeAbilityName.transform).sizeDelta.y 
				+ ((RectTransform)_attributeIconsComplex.transform).sizeDelta.y 
				+ ((RectTransform)_statuses.transform).sizeDelta.y 
				+ ((RectTransform)_descriptionText.transform).sizeDelta.y 
				+ ((RectTransform)_expInfo.transform).sizeDelta.y;
			transform.FindDeep ("Content").GetComponent<LayoutElement> ().preferredHeight = height + BUFFER_HEIGHT;
		}
		
		public override void DisposeToolTip ()
		{
			base.DisposeToolTip ();
			// Runs at the end of the close animation, so each tooltip instance is used once.
			Destroy (gameObject);
		}
	}
}
