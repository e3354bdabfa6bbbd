/*
 * Fills a unit face icon with the portrait texture, a frame tinted by the unit's job kind, and a
 * level label such as "Lv.12" for a job_level of 12. Each step returns quietly when its named
 * child or component is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.VO;

namespace Scenes.Shared
{
	public class FaceIcon : MonoBehaviour
	{
		public void Init(UnitVO unitVO, Texture2D faceIconTexture) {
			SetFaceIcon(faceIconTexture);
			SetFrame(unitVO);
			SetLevel(unitVO);
		}
			
		void SetFaceIcon(Texture faceIconTexture) {
			GameObject imageGO = gameObject.FindDeep("IconImage");
			if (imageGO == null) {
				return;
			}
			RawImage rawImage = imageGO.GetComponent<RawImage>();
			if (rawImage == null) {
				return;
			}
			rawImage.texture = faceIconTexture;
		}

		void SetFrame(UnitVO unitVO) {
			GameObject frameGO = gameObject.FindDeep("Frame");
			if (frameGO == null) {
				return;
			}
			// job_kind indexes the COLOR_JOB table directly, so it must lie within that table's
			// range.
			SetImageColor(frameGO, UIConstValues.COLOR_JOB[unitVO.job_kind]);
		}

		void SetLevel(UnitVO unitVO) {
			GameObject levelTextGO = gameObject.FindDeep("LevelText");
			if (levelTextGO == null) {
				return;
			}
			Text levelText = levelTextGO.GetComponent<Text>();
			if (levelText == null) {
				return;
			}
			levelText.text = "Lv." + unitVO.job_level;
		}

		/// <summary>
		/// Prefers a RawImage and falls back to an Image, so the frame can use either component.
		/// </summary>
		static void SetImageColor(GameObject go, Color color) {
			RawImage rawImage = go.GetComponent<RawImage>();
			if (rawImage != null) {
				rawImage.color = color;
				return;
			}
			Image image = go.GetComponent<Image>();
			if (image != null) {
				image.color = color;
			}
		}
	}
}
