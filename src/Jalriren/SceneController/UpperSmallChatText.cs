/*
 * Animates one banner line. Initialize sets the text, and TweenInMessage grows the line in and
 * starts a five-second timer. TweenOutMessage is called by that timer or by UpperSmallChatArea
 * when a newer line arrives; it slides the line away and destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

namespace Jalriren.SceneController
{
	public class UpperSmallChatText : MonoBehaviour
	{
		public const float TO_TWEENOUT_SEC = 5.0f;

		[SerializeField] Text messageText;

		IDisposable _timeSpanSubscription;

		/// <summary>
		/// メッセージ
		/// </summary>
		/// <param name="messageVO">Message vo.</param>
		public void Initialize(Jalriren.VO.MessageVO messageVO)
		{
			// Player messages read as name:content; other messages show the content alone, in
			// yellow.
			if (messageVO.player_id > 0){
				messageText.text = messageVO.player_name + ":" + messageVO.content;

			}else{
				// サーバーからのメッセージ
				messageText.color = Color.yellow;
				messageText.text = messageVO.content;
			}
		}		
		RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>
		/// 出てくるアニメーション
		/// </summary>
		public void TweenInMessage()
		{
			rectTransform.localScale = new Vector3(1f, 0f, 1f);
			rectTransform.scaleTo(0.2f, new Vector3(1f, 1f, 1f));

			// First() makes the timer fire once; the subscription is kept so that an earlier
			// tween-out can cancel it.
			_timeSpanSubscription =
				Observable.Timer(TimeSpan.FromSeconds(TO_TWEENOUT_SEC))
					.First()
					.Subscribe(_ => TweenOutMessage());
		}

		/// <summary>
		/// 消えるアニメーション
		/// </summary>
		public void TweenOutMessage()
		{

			// Disposing here stops the timer from starting a second tween-out after an early call.
			if (_timeSpanSubscription != null)
			{
				_timeSpanSubscription.Dispose();
				_timeSpanSubscription = null;
			}
			
			rectTransform.localScale = new Vector3(1f, 1f, 1f);

			var tweenOutFlow = new GoTweenFlow();

			var config = new GoTweenConfig();
			config.vector2Prop("anchoredPosition", new Vector2(20, -50));
			// The move and the y-scale-to-zero are both inserted at time 0, so they run together
			// over 0.2 seconds.
			tweenOutFlow.insert(0f, Go.to(rectTransform, 0.2f, config));
			tweenOutFlow.insert(0f, rectTransform.scaleTo(0.2f, new Vector3(1f, 0f, 1f)));
			tweenOutFlow.setOnCompleteHandler(delegate
			{
				// The GameObject is destroyed when the flow completes, and the flow is destroyed
				// along with it.
				Destroy(this.gameObject);
				tweenOutFlow.destroy();
			});
			tweenOutFlow.play();
		}
	}
}
