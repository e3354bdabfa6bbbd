/*
 * Extends the action button so that, once the inverted recast fill is full, a blinking frame and a
 * wave effect replace the flush mask and image.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Battle.Unit;
using Jalriren.Battle.BattleInfo;

namespace Jalriren.Battle.UI {
	public class EsotericaButton : ActionButton {
		[SerializeField] Image flushMask;
		[SerializeField] RawImage frameBlink;
		[SerializeField] UIWaveGraphic uiWave;

		protected override void UpdateRecastTime(NoUseReason reason, ActiveAbilityVO a_activeAbilityVO) {
			base.UpdateRecastTime (reason , a_activeAbilityVO);

			bool flag = false;
			if (hasWeapon && !invalidSkill && reason != NoUseReason.Dead){
				// Inverts the fill set by the base call, so 0.25 becomes 0.75. The effects show
				// only at a full fill and not while the action is already selected.
				flushImage.fillAmount = Mathf.Clamp01(1f - flushImage.fillAmount);
				flag = (flushImage.fillAmount >= 1f) && (reason != NoUseReason.AlreadySelected);
			}

			SetActiveBlink(flag);
			SetActiveWave(flag);
			SetActive( flushMask, !flag);
			SetActive( flushImage, !flag);
		}

		void SetActive(MonoBehaviour comp, bool flag) {
			if (comp.gameObject.activeSelf != flag) comp.gameObject.SetActive(flag);
		}

		void SetActiveBlink(bool flag) {
			// Acts only when the state changes, so the blink time and the wave restart only on a
			// switch.
			if (frameBlink.gameObject.activeSelf != flag) {
				frameBlink.gameObject.SetActive(flag);
				frameBlink.GetComponent<BlinkGraphic>().sec = 0;
			}
		}
		
		void SetActiveWave(bool flag) {
			if (uiWave.gameObject.activeSelf != flag) {
				uiWave.gameObject.SetActive(flag);
				uiWave.Initialize();
			}
		}
	}
}
