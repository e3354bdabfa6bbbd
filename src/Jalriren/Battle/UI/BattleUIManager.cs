/*
 * Runs the battle screen UI. Initialize connects the face row, action panels, party info, detail
 * popups and boss HP gauge to the unit lists of the battle unit manager, and sets the tap and
 * long-tap handlers on the target manager. Selecting a unit, at setup or by clicking a face,
 * updates both the face and panel highlights through the currentSelectedBattleUnit setter. Raid
 * battles add speak bubbles, tab menus, slide-out panels and a reconnect button that is locked for
 * a cooldown counted down in Update. Unit swaps go out through SendChangeUnitCmd, and
 * ChangeUnitNotify applies a swap to the faces, panels, unit positions and party data; Clear
 * disposes the managers and removes the target handlers.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Battle;
using System.Linq;
using System.Collections.Generic;
using Jalriren.Battle.Unit;
using System;
using Jalriren.Sound;
using Scenes.ExpeditionMenu.Battle;
using UnityEngine.UI;
using Face = Jalriren.Battle.UI.Face;

using Jalriren.UI.Com;

namespace Jalriren.Battle.UI
{
    public class BattleUIManager : MonoBehaviour
    {
		/// <summary>
		/// Reconnect sets _reconnectElapseTime to this value, and Update keeps the reconnect button
		/// non-interactable until the value has counted down to zero.
		/// </summary>
		private const float RECONNECT_LIMIT = 10f;	// 秒

		public BattleUnitManager battleUnitManager;

        public BackgroundField backgroundField;

        public GameObject canvasGO;

        public SkillIconAsset skillIcons;
        public FaceIconAsset faceIcons;

        public TargetManager targetManager;

        public FaceManager faceManager;

        public BattleCarrier battleCarrier;

		public PanelManager panelManager;
		public SpeakManager speakManager;
		public PartyInfoManager partyInfoManager;
		public BattleInOut battleInOut;

        public SetAI setAI;

		public SurrenderButton surrenderButton;

		public SkillInfo skillInfo;

		public Loading loading;

		public BattleTimer battleTimer;

        public GameObject wonEffectPrefab;
        public GameObject lostEffectPrefab;

        public GameObject detail;
        /// <summary>
        /// Both detail views are found as children of detail in Initialize, so they stay null until
        /// Initialize runs.
        /// </summary>
        private DetailInfo unitDetailInfo;
        private EnemyDetailInfo enemyDetailInfo;

	    public BossHPGauge bossHPGauge;

        [SerializeField]
        private GameObject _fpsGO;

        [SerializeField]
        private SEContainer skillSelectSE;

		public Button reconnectButton;
		/// <summary>
		/// Remaining reconnect cooldown; a value of zero or below means Update enables the button.
		/// </summary>
		private float _reconnectElapseTime;

		#region Properties

		/// <summary>
		/// Reads the target from a TargetManager component on the battle unit manager's object, not
		/// from the targetManager field.
		/// </summary>
		public BattleUnitBase currentTarget {
            get { return this.battleUnitManager.GetComponent<TargetManager>().currentTarget; }
        }

		private Jalriren.Battle.Unit.OwnBattleUnit _currentSelectedBattleUnit;

		public Jalriren.Battle.Unit.OwnBattleUnit currentSelectedBattleUnit
        {
            get { return this._currentSelectedBattleUnit; }
            set
            {
		        // In raids the speak and party info panels slide out on every assignment,
		        // including reassigning the same unit, because this runs before the equality
		        // check.
		        if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
		        {
					speakManager.SlideOut();
					partyInfoManager.SlideOut();
		        }

                // Returning here keeps SelectFace and SelectPanel from running again when the
                // already-selected unit is chosen.
                if (this._currentSelectedBattleUnit == value)
                {
                    return;
                }

				this._currentSelectedBattleUnit = value;
                // A new value must be non-null here, because its info and unitVO are read.
                this.faceManager.SelectFace(this._currentSelectedBattleUnit.info);
                this.panelManager.SelectPanel(this._currentSelectedBattleUnit.unitVO);
            }
        }

		public UnitVO currentSelectedUnitVO
		{
			get { return this.currentSelectedBattleUnit.unitVO; }
		}

        /// <summary>
        /// True only when a current battle exists, it has a party list, and some party owned by the
        /// local player reports InBattle.
        /// </summary>
        public bool inBattle
        {
            get {
                if (App.core.currentBattleVO == null)
                {
                    return false;
                }

                if (App.core.currentBattleVO.battle_partyVOs == null)
                {
                    return false;
                }

	            return App.core.currentBattleVO.battle_partyVOs
					.Where(partyVO => { bool expected = true; return partyVO.InBattle() == expected; })
					.Any(partyVO => partyVO.player_id == App.core.playerVO.id);
            }
        }

        /// <summary>
        /// Does the same lookup as inBattle, using IsDestruction, but assumes currentBattleVO and
        /// its party list are already set.
        /// </summary>
        public bool isDestruction
        {
            get
            {
                return App.core.currentBattleVO.battle_partyVOs
                    .Where(partyVO => { bool expected = true; return partyVO.IsDestruction() == expected; })
                    .Any(partyVO => partyVO.player_id == App.core.playerVO.id);
            }
        }
        #endregion

		/// <summary>
		/// Order matters here. faceManager and panelManager take the own unit lists before anything
		/// selects a unit, and the target handlers are cleared before new ones are added, so
		/// repeated calls do not stack duplicate handlers.
		/// </summary>
		public void Initialize (string battleFieldName)
        {
            if (battleInOut != null)
            {
				battleInOut.Init( GetComponent<SmokeText>() );
            }
            this.skillInfo.Init(skillIcons, faceIcons);
            this.setAI.Init();
            this.backgroundField.Init(battleFieldName);

            this.faceManager.Initialize(this, this.battleUnitManager.ownBattleUnitList, battleUnitManager.carrierBattleUnitList);

            this.panelManager.Init(this.battleUnitManager.ownBattleUnitList, this);

            this.partyInfoManager.Initialize(App.core.currentBattleVO.battle_partyVOs);

            detail.SetActive(false);
            unitDetailInfo = detail.transform.FindChild("UnitDetailInfo").GetComponent<DetailInfo>();
            enemyDetailInfo = detail.transform.FindChild("EnemyDetailInfo").GetComponent<EnemyDetailInfo>();

            this.targetManager.ClearOnClickBattleUnit();
            // A tap on an enemy plays the select sound and makes that enemy the auto target; taps
            // on any other unit do nothing here.
            this.targetManager.OnClickBattleUnit += (battleUnit) => {
                var enemyBattleUnit = battleUnit as EnemyBattleUnit;
                if (enemyBattleUnit != null)
                {
                    SoundManager.Instance.PlaySE("enemyselect");
                    App.core.currentBattle.SetAutoTarget(enemyBattleUnit.enemyUnitVO);
                }
            };

            this.targetManager.ClearOnLongTapBattleUnit();
            // The enemy long-tap handler activates detail itself, while the player handler below
            // only fills unitDetailInfo and leaves detail's active state unchanged.
            this.targetManager.OnLongTapBattleUnit += battleUnit =>
            {
                var enemyBattleUnit = battleUnit as EnemyBattleUnit;
                if (enemyBattleUnit != null)
                {
                    detail.SetActive(true);
                    enemyDetailInfo.Show(enemyBattleUnit);
                }
            };
            this.targetManager.OnLongTapBattleUnit += battleUnit =>
            {
                var playerBattleUnit = battleUnit as PlayerBattleUnit;
                if (playerBattleUnit != null)
                {
                    unitDetailInfo.Show(playerBattleUnit.info);
                }
            };
            
            // Maps a clicked face back to the own unit whose unitVO id matches; First throws if no
            // unit matches.
            this.faceManager.OnClickFace = (unitInfo) => this.currentSelectedBattleUnit = this.battleUnitManager.ownBattleUnitList.First(ownBattleUnit => ownBattleUnit.unitVO.id == unitInfo.id);

            this.panelManager.ClearOnCastAction();

            // Selection must come after faceManager and panelManager are initialized, because the
            // setter calls SelectFace and SelectPanel.
            this.currentSelectedBattleUnit = this.battleUnitManager.ownBattleUnitList.FirstOrDefault();

            // When there is no boss, the gauge object is deactivated instead of being initialized.
            var bossVO = battleUnitManager.GetBossUnitVO();

            if (bossVO != null)
            {
                bossHPGauge.Init(battleUnitManager.GetBossUnitVO(),
                    battleUnitManager.GetBossBattleUnit());
            }
            else
            {
                bossHPGauge.gameObject.SetActive(false);
            }

			if (surrenderButton != null)
			{
				// 降参ボタンの初期化
				surrenderButton.Init();
			}
        }

        /// <summary>
        /// Shows the loading screen first and then releases what Initialize set up; clearing the
        /// target handlers stops taps from acting after teardown.
        /// </summary>
        public void Clear()
        {
			this.loading.Show();

            this.backgroundField.Dispose();
            this.panelManager.Dispose();
            this.faceManager.Dispose();
            targetManager.ClearOnClickBattleUnit();
            targetManager.ClearOnLongTapBattleUnit();
        }

        /// <summary>
        /// The FPS display is shown only in development builds.
        /// </summary>
        private void Start(){
            if(_fpsGO){
                _fpsGO.SetActive( App.Instance.IsDevelopmentBuild );
            }           
        }


        /// <summary>
        /// Each frame this refreshes the in/out buttons, updates the boss gauge while it is shown,
        /// and in raids runs the reconnect cooldown: after Reconnect sets 10, about 600 frames pass
        /// at 60 fps before the button becomes interactable again.
        /// </summary>
        private void Update()
        {
            if (battleInOut != null)
            {
                battleInOut.UpdateInOutButtons();
            }

            if (bossHPGauge.IsShow())
            {
                bossHPGauge.UpdateBossHPGauge();
            }

			if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
			{
				// 再接続
				if (this._reconnectElapseTime > 0f)
				{
					this._reconnectElapseTime -= Time.deltaTime;
					this.reconnectButton.interactable = false;
				}
				else {
					this.reconnectButton.interactable = true;
				}
				
			}

        }

        public void SyncBoss()
        {
            // Re-reads the boss unit and passes it to the gauge through SetBoss rather than Init.
            bossHPGauge.SetBoss(
                battleUnitManager.GetBossUnitVO(),
                battleUnitManager.GetBossBattleUnit());
        }

        /// <summary>
        /// Sends the selected unit's action against targetLow through the face manager, so a unit
        /// must be selected.
        /// </summary>
        public void CastAction(BattleTargetLow targetLow)
        {
            UnitVO unitVO = this.currentSelectedBattleUnit.unitVO;

            this.faceManager.CastAction(unitVO, targetLow);
        }

        public void PlaySkillSelectSE()
        {
            if (skillSelectSE != null)
            {
                skillSelectSE.PlaySE();
            }
        }

		/// <summary>
		/// Action the specified unitVO.
		/// </summary>
		/// <param name="unitVO">Unit Ov.</param>
		public void Action(UnitVO unitVO)
		{
			// Notifies the panels first and then the faces that unitVO has acted.
			this.panelManager.Action(unitVO);

			this.faceManager.Action(unitVO);

			var selectedList = this.battleUnitManager.ownBattleUnitList
				.Where(ownBattleUnit => { var unitValue = ownBattleUnit.unitVO.alive && ownBattleUnit.unitVO.action_inquiry == false; return unitValue; } )
					.ToList();

		}

        public void MessageNotify(Jalriren.Battle.BattleInfo.MessageNotify msg)
        {
            // Messages are shown only in raid battles; in other battle types they are dropped.
            if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
            {
                speakManager.Speak(msg);
            }
        }

        public void BattleInCmd()
        {
            if(battleInOut != null)
            {
                // Passes the unit manager's show and hide methods for the own party effects as
                // callbacks, so battleInOut can toggle those effects as part of the command.
                battleInOut.BattleInCmd(battleUnitManager.ShowOwnPartyEffects);
            }
            
        }
        public void BattleOutCmd()
        {
            if (battleInOut != null)
            {
                battleInOut.BattleOutCmd(battleUnitManager.HideOwnPartyEffects);
            }
        }

        public void SetAICmd()
        {
            this.setAI.SetAICmd();
        }

        public void unsetAICmd()
        {
            this.setAI.UnsetAICmd();
        }

        public void HideLoading()
        {
            loading.Hide();
        }

        public void ShowTabMenus()
        {
            // Tab menus are toggled only in raid battles; in other battle types their objects keep
            // their current state.
            if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
            {
                battleInOut.gameObject.SetActive(true);
                partyInfoManager.gameObject.SetActive(true);
                speakManager.gameObject.SetActive(true);
            }
        }

        public void HideTabMenus()
        {
            if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
            {
                battleInOut.gameObject.SetActive(false);
                partyInfoManager.gameObject.SetActive(false);
                speakManager.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Masks the background, the units and, when shown, the boss gauge; HideTargetMask undoes
        /// the same three in the same order.
        /// </summary>
        public void ShowTargetMask(BattleTarget battleTarget)
        {
            this.backgroundField.ShowTargetMask();
            this.battleUnitManager.ShowTargetMask(battleTarget);

            if (this.bossHPGauge.IsShow())
            {
                this.bossHPGauge.MaskSetting(battleTarget);
            }
        }

        public void HideTargetMask()
        {
            this.backgroundField.HideTargetMask();
            this.battleUnitManager.HideTargetMask();

            if (this.bossHPGauge.IsShow())
            {
                this.bossHPGauge.StopMask_Boss();
            }
        }


        /// <summary>
        /// Toggles the detail popup for the selected face; if no face is selected, nothing changes.
        /// </summary>
        public void ShowUnitDetail()
        {
            Face targetFace = this.faceManager.faces.FirstOrDefault(f => f.selected);
            if(targetFace != null)
            {
                if(detail.activeSelf)
                {
                    detail.SetActive(false);
                }
                else
                {
                    detail.SetActive(true);
                    unitDetailInfo.Show(targetFace.unitInfo);
                }
            }
        }

		public void SendChangeUnitCmd(int slotNo1, PlayerBattleUnitInfo unitInfo1, int slotNo2, PlayerBattleUnitInfo unitInfo2)
		{
			// Swapping a slot with itself would change nothing, so no command is sent.
			if(slotNo1 == slotNo2) {
				return;
			}
			// An empty side is sent as battle index -1, the same value ChangeUnitOfPartyVO treats
			// as an empty slot.
			int unitId1 = unitInfo1 != null ? unitInfo1.battle_index : -1;
			int unitId2 = unitInfo2 != null ? unitInfo2.battle_index : -1;
			App.proxy.realtimeBattleProxy.BattleChangeUnitCmd(slotNo1, unitId1, slotNo2, unitId2);
		}

		public void ChangeUnitNotify(int slotNo1, int battle_index1, int slotNo2, int battle_index2)
		{
			// Each face receives the other slot's unit, so face1 shows unit2 and face2 shows
			// unit1; a side with no unit gets null info.
			Face face1 = FindSlot(slotNo1);
			Face face2 = FindSlot(slotNo2);
			OwnBattleUnit unit1 = battleUnitManager.FindOwnBattleUnit(battle_index1);
			OwnBattleUnit unit2 = battleUnitManager.FindOwnBattleUnit(battle_index2);

			face1.Initialize(this.faceManager, unit2 != null ? unit2.info : null);
			face2.Initialize(this.faceManager, unit1 != null ? unit1.info : null);

			// Panels, the unit manager and the party data are updated before
			// SetPositionUnitPlayer, so unit positions reflect the swapped slots.
			panelManager.ChangePanel(slotNo1, battle_index1, slotNo2, battle_index2);
			battleUnitManager.UpdateOwnBattleUnit(slotNo1, battle_index1, slotNo2, battle_index2);

			this.ChangeUnitOfPartyVO (
				App.core.currentPartyVO,
				slotNo1, battle_index1,
				slotNo2, battle_index2
			);

			battleUnitManager.SetPositionUnitPlayer();
		}

		private Face FindSlot(int slotNo)
		{
			// Slots 0 to 4 belong to the face row and higher numbers to the carrier; for example,
			// slot 6 is looked up in battleCarrier.
			if(slotNo < 5) {
				return faceManager.FindSlot(slotNo);
			} else {
				return battleCarrier.FindSlot(slotNo);
			}
		}

		/// <summary>
		/// Writes the swap into party data: slot2's position receives battle_index1 and slot1's
		/// position receives battle_index2, and an index of -1 removes the entry. For example,
		/// moving index 12 from slot 1 to an empty slot 7 adds 12 at slot 7 and removes the unit at
		/// slot 1.
		/// </summary>
		private void ChangeUnitOfPartyVO (
			List<PartyVO> partyVOs,
			int slotNo1, int battle_index1,
			int slotNo2, int battle_index2
		)
		{

			var partyIndex1 = Jalriren.Util.ChangeUnitUtil.GetPartyIndex( slotNo1 );
			var unitIndex1  = Jalriren.Util.ChangeUnitUtil.GetUnitIndex( slotNo1 );

			var partyIndex2 = Jalriren.Util.ChangeUnitUtil.GetPartyIndex( slotNo2 );
			var unitIndex2  = Jalriren.Util.ChangeUnitUtil.GetUnitIndex( slotNo2 );

			//　swap party index_ids
			if (battle_index1 == -1) {
				partyVOs.FirstOrDefault(vo => vo.index == partyIndex2)
					.RemoveUnitId(unitIndex2);

			} else {
				partyVOs.FirstOrDefault(vo => vo.index == partyIndex2)
					.AddUnitId(unitIndex2, battle_index1);

			}

			if (battle_index2 == -1) {
				partyVOs.FirstOrDefault(vo => vo.index == partyIndex1)
					.RemoveUnitId(unitIndex1);

			} else {
				partyVOs.FirstOrDefault(vo => vo.index == partyIndex1)
					.AddUnitId(unitIndex1, battle_index2);

			}

		}


		public void Reconnect()
		{
			// Only raid battles reconnect. With no network a message is shown and the cooldown is
			// not started, so the button stays usable.
			if( App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID )
			{
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					// 接続できない
					GetComponent<SmokeText>().Show("ネットワークに接続できません。\n接続状態を確認してください。", null, true);
					return;
				}

				// 連打防止用のインターバル
				this._reconnectElapseTime = RECONNECT_LIMIT;

				// ステート変更
				App.proxy.fayeProxy.SuspendState();

				// Each step runs in the previous step's callback, so the private channel opens
				// before the battle channel, and the full sync is requested only after the battle
				// channel is open.
				App.proxy.fayeProxy.ResumeState(() => {
					var promise = App.proxy.fayeProxy.OpenPrivateCh();
					promise.Done(i => {
						App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, () => {
							GetComponent<SmokeText>().Show("再接続しました。サーバと同期します。", null, false);
							App.proxy.fayeProxy.BattleSyncAllCmd();
						});
					});
				});
			}
		}

    }
}
