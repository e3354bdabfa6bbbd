/*
 * A table cell that shows one friend candidate and lets the player toggle it for a friend request.
 * UpdateContent stores the row data and fills in the name, rank, comment, support unit and
 * selection marks. SetListItemColor then disables the row unless friend_status is NONE and shows
 * the matching warning. Selection is kept on the row data object, not the cell, and UpdateContent
 * reads it back each time. OnClickButton flips it and reports the new state through the row's
 * onClick.
 */
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Result
{
	public class FriendCandidatesListItem : TableViewCell<FriendCandidatesListItemVO>
	{
		//背景マテリアル
		[SerializeField]
		private Material			_unitBgMat;
		//プレイヤー名テキスト
		[SerializeField]
		private Text				_playerNameText;
		//ランクテキスト
		[SerializeField]
		private Text				_rankText;
		//コメントテキスト
		[SerializeField]
		private Text				_commentText;
		//サポート強化情報
		[SerializeField]
		private UnitInfoGameObject	_supportUnitInfo;
		//背景色
		[SerializeField]
		private Image				back;
		//フレンドタグゲームオブジェクト
		[SerializeField]
		private GameObject			_friendTagGO;
		//フレンド登録不可時にＯＮにするフィルタ
		[SerializeField]
		private GameObject			_disableFilterGO;
		//フレンド登録不可時にＯＮにする注意メッセージ
		[SerializeField]
		private Text				_warningMessageText;
		//カーソルのゲームオブジェクト
		[SerializeField]
		private GameObject			_cursorGO;
		//フレンド登録選択状態のトグル
		[SerializeField]
		private GameObject			_toggleGO;
		//上記トグル状態のゲームオブジェクト
		[SerializeField]
		private GameObject			_checkMarkGO;

		private FriendCandidatesListItemVO _friendCandidatesListItemVO;
		
		public FriendCandidatesListItemVO friendCandidatesListItemVO { get { return _friendCandidatesListItemVO; } }
		/// <summary>
		/// Reads through the stored row data, so it works only after UpdateContent has run.
		/// </summary>
		public FriendCandidateVO friendCandidateVO { get { return _friendCandidatesListItemVO.friendCandidateVO; } }
		
		public override void UpdateContent( FriendCandidatesListItemVO friendCandidatesListItemVO)
		{
			_friendCandidatesListItemVO = friendCandidatesListItemVO;
			
			_playerNameText.text = friendCandidateVO.player_vo.name;
			_rankText.text = friendCandidateVO.player_vo.rank.ToString();
			_commentText.text = friendCandidateVO.player_vo.emotionVO.emotion_comment;
			_checkMarkGO.SetActive(_friendCandidatesListItemVO.isSelected);
			_cursorGO.SetActive(_friendCandidatesListItemVO.isSelected);
			_supportUnitInfo.SetData(friendCandidateVO.support_unit_vo, _friendCandidatesListItemVO.support_face_icon);

			SetListItemColor( );
		}

		/// <summary>
		/// タッチ時の反応
		/// </summary>
		public void OnClickButton()
        {
			// Taps are ignored unless the candidate's status is NONE.
			if( AbleToSelected( ) )
			{
				_friendCandidatesListItemVO.isSelected = !_friendCandidatesListItemVO.isSelected;//選択状態を切り替え
				_checkMarkGO.SetActive(_friendCandidatesListItemVO.isSelected);
				_cursorGO.SetActive(_friendCandidatesListItemVO.isSelected);
				
				//選択状態を上位コンテナに通知
				if( _friendCandidatesListItemVO.onClick != null )
				{
					_friendCandidatesListItemVO.onClick( friendCandidateVO, _friendCandidatesListItemVO.isSelected );
				}
			}
        }

		private void SetListItemColor( )
		{
			bool able2Select = AbleToSelected( );
			_disableFilterGO.SetActive( !able2Select );
			_toggleGO.SetActive( able2Select );
			
			// A status outside these four cases leaves the previous warning text as it was.
			switch( friendCandidateVO.friend_status )
			{
			case FriendCandidateVO.NONE:
				_warningMessageText.text = string.Empty;
				break;
				
			case FriendCandidateVO.SEND_OFFER:
				_warningMessageText.text = "フレンド申請済です。";
				break;
				
			case FriendCandidateVO.FULL_OFFER:
				_warningMessageText.text = "相手のフレンド承認待ち数がいっぱいです。";
				break;
				
			case FriendCandidateVO.FRIEND:
				_warningMessageText.text = "フレンド登録済みです。";
				break;
			}
			
			// Registered friends get the tag and the _unitBgMat background, and every other status
			// clears the material.
			if( friendCandidateVO.friend_status == FriendCandidateVO.FRIEND )//フレンド登録済み
			{
				_friendTagGO.SetActive( true );
				back.material = _unitBgMat;
			}
			else
			{
				_friendTagGO.SetActive( false );
				back.material = null;
			}
		}

		private bool AbleToSelected( )
		{
			return friendCandidateVO.friend_status == FriendCandidateVO.NONE;
		}
	}
}
