/*
 * Modal yes/no window built from a prefab, which can also show a count before and after an
 * expansion. Build fills in the texts and wires both buttons so that each runs its optional
 * callback and then plays the closing animation. Dispose destroys the GameObject after the base
 * disposal.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Scenes.ShopMenu
{
	public class PowerYesNoDialog : Jalriren.SceneController.WindowBase
	{
		public Button yesButton;
		public Button noButton;
		public Text title;
		public Text message;

		public GameObject numGroupGO; // 所持数表示部分
		public Text numGroupTitle;
		public Text currentHaveNum;
		public Text currentMaxNum;
		public Text expandHaveNum;
		public Text expandMaxNum;
		
		public override WindowType windowType {
			get {
				return Jalriren.SceneController.WindowBase.WindowType.YesNo;
			}
		}
		
		public static PowerYesNoDialog Build (GameObject prefab, string titleStr, string mainStr, UnityAction onClickYes, UnityAction onClose, int haveNum = -1, int maxNum = 0, int expandNum = 0, bool isNumberOfFriend = true)
		{
			PowerYesNoDialog dlg = Instantiate (prefab).GetComponent<PowerYesNoDialog> ();
			dlg.title.text = titleStr;
			dlg.message.text = mainStr;
			// A negative haveNum, such as the default -1, hides the count group. Otherwise both
			// lines show haveNum: for example, haveNum 30, maxNum 50 and expandNum 5 show 30/50
			// and then 30/55.
			if (haveNum >= 0) {
				// isNumberOfFriend chooses which of the two labels heads the count group.
				if (isNumberOfFriend) {
					dlg.numGroupTitle.text = "フレンド数";
				} else {
					dlg.numGroupTitle.text = "式姫所持数";
				}
				dlg.currentHaveNum.text = haveNum.ToString () + "/";
				dlg.currentMaxNum.text = maxNum.ToString ();
				dlg.expandHaveNum.text = haveNum.ToString () + "/";
				dlg.expandMaxNum.text = (maxNum + expandNum).ToString ();
			} else {
				dlg.numGroupGO.SetActive(false);
			}

			dlg.yesButton.onClick.AddListener (() => {
				if (onClickYes != null) {
					onClickYes ();
				}
				dlg.AnimationClose ();
			});
			
			dlg.noButton.onClick.AddListener (() => {
				if (onClose != null) {
					onClose ();
				}
				dlg.AnimationClose ();
			});
			return dlg;
		}
		
		protected override void Dispose ()
		{
			base.Dispose ();
			Destroy(this.gameObject);
		}
	}
}
