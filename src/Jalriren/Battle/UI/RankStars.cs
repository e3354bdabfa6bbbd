/*
 * Activates the Star child under each of the first rank StarBg objects (StarBg1 up to
 * StarBg{rank}), skipping any slot that is not found.
 */
using UnityEngine;

namespace Jalriren.Battle.UI {
	public class RankStars : MonoBehaviour {
		public void SetRank(int rank) {
			for(int i = 0; i < rank; i++) {
				var starBg = this.FindDeep("StarBg" + (i + 1));
				if (starBg != null) {
					var star = starBg.FindDeep("Star");
					star.SetActive(true);
				}
			}
		}
	}
}
