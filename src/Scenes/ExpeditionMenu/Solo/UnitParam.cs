/*
 * Shows a unit's maximum HP and MP as text, and hides the whole panel when the unit is null.
 */
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Solo {
	public class UnitParam : MonoBehaviour {
		[SerializeField]
		private Text hp;
		[SerializeField]
		private Text mp;

		public void Init(UnitVO unitVO) {
			if (unitVO == null) {
				gameObject.SetActive(false);
			} else {
				gameObject.SetActive(true);
				hp.text = unitVO.max_hp.ToString();
				mp.text = unitVO.max_mp.ToString();
			}
		}
	}
}
