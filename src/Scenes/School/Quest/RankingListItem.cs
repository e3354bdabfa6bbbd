/*
 * Fills one leaderboard row from an EventRankingVO and its computed rank. Ranks above 3 show rank
 * text such as 12位 and the shared row texture. Ranks 1 to 3 hide the rank text and use their own
 * row texture, and rank 1 also tints the player name yellow (RGB 255, 252, 17).
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Quest
{
	public class RankingListItem : MonoBehaviour
	{
		[SerializeField]
		private Texture 		_rank1Texture;
		[SerializeField]
		private Texture 		_rank2Texture;
		[SerializeField]
		private Texture 		_rank3Texture;
        [SerializeField]
        private Texture 		_rankOtherTexture;

		public void SetList(EventRankingVO vo, int rank)
		{
			// A rank of zero or less would also hide the rank text and fall through to the shared
			// texture.
			if(rank > 3)
			{
				this.FindDeep("Rank", true).GetComponent<Text>().text = rank + "位";
			}
			else
			{
				this.FindDeep("Rank", true).SetActive(false);
			}

			if(rank == 1)
			{
				this.FindDeep("PlayerName").GetComponent<Text>().color = new Color(1.0f,252.0f / 255.0f,17.0f/255.0f);
			}
			this.FindDeep("PlayerName").GetComponent<Text>().text = vo.player_name;

			this.FindDeep("Point").GetComponent<Text>().text = vo.point + "P";

			switch (rank)
			{
				case 1:
					this.GetComponent<RawImage>().texture = _rank1Texture;
					break;
				case 2:
					this.GetComponent<RawImage>().texture = _rank2Texture;
					break;
				case 3:
					this.GetComponent<RawImage>().texture = _rank3Texture;
					break;
				default:
					this.GetComponent<RawImage>().texture = _rankOtherTexture;
					break;
			}
		}
	}
}
