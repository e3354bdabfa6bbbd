/*
 * Styles a unit's job-name label by rarity. It writes the job name, then sets the gradient end
 * colors and the outline color, and, when a stripe image exists, assigns a stripe texture chosen
 * from the public textures. Awake must run first to look up the child objects; SetCharNameText
 * stores the unit and applies both text and style.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalriren.Util;
using Jalriren.VO;
using System;

namespace Jalriren.UI
{
	public class DecoratedJobNameText : MonoBehaviour
	{
		private UnitVO _unitVO;

		private Text _jobjNameText;
		private Outline _jobNameOutLine;
		private UIGradientColor _jobNameGradientColor;

		private RawImage _rarityStripeImage;

		public Texture _normalStripeSprite;
		public Texture _rareStripeSprite;
		public Texture _gekiRareStripeSprite;
		public Texture _tyoGekiRareStripeSprite;
		public Texture _legendStripeSprite;

		private GameObject _rarityStripeImageGO;

		public UnitVO unitVO
		{
			get { return _unitVO; }
		}
		private void Awake()
		{
			// The stripe image is optional, so SetCharNameText checks it for null; the components
			// on the job-name text object are used without a check.
			_rarityStripeImageGO = transform.FindDeep("RarityStripeImage", true);
			if ( _rarityStripeImageGO != null )
			{
				_rarityStripeImage = _rarityStripeImageGO.GetComponent<RawImage>();
			}

			var jobNameTextGO = transform.FindDeep("JobNameText", true);
			_jobjNameText = jobNameTextGO.GetComponent<Text>();
			_jobNameGradientColor = jobNameTextGO.GetComponent<UIGradientColor>();
			_jobNameOutLine = jobNameTextGO.GetComponent<Outline>();
		}

		/// <summary>
		/// When is_vertical is true, each ー is swapped for ｜ for vertical layout, e.g. スーパー becomes
		/// ス｜パ｜; otherwise the name is used as given.
		/// </summary>
		public void SetCharNameText(UnitVO unitVO, bool is_vertical = true)
		{
			_unitVO = unitVO;
			if(is_vertical){
				_jobjNameText.text = unitVO.job_name.Replace("ー", "｜");
			}else{
				_jobjNameText.text = unitVO.job_name;
			}
			
			// Rarities 0 to 4 share one style, and 6 and 7 share another. Rarity 8 and any value
			// not listed fall to the default branch, which repeats case 8's colors and stripe. The
			// outline color is the same in every branch.
			switch (_unitVO.rarity)
			{
				case 0://無し
				case 1://N
				case 2://HN
				case 3://R
				case 4://HR
					_jobNameGradientColor.colorLeft = Utils.ConvertHexToColor(0xfdb5a7ff);
					_jobNameGradientColor.colorRight = Utils.ConvertHexToColor(0xfff4dbff);
					_jobNameOutLine.effectColor = Utils.ConvertHexToColor(0x4e0404ff);
					if(_rarityStripeImage != null){
						_rarityStripeImage.texture = _normalStripeSprite;
					}
					break;
				case 5://レア
					_jobNameGradientColor.colorLeft = Utils.ConvertHexToColor(0xFFFFFFFF);
					_jobNameGradientColor.colorRight = Utils.ConvertHexToColor(0xF17791FF);
					_jobNameOutLine.effectColor = Utils.ConvertHexToColor(0x4e0404ff);
					if(_rarityStripeImage != null){
						_rarityStripeImage.texture = _rareStripeSprite;
					}
					break;
				case 6://激レア
				case 7://激SR
					_jobNameGradientColor.colorLeft = Utils.ConvertHexToColor(0xFFD972FF);
					_jobNameGradientColor.colorRight = Utils.ConvertHexToColor(0xFC6854FF);
					_jobNameOutLine.effectColor = Utils.ConvertHexToColor(0x4e0404ff);
					if(_rarityStripeImage != null){
						_rarityStripeImage.texture = _gekiRareStripeSprite;
					}
					break;
				case 8://超激レア  
					_jobNameGradientColor.colorLeft = Utils.ConvertHexToColor(0xFBF5FFFF);
					_jobNameGradientColor.colorRight = Utils.ConvertHexToColor(0xD48EFFFF);
					_jobNameOutLine.effectColor = Utils.ConvertHexToColor(0x4e0404ff);
					if(_rarityStripeImage != null){
						_rarityStripeImage.texture = _tyoGekiRareStripeSprite;
					}
					break;
				default:
					_jobNameGradientColor.colorLeft = Utils.ConvertHexToColor(0xFBF5FFFF);
					_jobNameGradientColor.colorRight = Utils.ConvertHexToColor(0xD48EFFFF);
					_jobNameOutLine.effectColor = Utils.ConvertHexToColor(0x4e0404ff);
					if(_rarityStripeImage != null){
						_rarityStripeImage.texture = _tyoGekiRareStripeSprite;
					}
					break;
			}
		}

	}
}
