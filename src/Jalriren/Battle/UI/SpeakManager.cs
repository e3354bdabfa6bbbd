using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Battle.UI
{
	/// <summary>
	/// Stamps in a raid battle: the stamps the players send are put on the stamp time line, and the
	/// speak panel lets the player send the stamps of the first customised page.
	/// </summary>
	public class SpeakManager : MonoBehaviour
	{
		[SerializeField]
		private StampTimeLine stampTimeLine;
		[SerializeField]
		private GameObject speakPanel;
		[SerializeField]
		private RaidStampAsset stampAsset;

		/// <summary>A player's message: each stamp index goes on the time line, marked with whether the player's party fights.</summary>
		public void Speak(BattleInfo.MessageNotify a_info)
		{
			BattlePartyVO party = BattlePartyVO.FindByPlayerId(a_info.player_id);
			bool inBattle = party != null && party.InBattle();
			foreach (int stampIndex in a_info.notify)
			{
				stampTimeLine.AddStampData(stampIndex, a_info.player_id, inBattle);
			}
		}

		/// <summary>Opens the speak panel with one button per stamp of the first page; a tap sends that stamp.</summary>
		public void SlideInSpeakPanel(BattleUIManager a_battleUIManager)
		{
			List<int> stampIndexes = CustomizeStamp.Instance.stampList1;
			Button[] buttons = speakPanel.GetComponentsInChildren<Button>(true);
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].onClick.RemoveAllListeners();
				bool hasStamp = i < stampIndexes.Count && stampIndexes[i] >= 0;
				buttons[i].gameObject.SetActive(hasStamp);
				if (!hasStamp) continue;
				int stampIndex = stampIndexes[i];
				buttons[i].image.sprite = stampAsset.GetStampSprite(stampIndex);
				buttons[i].onClick.AddListener(() => App.proxy.fayeProxy.BattleMessageNotifyCmd(new List<int> { stampIndex }));
			}
			speakPanel.SetActive(true);
		}

		public void SlideOut()
		{
			speakPanel.SetActive(false);
		}
	}
}
