/*
 * Drives one party member's on-screen battle figure. Initialize chooses a heroine or shikihime
 * movie clip by player_unit_flg and takes its chip asset from the BattleAssets cache or loads it
 * asynchronously. OnInit then builds the info object and buff frame, and hides the unit when the
 * current battle's active list lacks its id. Each frame, Update refreshes the buffs, target
 * cursor, hate icon, ATB and HP/MP gauges, and turns the clip toward the screen centre or the
 * current enemy target. SyncUnit copies incoming unit values into the VO, and the motion methods
 * play job-dependent animations and tween around _basePosition, which SetInitPosition must set
 * first.
 */
using Jalriren.VO;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.SwfMovieClip;
using System.Linq;

using Jalriren.Battle.BattleInfo;
using Jalriren.Battle.UI;

namespace Jalriren.Battle.Unit
{
	public class PlayerBattleUnit : BattleUnitBase {

		public GameObject shaked;

		protected VO.UnitVO _unitVO;
		public VO.UnitVO unitVO {
			get {
				return _unitVO;
			}
		}

		/// <summary>
		/// Set by SetInitPosition; WalkForward offsets from it and AttackBack tweens back to it, so
		/// both assume SetInitPosition has run.
		/// </summary>
		private Vector3 _basePosition;
		/// <summary>
		/// Stays -1 until SetInitPosition runs; passed to AddEffect, and a value of 1 lifts this
		/// unit's sorting orders.
		/// </summary>
		protected int _party_index = -1;

		private const float dist = 1f;
		private const float distSolo = 1.25f;
		private const float adjustZ = 0.2f;

		/// <summary>
		/// Eighteen slots indexed by a_no in SetInitPosition, in two blocks of nine, each block as
		/// left three, centre three and right three. For example, a_no 4 gives (0, 0, -5.6), and
		/// a_no 13 gives (0, 0, -5.75). An index of 18 or more throws IndexOutOfRangeException.
		/// </summary>
		public static readonly Vector3[] _unitPositions = {
			new Vector3(-dist*3, 0, -1.15f),
			new Vector3(-dist*2, 0, -1.35f),
			new Vector3(-dist*1, 0, -1.4f),

			new Vector3(-dist*1, 0, -5.5f),
			new Vector3(0, 		 0, -5.6f),
			new Vector3(dist, 	 0, -5.5f),

			new Vector3(dist, 	0, -1.4f),
			new Vector3(dist*2, 0, -1.35f),
			new Vector3(dist*3, 0, -1.15f),

			new Vector3(-3.5f, 0, -2.15f),
			new Vector3(-2.5f, 0, -2.35f),
			new Vector3(-1.5f, 0, -2.5f),
			
			new Vector3(-dist*1, 0, -5.5f),
			new Vector3(0, 		 0, -5.75f),
			new Vector3(dist, 	 0, -5.5f),
			
			new Vector3(1.5f, 0, -2.5f),
			new Vector3(2.5f, 0, -2.35f),
			new Vector3(3.5f, 0, -2.15f),
		};
		
		/// <summary>
		/// Solo layout: entries 9–17 repeat entries 0–8, so both blocks of a_no land on the same
		/// spots. For example, a_no 0 gives x = -1.25*4 = -5.
		/// </summary>
		public static readonly Vector3[] _unitPositionsSolo = {
			new Vector3(-distSolo*4, 0, -4.05f),
			new Vector3(-distSolo*3, 0, -4.05f),
			new Vector3(-distSolo*2, 0, -4.05f),
			
			new Vector3(-distSolo*1, 0, -4.3f),
			new Vector3(0, 		 0, -4.55f),
			new Vector3(distSolo, 	 0, -4.3f),
			
			new Vector3(distSolo*2, 0, -4.05f),
			new Vector3(distSolo*3, 0, -4.05f),
			new Vector3(distSolo*4, 0, -4.05f),
			
			new Vector3(-distSolo*4, 0, -4.05f),
			new Vector3(-distSolo*3, 0, -4.05f),
			new Vector3(-distSolo*2, 0, -4.05f),
			
			new Vector3(-distSolo*1, 0, -4.3f),
			new Vector3(0, 		 0, -4.55f),
			new Vector3(distSolo, 	 0, -4.3f),
			
			new Vector3(distSolo*2, 0, -4.05f),
			new Vector3(distSolo*3, 0, -4.05f),
			new Vector3(distSolo*4, 0, -4.05f),
		};

		/// <summary>
		/// Looping idle/advance motion that every action, revival and entrance returns to.
		/// </summary>
		private const string walkMotion = "walk_b"; 
		private const string downMotion = "down_b";

		protected override void Awake() {
			base.Awake();
			// Cached here so the gauge and icon code in Start, Update and UpdateHateIcon can use
			// them without repeated lookups.
			_mpGauge = transform.FindDeep("MpGauge", true).GetComponent<Image>();
			_highHateIcon = transform.FindDeep("HighHateIcon", true).GetComponent<Image>();
		}

		/// <summary>
		/// When the chip asset is not cached, loading is asynchronous and OnInit runs later. Until
		/// then, info and _buffFrame stay null, which is why Start, Update and BuffNotify check
		/// them.
		/// </summary>
		public virtual void Initialize (BattleUnitManager a_battleUnitManager, GameObject a_parentGO, VO.UnitVO a_unitVO) {
			_battleUnitManager = a_battleUnitManager;

			_battleSkillWord = a_battleUnitManager.unitPrefabAsset.BuildBattleSkillWord(transform);
			_popNumEmitter.Init(_battleUnitManager.battleNumAsset);
			_damageColorEffect = gameObject.AddComponent<DamageColorEffect>();

			gameObject.AddComponent<CameraBillboard>();

			_parentGO = a_parentGO;
			_unitVO = a_unitVO;
			// Also stored in the base-class field, which DeadFadeOut reads for its log line.
			this.unitVOBase = a_unitVO;
			var asset = BattleAssets.Instance.GetAsset<GameObject>(a_unitVO.chip_path);
			
			// The two branches differ only in the movie clip component added.
			if(a_unitVO.player_unit_flg == true){
				_unitMovieClip = gameObject.AddComponent<HeroineMovieClip>();
				if(asset == null) {
					InitMovieClip(_unitMovieClip, a_unitVO);
				} else {
					_unitMovieClip.Initialize(asset.GetComponent<MovieClipAsset>());

					OnInit(_unitMovieClip);
				}
			} else {
				_unitMovieClip = gameObject.AddComponent<ShikihimeMovieClip>();
				if(asset == null) {
					InitMovieClip(_unitMovieClip, a_unitVO);
				} else {
					_unitMovieClip.Initialize(asset.GetComponent<MovieClipAsset>());

					OnInit(_unitMovieClip);
				}

			}
		}

		/// <summary>
		/// Stores the loaded asset in BattleAssets under chip_path, so later units sharing that
		/// path find it synchronously in Initialize. It then reads the asset back from the cache
		/// before initialising the clip.
		/// </summary>
		private void InitMovieClip(UnitMovieClip mc, VO.UnitVO a_unitVO) {
			AssetBundleManager.Instance.LoadAssetsAsync(new string[]{
				a_unitVO.chip_path
			},  assets => {
				BattleAssets.Instance.SetAsset(a_unitVO.chip_path, assets[0]);

				var asset = BattleAssets.Instance.GetAsset<GameObject>(a_unitVO.chip_path);
				mc.Initialize(asset.GetComponent<MovieClipAsset>());
				
                OnInit(mc);
			}, true);
		}

		private BattleBuffFrame _buffFrame;
		public BattleBuffFrame buffFrame {
			get {
				return _buffFrame;
			}
		}

		public BattleATB battleATB {
			get;
			protected set;
		}
				
		public PlayerBattleUnitInfo info {
			get;
			protected set;
		}

        /// <summary>
        /// Attaches the buff frame to info.OnBuffNotify, which is how BuffNotify calls reach the
        /// buff and debuff icons under the parent BattleUnit.
        /// </summary>
        public void OnInit(UnitMovieClip unitMovieClip) {
			
			this.info = new PlayerBattleUnitInfo(this);
			var battleUnit = _parentGO.GetComponent<BattleUnit>();
			if(battleUnit == null) {
				Debug.logger.LogError("Error", "[PlayerBattleUnit.OnInit] not found BattleUnit component");
			}
			_buffFrame = new BattleBuffFrame(_battleUnitManager.buffIconAsset, battleUnit.buffParentGO, battleUnit.debuffParentGO);
			info.OnBuffNotify += _buffFrame.BuffNotify;
			
			
			unitMovieClip.GotoAndPlay(walkMotion, true);
			// Initial facing only; Update recomputes reverse every frame.
			unitMovieClip.reverse = true; //reverse
			
            _targetCursorGO = battleUnit.targetCursorGO;
			_parentGO.GetComponent<BattleUnit>().unitName.text = _unitVO.name;
		
			//CurrentBattleにこのユニットがなければ表示しない
			bool active = App.core.currentBattleVO.p_active_unitVOs.Any(unitVO => unitVO.id == this.info.id);
			// The unit starts hidden when its id is missing from p_active_unitVOs; InSet is what
			// activates it again.
			this.gameObject.SetActive(active);

        }

		/// <summary>
		/// Calls the base first, then tears down the clip, buff frame and info. Disposing info also
		/// drops its back-reference to this unit.
		/// </summary>
		public override void Destructor() {
			base.Destructor();
            _unitMovieClip.Stop();
			_unitMovieClip.Dispose();
			_unitMovieClip = null;
			_unitVO = null;

			_mpGauge = null;

			
			_buffFrame.Dispose();
			_buffFrame = null;


			if(info != null) {
				info.Dispose();
			}
			info = null;
        }

		/// <summary>
		/// Fills the gauges once if OnInit already ran. With async loading, info is still null
		/// here, and Update fills the gauges later. For example, 450 of 600 HP gives fillAmount
		/// 0.75.
		/// </summary>
		protected override void Start () {
			if(info == null) {
				return;
			}
			_hpGauge.fillAmount = (float)info.battle_real_hp / (float)info.max_hp;
			_mpGauge.fillAmount = (float)info.real_mp / (float)info.max_mp;
		}

		/// <summary>
		/// Runs even before OnInit completes, so each step checks its own dependencies for null.
		/// </summary>
		protected override void Update () {
            //自身もバフを持つので、Update()でチェックする
            //Updateで監視しているのは同フレーム中にBuff情報が複数回来るためである

            base.Update();
			if (_buffFrame != null) {
				_buffFrame.Update();
			}
		
			//カーソル同期
			if (_targetCursorGO != null && _unitVO != null && _targetCursorGO.activeSelf != _unitVO.targeted) {
				if (_targetCursorGO != null) { 
					_targetCursorGO.SetActive(_unitVO.targeted);
				}
			}

			UpdateHateIcon();
			//ATBの更新
			
			if (battleATB != null)
                battleATB.UpdateATB();
	
	        // Recomputed every frame so HP/MP changes from SyncUnit show without an explicit
	        // refresh.
	        if (info != null && _hpGauge != null && _mpGauge != null) {
    	        _hpGauge.fillAmount = (float)info.battle_real_hp / (float)info.max_hp;
                _mpGauge.fillAmount = (float)info.real_mp / (float)info.max_mp;
			}

			if(_unitMovieClip == null) {
				return;
			}
			//画面位置を確認しキャラクターの向きを設定
			var pos = Camera.main.WorldToViewportPoint(transform.position);
			// With no target or a player target, the unit faces by screen half, and a viewport x
			// below 0.5 sets reverse. With an enemy target, it compares positions: at pos.x 0.3
			// and tpos.x 0.6, the difference -0.3 < 0 sets reverse true.
			BattleUnitBase target = _battleUnitManager.GetComponent<TargetManager>().currentTarget;
			if(target == null){
				if(pos.x < 0.5f){
					_unitMovieClip.reverse = true; 
				}else{
					_unitMovieClip.reverse = false;
				}
			}else if(target is PlayerBattleUnit){
				if(pos.x < 0.5f){
					_unitMovieClip.reverse = true;
				}else{
					_unitMovieClip.reverse = false;
				}
			}else if(target is EnemyBattleUnit){
				var tpos = Camera.main.WorldToViewportPoint(target.transform.position);
				if(pos.x - tpos.x < 0f){
					_unitMovieClip.reverse = true;
				}else{
					_unitMovieClip.reverse = false;
				}
			}
		}

		/// <summary>
		/// Rewrites unitVO.hate every frame from the manager's high-hate id list. An icon state set
		/// by ShowHateIcon or HideHateIcon therefore lasts only until the next Update unless it
		/// matches that list.
		/// </summary>
		void UpdateHateIcon() {
			if (_battleUnitManager == null) { return; }
			if (unitVO == null) { return; }
			if (_highHateIcon == null) { return; }
			List<int> highHateIds = _battleUnitManager.GetHighHateUnitIds();
			if (highHateIds == null) { return; }
			unitVO.hate = highHateIds.Any(id => unitVO.id == id); 
			if (_highHateIcon.gameObject.activeSelf != unitVO.hate) {
				_highHateIcon.gameObject.SetActive(unitVO.hate);
			}
		}

		public void ShowHateIcon() {
			_highHateIcon.gameObject.SetActive(true);
		}
		
		public void HideHateIcon() {
			_highHateIcon.gameObject.SetActive(false);
		}

		/// <summary>
		/// Plays the effect once; in the completion callback the clip is cleared before its
		/// GameObject is destroyed.
		/// </summary>
		public override void SetEffect(string a_name) {
			GameObject go = AddEffect(a_name, this._party_index);
			if (go == null) { return; }
			EffectMovieClip mc = go.GetComponent<EffectMovieClip>();

			
			mc.GotoAndPlay(EffectMovieClip.MotionLabel, false, () => {
				mc.Clear();
				GameObject.Destroy(go);
			});
		}
		
		/// <summary>
		/// 同期
		/// </summary>
		/// <param name="a_unit">A_unit.</param>
		/// <param name="a_fromSync">真なら殻の同期メッセージより</param>
		public override void SyncUnit(BattleInfo.Unit a_unit, bool a_fromSync) {
			// The revival check has to run before battle_real_hp is overwritten, because it
			// compares the old value of zero with the new one. For example, old 0 and new 120 call
			// Reraise(120), which also sets real_hp to 120.
			int newUnitVOBattleRealHp = a_unit.real_hp;
			if(_unitVO.battle_real_hp == 0 && newUnitVOBattleRealHp > 0)
			{
				//リレイズ処理が入っている
				Utils.Log ("リレイズ処理 unitVO.battle_real_hp = " + _unitVO.battle_real_hp + " a_unit.real_hp = " + newUnitVOBattleRealHp, Utils.LogLevel.INFO);
				Reraise(newUnitVOBattleRealHp);
			}
			_unitVO.battle_real_hp = newUnitVOBattleRealHp;
			// real_hp is only raised to match battle_real_hp here, never lowered.
			if(_unitVO.real_hp < _unitVO.battle_real_hp) {
				//武器を着け替えしたときなどにmax_hpが変わるときの処理
				_unitVO.real_hp = _unitVO.battle_real_hp;
			}
			
			unitVO.max_hp = a_unit.max_hp;
			unitVO.real_mp = a_unit.real_mp;
			unitVO.max_mp = a_unit.max_mp;
			_unitVO.sp = a_unit.sp;
			_unitVO.until_next_turn = a_unit.until_next_turn;
			_unitVO.atb_total_msec = a_unit.atb_total_msec;
			//ATBゲージの再比較
			if (battleATB != null) {
				// Runs after atb_total_msec and until_next_turn are copied, so the timer compares
				// against the new values.
				battleATB.UpdateATBTimer();
			}
			//アビリティinfo
			if(a_unit.ability_info != null) {
				AbilityInfo(a_unit.ability_info);		
			}
			// The base call comes last, so it sees the already updated VO fields.
			base.SyncUnit(a_unit, a_fromSync);
		}

		/// <summary>
		/// Abilities whose code the VO does not know are skipped. A nonzero remaining time gets 100
		/// ms added and is capped at the full recast. For example, with recast_sec 3, left 2950
		/// becomes 3050 and is capped to 3000, and left 1000 becomes 1100.
		/// </summary>
		public virtual void AbilityInfo (List<Ability> a_ability_infos) {
			foreach(Ability a in a_ability_infos) {
				int code = a.code;
				ActiveAbilityVO av = _unitVO.GetActiveAbilityVO(code);
				if(av != null) {
					int left_msec = a.left_msec;
					if(left_msec == 0) {
						av.left_msec = 0;
					}else{
						av.left_msec = left_msec + 100;
						if(av.left_msec >= av.recast_sec * 1000) {
							av.left_msec = av.recast_sec * 1000;
						}
					}
				}
			}
		}

		public override void Action(ActionInfo a_info, bool a_after_battle_recover) {
			base.Action(a_info, a_after_battle_recover);
			// Cleared after the base action has been processed.
			_unitVO.action_inquiry = false;
		}
							
		#region アクションモーション
		
		public override bool IsStartToWalk() {
			return true;
		}
		
		/// <summary>
		/// Steps 0.15 sideways in the direction set by reverse and 0.15 forward in z over 0.1 s,
		/// then calls onFinish.
		/// </summary>
		public override void WalkForward (Action onFinish) {
			float offsetX = (_unitMovieClip.reverse) ? 0.15f : -0.15f;
			Go.to (_unitMovieClip.transform.parent, 
			           0.1f, 
			           new GoTweenConfig()
			           .position(new Vector3(_basePosition.x + offsetX, _basePosition.y, _basePosition.z + 0.15f))
			           .onComplete((_) => {
				onFinish ();
			}));
		}
			
		/// <summary>
		/// Unlike Magic and Ability, does not return to the walk loop itself; AttackBack restarts
		/// it.
		/// </summary>
		public override void Attack(Action onFinish) {
			
			_unitMovieClip.GotoAndPlay(GetAttackB_MotionName(), false, onFinish);
		}
			
		/// <summary>
		/// Switches back to the walk loop before calling onFinish.
		/// </summary>
		public override void Magic(Action onFinish) {
			_unitMovieClip.GotoAndPlay(GetMagicB_MotionName(), false, () => {
				_unitMovieClip.GotoAndPlay(walkMotion, true, null);
				onFinish();
			});
			
		}
		
		/// <summary>
		/// Uses the same motion name as Attack.
		/// </summary>
		public override void Ability(Action onFinish) {
			_unitMovieClip.GotoAndPlay(GetAttackB_MotionName(), false, () => {
				_unitMovieClip.GotoAndPlay(walkMotion, true, null);
				onFinish();
			});
		}
			
		/// <summary>
		/// The walk loop starts at once while the 0.1 s tween back to _basePosition is still
		/// running.
		/// </summary>
		public override void AttackBack(Action onFinish) {
			Go.to (_unitMovieClip.transform.parent, 
			       0.1f, 
			       new GoTweenConfig()
			       .position(_basePosition)
			       .onComplete((_) => {
				onFinish ();
			}));
			
			_unitMovieClip.GotoAndPlay(walkMotion, true, null);
			
		}
		
		/// <summary>
		/// Plays the win motion twice in a row, then calls onFinish.
		/// </summary>
		public override void WinMotion(Action onFinish) {
			_unitMovieClip.GotoAndPlay(GetMotionName("win_f"), false, () => {
				_unitMovieClip.GotoAndPlay(GetMotionName("win_f"), false, onFinish);
			});
		}

		/// <summary>
		/// For player units, appends the numeric job_kind; for example, job_kind 2 turns "win_f"
		/// into "win_f_2". Other units get the prefix unchanged.
		/// </summary>
		private string GetMotionName(string a_preStr) {
			if(_unitVO.player_unit_flg) {
				return a_preStr + "_" + _unitVO.job_kind;
			}
			return a_preStr;
		}
		/// <summary>
		/// For FIGHTER, SEISCER, WIZ and PRIEST the name becomes "attack_b_&lt;job_kind&gt;", and
		/// for INVOKER and ALCHEMIST it becomes "magic_b_&lt;job_kind&gt;". Any other job, and any
		/// non-player unit, keeps plain "attack_b".
		/// </summary>
		private string GetAttackB_MotionName() {
			string motion_name = "attack_b";
			if(_unitVO.player_unit_flg) {
				switch((UserVO.CONSTANT.JOB_KIND)_unitVO.job_kind) {
				case UserVO.CONSTANT.JOB_KIND.FIGHTER:
				case UserVO.CONSTANT.JOB_KIND.SEISCER:
				case UserVO.CONSTANT.JOB_KIND.WIZ:
				case UserVO.CONSTANT.JOB_KIND.PRIEST:
				
					motion_name = "attack_b_"+_unitVO.job_kind;	
					break;
				case UserVO.CONSTANT.JOB_KIND.INVOKER:
				case UserVO.CONSTANT.JOB_KIND.ALCHEMIST:
				
					motion_name = "magic_b_"+_unitVO.job_kind;	
					break;
				}
			}
			return motion_name;
		}
		
		/// <summary>
		/// Same mapping as GetAttackB_MotionName, so player units with the listed jobs play the
		/// same motion for Magic as for Attack. Only the fallback differs ("magic_b").
		/// </summary>
		private string GetMagicB_MotionName() {
			string motion_name = "magic_b";
			if(_unitVO.player_unit_flg) {
				switch((UserVO.CONSTANT.JOB_KIND)_unitVO.job_kind) {
				case UserVO.CONSTANT.JOB_KIND.FIGHTER:
				case UserVO.CONSTANT.JOB_KIND.SEISCER:
				case UserVO.CONSTANT.JOB_KIND.WIZ:
				case UserVO.CONSTANT.JOB_KIND.PRIEST:
					
					motion_name = "attack_b_"+_unitVO.job_kind;	
					break;
				case UserVO.CONSTANT.JOB_KIND.INVOKER:
				case UserVO.CONSTANT.JOB_KIND.ALCHEMIST:
					
					motion_name = "magic_b_"+_unitVO.job_kind;	
					break;
				}
			}
			return motion_name;
		}
		
		#endregion


		/// <summary>
		/// Forwards to info.OnBuffNotify, which OnInit wired to the buff frame. Before OnInit, info
		/// is null and only the base handles the buff.
		/// </summary>
		public override void BuffNotify (Buff a_info) {
			base.BuffNotify(a_info);
			if(info != null && info.OnBuffNotify != null) {
				info.OnBuffNotify(a_info);
			}
		}
		
		/// <summary>
		/// The battle type picks the table and a_no indexes it. Party index 1 gets sorting orders
		/// 7/10/11 instead of 1/4/5, so its canvas and cursors draw above the other party.
		/// </summary>
		public void SetInitPosition(int a_no, int a_party_index) {
			
			Vector3 p = App.core.currentBattleVO.battleType == BattleVO.BattleType.SOLO ? _unitPositionsSolo[a_no] : _unitPositions[a_no];
			_basePosition = new Vector3(p.x, p.y, p.z);
			transform.parent.position = new Vector3(p.x, p.y, p.z);
			_party_index = a_party_index;
			BattleUnit battleUnit = _parentGO.GetComponent<BattleUnit>();
			var canvas = battleUnit.unitCanvas;
			
			if(a_party_index == 1) {
				const int DEPTH_OFFSET = 6;
				canvas.sortingOrder = 1 + DEPTH_OFFSET;
				battleUnit.targetCursorSR.sortingOrder = 4 + DEPTH_OFFSET;
				battleUnit.childCursorSR.sortingOrder = 5 + DEPTH_OFFSET;
			} else {
				canvas.sortingOrder = 1;
				battleUnit.targetCursorSR.sortingOrder = 4;
				battleUnit.childCursorSR.sortingOrder = 5;
			}
		}
		
		/// <summary>
		/// Uses real_hp, not battle_real_hp. For example, 170/600 ≈ 0.283 is below 0.3, so this
		/// returns true.
		/// </summary>
		public override bool IsNearDeath () {
			float percent = ((float)_unitVO.real_hp / (float)_unitVO.max_hp);
			return percent < 0.3f;
		}
		/// <summary>
		/// Resets the material to opaque white, then fades it linearly to half alpha over 2 s. On
		/// completion it plays the down motion and invokes the callback.
		/// </summary>
		protected override void DeadFadeOut (Action callback) {
			Debug.logger.LogWarning("Warning", "[PlayerBattleUnit.DeadFadeOut]" + unitVOBase.name);
			_buffFrame.Clear();
			OwnPartyEffect ope = _parentGO.GetComponent<OwnPartyEffect>();
			if(ope != null) {
				ope.Hide();
			}
			
			_damageColorEffect.StopNearDeath();
			_damageColorEffect.enabled = false;
			_targetCursorGO.SetActive(false);
			
			var con = new GoTweenConfig();
			con.setEaseType(GoEaseType.Linear);
   			con.materialColor(new Color(1, 1, 1, 0.5f), "_Color");
			con.onComplete (tween => {
			
				_unitMovieClip.GotoAndPlay(downMotion, false, () => {
				});
				if(callback != null) {
					callback();
				}
			});
			var MR	= GetComponent<MeshRenderer>();
			MR.material.color	= Color.white;
            Go.to(MR.material, 2.0f, con);
		}
		
		/// <summary>
		/// Reverses DeadFadeOut's visual state: opaque colour, walk loop and the party effect shown
		/// again. It also sets real_hp to the revived HP.
		/// </summary>
		public override void Reraise(int real_hp) {
			base.Reraise(real_hp);
			//voとキャラの同期
			MeshRenderer MR	= GetComponent<MeshRenderer>();
			MR.material.color	= Color.white;
			_unitMovieClip.GotoAndPlay(walkMotion, true, null);
			OwnPartyEffect ope = _parentGO.GetComponent<OwnPartyEffect>();
			if(ope != null) {
				ope.Show();
			}
			_unitVO.real_hp = real_hp;
		}
		
		/// <summary>
		/// Living units enter via start_f and then the walk loop. Dead units show the down pose at
		/// half alpha, the same end state DeadFadeOut leaves.
		/// </summary>
		public void InSet() {
			Debug.Log("[PlayerBattleUnit.InSet] playerName:"+_unitVO.player_name + " name:" + _unitVO.name);
			gameObject.SetActive (true);
			if(unitVO.alive == true) {
				SetInBattle();
	
				_unitMovieClip.GotoAndPlay("start_f", false, () => {
					_unitMovieClip.GotoAndPlay(walkMotion, true, null);
				});
			} else {
				_unitMovieClip.GotoAndPlay(downMotion, false, null);
				_unitMovieClip.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0.5f);
			}
		}
		/// <summary>
		/// Over 0.4 s, with BackIn easing, squeezes x to 0, stretches y to 2 and fades to
		/// transparent grey. On completion it restores scale and colour before deactivating, so a
		/// later InSet shows the figure normally.
		/// </summary>
		public void OutSet() {
			Debug.Log ("[PlayerBattleUnit.OutSet] playerName:" + _unitVO.player_name + " name:" + _unitVO.name);	
			var tweenconf = new GoTweenConfig();
			tweenconf.setEaseType(GoEaseType.BackIn)
					 .scale(new Vector3(0, 2, 1))
					 .materialColor(new Color(0.5f, 0.5f, 0.5f, 0))
					 .onComplete((_) => {
						_unitMovieClip.transform.localScale = new Vector3(1,1,1);
						_unitMovieClip.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
						_targetCursorGO.SetActive(false);
						gameObject.SetActive(false);
				});
			Go.to(_unitMovieClip.transform, 0.4f, tweenconf);
		}

		/// <summary>
		/// ノックバックSet
		/// 移動時はGridPanelのIndexが変われば、その位置に立つ設計のため、画面外にとばす演出は違和感があったため今回はそのまま消す。
		/// </summary>
		public void KnockbackSet(){
			Debug.Log ("PlayerBattleUnit.KnockBackSet playerName:" + _unitVO.player_name + "name:" + _unitVO.name);	
			gameObject.SetActive (false);
		}
		
		/// <summary>
		/// Makes real_hp equal to battle_real_hp.
		/// </summary>
		protected override void SyncRealHpWithBattleRealHp () {
			_unitVO.real_hp = _unitVO.battle_real_hp;
		}
	}
}
