/*
 * Clears the lamp parent and then fills it with one lamp per slot up to the match maximum. The
 * first currentPlayerNum lamps get texture 2, lamps up to the minimum get texture 1, and the rest
 * get texture 0.
 */
using UnityEngine;
using Jalriren.VO;
using UnityEngine.UI;

namespace Jalriren.UI {
	public class RequirePlayerLamps : MonoBehaviour {

		[SerializeField]
		private GameObject _playerLampPrefab;

		[SerializeField]
		private Transform _lampParent;

		public void InstantiatePlayerLamps(MatchingVO matchingVO, int currentPlayerNum, Texture2D[] lampTextures) {
			ClearPlayerLamp();

			// 参加可能人数分のランプを生成。
			var i = 0;
			for(; i < currentPlayerNum; i++) {
				Transform lampTransform = Instantiate(_playerLampPrefab).transform;
				lampTransform.SetParent(_lampParent, false);
				lampTransform.FindDeep("Image").GetComponent<RawImage>().texture = lampTextures[2];
			}

			// The index carries over between loops, so each range starts where the last one ended.
			// For example, current 1, minimum 2 and maximum 4 gives textures 2, 1, 0, 0. A current
			// count at or above the minimum skips this loop.
			for(; i < matchingVO.matching_player_min; i++) {
				Transform lampTransform = Instantiate(_playerLampPrefab).transform;
				lampTransform.SetParent(_lampParent, false);
				lampTransform.FindDeep("Image").GetComponent<RawImage>().texture = lampTextures[1];
			}

			for(; i < matchingVO.matching_player_max; i++) {
				Transform lampTransform = Instantiate(_playerLampPrefab).transform;
				lampTransform.SetParent(_lampParent, false);
				lampTransform.FindDeep("Image").GetComponent<RawImage>().texture = lampTextures[0];
			}
		}

		private void ClearPlayerLamp() {
			foreach(Transform child in _lampParent) {
				Destroy(child.gameObject);
			}
		}
	}
}
