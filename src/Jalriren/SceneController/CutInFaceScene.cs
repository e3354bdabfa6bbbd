/*
 * Slides and fades a cut-in panel by tweening two reactive floats with Go. The subscriptions made
 * in Awake copy the x value into anchoredPosition, keeping y, and copy the alpha into the
 * CanvasGroup. Fading in goes to x 0 and alpha 1, and fading out goes to x 200 and alpha 0, both
 * over the same duration. The NoTime methods set the end values at once.
 */
using System;
using UnityEngine;
using UniRx;

namespace Jalriren.SceneController {
  public class CutInFaceScene : MonoBehaviour {
    [SerializeField]
    private CanvasGroup _canvasGroup;

    private const float FADE_IN_ANCHORED_POSX = 0.0f;
    private const float FADE_OUT_ANCHORED_POSX = 200.0f;
    /// <summary>
    /// The tweens write only these properties; the view changes only through the Awake
    /// subscriptions.
    /// </summary>
    private ReactiveProperty<float> _anchoredX = new ReactiveProperty<float> ();
    private ReactiveProperty<float> _alpha = new ReactiveProperty<float> ();

    private RectTransform rectTransform {
      get { return transform as RectTransform; }
    }

    private void Awake () {
      _anchoredX.Subscribe (a => rectTransform.anchoredPosition = 
        new Vector2 (a, rectTransform.anchoredPosition.y));
      _alpha.Subscribe(a => _canvasGroup.alpha = a);
    }

    public void StartFadeIn (float duration) {
      anchoredXTo (duration, FADE_IN_ANCHORED_POSX).play ();
      alphaTo(duration, 1.0f).play();
    }

    public void FadeInNoTime () {
      _anchoredX.Value = FADE_IN_ANCHORED_POSX;
      _alpha.Value = 1.0f;
    }

    public void StartFadeOut (float duration) {
      anchoredXTo (duration, FADE_OUT_ANCHORED_POSX).play ();
      alphaTo(duration, 0.0f).play();
    }

    public void FadeOutNoTime () {
      _anchoredX.Value = FADE_OUT_ANCHORED_POSX;
      _alpha.Value = 0.0f;
    }

    private GoTween anchoredXTo (float duration, float anchoredX) {
      GoTweenConfig _goTweenConfig = new GoTweenConfig ();
      _goTweenConfig.floatProp ("Value", anchoredX );
      return Go.to (_anchoredX, duration, _goTweenConfig);
    }

    private GoTween alphaTo (float duration, float alpha) {
      GoTweenConfig _goTweenConfig = new GoTweenConfig ();
      _goTweenConfig.floatProp ("Value", alpha);
      return Go.to (_alpha, duration, _goTweenConfig);
    }
  }
}
