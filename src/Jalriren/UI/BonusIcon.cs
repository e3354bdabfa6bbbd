/*
 * Shows a unit's bonus as a tiered icon texture with a value label. Awake loads eight textures
 * from Resources and subscribes to every Update to pulse the label's alpha. SetBonusIcon hides
 * both parts for a null unit, a player unit or a zero bonus; otherwise SetBonusIconFromBonusValue
 * picks the tier. Below 1000, the texture tier changes at 250, 500 and 750 and the number is
 * shown. From 1000 up, the label reads "極" and star textures change at 1100, 1200 and 1240.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using UniRx.Triggers;
using System;
using UniRx;

namespace Jalriren.UI
{
	public class BonusIcon : MonoBehaviour
	{
		public float speed               = 3.0f;
		private const string BONUS_BRONZE = "Textures/BonusIcons/bonus_bronze";
		private const string BONUS_SILVER = "Textures/BonusIcons/bonus_silver";
		private const string BONUS_GOLD   = "Textures/BonusIcons/bonus_gold";
		private const string BONUS_RAINBOW = "Textures/BonusIcons/bonus_rainbow";
		private const string BONUS_BRONZE_STAR = "Textures/BonusIcons/bonus_bronze_star";
		private const string BONUS_SILVER_STAR = "Textures/BonusIcons/bonus_silver_star";
		private const string BONUS_GOLD_STAR = "Textures/BonusIcons/bonus_gold_star";
		private const string BONUS_RAINBOW_STAR = "Textures/BonusIcons/bonus_rainbow_star";

		private Texture2D _icon_bronze;
		private Texture2D _icon_silver;
		private Texture2D _icon_gold;
		private Texture2D _icon_rainbow;
		private Texture2D _icon_bronze_star;
		private Texture2D _icon_silver_star;
		private Texture2D _icon_gold_star;
		private Texture2D _icon_rainbow_star;

		private RawImage  _iconImage;
		private GameObject _bonusTextGO;
		private Text      _bonusText;

		void Awake()
		{
			_iconImage = GetComponent<RawImage>();
			// The label's GameObject is kept so SetBonusIcon can hide the whole text object, not
			// just its color.
			_bonusTextGO = transform.FindDeep("BonusValue", true);
			_bonusText = _bonusTextGO.GetComponent<Text>();
			LoadTextures();

			this.UpdateAsObservable()
				.Select(_ => Time.time * 3.0f)
				.Subscribe(a => {
					// 1 + 0.5·cos(3t) runs from 0.5 to 1.5, and the cap below holds it at 1 for
					// half of each cycle of about 2.1 s, so the label only dips to half alpha.
					var b = 1.0f + Mathf.Cos(a) * 0.5f;
					if(b > 1.0f) b = 1.0f;
					_bonusText.color = new Color(1.0f, 1.0f, 1.0f, b);
				});
		}

		private void LoadTextures()
		{
			_icon_bronze = Resources.Load<Texture2D>(BONUS_BRONZE);
			_icon_silver = Resources.Load<Texture2D>(BONUS_SILVER);
			_icon_gold   = Resources.Load<Texture2D>(BONUS_GOLD);
			_icon_rainbow = Resources.Load<Texture2D>(BONUS_RAINBOW);
			_icon_bronze_star = Resources.Load<Texture2D>(BONUS_BRONZE_STAR);
			_icon_silver_star = Resources.Load<Texture2D>(BONUS_SILVER_STAR);
			_icon_gold_star = Resources.Load<Texture2D>(BONUS_GOLD_STAR);
			_icon_rainbow_star = Resources.Load<Texture2D>(BONUS_RAINBOW_STAR);
		}

		public void SetBonusIcon( UnitVO unitVO )
		{
			if (unitVO == null || unitVO.player_unit_flg || unitVO.bonus_total == 0)
			{
				_iconImage.enabled = false;
				_bonusTextGO.SetActive(false);
				return;
			}
			_iconImage.enabled = true;
			_bonusTextGO.SetActive(true);
			SetBonusIconFromBonusValue(unitVO.bonus_total);
		}

		public void SetBonusIconFromBonusValue( int bonus )
		{
			// Checked from the highest threshold down, so each bonus hits the first tier it
			// reaches: 1150 gives "極" with the silver star, and 800 gives "800" with the rainbow
			// icon.
			if(bonus >= 1240) {
				_bonusText.text = "極";
				_iconImage.texture = _icon_rainbow_star;
			}else if(bonus >= 1200) {
				_bonusText.text = "極";
				_iconImage.texture = _icon_gold_star;
			}else if(bonus >= 1100) {
				_bonusText.text = "極";
				_iconImage.texture = _icon_silver_star;
			}else if(bonus >= 1000) {
				_bonusText.text = "極";
				_iconImage.texture = _icon_bronze_star;
			}else if(bonus >= 750) {
				_bonusText.text = bonus.ToString();
				_iconImage.texture = _icon_rainbow;
			}else if(bonus >= 500) {
				_bonusText.text = bonus.ToString();
				_iconImage.texture = _icon_gold;
			}else if(bonus >= 250) {
				_bonusText.text = bonus.ToString();
				_iconImage.texture = _icon_silver;
			}
			else {
				// Everything under 250, including negative values, uses the bronze icon and shows
				// the number.
				_bonusText.text = bonus.ToString();
				_iconImage.texture = _icon_bronze;
			}
		}
	}
}
