/*
 * Unity component whose Inspector-assigned fields bundle the scene objects for one battle unit's
 * display. Only the two mask methods act on them: StartMask tints the HP and MP gauges, frame and
 * hate icon gray, and StopMask sets those same four back to white, which leaves an Image untinted.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Battle.Unit
{
	public class BattleUnit : MonoBehaviour {

		public GameObject unitGO;//味方 敵
		public GameObject targetCursorGO;//白いカーソルGO
		public SpriteRenderer targetCursorSR;//Transform制御ではない
		public SpriteRenderer childCursorSR;//子
		public GameObject buffParentGO;
		public GameObject debuffParentGO;
		public Canvas unitCanvas;
		
		public Image hpGauge;
		public Image mpGauge;
		public Image gaugeFrame;
		public Image highHateIcon;
		
		public Text unitName;
		
		public void StartMask(){
			hpGauge.color = Color.gray;
			mpGauge.color = Color.gray;
			gaugeFrame.color = Color.gray;
			highHateIcon.color = Color.gray;
		}
		
		public void StopMask(){
			hpGauge.color = Color.white;
			mpGauge.color = Color.white;
			gaugeFrame.color = Color.white;
			highHateIcon.color = Color.white;
		}
	}
}
