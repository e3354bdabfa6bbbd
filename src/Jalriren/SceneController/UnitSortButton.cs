/*
 * A sort button that stores the callback from Initialize and gives it, with SetSortTypeLabel, to a
 * new sort window opened in a modal on each click. The window can then both apply a sort and
 * rename the button. Initialize also resets the label to the default text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	[RequireComponent(typeof(Button))]
	public class UnitSortButton : MonoBehaviour
	{
		[SerializeField]
		GameObject _unitSortWindowPrefab;

		[SerializeField]
		Button _button;

		Action<int> _sortTypeChangeCallBack;

		public void Initialize(Action<int> sortTypeChangeCallBack)
		{
			this._sortTypeChangeCallBack = sortTypeChangeCallBack;
			this.SetSortTypeLabel("標準");
		}

		public void OpenUnitSortWindow()
		{
			// A new window is made from the prefab on every click.
			UnitSortWindow window = Instantiate(_unitSortWindowPrefab).GetComponent<UnitSortWindow>();

			window.Initialize(_sortTypeChangeCallBack, this.SetSortTypeLabel);
			WindowManager.OpenWithModal(window, true);
		}

		public void SetSortTypeLabel(string label)
		{
			transform.FindDeep("Text").GetComponent<Text>().text = label;
		}

	}
}
