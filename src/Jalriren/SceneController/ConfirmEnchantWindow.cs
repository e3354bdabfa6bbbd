/*
 * Shows a modal asking the player to confirm spending one item on an enchant. It shows the item's
 * name, icon and held count before and after. The caller's action runs only when yes is pressed.
 */
using UnityEngine;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine.UI;
using System;

namespace Jalriren.SceneController
{
	public class ConfirmEnchantWindow : WindowBase
	{
		[SerializeField]
		private Text _itemInfoText;

		[SerializeField]
		private Button _yesButton;

		[SerializeField]
		private Button _noButton;

		[SerializeField]
		private ItemIcon _itemIcon;

		public void Initialize(ItemVO itemVO, Action onClickYesButtonCallBack)
		{
			// The count is shown dropping by one, so an item with num 3 reads 3→2.
			_itemInfoText.text = itemVO.name + 
								"("+
			                     "所持数 " + itemVO.num + "→" + (itemVO.num - 1).ToString() + 
								")";
			_itemIcon.SetItemIcon(itemVO);
			_yesButton.onClick.AddListener(()=>
				{
					AnimationClose();
					onClickYesButtonCallBack();
				});
			_noButton.onClick.AddListener(()=>
				{
					AnimationClose();
				});
		}

		protected override void Dispose ()
		{
			base.Dispose ();
			Destroy(gameObject);
		}
	}
}
