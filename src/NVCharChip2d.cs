/*
 * The 2D-layer counterpart of a 3D character. UpdatePosture places it from the 3D transform's
 * position and picks a directional clip and its mirroring from the Y rotation. SetAnimCommand
 * changes the clip prefix used on the next update, and OnClick puts the paired 3D character into
 * its Surprise state.
 */
using UnityEngine;
using Jalriren.VO;
using Jalriren.SwfMovieClip;

// チャーチップ
// 2Dレイヤの物
public class NVCharChip2d : NVObject2d {
	private NVCharChip3d _cc3d;
	private ShikihimeMovieClip _movieClip;
	private string _animCmd;
	private string _animCmdRaw;

	// パーツ先頭関数
	private void Awake() {
		_movieClip = GetComponentInChildren<ShikihimeMovieClip>();
	}

	// 初期化関数
	public void Initialize(NVCharChip3d charChip3d, UnitVO unitVO, MovieClipAsset chipAsset, Camera uiCamera, float baseHeight) {
		Initialize(uiCamera, baseHeight);
		_cc3d = charChip3d;
		_movieClip.name = unitVO.name;
		_movieClip.Initialize(chipAsset);
		_animCmd = "stay";
		_animCmdRaw = "";
	}

	// 実行関数
	public void UpdatePosture(Transform src) {
		transform.localPosition = Calculate2D(src.position);
		// The Y angle picks the suffix and mirroring: 100° plays cmd_f reversed, 200° plays cmd_f
		// unreversed and 280° plays cmd_b unreversed.
		float y = src.localRotation.eulerAngles.y;
		// 方向分岐
		if (y < 45f) {
			// 手前
			GotoAndPlay(_animCmd + "_b", true);
		} else if (y < 135f) {
			// 右
			GotoAndPlay(_animCmd + "_f", true);
		} else if (y < 225f) {
			// 奥
			GotoAndPlay(_animCmd + "_f", false);
		} else if (y < 315f) {
			// 左
			GotoAndPlay(_animCmd + "_b", false);
		} else {
			// 手前
			GotoAndPlay(_animCmd + "_b", true);
		}
	}

	// ムービークリップ移動再生関数
	private void GotoAndPlay(string cmdRaw, bool reverse) { 
		// ラベル部差し替え
		if (_animCmdRaw != cmdRaw) {
			// The clip restarts only when the label changes, so per-frame calls keep the current
			// clip playing while the mirroring can still flip.
			_movieClip.GotoAndPlay(cmdRaw, true);
			_animCmdRaw = cmdRaw;
		}
		// 反転部差し替え
		_movieClip.reverse = reverse;
	}

	// アニメーションコマンド設定関数
	public void SetAnimCommand(string cmd) {
		_animCmd = cmd;
	}

	public void OnClick() {
		// 3Dレイヤへ伝播
		_cc3d.SetAIState(NVCharChip3d.AIState.Surprise);
	}
}
