/*
 * Shows one passive ability's name in a list row, marks abilities that are set elsewhere, passes
 * the ability to onClick on tap, and opens a tooltip on long tap. A long tap sets a flag that
 * swallows the button click that follows, and closing the tooltip clears that flag.
 */
using System;
using Jalriren.UI.ListItem;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.Util;

namespace Scenes.UnitMenu.PassiveAbilitiesList
{
	public class PassiveAbilitiesListItem : ListItemBase
	{
		public Action<PassiveAbilityVO> onClick;

		[SerializeField]
		private LongTap _longTap;
		[SerializeField]
		private Image _longTapFrame;
		[SerializeField]
		private Image _equippingIcon;
		[SerializeField]
		private Image _blackFilterImage;
		[SerializeField]
		private Button _button;

		private bool _longTapped;
		private PassiveAbilityVO _passiveAbilityVO;
		private bool _inEquippingObject;
		public PassiveAbilityVO passiveAbilityVO
		{
			get
			{
				return _passiveAbilityVO;
			}
		}

		void Awake()
		{
			// Registered once here, so SetData can run many times without adding listeners.
			_button.onClick.AddListener(OnButtonClick);
		}

		public void SetData(PassiveAbilityVO passiveAbilityVO, bool inEquipmentObject)
		{
			_passiveAbilityVO = passiveAbilityVO;
			_inEquippingObject = inEquipmentObject;
			Text passiveAbilityNameText = transform.FindDeep("PassiveAbilityNameText").GetComponent<Text>();
			// A null ability is a valid empty row, shown with placeholder text in white.
			passiveAbilityNameText.text = (_passiveAbilityVO == null) ? "装備していません" : _passiveAbilityVO.name;
			// The equipping mark and dark filter appear when the ability is set and this row is
			// not in the equipping view.
			if (_passiveAbilityVO != null && _passiveAbilityVO.is_set && !_inEquippingObject)
			{
				_equippingIcon.enabled = true;
				_blackFilterImage.enabled = true;
			}
			else
			{
				_equippingIcon.enabled = false;
				_blackFilterImage.enabled = false;
			}
			if (_passiveAbilityVO == null || _passiveAbilityVO.unit_owner)
			{
				passiveAbilityNameText.color = Color.white;
			}
			else
			{
				passiveAbilityNameText.color = Utils.ConvertHexToColor(0x38FF41FFu);
			}

			// This replaces any handler set by SetOnLongTapCallBack, so that call must come after
			// SetData.
			_longTap.onLongTap = () =>
			{
				_longTapped = true;
				_longTapFrame.enabled = true;

				var _toolTip = PassiveAbilityToolTip.Build(_passiveAbilityVO);
				_toolTip.onBeforeClose = () =>
				{
					_longTapFrame.enabled = false;
					_longTapped = false;
				};
				Jalriren.SceneController.ToolTipManager.Open(_toolTip, true);
			};
		}

		public void SetOnLongTapCallBack(Action action)
		{
			_longTap.onLongTap = action;
		}

		public void OnButtonClick()
		{
			// A click right after a long tap is swallowed, and the flag is reset.
			if (onClick != null && !_longTapped)
				onClick(_passiveAbilityVO);
			else if (_longTapped)
				_longTapped = false;
		}
	}
}
