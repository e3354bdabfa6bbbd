/*
 * Lets a UI icon be picked up by a press and then follow the mouse until the left button is
 * released. OnPointerDown runs a subclass hook and then sets the attached flag. While that flag is
 * set and the button is held, Update moves the icon each frame; on the first such frame it also
 * fires the start callback and plays a scale pulse. On release, Update fires the end callback and
 * detaches the icon.
 */
using UnityEngine;
using System;
using Jalriren.Util;
using UnityEngine.EventSystems;

namespace Jalriren.UI {
	public class DragIcon : MonoBehaviour, IPointerDownHandler
	{
		/// <summary>
		/// Pointer and panel positions in the parent's local space, recorded by
		/// SetUIPosFromScreenPos and used as the origin for later pointer-following moves.
		/// </summary>
		private Vector2 _originalLocalPointerPosition;
		private Vector3 _originalPanelLocalPosition;
		private RectTransform _parentRectTransform;
		
		private RectTransform _rectTransform;
		private Action _onEndDragCallBack;
		private Action _onStartDragCallBack;
		private GoTweenChain _chain;
		
		private bool _attached;
		private bool _uiFlg;

		/// <summary>
		/// Makes the start callback and pulse fire once per press rather than on every frame.
		/// </summary>
		private bool _onStartFuncCalled;
		



		// ========= MonoBehaviour =========
		#region MonoBehaviour
		
		private RectTransform parentRectTransform {
			get
			{
				if (_parentRectTransform == null)
				{
					_parentRectTransform = transform.parent as RectTransform;
				}
				return _parentRectTransform;
			}
		}

		private RectTransform rectTransform {
			get
			{
				if (_rectTransform == null)
				{
					_rectTransform = transform as RectTransform;
				}
				return _rectTransform;
			}
		}
		
		private GoTweenChain chain
		{
			get
			{
				if (_chain == null)
				{
					GoTweenChain chain = CustomizeChain();
					
					// Built lazily: a subclass can supply its own chain through CustomizeChain,
					// otherwise a default pulse scales to 1.3, 1.0, 1.1 and back to 1.0. The
					// complete handler destroys the chain and clears the field, so the next access
					// builds a fresh one.
					if (chain == null)
					{
						_chain = new GoTweenChain();
                        _chain.append(transform.scaleTo(0.1f, 1.3f));
						_chain.append(transform.scaleTo(0.1f, 1.0f));
						_chain.append(transform.scaleTo(0.1f, 1.1f));
						_chain.append(transform.scaleTo(0.1f, 1.0f));
					}
					else
					{
						_chain = chain;
					}
					
					//振動し終わったら停止させる
					_chain.setOnCompleteHandler((tween) =>
					{
						_chain.destroy();
						_chain = null;
					});
				}
				return _chain;
			}
		}

		public bool attached {
			get
			{
				return _attached;
			}
		}

        public void Initialize(Action onStartDragCallBack, Action onEndDragCallBack, bool attached, bool uiFlg = true)
        {
            _onEndDragCallBack = onEndDragCallBack;
            _onStartDragCallBack = onStartDragCallBack;
            _attached = attached;
            _uiFlg = uiFlg;
        }
		private void Update()
		{
			if(_attached == false) return;
			
			if(Input.GetMouseButton(0))
			{
				if(_uiFlg)
				{
					ConvertScreenToUIPosition(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
				}
				else
				{
					rectTransform.position = Input.mousePosition;
				}
				
				if(_onStartFuncCalled == false)
				{
					_onStartFuncCalled = true;
					if(_onStartDragCallBack != null)
					{
						_onStartDragCallBack();
					}
					chain.play();
				}
				
			}
			else
			{
				// Runs on the first frame the button is up; clearing _attached afterwards makes
				// the end callback fire only once per press.
				if(_onEndDragCallBack != null)
				{
					_onEndDragCallBack();
				}
				
				_attached = false;
				_onStartFuncCalled = false;
			}
		}

		#endregion

		// ========= Public Method =========
		#region Public Method
		
		public void SetUIPosFromScreenPos(Vector2 screenPos){
			
			// Moves the icon using the previous origin, then records the resulting position and
			// this pointer point as the new origin, so a later conversion of the same point leaves
			// the icon where it is.
			ConvertScreenToUIPosition(screenPos);
			_originalPanelLocalPosition = rectTransform.localPosition;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform,
			                                                        screenPos,Camera.main, out _originalLocalPointerPosition);
			
		}
		
		public void ShrinkAndDestroy()
		{
			//Shrink
			var rect = transform as RectTransform;
			rect.pivot = new Vector2(0.5f, 0.5f);
			
			if(_chain != null)
			{
				_chain.complete();
				_chain.destroy();
				_chain = null;
			}
			
			transform.scaleTo(0.1f, 0f, false).setOnCompleteHandler((tween2) =>
			{               
				Dispose();
				
           	});
		}
		
		public void ConvertScreenToUIPosition(Vector2 screenPosition) {

			Vector2 localPointerPosition;
	        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
	            parentRectTransform, screenPosition, Camera.main, out localPointerPosition))
	        {
	            
	            // Example: origin pointer (100, 50), origin panel (10, 20) and current pointer
	            // (130, 40) give an offset of (30, -10) and a panel position of (40, 10). If the
	            // screen point cannot be mapped into the parent rectangle, the position is left
	            // unchanged.
	            Vector3 offsetToOriginal = localPointerPosition - _originalLocalPointerPosition;
	            rectTransform.localPosition = _originalPanelLocalPosition + offsetToOriginal;
	        }

	
		}

		#region IPointerDownHandler
		public void OnPointerDown(PointerEventData eventData)
		{
			OnPointerDownInternal();
			_attached = true;
		}

		#endregion

		// ========= Private Method =========
		private void Dispose()
		{
			if(_chain != null)
			{
				_chain.destroy();
				_chain = null;
			}
			UnityEngine.GameObject.Destroy(gameObject);
		}
		#region virtual method
		
		//override用
		virtual protected void OnPointerDownInternal(){}
	
		virtual protected GoTweenChain CustomizeChain(){ return null; }
		#endregion

		#endregion
	}
}
