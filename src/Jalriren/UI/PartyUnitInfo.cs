/*
 * Shows one party member. Awake finds the unit paper, unit info and AI type icon children. SetData
 * passes the unit to UnitInfoGameObject and UnitPaper and picks the AI type icon by the unit's
 * ai_type. The visibility and color methods touch only whichever of those children were found.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Util;

namespace Jalriren.UI
{
	public class PartyUnitInfo : MonoBehaviour {
		private UnitVO _unitVO;
		public UnitVO unitVO {
			get {
				return _unitVO;
			}
		}

		private GameObject _unitPaperGO;
		private GameObject _unitInfoGO;
		private GameObject _aiTypeIconGO;

		void Awake() {
			this._unitPaperGO = this.transform.FindDeep("UnitPaper", false);
			this._unitInfoGO = this.transform.FindDeep("UnitInfo", false);
			this._aiTypeIconGO = this.transform.FindDeep("AITypeIcon", false);
		}

		/// <summary>
		/// ai_type is used directly as a list index, so ai_type 2 takes the third texture. When
		/// aiTypeTextures is null, the icon is left unchanged, even for a null unit.
		/// </summary>
		public void SetData(UnitVO unitVO, Texture2D unitPaperTexture = null, List<Texture2D> aiTypeTextures = null) {
			this._unitVO = unitVO;

			if(this._unitInfoGO != null) {
				var unitInfoGameObject = this._unitInfoGO.GetComponent<UnitInfoGameObject>();
				unitInfoGameObject.SetData(this._unitVO);
				// Applied after SetData so the vertical name layout acts on the new unit's data.
				unitInfoGameObject.SetCharNameVertical();
			}

			if(this._unitPaperGO != null) {
				this._unitPaperGO.GetComponent<UnitPaper>().SetData(this._unitVO, unitPaperTexture);
			}

			if(this._aiTypeIconGO != null && aiTypeTextures != null) {
				if(this._unitVO == null) {
					this._aiTypeIconGO.SetActive(false);
				} else {
					this._aiTypeIconGO.SetActive(true);
					this._aiTypeIconGO.GetComponent<RawImage>().texture = aiTypeTextures[unitVO.ai_type];
				}
			}
		}

		/// <summary>
		/// Toggles only the three found children; other children of this object keep their state.
		/// </summary>
		public void SetVisibleExceptBack(bool visible) {
			if(this._unitInfoGO != null) {
				this._unitInfoGO.SetActive(visible);
			}
			if(this._unitPaperGO != null) {
				this._unitPaperGO.SetActive(visible);
			}
			if(this._aiTypeIconGO != null) {
				this._aiTypeIconGO.SetActive(visible);
			}
		}

		public void SetPaperColor(Color paperColor) {
			if(this._unitPaperGO != null) {
				this._unitPaperGO.GetComponent<UnitPaper>().SetColor(paperColor);
			}
		}
	}
}
