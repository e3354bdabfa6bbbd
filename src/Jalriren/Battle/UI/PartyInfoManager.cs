using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.Battle.UI
{
	/// <summary>Panel of a raid battle listing the players' parties, one name per row.</summary>
	public class PartyInfoManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject panel;
		[SerializeField]
		private Text[] partyNames;

		/// <summary>Rows past the number of parties are hidden.</summary>
		public void Initialize(List<BattlePartyVO> a_battlePartyVOs)
		{
			for (int i = 0; i < partyNames.Length; i++)
			{
				bool used = i < a_battlePartyVOs.Count;
				partyNames[i].gameObject.SetActive(used);
				partyNames[i].text = used ? a_battlePartyVOs[i].player_name : string.Empty;
			}
		}

		public void SlideOut()
		{
			panel.SetActive(false);
		}
	}
}
