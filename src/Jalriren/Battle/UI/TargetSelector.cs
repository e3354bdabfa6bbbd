using System;
using System.Collections.Generic;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.UI.Com;
using Jalriren.Battle.Unit;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalriren.Battle.UI
{
	public class TargetSelector : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDropHandler, IPointerExitHandler
	{
		public BattleUIManager battleUIManager;
		public AdditonalSelector additionalSelector;

		public Image frame;
		public Image buttonMask;

		public GameObject leftGO;
		public GameObject centerGO;
		public GameObject rightGO;

		public Image leftIcon;
		public Image centerIcon;
		public Image rightIcon;

		public Image leftHP;
		public Image centerHP;
		public Image rightHP;

		public Image leftSelected;
		public Image centerSelected;
		public Image rightSelected;

		public Image centerHPBackground;
		public Text text;

		public Sprite arrow;

		private SkillInfo _skillInfo;
		private ActiveAbilityVO _vo;
		private UnitVO _invokeUnitVO;
		/// <summary>
		/// Set by Show or CastActionToAutoTarget; its target list is what FindTargetLow and
		/// SelectAutoTarget search.
		/// </summary>
		private BattleTarget _battleTarget;
		/// <summary>
		/// Button bindings filled by the Show*Buttons methods and cleared in ResetTargetSelector;
		/// any of them may be null.
		/// </summary>
		private BattleTargetLow _leftTarget;
		private BattleTargetLow _centerTarget;
		private BattleTargetLow _rightTarget;

		/// <summary>
		/// Dropping onto the selector closes it without casting.
		/// </summary>
		public void OnDrop(PointerEventData eventData)
		{
			Reset();
		}

		/// <summary>
		/// Moving the pointer off the selector also closes it without casting.
		/// </summary>
		public void OnPointerExit(PointerEventData eventData)
		{
			Reset();
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
		}

		public void OnEndDrag(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Reset here hides the selector until Show is called.
		/// </summary>
		public void Init(SkillInfo skillInfo)
		{
			this._skillInfo = skillInfo;

			Reset();
		}

		/// <summary>
		/// Casts without showing buttons. A null battle target or ability returns without changing
		/// any state, and a failed Create resets. Kind 6 is resolved here; every other kind goes
		/// through SelectAutoTarget.
		/// </summary>
		public void CastActionToAutoTarget(BattleTarget a_battleTarget, UnitVO a_unitVO)
		{
			if (a_battleTarget == null)
			{
				return;
			}

			if (a_battleTarget.activeAbilityVO == null)
			{
				return;
			}

			this._battleTarget = a_battleTarget;

			if (a_battleTarget.Create())
			{
				this._vo = a_battleTarget.activeAbilityVO;
				this._invokeUnitVO = a_unitVO;

				if (this._vo.target_kind == 6)
				{
					List<BattleTargetLow> targetList = this._battleTarget.GetTargetList();

					if (targetList.Count == 0)
					{
						Reset();
						return;
					}

					// Null when TargetManager has no current target, when that target is on the
					// other side, or when it is not in the list.
					BattleTargetLow targetLow = this.FindTargetLow(this.battleUIManager.targetManager.currentTarget);

					if (targetLow == null)
					{
						// Falls back to the first candidate; on this path only
						// panelManager.CastAction runs, while SendSkillCommand runs only when the
						// current target matched.
						targetLow = this._battleTarget.GetTargetList()[0];
					}
					else
					{
						targetLow.SendSkillCommand(this._invokeUnitVO);
					}

					// コマンド送信まで行う.
					this.battleUIManager.panelManager.CastAction(targetLow);

					Reset();
				}
				else
				{
					this.SelectAutoTarget();
				}
			}
			else
			{
				Reset();
			}
		}

		// [pos] - 座標分の移動量()
		public void Show(BattleTarget a_battleTarget, ActionButton a_actionButton, Vector3 pos, UnitVO a_unitVO, bool invokeEnable)
		{
			if (a_battleTarget == null)
			{
				return;
			}

			if (a_battleTarget.activeAbilityVO == null)
			{
				return;
			}

			this.battleUIManager.HideTabMenus();

			this.gameObject.SetActive(true);

			// TargetSelector.frame次第でボタンを非表示にする.
			if (invokeEnable)
			{
				this.frame.gameObject.SetActive(true);
			}
			else
			{
				this.frame.gameObject.SetActive(false);

				return;
			}

			this._battleTarget = a_battleTarget;

			if (this._battleTarget.Create())
			{
				// Moves the selector by pos; ResetTargetSelector later returns it to the origin.
				this.transform.Translate(pos);
				this._vo = a_battleTarget.activeAbilityVO;
				this._invokeUnitVO = a_unitVO;

				this.battleUIManager.ShowTargetMask(a_battleTarget);

				// アクションボタン以外マスク.
				this.battleUIManager.panelManager.currentActionPanel.MaskIcons(a_actionButton);

				ShowButtons(a_battleTarget.GetTargetList());
			}
			else
			{
				Reset();

				throw new Exception("[TargetSelector.Show] BattleTarget.Create() == false");
			}
		}

		/// <summary>
		/// Kinds 1 and 6 always get a single center button plus the text, whatever the list size.
		/// Other kinds get one button per candidate, up to three. More than three only logs an
		/// error and shows no buttons. An empty list resets.
		/// </summary>
		private void ShowButtons(List<BattleTargetLow> list)
		{
			if ((this._vo.target_kind == 1) || (this._vo.target_kind == 6))
			{
				Debug.logger.LogWarning("Warning", "TargetLow.Count:" + list.Count);

				if (list.Count == 0)
				{
					this.text.gameObject.SetActive(false);

					Reset();

					return;
				}

				this.Show1Button(list);

				this.text.gameObject.SetActive(true);
			}
			else
			{
				this.text.gameObject.SetActive(false);

				if (list.Count == 0)
				{
					Reset();

					return;
				}

				if (list.Count > 3)
				{
					Debug.logger.LogError("Error", "target_kind:" + this._vo.ability_target_label() + " list.Count:" + list.Count);
				}
				else if (list.Count == 1)
				{
					this.Show1Button(list);
				}
				else if (list.Count == 2)
				{
					this.Show2Buttons(list);
				}
				else if (list.Count == 3)
				{
					this.Show3Buttons(list);
				}
			}
		}

		/// <summary>
		/// _centerTarget is set only when the list has exactly one entry. With more entries it
		/// stays null and the center button stands for the whole group, drawn with the arrow sprite
		/// and no HP bar. Kinds 10 and 4 draw the single target's face and HP.
		/// </summary>
		private void Show1Button(List<BattleTargetLow> list)
		{
			this.leftGO.SetActive(false);
			this.centerGO.SetActive(true);
			this.rightGO.SetActive(false);

			if (list.Count > 1)
			{
				this._centerTarget = null;
			}
			else
			{
				this._centerTarget = list[0];
			}

			switch (this._vo.target_kind)
			{
				case 1:
				case 2:
				case 3:
				case 6:
				case 7:
				case 11:
					this.TargetAll(this.centerGO, this.centerIcon, this.centerHP);
					break;

				case 10:
					this.TargetEnemyOne(this.centerGO, this.centerIcon, this.centerHP, this._centerTarget);
					break;

				case 4:
					this.TargetAllySelf(this.centerGO, this.centerIcon, this.centerHP, this._centerTarget);
					break;

				default:
					Debug.logger.LogError("Error", "target_kind out of range:" + this._vo.ability_target_label() + " list.Count:" + list.Count);
					break;
			}
		}

		/// <summary>
		/// Left and right are activated and bound before the kind check, so kinds other than 10
		/// keep both slots active but only log an error.
		/// </summary>
		private void Show2Buttons(List<BattleTargetLow> list)
		{
			this.leftGO.SetActive(true);
			this.centerGO.SetActive(false);
			this.rightGO.SetActive(true);

			this._leftTarget = list[0];
			this._rightTarget = list[1];

			switch (this._vo.target_kind)
			{
				case 10:
					this.TargetEnemyOne(this.leftGO, this.leftIcon, this.leftHP, this._leftTarget);
					this.TargetEnemyOne(this.rightGO, this.rightIcon, this.rightHP, this._rightTarget);
					break;

				default:
					Debug.logger.LogError("Error", "target_kind out of range:" + this._vo.ability_target_label() + " list.Count:" + list.Count);
					break;
			}
		}

		/// <summary>
		/// Does not toggle the three slots itself; for kind 10, TargetEnemyOne activates each one.
		/// </summary>
		private void Show3Buttons(List<BattleTargetLow> list)
		{
			this._leftTarget = list[0];
			this._centerTarget = list[1];
			this._rightTarget = list[2];

			switch (this._vo.target_kind)
			{
				case 10:
					this.TargetEnemyOne(this.leftGO, this.leftIcon, this.leftHP, this._leftTarget);
					this.TargetEnemyOne(this.centerGO, this.centerIcon, this.centerHP, this._centerTarget);
					this.TargetEnemyOne(this.rightGO, this.rightIcon, this.rightHP, this._rightTarget);
					break;

				default:
					Debug.logger.LogError("Error", "target_kind out of range:" + this._vo.ability_target_label() + " list.Count:" + list.Count);
					break;
			}
		}

		/// <summary>
		/// Passing null hides the HP bar, since a group has no single HP value.
		/// </summary>
		private void TargetAll(GameObject go, Image iconImg, Image hpImg)
		{
			go.SetActive(true);
			this.SetShikihimeHP(hpImg, null);
			this.SetArrowTex(iconImg);
		}

		private void TargetEnemyOne(GameObject go, Image iconImg, Image hpImg, BattleTargetLow targetLow)
		{
			go.SetActive(true);
			this.SetEnemyTex(iconImg, targetLow);
			this.SetEnemyHP(hpImg, targetLow);
		}

		private void TargetAllySelf(GameObject go, Image iconImg, Image hpImg, BattleTargetLow targetLow)
		{
			go.SetActive(true);
			this.SetShikihimeTex(iconImg, targetLow);
			this.SetShikihimeHP(hpImg, targetLow);
		}

		private void SetEnemyTex(Image iconImg, BattleTargetLow target)
		{
			iconImg.sprite = this.battleUIManager.faceIcons.GetEnemySprite(target.enemyUnitVO.chip_path);
		}

		/// <summary>
		/// Fill is real_hp / max_hp, e.g. 30 / 120 = 0.25. The bar is hidden when there is no enemy
		/// data.
		/// </summary>
		private void SetEnemyHP(Image hpImage, BattleTargetLow target)
		{
			if ((target == null) || (target.enemyUnitVO == null))
			{
				hpImage.gameObject.SetActive(false); return;
			}

			EnemyUnitVO vo = target.enemyUnitVO;

			hpImage.fillAmount = (float)vo.real_hp / (float)vo.max_hp;

			hpImage.gameObject.SetActive(true);
		}

		/// <summary>
		/// Same ratio as SetEnemyHP, taken from the ally's UnitVO.
		/// </summary>
		private void SetShikihimeHP(Image hpImage, BattleTargetLow target)
		{
			if ((target == null) || (target.allyUnitVO == null))
			{
				hpImage.gameObject.SetActive(false); return;
			}

			UnitVO vo = target.allyUnitVO;

			hpImage.fillAmount = (float)vo.real_hp / (float)vo.max_hp;

			hpImage.gameObject.SetActive(true);
		}

		private void SetShikihimeTex(Image iconImg, BattleTargetLow target)
		{
			if ((target == null) || (target.allyUnitVO == null))
			{
				iconImg.gameObject.SetActive(false); return;
			}

			UnitVO vo = target.allyUnitVO;

			iconImg.sprite = this.battleUIManager.faceIcons.GetShikihimeSprite(vo.face_icon_image_path);
			iconImg.gameObject.SetActive(true);
		}

		private void SetArrowTex(Image iconImg)
		{
			iconImg.sprite = this.arrow;
		}

		/// <summary>
		/// Hover preview: shows the skill with this target, moves TargetManager's marker and lights
		/// the selection frame. OnPointerUpActionButton reads that frame later. _centerTarget may
		/// be null for group kinds.
		/// </summary>
		public void EnterCenter()
		{
			this._skillInfo.ShowSkillAndTargetInfo(this._vo, this._centerTarget);

			this.battleUIManager.targetManager.SetTarget(this._centerTarget);

			this.centerSelected.gameObject.SetActive(true);
		}

		/// <summary>
		/// Returns SkillInfo to the plain skill view.
		/// </summary>
		public void ExitCenter()
		{
			this._skillInfo.Show(this._invokeUnitVO, this._vo);

			this.centerSelected.gameObject.SetActive(false);
		}

		/// <summary>
		/// Resets only on a successful cast; CastAction already cleans up on its false paths.
		/// </summary>
		public void SelectCenter()
		{
			if (this.CastAction(this._centerTarget))
			{
				this.Reset();
			}
		}

		/// <summary>
		/// Mirrors EnterCenter for the right slot.
		/// </summary>
		public void EnterRight()
		{
			this._skillInfo.ShowSkillAndTargetInfo(this._vo, this._rightTarget);

			this.battleUIManager.targetManager.SetTarget(this._rightTarget);

			this.rightSelected.gameObject.SetActive(true);
		}

		public void ExitRight()
		{
			this._skillInfo.Show(this._invokeUnitVO, this._vo);

			this.rightSelected.gameObject.SetActive(false);
		}

		public void SelectRight()
		{
			if (this.CastAction(this._rightTarget))
			{
				this.Reset();
			}
		}

		/// <summary>
		/// Mirrors EnterCenter for the left slot.
		/// </summary>
		public void EnterLeft()
		{
			this._skillInfo.ShowSkillAndTargetInfo(this._vo, this._leftTarget);

			this.battleUIManager.targetManager.SetTarget(this._leftTarget);

			this.leftSelected.gameObject.SetActive(true);
		}

		public void ExitLeft()
		{
			this._skillInfo.Show(this._invokeUnitVO, this._vo);

			this.leftSelected.gameObject.SetActive(false);
		}

		public void SelectLeft()
		{
			if (this.CastAction(this._leftTarget))
			{
				this.Reset();
			}
		}

		public void Cancel()
		{
			this.Reset();
		}

		/// <summary>
		/// Preview for the auto-target button. Kinds 3 and 7 mark all allies, 2 marks the player's
		/// party and 11 marks all enemies. Kind 4 flags the single center unit. Kinds 1, 6 and 10
		/// resolve one unit. Unlisted kinds do nothing.
		/// </summary>
		public void EnterAutoTarget()
		{
			TargetManager targetManager = this.battleUIManager.targetManager;

			switch (this._vo.target_kind)
			{
				case 3:
				case 7:
				{
					targetManager.SetTargetMarkOfAllAlly(true);
					targetManager.SetTargetMarkOfAllEnemy(false);

					this._skillInfo.ShowSkillAndTargetInfo(this._vo, this._centerTarget);
					break;
				}

				case 6:
				{
					// Both this branch and the last call TargetPlayerUnitAutomatically.
					// GetCurrentAutoTarget is used only when there is no live current target and
					// the state is TargetedPlayerUnit.
					if ((targetManager.currentTarget != null) && targetManager.currentTarget.unitVOBase.alive)
					{
						this._skillInfo.ShowSkillAndTargetInfo(this._vo, this.FindTargetLow(targetManager.TargetPlayerUnitAutomatically()));
					}
					else if (targetManager.state == TargetManager.State.TargetedPlayerUnit)
					{
						this._skillInfo.ShowSkillAndTargetInfo(this._vo, this.FindTargetLow(this.GetCurrentAutoTarget()));
					}
					else
					{
						this._skillInfo.ShowSkillAndTargetInfo(this._vo, this.FindTargetLow(targetManager.TargetPlayerUnitAutomatically()));
					}

					break;
				}

				case 1:
				{
					this._skillInfo.ShowSkillAndTargetInfo(this._vo, this.FindTargetLow(this.GetCurrentAutoTarget()));
					break;
				}

				case 10:
				{
					BattleUnitBase target = this.GetCurrentAutoTarget();

					this._skillInfo.ShowSkillAndTargetInfo(this._vo, this.FindTargetLow(target));

					// Only kind 10 also moves TargetManager's marker to the resolved unit.
					this.battleUIManager.targetManager.SetTarget(target);

					break;
				}

				case 2:
				{
					targetManager.SetTargetMarkOfAllAlly(false);
					targetManager.SetTargetMarkOfAllEnemy(false);
					targetManager.SetTargetMarkOfMyParty(true);

					this._skillInfo.ShowSkillAndTargetInfo(this._vo, this._centerTarget);
					break;
				}

				case 4:
				{
					targetManager.SetTargetMarkOfAllAlly(false);
					targetManager.SetTargetMarkOfAllEnemy(false);

					// Relies on Show1Button having bound the single self target.
					this._centerTarget.unitVOBase.targeted = true;

					this._skillInfo.ShowSkillAndTargetInfo(this._vo, this._centerTarget);
					break;
				}

				case 11:
				{
					targetManager.SetTargetMarkOfAllAlly(false);
					targetManager.SetTargetMarkOfAllEnemy(true);

					this._skillInfo.ShowSkillAndTargetInfo(this._vo, this._centerTarget);
					break;
				}
			}
		}

		public void ExitAutoTarget()
		{
			this._skillInfo.Show(this._invokeUnitVO, this._vo);
		}

		/// <summary>
		/// Kinds 1, 6 and 10 resolve one unit and cast directly, bypassing CastAction, so neither
		/// the recast check nor the additional selector applies. A missing unit logs and resets.
		/// Kinds 2, 3, 4, 7 and 11 cast on the first candidate through CastAction. Other kinds
		/// leave the selector open.
		/// </summary>
		public void SelectAutoTarget()
		{
			switch (this._vo.target_kind)
			{
				case 1:
				case 6:
				case 10:
				{
					BattleTargetLow targetLow = this.FindTargetLow(this.GetCurrentAutoTarget());

					if (targetLow == null)
					{
						Debug.logger.LogWarning("Warning", "[TargetSelector.SelectAutoTarget] targetLow == null");

						Reset();
					}
					else
					{
						targetLow.SendSkillCommand(this._invokeUnitVO);
						this.battleUIManager.panelManager.CastAction(targetLow);

						Reset();
					}

					break;
				}

				case 2:
				case 3:
				case 4:
				case 7:
				case 11:
				{
					// Indexing [0] assumes the target list is not empty.
					if (this.CastAction(this._battleTarget.GetTargetList()[0]))
					{
						this.Reset();
					}

					break;
				}
			}
		}

		/// <summary>
		/// Maps a battle unit to its entry in the current target list by battle_index. Returns null
		/// if the unit or its VO is null, if its side does not match IsAllyTargetKind, or if no
		/// entry matches. Example: an enemy with battle_index 2, for an enemy-targeting ability,
		/// returns the entry whose unitVOBase.battle_index is 2.
		/// </summary>
		private BattleTargetLow FindTargetLow(BattleUnitBase curTarget)
		{
			if (curTarget == null)
			{
				return null;
			}

			if (curTarget.unitVOBase == null)
			{
				return null;
			}

			// フレンド味方.
			bool ally = (curTarget is PlayerBattleUnit) ? true : false;

			// 射程タイプと一致しているかどうか.
			if (this._vo.IsAllyTargetKind() != ally)
			{
				return null;
			}

			foreach (BattleTargetLow target in this._battleTarget.GetTargetList())
			{
				if (target.unitVOBase == null)
				{
					continue;
				}

				if (target.unitVOBase.battle_index == curTarget.unitVOBase.battle_index)
				{
					return target;
				}
			}

			return null;
		}

		// 現在選択されているTargetSelect
		private BattleUnitBase GetCurrentAutoTarget()
		{
			if (this._battleTarget.GetTargetList().Count == 0)
			{
				return null;
			}

			TargetManager targetManager = this.battleUIManager.targetManager;

			if (this._vo.IsAllyTargetKind())
			{
				if (targetManager.state == TargetManager.State.TargetedPlayerUnit)
				{
					return targetManager.currentTarget;
				}
				else
				{
					return targetManager.TargetPlayerUnitAutomatically();
				}
			}
			else
			{
				if (targetManager.state == TargetManager.State.TargetedEnemyUnit)
				{
					return targetManager.currentTarget;
				}
				else
				{
					return targetManager.TargetEnemyUnitAutomatically();
				}
			}
		}

		private void ShowAdditionalSelector(BattleTarget a_battleTarget)
		{
			this.additionalSelector.Show(a_battleTarget, this._invokeUnitVO);
		}

		/// <summary>
		/// Kinds 1 and 6 never cast here: they open AdditionalSelector and hide only this popup,
		/// keeping the masks, then return false. While the ability is recasting (left_msec &gt; 0),
		/// a smoke message is shown, everything resets and the method returns false. Otherwise it
		/// sends the command, hands the target to the panel manager and returns true so the caller
		/// resets.
		/// </summary>
		private bool CastAction(BattleTargetLow a_targetLow)
		{
			if ((this._vo.target_kind == 1) || (this._vo.target_kind == 6))
			{
				this.ShowAdditionalSelector(this._battleTarget);
				this.ResetTargetSelector();
				return false;
			}

			if (a_targetLow.activeAbilityVO.left_msec > 0)
			{
				SmokeText smokeText = this.battleUIManager.GetComponent<SmokeText>();

				if (smokeText != null)
				{
					smokeText.Show("リキャスト中のため使用できません。", null, true);
				}

				this.Reset();

				return false;
			}

			if (a_targetLow == null)
			{
				throw new Exception("[TargetSelector.CastAction] a_targetLow == null");
			}

			a_targetLow.SendSkillCommand(this._invokeUnitVO);
			this.battleUIManager.panelManager.CastAction(a_targetLow);

			return true;
		}

		/// <summary>
		/// The two halves are separate because the hand-off to AdditionalSelector runs only
		/// ResetTargetSelector, leaving the masks in place.
		/// </summary>
		private void Reset()
		{
			this.ResetTargetSelector();

			this.ResetOtherObjects();
		}

		/// <summary>
		/// Returning to the origin undoes the Translate done in Show; clearing the targets keeps
		/// stale bindings from being cast later.
		/// </summary>
		private void ResetTargetSelector()
		{
			this.gameObject.SetActive(false);
			this.text.gameObject.SetActive(false);

			this.leftSelected.gameObject.SetActive(false);
			this.centerSelected.gameObject.SetActive(false);
			this.rightSelected.gameObject.SetActive(false);

			// アクションパネル移動を戻す.
			this.transform.position = new Vector3(0, 0, 0);

			this._rightTarget = null;
			this._centerTarget = null;
			this._leftTarget = null;
		}

		/// <summary>
		/// Undoes the side effects of Show: removes the icon masks on every action panel, restores
		/// the tab menus, hides the target mask and SkillInfo.
		/// </summary>
		private void ResetOtherObjects()
		{
			this.battleUIManager.panelManager.actionPanelList.ForEach((ActionPanel panel) =>
			{
				panel.RemoveMaskIcons();
			});

			this.battleUIManager.ShowTabMenus();

			// ターゲット対象外ボタンのマスクを削除.
			this.battleUIManager.HideTargetMask();

			this._skillInfo.Hide();
		}

		/// <summary>
		/// On release of the action button, casts on whichever slot is lit, checking center, then
		/// left, then right; if none is lit the popup just resets.
		/// </summary>
		public void OnPointerUpActionButton(ActionButton.TapState _state)
		{
			bool left = this.leftSelected.gameObject.activeSelf;
			bool center = this.centerSelected.gameObject.activeSelf;
			bool right = this.rightSelected.gameObject.activeSelf;

			Debug.logger.LogWarning("Warning", "left:" + left + " center:" + center + " right:" + right);

			if (center)
			{
				this.SelectCenter();
			}
			else if (left)
			{
				this.SelectLeft();
			}
			else if (right)
			{
				this.SelectRight();
			}
			else
			{
				this.Reset();
			}
		}
	}
}
