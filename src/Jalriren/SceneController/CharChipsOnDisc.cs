/*
 * Places the character chips on an ellipse and turns them like a disc, with one angle, _rad,
 * driving every chip position through subscriptions made in Awake. Chip taps, disc taps and drags
 * all change that angle: taps tween it by whole quarter turns, while drags move it freely and then
 * snap it to the nearest quarter turn. Each move sets the selected index, whose chip rests at
 * angle zero on the right end of the ellipse, and reports (partyIndex, unitIndex) through
 * onClickCallBack. The fade methods slide the whole object between x 40 and x -320.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Util;
using UniRx;

namespace Jalriren.SceneController {
  [RequireComponent (typeof(EventTrigger))]

  /// <summary>
  /// 歯車上のキャラチップを管理するクラス.
  /// </summary>
  public class CharChipsOnDisc : MonoBehaviour {
    [SerializeField] private RectTransform _charChipsRT;
    [SerializeField] private GameObject[] _charChips;
    [SerializeField] private Image _discImage;
    public List<UnitVO> _unitVOs = new List<UnitVO> ();

    /// <summary>
    /// パーティー編成でクリックされた時に呼び出されるコールバック
    /// </summary>
    public Action<int, int> onClickCallBack;
    private int _currentSelectedUnitIndex;
    public int currentSelectedUnitIndex {
      get { return _currentSelectedUnitIndex; }
    }

    private int _partyIndex;
    private float _longR;
    private float _shortR;
    private ReactiveProperty<float> _rad = new ReactiveProperty<float> (0.0f);
    /// <summary>
    /// Only one rotation runs at a time: RotateDisk and RotateCorrectDisk return early until this
    /// chain reports Complete.
    /// </summary>
    private GoTweenChain _goTweenChain;

    private RectTransform _discRectTransform;
    private RectTransform discRectTransform {
      get {
        if (_discRectTransform == null)
        {
          _discRectTransform = transform.FindDeep("Disc").GetComponent<RectTransform>();
        }
        return _discRectTransform;
      }
    }

    private CanvasGroup _canvasGroup;
    private CanvasGroup canvasGroup {
      get {
        if (_canvasGroup == null)
        {
          _canvasGroup = transform.GetComponent<CanvasGroup>();
        }
        return _canvasGroup;
      }
    }

    private float _radForSwipe;
    /// <summary>
    /// Set from drag start to drag end, so a disc tap is ignored while dragging.
    /// </summary>
    private bool _SwipeFlag;


    // Use this for initialization
    void Awake () {
      _longR = _charChipsRT.sizeDelta.x * 0.5f;
      _shortR = _charChipsRT.sizeDelta.y * 0.5f;
      for (int i = 0; i < _charChips.Length; i++) {
        var tmpI = i;
        // Chip i sits at _rad + (i - 1)·π/2. tmpI gives each lambda its own index, because the
        // loop variable is shared across iterations. For example, with _rad = π/2, chip 0 is at
        // angle 0, the point (_longR, 0).
        _rad.Select (a => GetAnchoredPos (a + (tmpI - 1) * Mathf.PI * 0.5f))
          .Subscribe (a => _charChips[tmpI].GetComponent<RectTransform> ().anchoredPosition = a);
        _charChips[tmpI].GetComponent<Button> ().onClick.AddListener (delegate { RotateDisk (tmpI); });
      }
    }

    /// <summary>
    /// CharChipsOnDiscの初期化処理.
    /// 必ず同期処理外でCharChipOnAreaを登録してから呼び出すこと.
    /// </summary>
    /// <param name="partyIndex">PartyIndex.</param>
    /// <param name="unitIndex">UnitIndex.</param>
    /// <param name="isMikoshi">IsMikoshi.</param>
    public void Initialize (int partyIndex, int unitIndex, bool isMikoshi) {
      _partyIndex = partyIndex;
      _currentSelectedUnitIndex = unitIndex;
      // Puts the chosen chip at angle 0. For unitIndex 2, _rad = π/2 - π = -π/2, so chip 2 sits at
      // -π/2 + π/2 = 0.
      _rad.Value = Mathf.PI * 0.5f - unitIndex * Mathf.PI * 0.5f;
      _discImage.color = isMikoshi ? Utils.ConvertHexToColor (0xC8A1F2FFu) : Utils.ConvertHexToColor (0xFFF79EFFu);
    }

    public GameObject[] charChips {
      get {
        return _charChips;
      }
    }

    public void OnClickDisk () {
      if (!_SwipeFlag) {
        // Advances one chip, wrapping from 3 to 0.
        RotateDisk ((_currentSelectedUnitIndex + 1) % 4);
      }
    }

    public void BeginDragDisk () {
      _radForSwipe = GetRadian (
        ConvertScreenToUIPosition (Input.mousePosition) - discRectTransform.rect.center
      );
      _SwipeFlag = true;
    }

    public void DragDisk () {
      var rad = GetRadian (ConvertScreenToUIPosition (Input.mousePosition)
        - discRectTransform.rect.center);
      // Adds the change in the pointer's angle around the disc center since the last drag event.
      _rad.Value += rad - _radForSwipe;
      _radForSwipe = rad;
    }

    public void EndDragDisk () {
      // The snap amount is _rad wrapped into [-π/4, π/4). For _rad = 1.8 it is (1.8 + 0.785) %
      // 1.571 - 0.785 ≈ 0.229, so the disc tweens to 1.571, which is π/2.
      if (_rad.Value % (Mathf.PI * 0.5f) != 0) {
        RotateCorrectDisk (GetSurplus (_rad.Value, -Mathf.PI * 0.25f, Mathf.PI * 0.25f));
      }
      _radForSwipe = 0;
      _SwipeFlag = false;
    }

    /// <summary>
    /// Wraps value into [min, max). C# % keeps the sign of the dividend, so a negative result is
    /// lifted by one range. For example, value -1.0 with min -π/4 first gives -1.0, then 0.571.
    /// </summary>
    private float GetSurplus (float value, float min, float max) {
      var range = max - min;
      var surplus = ((value - min) % range) + min;
      if (surplus < min) { surplus += range; }
      return surplus;
    }

    /// <summary>
    /// 歯車を回転させキャラチップを移動させる.
    /// 次のindexが指定されbuttonは選択されているキャラチップの次のキャラチップを指定する.
    /// 一番目の指定された時もキャラチップは一つ動く.
    /// </summary>
    /// <param name="nextIndex">次に選択するunitIndex.</param>
    private void RotateDisk (int nextIndex) {
      // 動作中だったら何もしない
      if (_goTweenChain != null && _goTweenChain.state != GoTweenState.Complete) { return; }
      // Tapping the chip that is already selected advances to the next one, so a tap always moves
      // the disc.
      if (nextIndex == _currentSelectedUnitIndex) { nextIndex = (_currentSelectedUnitIndex + 1) % 4; }
      if (_goTweenChain != null) { _goTweenChain.destroy (); }

      _goTweenChain = new GoTweenChain ();
      // Number of quarter turns to rotate, from -1 to 2. From current 0, next 1 gives (1 + 5) % 4
      // - 1 = 1, next 3 gives -1, and next 2 gives 2.
      _goTweenChain.append (Rotate ((nextIndex - _currentSelectedUnitIndex + 5) % 4 - 1));
      _goTweenChain.play ();

      // The index and the callback change as the tween starts, not when it ends.
      _currentSelectedUnitIndex = nextIndex;
      if (onClickCallBack != null) { onClickCallBack (_partyIndex, _currentSelectedUnitIndex); }
    }

    /// <summary>
    /// ドラッグで歯車を回転させた時の補正をかける
    /// </summary>
    /// <param name="rad">補正する角度.</param>
    private void RotateCorrectDisk (float rad) {
      // 動作中だったら何もしない
      if (_goTweenChain != null && _goTweenChain.state != GoTweenState.Complete) { return; }
      if (_goTweenChain != null) { _goTweenChain.destroy (); }

      _goTweenChain = new GoTweenChain ();
      _goTweenChain.append (RotateCorrect (rad));
      _goTweenChain.play ();

      // The index is read from the angle before the snap. Because the snap moves at most π/4
      // toward the nearest quarter turn, this lands in the same sector the snap ends in.
      _currentSelectedUnitIndex = GetNearestIndex (_rad.Value);
      if (onClickCallBack != null) { onClickCallBack (_partyIndex, _currentSelectedUnitIndex); }
    }

    public void FadeIn () {
      PosTween (new Vector2 (40, 0));
    }

    public void FadeInNoTime () {
      (transform as RectTransform).anchoredPosition = new Vector2 (40, 0);
    }

    public void FadeOut () {
      PosTween (new Vector2 (-320, 0));
    }

    public void FadeOutNoTime () {
      (transform as RectTransform).anchoredPosition = new Vector2 (-320, 0);
    }

    private int GetNearestIndex (float rad) {
      float localClampRad = GetSurplus (rad, 0, Mathf.PI * 2);
      // Sectors are quarter turns centered on the resting angles: π/2 maps to 0, π to 3, 3π/2 to
      // 2, and 0 to 1. This matches Initialize, where unitIndex 3 gives -π, which wraps to π.
      if (localClampRad >= Mathf.PI * 0.25f && localClampRad < Mathf.PI * 0.75f) { return 0; }
      if (localClampRad >= Mathf.PI * 0.75f && localClampRad < Mathf.PI * 1.25f) { return 3; }
      if (localClampRad >= Mathf.PI * 1.25f && localClampRad < Mathf.PI * 1.75f) { return 2; }
      return 1;
    }

    private Vector2 GetAnchoredPos (float rad) {
      return new Vector2 (_longR * Mathf.Cos (rad), _shortR * Mathf.Sin (rad));
    }

    private GoTween Rotate (int value) {
      GoTweenConfig _goTweenConfig = new GoTweenConfig ();
      _goTweenConfig.floatProp ("Value", _rad.Value - (0.5f * value * Mathf.PI));
      // A quarter turn takes 0.25 s, so a two-step turn takes 0.5 s.
      return Go.to (_rad, 0.25f * Math.Abs (value), _goTweenConfig);
    }

    private GoTween RotateCorrect (float rad) {
      GoTweenConfig _goTweenConfig = new GoTweenConfig ();
      _goTweenConfig.floatProp ("Value", _rad.Value - rad);
      // Snap time is proportional to the offset, so an offset of π/4 takes 0.25 s.
      return Go.to (_rad, Mathf.Abs (rad) / Mathf.PI, _goTweenConfig);
    }

    private GoTween AlphaTween (float alpha) {
      GoTweenConfig _goTweenConfig = new GoTweenConfig ();
      _goTweenConfig.floatProp ("alpha", alpha);
      return Go.to (_canvasGroup, 0.2f, _goTweenConfig);
    }

    private GoTween PosTween (Vector2 pos) {
      GoTweenConfig _goTweenConfig = new GoTweenConfig ();
      _goTweenConfig.vector2Prop ("anchoredPosition", pos);
      return Go.to (transform as RectTransform, 0.2f, _goTweenConfig);
    }

    private Vector2 ConvertScreenToUIPosition (Vector2 screenPosition) {
      Vector2 uiPosition;
      RectTransformUtility.ScreenPointToLocalPointInRectangle (discRectTransform,
        screenPosition, Camera.main, out uiPosition);
      return uiPosition;
    }

    private float GetRadian (Vector2 pos) {
      return Mathf.Atan2 (pos.y, pos.x);
    }
  }
}
