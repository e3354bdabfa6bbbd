/*
 * Base class for 2D-layer chips. It maps 3D positions to local UI coordinates and back, and
 * provides empty drag handlers and an empty Execute for subclasses. Initialize must run first,
 * because both conversions read the values it stores.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// キャラベース
// 2Dレイヤの物
public class NVObject2d : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	// 内部変数
	private Camera _uiCamera;
	private float _baseHeight;
	private RectTransform _parentRT;

	// 初期化関数
	public void Initialize(Camera uiCamera, float baseHeight) {
		_parentRT = gameObject.transform.parent.GetComponent<RectTransform>();
		_uiCamera = uiCamera;
		_baseHeight = baseHeight;
	}

	// 2D座標算出関数
	protected Vector2 Calculate2D(Vector3 position) {
		// With base height 1, (2,1,3) maps to (2, 1.5) times the scale. Calculate3D divides by the
		// same scale and doubles Y back into Z.
		return new Vector2(position.x, (position.z+position.y-_baseHeight)/2f) * 45.254833f;
	}

	// 3D座標算出関数
	protected Vector3 Calculate3D(Vector2 position) {
		// 2D空間から3D空間へ→スクリーン座標になる
		Vector2 localPoint = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentRT, position, _uiCamera, out localPoint);
		// 2D座標→3D座標
		Vector3 pos = new Vector3(localPoint.x, 0f, localPoint.y*2f) / 45.254833f;
		// 指定しないと次のUpdateで落ちる
		pos.y = _baseHeight;
		// 結果を返す
		return pos;
	}

	// 実行関数
	public virtual void Execute() { }

	public virtual void OnBeginDrag(PointerEventData ped) { }

	public virtual void OnDrag(PointerEventData ped) { }

	public virtual void OnEndDrag(PointerEventData ped) { }
}
