/*
 * Runs the solo expedition field screen by tying together the status panel, the carrier slot
 * panel, the walking map and the battle timer. Initialize must be called first: it stores the unit
 * list, restores or snapshots the party layout, and subscribes to map events. Map events then
 * drive the flow: arriving at a point clears it, starts a battle or exits, and walking locks or
 * unlocks slot input. Progress and rewards go to the SaveData singleton. App.core.currentPartyVO
 * and the stored unit list are the shared state that slot swaps, save and restore all edit in
 * place.
 */
namespace Scenes.ExpeditionMenu.Solo
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;

	using Jalriren.Battle.UI;
	using Jalriren.Battle.Solo;
	using Jalriren.Core;
	using Jalriren.SceneController;
	using Jalriren.Util;
	using Jalriren.VO;

	/// <summary>
	/// Owners learn of transitions only through the two events below. Dispose resets both to no-op
	/// delegates.
	/// </summary>
	public class SoloBattleField : MonoBehaviour
	{
		/// <summary>
		/// Raised from StartSoloBattle with the point code and the point's enemy_group_code.
		/// </summary>
		public event System.Action<int, int> onStartBattle;

		/// <summary>
		/// Raised from Exit when a GOAL point is reached.
		/// </summary>
		public event System.Action onExit;


		// - Fields -

		private FieldStatus _fieldStatus;
		/// <summary>
		/// Backing fields are filled lazily by the properties below. Some event handlers read these
		/// fields directly, so they depend on Initialize having touched the properties first.
		/// </summary>
		private FieldMap _fieldMap;
		private FieldCarrier _fieldCarrier;
		private BattleTimer _battleTimer;


		// - Values -

		private List<FieldMapUnitVO> _fieldMapUnitVOList; // マップ上の全キャラクター
		[SerializeField] GameObject _popupRewardIconTexturesPrefab; // 戦利品ポップアップ用疑似パーティクルのPrefab


		// - Properties -

		private FieldStatus fieldStatus
		{
			get
			{
				// Uses Unity's overloaded null check, so a destroyed component is looked up again
				// by name on the next access.
				if(_fieldStatus == null)
				{
					_fieldStatus = this.FindDeep("FieldStatus", false).GetComponent<FieldStatus>();
				}
				return _fieldStatus;
			}
		}

		private FieldMap fieldMap
		{
			get
			{
				if(_fieldMap == null)
				{
					_fieldMap = this.FindDeep("FieldMap", false).GetComponent<FieldMap>();
				}
				return _fieldMap;
			}
		}

		private FieldCarrier fieldCarrier
		{
			get
			{
				if(_fieldCarrier == null)
				{
					_fieldCarrier = this.FindDeep("FieldCarrier", false).GetComponent<FieldCarrier>();
				}
				return _fieldCarrier;
			}
		}

		private BattleTimer battleTimer
		{
			get
			{
				if(_battleTimer == null)
				{
					_battleTimer = this.FindDeep("BattleTimer",true).GetComponent<BattleTimer>();
				}
				return _battleTimer;
			}
		}

		// - Public Methods -

		public void Initialize(List<FieldMapUnitVO> fieldMapUnitVOList, List<SoloBattlePointVO> fieldPointVOList, GameObject fieldMapGO, System.Action surrender, bool restartFlg)
		{
			// Holds the caller's list by reference, so the HP, MP and slot changes made here act
			// on the caller's VO objects.
			_fieldMapUnitVOList = fieldMapUnitVOList;

			Face.InitializeFace();

			// On restart, Load must run before Apply, because Apply reads the party layout that
			// Load writes into App.core.currentPartyVO.
			if (restartFlg)
			{
				LoadCurrentPartyVO();
				ApplyCurrentPartyVO();
			}
			else
			{
				StoreCurrentPartyVO();
			}

			// FieldStatus初期化
			fieldStatus.Initialize(this, _fieldMapUnitVOList);
			// Wraps the caller's surrender callback so unit walking on the map stops right after
			// it runs.
			fieldStatus.surrender = () =>
			{
				surrender();
				fieldMap.StopUnitsWalking();
			};

			// FieldCarrier初期化
			fieldCarrier.Init(this, App.core.currentPartyVO, _fieldMapUnitVOList);

			// FieldMap初期化
			fieldMap.onArrivedAtFieldPoint += OnArrivedAtFieldPoint;
			fieldMap.onCompletePutRewardAway += OnCompletePutAway;
			fieldMap.onWalkStart += OnWalkStart;
			fieldMap.onWalkEnd += OnWalkEnd;
			// Only units with a non-zero currentPartyIndex are drawn on the map.
			List<FieldMapUnitVO> allyUnitVOList = fieldMapUnitVOList.Where(vo => vo.currentPartyIndex != 0).ToList();
			fieldMap.Init(allyUnitVOList, GetInitPointVO(fieldPointVOList), fieldPointVOList, fieldMapGO);

			//チュートリアルでは、メニューボタンを非表示にする
			if (App.core.playerVO.is_tutorial)
			{
				fieldStatus.FindDeep("MenuButton", true).SetActive(false);
			}

			fieldStatus.UnMuteSE();



			// バトルタイマー初期化
			battleTimer.SetTime(App.core.totalBattleTime, App.core.currentAreaVO.is_time_attack);
		}


		/// <summary>
		/// unit1 and unit2 may be null for an empty slot. The steps run in order: annihilation
		/// guard, face icons, party data, unit VO slot info, carrier lists, then the map.
		/// </summary>
		public void ChangeUnit(int slotNo1, FieldMapUnitVO unit1, int slotNo2, FieldMapUnitVO unit2)
		{
			// Swapping a slot with itself changes nothing, so it returns early.
			if (slotNo1 == slotNo2)
			{
				return;
			}

			// 全滅しないかチェック(する場合、入れ替えを拒否する)
			if (checkAnnihilation(App.core.currentPartyVO, slotNo1, slotNo2))
			{
				return;
			}

			// 顔アイコンのチェンジ
			Face face1 = FindSlot(slotNo1);
			Face face2 = FindSlot(slotNo2);
			face1.Initialize(this, unit2);
			face2.Initialize(this, unit1);

			// 入れ替え後の状態を、データに保存
			SoloBattleField.ChangeUnitOfPartyVO(App.core.currentPartyVO, slotNo1, unit1, slotNo2, unit2);
			SoloBattleField.ChangeUnitOfFieldMapUnitVO(slotNo1, unit1, slotNo2, unit2);

			// オブジェクトリストの更新
			fieldCarrier.UpdateCarrierLists(App.core.currentPartyVO, _fieldMapUnitVOList);
			// A swap that touches party index 0 changes which units belong to a non-zero party, so
			// the map characters are rebuilt, sorted by party index.
			if(ChangeUnitUtil.GetPartyIndex(slotNo1) == 0 || ChangeUnitUtil.GetPartyIndex(slotNo2) == 0)
			{
				List<FieldMapUnitVO> allyUnitVOList = _fieldMapUnitVOList.Where(vo => vo.currentPartyIndex != 0).OrderBy(vo => vo.currentPartyIndex).ToList();
				fieldMap.ReCreateCharacter(allyUnitVOList);
			}

			// 入れ替え後のユニット一覧をログに出力する
			string resultStr = string.Empty;
			// Builds one combined log string from each unit's debug text.
			_fieldMapUnitVOList.ForEach((vo) => { resultStr += vo.DebugLogStr(); });
			Debug.Log(resultStr);
		}


		/// <summary>
		/// Slot numbers below 5 belong to the status panel. Slot 5 and above belong to the carrier
		/// panel.
		/// </summary>
		private Face FindSlot(int slotNo)
		{
			if (slotNo < 5)
			{
				return fieldStatus.FindSlot(slotNo);
			}
			else
			{
				return fieldCarrier.FindSlot(slotNo);
			}
		}


		/// <summary>
		/// 入れ替えを行おうとすると、特定のユニットが全員いない状態(≒戦闘ができない)になるか、確認する
		/// </summary>
		private bool checkAnnihilation(List<PartyVO> partyVOs, int slotNo1, int slotNo2)
		{
			// 再編成対象が「編成ビュー」になっているか？
			// パーティビューの場合、編成ビュー番号がマトリックス内に含まれていないため、チェックができない。
			int partyIndex1 = ChangeUnitUtil.GetPartyIndex(slotNo1);
			int partyIndex2 = ChangeUnitUtil.GetPartyIndex(slotNo2);
			// The check only looks at party 0's row, so a swap that touches neither slot of party
			// 0 is always allowed.
			if (partyIndex1 != 0 && partyIndex2 != 0)
			{
				return false;	// 全くチェックできないので、入れ替え許可して戻る
			}
			int unitIndex1 = ChangeUnitUtil.GetUnitIndex(slotNo1);
			int unitIndex2 = ChangeUnitUtil.GetUnitIndex(slotNo2);


			// 編成の数と、最大ユニット数がどの位か、控える
			int partyIndexMax = partyVOs.Count;
			int unitIndexMax = 5;


			// 編成の全体構成情報(部隊の数Ｘ編成内のユニットの数）をマトリックス構成で制御する
			int[,] unitIDs = new int[partyIndexMax, unitIndexMax];
			foreach (PartyVO partyVO in partyVOs)
			{
				int partyIndex = partyVO.index;
				foreach (Dictionary<string, int> unitInfo in partyVO.unit_info)
				{
					if (unitInfo.ContainsKey("unit_id"))
					{
						// Entries without unit_id are empty slots and stay 0.
						unitIDs[partyIndex, unitInfo["unit_index"]] = unitInfo["unit_id"];
					}
				}
			}


			// 並び変え対象の2キャラクター分を入れ替える(存在しボタンが押された場合でも入れ替える(nullの場合は未使用扱い))
			int work_unitId1 = unitIDs[partyIndex1, unitIndex1];
			unitIDs[partyIndex1, unitIndex1] = unitIDs[partyIndex2, unitIndex2];
			unitIDs[partyIndex2, unitIndex2] = work_unitId1;


			// ここで控えた値は、左上から右下と、縦方向に順に格納を繰り返したマトリックス行列で扱います
			// 番号	  0 1 ....  4
			//	 0		A X XX
			//	 1	   XX
			//	 2	  XX
			//	 3	 XX
			//	 4	XX

			bool allAnnihilation = true;
			// Example: row 0 holds unit 11 (HP 0) and unit 12 (HP 30), and 12 is swapped into
			// party 1. Only 11 remains, it has no HP, so the method returns true and shows the
			// dialog.
			for (int i = 0; i < unitIndexMax; i++)
			{
				if (unitIDs[0, i] == 0)
				{
					continue;
				}

				// A unit ID missing from the field list counts as not alive.
				FieldMapUnitVO vo = _fieldMapUnitVOList.FirstOrDefault(u => u.id == unitIDs[0, i]);

				if (vo != null && vo.Hp.Value > 0)
				{
					allAnnihilation = false;
					break;
				}
			}

			// When it returns true, ChangeUnit returns before changing anything.
			if (allAnnihilation) // 1項目が全滅時
			{
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "戦闘を行うユニットがいなくなるため、入れ替えできません。", null, "閉じる"), true);
			}

			return allAnnihilation;
		}

		/// <summary>
		/// unit1 goes to slot2's position and unit2 to slot1's. A null unit clears the target
		/// position's unit_id.
		/// </summary>
		private static void ChangeUnitOfPartyVO(List<PartyVO> partyVOs, int slotNo1, FieldMapUnitVO unit1, int slotNo2, FieldMapUnitVO unit2)
		{
			int partyIndex1 = ChangeUnitUtil.GetPartyIndex(slotNo1);
			int unitIndex1 = ChangeUnitUtil.GetUnitIndex(slotNo1);
			int partyIndex2 = ChangeUnitUtil.GetPartyIndex(slotNo2);
			int unitIndex2 = ChangeUnitUtil.GetUnitIndex(slotNo2);	
			ChangeUnitUtil.DebugLogPartVOs(partyVOs);

			// 移動ユニットが、パーティから抜ける場合
			if (unit1 == null)
			{
				// 移動「先」の場所を、nullにして上書き(unit_idが含まれないように)する
				// EditPartyVO.unit_info >Dictionary<string, int>{11} 
				// → ・unit_index:0
				// 　・unit_id:*****
				// EditPartyVO.unit_info >Dictionary<string, int>{11} 
				// → ・unit_index:0
				partyVOs.FirstOrDefault(vo => vo.index == partyIndex2).RemoveUnitId(unitIndex2);
			}
			else
			{
				// 移動「先」の場所に、移動ユニットの内容で上書きする
				partyVOs.FirstOrDefault(vo => vo.index == partyIndex2).AddUnitId(unitIndex2, unit1.id);
			}

			// 入れ替えユニットが、パーティから抜ける場合
			if (unit2 == null)
			{
				// 入れ替え「先」の場所を、nullにして上書き(unit_idが含まれないように)する
				partyVOs.FirstOrDefault(vo => vo.index == partyIndex1).RemoveUnitId(unitIndex1);
			}
			else
			{
				// 入れ替え先に"移動先にいたユニット"の内容で上書き(入れ替え)する
				partyVOs.FirstOrDefault(vo => vo.index == partyIndex1).AddUnitId(unitIndex1, unit2.id);
			}

			ChangeUnitUtil.DebugLogPartVOs(partyVOs);
		}

		private static void ChangeUnitOfFieldMapUnitVO(int slotNo1, FieldMapUnitVO unit1, int slotNo2, FieldMapUnitVO unit2)
		{
			int partyIndex1 = ChangeUnitUtil.GetPartyIndex(slotNo1);
			int unitIndex1 = ChangeUnitUtil.GetUnitIndex(slotNo1);
			int partyIndex2 = ChangeUnitUtil.GetPartyIndex(slotNo2);
			int unitIndex2 = ChangeUnitUtil.GetUnitIndex(slotNo2);

			if (unit1 != null)
			{
				// Each unit gets the party and unit index of the slot it moves into.
				unit1.SetPartyInfo(partyIndex2, unitIndex2);
			}

			if (unit2 != null)
			{
				unit2.SetPartyInfo(partyIndex1, unitIndex1);
			}
		}


		/// <summary>
		///	Clear済みポイントがなければ、開始ポイントを、
		///	Clear済みポイントがあれば、最新のClear済みポイントを、開始ポイントとして返す
		/// </summary>
		private SoloBattlePointVO GetInitPointVO(List<SoloBattlePointVO> fieldPointVOList)
		{
			// Clear済みポイントがない場合、スタート地点をセット
			if (SavableSingleton<SaveData>.Instance.IsClear())
			{
				// When SaveData.IsClear() is true, the saved cleared flags are not applied and the
				// kind 1 point is returned. This is null if the list has none.
				SoloBattlePointVO startPointVO = fieldPointVOList.FirstOrDefault(pointVO => pointVO.kind == 1);    // kind = 1 => start
				return startPointVO;
			}

			// Clear済みポイントにcleared設定する
			// ゲームの進行状況に関して、
			// びっくり箱の取得状態は、ChestGameResultで設定する
			// ポイントの解放状況は、clearedPointCodesで制御する
			foreach (int pointCode in SavableSingleton<SaveData>.Instance.clearedPointCodes)
			{
				// Saved codes with no matching point in this list are skipped.
				SoloBattlePointVO pointVO = fieldPointVOList.FirstOrDefault(vo => vo.code == pointCode);
				if (pointVO != null)
				{
					pointVO.cleared = true;
				}
			}

			// Clear済みの最新ポイントがあれば、そのポイントを開始ポイントにする
			SoloBattlePointVO currentPointVO = fieldPointVOList.FirstOrDefault(vo => vo.code == SavableSingleton<SaveData>.Instance.currentPointCode);
			// If currentPointCode matches no point, this falls back to the kind 1 point.
			if (currentPointVO == null)
			{
				// 最新ポイントがない場合、スタート地点を開始ポイントにする
				SoloBattlePointVO startPointVO = fieldPointVOList.FirstOrDefault(pointVO => pointVO.kind == 1);    // kind = 1 => start
				return startPointVO;
			}

			return currentPointVO;
		}


		/// <summary>
		/// フィールドポイント到着時の処理
		/// </summary>
		private void OnArrivedAtFieldPoint(SoloBattlePointVO arrivedPointVO)
		{
			// A point already cleared is only recorded as the current point and saved. Nothing
			// else happens for it.
			if (arrivedPointVO.cleared)
			{
				SavePointAsCurrent(_fieldMap.currentPointVO);
				return;
			}

			// ※ Hit判定はキャラが移動中でも通過時に行われるので、一度行った判定にはclearedフラグでガードがかかる
			switch (arrivedPointVO.kind)
			{
				// TYPES={ START/NORMAL/GOAL/BATTLE/HARVEST/DRAW/FEED }

				case 0: // NORMAL
				case 4: // HARVEST
				case 5: // DRAW
				case 6: // FEED

					// びっくり箱とかの処理をする
					ClearFieldPoint(arrivedPointVO);
					break;

				// The battle point is not cleared here. ClearCurrentBattlePoint does that after
				// the battle is won.
				case 3: // BATTLE 
					// バトルへ

					// バトルポイントに移動したタイミングではユニット移動を行わず、バトルをスタートする
					StartSoloBattle(arrivedPointVO);
					break;
				// Kind 1 and any unlisted kind fall through the switch with no action.
				case 2: // GOAL

					//帰還施設へ戻る
					Exit();

					break;
			}
		}

		private void OnWalkStart(SoloBattlePointVO vo)
		{
			LockFieldCarrier();
		}

		/// <summary>
		/// Slot input stays locked after a walk unless the point's kind unlocks it. Unlisted kinds
		/// keep it locked.
		/// </summary>
		private void OnWalkEnd(SoloBattlePointVO vo)
		{
			switch (vo.kind)
			{
				// TYPES={ START/NORMAL/GOAL/BATTLE/HARVEST/DRAW/FEED }

				case 0: // NORMAL
				case 1: // START
				case 4: // HARVEST
				case 5: // DRAW
				case 6: // FEED
					UnlockFieldCarrier();
					return;
				case 2: // GOAL
					// 歩き終了後は、ロックをかけたままにして、バトル画面が出てくる秒間の「外部入力の流れ込みを塞いだ」状況にする
					return;
				case 3: // BATTLE 
					// An uncleared battle point keeps input locked, because a battle is about to
					// start.
					if (vo.cleared)
					{
						// 敵全滅のとき、バトル終了時はすでにclearedになっている場合がある。
						UnlockFieldCarrier();
					}
					return;
			}
		}

		/// <summary>
		/// フィールド上のユニットを操作できないように画面をブロック
		/// </summary>
		public void LockFieldCarrier()
		{
			// The flag lives on the carrier panel. These three methods only set or read it.
			fieldCarrier.lockedInput = true;
		}

		/// <summary>
		/// フィールド上のユニットを操作できるように画面ブロック解除
		/// </summary>
		public void UnlockFieldCarrier()
		{
			fieldCarrier.lockedInput = false;
		}

		/// <summary>
		/// フィールド上のユニットを操作できなくしる
		/// </summary>
		public bool IsLockFieldCarrier()
		{
			return fieldCarrier.lockedInput;
		}


		private void ClearFieldPoint(SoloBattlePointVO pointVO)
		{
			// A battle point always passes this guard, so ClearCurrentBattlePoint can run it again
			// for an already cleared battle point.
			if (pointVO.kind != 3 && pointVO.cleared)
				return;		// バトル(kind=3)以外で、Clear済みの場合は何もしない

			switch (pointVO.kind)
			{
				// TYPES={ START/NORMAL/GOAL/BATTLE/HARVEST/DRAW/FEED }

				case 0: // NORMAL

					//Clear済みの場合PointVOのClearフラグがたつ
					//1度clearしたポイントに以降は移らないようにする
					SavePointAsCleared(pointVO);

					break;
				case 3: // BATTLE				
				case 4: // HARVEST
				case 5: // DRAW
				case 6: // FEED

					//Clear済みの場合PointVOのClearフラグがたつ
					SavePointAsCleared(pointVO);

					// ポイント踏破時の報酬を計算する
					List<SoloBattleRewardVO.Reward> rewards = null;
					// Kinds 3 to 6 look up the point's rewards, play the clear effect and pop up
					// the rewards. Kind 0 only saves. SavePointAsCleared guards against saving
					// rewards twice, but the effect and popup run on every call.
					App.core.currentSoloBattleRewardVO.pointCodeToRewardListMap.TryGetValue(pointVO.code, out rewards);

					//ポイント踏破時のエフェクトを表示
					_fieldMap.PlayClearEffect(pointVO);

					//報酬がある場合はポップアップ表示
					if (rewards != null)
					{
						_fieldMap.PopupRewards(rewards);
					}
					break;
			}
		}


		// 効果終了のコールバック
		private void OnCompletePutAway(SoloBattleRewardVO.Reward reward)
		{
			// Completed reward popups are added to the status panel's reward display.
			_fieldStatus.AddReward(reward);
		}


		/// <summary>
		/// フィールド上のポイントをClear済みにする(ClearEffectもつける)
		/// </summary>
		public void UpdateClearedPoint()
		{
			_fieldMap.UpdateClearedPoint();
		}


		// ソロバトル開始
		private void StartSoloBattle(SoloBattlePointVO pointVO)
		{
			// BGMをフェードアウトする
			SoundManager.Instance.bgmPlayer.FadeOutAll(0.2f);
			// Sound effects stay muted until ClearCurrentBattlePoint unmutes them.
			fieldStatus.MuteSE();

			var rowCode = pointVO.code;
			if (pointVO.content == null)
			{
				Debug.LogError("[SoloBattleField.StartSoloBattle] pointVO.content == null, pointCode:" + pointVO.code);
			}

			// バトル開始
			var battleVideoCode = pointVO.content.enemy_group_code;
			// The point code and the enemy group code go to the owner, which loads the battle.
			onStartBattle(rowCode, battleVideoCode);
		}


		// バトルタイマーを設定する
		public void SetBattleTimer(double time, bool is_time_attack)
		{
			battleTimer.SetTime(time, is_time_attack);
		}

		//ソロ用バトル勝利演出
		public void ClearCurrentBattlePoint()
		{
			// Runs after a won battle: unmute, clear the point, copy the saved HP and MP into the
			// unit VOs, then refresh which points can be reached.
			fieldStatus.UnMuteSE();

			// 野良で出現したバトルマスを踏みに行ったら、clear済み判定になって、バーが光らなかったので、ClearFieldPointは強制する
			ClearFieldPoint(_fieldMap.currentPointVO);

			// 勝利時：各キャラクターのVOにバトル後の残HP、残MPを結合し、VOのHP、MPに反映する(最終的にパーティメニューで残HP、残MPが反映されるように)
			UpdateUnitsHpAndMpFromSaveData();

			_fieldMap.UpdateReachablePoint(null, null);
		}

		/// <summary>
		/// バトル後の各ユニットの残HP、残MPを更新する
		/// </summary>
		public void UpdateUnitsHpAndMpFromSaveData()
		{
			// With no saved unit data, every unit keeps its current HP and MP.
			List<UnitData> savedUnits = SavableSingleton<SaveData>.Instance.unitDatas;
			if (savedUnits == null)
			{
				return;
			}

			// OnFieldUnitはパーティメンバー全てのキャラクタを含む
			foreach (var fieldMapUnitVO in _fieldMapUnitVOList)
			{
				// Units are matched by id. Units with no saved entry are left unchanged.
				UnitData unitData = savedUnits.FirstOrDefault((unit)=> { return unit.id == fieldMapUnitVO.id; });
				if(unitData!=null)
				{
					fieldMapUnitVO.Hp.Value = unitData.hp;
					fieldMapUnitVO.Mp.Value = unitData.mp;
					fieldMapUnitVO.SetRealHpMp(unitData.hp, unitData.mp);
				}
			}
		}

		// 終了
		private void Exit()
		{
			// 戦闘終了後導通時、マップ画面で「走行音声」が再生されるのを抑制する
			fieldStatus.MuteSE();
			// Sound effects are muted before the owner is notified.
			onExit();
		}

		/// <summary>
		/// Clears the shared unit list, which also empties the caller's list.
		/// </summary>
		public void Dispose()
		{
			fieldStatus.Dispose();
			fieldMap.Dispose();

			_fieldMapUnitVOList.Clear();
			// Replacing the events with no-op lambdas drops all subscribers and keeps later raises
			// from hitting a null delegate.
			onStartBattle = (childDataId, areaCode) => { };
			onExit = () => { };
		}

		/// <summary>
		/// Writes the current point code and saves to storage right away.
		/// </summary>
		private void SavePointAsCurrent(SoloBattlePointVO pointVO)
		{
			SavableSingleton<SaveData>.Instance.currentPointCode = pointVO.code;
			SavableSingleton<SaveData>.Instance.Save();
		}

		/**
		 * 踏破済みのポイントを記録する
		 * ゲームの進行状況に関して、
		 * びっくり箱の取得状態は、ChestGameResultで設定する
		 * ポイントの開放状況は、clearedPointCodesで制御する
		 */
		private void SavePointAsCleared(SoloBattlePointVO pointVO)
		{
			// The check on both the cleared flag and clearedPointCodes stores rewards once per
			// code. Example: exp 50 and money 100 add 50 to rewardExp and 100 to rewardMon, and a
			// revisit adds nothing.
			SaveData saveData = SavableSingleton<SaveData>.Instance;

			// まだ一度も踏破していなければ、
			if (!pointVO.cleared && !saveData.clearedPointCodes.Contains(pointVO.code))
			{
				// 踏破済みポイントリストに追加
				saveData.clearedPointCodes.Add(pointVO.code);

				// ポイント踏破時の報酬を計算する
				List<SoloBattleRewardVO.Reward> rewards = null;
				App.core.currentSoloBattleRewardVO.pointCodeToRewardListMap.TryGetValue(pointVO.code, out rewards);

				//SaveDataに報酬をセット
				if (rewards != null && rewards.Count > 0)
				{
					foreach (SoloBattleRewardVO.Reward reward in rewards)
					{
						Item saveReward;
						// Item and soul rewards become Item entries. Exp and money add up as
						// totals. Other kinds are ignored.
						switch (reward.kind)
						{
							case SoloBattleRewardVO.Kind.item:
							case SoloBattleRewardVO.Kind.soul:
								saveReward = new Item()
								{
									code = reward.code,
									num = reward.num,
									rarity = reward.rarity
								};
								saveData.rewardItems.Add(saveReward);
								break;
							case SoloBattleRewardVO.Kind.exp:
								saveData.rewardExp += reward.num;
								break;
							case SoloBattleRewardVO.Kind.money:
								saveData.rewardMon += reward.num;
								break;
						}
					}
				}
				
				// Save runs only on a point's first clear. The cleared flag below is set in every
				// case.
				saveData.Save();
			}

			// バトル専用に持っている踏破済みフラグを立てておく
			pointVO.cleared = true;
		}

		/// <summary>
		/// 戦闘前の編成情報をセーブデータに退避する
		/// </summary>
		public void StoreCurrentPartyVO()
		{
			// Rebuilds the saved layout from App.core.currentPartyVO but does not call Save
			// itself.
			List<PartyUnitInfo> partyInfo = SavableSingleton<SaveData>.Instance.partyUnitInfo;
			// The old snapshot is discarded first, so no party entries from an earlier run remain.
			partyInfo.Clear();

			foreach (PartyVO current in App.core.currentPartyVO)
			{
				PartyUnitInfo storePartyUnitInfo = new PartyUnitInfo();
				storePartyUnitInfo.index = current.index;

				foreach (Dictionary<string, int> currentUnitInfo in current.unit_info)
				{
					Dictionary<string, int> newUnitInfo = new Dictionary<string, int>();
					newUnitInfo["unit_index"] = currentUnitInfo["unit_index"];

					// unit_idが空にならないように、空は除いて保存する
					if (currentUnitInfo.ContainsKey("unit_id"))
					{
						int id = currentUnitInfo["unit_id"];
						FieldMapUnitVO unitVO = _fieldMapUnitVOList.FirstOrDefault(u => u.id == id);
						// unit_id, unit_hp and unit_mp are written together, and only for units
						// found in the field list. LoadCurrentPartyVO relies on this.
						if (unitVO != null)
						{
							newUnitInfo["unit_id"] = id;
							newUnitInfo["unit_hp"] = unitVO.Hp.Value;
							newUnitInfo["unit_mp"] = unitVO.Mp.Value;
						}
					}
					storePartyUnitInfo.unit_info.Add(newUnitInfo);
				}
				partyInfo.Add(storePartyUnitInfo);
			}
		}

		/// <summary>
		/// 中断前の編成情報を適用する
		/// unit_idのみサーバーから得られ、各ユニットの位置やHPはセーブデータにある情報を用いる。
		/// </summary>
		private void LoadCurrentPartyVO()
		{
			List<PartyUnitInfo> partyInfo = SavableSingleton<SaveData>.Instance.partyUnitInfo;

			// Saved parties are paired with current parties by list position, up to the shorter
			// count. Extra parties on either side are left untouched.
			int minCount = Mathf.Min(App.core.currentPartyVO.Count, partyInfo.Count);
			for (int i = 0; i < minCount; i++)
			{
				PartyUnitInfo info = partyInfo[i];
				PartyVO currentPartyVO = App.core.currentPartyVO[i];

				currentPartyVO.index = info.index;
				currentPartyVO.unit_info.Clear();
				foreach (Dictionary<string, int> unitInfo in info.unit_info)
				{
					Dictionary<string, int> resumeUnitInfo = new Dictionary<string, int>();
					resumeUnitInfo["unit_index"] = unitInfo["unit_index"];
					// unit_idが空にならないように、空は除いて保存する
					if (unitInfo.ContainsKey("unit_id"))
					{
						// Reads unit_hp and unit_mp whenever unit_id is present, so each saved
						// entry must carry all three keys.
						resumeUnitInfo["unit_id"] = unitInfo["unit_id"];
						resumeUnitInfo["unit_hp"] = unitInfo["unit_hp"];
						resumeUnitInfo["unit_mp"] = unitInfo["unit_mp"];
					}
					currentPartyVO.unit_info.Add(resumeUnitInfo);
				}
			}
		}

		/// <summary>
		/// ユニットの配置、編成情報、HPをUnitVOに反映する
		/// これをしないとStartScriptPlayerで使われるUnitVOに対して以下情報が反映されなかった
		/// </summary>
		private void ApplyCurrentPartyVO()
		{
			// The loop position is used as the party index, not partyVO.index.
			for (int partyIndex = 0; partyIndex < App.core.currentPartyVO.Count; partyIndex ++)
			{
				PartyVO partyVO = App.core.currentPartyVO[partyIndex];

				foreach (Dictionary<string, int> info in partyVO.unit_info)
				{
					if (info.ContainsKey("unit_id"))
					{
						FieldMapUnitVO unitVO = _fieldMapUnitVOList.FirstOrDefault(u => u.id == info["unit_id"]);
						if (unitVO != null)
						{
							unitVO.SetPartyInfo(partyIndex, info["unit_index"]);
							// HP and MP are restored only when both keys exist. Otherwise only the
							// slot position is applied.
							if (info.ContainsKey("unit_hp") && info.ContainsKey("unit_mp"))
							{
								unitVO.Hp.Value = info["unit_hp"];
								unitVO.Mp.Value = info["unit_mp"];
								unitVO.SetRealHpMp(info["unit_hp"], info["unit_mp"]);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// トラップを踏んだらユニットのHPを0にする
		/// </summary>
		public void KillCurrentPartyVO(int num)
		{
			// num is a list position in currentPartyVO. The HP change is made in memory only and
			// is not saved here.
			foreach (Dictionary<string, int> info in App.core.currentPartyVO[num].unit_info)
			{
				if (info.ContainsKey("unit_id"))
				{
					FieldMapUnitVO unitVO = _fieldMapUnitVOList.FirstOrDefault(u => u.id == info["unit_id"]);
					if (unitVO != null)
					{
						unitVO.Hp.Value = 0;
					}
					// The matching unit in App.core.fieldPartyUnitVOs also gets real_hp set to 0.
					UnitVO partyUnitVO = App.core.fieldPartyUnitVOs.FirstOrDefault(u => u.id == info["unit_id"]);
					if(partyUnitVO != null)
					{
						partyUnitVO.real_hp = 0;
					}
				}
			}
		}
	} // SoloBattleField

} // Scenes.ExpeditionMenu.Solo
