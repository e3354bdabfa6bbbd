/*
 * Animates one unit's result card after an expedition: the level text, skill level sum, experience
 * gauge, merit points and level-up effects. Initialize binds four reactive properties to their UI
 * elements and fills in the unit info and paper. InitializeExp then rewinds the display to the
 * values from before the expedition. GetExpTween builds a gauge animation that calls OnLevelUp
 * each time the bar fills; OnLevelUp raises the level, spawns an effect and reports a message
 * through onLevelUpCallBack. showMeritExpText tells a caller whether the merit counter is shown in
 * place of the gauge, and GetMeritExpTween counts that counter up.
 */
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace Scenes.ExpeditionMenu.Result
{
	public class ExpeditionResultUnitsItem : MonoBehaviour
	{
		private LevelUpResultUnitVO _levelUpResultUnitVO;

		[SerializeField]
		protected GameObject _levelUpEffectGO;

		[SerializeField]
		protected GameObject _unitInfoWrapperGO;

		[SerializeField]
		protected GameObject _unitPaperGO;

		[SerializeField]
		protected GameObject _unitInfoGO;

		[SerializeField]
		protected GameObject _levelUpExclamationGO;

		[SerializeField]
		protected GameObject _levelUpBackEffectGO;

		[SerializeField]
		protected GameObject _expGaugeGO;

		[SerializeField]
		protected GameObject _meritPointGO;

		private ReactiveProperty<int> _level = new ReactiveProperty<int>();

		private ReactiveProperty<int> _skillLevel = new ReactiveProperty<int>();

		private ReactiveProperty<float> _expRatio = new ReactiveProperty<float>();

		private ReactiveProperty<int> _meritPoint = new ReactiveProperty<int>();

		public Action<LevelUpResultUnitVO> onClickCallBack;

		public Action<string> onLevelUpCallBack;

		/// <summary>
		/// Rebuilt from scratch on every GetExpTween call.
		/// </summary>
		private GoTweenChain _expTweenChain;

		/// <summary>
		/// Counts the level-ups played since InitializeExp. Only the first one shows the
		/// exclamation and back effect.
		/// </summary>
		private int _currentLevelUpNum;

		private bool _showMeritExpText;

		[SerializeField]
		private Text _levelText;

		[SerializeField]
		private Text _skillLevelText;

		[SerializeField]
		private Image _expGauge;

		[SerializeField]
		private Text _meritPointText;

		public LevelUpResultUnitVO levelUpResultUnitVO
		{
			get
			{
				return this._levelUpResultUnitVO;
			}
		}

		public bool showMeritExpText
		{
			get
			{
				return this._showMeritExpText;
			}
		}

		public virtual void Initialize(LevelUpResultUnitVO levelUpResultUnitVO, Texture2D unitPaperTexture = null)
		{
			// Each property pushes its value into its bound UI element. _skillLevelText is
			// optional and is checked for null; the other bound elements are used without a check.
			this._level.Select((int a) => "Lv." + a).SubscribeToText(this._levelText);
			this._skillLevel.Value = levelUpResultUnitVO.unitVO.GetActiveAbilityLevelSum();
			if (this._skillLevelText != null)
			{
				this._skillLevel.Select((int a) => "SLv:" + a).SubscribeToText(this._skillLevelText);
			}
			this._expRatio.Subscribe(delegate(float a)
			{
				this._expGauge.fillAmount = a;
			});
			this._meritPoint.SubscribeToText(this._meritPointText);
			this._levelUpResultUnitVO = levelUpResultUnitVO;
			if (this._unitInfoGO != null)
			{
				this.SetUnitInfo();
			}
			if (this._unitPaperGO != null)
			{
				this._unitPaperGO.GetComponent<UnitPaper>().SetData(this._levelUpResultUnitVO.unitVO, unitPaperTexture);
			}
			this.InitializeExp();
		}

		protected virtual void SetUnitInfo()
		{
			this._unitInfoGO.FindDeep("CharNameText", false).GetComponent<Text>().text = Utils.ConvertVerticalText(this._levelUpResultUnitVO.unitVO.name);
			this._unitInfoGO.FindDeep("JobKindIcon", false).GetComponent<JobKindIcon>().SetJobKindIcon(this._levelUpResultUnitVO.unitVO);
			this._unitInfoGO.FindDeep("BonusIcon", true).GetComponent<BonusIcon>().SetBonusIcon(this._levelUpResultUnitVO.unitVO);
		}

		private void InitializeExp()
		{
			this._currentLevelUpNum = 0;
			// Starts the gauge at the pre-expedition fill. For example, exp_old 30 of exp_next_old
			// 120 gives 0.25.
			this._expRatio.Value = (float)this._levelUpResultUnitVO.exp_old / (float)this._levelUpResultUnitVO.exp_next_old;
			this._meritPoint.Value = this._levelUpResultUnitVO.merit_exp_old;
			// Shows the level from before the gain. With job_level 12 and levelup_times 3 the card
			// starts at Lv.9, and three OnLevelUp calls bring it to Lv.12.
			this._level.Value = this._levelUpResultUnitVO.unitVO.job_level - this._levelUpResultUnitVO.levelup_times;
			this._skillLevel.Value = levelUpResultUnitVO.unitVO.GetActiveAbilityLevelSum();
			this._levelText.color = Color.white;
			this._levelUpExclamationGO.SetActive(false);
			this._levelUpBackEffectGO.SetActive(false);
			this._levelUpBackEffectGO.GetComponent<UVLinearMove>().EndMove();
			// The merit counter replaces the gauge only when the unit is at its job level limit
			// and gained no level on this expedition. A unit that has just reached the limit still
			// shows the gauge.
			this._showMeritExpText = (this._levelUpResultUnitVO.unitVO.IsJobLevelLimit(this._levelUpResultUnitVO.unitVO.job_level) && this._levelUpResultUnitVO.levelup_times == 0);
			if (this._showMeritExpText)
			{
				this._expGaugeGO.SetActive(false);
				this._meritPointGO.SetActive(true);
			}
			else
			{
				this._expGaugeGO.SetActive(true);
				this._meritPointGO.SetActive(false);
			}
		}

		private void OnLevelUp()
		{
			this._level.Value++;
			this._levelText.color = Utils.ConvertHexToColor(956252671u);
			// Empties the gauge so the next segment fills from 0.
			this._expRatio.Value = 0f;
			// The effect is parented to this card without keeping its world position, so it uses
			// local layout. LevelUpEffect destroys itself after one second.
			Transform transform = UnityEngine.Object.Instantiate<GameObject>(this._levelUpEffectGO).transform;
			transform.SetParent(base.transform, false);
			if (this.onLevelUpCallBack != null)
			{
				this.onLevelUpCallBack(string.Concat(new object[]
				{
					this._levelUpResultUnitVO.unitVO.name,
					"がLv.",
					this._level.Value,
					"にレベルアップしました"
				}));
			}
			// True only for the first level-up since InitializeExp.
			if (this._currentLevelUpNum <= 0)
			{
				this._levelUpExclamationGO.SetActive(true);
				this._levelUpBackEffectGO.SetActive(true);
				this._levelUpBackEffectGO.GetComponent<UVLinearMove>().StartMove();
			}
			this._currentLevelUpNum++;
		}

		public void SetVisibleUnitInfoWrapper(bool visible)
		{
			if (this._unitInfoWrapperGO != null)
			{
				this._unitInfoWrapperGO.SetActive(visible);
			}
		}

		public void OnClickButton()
		{
			if (this._levelUpResultUnitVO == null || this.onClickCallBack == null)
			{
				return;
			}
			// Units that gained no level ignore clicks.
			if (this._levelUpResultUnitVO.levelup_times <= 0)
			{
				return;
			}
			this.onClickCallBack(this._levelUpResultUnitVO);
		}

		public void SetPaperColor(Color paperColor)
		{
			if (this._unitPaperGO != null)
			{
				this._unitPaperGO.GetComponent<UnitPaper>().SetColor(paperColor);
			}
		}

		/// <summary>
		/// Splits moveSec across the gauge segments in proportion to the distance each one covers,
		/// counting a full bar as 1. Example: exp_old 30 of 120, two level-ups, ending at exp 50 of
		/// next_exp 200. That gives firstRatio 0.75, middleRatio 1, lastRatio 0.25 and a total of
		/// 2. With moveSec 4, the first segment takes 1.5 s, the one middle segment 2 s, and the
		/// last 0.5 s.
		/// </summary>
		public GoTweenChain GetExpTween(float moveSec)
		{
			this._expTweenChain = new GoTweenChain();
			if (this._levelUpResultUnitVO.levelup_times > 0)
			{
				float totalRatio = 0f;
				float firstRatio = 0f;
				if (this._levelUpResultUnitVO.exp_next_old != 0)
				{
					firstRatio = (float)(this._levelUpResultUnitVO.exp_next_old - this._levelUpResultUnitVO.exp_old) / (float)this._levelUpResultUnitVO.exp_next_old;
				}
				// Counts one full bar for each level-up after the first. It is 0 when
				// levelup_times is 1.
				float middleRatio = (float)(this._levelUpResultUnitVO.levelup_times - 1);
				float lastRatio = 0f;
				if (this._levelUpResultUnitVO.unitVO.next_exp != 0)
				{
					lastRatio = (float)this._levelUpResultUnitVO.unitVO.exp / (float)this._levelUpResultUnitVO.unitVO.next_exp;
				}
				totalRatio = firstRatio + middleRatio + lastRatio;
				float firstSec = moveSec * (firstRatio / totalRatio);
				float middleSec = 0f;
				if (this._levelUpResultUnitVO.levelup_times > 1)
				{
					// middleRatio divided by (levelup_times - 1) is 1, so each middle segment gets
					// moveSec / totalRatio.
					middleSec = moveSec * middleRatio / totalRatio / (float)(this._levelUpResultUnitVO.levelup_times - 1);
				}
				float lastSec = moveSec * (lastRatio / totalRatio);
				// A segment of 0 seconds is left out of the chain together with its OnLevelUp
				// call.
				if (firstSec > 0f)
				{
					this._expTweenChain.append(this.ExpGaugeTween(1f, firstSec, new Action(this.OnLevelUp)));
				}
				for (int i = 0; i < this._levelUpResultUnitVO.levelup_times - 1; i++)
				{
					if (middleSec > 0f)
					{
						this._expTweenChain.append(this.ExpGaugeTween(1f, middleSec, new Action(this.OnLevelUp)));
					}
				}
				if (lastSec > 0f)
				{
					// The last segment stops partway along the bar and triggers nothing.
					this._expTweenChain.append(this.ExpGaugeTween(lastRatio, lastSec, null));
				}
			}
			else
			{
				// With no level-up, the gauge jumps to the old fill and tweens to the new fill
				// over all of moveSec. If moveSec is 0 the returned chain is empty.
				if (this._levelUpResultUnitVO.exp_next_old != 0)
				{
					this._expRatio.Value = (float)this._levelUpResultUnitVO.exp_old / (float)this._levelUpResultUnitVO.exp_next_old;
				}
				float toRatio = 0f;
				if (this._levelUpResultUnitVO.unitVO.next_exp != 0)
				{
					toRatio = (float)this._levelUpResultUnitVO.unitVO.exp / (float)this._levelUpResultUnitVO.unitVO.next_exp;
				}
				if (moveSec > 0f)
				{
					this._expTweenChain.append(this.ExpGaugeTween(toRatio, moveSec, null));
				}
			}
			return this._expTweenChain;
		}

		/// <summary>
		/// Tweens the Value of _expRatio, so every step passes through the reactive property into
		/// the gauge image's fillAmount. onComplete may be null.
		/// </summary>
		private GoTween ExpGaugeTween(float toRatio, float sec, Action onComplete = null)
		{
			GoTweenConfig goTweenConfig = new GoTweenConfig();
			goTweenConfig.floatProp("Value", toRatio, false);
			GoTween goTween = new GoTween(this._expRatio, sec, goTweenConfig, null);
			goTween.setOnCompleteHandler(delegate(AbstractGoTween tween)
			{
				if (onComplete != null)
				{
					onComplete();
				}
			});
			return goTween;
		}

		public GoTween GetMeritExpTween(float sec)
		{
			GoTweenConfig goTweenConfig = new GoTweenConfig();
			// The end value is absolute: merit_exp_old + add_merit_point, counted up from whatever
			// value is shown now.
			goTweenConfig.intProp("Value", this._levelUpResultUnitVO.merit_exp_old + this._levelUpResultUnitVO.add_merit_point, false);
			return new GoTween(this._meritPoint, sec, goTweenConfig, null);
		}
	}
}
