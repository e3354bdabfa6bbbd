/*
 * Shows a selectable list of friends with the current and maximum friend counts and a running
 * count of selected friends. Initialize hands the friend list to the sort button, which returns
 * the list to show and keeps UpdateScrollView as its callback for later redraws. Each rebuild
 * turns friends into list items whose click handler updates _selectedFriendVOs. The selection is
 * kept only in this window, so it is not lost when the list is redrawn in another order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Scenes.ExpeditionMenu.SelectableFriendsList;
using Scenes.FriendMenu;

namespace Jalriren.SceneController
{
	public class CallFriendWindow : WindowBase
	{
		List<FriendVO> _friendVOs;
		
		/// <summary>
		/// Starts empty and changes only through item clicks, so a newly created window shows a
		/// selected count of 0 after Initialize.
		/// </summary>
		List<FriendVO> _selectedFriendVOs = new List<FriendVO>();
		
		[SerializeField]
		Text _friendNumText;  // 現在の友人数
		
		[SerializeField]
		Text _friendMaxNumText;  // 友人最大数
		
		[SerializeField]
		Text _selectedNumText;  // 選択中の人数
	
		[SerializeField]
		Text _selectableMaxNumText;  // 選択可能最大数
		
		[SerializeField]
		SelectableFriendsScrollView _scrollView;

		[SerializeField]
		SortButton _sortButton;
		
		public void Initialize (List<FriendVO> friendVOs)
		{	
			_friendVOs = friendVOs;

			_friendNumText.text = friendVOs.Count.ToString();  // 現在の友人数
			_friendMaxNumText.text = "/" + App.core.playerVO.friend_max_num;  // 友人最大数

			// The returned list is shown right away; UpdateScrollView is passed along so the sort
			// button can redraw later with a list of its own.
			var sortButtonContent = _sortButton.Init(friendVOs, UpdateScrollView);

			UpdateScrollView(sortButtonContent);

			_selectedNumText.text = _selectedFriendVOs.Count.ToString();
		}

		void UpdateScrollView(List<FriendVO> friendVOs)
		{
			// Builds from the list passed in, so the order handed to this callback by the sort
			// button is what is shown.
			_scrollView.Init(BuildFriendScrollView(friendVOs));
		}

		List<SelectableFriendsListItemVO> BuildFriendScrollView (List<FriendVO> friendVOs)
		{
			var items = new List<SelectableFriendsListItemVO>();
			
			foreach(FriendVO friendVO in friendVOs)
			{
				var item = new SelectableFriendsListItemVO();
				item.friendVO = friendVO;
				// Each rebuild marks items that _selectedFriendVOs still holds, so the shown marks
				// and the count agree after a rebuild.
				item.isSelected = _selectedFriendVOs.Contains(friendVO);
				item.onClick = OnClickFiendsListItem;
				
				items.Add(item);
			}
			
			return items;
		}

		/// <summary>
		/// Checking Contains first keeps each friend in the list at most once, so selecting or
		/// deselecting the same friend twice leaves the count unchanged.
		/// </summary>
		public void OnClickFiendsListItem(FriendVO friendVO, bool isSelected)
		{
			if(isSelected)
			{
				if(!_selectedFriendVOs.Contains(friendVO))
				{
					_selectedFriendVOs.Add(friendVO);
				}
			}
			else
			{
				if(_selectedFriendVOs.Contains(friendVO))
				{
					_selectedFriendVOs.Remove(friendVO);
				}
			}

			_selectedNumText.text = _selectedFriendVOs.Count.ToString();
		}

		public void OnClickCallButton()
		{ 
			Debug.Log("API Call");
		}
		
		public void OnClickCancelButton()
		{ 
			AnimationClose();	
		}
        protected override void Dispose()
        {
            base.Dispose();
            _selectedFriendVOs.Clear();
            _selectedFriendVOs = null;

            // Clear empties the same list object the caller passed to Initialize, not a copy of
            // it.
            _friendVOs.Clear();
            _friendVOs = null;
            
            Destroy(this.gameObject);
        }
	}
}
