/*
 * Lets the player choose the support unit of the first party in the list. Initialize must supply
 * the party list first, because icon labels and click wiring both read the support_unit_id of
 * _partyVOList[0]. The protagonist and the current support unit are labelled and get no click
 * handler. Tapping any other unit sends its id as party 0's support through the unit proxy, then
 * opens the party list with the list the server returns.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.SwfMovieClip;
using Jalriren.Sound;

namespace Jalriren.SceneController
{
	public class SupportUnitSelectSceneController : UnitListSceneController
	{
		private List<PartyVO> _partyVOList;
		private int _currentItemIndex;

		public override string sceneName{get{return "SupportUnitSelect";}}

		public void Initialize(List<PartyVO> partyVOList, int currentItemIndex)
		{
			this._partyVOList = partyVOList;
			this._currentItemIndex = currentItemIndex;
		}

		protected override void SetReturnEvent()
		{
			SceneLoader.Instance.LoadSceneAsync("PartyList", (controller) => {
				PartyListSceneController plsc = controller as PartyListSceneController;
				plsc.BuildLoadAsseBundleNameList(this._partyVOList);
			}, null);
		}

		protected override void CheckAndSetIconDisable(UnitFaceIcon unitFaceIcon)
		{
			// 主人公の場合
			if(unitFaceIcon.unitVO.player_unit_flg){
				unitFaceIcon.SetOverTextActive("主人公", true, true);
			}else if (unitFaceIcon.unitVO.id == this._partyVOList[0].support_unit_id){
				unitFaceIcon.SetOverTextActive("相棒", true, true);
			}
			else
			{
				// Other units get the empty label so a reused icon does not keep an earlier label.
				unitFaceIcon.SetOverTextActive(string.Empty, false, true);
			}
		}

		protected override void SetOnClickEvent(UnitFaceIcon unitFaceIcon)
		{
			if(unitFaceIcon.unitVO.player_unit_flg || unitFaceIcon.unitVO.id == this._partyVOList[0].support_unit_id){
				return;
			}
			// Assigned with "=" rather than "+=", so any handler already on the icon is replaced.
			unitFaceIcon.onClick = () => {
				// Party 0 is hardcoded, matching the support check above, while _currentItemIndex
				// only restores the party list's position.
				App.proxy.unitProxy.UpdateSupportUnitID(0, unitFaceIcon.unitVO.id, (updatePartyVOList) => {
					App.proxy.unitProxy.LoadSelfPartyUnits(null);
					SceneLoader.Instance.LoadSceneAsync("PartyList", (c) => {
						// PartyListで呼び出されているExtendedScrollViewは常時呼ばれているわけではない為、
						// 遷移先（PartyList）で連番を作っても、表示する時点で既に連番が降られているので、
						// 先に遷移先（PartyList）で連番を作っておき、今回は必要ない為そのままにしておく
						(c as PartyListSceneController).BuildLoadAsseBundleNameListFromParty(updatePartyVOList);
					}, (c) => {
						(c as PartyListSceneController).Initialize(updatePartyVOList, this._currentItemIndex);
					});
				});
			};
		}

	}
}
