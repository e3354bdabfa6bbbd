/*
 * Drives an enemy's on-screen unit. Initialize must run first: it builds the skill-word label,
 * adds shake, movie clip and color-effect components to the shaked child, chooses the boss or
 * normal clip by size "l", and hides units at pos -1. Each frame mirrors enemyUnitVO's target flag
 * and HP ratio into the cursor and gauge. Server updates arrive through SyncUnit, which can revive
 * a dead unit. Death plays through DeadFadeOut, which fades the material to clear, hides the UI
 * and then calls back.
 */
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SwfMovieClip;
using Jalriren.Util;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace Jalriren.Battle.Unit
{
	public class EnemyBattleUnit : BattleUnitBase
	{
		public GameObject buffParentGO;
		public GameObject debuffParentGO;
		public GameObject targetCursorGO;

		public Image hpGauge;
		public Image gaugeBackground;
		public Image gaugeFrame;
		public Text unitName;
		public GameObject shaked;

		/// <summary>
		/// Indexed by enemyUnitVO.pos in SetInitPosition. Pos 1 is at x -2, pos 2 at x 2, and pos 0
		/// and 3 are both at the origin.
		/// </summary>
		private static readonly Vector3[] _unitPositions = new Vector3[]{
			Vector3.zero,
			new Vector3(-2.0f, 0.0f, 0.0f),
			new Vector3(2.0f, 0.0f, 0.0f),
			new Vector3(0.0f, 0.0f, 0.0f)
		};

		public EnemyUnitVO enemyUnitVO { get; private set; }

		public BattleBuffFrame _buffFrame{get;private set;}

		protected override void Awake(){
			base.Awake();

			// Initialize later replaces this label with a new one placed at height 1.5.
			if(_battleSkillWord != null){
				_battleSkillWord.transform.localPosition = new Vector3(0.0f, 2.0f, 0.0f);
			}
		}

		public void Initialize(BattleUnitManager a_battleUnitManager,EnemyUnitVO a_enemyUnitVO)
		{
			this._battleUnitManager = a_battleUnitManager;
			_popNumEmitter.Init(_battleUnitManager.battleNumAsset);
			_battleSkillWord = a_battleUnitManager.unitPrefabAsset.BuildBattleSkillWord(this.transform);
			_battleSkillWord.transform.localPosition = new Vector3(0.0f, 1.5f, 0.0f);
			_battleSkillWord.GetComponentInChildren<Canvas>().sortingOrder = 1;


			this.enemyUnitVO = a_enemyUnitVO;
			unitVOBase = a_enemyUnitVO;
			unitName.text = a_enemyUnitVO.name;

			// All three go on the same object, so shaking, animation and tinting act together.
			// DamageColorEffect falls back to the EnemyMovieClip on its own GameObject for its
			// material.
			shaked.AddComponent<ShakedUnit>();
			EnemyMovieClip enemyMovieClip = shaked.AddComponent<EnemyMovieClip>();
			_damageColorEffect = shaked.AddComponent<DamageColorEffect>();
	
			// Only the file name, without folder or extension, is passed to the clip.
			string convtBuildPath = enemyUnitVO.chip_path;
			string filename = Path.GetFileNameWithoutExtension(convtBuildPath);

			if (a_enemyUnitVO.size == "l"){
				enemyMovieClip.Initialize(filename,EnemyMovieClip.Type.Boss);
				_battleSkillWord.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
			}else{
				enemyMovieClip.Initialize(filename,EnemyMovieClip.Type.NotBoss);
			}

			_unitMovieClip = enemyMovieClip;

			_buffFrame = new BattleBuffFrame(a_battleUnitManager.buffIconAsset,buffParentGO,debuffParentGO);

			// The float casts keep the ratio from truncating to 0. For example, 750/1000 gives
			// 0.75.
			hpGauge.fillAmount = (float)enemyUnitVO.battle_real_hp / (float)enemyUnitVO.max_hp;

			// Units at pos -1 start hidden in dead-end mode. Reraise can activate them later.
			if(a_enemyUnitVO.pos == -1){
				this.gameObject.SetActive(false);
				SetMode(MODE.BATTLE_DEAD_END);
			}
		}

		protected override void Start(){
		}

		protected override void Update(){
			base.Update();

			UpdateTargetCursor();
			UpdateHPGauge();

			if(_buffFrame != null){
				_buffFrame.Update();
			}
		}

		private void UpdateTargetCursor(){
			// Updated only while alive. DeadFadeOut hides the cursor explicitly.
			if(enemyUnitVO != null && enemyUnitVO.alive){
				targetCursorGO.SetActive(enemyUnitVO.targeted);
			}
		}

		private void UpdateHPGauge(){
			if(enemyUnitVO != null){
				hpGauge.fillAmount = (float)enemyUnitVO.battle_real_hp / (float)enemyUnitVO.max_hp;
			}
		}

		public override void StartMask()
		{
			base.StartMask();

			// グレーアウト
			hpGauge.color = Color.gray;
			gaugeFrame.color = Color.gray;
			unitName.color = Color.gray;
			GameObject gameObject = this.shaked;
			EnemyMovieClip component = gameObject.GetComponent<EnemyMovieClip>();
			component.material.color = Color.gray;
		}

		public override void StopMask()
		{
			base.StopMask();

			// ステータスフレーム
			hpGauge.color = Color.white;
			gaugeFrame.color = Color.white;
			// The name returns to its own fixed color, not to white.
			unitName.color = new Color(249.0f / 255.0f, 150.0f / 255.0f, 1.0f, 1.0f);
			EnemyMovieClip component = this.shaked.GetComponent<EnemyMovieClip>();
			component.material.color = Color.white;
		}

		public override void StartShake()
		{
			this.shaked.GetComponent<ShakedUnit>().StartShake();
		}

		public override void Attack(Action onFinish)
		{
			if(_abilityName != string.Empty){
				_battleSkillWord.ShowAndFadeOut(_abilityName,0,false,0,null);
			}

			// The attack motion plays once. On completion, OnMotionFinish loops the stand motion,
			// and then the caller's callback runs.
			_unitMovieClip.GotoAndPlay(
				(EnemyMovieClip.MotionLabel.attack_f).ToString(),
				false,
				delegate(){
					OnMotionFinish();
					if(onFinish != null)
						onFinish();
				});
		}

		public override bool IsNearDeath()
		{
			// Uses real_hp, not battle_real_hp. For example, 290/1000 = 0.29 counts as near death,
			// but 300/1000 does not.
			float num = (float)this.enemyUnitVO.real_hp / (float)this.enemyUnitVO.max_hp;
			return num < 0.3f;
		}

		public override void Reraise(int real_hp)
		{
			// Undoes DeadFadeOut, which hid these UI pieces and faded the material "_Color" to
			// clear, so the color is set back to white.
			this.gameObject.SetActive(true);
			base.Reraise(real_hp);

			this.unitName.gameObject.SetActive(true);
			this.hpGauge.gameObject.SetActive(true);
			this.gaugeBackground.gameObject.SetActive(true);
			this.gaugeFrame.gameObject.SetActive(true);
			this.shaked.SetActive(true);

			GameObject gameObject = this.shaked;
			EnemyMovieClip component = gameObject.GetComponent<EnemyMovieClip>();

			if (component != null){
				component.material.SetColor("_Color",Color.white);
			}
			enemyUnitVO.real_hp = real_hp;
		}

		public void HideForMutate(){
			this.shaked.SetActive (false);
			this.SetMode (MODE.BATTLE_DEAD_END);
		}

		public override void OnMotionFinish()
		{
			base.OnMotionFinish();
			this._unitMovieClip.GotoAndPlay(
				(EnemyMovieClip.MotionLabel.astay_f).ToString(),
				true);
		}

		public override void SyncUnit(BattleInfo.Unit a_unit,bool a_fromSync)
		{
			// With a_fromSync, real_hp is overwritten directly. Otherwise a revive happens only
			// when battle HP goes from 0 to positive; for example, battle 0 with incoming 500
			// calls Reraise(500).
			int battle_real_hp = a_unit.real_hp;
			if(a_fromSync){
				enemyUnitVO.real_hp = battle_real_hp;
			}else{
				if(enemyUnitVO.battle_real_hp == 0 && battle_real_hp > 0){
					Utils.Log("リレイズ処理 enemyUnitVO.battle_real_hp = " + enemyUnitVO.battle_real_hp + " a_unit.real_hp = " + battle_real_hp);
					//リレイズ処理
					Reraise(battle_real_hp);
				}
			}
			enemyUnitVO.battle_real_hp = battle_real_hp;
			// real_hp is never left below battle_real_hp.
			if(enemyUnitVO.real_hp < enemyUnitVO.battle_real_hp){
				enemyUnitVO.real_hp = enemyUnitVO.battle_real_hp;
			}
			enemyUnitVO.max_hp = a_unit.max_hp;
			enemyUnitVO.real_mp = a_unit.real_mp;
			enemyUnitVO.max_mp = a_unit.max_mp;
			// A value of 0 is treated as no change, so the previous hate target and position are
			// kept.
			if(a_unit.hate_unit_id != 0){
				enemyUnitVO.hate_unit_id = a_unit.hate_unit_id;
			}
			if(a_unit.pos != 0){
				enemyUnitVO.pos = a_unit.pos;
			}

			base.SyncUnit(a_unit,a_fromSync);
		}

		public override void BuffNotify(Battle.BattleInfo.Buff a_info)
		{
			base.BuffNotify(a_info);

			//挑発
			if(HasBuff(BATTLE_ASBILITY_KIND.TAUNT)){
				//陣形解除
				DeleteStanceEffect();
			}

			if(_buffFrame != null){
				_buffFrame.BuffNotify(a_info);
			}
		}

		public override void BuffCheck()
		{
		}

		public void SetInitPosition()
		{
			this.transform.localPosition = _unitPositions[ this.enemyUnitVO.pos];
			_unitMovieClip.GotoAndPlay((EnemyMovieClip.MotionLabel.astay_f).ToString(),true);
		}

		public override void SetEffect(string a_name)
		{
			GameObject gameObject = this.AddEffect( a_name, 0);
			if (gameObject == null)
			{
				return;
			}
			// Effects on large enemies are raised 1 unit and scaled 1.5.
			if(enemyUnitVO.size == "l"){
				gameObject.transform.localPosition = new Vector3(0.0f,1.0f,0.0f);
				gameObject.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
			}
			
			EffectMovieClip mc = gameObject.GetComponent<EffectMovieClip>();
			// The effect object is destroyed after one play.
			mc.GotoAndPlay(EffectMovieClip.MotionLabel, false, delegate()
			{	
				mc.Clear();
				UnityEngine.Object.Destroy (gameObject);
			});
		}

		protected override void DeadFadeOut (Action callback)
		{
			Debug.logger.LogWarning("Warning","[EnemyBattleUnit.DeadFadeOut]" + unitVOBase.name);
			DeleteStanceEffect();
			if(enemyUnitVO.size == "l"){
				SoundManager.Instance.PlaySE("bossdead");
			}else{
				SoundManager.Instance.PlaySE("enemydead");
			}
			//buff
			_buffFrame.Clear();

			//ダメージエフェクト解除
			_damageColorEffect.StopNearDeath();
			_damageColorEffect.enabled = false;
			//ターゲットマーカー解除
			enemyUnitVO.targeted = false;
			targetCursorGO.SetActive(false);

			//敵オブジェクトをフェードアウト
			GoTweenConfig configDrift = new GoTweenConfig();
			// Fades the material "_Color" to transparent over 2 s. Only then are the name, gauge
			// pieces and shaked hidden and the callback run.
			configDrift.materialColor(Color.clear,"_Color",false);
			configDrift.onComplete((tween)=>{
				tween.autoRemoveOnComplete = true;
				this.unitName.gameObject.SetActive(false);
				this.hpGauge.gameObject.SetActive(false);
				this.gaugeBackground.gameObject.SetActive(false);
				this.gaugeFrame.gameObject.SetActive(false);
				this.shaked.SetActive(false);
				if(callback != null)
					callback();
			});
			
			var emc = shaked.GetComponent<EnemyMovieClip>();
			Go.to(emc.material,2.0f,configDrift);
		}

		protected override void SyncRealHpWithBattleRealHp(){
			enemyUnitVO.real_hp = enemyUnitVO.battle_real_hp;
		}
	}
}
