/*
 * Owns the row of Face slots and routes battle events to them by unit id: selection, action
 * flashes, skill targets and party-change notices. Initialize first hides every face and numbers
 * it by array index, then shows and binds one face per own unit, and subscribes to the battle's
 * party-change event, which Dispose later removes. Faces call back into tabclickSE, OnClickFace
 * and battleUIManager.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Battle.Unit;
using Jalriren.Core;
using Jalriren.Sound;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.VO;

namespace Jalriren.Battle.UI
{
public class FaceManager : MonoBehaviour {
    public Face[] faces;
    public FaceIconAsset faceIcons;
	public BuffIconAsset buffIconAsset;

	public BattleCarrier battleCarrier;
	public BattleUIManager battleUIManager { get; private set; }

	public SEContainer		tabclickSE;

	public System.Action<PlayerBattleUnitInfo> OnClickFace;
	public System.Action<PlayerBattleUnitInfo> OnLongTapFace;


	public void Initialize (BattleUIManager a_battleUIManager, List<OwnBattleUnit> a_ownBattleUnitList, List<OwnBattleUnit> a_carrierBattleUnitList)
	{
		battleUIManager = a_battleUIManager;

		int i = 0;
		foreach (var face in faces) {
			face.gameObject.SetActive (false);
			face.SetSlotNo(i++);
		}

		for (int i2 = 0; i2 < a_ownBattleUnitList.Count; i2++) {
			var ownBattleUnit = a_ownBattleUnitList [i2];

			// Slot position comes from the unit's party index minus one: index 1 binds faces[0],
			// index 3 binds faces[2].
			var slotNo = ownBattleUnit.info.current_party_index - 1;
			var face = this.faces [slotNo];
			face.gameObject.SetActive (true);
			face.Initialize (this, ownBattleUnit.info);
		}
		// The carrier is optional; without one only the faces are set up.
		if (battleCarrier != null)
			battleCarrier.Init(this, App.core.currentPartyVO, a_carrierBattleUnitList);

		App.core.currentBattleVO.OnChangePartyAction += onChangePartyAction;
	}

	public void Dispose()
	{
		foreach (var face in faces)
		{
			ClearFaceSkill (face);
			face.Dispose();
		}
		if (App.core.currentBattleVO != null)
        {
            App.core.currentBattleVO.OnChangePartyAction -= onChangePartyAction;
        }
    }

    public void SelectFace(BattleUnitInfo selectedUnitInfo)
    {
        foreach (var face in faces)
        {
            if (face.unitInfo == null)
                continue;

            // Every bound face is compared, so an earlier selection is cleared; empty faces keep
            // their state.
            face.selected = (face.unitInfo.id == selectedUnitInfo.id);
            Debug.logger.Log("==face position==" + face.gameObject.transform.position);
        }
		Debug.logger.Log("===selectedFace===" + selectedUnitInfo.id);
    }

	public void Action(UnitVOBase unitVO)
	{
		var face = FindFace (unitVO);
		if (face == null)
			return;

		face.Flush();

		ClearFaceSkill (face);
	}

	public void ClearFaceSkill(Face face)
	{
		face.SetSkillAndTarget(string.Empty);						// ターゲット表示を消去
	}

	public void CastAction(UnitVO unitVO, BattleTargetLow targetLow)
	{
		var face = FindFace(unitVO);
		if (face == null)
			return;


		// A null target clears the face's skill display; otherwise the ability's kind name is
		// shown with the panel visible.
		if (targetLow == null) {
			ClearFaceSkill(face);
			return;
		}

		ActiveAbilityVO skillInstace = targetLow.activeAbilityVO;
		face.SetSkillAndTarget(skillInstace.kind_name, true);	// スキルターゲットの表示

	}

	public Face FindSlot(int slotNo)
	{
		// Returns null when no face has that slot number.
		return faces.FirstOrDefault((Face f) => {return f.slotNo == slotNo;});
	}

	Face FindFace(UnitVOBase unitVO)
	{
		// A linear scan by unit id: the first bound match wins, and unbound faces are skipped.
		foreach (var face in faces)
		{
			if (face.unitInfo == null)
				continue;

			if (face.unitInfo.id == unitVO.id)
			{
				return face;
			}
		}
		return null;
	}

	void onChangePartyAction(int status)
    {
        // Only status 1 clears every face's skill and target display; other values change nothing.
        if(status == 1)
        {
			foreach(var face in faces)
			{
				face.SetSkillAndTarget(string.Empty);
			}
        }
    }
}
}
