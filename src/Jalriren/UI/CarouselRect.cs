/*
 * Turns a ScrollRect into a paged carousel that comes to rest on one item of its content. Each
 * active child of content gets an evenly spaced normalized stop. When a drag ends, a fast enough
 * final pointer delta pages forward or back; otherwise LateUpdate eases the view to the stop
 * nearest where it was left, using one Go.to tween per axis. A drag along an axis this view does
 * not scroll is handed to parent event handlers. An optional UIIndicator gets arrow buttons wired
 * to MoveToNext/MoveToPrev and receives the current index every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalriren.UI
{
	/**
	 * @brief スワイプ可能なスクロールビュー
	 */
	public class CarouselRect : ScrollRect
	{
		/// <summary>
		/// Compared in OnEndDrag against eventData.delta, the pointer movement in screen pixels
		/// since the previous event, so with 0.5 any release whose last frame moved more than half
		/// a pixel along a scrolled axis pages.
		/// </summary>
		public const float SWITCH_THRESHOLD_SPEED = 0.5f;	//!< このスピードを超えたら、フリック操作によって移動する
		/// <summary>
		/// Set in Awake or ChangeUIIndicator; while null, UpdateCurrentItemInfo skips the page
		/// update.
		/// </summary>
		UIIndicator _uiIndicatorScript = null;	//!< UIIndicatorのスクリプト

		//! フリック操作によって移動する閾値
		public float switchThresholdSpeed = SWITCH_THRESHOLD_SPEED;
		//! イベントを伝播させのに使用するフィールド
		bool eventCancelAndBubbling;

		//! @brief 現在のアイテムのインデックス
		public int currentItemIndex { get; private set; }
		//! @brief 現在のスクロール内容矩形の正規化された相対位置
		Vector2 currentItemNormalizedPosition { get; set; }

		/// <summary>
		/// Kept so StopMovement can destroy a running slide; null when no slide has been started
		/// since the last stop.
		/// </summary>
		GoTween horizontalGoTween { get; set; }	//!< 水平方向のスクロールトゥイーン
		GoTween verticalGoTween { get; set; }	//!< 垂直方向のスクロールトゥイーン

		//! @brief 水平方向にスライド中かどうかのフラグ
		public bool horizontalSliding { get; private set; }

		//! @brief 垂直方向にスライド中かどうかのフラグ
		public bool verticalSliding { get; private set; }

		//! @brief スライド中かどうかのフラグ
		bool sliding { get { return horizontalSliding || verticalSliding; } }

		//! @brief ドラッグ中かどうかのフラグ
		bool dragging { get; set; }

		//! @brief 初期化
		public virtual void Awake()
		{
			// With inertia off, the position moves after release only through the snap tweens.
			// Clamped keeps the normalized position in 0..1, the range the item stops are spread
			// over.
			OverrideUnsupportedConfig();

			// The indicator is optional, but if it exists its RightArrow and LeftArrow children
			// must each carry a Button, since the lookups are used without null checks.
			var targetUiIndicator = transform.FindDeep("UIIndicator");
			if (targetUiIndicator != null) {
				var rightArrowGO = targetUiIndicator.FindDeep ("RightArrow");
				rightArrowGO.GetComponent <Button> ().onClick.AddListener (() => {
					MoveToNext ();
				});
				var leftArrowGO = targetUiIndicator.FindDeep ("LeftArrow");
				leftArrowGO.GetComponent <Button> ().onClick.AddListener (() => {
					MoveToPrev ();
				});
				_uiIndicatorScript = targetUiIndicator.GetComponent<UIIndicator> ();
			}

			base.Awake();
		}

		/**
		 * @brief 未対応の設定をオーバーライドする
		 */
		void OverrideUnsupportedConfig()
		{
			if (inertia)
			{
				inertia = false;
				Debug.logger.LogWarning("Warning", "inertia was set to false.", this);
			}
			if (movementType != MovementType.Clamped)
			{
				movementType = MovementType.Clamped;
				Debug.logger.LogWarning("Warning", "movementType was set to Clamped.");
			}
		}

		//! @brief フレーム更新
		protected override void LateUpdate()
		{
			// Repeated every frame so a later change to inertia or movementType in the inspector
			// or by script is reverted again.
			OverrideUnsupportedConfig();
			
			base.LateUpdate();

			// Snap step: once no drag or tween is running and the view is off the current item's
			// exact stop, a slide starts. With 3 items (stops 0, 0.5, 1) and a slow release at
			// 0.4, the previous frame's UpdateCurrentItemInfo chose index 1, so the view slides to
			// 0.5.
			if (!dragging && !sliding)
			{
				var itemNormalizedPosition = ItemIndexToNormalizedPosition(currentItemIndex);
				var moved = normalizedPosition != itemNormalizedPosition;
				if (moved)
				{
					SlideToIndexPosition(currentItemIndex);
				}
			}

			// Runs during drags and tweens too, so currentItemIndex follows whichever stop is
			// nearest at that moment.
			UpdateCurrentItemInfo();
		}

		//! @brief ポインティング デバイスのドラッグが潜在的にドラッグされようとしていることを通知します。このコールバックは、ドラッグが判明する前に呼び出されます。
		public override void OnInitializePotentialDrag (PointerEventData eventData)
		{
			transform.DoParentEventSystemHandler<IInitializePotentialDragHandler>(parent => {
				parent.OnInitializePotentialDrag(eventData);
			});
			base.OnInitializePotentialDrag(eventData);
			// Touching the view mid-slide destroys the tween, freezing the content where it is.
			StopMovement();
		}

		//! @brief ドラッグ開始時に呼び出されます。スクロールしない方向へのドラッグは親に伝播します
		public override void OnBeginDrag(PointerEventData eventData)
		{
			// The first frame's delta decides the owner of the whole gesture. A dominant motion
			// along an axis this view does not scroll bubbles to the parents. Equal magnitudes
			// stay here. The flag then routes OnDrag and OnEndDrag for the same gesture.
			if (!horizontal && Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
			{
				eventCancelAndBubbling = true;
			}
			else if (!vertical && Mathf.Abs(eventData.delta.x) < Mathf.Abs(eventData.delta.y))
			{
				eventCancelAndBubbling = true;
			}
			else
			{
				eventCancelAndBubbling = false;
			}

			if (eventCancelAndBubbling)
			{
				transform.DoParentEventSystemHandler<IBeginDragHandler>(parent => {
					parent.OnBeginDrag(eventData);
				});
			}
			else
			{
				base.OnBeginDrag(eventData);
				// Only a gesture handled here marks dragging, which holds off the LateUpdate snap.
				dragging = true;
			}
		}

		//! @brief ポインティングデバイスでドラッグされたとき、ドラッグされている間毎フレーム呼び出されます
		public override void OnDrag(PointerEventData eventData)
		{
			if (eventCancelAndBubbling)
			{
				transform.DoParentEventSystemHandler<IDragHandler>(parent => {
					parent.OnDrag(eventData);
				});
			}
			else
			{
				base.OnDrag(eventData);
			}
		}

		//! @brief ドラッグが終了した時に呼び出されます
		public override void OnEndDrag(PointerEventData eventData)
		{
			// Cleared in both branches so the snap can resume next frame.
			dragging = false;

			if (eventCancelAndBubbling)
			{
				transform.DoParentEventSystemHandler<IEndDragHandler>(parent => {
					parent.OnEndDrag(eventData);
				});
			}
			else
			{
				base.OnEndDrag(eventData);
	
				if (horizontal)
				{
					// A negative x delta (pointer moving left) goes to the next item, for example
					// delta.x = -12 gives MoveToNext. Below the threshold nothing happens here and
					// LateUpdate snaps to the nearest stop.
					if (Mathf.Abs(eventData.delta.x) > switchThresholdSpeed)
					{
						if (eventData.delta.x < 0)
						{
							MoveToNext();
						}
						else
						{
							MoveToPrev();
						}
						// Returning stops a carousel that scrolls both ways from paging twice for
						// one release.
						return;
					}
				}
				if (vertical)
				{
					if (Mathf.Abs(eventData.delta.y) > switchThresholdSpeed)
					{
						if (eventData.delta.y < 0)
						{
							MoveToNext();
						}
						else
						{
							MoveToPrev();
						}
					}
				}
			}
		}

		//! @brief スクロールを停止
		public override void StopMovement()
		{
			// Clearing both sliding flags lets LateUpdate start a new snap on the next frame
			// unless a drag is in progress.
			base.StopMovement();

			if (horizontalGoTween != null)
			{
				horizontalGoTween.destroy();
				horizontalGoTween = null;
			}
			if (verticalGoTween != null)
			{
				verticalGoTween.destroy();
				verticalGoTween = null;
			}
			horizontalSliding = false;
			verticalSliding = false;
		}

		/**
		 * @brief インデックスが示すアイテムの位置にスクロール
		 * @param[in] itemIndex アイテムのインデックス
		 */
		public virtual void SetToIndexPosition(int itemIndex)
		{
			// Jumps without animation and leaves currentItemIndex untouched; the nearest-stop
			// search at the end of the next LateUpdate updates it.
			StopMovement();
			
			var p = ItemIndexToNormalizedPosition(itemIndex);
			horizontalNormalizedPosition = p[0];
			verticalNormalizedPosition = p[1];
		}

		//! @brief 強制的にインデックスが示すアイテムの位置にスクロール
		public void SetForceIndexPosition(int itemIndex)
		{
			SetToIndexPosition(itemIndex);
			// Setting the index here makes it readable before the next frame recomputes it.
			currentItemIndex = itemIndex;
		}
		
		/**
		 * @brief インデックスが示すアイテムの位置に滑らかにスクロール
		 * @param[in] itemIndex アイテムのインデックス
		 */
		public virtual void SlideToIndexPosition(int itemIndex)
		{
			// Stopping first keeps an older tween from animating the same property against the new
			// one.
			StopMovement();

			var p = ItemIndexToNormalizedPosition(itemIndex);

			var configH = new GoTweenConfig();
			// The tween drives the ScrollRect property named by this string on this object over
			// 0.3 s. An axis that does not scroll is still tweened toward its stop value of 0.
			configH.addTweenProperty(new FloatTweenProperty("horizontalNormalizedPosition", p[0]));
			configH.setEaseType(GoEaseType.QuintOut);
			// The sliding flags span the tween's lifetime and keep LateUpdate from restarting the
			// slide every frame.
			configH.onInit(delegate(AbstractGoTween tween) { horizontalSliding = true; });
			configH.onComplete(delegate(AbstractGoTween tween) { horizontalSliding = false; });
			horizontalGoTween = Go.to(this, 0.3f, configH);

			var configV = new GoTweenConfig();
			configV.addTweenProperty(new FloatTweenProperty("verticalNormalizedPosition", p[1]));
			configV.setEaseType(GoEaseType.QuintOut);
			configV.onInit(delegate(AbstractGoTween tween) { verticalSliding = true; });
			configV.onComplete(delegate(AbstractGoTween tween) { verticalSliding = false; });
			verticalGoTween = Go.to(this, 0.3f, configV);
		}

		//! @brief 有効になっているスクロールアイテムの個数を取得する
		int GetActiveContentNum()
		{
			// Counts only children with activeSelf set. Stops depend on this count alone, so index
			// i is the i-th evenly spaced stop, not a particular child.
			var activeContentNum = 0;
			foreach (Transform t in content.transform)
			{
				if (t.gameObject.activeSelf)
				{
					++activeContentNum;
				}
			}
			return activeContentNum;
		}

		//! @brief 現在表示しているアイテムの情報を更新する
		void UpdateCurrentItemInfo()
		{
			if (content == null) return;
			var activeContentNum = GetActiveContentNum();
			// Example: 4 active items give stops 0, 1/3, 2/3, 1. A horizontal position of 0.6 has
			// differences 0.6, 0.27, 0.07 and 0.4, so index 2 is chosen. The strict < keeps the
			// lower index on ties.
			if (activeContentNum < 1) return;

			var nx = 0f;

			if (horizontal) {
				var minDiff = float.MaxValue;
				for (var i = 0; i < activeContentNum; ++i) {
					var handle = ItemIndexToNormalizedPosition (i) [0];
					var diff = Mathf.Abs (horizontalNormalizedPosition - handle);
					if (diff < minDiff) {
						nx = handle;
						minDiff = diff;
						currentItemIndex = i;
					}
				}
			}

			var ny = 0f;
			if (vertical) {
				var minDiff = float.MaxValue;
				for (var i = 0; i < activeContentNum; ++i) {
					var handle = ItemIndexToNormalizedPosition (i) [1];
					var diff = Mathf.Abs (verticalNormalizedPosition - handle);
					if (diff < minDiff) {
						ny = handle;
						minDiff = diff;
						// When both axes scroll, the vertical result overwrites the horizontal
						// one.
						currentItemIndex = i;
					}
				}
			}

			currentItemNormalizedPosition = new Vector2(nx, ny);

			if (_uiIndicatorScript != null)
				_uiIndicatorScript.UpdateCurrentPage (currentItemIndex);
		}

		/**
		 * @brief アイテムのインデックスから正規化された相対座標を取得する
		 * @param[in] itemIndex アイテムのインデックス
		 * @return 正規化された相対座標
		 */
		Vector2 ItemIndexToNormalizedPosition(int itemIndex)
		{
			// Stop i is i/(n-1) on each scrolled axis and 0 on the others. For example, n = 5 and
			// i = 3 gives 0.25 × 3 = 0.75. The result is zero when content is missing, or when
			// itemIndex is above the active count.
			if (content == null) return Vector2.zero;
			var activeContentNum = GetActiveContentNum();
			// A single item has no span to spread over (1/0 would give NaN, which never matches).
			if (activeContentNum <= 1 || activeContentNum < itemIndex)
			{
				return Vector2.zero;
			}

			var hx = 0.0f;
			if (horizontal)
			{
				hx = 1.0f / (activeContentNum - 1) * itemIndex;
			}
			var vy = 0.0f;
			if (vertical)
			{
				vy = 1.0f / (activeContentNum - 1) * itemIndex;
			}

			return new Vector2(hx, vy);
		}

		//! @brief 前のアイテムに移動する
		public void MoveToPrev()
		{
			if (content == null) return;

			// At either end nothing happens, so paging does not wrap.
			if (currentItemIndex > 0)
			{
				SlideToIndexPosition(currentItemIndex - 1);
			}
		}

		//! @brief 次のアイテムに移動する
		public void MoveToNext()
		{
			if (content == null) return;

			var activeContentNum = GetActiveContentNum();
			if (currentItemIndex < activeContentNum - 1)
			{
				SlideToIndexPosition(currentItemIndex + 1);
			}
		}

		//! @brief 最初のアイテムに移動する
		public void MoveToFirst()
		{
			if (content == null) return;

			SlideToIndexPosition(0);
		}

		//! @brief 最後のアイテムに移動する
		public void MoveToLast()
		{
			if (content == null) return;

			// With no active items this passes -1, which maps to the zero position.
			SlideToIndexPosition(GetActiveContentNum() - 1);
		}

		public void MoveToOptionalIndex (int index)
		{
			if(content == null) return;
			// The index is forwarded without a range check of its own.
			SlideToIndexPosition (index);
		}

		/**
		 * @brief UiIndicatorを更新
		 * @param[in] indicator 
		 */
		public void ChangeUIIndicator( UIIndicator indicator ){
			// Listeners added to an earlier indicator's arrows stay attached and keep paging this
			// carousel.
			var rightArrowGO = indicator.gameObject.FindDeep("RightArrow");
			rightArrowGO.GetComponent <Button> ().onClick.AddListener (() => {
				MoveToNext ();
			});
			var leftArrowGO = indicator.gameObject.FindDeep("LeftArrow");
			leftArrowGO.GetComponent <Button> ().onClick.AddListener (() => {
				MoveToPrev ();
			});
			_uiIndicatorScript = indicator;
		}
	}
}
