/*
 * Moves a UI element back and forth along one axis around the position it had at Awake, following
 * a sine of elapsed time. Update computes the new position and writes it to a ReactiveProperty,
 * and a subscription set up in Awake copies each value to anchoredPosition. Any other code that
 * moves this element is therefore overridden on the next frame.
 */
using UnityEngine;
using UniRx;


namespace Jalriren.UI
{
/// <summary>
/// 一定のリズムで往復するUIコンポーネント
/// </summary>
public class HarmonicMove : MonoBehaviour
{
    /// <summary>
    /// 左右の往復フラグ
    /// </summary>
    [SerializeField]
    bool _isReverse;

    /// <summary>
    /// 往復の方向フラグ
    /// </summary>
    [SerializeField]
    bool _isSide;

    /// <summary>
    /// 初期座標
    /// </summary>
    Vector2 _basePos = new Vector2();

    /// <summary>
    /// 往復半径
    /// </summary>
    [SerializeField]
    float _upAndDownRadius = 5f;

    /// <summary>
    /// 周波数
    /// </summary>
    [SerializeField]
    float _frequency = 1f;

    ReactiveProperty<Vector2> _anchoredPos = new ReactiveProperty<Vector2>(Vector2.zero);

    float _sec;

    /// <summary>
    /// The object must have a RectTransform. Otherwise this cast gives null and Awake throws.
    /// </summary>
    RectTransform rectTransform
    {
        get { return transform as RectTransform; }
    }

    void Awake()
    {
        // The base position is captured once, so layout changes made after Awake are not picked
        // up.
        _anchoredPos.Value = _basePos = rectTransform.anchoredPosition;

        _anchoredPos
            .Subscribe(a => rectTransform.anchoredPosition = a);
    }

    void Update()
    {
        if (_isSide)
        {
            // Offset = radius * sin(2π * sec * frequency). With radius 5 and frequency 1, sec 0.25
            // gives +5 and sec 0.75 gives -5. _isReverse negates the phase, which mirrors the
            // motion.
            _anchoredPos.Value = new Vector2(_basePos.x + _upAndDownRadius * Mathf.Sin(Mathf.PI * 2 * _sec * _frequency * (_isReverse ? -1 : 1)), _basePos.y);
        }
        else
        {
            _anchoredPos.Value = new Vector2(_basePos.x, _basePos.y + _upAndDownRadius * Mathf.Sin(Mathf.PI * 2 * _sec * _frequency * (_isReverse ? -1 : 1)));
        }

        // Time advances after the position is set, so the first frame sits exactly at the base
        // position.
        _sec += Time.deltaTime;
    }
}

} // UI
