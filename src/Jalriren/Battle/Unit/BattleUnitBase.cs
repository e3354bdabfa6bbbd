/*
 * Battle unit behaviour that turns server battle data into on-screen actions, status flags and
 * effects for one unit. Action stores the mode and the target list from an ActionInfo.
 * onEnterFrame is called from outside once per frame: it syncs real HP first, then moves mode one
 * step. Along the way it asks _battleUnitManager to apply the targets and calls virtual motion
 * hooks, whose callbacks set the next mode. SyncUnit and BuffNotify keep buffList and the status
 * flags on unitVOBase up to date. Effects are Quad children carrying an EffectMovieClip, and
 * damage or recovery numbers go through PopNumEmitter only once ReadyCheck passes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Battle.BattleInfo;
using Jalriren.SwfMovieClip;
using Jalriren.Util;
using UnityEngine.UI;

namespace Jalriren.Battle.Unit
{
    /// <summary>
    /// Awake and Destructor fetch PopNumEmitter with GetComponent, so requiring it makes Unity add
    /// it whenever this behaviour is added.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(PopNumEmitter))]
    public abstract class BattleUnitBase : MonoBehaviour
    {
        /// <summary>
        /// Sort orders rise by one from the canvas to the second target cursor, and SORT_ORDER_MAX
        /// is one above the highest of them.
        /// </summary>
        public const int SORT_ORDER_BATTLE_UNIT_CANVAS = 1;
        public const int SORT_ORDER_CHARA_MOVIE_CLIP = 2;
        public const int SORT_ORDER_EFFECT_MOVIE_CLIP = 3;
        public const int SORT_ORDER_TARGET_CURSOR_1 = 4;
        public const int SORT_ORDER_TARGET_CURSOR_2 = 5;
        public const int SORT_ORDER_MAX = 6;

        /// <summary>
        /// Subclasses set this. Action, SyncUnit, the flag setters and the LOOP step read it
        /// without a null check, so it must be assigned before any of them runs.
        /// </summary>
        public UnitVOBase unitVOBase { get; protected set; }
        /// <summary>
        /// Stays null until a subclass assigns it. While it is null, ReadyCheck fails and no
        /// numbers pop, and the BATTLE_DEAD step calls Stop on it directly.
        /// </summary>
        protected UnitMovieClip _unitMovieClip = null;
        /// <summary>
        /// States stepped by onEnterFrame. Each *_WAIT and *_LOOP state does nothing by itself and
        /// lasts until a motion callback, or a call such as Won or OnMotionFinish, sets the next
        /// state.
        /// </summary>
        protected enum MODE
        {
            NONE,
            LOOP,
            BATTLE_IN,
            BATTLE_IN_WAIT,
            BATTLE_START,
            BATTLE_START_WAIT,
            ATTACK_WALK,
            ATTACK,
            ATTACK_LOOP,
            WALK_FORWARD,
            ATTACK_BACK,

            ITEM,
            ITEM_LOOP,

            ABILITY_WALK,
            ABILITY,
            ABILITY_LOOP,
            ABILITY_BACK,

            MAGIC,
            MAGIC_LOOP,

            BATTLE_DEAD,
            BATTLE_DEAD_WAIT,
            BATTLE_DEAD_END,

            BATTLE_WIN,
            BATTLE_WIN_WAIT,

            BATTLE_OUT,
            BATTLE_OUT_WAIT,

            BATTLE_KNOCKBACK,
            BATTLE_KNOCKBACK_WAIT,

            FINISH
        }
        /// <summary>
        /// Starts as NONE, the first enum value, so the first onEnterFrame begins the entry
        /// sequence.
        /// </summary>
        MODE mode;
        protected void SetMode(MODE a_mode)
        {
            mode = a_mode;
        }
        /// <summary>
        /// Copied from the stance flag of the latest action, and later passed on to ShowAndFadeOut
        /// by StancePrepare.
        /// </summary>
        bool _stance;
        protected BattleUnitManager _battleUnitManager = null;
        /// <summary>
        /// Name of the latest action. The MAGIC and ABILITY steps show it through _battleSkillWord
        /// unless it equals string.Empty.
        /// </summary>
        protected string _abilityName;

        protected GameObject _parentGO = null;
        protected BattleSkillWord _battleSkillWord = null;
        protected PopNumEmitter _popNumEmitter = null;
        protected DamageColorEffect _damageColorEffect = null;
        protected Image _hpGauge = null;
        protected Image _mpGauge = null;

        protected GameObject _targetCursorGO = null;
        protected Image _highHateIcon = null;
        /// <summary>
        /// Passed to every AttackTargets call along with the target list.
        /// </summary>
        protected bool _self = false;

        /// <summary>
        /// Filled by Action and handed to AttackTargets by the ATTACK, MAGIC and ABILITY steps. The
        /// next Action or SetInBattle empties it.
        /// </summary>
        private List<BattleTargetVO> _battleTargets = new List<BattleTargetVO>();
        /// <summary>
        /// The one looping stance effect this unit has. AddStanceEffect replaces it and
        /// DeleteStanceEffect removes it and sets it back to null.
        /// </summary>
        private EffectMovieClip _stanceEffect = null;

        /// <summary>
        /// ability_kind values of the buffs now active. BuffNotify checks Contains before Add, so
        /// each kind appears at most once.
        /// </summary>
        public List<int> buffList { get; private set; }
        /// <summary>
        /// バトルユニットに実HPを同期させる
        /// </summary>
        protected abstract void SyncRealHpWithBattleRealHp();

        /// <summary>
        /// Overrides must call base.Awake. Otherwise buffList stays null and BuffNotify and HasBuff
        /// fail on it.
        /// </summary>
        protected virtual void Awake()
        {
            _popNumEmitter = GetComponent<PopNumEmitter>();
            _hpGauge = transform.FindDeep("HpGauge", true).GetComponent<Image>();
            buffList = new List<int>();
        }

        // Use this for initialization
        protected virtual void Start()
        {

        }

        // Update is called once per frame
        protected virtual void Update()
        {

        }

        /// <summary>
        /// バトルユニットとして疑似的な親クラスを作り、finalizerをoverrideする
        /// </summary>
        public virtual void Destructor()
        {
            // Looks the emitter up again instead of using _popNumEmitter, then disposes it before
            // the stance effect is removed.
            var popNumEmitter = GetComponent<PopNumEmitter>();
            if (popNumEmitter != null)
            {
                popNumEmitter.Dispose();
            }

            if (_stanceEffect != null) DeleteStanceEffect();
        }

        /// <summary>
        /// モーションが終わった時の処理
        /// 
        /// ここではループモーションに切り替えている
        /// <see cref="MODE.LOOP"/>
        /// </summary>
        public virtual void OnMotionFinish()
        {
            // Going back to LOOP makes IsFinish true again and lets the next frame run the death
            // check.
            SetMode(MODE.LOOP);
        }

        /// <summary>
        /// 攻撃などのアクションに対しての処理
        /// このfunctionでは攻撃もしくは魔法などの使用を行う
        /// 
        /// </summary>
        /// <param name="a_info"></param>
        /// <param name="a_after_battle_recover">
        /// trueの場合、戦い終わった後に来てるかどうかを表すアクション
        /// 戦いが終わったからといって再描画されないものがあったので、それらのための暫定的なもの
        /// </param>
        public virtual void Action(ActionInfo a_info, bool a_after_battle_recover)
        {
            #region モードセットゾーン

            // Sets the first mode of the sequence. Example: "ability" with magic_flg true goes to
            // MAGIC and never walks, while magic_flg false goes to ABILITY_WALK. Any other string
            // leaves mode as it was, but the targets below are still replaced.
            switch (a_info.action.action)
            {
                case "attack":
                    SetMode(MODE.ATTACK_WALK);                        
                    break;
                case "ability":
                    SetSkillGlow(a_info.action.ability_kind, a_info.action.target_kind);
                    if (a_info.action.magic_flg)
                    {
                        SetMode(MODE.MAGIC);
                    }
                    else
                    {
                        SetMode(MODE.ABILITY_WALK);
                    }
                    break;
                case "item": SetMode(MODE.ITEM); break;
            }
            #endregion モードセットゾーン
            // Targets left over from an earlier action are logged and dropped, so AttackTargets
            // only ever sees this action's targets.
            if (_battleTargets.Count > 0)
            {
                Debug.LogWarning(string.Format("{0}",
                    "[BattleUnitBase.Action] " + unitVOBase.name + " _battleTargets.Count > 0"));
                _battleTargets.Clear();
            }

            foreach (var unitInfo in a_info.targets)
            {
                // Each target unit becomes a BattleTargetVO with two empty strings and the
                // after-battle flag passed through.
                var target = new BattleTargetVO(unitInfo, string.Empty, string.Empty, a_after_battle_recover);
                _battleTargets.Add(target);
            }
            _stance = a_info.action.stance;
            // A stance action removes the looping stance effect now on the unit.
            if (_stance) DeleteStanceEffect();
            _abilityName = a_info.action.name;

            // Runs last because it reads the _battleTargets list built just above.
            ActionDebugPrint(a_info);            
        }

        //スキルの魔法陣みたいなエフェクトを発生させる
        public void SetSkillGlow(int a_ability_kind, int a_target_kind)
        {
            if (a_target_kind == 11)
            {
                
            }

            // Ability kinds 3, 7 and 13 go to SkillHeal, and every other kind goes to SkillAttack.
            switch (a_ability_kind)
            {
                case 3:
                case 7:
                case 13:
                    SkillHeal();
                    break;
                default:
                    SkillAttack();
                    break;
            }
        }

        public void SkillAttack()
        {

        }

        public void SkillHeal()
        {

        }

        /// <summary>
        /// Logs one line per target. The return stops logging at the first target the manager can't
        /// resolve. For "attack", every hp_value of every effect info is joined: values 120 and 80
        /// give "120 80 ダメージ".
        /// </summary>
        void ActionDebugPrint(ActionInfo a_info)
        {
            foreach (var target in _battleTargets)
            {
                BattleUnitBase unit = _battleUnitManager.GetBattleUnit(target.unit_type, target.battle_index);
                if (unit == null) return;
                var targetUnitName = unit.unitVOBase.name;

                var actionStr = "";
                switch (a_info.action.action)
                {
                    case "attack":
                        actionStr = "";
                        foreach (var info in target.effect_infos)
                        {
                            info.hp_value.ForEach(i => actionStr += i.ToString() + " ");
                        }
                        actionStr += "ダメージ";
                        break;
                    case "item":
                        actionStr = a_info.action.name + "使用";
                        break;
                    case "ability":
                        actionStr = a_info.action.name + "発動";
                        break;
                }

                Debug.Log(unitVOBase.name + "が" + targetUnitName + "に" + actionStr);
            }
        }

        /// <summary>
        /// Applies each buff through BuffNotify and skips a null list. It then sets alive from
        /// battle_real_hp, so HP of 0 or less marks the unit dead, and the next LOOP frame moves it
        /// to BATTLE_DEAD.
        /// </summary>
        public virtual void SyncUnit(BattleInfo.Unit a_unit, bool a_fromSync)
        {
            if (a_unit.buffs != null)
            {
                foreach (var buff in a_unit.buffs)
                {
                    BuffNotify(buff);
                }
            }

            unitVOBase.alive = (unitVOBase.battle_real_hp > 0) ? true : false;
        }

        /// <summary>
        /// Start adds the kind once and end removes it. Kind 12 also starts or stops the poison
        /// tint when a DamageColorEffect exists.
        /// </summary>
        public virtual void BuffNotify(Buff a_info)
        {
            if (a_info.start)
            {
                if (!buffList.Contains(a_info.ability_kind))
                {
                    buffList.Add(a_info.ability_kind);
                }

                if (a_info.ability_kind == 12 && _damageColorEffect != null)
                {
                    _damageColorEffect.StartPoison();
                }
            }
            else
            {
                if (buffList.Contains(a_info.ability_kind))
                {
                    buffList.Remove(a_info.ability_kind);
                }

                if (a_info.ability_kind == 12 && _damageColorEffect != null)
                {
                    _damageColorEffect.StopPoison();
                }
            }

            // BuffCheck sets each status flag again from buffList, so every flag follows the list
            // after each notification.
            BuffCheck();
        }

        /// <summary>
        /// デバフのアイコン表示
        /// 効果状態表示を行う
        /// </summary>
        public virtual void BuffCheck()
        {

            //-----デバフエフェクト確認-----
            Stink();
            // Each setter maps one kind to one flag: 15 stink, 14 stun, 17 berserker, 12 poison,
            // 18 silence. A setter clears its flag as well as setting it.
            Stun();
            Berserker();
            Poison();
            Silence();
        }

        //バフリストからbuffを検索する
        public bool HasBuff(int a_buff)
        {
            return buffList.Contains(a_buff);
        }

        // curse
        private void Stink()
        {
            // Both branches write the flag, so the flag drops as soon as kind 15 leaves the list.
            if (HasBuff(15))
            {
                unitVOBase.hasStink = true;
            }
            else
            {
                unitVOBase.hasStink = false;
            }
        }

        // Stun
        private void Stun()
        {
            if (HasBuff(14))
            {
                unitVOBase.hasStun = true;
            }
            else
            {
                unitVOBase.hasStun = false;
            }
        }

        //bezerker
        private void Berserker()
        {
            if (HasBuff(17))
            {
                unitVOBase.hasBerserker = true;
            }
            else
            {
                unitVOBase.hasBerserker = false;
            }
        }

        //poison
        private void Poison()
        {
            if (HasBuff(12))
            {
                unitVOBase.hasPoison = true;
            }
            else
            {
                unitVOBase.hasPoison = false;
            }
        }

        //silence
        private void Silence()
        {
            if (HasBuff(18))
            {
                unitVOBase.hasSilence = true;
            }
            else
            {
                unitVOBase.hasSilence = false;
            }
        }

        public void StancePrepare(StancePrepareInfo a_info)
        {
            // May be null if the stance effect isn't loaded yet. The null is passed to
            // ShowAndFadeOut as it is.
            var effect = AddStanceEffect();

            // _stance comes from the latest Action, so it reflects that action and not this
            // prepare info.
            _battleSkillWord.ShowAndFadeOut(a_info.name, 3, _stance, 0, effect);
            Utils.Log("[BattleUnitChar.StancePrepare] name:" + a_info.name, Utils.LogLevel.INFO, false);
        }

        /// <summary>
        /// エフェクト追加関数
        /// </summary>
        /// <param name="a_name">エフェクト名</param>
        public virtual void SetEffect(string a_name)
        {
            // Plays once. When the motion ends, the clip is cleared and its Quad destroyed.
            // Nothing shows if the effect isn't loaded yet.
            var effect = AddEffect(a_name, 0);
            if (effect == null) return;

            var mc = effect.GetComponent<EffectMovieClip>();
            mc.GotoAndPlay(EffectMovieClip.MotionLabel, false, () => {
                mc.Clear();
                Destroy(effect);
            });
        }

        /// <summary>
        /// エフェクト追加
        /// </summary>
        /// <param name="a_name">エフェクト名</param>
        /// <param name="a_party_index">どちらのユニットに出すか(0, 1)</param>
        /// <returns></returns>
        protected GameObject AddEffect(string a_name, int a_party_index)
        {
            // When Find has no effect under this name, the name is given to effects.Add and null
            // is returned, so the first request shows nothing. Later calls build the effect once
            // Find returns it. An empty name is only warned about.
            var effects = App.core.currentBattle.effects;
            var effect = effects.Find(a_name);
            if (effect == null)
            {
                if (a_name.Length > 0)
                {
                    effects.Add(a_name);
                }
                else
                {
                    Debug.LogWarning("0 Length Effect Name!");
                }
                return null;
            }

            var effectGO = GameObject.CreatePrimitive(PrimitiveType.Quad); // Quadを使うことの意味はMovieComponentの実装を見てください
            effectGO.name = "Effect_" + a_name;
            // Passing false keeps the Quad's local transform, so it sits in the unit's own space.
            effectGO.transform.SetParent(transform, false);
            
            var effectMovieClip = effectGO.AddComponent<EffectMovieClip>();
            // The party index (0 or 1) goes to Initialize, which picks the side the effect is
            // drawn for.
            effectMovieClip.Initialize(effect,a_party_index);
            return effectGO;
        }

        public GameObject AddStanceEffect()
        {
            // The old stance effect is deleted only after the new one exists. So while the effect
            // isn't loaded, the previous stance loop keeps playing and null is returned.
            var effect = AddEffect("00_enemystance", 0);

            if (effect != null)
            {
                DeleteStanceEffect();

                _stanceEffect = effect.GetComponent<EffectMovieClip>();
                // true makes the stance motion loop until DeleteStanceEffect stops it.
                _stanceEffect.GotoAndPlay(EffectMovieClip.MotionLabel, true, null);
            }

            return effect;
        }

        public void DeleteStanceEffect()
        {
            // The null check and the reset make repeated calls harmless, which Action and
            // Destructor rely on.
            if (_stanceEffect != null)
            {
                _stanceEffect.Stop();
                _stanceEffect.Clear();
                Destroy(_stanceEffect.gameObject);
                _stanceEffect = null;
            }
        }

        public virtual void StartMask()
        {
            if (_damageColorEffect != null) _damageColorEffect.StartMask();
            // transform.parent must exist here. Each present component gets the call: the color
            // effect, BattleUnit on the parent, and LargeEnemyBattleUnit on this object.
            var battleUnitComp = transform.parent.GetComponent<BattleUnit>();
            if (battleUnitComp != null) battleUnitComp.StartMask();
            
            var largeEnemyComp = GetComponent<LargeEnemyBattleUnit>();
            if (largeEnemyComp != null) largeEnemyComp.StartMask();
        }

        public virtual void StopMask()
        {
            if (_damageColorEffect != null) _damageColorEffect.StopMask();
            // Mirrors StartMask on the same three components, so each StartMask should be matched
            // by a StopMask.
            var battleUnitComp = transform.parent.GetComponent<BattleUnit>();
            if (battleUnitComp != null) battleUnitComp.StopMask();
            var largeEnemyComp = GetComponent<LargeEnemyBattleUnit>();
            if (largeEnemyComp != null) largeEnemyComp.StopMask();
        }

        public virtual void StartShake()
        {
            
        }

        public void SetDamageNum(int a_value, string a_fromName, string a_toName, int a_ability_kind, bool a_player, int a_comboCnt, int a_comboIndex, bool a_critical, bool a_self, bool a_dot)
        {
            // Nothing pops while the character clip is missing or not ready, and the critical
            // sound is skipped too.
            if (!ReadyCheck()) return;

            // Kind 12 uses the poison number style. Every other kind uses the normal damage style,
            // which carries the critical and self flags.
            if (a_ability_kind == 12)
            {
                _popNumEmitter.PopPoison(a_value, a_player);
            }
            else
            {
                _popNumEmitter.PopDamage(a_value, a_critical, a_player, a_self);
            }

            if (a_critical)
            {
                SoundManager.Instance.PlaySE("critical");
            }
        }

        public void SetDamageNums(string a_fromName, string a_toName, EffectInfos info, bool a_player, bool a_self)
        {
            if (!ReadyCheck()) return;

            // One hit value pops as a single number. Any other count, for example [50, 50, 50],
            // goes to PopDamageMulti with the whole info.
            if (info.hp_value.Count == 1)
            {
                //1回攻撃
                _popNumEmitter.PopDamage(info.hp_value[0], info.critical, a_player, a_self);
            }
            else
            {
                //複数回攻撃
                _popNumEmitter.PopDamageMulti(info, a_player, a_self);
            }

            if (info.critical)
            {
                SoundManager.Instance.PlaySE("critical");
            }
        }

        public void SetRecoveryHpNum(int a_value, string a_fromName, string a_toName, int a_ability_kind, bool a_player)
        {
            // Same readiness gate as the damage numbers, and both recovery kinds pop without a
            // critical sound.
            if (!ReadyCheck()) return;

            _popNumEmitter.PopRecoveryHP(a_value, a_player);
        }

        public void SetRecoveryMpNum(int a_value, string a_fromName, string a_toName, int a_ability_kind, bool a_player)
        {
            if (!ReadyCheck()) return;

            _popNumEmitter.PopRecoveryMP(a_value, a_player);
        }

        /// <summary>
        /// Base units never count as near death, so the HP effects always clear the near-death tint
        /// unless a subclass overrides this.
        /// </summary>
        public virtual bool IsNearDeath()
        {
            return false;
        }

        /// <summary>
        /// With false, the ATTACK_WALK and ABILITY_WALK steps skip WALK_FORWARD and act in place.
        /// </summary>
        public virtual bool IsStartToWalk()
        {
            return false;
        }

        public virtual void Reraise(int real_hp)
        {
            // Sending the unit back to BATTLE_IN replays the entry sequence, which reaches LOOP
            // four frames later.
            SetMode(MODE.BATTLE_IN);
        }
        /// <summary>
        /// Base motion hooks finish at once by calling onFinish before they return. Overrides can
        /// call it later from an animation, and the matching waiting mode holds until then.
        /// </summary>
        public virtual void WalkForward(Action onFinish)
        {
            onFinish();
        }
        public virtual void Attack(Action onFinish)
        {
            onFinish();
        }
        public virtual void AttackBack(Action onFinish)
        {
            onFinish();
        }
        public virtual void Magic(Action onFinish)
        {
            onFinish();
        }
        public virtual void Ability(Action onFinish)
        {
            onFinish();
        }
        public virtual void WinMotion(Action onFinish)
        {
            onFinish();
        }
        public bool ReadyCheck()
        {
            // Ready means a character clip exists and reports itself ready. Every number pop
            // checks this first.
            if (_unitMovieClip == null) return false;

            if (!_unitMovieClip.IsReadyCheck())
            {
                return false;
            }

            return true;
        }

        public void AutoRecoveryHPEffect()
        {
            // Both auto-recovery effects go through SetEffect, so they play once and destroy
            // themselves.
            SetEffect("hp_auto_recovery");
        }

        public void AutoRecoveryMPEffect()
        {
            SetEffect("mp_auto_recovery");
        }

        public void PlayMissEffect()
        {

        }

        /// <summary>
        /// プラス演出
        /// HP
        /// </summary>
        public void PlusHPEffect()
        {
            // Only adjusts the near-death tint and doesn't flash, unlike MinusHPEffect.
            if (_damageColorEffect == null) return;

            if (IsNearDeath())
            {
                _damageColorEffect.StartNearDeath();
            }
            else
            {
                _damageColorEffect.StopNearDeath();
            }
        }

        /// <summary>
        /// マイナス演出
        /// HP
        /// </summary>
        public void MinusHPEffect()
        {
            // The shake runs even when there is no DamageColorEffect. The hit flash and near-death
            // tint below need one.
            StartShake();

            if (_damageColorEffect == null) return;

            _damageColorEffect.StartHit();

            if (IsNearDeath())
            {
                _damageColorEffect.StartNearDeath();
            }
            else
            {
                _damageColorEffect.StopNearDeath();
            }
        }

        /// <summary>
        /// プラス演出
        /// MP
        /// </summary>
        public void PlusMPEffect()
        {
        }

        /// <summary>
        /// マイナス演出
        /// MP
        /// </summary>
        public void MinusMPEffect()
        {
        }

        public void SetTargetButtonDisable(bool a_disable)
        {
        }

        public void SetTargetButtonSelect(bool a_select)
        {
        }

        public void TargetButtonUpdate()
        {

        }

        /// <summary>
        /// バトルユニットが退場する処理
        /// 
        /// いくつか処理があるがコンポーネントによって実装が異なるので
        /// ここには処理を書かない
        /// </summary>
        /// <param name="callback"></param>
        protected virtual void DeadFadeOut(Action callback)
        {
            
        }

        public virtual void Won()
        {
            // A unit that never entered (NONE), or has finished dying (BATTLE_DEAD_END), ignores
            // the win. Any other mode, even mid-attack, switches to BATTLE_WIN.
            if (mode == MODE.NONE)
            {
                return;
            }
            if (mode == MODE.BATTLE_DEAD_END)
            {
                return;
            }
            SetMode(MODE.BATTLE_WIN);
        }
        public virtual bool IsFinish()
        {
            // True only for the idle and end states. Every walk, action, wait and back state,
            // BATTLE_DEAD_WAIT and BATTLE_WIN_WAIT included, counts as still busy.
            switch (mode)
            {
                case MODE.NONE: return true;
                case MODE.LOOP: return true;
                case MODE.BATTLE_DEAD_END: return true;
                case MODE.FINISH: return true;
            }
            return false;
        }
        public void onEnterFrame()
        {
            // HP is synced before the step, so the LOOP death check sees this frame's value.
            SyncRealHpWithBattleRealHp();

            switch (mode)
            {
                // Entry trace: NONE, BATTLE_IN, BATTLE_IN_WAIT, BATTLE_START, BATTLE_START_WAIT,
                // LOOP, one state per call, so five calls reach LOOP.
                case MODE.NONE: SetMode(MODE.BATTLE_IN); break;
                case MODE.BATTLE_IN: SetMode(MODE.BATTLE_IN_WAIT); break;
                case MODE.BATTLE_IN_WAIT: SetMode(MODE.BATTLE_START); break;
                case MODE.BATTLE_START: SetMode(MODE.BATTLE_START_WAIT); break;
                case MODE.BATTLE_START_WAIT: SetMode(MODE.LOOP); break;
                case MODE.LOOP:
                    {
                        // Death is only checked in LOOP, so a unit whose HP drops mid-action
                        // finishes that action first.
                        if (!unitVOBase.alive)
                        {
                            Debug.LogWarning("SetMode( MODE.BATTLE_DEAD unit.name:" + unitVOBase.name);
                            SetMode(MODE.BATTLE_DEAD);
                        }
                    }
                    break;
                // アクションのスケジュール
                case MODE.ATTACK_WALK:
                    {
                        // When walking, WALK_FORWARD is set before WalkForward, so a callback that
                        // fires at once still leaves ATTACK.
                        if (IsStartToWalk())
                        {
                            SetMode(MODE.WALK_FORWARD);
                            WalkForward(() => {
                                SetMode(MODE.ATTACK);
                            });
                        }
                        else
                        {
                            SetMode(MODE.ATTACK);
                        }
                    }
                    break;
                case MODE.WALK_FORWARD: break;
                case MODE.ATTACK:
                    {
                        // Targets are applied as the attack starts, before the attack motion
                        // plays.
                        _battleUnitManager.AttackTargets(_battleTargets, _self);
                        // Set before Attack, as WALK_FORWARD is: Attack may call back at once and
                        // set ATTACK_BACK within this call.
                        SetMode(MODE.ATTACK_LOOP);
                        Attack(() => {
                            SetMode(MODE.ATTACK_BACK);
                        });
                    }
                    break;
                case MODE.ATTACK_LOOP: break;
                case MODE.ATTACK_BACK:
                    {
                        // No waiting mode is set here, so AttackBack is called again on each frame
                        // until its callback sets LOOP.
                        AttackBack(() => {
                            SetMode(MODE.LOOP);                            
                        });
                    }
                    break;
                    
                case MODE.MAGIC:
                    {
                        // Magic uses no walk and no back step. The effect, the skill name and the
                        // targets are all handled in this one frame, and the callback goes
                        // straight to LOOP.
                        SetEffect("00_magic");
                        if(_abilityName != string.Empty)
                            _battleSkillWord.ShowAndFadeOut(_abilityName, 0, false, 0, null);
                        _battleUnitManager.AttackTargets(_battleTargets, _self);
                        // Same order as ATTACK, so an immediate Magic callback's LOOP stands.
                        SetMode(MODE.MAGIC_LOOP);
                        Magic(() => {
                            SetMode(MODE.LOOP);
                        });
                    }
                    break;
                case MODE.MAGIC_LOOP: break;
                // ITEM and ITEM_LOOP have no step here, so their mode only changes through calls
                // such as OnMotionFinish, SetInBattle or Won.
                case MODE.ITEM: break;
                case MODE.ITEM_LOOP:
                    {
                        break;
                    }
                case MODE.ABILITY_WALK:
                    {
                        // Same walk choice as ATTACK_WALK, but the walk ends in ABILITY.
                        if (IsStartToWalk())
                        {
                            SetMode(MODE.WALK_FORWARD);
                            WalkForward(() =>
                            {
                                SetMode(MODE.ABILITY);
                            });
                        }
                        else
                        {
                            SetMode(MODE.ABILITY);
                        }

                    }
                    break;
                case MODE.ABILITY:
                    {
                        // Targets are applied before the skill name shows here, the reverse of the
                        // MAGIC step.
                        SetEffect("00_ws");
                        _battleUnitManager.AttackTargets(_battleTargets, _self);
                        if (_abilityName != string.Empty)
                            _battleSkillWord.ShowAndFadeOut(_abilityName, 0, false, 0, null);
                        SetMode(MODE.ABILITY_LOOP);
                        Ability(() =>
                        {
                            SetMode(MODE.ABILITY_BACK);
                        });
                    }
                    break;
                case MODE.ABILITY_LOOP:
                    {
                        break;
                    }
                case MODE.ABILITY_BACK:
                    {
                        // Reuses the attack return motion. Like ATTACK_BACK, it is called each
                        // frame until the callback sets LOOP.
                        AttackBack(() =>
                        {
                            SetMode(MODE.LOOP);
                        });
                    }
                    break;
                case MODE.BATTLE_DEAD:
                    {
                        // The character clip stops before the fade starts. The base DeadFadeOut
                        // does nothing, so only an override ever reaches BATTLE_DEAD_END.
                        _unitMovieClip.Stop();
                        DeadFadeOut(() => {
                            SetMode(MODE.BATTLE_DEAD_END);
                            
                        });

                        SetMode(MODE.BATTLE_DEAD_WAIT);
                    }
                    break;
                case MODE.BATTLE_DEAD_WAIT: break;
                case MODE.BATTLE_DEAD_END: break;

                case MODE.BATTLE_WIN:
                    {
                        // WinMotion's callback sets FINISH, and IsFinish then reports the unit as
                        // done.
                        WinMotion(() => {
                            SetMode(MODE.FINISH);
                        });
                        SetMode(MODE.BATTLE_WIN_WAIT);
                    }
                    break;
                case MODE.BATTLE_WIN_WAIT: break;

                case MODE.BATTLE_OUT: break;
                case MODE.BATTLE_OUT_WAIT: break;
                case MODE.BATTLE_KNOCKBACK: break;
                case MODE.BATTLE_KNOCKBACK_WAIT: break;

                case MODE.FINISH:
                    {
                    }
                    break;
            }
        }
        protected void SetInBattle()
        {
            // temporary
            SetMode(MODE.LOOP);
            if (_battleTargets.Count > 0)
            {
                _battleTargets.Clear();
            }
        }
    }
}
