/*
 * Fills a unit summary panel from a UnitVO: name, job, level, ability level sum, experience,
 * rarity, merit experience and status icons. Awake finds the child objects by name once. SetData
 * then writes each one that exists, so one component serves prefabs that include only some of
 * these children.
 */
using UnityEngine;
using Jalriren.VO;
using UnityEngine.UI;
using Jalriren.Util;
using Jalriren.SceneController;

namespace Jalriren.UI
{
    public class UnitInfoGameObject : MonoBehaviour
    {
        private UnitVO _unitVO;

        /// <summary>
        /// Returns the unit last passed to SetData, or null before the first call.
        /// </summary>
        public UnitVO unitVO
        {
            get
            {
                return _unitVO;
            }
        }

        private GameObject _unitFaceIconSimple;
		private GameObject _jobKindIcon;
        private GameObject _charNameText;
        private GameObject _jobNameText;
        private GameObject _levelValue;
        private GameObject _activeAbilityLevelValueGO;
        private GameObject _expGauge;
        private GameObject _expValue;
        private GameObject _rarityStars;
        private GameObject _meritExpValue;
        private GameObject _inPartyIconGO;
		private GameObject _travelingIconGO;
		private GameObject _lockIconGO;
		private GameObject _bonusIconGO;
		private GameObject _inChangeGO;


        void Awake()
        {
            // Any lookup may return null when the prefab lacks that child, which is why SetData
            // checks each field before use.
            _unitFaceIconSimple = this.transform.FindDeep("UnitFaceIconSimple", true);
            _charNameText = this.transform.FindDeep("CharNameText", true);
            _jobNameText = this.transform.FindDeep("JobNameText", true);
            _jobKindIcon = this.transform.FindDeep("JobKindIcon", true);
            _levelValue = this.transform.FindDeep("LevelValue", true);
            _activeAbilityLevelValueGO = this.transform.FindDeep("SkillLevelValue", true);
            _expGauge = this.transform.FindDeep("ExpGauge", true);
            _expValue = this.transform.FindDeep("ExpValue", true);
            _rarityStars = this.transform.FindDeep("RarityStars", true);
            _meritExpValue = this.transform.FindDeep("MeritExpValue", true);
            _inPartyIconGO = this.FindDeep("InPartyIcon", true);
			_bonusIconGO = this.FindDeep("BonusIcon", true);
			_inChangeGO = this.FindDeep ("InChange", true);
        }

        public void SetData(UnitVO unitVO, Texture2D texture = null)
        {
            _unitVO = unitVO;

            // The face icon is refreshed only when a texture is supplied; otherwise it keeps what
            // it showed before.
            if (texture != null && _unitFaceIconSimple != null)
            {
                _unitFaceIconSimple.GetComponent<UnitFaceIcon>().Initialize(_unitVO, texture);
            }

            // A null unitVO blanks the text fields. The experience label then falls back to "0/0"
            // and the gauge to 0.
            if (_charNameText != null)
            {
                _charNameText.GetComponent<Text>().text = unitVO == null ? string.Empty : unitVO.name;
            }

            if (_jobNameText != null)
            {
                _jobNameText.GetComponent<Text>().text = unitVO == null ? string.Empty : unitVO.job_name;
            }

			if (_jobKindIcon != null)
			{
				_jobKindIcon.GetComponent<JobKindIcon>().SetJobKindIcon(unitVO);
			}

            if (_levelValue != null)
            {
                _levelValue.GetComponent<Text>().text = unitVO == null ? string.Empty : ("Lv." + unitVO.job_level.ToString());
            }

			if (_activeAbilityLevelValueGO != null)
			{
				_activeAbilityLevelValueGO.GetComponent<Text>().text = unitVO == null ? string.Empty : ("SLv:" + unitVO.GetActiveAbilityLevelSum().ToString());
			}

            if (_expValue != null)
            {
                _expValue.GetComponent<Text>().text = unitVO == null ? "0/0" : (unitVO.exp.ToString() + "/" + unitVO.next_exp.ToString());
            }

            if (_expGauge != null)
            {
                // The cast to float avoids integer division: 30 of 120 gives 0.25 here, where int
                // division would give 0.
                _expGauge.GetComponent<Image>().fillAmount = unitVO == null ? (float)0 : (float)unitVO.exp / (float)unitVO.next_exp; 
            }

            // Rarity is left untouched for a null unit. When the InChange object exists, units for
            // which IsAvatar is true show it instead of the stars.
            if (_rarityStars != null && unitVO != null)
            {
				//変化ユニットはランダム表示
				if(_inChangeGO != null)
				{
					if(unitVO.IsAvatar ())
					{
						_inChangeGO.SetActive (true);
						_rarityStars.SetActive (false);
					}
					else
					{
						_inChangeGO.SetActive (false);
						_rarityStars.SetActive (true);
						_rarityStars.GetComponent<RarityStars>().InstantiateRarityStars(unitVO.rarity);
					}
				}else{
					_rarityStars.SetActive (true);
					_rarityStars.GetComponent<RarityStars>().InstantiateRarityStars(unitVO.rarity);
				}
            }

            if (_meritExpValue != null)
            {
                _meritExpValue.GetComponent<Text>().text = unitVO == null ? (0).ToString() : Utils.ConvertIntegerToCommaString(unitVO.merit_exp);
            }

            if (_inPartyIconGO != null)
            {
                _inPartyIconGO.SetActive(_unitVO != null && _unitVO.in_party);
            }

			// Like the job kind icon, the bonus icon receives unitVO even when it is null, leaving
			// that case to its own method.
			if (_bonusIconGO != null)
			{
				_bonusIconGO.GetComponent<BonusIcon>().SetBonusIcon(unitVO);
			}
        }

		/// <summary>
		/// Rewrites whatever the name text currently holds, so it must be called after SetData to
		/// act on the unit's name.
		/// </summary>
		public void SetCharNameVertical()
		{
			Text _charNameCompornent = _charNameText.GetComponent<Text>();
			string name = _charNameCompornent.text;
			if(_charNameText != null)
			{
				_charNameCompornent.text = Utils.ConvertVerticalText(name);
			}
		}
    }
}
