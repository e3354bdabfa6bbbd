/*
 * Shows the world chat panel. Open merges two message lists, sorts them by id, builds one list
 * item per message, then slides the panel into view. While the panel is open, OnReceiveMessage
 * appends player messages to the list and sends messages with no positive player id to the
 * UpperSmallChatArea banner. Submitting the input field posts the text through the message proxy,
 * and the connection callbacks switch the input on and off. Closing slides the panel away and
 * destroys the list items once that tween completes.
 */
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Sound;

using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalriren.SceneController
{
	public class ChatWindow : MonoBehaviour
	{
		/// <summary>
		/// When a message arrives and the scroll y is below this value, the current position is
		/// kept; at or above it, the content is reset to (0,0).
		/// </summary>
		private const float THRESHOLD_FIX_SCROLL_Y = -100f;
		/// <summary>
		/// Cap on list item children under _content; at this count the oldest item is destroyed
		/// before a new one is added.
		/// </summary>
		private const int MAX_MESSAGE_LIST_NUM = 50;
		[SerializeField]
		GameObject _modalGO;
		[SerializeField]
		RectTransform _mainContentRt;
		[SerializeField]
		GameObject _myMessageListItemPrefab;
		[SerializeField]
		GameObject _otherMessageListItemPrefab;

		[SerializeField]
		RectTransform _content;

		[SerializeField]
		InputField _input;
		[SerializeField]
		GameObject _disableInputTextGO;

		[SerializeField]
		UpperSmallChatArea _upperSmallChatArea;

		[SerializeField]
		RectTransform _viewPortRT;
		[SerializeField]
		SEContainer _pageSEContainer;
		[SerializeField]
		EventTrigger _inputEventTrigger;
		
		private List<MessageVO> _messageVOs = new List<MessageVO>(); 

		private bool _opened;
		public bool opened
		{
			get { return _opened; }
		}
		void Awake()
		{
			// Runs when editing ends. The text is cleared before sending, and the viewport goes
			// back to its full height of 971 from the 500 set by OnPointerClickInputField.
			_input.onEndEdit.AddListener((string val) =>
			{
				// Ending the edit with Escape sends nothing, and neither does a disabled input.
				if (Input.GetKeyDown(KeyCode.Escape)) return;
				if(!_input.interactable) return;

				_input.text = string.Empty;

				App.proxy.messageProxy.Create(val, MessageVO.TYPE_WORLD, () =>
				{
				});
				_viewPortRT.sizeDelta = new Vector2(_viewPortRT.sizeDelta.x, 971f);
			});
		}

		public void OnPointerClickInputField(){
			_viewPortRT.sizeDelta = new Vector2(_viewPortRT.sizeDelta.x, 500f);
		}

		public void SetModalOn()
		{
			_modalGO.SetActive(true);
		}

		// ウィンドウを開く
		public void Open(List<MessageVO> messageVOs,List<MessageVO> receivedMessageVOs,bool isConnect)
		{
			CreateMessageListItems(messageVOs,receivedMessageVOs);
			SetInputFieldInteractive(isConnect);

			_opened = true;

			OpenTween();
		}

		/// <summary>
		/// リストアイテム生成
		/// </summary>
		/// <param name="messageVOs">Message vos.</param>
		void CreateMessageListItems(List<MessageVO> messageVOs, List<MessageVO> receivedMessageVOs)
		{
			// mergedMessages refers to the caller's messageVOs list itself, so received messages
			// are appended to that list before the sorted copy replaces the reference.
			List<MessageVO> mergedMessages = messageVOs;
			//古いメッセージを破棄
			ClearAllMessageList();

			// Chatで受けたメッセージとConnectで受けたメッセージのマージ処理
			// 世界チャット以外を受けた場合もここにくる
			foreach(MessageVO receivedMessageVO in receivedMessageVOs) {
				if (mergedMessages.Exists(vo => vo.id == receivedMessageVO.id))
				{
					// 独自に受け取ったIDがあればマージ処理はスキップする
					continue;
				}
				mergedMessages.Add( receivedMessageVO );
			}
			           
			// MessageはIDを昇順で並んでいないので、sortしてから描画する
			mergedMessages = mergedMessages.OrderBy(vo => vo.id).ToList();

			//メッセージリスト生成
			foreach (MessageVO messageVO in mergedMessages)
			{
				CreateMessageListItem(messageVO);
			}
		}

		//開くときのアニメーション
		void OpenTween()
		{
			var config = new GoTweenConfig();
			config.easeType = GoEaseType.CubicIn;
			config.vector2Prop("anchoredPosition", Vector2.zero);
			Go.to(_mainContentRt, 0.4f, config);
		}

		// メッセージを受け取ったとき
		public void OnReceiveMessage(MessageVO messageVO)
		{
			if (!_opened)
			{
				// チャットウィンドウ開いていないなら、何もしない
				return;
			}
			// Only messages with a positive player_id enter the list; zero or negative ids, which
			// UpperSmallChatText shows as yellow server lines, go to the small banner instead.
			if (messageVO.player_id > 0)
			{
				CreateMessageListItem(messageVO);

				//スクロースを一番したまで持ってくるかどうか
				if (_content.anchoredPosition.y < THRESHOLD_FIX_SCROLL_Y)
				{
					return;
				}

				_content.anchoredPosition = new Vector2(0, 0);
			}
			else
			{
				_upperSmallChatArea.CreateMessage(messageVO);
			}
		}

		//メッセージリストの生成
		void CreateMessageListItem(MessageVO messageVO)
		{
			Transform messageListItem = null;

			// Items are appended in order, so child 0 is the oldest. Example: with 50 items
			// present, child 0 is destroyed and the new item becomes the 50th.
			if(_content.childCount >= MAX_MESSAGE_LIST_NUM)
			{
				Destroy(_content.GetChild(0).gameObject);
			}

			//自分のメッセージか他人のメッセージで呼び出すListItemプレハブを選択
			if (messageVO.player_id == App.core.playerVO.id)
			{
				messageListItem = Instantiate(_myMessageListItemPrefab).transform;
			}
			else
			{
				messageListItem = Instantiate(_otherMessageListItemPrefab).transform;
			}
			this._pageSEContainer.PlaySE();
			

			//Contentの子に
			messageListItem.SetParent(_content, false);

			//リストアイテムを初期化
			messageListItem.GetComponent<MessageListItem>().Initialize(messageVO);

			//リストに保持
			_messageVOs.Add(messageVO);
		}

		//接続戻り
		public void OnConnectionError()
		{
			SetInputFieldInteractive(false);
		}

		//再接続できたとき
		public void OnReconnect()
		{
			SetInputFieldInteractive(true);
		}

		//入力フィールドの設定
		void SetInputFieldInteractive(bool interactive)
		{
			// The input, the disabled-notice object and the trigger that shrinks the viewport are
			// switched together.
			_input.interactable = interactive;
			_disableInputTextGO.SetActive(!interactive);
			_inputEventTrigger.enabled =  interactive;
		}

		//閉じる
		public void OnClickCloseButton()
		{
			_viewPortRT.sizeDelta = new Vector2(_viewPortRT.sizeDelta.x, 971f);
			_opened = false;

			_modalGO.SetActive(false);

			CloseTween();
		}

		//閉じるときのトゥイーン
		void CloseTween()
		{
			var config = new GoTweenConfig();
			config.easeType = GoEaseType.CubicIn;
			config.vector2Prop("anchoredPosition", new Vector2(0, 1136));
			// The list is cleared only after the panel has slid to y 1136, so the items stay
			// visible during the close animation.
			Go.to(_mainContentRt, 0.4f, config).setOnCompleteHandler(delegate
			{
				ClearAllMessageList();
			});
		}

		//メッセージリストクリア
		void ClearAllMessageList()
		{
			foreach (Transform child in _content)
			{
				Destroy(child.gameObject);
			}
		}
	}

}
