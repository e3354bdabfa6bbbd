/*
 * Shows a unit card. SetData fills a job-name text and a RawImage texture from a UnitVO, or hides
 * the whole object when either input is missing. SetColor tints the image. Awake caches both
 * components, so it must run before either method is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;


namespace Jalriren.UI
{
	[RequireComponent(typeof(DecoratedJobNameText))]
	public class UnitPaper : MonoBehaviour
	{
		private DecoratedJobNameText _decoratedJobNameText;
		private RawImage _unitPaperImage;

		private void Awake ()
		{
			this._decoratedJobNameText = this.transform.FindDeep("DecoratedJobName").GetComponent<DecoratedJobNameText>();
			this._unitPaperImage = this.transform.GetComponent<RawImage>();
		}

		/// <summary>
		/// Both arguments default to null, so calling SetData() with no arguments hides the card.
		/// </summary>
		public void SetData(UnitVO unitVO = null, Texture2D texture = null)
		{
			if (unitVO == null || texture == null)
			{
				this.gameObject.SetActive(false);
				return;
			}

			this.gameObject.SetActive(true);
			this._decoratedJobNameText.SetCharNameText(unitVO, true);
			this._unitPaperImage.texture = texture;
		}

		public void SetColor(Color a_color)
		{
			this._unitPaperImage.color = a_color;
		}
	}
}
