/*
 * One tappable row in the merit ability lists. SetData stores the ability and the unit's current
 * merit exp, fills in the name, level, gauge and cost, picks a background material by whether the
 * ability is magic, and dims the row when AbleToGain says it can't be raised. AbleToGain and
 * AbleToLose check only the row's own data, and the caller adds the check of the total against its
 * maximum. A tap forwards the stored ability and this transform to onClick.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Jalriren.UI;
using Jalriren.UI.ListItem;
using Jalriren.Util;
using Jalriren.VO;

using Scenes.ExpeditionMenu.Battle;

namespace Scenes.UnitMenu.MeritAbilitiesList
{
	public class MeritAbilitiesListItem : ListItemBase, IPointerClickHandler
	{
		/// <summary>
		/// Assigned by the owning scene; if it is left null, a tap does nothing.
		/// </summary>
		public Action<MeritActiveAbilityVO, Transform> onClick;
		public Material _skillColorMaterial;
		public Material _magicColorMaterial;

		/// <summary>
		/// The unit's merit exp as of the last SetData call; AbleToGain compares the cost against
		/// it.
		/// </summary>
		private int _haveMeritExp;

		private MeritActiveAbilityVO _meritActiveAbilityVO;

		public MeritActiveAbilityVO meritActiveAbilityVO
		{
			get{ return _meritActiveAbilityVO; }
		}

		/// <summary>
		/// Sets the data.
		/// </summary>
		/// <param name="meritActiveAbilityVO">Merit active ability vO.</param>
		/// <param name="haveMeritExp">Have merit exp.</param>
		/// <param name="skillIcon">Skill icon.</param>
		/// <param name="skillIconAsset">Skill icon asset.</param>
		public void SetData(MeritActiveAbilityVO meritActiveAbilityVO, int haveMeritExp, Texture2D skillIcon, SkillIconAsset skillIconAsset)
		{
			// Both fields are set before AbleToGain is called further down, which reads them.
			_meritActiveAbilityVO = meritActiveAbilityVO;
			_haveMeritExp = haveMeritExp;

			Image itemBG = base.transform.GetComponent<Image>();
			Text abilityName = base.transform.FindDeep("AbilityNameText", true).GetComponent<Text>();
			Text requirePoint = base.transform.FindDeep("RequirePointValue", true).GetComponent<Text>();
			Text meritLevel = base.transform.FindDeep("MeritLevelValue", true).GetComponent<Text>();
			GameObject meritLevelGauge = base.transform.FindDeep("MeritLevelGauge", true);
			GameObject blackFilter = base.transform.FindDeep("BlackFilter", true);
			
			abilityName.text = meritActiveAbilityVO.currentAbility.name + " " + meritActiveAbilityVO.currentAbility.level_label;
			// Levels are shown one-based: merit_level 2 with max_level 4 shows 3/5, and the gauge
			// fills 2/4 = 0.5.
			meritLevel.text = (meritActiveAbilityVO.merit_level + 1).ToString() + "/" + (meritActiveAbilityVO.max_level + 1).ToString();
			meritLevelGauge.FindDeep("Gauge").GetComponent<Image>().fillAmount = (float)meritActiveAbilityVO.merit_level / (float)meritActiveAbilityVO.max_level;
			requirePoint.text = meritActiveAbilityVO.cost.ToString();

			// Magic abilities use _magicColorMaterial, and all others use _skillColorMaterial.
			if(meritActiveAbilityVO.currentAbility.magic_flg)
			{
				itemBG.material = _magicColorMaterial;
			}
			else
			{
				itemBG.material = _skillColorMaterial;
			}

			Color defaultColor;
			// A row that can't be raised gets the black filter and its cost texts in a fixed hex
			// color; otherwise the filter is off and the texts are white.
			if(AbleToGain())
			{
				blackFilter.GetComponent<Image>().enabled
					= false;

				defaultColor = Color.white;
				base.transform.FindDeep("RequirePointTitle", true).GetComponent<Text>().color = defaultColor;
				requirePoint.color = defaultColor;
			}
			else
			{
				blackFilter.GetComponent<Image>().enabled
					= true;

				defaultColor = Utils.ConvertHexToColor(0xFF4E4EFFU);
				base.transform.FindDeep("RequirePointTitle", true).GetComponent<Text>().color = defaultColor;
				requirePoint.color = defaultColor;
			}
			
			base.transform.FindDeep("SkillIcon", true).GetComponent<SkillIcon>().SetData(_meritActiveAbilityVO.currentAbility, skillIcon, skillIconAsset);
		}

		/// <summary>
		/// 心技体総量、最大量は呼び出し元が判断しているので、関係のない項目だけを返す
		/// </summary>
		/// <returns><c>true</c>, if gain was abled, <c>false</c> otherwise.</returns>
		public bool AbleToGain()
		{
			// Blocked when the cost exceeds the held exp (cost 100 with exp 80 fails, while equal
			// values pass) or when the level has already reached max_level.
			if(meritActiveAbilityVO.cost > _haveMeritExp) return false;
			if(meritActiveAbilityVO.merit_level >= meritActiveAbilityVO.max_level) return false;
			return true;
		}

		/// <summary>
		/// 心技体総量、最大量は呼び出し元が判断しているので、関係のない項目だけを返す
		/// </summary>
		/// <returns><c>true</c>, if lose was abled, <c>false</c> otherwise.</returns>
		public bool AbleToLose()
		{
			// A level of 0 or below cannot be lowered.
			if(meritActiveAbilityVO.merit_level <= 0) return false;
			return true;
		}

		/// <summary>
		/// Raises the pointer click event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerClick(PointerEventData eventData)
		{
			if(onClick != null)
			{
				onClick(_meritActiveAbilityVO, base.transform);
			}
		}

		/// <summary>
		/// Destroies the game object.
		/// </summary>
		public void DestroyGameObject()
		{
			Destroy(this.gameObject);
		}
	}
}
