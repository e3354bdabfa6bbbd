/*
 * Runs one clickable point on the solo field map: it clones the point's map part and map object
 * under itself, shows whether the point can be chosen, and plays the object's arrival and clear
 * animations. Initialize must come first; it sets up the click sound, the clones and a
 * FieldMapObject, then marks the point unreachable. The Play methods keep one subscription at a
 * time, so only the latest callback fires.
 */
using System;
using Jalriren.VO;
using Jalriren.SwfMovieClip;
using Jalriren.Sound;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

namespace Scenes.ExpeditionMenu.Solo
{
	[DisallowMultipleComponent]
	public class FieldPoint : UnityEngine.MonoBehaviour, System.IDisposable, IPointerClickHandler
	{
		enum State
		{
			Idle,
			Arrived,
			Clear,
			ClearedIdle,
		}

		SoloBattlePointVO _pointVO;
		Button _button;
		RectTransform _rectTransform;
		bool _reachable;

		GameObject _mapPartGO;
		GameObject _reachableCherryPrefab;

		GameObject _sePrefab;
		SEContainer _seContainer;

		GameObject _mapObjectGO;

		FieldMapObject _fieldMapObject;
		IDisposable _playAnimationDisposable;

		public event System.Action<SoloBattlePointVO> onClick;

		/// <summary>
		/// Clicks on an unreachable point are ignored, with no sound and no callback.
		/// </summary>
		void IPointerClickHandler.OnPointerClick( PointerEventData eventData )
		{
			if( _reachable )
			{
				if( _seContainer != null )
				{
					_seContainer.PlaySE();
				}
				// 押されたら、呼び出し元にコールバック
				onClick( _pointVO );
			}
		}

		public SoloBattlePointVO pointVO { get { return _pointVO; } }

		public int[] indexes { get { return pointVO.indexes; } }

		public RectTransform rectTransform
		{
			get
			{
				if( _rectTransform == null )
				{
					_rectTransform = transform as RectTransform;
				}
				return _rectTransform;
			}
		}

		public bool reachable { get { return _reachable; } }

		public GameObject mapPartGO 
		{ 
			set
			{
				// Destroying the previous clone first keeps only one part copy under the point.
				if( _mapPartGO )
				{
					GameObject.Destroy( _mapPartGO );
				}
				// 表示用ノードの初期化
				if( value )
				{
					_mapPartGO = GameObject.Instantiate( value );
					// Instantiate gives the copy a clone suffix; restoring the prefab name keeps
					// the name stable.
					_mapPartGO.name = value.name;
					var images = _mapPartGO.GetComponentsInChildren<UnityEngine.UI.Image>( true );
					foreach( var image in images )
					{
						// The true argument includes inactive children, so none of the copied
						// images takes pointer raycasts.
						image.raycastTarget = false;
					}
					_mapPartGO.transform.SetParent( transform, false );
				}
			}
		}

		public FieldMapObject fieldMapObject{ get { return _fieldMapObject; } }

		public void Initialize( SoloBattlePointVO pointVO, GameObject reachableCherryPrefab, GameObject seFieldPointClick )
		{
			_pointVO = pointVO;

			_reachableCherryPrefab = reachableCherryPrefab;

			// SE
			_sePrefab = seFieldPointClick;
			var se = GameObject.Instantiate( _sePrefab );
			se.transform.SetParent( transform, false );
			_seContainer = se.GetComponent<SEContainer>();

			// マップ部品
			mapPartGO = pointVO.mapPartGO;

			if( _pointVO.mapObjectGO )
			{
				_mapObjectGO = Instantiate( _pointVO.mapObjectGO );
				_mapObjectGO.name = _pointVO.mapObjectGO.name;
				var images = _mapObjectGO.GetComponentsInChildren<UnityEngine.UI.Image>( true );
				foreach( var image in images )
				{
					image.raycastTarget = false;
				}
				_mapObjectGO.transform.SetParent( transform, false );

				// RequireComponent adds an Animator if the clone lacks one, and Awake, run by
				// AddComponent on an active object, caches it before UpdateClearedPoint plays a
				// state.
				_fieldMapObject = _mapObjectGO.AddComponent<FieldMapObject>();
				UpdateClearedPoint();
			}

			// Every point starts unreachable until UpdateReachable(true) is called.
			UpdateReachable( false );
		}

		public void UpdateClearedPoint()
		{
			// フィールドオブジェクトが配置されていない場合は何もしない
			if( _pointVO == null || _fieldMapObject == null )
			{
				return;
			}

			if( pointVO.cleared )
			{
				_fieldMapObject.PlayClearedIdle();
			}
			else
			{
				_fieldMapObject.PlayIdle();
			}
		}

		public void UpdateReachable( bool isReachable )
		{
			_reachable = isReachable;

			if( _mapPartGO )
			{
				// チェリーは分岐点のみ
				if( pointVO.kind == 0 || pointVO.relations.Count == 0 )
				{
					return;
				}

				// チェリーの表示を変更
				foreach( var trans in _mapPartGO.transform )
				{
					(trans as Transform).GetComponent<Image>().color = isReachable ? UnityEngine.Color.white : UnityEngine.Color.gray;
					// Each child of the part ends up as follows: reachable and not cleared gives
					// white plus one ReachableCherry, and FindChild stops a second one being
					// added; reachable but cleared gives white with the cherry removed;
					// unreachable gives gray with the cherry removed.
					if( isReachable && !_pointVO.cleared )
					{
						if( (trans as Transform).FindChild( "ReachableCherry" ) == null )
						{
							var cherry = UnityEngine.GameObject.Instantiate( _reachableCherryPrefab );
							cherry.name = "ReachableCherry";
							cherry.transform.SetParent( (trans as Transform).transform, false );
						}
					}
					else
					{
						var cherry = (trans as Transform).FindChild( "ReachableCherry" );
						if( cherry != null )
						{
							UnityEngine.GameObject.Destroy( cherry.gameObject );
						}
					}
				}
			}
		}

		public void PlayClearIdleAnimation()
		{
			if( _playAnimationDisposable != null )
			{
				// Cancels any pending Clear or Arrived callback so it cannot fire after the switch
				// to cleared idle.
				_playAnimationDisposable.Dispose();
			}
			_fieldMapObject.PlayClearedIdle();
		}

		public void PlayClearAnimation( Action<SoloBattlePointVO> callback )
		{
			if( _playAnimationDisposable != null )
			{
				_playAnimationDisposable.Dispose();
			}

			// Subscribing before PlayClear makes the subject exist and be listened to before the
			// finish arrives; with First(), the callback runs once.
			_playAnimationDisposable = _fieldMapObject.OnClearAnimationFinishAsObservable()
				.First()
				.Subscribe( info => 
				{
					// アニメーション終了時にコールバック
					if( callback != null )
					{
						callback( pointVO );
					}
				});
			_fieldMapObject.PlayClear();
		}

		public void PlayArrivedAnimation( Action<SoloBattlePointVO> callback )
		{
			if( _playAnimationDisposable != null )
			{
				_playAnimationDisposable.Dispose();
			}

			// Same ordering as PlayClearAnimation, applied to the Arrived state.
			_playAnimationDisposable = _fieldMapObject.OnArrivedFinishAsObservable()
				.First()
				.Subscribe( info =>
				{
					// アニメーション終了時にコールバック
					if( callback != null )
					{
						callback( pointVO );
					}
				});
			_fieldMapObject.PlayArrived();
		}

		public void Dispose()
		{
			_pointVO = null;
			_reachableCherryPrefab = null;
			// An empty delegate drops every subscriber while keeping the event callable.
			onClick = delegate {};
			if( _mapPartGO )
			{
				GameObject.Destroy( _mapPartGO );
			}

			if( _mapObjectGO )
			{
				// The subscription and the FieldMapObject are released before the clone that holds
				// them is destroyed.
				if( _playAnimationDisposable != null )
				{
					_playAnimationDisposable.Dispose();
				}
				_fieldMapObject.Dispose();
				GameObject.Destroy( _mapObjectGO );
			}
		}
	}
}
