/*
 * Shows the player's rank-up and any rise in max action points. It reads the current values from
 * App.core.playerVO and derives the old ones by subtraction, so rank 10 with upRankNum 2 shows 8,
 * then 10. The close callback runs before the close animation, and Dispose drops it.
 */
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Result
{
	public class RankUpWindow : WindowBase
	{
		[SerializeField]
		private GameObject _rankupEffectPrefab;

		[SerializeField]
		private Text _upApText;

		[SerializeField]
		private Text _oldRankText;

		[SerializeField]
		private Text _newRankText;

		private System.Action _onCloseAction;

		public void Initialize(int upRankNum, int upMaxAp, System.Action onCloseAction)
		{
			_oldRankText.text = "ランク" + (App.core.playerVO.rank - upRankNum);
			_newRankText.text = "ランク" + App.core.playerVO.rank;
			_onCloseAction = onCloseAction;
			// With no AP gain the message stays empty; max_ap 50 with upMaxAp 5 reports 45 rising
			// to 50.
			if (upMaxAp == 0)
			{
				_upApText.text = string.Empty;
			}
			else
			{
				_upApText.text = "行動力が" + (App.core.playerVO.max_ap - upMaxAp) + "→" + App.core.playerVO.max_ap + "に増えました。";
			}
			EffectManager.PlayEffect(_rankupEffectPrefab, null, false);
		}

		public void OnClickCloseButton()
		{
			EffectManager.ClearAllEffects();
			if (_onCloseAction != null)
			{
				_onCloseAction();
			}
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			_onCloseAction = null;
			Object.Destroy(base.gameObject);
		}
	}
}
