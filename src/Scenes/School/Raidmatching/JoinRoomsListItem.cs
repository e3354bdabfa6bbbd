/*
 * One row of the room table. UpdateContent shows the owner's units, name and rank, the member
 * lamps and the rank-bonus marker, and sets a countdown to the room's left_sec minus the seconds
 * already elapsed since the list was fetched. Update lowers the countdown each frame, and the
 * reactive property pushes each new value, formatted as time text, into _restTimeText through the
 * subscription made in Awake. A click passes the row's room to the onClick handler it was given.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Jalriren;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;

namespace Scenes.School.Raidmatching
{
	public class JoinRoomsListItem : TableViewCell<JoinRoomsListItemVO>
	{
		#region serialize fields
		[SerializeField] private RequirePlayerLamps _playerLamp;
		[SerializeField] private RaidPlayerInfo   _raidPlayerInfo;
		[SerializeField] private Text               _restTimeText;
		[SerializeField] private GameObject         _rankDiffGO;
		#endregion

		#region local fields
		/// <summary>
		/// Seconds left for the room. Every change is reflected in the text at once, so Update only
		/// needs to change the value.
		/// </summary>
		private ReactiveProperty<float> _restTime = new ReactiveProperty<float>(0.0f);
		#endregion

		#region instance fields
		private IDisposable _timeSubscription;
		private JoinRoomsListItemVO _joinRoomsListItemVO;

		public JoinRoomsListItemVO joinRoomsListItemVO
		{
			get {
				return _joinRoomsListItemVO;
			}
		}

		public MatchingVO matchingVO
		{
			get {
				return _joinRoomsListItemVO.matchingVO;
			}
		}
		#endregion

		#region callback
		void Awake()
		{
			_restTime.Select(a =>  Utils.ConvertSecToTimeString(a, false, true))
					 .SubscribeToText(_restTimeText);
		}

		public override void UpdateContent(JoinRoomsListItemVO joinRoomsListItemVO)
		{
			this._joinRoomsListItemVO = joinRoomsListItemVO;

			_raidPlayerInfo.SetData(matchingVO.ownerUnitLists,
									  _joinRoomsListItemVO.unitIconTextureDic,
									matchingVO.owner_name,
									matchingVO.owner_rank);

			if (_timeSubscription != null) {
				_timeSubscription.Dispose();
				_timeSubscription = null;
			}

			// For example, left_sec 300 with leftSecFromAPICalled 12 starts the countdown at 288.
			_restTime.Value = joinRoomsListItemVO.matchingVO.left_sec - joinRoomsListItemVO.leftSecFromAPICalled;

			_playerLamp.InstantiatePlayerLamps(matchingVO, matchingVO.member_count, joinRoomsListItemVO.lampTextures);
			_rankDiffGO.SetActive(_joinRoomsListItemVO.matchingVO.is_rank_bonus);
		}

		private void Update()
		{
			// The countdown only decreases while it is positive, so it stops once it reaches zero
			// or less.
			if (_restTime.Value > 0.0f)
				_restTime.Value -= Time.deltaTime;
		}

		public void OnClickButton()
		{
			_joinRoomsListItemVO.onClick(_joinRoomsListItemVO.matchingVO);
		}
		#endregion
	}
}
