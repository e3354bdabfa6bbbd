/*
 * Runs a looping news-ticker on a UI Text. The text slides in from x=640 to x=5, pauses for one
 * second, then scrolls left until it is past its own width, and repeats without end. Each Ticker
 * call replaces the running chain, while StopTicker destroys the chain and hides the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class ExplainText : MonoBehaviour
	{
		private const float IN_SPEED = 0.5f;
		private const float RUN_SPEED = 0.03f;

		readonly Vector2 START_POINT = new Vector2(640, 0f);

		GameObject _explainTextGO;
		RectTransform _explainTextRectTransform;
		Text _explainText;
		GoTweenChain _tickerChain;

		void Awake() {
			_explainTextGO = gameObject;
			_explainTextRectTransform = _explainTextGO.GetComponent<RectTransform>();
			_explainText = _explainTextGO.GetComponent<Text>();
		}

		public void Ticker(string explainText) {
			_explainText.text = explainText;
			// The scroll duration scales with the text width. For example, a 400-pixel text
			// scrolls for 400 × 0.03 = 12 seconds, which keeps the speed roughly constant.
			float width = _explainText.preferredWidth;

			GoTweenConfig conf1 = new GoTweenConfig();
            conf1.vector2Prop("anchoredPosition", new Vector2(5, 0f), false);
			GoTween inTween = Go.to(_explainTextRectTransform, IN_SPEED, conf1);

			GoTweenConfig conf2 = new GoTweenConfig();
			conf2.vector2Prop("anchoredPosition", new Vector2(-width, 0f), false);
			GoTween runTween = Go.to(_explainTextRectTransform, width * RUN_SPEED, conf2);

			// Destroy the previous chain so that two chains never drive the same RectTransform.
			if (_tickerChain != null) {
				_tickerChain.destroy();
			}

			GoTweenCollectionConfig tickerConfig = new GoTweenCollectionConfig();
			// An iteration count of -1 loops without end, and each cycle restarts from the
			// slide-in.
			tickerConfig.setIterations(-1, GoLoopType.RestartFromBeginning);
			tickerConfig.onInit((tween) => {
				_explainTextRectTransform.anchoredPosition = START_POINT;
				_explainTextGO.SetActive(true);
			});
			tickerConfig.onComplete((tween) => {
				_explainTextRectTransform.anchoredPosition = START_POINT;
			});
			_tickerChain = new GoTweenChain(tickerConfig);
			_tickerChain.append(inTween);
			_tickerChain.appendDelay(1);
			_tickerChain.append(runTween);
			_tickerChain.goToAndPlay(0, true);
		}
			
		public void StopTicker() {
			if (_tickerChain != null) {
				_tickerChain.destroy();
			}

			if (_explainTextGO != null) {
				_explainTextGO.SetActive(false);
			}
		}
	}
}
