/*
 * Shows a unit face as a plain icon with a job-coloured frame and no tap handling. Awake caches
 * both children, and Initialize sets the texture and colour.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	public class UnitFaceIconNonLongTap : MonoBehaviour
	{
		private RawImage _unitIconRawImage;
		private GameObject _frameGO;

		private void Awake ()
		{
			_unitIconRawImage = transform.FindDeep ("IconImage", true).GetComponent<RawImage> ();
			_frameGO = this.transform.FindDeep ("Frame", true);
		}

		public void Initialize (UnitVO unitVO, Texture2D unitTexture = null)
		{
			SetUnitIcon (unitTexture);
			SetJobKindColor (unitVO.job_kind);
		}

		public void SetUnitIcon (Texture2D texture)
		{
			if (_unitIconRawImage != null) {
				_unitIconRawImage.texture = texture;
			}
		}

		public void SetJobKindColor (int jobKindType)
		{
			// フレームの色変更
			if (_frameGO != null) {
				// jobKindType indexes UIConstValues.COLOR_JOB directly, so it must be within that
				// array's range.
				_frameGO.GetComponent<Image> ().color = UI.UIConstValues.COLOR_JOB [jobKindType];
			}
		}
	}
}
