using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Solo
{
	/// <summary>
	/// One reward of the solo field: its icon and amount. On the map it pops up over the cleared
	/// point and is then put away towards the status panel; in the field menu it is a list entry.
	/// </summary>
	public class PopupReward : MonoBehaviour
	{
		private const float POPUP_SEC = 0.3f;
		private const float PUT_AWAY_SEC = 0.5f;

		[SerializeField]
		private RawImage _iconImage;
		[SerializeField]
		private Text _numText;
		[SerializeField]
		private Texture2D _moneyTexture;
		[SerializeField]
		private Texture2D _expTexture;
		/// <summary>
		/// Where put-away rewards end up, in the coordinates of the field they are moved into.
		/// </summary>
		[SerializeField]
		private Vector2 _putAwayPosition;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public static PopupReward Build(GameObject prefab, SoloBattleRewardVO.Reward reward)
		{
			var popupReward = (Instantiate(prefab) as GameObject).GetComponent<PopupReward>();
			popupReward.Initialize(reward);
			return popupReward;
		}

		public void Initialize(SoloBattleRewardVO.Reward reward)
		{
			var manager = App.Instance.itemIconManager;
			switch (reward.kind)
			{
				case SoloBattleRewardVO.Kind.money:
					_iconImage.texture = _moneyTexture;
					_numText.text = reward.num.ToString();
					break;
				case SoloBattleRewardVO.Kind.exp:
					_iconImage.texture = _expTexture;
					_numText.text = reward.num.ToString();
					break;
				case SoloBattleRewardVO.Kind.soul:
					_iconImage.texture = manager.GetSoulIconTextureFromCode(reward.code);
					_numText.text = "x" + reward.num;
					break;
				default:
					// Items are not named until the result screen, so they show as an envelope of
					// their rarity.
					_iconImage.texture = manager.GetEnvelopeIconTexture(reward.rarity);
					_numText.text = "x" + reward.num;
					break;
			}
		}

		/// <summary>
		/// Grows from nothing while rising a little above where it was placed.
		/// </summary>
		public GoTweenFlow Popup()
		{
			rectTransform.localScale = Vector3.zero;
			var moveConfig = new GoTweenConfig();
			moveConfig.setEaseType(GoEaseType.QuadOut);
			moveConfig.vector2Prop("anchoredPosition", rectTransform.anchoredPosition + new Vector2(0, 60f));

			var flow = new GoTweenFlow();
			flow.insert(0f, rectTransform.scaleTo(POPUP_SEC, 1f));
			flow.insert(0f, Go.to(rectTransform, POPUP_SEC, moveConfig));
			return flow;
		}

		/// <summary>
		/// Flies to the put-away position, shifted left by minusPosition (each kind has its own
		/// counter there), shrinking as it goes.
		/// </summary>
		public GoTweenFlow PutAway(Vector2 minusPosition)
		{
			var moveConfig = new GoTweenConfig();
			moveConfig.setEaseType(GoEaseType.CubicIn);
			moveConfig.vector2Prop("anchoredPosition", _putAwayPosition - minusPosition);

			var flow = new GoTweenFlow();
			flow.insert(0f, Go.to(rectTransform, PUT_AWAY_SEC, moveConfig));
			flow.insert(0f, rectTransform.scaleTo(PUT_AWAY_SEC, 0.5f));
			return flow;
		}
	}
}
