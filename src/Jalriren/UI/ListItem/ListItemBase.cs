/*
 * Serves as the base for list rows whose content can be blanked out. SetChildrenActive toggles
 * every direct child and the row's own Image, records the state, and calls the
 * OnChildrenActiveTrue hook only when turning on.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.UI.ListItem
{
	public class ListItemBase : MonoBehaviour {

		private bool _isChildrenActive = true;
		public bool isChildrenActive {
			get {
				return this._isChildrenActive;
			}
		}

		public void SetChildrenActive(bool active) {
			foreach (Transform child in gameObject.transform) {
				child.gameObject.SetActive (active);
			}
			// Requires an Image on the same object.
			this.transform.GetComponent<Image>().enabled = active;
			this._isChildrenActive = active;
			if(this._isChildrenActive) {
				this.OnChildrenActiveTrue();
			}
		}
		
		/// <summary>
		/// Subclasses override this to refresh content once the row is shown again.
		/// </summary>
		protected virtual void OnChildrenActiveTrue () {
		}
	}
}
