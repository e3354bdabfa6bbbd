/*
 * Sets the RawImage on the same object to one of six job-kind textures chosen by job kind 1–6, and
 * hides the image when no unit is given.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.UI
{
	public class JobKindIcon : MonoBehaviour {
		public Texture2D icon_cut;
		public Texture2D icon_spear;
		public Texture2D icon_crush;
		public Texture2D icon_shoot;
		public Texture2D icon_magic;
		public Texture2D icon_heal;

		private RawImage _iconImage;

		void Awake() {
			this._iconImage = this.GetComponent<RawImage>();
		}

		/// <summary>
		/// The image is fetched again if this runs before Awake. A null unit disables the image;
		/// any other unit re-enables it.
		/// </summary>
		public void SetJobKindIcon(UnitVO unitVO) {
			if(this._iconImage == null) {
				this._iconImage = this.GetComponent<RawImage>();
			}
			if(unitVO == null) {
				this._iconImage.enabled = false;
				return;
			}
			this._iconImage.enabled = true;

			SetJobKindIconFromJobKind(unitVO.job_kind);
		}

		/// <summary>
		/// Kinds outside 1–6 leave the current texture in place. This method never changes whether
		/// the image is enabled.
		/// </summary>
		public void SetJobKindIconFromJobKind(int jobKind) {
			if(this._iconImage == null) {
				this._iconImage = this.GetComponent<RawImage>();
			}

			if(jobKind == 1) {
				this._iconImage.texture = this.icon_cut;
			} else if(jobKind == 2) {
				this._iconImage.texture = this.icon_spear;
			} else if(jobKind == 3) {
				this._iconImage.texture = this.icon_crush;
			} else if(jobKind == 4) {
				this._iconImage.texture = this.icon_shoot;
			} else if(jobKind == 5) {
				this._iconImage.texture = this.icon_magic;
			} else if(jobKind == 6) {
				this._iconImage.texture = this.icon_heal;
			}
		}
	}
}
