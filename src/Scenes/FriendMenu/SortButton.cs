/*
 * Button that sorts a friend list and lets the player pick another order. Init sorts by the stored
 * order, shows that order's label and rebinds the click so the dialog works on the sorted list.
 * Picking an order in the dialog re-sorts that list, updates the label and the stored order, and
 * passes the result to onChangeSort.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Jalriren.UI;
using Jalriren.VO;
using Jalriren.SceneController;

namespace Scenes.FriendMenu
{
		[RequireComponent (typeof(Button))]
		public class SortButton : MonoBehaviour
		{
				[SerializeField]
				Text label;

				[SerializeField]
				GameObject dialogPrefab;

				FriendListSortWindow.SortType currentType;

				public List<FriendVO> Init (List<FriendVO> a_vos, Action<List<FriendVO>> onChangeSort)
				{
						List<FriendVO> sorted_vos = FriendListSortWindow.SortBy (currentType, a_vos);
						label.text = FriendListSortWindow.sortTypeLabel [(int)currentType];

						// Removing listeners first means a repeated Init leaves just one runtime
						// listener, bound to the newest list.
						GetComponent<Button> ().onClick.RemoveAllListeners ();
						GetComponent<Button> ().onClick.AddListener (() => {
								ShowDialog (dialogPrefab, sorted_vos, onChangeSort);});

						return sorted_vos;
				}

				void ShowDialog (GameObject prefab, List<FriendVO> a_vos, Action<List<FriendVO>> onChangeSort)
				{
						var dialog = FriendListSortWindow.Build (prefab, (sortType, labelStr)=>{  
								label.text = labelStr;
								var sorted_vos = FriendListSortWindow.SortBy (sortType, a_vos);
								currentType = sortType;
								if (onChangeSort != null) {
										onChangeSort (sorted_vos);
								}
						});
						WindowManager.OpenWithModal (dialog, true);
				}

		}
}
