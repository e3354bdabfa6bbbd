/*
 * Shows up to three party name labels. The object is hidden in Awake. Show makes every label
 * opaque, then fades its alpha to 0 over 5 s with a shared tween config. When a fade completes,
 * the object is deactivated again.
 */
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.Unit
{
	public class PartyNames : MonoBehaviour
	{
		private const int PARTY_NUM = 3;

		public Text[] texts = new Text[PARTY_NUM];

		private GoTweenConfig _config = new GoTweenConfig();

		private void Awake()
		{
			this._config.colorProp("color", new Color(1f,1f,1f,0f), false);
			this._config.onComplete(delegate(AbstractGoTween tween)
			{
				// Fires for each text's tween, and each one deactivates the same object.
				base.gameObject.SetActive(false);
			});

			base.gameObject.SetActive(false);
		}

		public void Show()
		{
			base.gameObject.SetActive(true);

			for (int i = 0; i < this.texts.Length; i++){
				this.texts[i].color = new Color(this.texts[i].color.r, this.texts[i].color.g, this.texts[i].color.b, 1f);
				Go.to(this.texts[i], 5f, this._config);
			}
		}

		public void ClearPartyNames()
		{
			for (int i = 0; i < this.texts.Length; i++){
				this.texts[i].text = string.Empty;
			}
		}

		public void SetPartyName(BattlePartyVO a_battlePartyVO)
		{
			// Party indices are 1-based, so index 1 maps to texts[0].
			int num = PartyNames.GetPartyIndex(a_battlePartyVO) - 1;
			this.texts[num].text = a_battlePartyVO.player_name;
		}

		public static int GetPartyIndex(BattlePartyVO a_battlePartyVO)
		{
			// A changeParty of 1 means the old_party_index is used instead of party_index.
			if (a_battlePartyVO.changeParty == 1){
				return a_battlePartyVO.old_party_index;
			}
			return a_battlePartyVO.party_index;
		}
	}
}
