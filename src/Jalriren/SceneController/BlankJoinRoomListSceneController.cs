/*
 * Hands off to the JoinRoomList scene. Initialize stores the matches, enemy data, boss details,
 * item counts and party units. The next Update then starts one asynchronous load of JoinRoomList
 * and forwards the stored data through the loader callbacks. Awake and quit clear both flags.
 */
using System.Collections.Generic;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController {
	/// <summary>
	/// 参加タイプ選択 シーンのコントローラークラス
	/// </summary>
	public class BlankJoinRoomListSceneController : SceneControllerBase {

		public override string sceneName {
			get { return "BlankJoinRoomList"; }
		}

		public override DisplayType displayType {
			get { return DisplayType.Main; }
		}

		protected override void Awake() {
			base.Awake();

			_inited = false;
			_requested = false;
		}

		public void Initialize(List<MatchingVO> matchingVOs, EnemyPopVO enemyPopVO, string bossName, int haveRequireItemNum, int haveRequireUpperItemNum, string bossIconPath, List<UnitVO> unitVOs) {
			_matchingVOs = matchingVOs;
			_enemyPopVO = enemyPopVO;
			_haveRequireItemNum = haveRequireItemNum;
			_haveRequireUpperItemNum = haveRequireUpperItemNum;
			_bossName = bossName;
			_bossIconPath = bossIconPath;
			_myUnitVOs = unitVOs;
			_inited = true;
		}

		protected override void Update() {
			// Nothing happens until Initialize has run, and _requested stops later frames from
			// starting a second load.
			if (!_inited || _requested) {
				return;
			}
			Core.SceneLoader.Instance.LoadSceneAsync("JoinRoomList", (c) => {
				var jscon = c as JoinRoomListSceneController;
				// The first callback lets the new controller build its asset bundle name list from
				// the matches, boss icon and units. The second hands over the full data.
				jscon.BuildLoadAsseBundleNameList(_matchingVOs, _bossIconPath, _myUnitVOs);
			}, (c) => {
				var jscon = c as JoinRoomListSceneController;
				jscon.Initialize(_matchingVOs, _enemyPopVO, _bossName, _haveRequireItemNum, _haveRequireUpperItemNum, _bossIconPath);
				jscon.SetUnitVOs(_myUnitVOs);
			}, true);

			_requested = true;
		}

		protected override void OnQuitCompleteLocal() {
			base.Dispose();

			_inited = false;
			_requested = false;
		}

		private List<MatchingVO> _matchingVOs;
		private EnemyPopVO _enemyPopVO;
		private List<UnitVO> _myUnitVOs = new List<UnitVO>();
		private int _haveRequireItemNum;
		private int _haveRequireUpperItemNum;
		private string _bossName;
		private string _bossIconPath;
		private bool _inited;
		private bool _requested;
	}

}
