/*
 * Confirmation popup for removing an enchantment. It shows the material count before and after
 * spending one, disables Yes when none is held, and runs the caller's action after Yes starts the
 * close animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
namespace Jalriren.SceneController{
	
	public class ConfirmDisenchantWindow : WindowBase {
		
		[SerializeField]
		private Text _itemInfoText;
		
		[SerializeField]
		private Text _enchantDescription;
		
		[SerializeField]
		private Jalriren.UI.ItemIcon _itemIcon;
		
		[SerializeField]
		private Jalriren.UI.ColorOutlinedTextButton _yesButton;
		
		[SerializeField]
		private Button _noButton;
		
		[SerializeField]
		private GameObject _lackItemTextGO;
		
		public void Initialize (EnchantInfoVO enchantInfoVO, ItemVO itemVO, Action onClickYesButtonCallBack) {
			if (itemVO != null && itemVO.num > 0) {
				_yesButton.interactable = true;
				_lackItemTextGO.SetActive (false);
				// Shows the held count dropping by one; for example, a count of 3 appears as 3→2.
				_itemInfoText.text = itemVO.name + "(所持数 " + itemVO.num + "→" + (itemVO.num - 1) + ")";
			} else {
				_yesButton.interactable = false;
				_lackItemTextGO.SetActive (true);
				_itemInfoText.text = itemVO.name + "(所持数 <color=#FC0000FF>0</color>)";
			}
			_enchantDescription.text = enchantInfoVO.description;
			_itemIcon.SetItemIcon (itemVO);
			// Yes starts closing first and then invokes the callback, while No only closes.
			_yesButton.onClick.AddListener (() => {
				AnimationClose ();
				onClickYesButtonCallBack();
			});
			_noButton.onClick.AddListener (() => {
				AnimationClose ();
			});
		}
		
		protected override void Dispose () {
			base.Dispose ();
			// The object is destroyed after the base disposal runs, so each popup instance is used
			// once.
			GameObject.Destroy (this.gameObject);
		}
		
	}
	
}
