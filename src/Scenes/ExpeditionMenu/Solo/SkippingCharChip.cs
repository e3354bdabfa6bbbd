/*
 * Shows a unit's movie clip on a chip that can drift diagonally while it animates. Initialize must
 * run before AnimationStart, because it picks the hero or shikihime clip component from
 * player_unit_flg. It adds that component if missing and initializes it from the prefab's
 * MovieClipAsset. AnimationStart plays a named animation and starts the per-frame drift, and
 * ResetPosition stops the drift and puts the chip back.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.SwfMovieClip;
using Jalriren.Core;

namespace Scenes.ExpeditionMenu.Solo {
	public class SkippingCharChip : MonoBehaviour {
		[SerializeField]
		private GameObject movieClipGO;

		private GameObject _assetPrefab;
		private HeroineMovieClip _heroineMovieClip;
		private ShikihimeMovieClip _shikihimeMovieClip;
		private UnitVO _unitVO;
		private bool _animationFlg;
		private Vector3 _startPosition;

		public void Initialize(GameObject assetPrefab, UnitVO unitVO) {
			_assetPrefab = assetPrefab;
			_unitVO = unitVO;
			_animationFlg = false;
			SetCharChip();
		}

		private void SetCharChip() {
			// Only the clip field matching this flag is assigned. AnimationStart checks the same
			// flag, so it never touches the other, null field.
			if (_unitVO.player_unit_flg) {
				// 英雄
				_heroineMovieClip = movieClipGO.GetComponent<HeroineMovieClip>();
				if (_heroineMovieClip == null) {
					_heroineMovieClip = movieClipGO.AddComponent<HeroineMovieClip>();
				}
				_heroineMovieClip.Initialize(_assetPrefab.GetComponent<MovieClipAsset>());
			} else {
				// 式姫
				_shikihimeMovieClip = movieClipGO.GetComponent<ShikihimeMovieClip>();
				if (_shikihimeMovieClip == null) {
					_shikihimeMovieClip = movieClipGO.AddComponent<ShikihimeMovieClip>();
				}
				_shikihimeMovieClip.Initialize(_assetPrefab.GetComponent<MovieClipAsset>());
			}
		}

		public void AnimationStart(string animeName, Vector3 startPosition) {
			if (_unitVO.player_unit_flg) {
				_heroineMovieClip.GotoAndPlay(animeName);
			} else {
				_shikihimeMovieClip.GotoAndPlay(animeName);
			}
			_animationFlg = true;
			// Stored so ResetPosition can return here; the caller passes the chip's local position.
			_startPosition = startPosition;
		}

		public void AnimationStop() {
			_animationFlg = false;
		}

		public void ResetPosition() {
			AnimationStop();
			this.transform.localPosition = _startPosition;
		}

		public void Update() {
			if (_animationFlg) {
				// Moves in world space by a fixed amount per frame, so speed depends on frame
				// rate. At 60 fps the chip drifts about 1.8 units left and 1.2 down each second.
				this.transform.position -= new Vector3(0.03f, 0.02f);
			}
		}
	}
}
