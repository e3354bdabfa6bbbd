using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Battle.UI;
using Jalriren.VO;

namespace Jalriren.Core
{
	/// <summary>
	/// Stamps in a raid room: a stamp a player sends (by its master id) is shown for a while with
	/// the player's name. App.core.currentSpeakManager is the one of the room open.
	/// </summary>
	public class RoomSpeakManager : MonoBehaviour
	{
		const float SHOW_SEC = 3f;

		[SerializeField]
		private RaidStampAsset stampAsset;
		[SerializeField]
		private GameObject balloon;
		[SerializeField]
		private Image stampImage;
		[SerializeField]
		private Text playerName;

		private Dictionary<int, StampVO> _stamps = new Dictionary<int, StampVO>();
		private Coroutine _hide;

		/// <summary>Takes the stamp masters; call once they are loaded.</summary>
		public void SetStampList()
		{
			_stamps = App.core.stampMasters.ToDictionary(vo => vo.id);
			balloon.SetActive(false);
		}

		/// <summary>Shows the stamp; an unknown stamp id is ignored.</summary>
		public void Speak(int a_playerId, int a_stampId)
		{
			StampVO stamp;
			if (!_stamps.TryGetValue(a_stampId, out stamp)) return;
			stampImage.sprite = stampAsset.GetStampSprite(stamp.index);
			playerName.text = FindPlayerName(a_playerId);
			balloon.SetActive(true);
			if (_hide != null) StopCoroutine(_hide);
			_hide = StartCoroutine(Hide());
		}

		string FindPlayerName(int a_playerId)
		{
			MatchingVO matching = App.core.currentMatchingVO;
			if (matching == null || matching.raidPlayers == null) return string.Empty;
			RaidPlayerVO player = matching.raidPlayers.FirstOrDefault(p => p.playerVO.id == a_playerId);
			return player != null ? player.playerVO.name : string.Empty;
		}

		IEnumerator Hide()
		{
			yield return new WaitForSeconds(SHOW_SEC);
			balloon.SetActive(false);
			_hide = null;
		}
	}
}
