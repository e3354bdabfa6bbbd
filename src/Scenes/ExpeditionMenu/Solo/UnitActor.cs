/*
 * Shows one unit on the exploration field and keeps its walk animation facing the way it moves.
 * Init adds a child movie clip: HeroineMovieClip for player units, ShikihimeMovieClip for all
 * others. It then subscribes to per-frame position changes and to the unit's dead flag, and
 * Dispose ends both subscriptions. Nothing here moves the unit. Facing follows changes in
 * anchoredPosition caused by any other code.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.SwfMovieClip;
using Jalriren.Battle.UI;

namespace Scenes.ExpeditionMenu.Solo
{
	/// <summary>
	/// 探索フィールドでのユニット動作クラス
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasGroup))]
	public class UnitActor : MonoBehaviour {

		private RectTransform _rectTransform;
		public RectTransform rectTransform {
			get {
				if(_rectTransform == null) _rectTransform = transform as RectTransform;
				return _rectTransform;
			}
		}

		private CanvasGroup _canvasGroup;
		private CanvasGroup canvasGroup {
			get {
				if(_canvasGroup == null) _canvasGroup = GetComponent<CanvasGroup>();
				return _canvasGroup;
			}
		}

		private CanvasSwfMovieClip _cmc;

		// 購読解除用
		private IDisposable _moveDisposable;
		private IDisposable _deadEffectDisposable;
		private Vector2 _moveDelta;
		public Vector2 moveDelta { get { return _moveDelta; } }

		/// <summary>
		/// Initial position given to the movie clip through SetInitPos.
		/// </summary>
		private readonly Vector2 _offset = new Vector2(-32f, 80f);

		public void Init(FieldMapUnitVO a_fieldMapUnitVO, Vector2 a_initMoveDelta)
		{
			// ユニット情報の設定
			// Actor作成
			var actorGO = new GameObject(a_fieldMapUnitVO.unitName);
			actorGO.transform.SetParent( gameObject.transform, false );

			// Actor初期化
			if (a_fieldMapUnitVO.isPlayerUnit) {
				var actor = actorGO.AddComponent<HeroineMovieClip>();
				actor.Initialize(a_fieldMapUnitVO.chipAsset);
				actor.Stop();
			} else {
				var actor = actorGO.AddComponent<ShikihimeMovieClip>();
				actor.Initialize(a_fieldMapUnitVO.chipAsset);
				actor.Stop();
			}

			_cmc = actorGO.GetComponent<CanvasSwfMovieClip>();
			_cmc.SetInitPos(_offset);

			// 移動に関する購読登録
			_moveDisposable = SubscribeOnMove(a_initMoveDelta);
			_deadEffectDisposable = SubscribeDead(a_fieldMapUnitVO);
		}

		public void Play(string motion, bool loop = true)
		{
			// Does nothing until Init has found the movie clip.
			if(_cmc == null) return;

			_cmc.GotoAndPlay(motion, loop);
		}

		private void OnMove(Vector2 delta)
		{
			var xy = GetComponentInChildren<UnitMovieClip>();
			var walkDir = UnitMovieClip.WalkDirection.None;

			// Maps the sign of each axis to a facing, with zero counted as positive and positive y
			// as "back". For example, (0, -3) gives FrontRight and (-2, 5) gives BackLeft.
			if ( delta.x >= 0 && delta.y >= 0 ) {
				walkDir = UnitMovieClip.WalkDirection.BackRight;
			} else if ( delta.x < 0 && delta.y >= 0 ) {
				walkDir = UnitMovieClip.WalkDirection.BackLeft;
			} else if ( delta.x >= 0 && delta.y < 0 ) {
				walkDir = UnitMovieClip.WalkDirection.FrontRight;
			} else if ( delta.x < 0 && delta.y < 0 ) {
				walkDir = UnitMovieClip.WalkDirection.FrontLeft;
			}

			xy.walkDirection = walkDir;

		}

		public void Dispose()
		{
			if (_moveDisposable != null) {
				_moveDisposable.Dispose();
			}
			_moveDisposable = null;

			if (_deadEffectDisposable != null) {
				_deadEffectDisposable.Dispose();
			}
			_deadEffectDisposable = null;
		}

		private IDisposable SubscribeOnMove(Vector2 a_initMoveDelta)
		{
			// Includes inactive children and starts the looping "walk_f" motion before any
			// movement is seen.
			var unitComp = GetComponentsInChildren<UnitMovieClip>(true).First();
			unitComp.GotoAndPlay("walk_f", true, null);

			// 初期移動値。
			// ユニットの素の位置から-1されている位置を最初の位置として登録したいため
			Vector2 oldPosition = Vector2.zero;
			// A nonzero initial delta sets oldPosition as if the unit had just stepped by it, and
			// turns the unit to face that way at once. For example, position (100, 50) with delta
			// (1, -1) gives oldPosition (99, 51) and FrontRight. With a zero delta, oldPosition
			// starts at the origin.
			if (a_initMoveDelta != Vector2.zero) {
				oldPosition = rectTransform.anchoredPosition - a_initMoveDelta;
				OnMove(a_initMoveDelta);
			}

			var disposable = this.UpdateAsObservable()
				.Where(_ => oldPosition != rectTransform.anchoredPosition)
				.Select(_ => {
					_moveDelta = rectTransform.anchoredPosition - oldPosition;
					oldPosition = rectTransform.anchoredPosition;
					return _moveDelta;
				})
				.Subscribe(OnMove);

			return disposable;
		}

		private IDisposable SubscribeDead(FieldMapUnitVO fieldMapUnitVO)
		{
			var disposable = fieldMapUnitVO.IsDead.Subscribe(isDead => {
				// A dead unit stays visible at half opacity; reviving it restores full opacity.
				canvasGroup.alpha = isDead ? 0.5f : 1.0f;
			});

			return disposable;
		}
	}
}
