/*
 * Shows buff and debuff icons for a unit under two parent objects, adding and removing them as
 * BuffNotify reports a buff starting or ending. Each Update keeps one icon per list visible and,
 * once a list holds two or more, moves to the next icon after CHANGE_BUFF_INTERVAL has passed on
 * Utils.GetTimer. Icons are matched by ability_kind and attr, so a repeated start notice leaves a
 * single icon. Dispose calls Clear and then nulls the lists, so it has to be the last call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Util;
using Jalriren.Battle;
using Scenes.ExpeditionMenu.Battle;
using UnityEngine;

namespace Jalriren.Battle {
public class BattleBuffFrame
{
	/// <summary>
	/// Compared with differences of Utils.GetTimer() values, in whatever unit that timer returns.
	/// </summary>
	private const int CHANGE_BUFF_INTERVAL = 1000;
	private GameObject buffIconParentGO = null;
	private GameObject debuffIconParentGO = null;
	private BuffIconAsset _buffIconAsset = null;
	private List<BattleBuffIcon> _buffIconList = null;
	private List<BattleBuffIcon> _debuffIconList = null;
	/// <summary>
	/// Zero means the rotation has not started; the first Update with two or more icons records the
	/// time and switches nothing.
	/// </summary>
	private int buffStartTimer = 0;
	private int buffChangeTimer = 0;
	private int debuffStartTimer = 0;
	private int debuffChangeTimer = 0;

	public BattleBuffFrame(BuffIconAsset buffIconAsset, GameObject buffIconParentGO, GameObject debuffIconParentGO) {
		this._buffIconAsset = buffIconAsset;
		this.buffIconParentGO = buffIconParentGO;
		this.debuffIconParentGO = debuffIconParentGO;
		this._buffIconList = new List<BattleBuffIcon>();
		this._debuffIconList = new List<BattleBuffIcon>();
	}

	public List<BattleBuffIcon> buffIconList {
		get {
			return this._buffIconList;
		}
	}

	public List<BattleBuffIcon> debuffIconList {
		get {
			return this._debuffIconList;
		}
	}

	/// <summary>
	/// Clear has to run before the lists are set to null, because it iterates them.
	/// </summary>
	public void Dispose() {
		this._buffIconAsset = null;
		this.Clear();
		this._buffIconList = null;
		this._debuffIconList = null;
		this.buffIconParentGO = null;
		this.debuffIconParentGO = null;
	}

	/// <summary>
	/// Destroys every icon's GameObject and empties both lists; the lists themselves stay usable
	/// afterwards.
	/// </summary>
	public void Clear() {
		foreach (BattleBuffIcon iconListItem in this._buffIconList) {
			UnityEngine.Object.Destroy(iconListItem.gameObject);
		}
		if (this._buffIconList != null && this._buffIconList.Count > 0) {
			this._buffIconList.Clear();
		}

		foreach (BattleBuffIcon iconListItem2 in this._debuffIconList) {
			UnityEngine.Object.Destroy(iconListItem2.gameObject);
		}
		if (this._debuffIconList != null && this._debuffIconList.Count > 0) {
			this._debuffIconList.Clear();
		}
    }

	/// <summary>
	/// start chooses between adding and removing, and buff.buff then chooses the buff or debuff
	/// list.
	/// </summary>
	public void BuffNotify(BattleInfo.Buff buff) {
		if (buff.start) {
			this.BuffStart(buff);
		} else {
			this.BuffEnd(buff);
		}
	}

    public void Update() {
        this.UpdateBuffIcon();
        this.UpdateDebuffIcon();
    }
    
	private void UpdateBuffIcon() {
		int listCount = this._buffIconList.Count;
		// リストが空の場合は更新対象なし
		if (listCount <= 0) {
			return;
		}
		// バフアイコンが１件の場合は、表示だけして終了
		if (listCount == 1) {
			// With a single icon the timer is never set, so if a second icon arrives later, the
			// next Update only starts the timer.
			if (this._buffIconList[0].gameObject.activeSelf) {
				return;
			}
			this._buffIconList[0].gameObject.SetActive(true);
			return;
		}
		// 初回はタイマーを設定して終了
		if (this.buffStartTimer == 0) {
			this.buffStartTimer = Utils.GetTimer();
			return;
		}
		// Example: a start of 5000 and a current time of 6000 give 1000, which meets the interval
		// and switches the icon.
		this.buffChangeTimer = Utils.GetTimer() - buffStartTimer;
		// 一定時間経過したら、表示バフを切り替える
		if (this.buffChangeTimer >= CHANGE_BUFF_INTERVAL) {
			this.buffStartTimer = Utils.GetTimer();
			this.buffChangeTimer = 0;
			this.ShowNextBuff();
        }
    }

	private void ShowNextBuff() {
		int iconListCount = this._buffIconList.Count;
		// The first active icon counts as the shown one; when several are active, its index
		// decides which icon comes next.
		BattleBuffIcon showIcon = this._buffIconList.FirstOrDefault(icon => icon.gameObject.activeSelf);
		// 何も表示してない場合は先頭を表示する
		if (showIcon == null) {
			this._buffIconList.ForEach(icon => icon.gameObject.SetActive(false));
			this._buffIconList[0].gameObject.SetActive(true);
			return;
		}
		int showIconIndex = this._buffIconList.IndexOf(showIcon);
		// 何か表示している場合は、表示しているバフアイコンを非表示にして、次のアイコンを表示する
		this._buffIconList.ForEach(icon => icon.gameObject.SetActive(false));
		// Wraps to the front: with 3 icons and index 2 shown, (2+1)%3 gives 0.
		int showNextIndex = (showIconIndex+1) % iconListCount;
		this._buffIconList[showNextIndex].gameObject.SetActive(true);
    }

	/// <summary>
	/// Works the same way as UpdateBuffIcon, but on the debuff list with its own pair of timers.
	/// </summary>
	private void UpdateDebuffIcon() {
		int listCount = this._debuffIconList.Count;
		// リストが空の場合は更新対象なし
		if (listCount <= 0) {
			return;
		}
		// バフアイコンが１件の場合は、表示だけして終了
		if (listCount == 1) {
			if (this._debuffIconList[0].gameObject.activeSelf) {
				return;
			}
			this._debuffIconList[0].gameObject.SetActive(true);
			return;
		}
		// 初回はタイマーを設定して終了
		if (this.debuffStartTimer == 0) {
			this.debuffStartTimer = Utils.GetTimer();
			return;
		}
		this.debuffChangeTimer = Utils.GetTimer() - debuffStartTimer;
		// 一定時間経過したら、表示バフを切り替える
		if (this.debuffChangeTimer >= CHANGE_BUFF_INTERVAL) {
			this.debuffStartTimer = Utils.GetTimer();
			this.debuffChangeTimer = 0;
			this.ShowNextDebuff();
		}
	}

	private void ShowNextDebuff() {
		int iconListCount = this._debuffIconList.Count;
		BattleBuffIcon showIcon = this._debuffIconList.FirstOrDefault(icon => icon.gameObject.activeSelf);
		// 何も表示してない場合は先頭を表示する
		if (showIcon == null) {
			this._debuffIconList.ForEach(icon => icon.gameObject.SetActive(false));
			this._debuffIconList[0].gameObject.SetActive(true);
			return;
		}
		int showIconIndex = this._debuffIconList.IndexOf(showIcon);
		// 何か表示している場合は、表示しているバフアイコンを非表示にして、次のアイコンを表示する
		this._debuffIconList.ForEach(icon => icon.gameObject.SetActive(false));
		int showNextIndex = (showIconIndex+1) % iconListCount;
		this._debuffIconList[showNextIndex].gameObject.SetActive(true);
	}

	/// <summary>
	/// バフ登録
	/// </summary>
	/// <param name="buff"></param>
	private void BuffStart(BattleInfo.Buff buff) {
		if (buff.buff) {
			AddBuffIcon(this._buffIconList, this.buffIconParentGO, buff);
		} else {
			AddBuffIcon(this._debuffIconList, this.debuffIconParentGO, buff);
		}
    }

	private void AddBuffIcon(List<BattleBuffIcon> iconList, GameObject parentGO, BattleInfo.Buff buff) {
		// An icon already listed keeps the buff it was built with, so a newer level or actor for
		// the same ability_kind and attr is not stored.
		var icon = this.FindSameIcon(iconList, buff);
		if (icon != null) {
			return;
        }
        icon = this._buffIconAsset.BuildBattleBuffIcon(buff);
        iconList.Add(icon);
        // Passing false keeps the icon's local position, rotation and scale under the new parent
        // instead of its world values.
        icon.transform.SetParent(parentGO.transform, false);
	}

	/// <summary>
	/// バフ削除
	/// </summary>
	/// <param name="buff"></param>
	private void BuffEnd(BattleInfo.Buff buff) {
		if (buff.buff) {
			RemoveBuffIcon(this._buffIconList, buff);
		} else {
			RemoveBuffIcon(this._debuffIconList, buff);
		}
    }

	/// <summary>
	/// Removes only the first matching icon and does nothing when none matches.
	/// </summary>
	private void RemoveBuffIcon(List<BattleBuffIcon> iconList, BattleInfo.Buff buff) {
		var icon = this.FindSameIcon(iconList, buff);
		if (icon == null) {
			return;
		}
		iconList.Remove(icon);
		UnityEngine.Object.Destroy(icon.gameObject);
	}

	private BattleBuffIcon FindSameIcon(List<BattleBuffIcon> iconList, BattleInfo.Buff buff) {
		// Only ability_kind and attr are compared; level and actor play no part in the match.
		return iconList.FirstOrDefault(icon => icon.buff.ability_kind == buff.ability_kind && icon.buff.attr == buff.attr);
    }
}
}
