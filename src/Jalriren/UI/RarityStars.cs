/*
 * Rebuilds a row of star images for a rarity value. Existing children are destroyed, then full
 * stars are placed left to right, followed by a half star when the rarity is even and non-zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI {
	public class RarityStars : MonoBehaviour {

		[SerializeField]
		private GameObject _halfStarPrefab;

		[SerializeField]
		private GameObject _starPrefab;

		[SerializeField]
		private GameObject _fiveStarPrefab;

		public void InstantiateRarityStars(int rarity){

			// 星画像を初期化
			foreach (Transform child in gameObject.transform) {
				GameObject.Destroy(child.gameObject);
			}

			// 星画像生成
			int starNum = GetStarNum(rarity);
			bool isExistHalfStarStar = IsHalfStarStar(rarity);
			int i = 0;
			for (; i < starNum; i++) { InstantiateRarityStar(_starPrefab, i); }
			if (isExistHalfStarStar) { InstantiateRarityStar(_halfStarPrefab, i); }
		}

		private void InstantiateRarityStar(GameObject targetPrefab, int index){
			Transform cloneStarTransform = GameObject.Instantiate(targetPrefab).transform;
			cloneStarTransform.SetParent ( this.transform, false );

			RectTransform cloneStarRectTransform = cloneStarTransform as RectTransform;
			// Stars are spaced one width apart minus 6, so neighbouring stars overlap by 6 units.
			cloneStarRectTransform.anchoredPosition = new Vector2(index * (cloneStarRectTransform.sizeDelta.x - 6), cloneStarRectTransform.anchoredPosition.y);
		}

		private int GetStarNum(int rarity) {
			if (rarity == 0) { return 1; }
			return (rarity + 1) / 2;
		}

		private bool IsHalfStarStar(int rarity) {
			if (rarity == 0) { return false; }
			return (rarity % 2 == 0);
		}
	}

}
