/*
 * Modal confirming that one item will be spent to open an enchant slot. It shows the item, its
 * held count before and after, and the slot's success ratio. It calls back only on yes; no just
 * closes it.
 */
using UnityEngine;
using Jalriren.UI;
using UnityEngine.UI;
using System;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	public class ConfirmOpenSlotWindow : WindowBase
	{
		[SerializeField]
		private Text _itemInfoText;

		[SerializeField]
		private Text _successRatioText;

		[SerializeField]
		private Button _yesButton;

		[SerializeField]
		private Button _noButton;

		[SerializeField]
		private ItemIcon _itemIcon;

		public void Initialize(EnchantSlotVO enchantSlotVO, Action onClickYesButtonCallBack)
		{
			var itemVO = enchantSlotVO.itemVO;
			_itemInfoText.text = itemVO.name + 
								"("+
			                     "所持数 " + itemVO.num + "→" + (itemVO.num - 1).ToString() + 
								")";
			_itemIcon.SetItemIcon(itemVO);
			// A success_ratio of 40 is shown as 40%.
			_successRatioText.text = enchantSlotVO.success_ratio + "%";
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
