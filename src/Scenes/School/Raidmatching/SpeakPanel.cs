using System.Linq;
using Jalriren.Battle.UI;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Raidmatching
{
	/// <summary>
	/// The player's own stamps in a raid room: the first customised stamp page, one button per
	/// slot; a tap sends that stamp to the room.
	/// </summary>
	public class SpeakPanel : MonoBehaviour
	{
		/// <summary>
		/// The page holds stamp indexes (StampVO.index, -1 for an empty slot); the server is sent
		/// the master id.
		/// </summary>
		public void Initialize()
		{
			var stampIndexes = CustomizeStamp.Instance.stampList1;
			var buttons = GetComponentsInChildren<Button>(true);
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].onClick.RemoveAllListeners();
				var stampVO = App.core.stampMasters.FirstOrDefault(vo => i < stampIndexes.Count && vo.index == stampIndexes[i]);
				buttons[i].gameObject.SetActive(stampVO != null);
				if (stampVO == null) continue;
				buttons[i].image.sprite = GetComponent<RaidStampAsset>().GetStampSprite(stampVO.index);
				buttons[i].onClick.AddListener(() => App.proxy.matchingProxy.stamp(stampVO.id, () => { }));
			}
		}
	}
}
