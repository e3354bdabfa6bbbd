/*
 * Shows a skill name over a background and fades both to clear, deactivating itself when the fade
 * ends; when given a GameObject to watch, it instead stays fully visible until that object is
 * destroyed. Awake builds one tween config that every call reuses, and Update polls the watched
 * object each frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle
{
	/// <summary>
	/// バトル中のスキル名表示
	/// </summary>
	public class BattleSkillWord : MonoBehaviour
	{
		public const int DISP_MODE_NORMAL = 1;
		public const int DISP_MODE_PREPARE_AFTER = 2;
		public const int DISP_MODE_PREPARE = 3;

		public Image background;
		public Text text;

		private GoTweenConfig _config;
		private GoTween _execTweenText;
		private GoTween _execTweenBg;

		// 監視対象が消えたら非表示にする
		private bool _ismonitored;
		private GameObject _monitoredGO;

		void Awake()
		{
			this._config = new GoTweenConfig();
			this._config.setEaseType(GoEaseType.ExpoIn);
			this._config.colorProp("color", Color.clear, false);
			this._config.onComplete((AbstractGoTween tween) => {
				this.gameObject.SetActive(false);
			});
			this.gameObject.SetActive(false);
		}

		void Update()
		{
			// Unity's overloaded == reports destroyed objects as null, so this catches destruction
			// of the watched object, not only an unset field.
			if (this._ismonitored && this._monitoredGO == null)
			{
				this.gameObject.SetActive(false);
				this._ismonitored = false;
			}
		}

		/// <summary>
		/// スキル名を表示してフェードアウトさせる
		/// </summary>
		public void ShowAndFadeOut(string a_text, int a_mode, bool a_stance, int a_kind, GameObject a_monitored)
		{
			Go.removeTween(this._execTweenBg);
			Go.removeTween(this._execTweenText);

			this.gameObject.SetActive(true);
			this.text.text = a_text;
			this.text.color = Color.white;
			this.background.color = Color.white;

			this._ismonitored = a_monitored != null;
			this._monitoredGO = a_monitored;
			if (!this._ismonitored)
			{
				this._execTweenText = Go.to(this.text, 2f, this._config);
				this._execTweenBg = Go.to(this.background, 2f, this._config);
			}
		}
	}
}
