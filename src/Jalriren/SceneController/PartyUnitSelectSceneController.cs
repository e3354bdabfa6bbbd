/*
 * Runs the screen where the player picks a unit for one slot of one party, using the whole party
 * list so that units can be swapped between parties. Initialize must run before the scene enters,
 * because the enter handler reads the target party in order to gather every unit id already placed
 * in a party and to find the unit currently in the slot. Icon labelling and click handling both
 * read that gathered state. A click rewrites the shared party dictionaries in place, optionally
 * takes off the outgoing unit's avatar, then sends the list to the server and returns to the party
 * list.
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
	public class PartyUnitSelectSceneController : UnitListSceneController
	{
		/// <summary>
		/// Position of the edited party within _partyVOList; it is also the index passed back to
		/// the party list screen.
		/// </summary>
		private int _partyIndex;
		/// <summary>
		/// Slot being edited; it is matched against each entry's "unit_index" value and is also
		/// used directly as a position in unit_info.
		/// </summary>
		private int _unitIndex;
		/// <summary>
		/// Every unit id found in any party, filled on scene enter and cleared in Dispose so a
		/// later entry starts from an empty list.
		/// </summary>
		private List<int> _inPartyUnitIds = new List<int>();
		/// <summary>
		/// The party holding the edited slot, taken from the list in Initialize; edits to its
		/// unit_info are what get sent to the server.
		/// </summary>
		private PartyVO _selectPartyVO;
		/// <summary>
		/// Unit currently in the edited slot, or null when the slot is empty; it drives the
		/// "remove" label and the avatar put-off step.
		/// </summary>
		private UnitVO _outUnitVO;
		private List<PartyVO> _partyVOList = new List<PartyVO>();

		[SerializeField]
		private GameObject _emptyUnitFaceIconGO;

		public override string sceneName{get{return "PartyUnitSelect";}}
		public override string explainText{get{return string.Empty;}}

		protected override void Awake()
		{
			// The handler is registered before base.Awake so it is in place for the first enter;
			// it relies on Initialize having set the list and indexes.
			this.onBeforeEnter += () => {
				for(int i = 0; i < this._partyVOList.Count; ++i)
				{
					PartyVO tmpPartyVO = this._partyVOList[i];
					for(int j = 0; j < tmpPartyVO.unit_info.Count; ++j)
					{
						Dictionary<string,int> tmpUnitInfo = tmpPartyVO.unit_info[j];
						if(tmpUnitInfo.ContainsKey("unit_id")){
							this._inPartyUnitIds.Add(tmpUnitInfo["unit_id"]);
						}
					}
				}

				// 外されるユニットを特定
				for(int i = 0; i < this._partyVOList[this._partyIndex].unit_info.Count; ++i)
				{
					Dictionary<string,int> tmpUnit = this._partyVOList[this._partyIndex].unit_info[i];
					if(tmpUnit["unit_index"] == this._unitIndex && tmpUnit.ContainsKey("unit_id")){
						this._outUnitVO = UnitVO.FindBy(tmpUnit["unit_id"]);
						break;
					}
				}
				this._emptyUnitFaceIconGO.SetActive(this._outUnitVO != null);
			};

			base.Awake();
		}

		public void Initialize(List<PartyVO> partyVOList, int partyIndex, int unitIndex)
		{
			this._partyIndex = partyIndex;
			this._unitIndex = unitIndex;
			this._partyVOList = partyVOList;
			this._selectPartyVO = this._partyVOList[this._partyIndex];
		}

		public override void Dispose()
		{
			base.Dispose();
			this._inPartyUnitIds.Clear();
			this._outUnitVO = null;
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
			// Resets the icon first so a reused icon does not keep a label from an earlier check.
			unitFaceIcon.SetOverTextActive(string.Empty, false, true);

			// 主人公の場合
			if(unitFaceIcon.unitVO.player_unit_flg){
				unitFaceIcon.SetOverTextActive("主人公", true, false);
			//外されるユニットの場合
			}else if (this._outUnitVO != null && this._outUnitVO.id == unitFaceIcon.unitVO.id){
				unitFaceIcon.SetOverTextActive("はずす", true, true);
			}else{
				// Any unit already in a party gets the swap label and returns at once. Otherwise a
				// placed unit only counts if it sits in the edited party and shares the icon's
				// job_code, and then only when the outgoing unit's job differs or the slot is
				// empty. For example, replacing a unit of job 3 with another job 3 unit shows no
				// warning.
				for(int i = 0; i < this._inPartyUnitIds.Count; ++i)
				{
					// 入れ替えユニットの場合
					if(this._inPartyUnitIds[i] == unitFaceIcon.unitVO.id){
						unitFaceIcon.SetOverTextActive("入れ替え", true, true);
						return;

					// 職が同じ
					} else {
						UnitVO inUnitVO = UnitVO.FindBy(this._inPartyUnitIds[i]);
						if(inUnitVO == null || !this._selectPartyVO.unit_info.Exists((dic) => dic.ContainsKey("unit_id") && dic["unit_id"] == inUnitVO.id)) {
							continue;
						}
						if(inUnitVO.job_code == unitFaceIcon.unitVO.job_code){
							if((this._outUnitVO != null && this._outUnitVO.job_code != unitFaceIcon.unitVO.job_code) || this._outUnitVO == null){
								unitFaceIcon.SetOverTextActive("同種族が\n存在", true, false);
							}
						}
					}
				}

				// 修行中
				if(unitFaceIcon.unitVO.traveling){
					unitFaceIcon.SetOverTextActive("修行中",true, false);
				}
			}
		}

		protected override void SetOnClickEvent(UnitFaceIcon unitFaceIcon)
		{
			unitFaceIcon.onClick += () => {
				// Finds where the tapped unit already sits. It stays at -1 if the unit is in no
				// party, and if the id appears more than once the last match wins. partyVO.index
				// is later used as a position in _partyVOList, so the two must agree.
				int oldPartyIndex = -1;
				int oldUnitIndex = -1;
				this._partyVOList.ForEach( (partyVO) => {
					partyVO.unit_info.ForEach( (dic) => {
						if(dic.ContainsKey("unit_id") && dic.ContainsKey("unit_index")){
							if(dic["unit_id"] == unitFaceIcon.unitVO.id){
								oldPartyIndex = partyVO.index;
								oldUnitIndex = dic["unit_index"];
							}
						}
					});
				});

				bool isPutOff = false;

				// 外されるユニットの場合
				if(this._outUnitVO != null && this._outUnitVO.id == unitFaceIcon.unitVO.id){
					if(this._selectPartyVO.unit_info[this._unitIndex].ContainsKey("unit_id")){
						if(this._selectPartyVO.index == 0 && this._selectPartyVO.GetUnitNum() <= 2){
							this.OpenCannotRemoveWindow();
							return;
						}
						
						this._selectPartyVO.unit_info[this._unitIndex].Remove("unit_id");
						isPutOff = true;
					}
				}else{
					// Occupied slot: the tapped unit takes the slot. If it came from another slot,
					// the displaced id moves there, so slot A=5 with tapped unit 7 in party 1 slot
					// 2 ends as A=7 and party1 slot2=5. If the tapped unit came from outside any
					// party, the displaced unit leaves and its avatar is put off.
					if(this._selectPartyVO.unit_info[this._unitIndex].ContainsKey("unit_id")){
						int tmpID = this._selectPartyVO.unit_info[this._unitIndex]["unit_id"];
						this._selectPartyVO.unit_info[this._unitIndex]["unit_id"] = unitFaceIcon.unitVO.id;

						if(oldPartyIndex >= 0){
							if(this._partyVOList[oldPartyIndex].unit_info[oldUnitIndex].ContainsKey("unit_id")){
								this._partyVOList[oldPartyIndex].unit_info[oldUnitIndex]["unit_id"] = tmpID;
							}else{
								this._partyVOList[oldPartyIndex].unit_info[oldUnitIndex].Add("unit_id", tmpID);
							}
						} else {
							isPutOff = true;
						}
					}else{
						// Empty slot: pulling a unit out of party 0 into another party is refused
						// when party 0 would drop below the minimum; the unit's old slot is then
						// cleared so it sits in only one place.
						if((oldPartyIndex == 0 && this._partyIndex != 0) && this._partyVOList[oldPartyIndex].GetUnitNum() <= 2){
							this.OpenCannotRemoveWindow();
							return;
						}
						this._selectPartyVO.unit_info[this._unitIndex].Add("unit_id", unitFaceIcon.unitVO.id);

						if(oldPartyIndex >= 0 && this._partyVOList[oldPartyIndex].unit_info[oldUnitIndex].ContainsKey("unit_id")){
							this._partyVOList[oldPartyIndex].unit_info[oldUnitIndex].Remove("unit_id");
						}
					}
				}
				this._partyVOList[this._partyIndex] = this._selectPartyVO;

				// When a unit leaves every party, its avatar is put off first and the party update
				// waits for that callback.
				if(isPutOff) {
					App.proxy.avatarProxy.PutOff(this._outUnitVO, () => {
						UpdateParty(this._partyVOList, this._partyIndex);
					});
				}else{
					UpdateParty(this._partyVOList, this._partyIndex);
				}
			};
		}

		private static void UpdateParty(List<PartyVO> partyVOList, int partyIndex)
		{
			// Sends the whole list to the server, reloads the player's party units, and opens the
			// party list using the list returned by the server rather than the local one.
			App.proxy.unitProxy.UpdateParty(partyVOList, (newPartyVOList) => {
				App.proxy.unitProxy.LoadSelfPartyUnits(null);
				SceneLoader.Instance.LoadSceneAsync("PartyList", (c) => {
					// PartyListで呼び出されているExtendedScrollViewは常時呼ばれているわけではない為、
					// 遷移先（PartyList）で連番を作っても、表示する時点で既に連番が降られているので、
					// 先に遷移先（PartyList）で連番を作っておき、今回は必要ない為そのままにしておく
					(c as PartyListSceneController).BuildLoadAsseBundleNameListFromParty(newPartyVOList);
				}, (c) => {
					(c as PartyListSceneController).Initialize(newPartyVOList, partyIndex);
				});
			});
		}

		protected override void SetOnLongTapEvent(UnitFaceIcon unitFaceIcon)
		{
			unitFaceIcon.onLongTap += () => {
				// After the detail screen closes, this scene is reloaded with the same party list
				// and indexes, so the player returns to the same slot.
				UnitDetailSceneController.Load(unitFaceIcon.unitVO, this.GetUnitVOs(), () => {
					SceneLoader.Instance.LoadSceneAsync(this.sceneName, (controller) => {
						PartyUnitSelectSceneController pusc = controller as PartyUnitSelectSceneController;
						pusc.BuildLoadAsseBundleNameList();
					}, (controller) => {
						PartyUnitSelectSceneController pusc = controller as PartyUnitSelectSceneController;
						pusc.Initialize(this._partyVOList, this._partyIndex, this._unitIndex);
					});
				});
			};
		}

		public void OnClickRemoveButton()
		{
			// Guards against a slot index beyond the party's entries; unit_info is indexed by
			// position here.
			if(this._unitIndex >= this._selectPartyVO.unit_info.Count){
				return;
			}
			if(this._selectPartyVO.unit_info[this._unitIndex].ContainsKey("unit_id")){
				// Same minimum rule as the tap handler: party 0 keeps its slot when GetUnitNum
				// reports two or fewer.
				if(this._selectPartyVO.index == 0 && this._selectPartyVO.GetUnitNum() <= 2){
					this.OpenCannotRemoveWindow();
					return;
				}
				this._selectPartyVO.unit_info[this._unitIndex].Remove("unit_id");
			}
			this._selectPartyVO.unit_info[this._unitIndex].Remove("unit_id");
			this._partyVOList[this._partyIndex] = this._selectPartyVO;

			// The avatar is put off only when the slot held a unit on entry; an already-empty slot
			// goes straight to the server update.
			if(this._outUnitVO != null) {
				App.proxy.avatarProxy.PutOff(this._outUnitVO, () => {
					UpdateParty(this._partyVOList, this._partyIndex);
				});
			}else{
				UpdateParty(this._partyVOList, this._partyIndex);
			}
		}

		private void OpenCannotRemoveWindow()
		{
			// Modal notice with a single close button; no callback is attached, so the edit simply
			// does not happen.
			ConfirmWindow window = ConfirmWindow.Build("確認", "討伐隊には1体以上の式姫が\n編成されている必要があります", null, "閉じる");
			WindowManager.OpenWithModal(window);
		}
	}
}
