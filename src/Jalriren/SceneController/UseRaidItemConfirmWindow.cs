/*
 * Shows a confirmation window with both the normal and the upper required item of an EnemyPopVO,
 * each with its name, needed count, owned count and icon, and runs the caller's action when Yes is
 * pressed.
 */
using Jalriren.UI;
using Jalriren.VO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class UseRaidItemConfirmWindow : WindowBase
	{
		[SerializeField] private Text _requireItemText;
		[SerializeField] private Text _requireItemNumText;
		[SerializeField] private Text _haveRequireItemNumText;
		[SerializeField] private ItemIcon _requireItemIcon;
		[SerializeField] private Text _requireUpperItemText;
		[SerializeField] private Text _requireUpperItemNumText;
		[SerializeField] private Text _haveRequireUpperItemNumText;
		[SerializeField] private ItemIcon _requireUpperItemIcon;
		[SerializeField] private Button _yesButton;

		/// <summary>
		/// Both require_item and require_upper_item are read unconditionally, so the EnemyPopVO
		/// must carry both. The owned counts come from the caller, not from the VO.
		/// </summary>
		public void Initialize(EnemyPopVO enemyPopVO, int haveRequireItemNum, int haveRequireUpperItemNum, Action onClickYesCallBack)
		{
			_requireItemText.text = enemyPopVO.require_item.name;
			_requireItemNumText.text = "/" + enemyPopVO.require_item.num;
			_haveRequireItemNumText.text = haveRequireItemNum.ToString();
			_requireItemIcon.SetItemIcon(enemyPopVO.require_item);

			_requireUpperItemText.text = enemyPopVO.require_upper_item.name;
			_requireUpperItemNumText.text = "/" + enemyPopVO.require_upper_item.num;
			_haveRequireUpperItemNumText.text = haveRequireUpperItemNum.ToString();
			_requireUpperItemIcon.SetItemIcon(enemyPopVO.require_upper_item);

			// Each call adds a listener. Pressing Yes starts the close animation and then runs the
			// callback.
			_yesButton.onClick.AddListener(() =>
			{
				AnimationClose();
				onClickYesCallBack();
			});
		}

		public void OnClickCloseButton()
		{
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			Destroy(gameObject);
		}
	}
}
