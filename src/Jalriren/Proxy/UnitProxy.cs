/*
 * Wraps the server's unit API. Each public method sends a GET or POST through `loader` and, in its
 * success lambda, writes the JSON reply into client state before calling the caller's callback.
 * Two shared lists hold that state: `App.core.unitVOs` caches the player's units and
 * `App.core.all_equipmentVOs` records which unit holds each item. Most unit-changing calls run the
 * same two steps. `BuildOrUpdateUnitVO` copies the reply's "unit" object onto the `UnitVO` passed
 * in, then `MergePlayerPassive` adds any "passive_abilities" entries the unit lacks.
 * `UpdateUnitVO` finds a unit in the cache by id or appends it, and `UpdateUnitAttrs` fills
 * numbered stat arrays by reflection.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.Proxy
{
	/// <summary>
	/// Has no fields of its own; results land either in `App.core`'s shared lists or in VOs the
	/// caller passes in and keeps a reference to.
	/// </summary>
	public class UnitProxy : BaseProxy
	{
		public UnitProxy()
		{
		}
		
		/// <summary>
		/// キャラス、アクティブ（魔法）、パッシブ（特性）すべて更新し、ローカルに反映
		/// /api/units/update_units.json
		/// </summary>
		public void UpdateSelfUnits(Action callback) {
			// The handler is shared with `LoadSelfUnits` and `LoadSelfUnitsDetail`; only the
			// endpoint differs. Passing true for `resetParty` clears the party flags on every
			// cached unit first, so only units present in this reply can come out marked as in a
			// party.
			loader.GetJSON("/api/units/update_units.json", null
				, (json) => {
					this.UpdateUnitVOs(json, true);
					callback();
				}
				, null, null, true, true);
		}
		
		/// <summary>
		/// LoadSelfUnits
		/// キャラ一覧（基本）ロード
		/// /api/units.json
		/// </summary>
		public void LoadSelfUnits(Action callback) {
			// Same flow as `UpdateSelfUnits`: cached units are updated or appended by id, and
			// units absent from the reply stay in the cache with their party flags cleared.
			loader.GetJSON("/api/units.json", null
				, (json) => {
					this.UpdateUnitVOs(json, true);
					callback();
				}
				, null, null, true, true);
		}

		public void LoadSelfUnitsDetail(Action callback) {
			// Again feeds the reply array to `UpdateUnitVOs` with `resetParty` true, so the cache
			// and party flags end up as in `UpdateSelfUnits`.
			loader.GetJSON("/api/units/detail.json", null
				, (json) => {
					this.UpdateUnitVOs(json, true);
					callback();	
				}
				, null, null, true, true);
		}

		/// <summary>
		/// LoadSelfPartyUnitsInfo
		/// パーティ情報（基本、キャラリストはない）をロード
		/// /api/units/party.json
		/// </summary>
		public void LoadSelfPartyUnitsInfo(Action<List<PartyVO>> callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null) {
			// Party data is not cached here; the freshly built `PartyVO` list goes straight to the
			// callback, in the reply's array order.
			loader.GetJSON("/api/units/party.json", null
				, (json) => {
					callback(this.BuildPartyVOs(json));
				}
				, error_callback, null, true, true);
		}
		
		/// <summary>
		/// LoadSelfPartyUnits
		/// パーティに入っているキャラを基本項目のみロード 
		/// /api/units/party_units.json
		/// </summary>
		public void LoadSelfPartyUnits(Action callback = null) {
			// Unlike the other list loads, the callback is optional and may be null.
			loader.GetJSON("/api/units/party_units.json", null
				, (json) => {
					this.UpdateUnitVOs(json, true);
					if (callback != null) callback();
				}
				, null, null, true, true);
		}
		
		/// <summary>
		/// UpdateParty
		/// パーティを見直して全更新をかける。選択されているセットは最初のパーティのセットになる
		/// /api/units/update_party.json
		/// </summary>
		public void UpdateParty(List<PartyVO> partyVOList, Action<List<PartyVO>> callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null) {
			// The body takes the shape
			// {"parties":[{"index":n,"unit_info":[{"unit_index":i,"unit_id":id}, ...]}, ...]}, one
			// entry per `PartyVO` in list order.
			JsonData param = new JsonData();
			JsonData parties = new JsonData();
			foreach(PartyVO partyVO in partyVOList)
			{
				JsonData unit_info = new JsonData();			
				// Each dictionary must contain "unit_index", or the indexer throws
				// `KeyNotFoundException` before any request is sent.
				foreach(Dictionary<string, int> kvp in partyVO.unit_info)
				{
					JsonData parameter = new JsonData();
					parameter["unit_index"] = kvp["unit_index"];
#region unit_id
					// When "unit_id" is absent it is still sent, as an explicit JSON null.
					// Example: {unit_index:0, unit_id:12} and {unit_index:1} become
					// [{"unit_index":0,"unit_id":12},{"unit_index":1,"unit_id":null}].
					if (kvp.ContainsKey("unit_id"))
					{
						parameter["unit_id"] = kvp["unit_id"];
					}
					else
					{
						parameter["unit_id"] = null;
					}
#endregion
					unit_info.Add(parameter);
				}
				JsonData parameters = new JsonData();
				parameters["index"] = partyVO.index;
				parameters["unit_info"] = unit_info;
				parties.Add(parameters);
			}
			param["parties"] = parties;
			// The reply is parsed as the full party list, and that list, not the one passed in, is
			// handed to the callback.
			loader.PostJSON("/api/units/update_party.json", param
				, (json) => {
					callback(this.BuildPartyVOs(json));
				}
				, error_callback, 
				false, null, true, true);
		}
		
		/// <summary>
		/// UpdateCurrentParty
		/// 現在のパーティ更新
		/// /api/units/update_current_party.json
		/// </summary>
		public void UpdateCurrentParty(int partyIndex, Action<List<PartyVO>> callback) {
			// Only the index is sent; the callback receives the whole party list the server
			// returns.
			JsonData param = new JsonData();
			param["party_index"] = partyIndex;
			
			loader.PostJSON("/api/units/update_current_party.json", param
				, (json) => {
					callback(this.BuildPartyVOs(json));
				}, null,
				false, null, true, true);
		}
		/// <summary>
		/// Updates the support unit de.
		///  サポートをつけ外し
		/// </summary>
		/// <param name="unitID">Unit I.</param>
		/// <param name="callback">Callback.</param>
		public void UpdateSupportUnitID(int partyIndex, int unitID, Action<List<PartyVO>> callback)
		{
			// The body carries both the party index and the unit id, and the reply is again
			// rebuilt into the full party list.
			JsonData param = new JsonData();
			param["party_index"] = partyIndex;
			param["unit_id"] = unitID;
			loader.PostJSON("/api/units/update_support_unit_id.json",
				param, (json) => {
					callback(this.BuildPartyVOs(json));
				}, 
				null, false, null, true, true);
		}

		/// <summary>
		/// キャラクターのAIタイプを変更
		/// </summary>
		public void UpdateAIType(int unitID, int ai_type, Action callback)
		{
			// The unit id goes into the URL path and only "ai_type" goes in the body. The reply is
			// ignored, so the cached `UnitVO` is not changed by this call.
			JsonData param = new JsonData();
			param["ai_type"] = ai_type;

			loader.PostJSON("/api/units/" + unitID + "/set_ai_type.json", param,
				(json) => {
					if (callback != null) callback();
				},
				null, false, null, true, true);
		}
		
		/// <summary>
		/// GetUnit
		/// ユニット情報詳細取得（武器など
		/// /api/units/ID.json
		/// </summary>
		public void LoadUnitSelf(int id, Action callback) {
			// `UpdateUnitVO` refreshes the cached entry with this id, or appends one if none
			// exists. `Equip` relies on this to refresh the unit an item was taken from.
			loader.GetJSON("/api/units/" + id + ".json", null
				, (json) => {
					var unit_vo = this.UpdateUnitVO(json["unit"]);
					this.MergePlayerPassive(unit_vo, json["passive_abilities"]);
					callback();
				}
				, null, null, true, true);
		}
		
		/// <summary>
		/// GetUnit
		/// ユニット情報詳細取得（スキル等）
		/// /api/units/ID/others_detail.json
		/// </summary>
		public void LoadOthersSelf(int id, Action<UnitVO> callback) {
			// The result is built into a brand-new `UnitVO` that is handed to the callback and
			// never added to `App.core.unitVOs`.
			loader.GetJSON("/api/units/" + id + "/others_detail.json", null
				, (json) => {
					UnitVO vo = new UnitVO();

					BuildOrUpdateUnitVO(json, vo);

					callback(vo);
			}, null, null, true, true);
		}
		
		/// <summary>
		/// ヒロインキャラ(ゲーム開始時に申請したキャラ)の全職業情報を取得
		/// /api/units/heroine_job_info.json
		/// </summary>
		public void LoadHeroineAllJobs(Action<List<JobMasterVO>> callback) {
			// `Add` is called directly on `vo.passive_master` and `vo.active_master`, so a new
			// `JobMasterVO` must already have both lists created.
			loader.GetJSON("/api/units/heroine_job_info.json", null
				, (json) => {
					List<JobMasterVO> vos = new List<JobMasterVO>();
					for (int i = 0; i < json.Count; i++)
					{
						JobMasterVO vo = new JobMasterVO();
						// `kind` comes from array position, not from the reply: the first entry
						// gets 1, the second 2, and so on.
						vo.kind = i + 1;
						System.Collections.Generic.ICollection<string> unit_keys = json[i].Keys;
						// Each of the three sections is optional per entry; a missing key leaves
						// that part of the VO at its defaults.
						if (unit_keys.Contains("job_master"))
						{
							JsonData jobJson = json[i]["job_master"];
							json2vo(vo, jobJson);
						}
						if (unit_keys.Contains("passive_master"))
						{
							JsonData Json = json[i]["passive_master"];
							for (int j = 0; j < Json.Count; j++)
							{
								PassiveStatusVO status = new PassiveStatusVO();
								json2vo(status, Json[j]);
								vo.passive_master.Add(status);
							}
						}
						if (unit_keys.Contains("active_master"))
						{
							JsonData Json = json[i]["active_master"];
							for (int j = 0; j < Json.Count; j++)
							{
								ActiveAbilityVO ability = new ActiveAbilityVO();
								json2vo(ability, Json[j]);
								vo.active_master.Add(ability);
							}
						}
						vos.Add(vo);
					}
					if (callback != null) callback(vos);
				}, null, null, true, true);
		}
		
		/// <summary>
		/// 職業情報を取得
		/// /api/units/jobs.json
		/// </summary>
		public void LoadJobs(Action<List<JobVO>> callback) {
			// Each array element becomes a `JobVO` through `json2vo` alone; nothing is cached, and
			// a null callback is skipped.
			loader.GetJSON("/api/units/jobs.json", null
			               , (json) => {
				List<JobVO> vos = new List<JobVO>();
				for (int i = 0; i < json.Count; i++)
				{
					JobVO vo = new JobVO();
					json2vo(vo, json[i]);
					vos.Add(vo);
				}
				if (callback != null) callback(vos);
			}, null, null, true, true);
		}

		/// <summary>
		/// ジョブ変更
		/// このキャラクターはこの職業をできるよってMasterは元から持ってるよ。あと、このキャラクターはこのスキルを申請中だよ。等
		/// /api/units/job_change.json
		/// </summary>
		public void JobChange(int job_code, Action<JsonData> callback) {
			// The returned "unit" replaces or is appended to the cached entry, then the whole
			// reply goes to the callback so it can read any other fields.
			JsonData param = new JsonData();
			param["job_code"] = job_code;
			
			loader.PostJSON("/api/units/job_change.json", param
				, (json) => {
					var unit = this.UpdateUnitVO(json["unit"]);
					if (callback != null) callback(json);
				}, null,
				false, null, true, true);
		}

		/// <summary>
		/// EquipAbstract
		/// 装備 - type 1 武器, type 2 盾, type 3 鎧
		/// /api/units/ID/equip.json
		/// </summary>
		public void Equip(EquipmentVO equipmentVO, UnitVO unitVO, Action callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null) {
			// The type and equipment id go in the body; the unit is identified only by the URL
			// path.
			JsonData param = new JsonData();
			param["type"] = equipmentVO.type;
			param["equipment_id"] = equipmentVO.id;

			// The item the unit holds in the target slot must be read before the request, because
			// the success handler overwrites `unitVO`'s slots from the reply.
			EquipmentVO currentEquipVO = null;
			// Types 1 to 6 pick the matching slot; any other type leaves `currentEquipVO` null, so
			// no previously held item is released afterwards.
			switch(equipmentVO.type)
			{
				case 1://武器
				{
					currentEquipVO = unitVO.weapon;
					break;
				}
				case 2://盾
				{
					currentEquipVO = unitVO.shield;
					break;
				}
				case 3://鎧
				{
					currentEquipVO = unitVO.armor;
					break;
				}
				case 4://アーム
				{
					currentEquipVO = unitVO.arm;
					break;
				}
				case 5://ロウアーパーツ
				{
					currentEquipVO = unitVO.lower_part;
					break;
				}
				case 6://アクセサリー
				{
					currentEquipVO = unitVO.accessory;
					break;
				}
			}

			// After the reply is applied, ownership in `App.core.all_equipmentVOs` is patched
			// locally: the new item points at this unit and the replaced item is set to -1.
			loader.PostJSON("/api/units/" + unitVO.id + "/equip.json", param
				, (json) => {
					BuildOrUpdateUnitVO(json["unit"], unitVO);
					MergePlayerPassive(unitVO, json["passive_abilities"]);

					//他のキャラから奪った場合
					if (equipmentVO.unit_id > 0) {
						// `equipmentVO.unit_id` is read here as the previous owner's id, before it
						// is overwritten inside the callback.
						LoadUnitSelf(equipmentVO.unit_id, () => {

							equipmentVO.unit_id = unitVO.id;

							if(currentEquipVO != null)
							{
								// An entry matches only when both id and type agree; every
								// matching entry is reset, not just the first.
								for(int i = 0; i < App.core.all_equipmentVOs.Count; ++i)
								{
									if(App.core.all_equipmentVOs[i].id == currentEquipVO.id && App.core.all_equipmentVOs[i].type == currentEquipVO.type)
									{
										App.core.all_equipmentVOs[i].unit_id = -1;
									}
								}
							}
							
							callback();
						});
					} else {
						// Same bookkeeping as the branch above, but done immediately, since no
						// other unit needs refreshing.
						equipmentVO.unit_id = unitVO.id;
						if(currentEquipVO != null)
						{
							for(int i = 0; i < App.core.all_equipmentVOs.Count; ++i)
							{
								if(App.core.all_equipmentVOs[i].id == currentEquipVO.id && App.core.all_equipmentVOs[i].type == currentEquipVO.type)
								{
									App.core.all_equipmentVOs[i].unit_id = -1;
								}
							}
						}
						callback();
					}
				}, error_callback,
				false, null, true, true);
		}
		
		/// <summary>
		/// 装備解除 - type 1 武器, type 2 盾, type 3 鎧
		/// /api/units/ID/unequip.json
		/// </summary>
		public void UnEquip(EquipmentVO equipmentVO, UnitVO unitVO, Action callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null) {
			// Only the slot type is sent; the server decides which item leaves that slot.
			JsonData param = new JsonData();
			param["type"] = equipmentVO.type;

			loader.PostJSON("/api/units/" + unitVO.id + "/unequip.json", param
				, (json) => {
					BuildOrUpdateUnitVO(json["unit"], unitVO);
					MergePlayerPassive(unitVO, json["passive_abilities"]);
					UnityEngine.Debug.logger.Log("equipmentVO.id:"+equipmentVO.id);
					// Every equipment entry with the unequipped item's id and type is set to -1;
					// `equipmentVO` itself is changed only if it is one of those list entries.
					for(int i = 0; i < App.core.all_equipmentVOs.Count; ++i)
					{
						if(App.core.all_equipmentVOs[i].id == equipmentVO.id && App.core.all_equipmentVOs[i].type == equipmentVO.type)
						{
							App.core.all_equipmentVOs[i].unit_id = -1;
						}
					}
					callback(); 
				}, error_callback,
				false, null, true, true);
		}
		
		/// <summary>
		/// 装備全解除
		/// /api/units/ID/unequip_all.json
		/// </summary>
		public void UnEquipAll(UnitVO unitVO, Action callback) {
			// No body is sent. The caller's callback is handed to `LoadInventory`, so it runs only
			// after the inventory reload completes, not straight after this reply.
			loader.PostJSON("/api/units/" + unitVO.id + "/unequip_all.json", null
				, (json) => {
					this.BuildOrUpdateUnitVO(json["unit"], unitVO);
					this.MergePlayerPassive(unitVO, json["passive_abilities"]);
					/* すべての装備品が外れるのでインベントリを更新する */
					App.proxy.inventoryProxy.LoadInventory(callback);
				}, null,
				false, null, true, true);
		}
		
		/// <summary>
		/// プレイヤーパッシブをマージ
		/// </summary>
		public UnitVO MergePlayerPassive(UnitVO unitVO, JsonData player_passive_abilities) {
			// Adds each reply entry whose "code" is not already on the unit, then sorts by code.
			// Example: the unit has codes [3,7] and the reply has [7,5]; 7 is skipped, 5 is added,
			// and the sort gives [3,5,7]. `unitVO.passive_abilities` must be non-null, and the
			// same VO is returned.
			for(int i = 0; i < player_passive_abilities.Count; ++i)
			{
				bool isContain = false;
				for(int j = 0; j < unitVO.passive_abilities.Count; ++j)
				{
					// Each "code" is cast to int, so a reply entry without a numeric code throws
					// here.
					if((int)player_passive_abilities[i]["code"] == unitVO.passive_abilities[j].code)
					{
						isContain = true;
						break;
					}
				}
				if(!isContain)
				{
					unitVO.passive_abilities.Add(BuildPassiveAbilityVO(player_passive_abilities[i]));
				}
			}
			unitVO.passive_abilities.Sort(PassiveAbilityVO.CodeAscending);
			return unitVO;
		}

		/// <summary>
		/// アクティブスキルセット
		/// ability_id, index (1 ~ 3)
		/// /api/units/ID/set_active_ability.json
		/// </summary>
		public void SetActiveAbility(int ability_id, UnitVO unitVO, int index, Action callback) {
			// Sends both the ability id and the slot index; the reply's unit and passives are then
			// written onto the caller's `unitVO`.
			JsonData param = new JsonData();
			param["ability_id"] = ability_id;
			param["index"] = index;

			loader.PostJSON("/api/units/" + unitVO.id + "/set_active_ability.json", param
			                , (json) => {
				this.BuildOrUpdateUnitVO(json["unit"], unitVO);
				MergePlayerPassive(unitVO, json["passive_abilities"]);
				callback();
			}, null,
			false, null, true, true);
		}

		/// <summary>
		/// アクティブスキルをすべてセット
		/// set_ability : [ {index: (1 ~ 3), ability_id: 2}, ... ]
		/// </summary>
		public void UpdateAllActiveAbility(Dictionary<int, int> slotIdToAbilityIdDic, UnitVO unitVO, Action callback)
		{
			// Maps slot index to ability id. Example: {1:10, 3:22} becomes
			// "set_ability":[{"index":1,"ability_id":10},{"index":3,"ability_id":22}], in the
			// dictionary's enumeration order.
			JsonData abil = new JsonData ();
			foreach (var item in slotIdToAbilityIdDic)
			{
				var j = new JsonData();
				j ["index"] = item.Key;
				j ["ability_id"] = item.Value;
				abil.Add (j);
			}
			JsonData param = new JsonData();
			param ["set_ability"] = abil;
			
			loader.PostJSON("/api/units/" + unitVO.id + "/set_all_active_ability.json", param
			                , (json) => {
				this.BuildOrUpdateUnitVO(json["unit"], unitVO);
				MergePlayerPassive(unitVO, json["passive_abilities"]);
				callback();
			}, null,
			false, null, true, true);
		}
		
		/// <summary>
		/// アクティブスキルをアンセット
		/// ability_id
		/// /api/units/ID/unset_active_ability.json
		/// </summary>
		public void UnSetActiveAbility(int ability_id, UnitVO unitVO, Action callback) {
			// Only the ability id is sent, not the slot; the updated unit from the reply shows
			// which slot became free.
			JsonData param = new JsonData();
			param["ability_id"] = ability_id;
			
			loader.PostJSON("/api/units/" + unitVO.id + "/unset_active_ability.json", param
			                , (json) => {
				this.BuildOrUpdateUnitVO(json["unit"], unitVO);
				MergePlayerPassive(unitVO, json["passive_abilities"]);
				callback();
			}, null,
			false, null, true, true);
		}
		
		/// <summary>
		/// アクティブスキルを全アンセット
		/// /api/units/ID/unset_all_active_ability.json
		/// </summary>
		public void UnSetAllActiveAbility(UnitVO unitVO, Action callback = null) {
			// The callback is optional here, unlike in the single-ability calls.
			JsonData param = new JsonData();
			
			loader.PostJSON("/api/units/" + unitVO.id + "/unset_all_active_ability.json", param
			                , (json) => {
				this.BuildOrUpdateUnitVO(json["unit"], unitVO);
				MergePlayerPassive(unitVO, json["passive_abilities"]);
				if (callback != null) callback();
			}, null,
			false, null, true, true);
		}
		
		/// <summary>
		/// パッシブスキルセット
		/// code
		/// /api/units/ID/set_passive_ability.json
		/// </summary>
		public void SetPassiveAbility(int code, UnitVO unitVO, Action callback) {
			// The body key is "code", while `UnSetPassiveAbility` sends "ability_id".
			JsonData param = new JsonData();
			param["code"] = code;
			
			loader.PostJSON("/api/units/" + unitVO.id + "/set_passive_ability.json", param
			                , (json) => {
				this.BuildOrUpdateUnitVO(json["unit"], unitVO);
				MergePlayerPassive(unitVO, json["passive_abilities"]);
				callback();
			}, null,
			false, null, true, true);
		}
		
		/// <summary>
		/// パッシブスキルの一斉セット
		/// /api/units/ID/set_all_passive_ability.json
		/// </summary>
		public void UpdateAllPassiveAbility(List<int> codes, UnitVO unitVO, Action callback) {
			// Codes become a flat int array in list order. Example: [4,9] is sent as
			// {"set_ability":[4,9]}.
			JsonData param = new JsonData();
			param ["set_ability"] = new JsonData();
			for (int i = 0; i < codes.Count; i++)
			{
				param ["set_ability"].Add (codes[i]);
			}
			
			loader.PostJSON("/api/units/" + unitVO.id + "/set_all_passive_ability.json", param
			                , (json) => {
				this.BuildOrUpdateUnitVO(json["unit"], unitVO);
				MergePlayerPassive(unitVO, json["passive_abilities"]);
				callback();
			}, null,
			false, null, true, true);
		}

		/// <summary>
		/// パッシブスキルアンセット
		/// ability_id
		/// /api/units/ID/unset_passive_ability.json
		/// </summary>
		public void UnSetPassiveAbility(int ability_id, UnitVO unitVO, Action callback) {
			// Mirrors `SetPassiveAbility` but sends "ability_id"; the reply is applied to `unitVO`
			// the same way.
			JsonData param = new JsonData();
			param["ability_id"] = ability_id;
			
			loader.PostJSON("/api/units/" + unitVO.id + "/unset_passive_ability.json", param
			                , (json) => {
				this.BuildOrUpdateUnitVO(json["unit"], unitVO);
				MergePlayerPassive(unitVO, json["passive_abilities"]);
				callback();
			}, null,
			false, null, true, true);
		}
		
		/// <summary>
		/// パッシブスキルを全アンセット
		/// /api/units/ID/unset_all_passive_abilities.json
		/// </summary>
		public void UnSetAllPassiveAbility(UnitVO unitVO, Action callback) {
			// Same reply handling as the other passive calls. Note that the endpoint name ends in
			// "abilities", plural.
			JsonData param = new JsonData();
			
			loader.PostJSON("/api/units/" + unitVO.id + "/unset_all_passive_abilities.json", param
			                , (json) => {
				this.BuildOrUpdateUnitVO(json["unit"], unitVO);
				MergePlayerPassive(unitVO, json["passive_abilities"]);
				callback();
			}, null,
			false, null, true, true);
		}
		
		/// <summary>
		/// DeletionLock
		/// 削除ロック
		/// /api/units/ID/deletion_lock.json
		/// </summary>
		public void DeletionLock(UnitVO unitVO, Action callback) {
			// No body; the lock state comes back with the unit and is written onto `unitVO`.
			loader.PostJSON("/api/units/" + unitVO.id + "/deletion_lock.json", null
				, (json) => {
					this.BuildOrUpdateUnitVO(json["unit"], unitVO);
					MergePlayerPassive(unitVO, json["passive_abilities"]);
					callback();
				}, null,
				false, null, true, true);
		}
		
		/// <summary>
		/// DeletionUnLock
		/// 削除アンロック
		/// /api/units/ID/deletion_unlock.json
		/// </summary>
		public void DeletionUnLock(UnitVO unitVO, Action callback) {
			// Counterpart of `DeletionLock`, with identical reply handling.
			loader.PostJSON("/api/units/" + unitVO.id + "/deletion_unlock.json", null
				, (json) => {
					this.BuildOrUpdateUnitVO(json["unit"], unitVO);
					MergePlayerPassive(unitVO, json["passive_abilities"]);
					callback();
				}, null,
				false, null, true, true);
		}
		
		/// <summary>
		/// Rename from rename.json
		/// </summary>
		public void Rename(UnitVO unitVO, Action<string, string> callback)
		{
			// The old name is captured before the request so the callback can receive both names.
			// No name is sent in the body.
			string oldName = unitVO.name;

			loader.PostJSON("/api/units/" + unitVO.id + "/rename.json", null,
				(_json) => {
					// rename.json doesn't return player unit list
					// So we must force to update player
					App.proxy.playerProxy.Polling(() => {
						// `new_name` is applied to `unitVO` only after the player poll finishes,
						// and the callback then gets (new name, old name).
						string new_name = (string)_json["new_name"];
						unitVO.name = new_name;
						if (callback != null) callback(new_name, oldName);
					}, true);
				}, null,
				false, null, true, true
			);
		}
		
		/// <summary>
		/// Poll at the work bench
		/// </summary>
		public void Sitting(Action callback)
		{
			// The reply is applied only to units already cached; see
			// `UpdateUnitVOsForSittingInfo`.
			loader.PostJSON("/api/units/sitting.json", null, 
				(json) =>  {
					this.UpdateUnitVOsForSittingInfo(json);
					callback();
				}, null,
				false, null, true, true);
		}

		/// <summary>
		/// UseAbility
		/// /api/units/ID/use_ability.json
		/// </summary>
		public void UseAbility(int a_code, UnitVO a_unitVO, UnitVO a_targetUnitVO, Action callback) {
			// With no target, -1 is sent as "ability_params.unit_id".
			int id = -1;
			if(a_targetUnitVO != null)
			{
				id = a_targetUnitVO.id;
			}
			JsonData param = new JsonData();
			param["code"] = a_code;
			param["ability_params"] = new JsonData();
			param["ability_params"]["unit_id"] = id;
			loader.PostJSON("/api/units/" + a_unitVO.id + "/use_ability.json", param
				, (json) => {
					
					//ステータスを反映
					for(int i = 0; i < json.Count; ++i)
					{
						// Each reply element carries an id plus optional "real_hp" and "real_mp".
						// A missing key leaves that value untouched, and ids not in the cache are
						// ignored.
						JsonData j = json[i];
						foreach (UnitVO vo in App.core.unitVOs)
						{
							if (vo.id != (int)j["id"]) continue;
							//HP,MPのみ受け取っているので。
							if(j.Keys.Contains("real_hp"))vo.real_hp = (int)j["real_hp"];
							if(j.Keys.Contains("real_mp")) vo.real_mp = (int)j["real_mp"];
							break;
						}
					}
					callback();
				}, null,
				false, null, true, true);
		}
		
		#region Merit
		/// <summary>
		/// merit bonus
		/// /api/units/ID/merit_bonus.json
		/// </summary>
		public void MeritBonus(UnitVO unitVO, Action<MeritBonusVO> callback) {
			
			// The merit data is built into a new `MeritBonusVO` for the caller; nothing is cached.
			loader.GetJSON("/api/units/" + unitVO.id + "/merit_bonus.json", null
			    , (json) => {
					MeritBonusVO vo = new MeritBonusVO();
					json2vo(vo, json);
					callback(vo);
				}, null, null, true, true);
		}

		/// <summary>
		/// GainMerit from id.merit_bonus.json
		/// id.gain_merit_bonus.json - POST
		/// </summary>
		public void GainMeritBonus(UnitVO unitVO, string attr, MeritBonusVO merit_vo, Action<UnitVO> callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null) {
			// Three things are updated in order: the cached unit, its merged passives, and the
			// caller's `merit_vo` in place from the reply's "merit". The callback then receives
			// the cached unit instance.
			JsonData param = new JsonData();
			param["attr"] = attr;
			
			loader.PostJSON("/api/units/" + unitVO.id + "/gain_merit_bonus.json", param
			                , (json) => {
								UnitVO _unit = this.UpdateUnitVO(json["unit"]);
								this.MergePlayerPassive(_unit, json["passive_abilities"]);
								json2vo(merit_vo, json["merit"]);
								callback(_unit);
			}, error_callback, false, null, true, true);
		}
		/// <summary>
		/// /api/units/get_merit_active_abilities.json - GET
		/// </summary>
		public void MeritActiveAbilities(Action<MeritAbilityVO> callback){

			// `BuildMeritAbility` is called with null as its target here, and whatever it returns
			// is passed on.
			loader.GetJSON("/api/units/get_merit_active_abilities.json", null
		               , (json) => {
								
								MeritAbilityVO vo = BuildMeritAbility(json, null);
								callback(vo);
			}, null, null, true, true);
		}
		/// <summary>
		/// GainMerit from merit_active_abilities.json
		/// /api/units/gain_merit_active_ability.json - POST
		/// ability_vo - 申請するスキル, job_code and kind must be set
		/// merit_vo - 最新情報に更新する場合はnon-nullを渡す
		/// </summary>
		/// <param name="ability_vo">Ability vo.</param>
		/// <param name="merit_vo">Merit vo.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="error_callback">Error callback.</param>
		public void GainMeritActiveAbility(MeritActiveAbilityVO ability_vo, MeritAbilityVO merit_vo, Action callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null) {
			// `ability_vo.currentAbility` must be non-null, since its `kind` is read before the
			// request is sent.
			JsonData param = new JsonData();
			param["job_code"] = ability_vo.job_code;
			param["kind"] = ability_vo.currentAbility.kind;
			
			loader.PostJSON("/api/units/gain_merit_active_ability.json", param
			                , (json) => {
								UnitVO _unit = this.UpdateUnitVO(json["unit"]);
								this.MergePlayerPassive(_unit, json["passive_abilities"]);
								if(merit_vo != null){
									BuildMeritAbility(json["merit"], merit_vo);
								}
								callback();
								
			}, error_callback, false, null, true, true);
		}

		/// <summary>
		/// LoseMerit from id.merit_bonus.json
		/// /api/units/lose_merit_active_ability.json - POST
		/// ability_vo - 放棄するスキル, job_code and kind muse be set
		/// merit_vo - 最新情報 (nullはNG）
		/// </summary>
		public void LoseMeritActiveAbility(MeritActiveAbilityVO ability_vo, MeritAbilityVO merit_vo, Action<bool> callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null){
			// The same preconditions as `GainMeritActiveAbility` apply to `ability_vo`.
			JsonData param = new JsonData();
			param["job_code"] = ability_vo.job_code;
			param["kind"] = ability_vo.currentAbility.kind;
			
			loader.PostJSON("/api/units/lose_merit_active_ability.json", param
			                , (json) => {
								UnitVO _unit = this.UpdateUnitVO(json["unit"]);
								// A missing or non-boolean "is_unset" throws on this cast, before
								// the passives are merged.
								bool is_unset = (bool)json["is_unset"];
								this.MergePlayerPassive(_unit, json["passive_abilities"]);
								if(merit_vo != null){
									BuildMeritAbility(json["merit"], merit_vo);
								}
									
								callback(is_unset);

			}, error_callback, false, null, true, true);
		}
		#endregion
		#region BASE_ACTIVE
		/// <summary>
		/// ベーススキルを覚える 
		// /api/units/confirm_acquire_book.json
		/// </summary>
		public void ConfirmAcquireBook(int unit_id, int item_id, Action<ActiveAbilityMasterVO,  int, bool> callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null) {
			// Makes no local state change. It reads the ability master, the exp value and the
			// "is_new_active_ability" flag from the reply and passes them to an optional callback.
			JsonData param = new JsonData();
			param["base_unit_id"] = unit_id;
			param["material_item_id"] = item_id;
			loader.PostJSON("/api/units/confirm_acquire_book.json", param
			                , (json) => {
								ActiveAbilityMasterVO ability_master = this.BuildActiveAbilityMaster(json["learn_active_ability_master"]);
								bool isNewAbility = (bool)json["is_new_active_ability"];
								int exp = (int)json["exp"];
								if(callback != null)
									callback(ability_master, exp,  isNewAbility);

			}, error_callback, false, null,  true, true);
		}
		/// /api/units/use_acquire_book.json
		public void UseAcquireBook(UnitVO unitVO,int item_id, Action<ActiveAbilityMasterVO, bool, bool> callback, Jalriren.Core.AppLoader.ErrorCallback error_callback = null){
			// The base unit is sent as "base_unit_id", taken from `unitVO.id`.
			JsonData param = new JsonData();
			param["base_unit_id"] = unitVO.id;
			param["material_item_id"] = item_id;
			loader.PostJSON("/api/units/use_acquire_book.json", param
			                , (json) => {
								bool isSuccess = (bool)json["is_success"];
								// The ability master is built only when "is_success" is true; on
								// failure the callback receives null for it.
								ActiveAbilityMasterVO ability_master = isSuccess ? this.BuildActiveAbilityMaster(json["learn_active_ability_master"]) : null;
								bool isNewAbility = (bool)json["is_new_active_ability"];
								// `BuildOrUpdateUnitVO` fills the passed instance, so the caller's
								// object is updated even though the parameter is reassigned.
								unitVO = this.BuildOrUpdateUnitVO(json["unit"], unitVO);
									if(callback != null)
										callback(ability_master,  isSuccess, isNewAbility);
				
			}, error_callback, false, null,  true, true);
		}

		/// /api/units/bulk_acquire.json
		public void BulkAcquire(UnitVO unitVO, Dictionary<int, int> itemInfo ,Action<UnitVO> callback){
			// Item codes and counts are sent as two parallel arrays paired by position. Example:
			// {101:2, 205:1} becomes use_item_codes [101,205] and use_item_counts [2,1].
			JsonData param = new JsonData();
			param["unit_id"] = unitVO.id;
			param["use_item_codes"] = new JsonData();
			param["use_item_counts"] = new JsonData();
			foreach(KeyValuePair<int, int> item in itemInfo){
				param["use_item_codes"].Add(item.Key);
				param["use_item_counts"].Add(item.Value);
			}
			loader.PostJSON("/api/units/bulk_acquire.json", param
			                , (json) => {
								unitVO = this.BuildOrUpdateUnitVO(json["unit"], unitVO);
								callback(unitVO);
				
			}, null, false, null,  true, true);

		}
		#endregion


		/// <summary>
		/// Ids are joined with commas into one "unit_ids" query value: ["5","8"] becomes "5,8".
		/// Each returned unit is a fresh `UnitVO` that is not added to the cache.
		/// </summary>
		public void GetAllRaidUnitInfo(List<string> ids, Action<List<UnitVO>> callback) {

			Dictionary<string , string > param = new Dictionary<string, string>();
			param["unit_ids"] = string.Join(",",ids.ToArray());

			loader.GetJSON("/api/units/raid_achievements.json", param
			               , (json) => {
				List<UnitVO> vos = new List<UnitVO>();
				for (int i = 0; i < json.Count; i++)
				{
					UnitVO vo = new UnitVO();
					this.BuildOrUpdateUnitVO(json[i], vo);
					vos.Add(vo);
				}
				
				callback(vos);
				
			}, null, null, true, true);

		}
		

		/// <summary>
		/// 指定のUnitVOをメモリから削除する
		/// </summary>
		public void RemoveUnitVO(UnitVO a_unitVO)
		{
			// Removes only the first cached unit with a matching id. The `break` also ends the
			// loop right after `RemoveAt`, before the index shift could skip an element.
			for(int i = 0; i < App.core.unitVOs.Count; ++i)
			{
				if(a_unitVO.id == App.core.unitVOs[i].id)
				{
					App.core.unitVOs.RemoveAt(i);
					break;
				}
			}
		}
		
		

		/// <summary>
		/// Only `json2vo` runs, so nested stats, equipment and abilities are left alone. The inner
		/// loop does not break, so every cached unit with that id is updated.
		/// </summary>
		private void UpdateUnitVOsForSittingInfo(JsonData units_json) {
			for (int i = 0; i < units_json.Count; i++)
			{
				JsonData json = (JsonData)units_json[i];
				
				foreach (UnitVO vo in App.core.unitVOs)
				{
					if (vo.id != (int)json["id"]) continue;
					json2vo(vo, json);
				}
			}
		}
		
		/// <summary>
		/// UnitVOを作る at core.as
		/// </summary>
		public UnitVO UpdateUnitVO(JsonData src) {
			// Every cached unit with a matching id is rebuilt, and the last one becomes the return
			// value. When none matches, a new VO is built and appended. The source must carry an
			// "id".
			bool found = false;
			int id = (int)src["id"];
			UnitVO updatedUnitVO = null;
			
			/* xmlListのaddAtでは異常に遅いので、dst_listを直接更新する */
			App.core.unitVOs.ForEach((UnitVO dst) => {
				if (dst.id != id) return;
				updatedUnitVO = BuildOrUpdateUnitVO(src, dst);
				found = true;
			});
			
			if (!found) {
				updatedUnitVO = BuildOrUpdateUnitVO(src, null);
				App.core.unitVOs.Add(updatedUnitVO);
			}
			
			return updatedUnitVO;
		}
		
		/// <summary>
		/// パーティ情報の作成at core.as
		/// </summary>
		public void UpdateUnitVOs(JsonData units, bool resetParty) {
			// A non-array input is logged and ignored, and the party flags are left as they were.
			if (!units.IsArray) {
				Utils.LogError("[UnitProxy.updateUnitVOs] invalid units, is not array");
				return;
			}
			
			// Both flags are cleared on every cached unit before updating, so only units in this
			// reply can end up in a party again. Units missing from the reply are not removed.
			if (resetParty) {
				App.core.unitVOs.ForEach((UnitVO unitVO) => {unitVO.in_party = false;});
				App.core.unitVOs.ForEach((UnitVO unitVO) =>{unitVO.in_current_party = false;});
			}
			
			for (int i = 0; i < units.Count; i++) {
				UpdateUnitVO(units[i]);
			}
		}

		/// <summary>
		/// UnitVOのビルド at unit_proxy.as
		/// </summary>
		public UnitVO BuildOrUpdateUnitVO(JsonData json, UnitVO vo = null) {
			// With a null `vo`, a new one is built. `json2vo` copies the flat fields first, then
			// each optional block is applied only when its key is present.
			if (vo == null) vo = new UnitVO();
			json2vo(vo, json);
			System.Collections.Generic.ICollection<string> unit_keys = json.Keys;
			if (unit_keys.Contains("total_attrs")) {
				// For "total_attrs", stats other than hp and mp go to "total_<name>", while hp and
				// mp go to "max_hp" and "max_mp".
				UpdateUnitAttrs(json["total_attrs"], vo, "total_", string.Empty, "max_");
			}
			if (unit_keys.Contains("bonus_attrs")) {
				UpdateUnitAttrs(json["bonus_attrs"], vo);
			}
			if (unit_keys.Contains("merit_attrs")) {
				// Two merit blocks go into separate properties: "merit_<name>" for the values and
				// "merit_<name>_cap" for the caps.
				UpdateUnitAttrs(json["merit_attrs"], vo, "merit_");
			}
			if (unit_keys.Contains("merit_cap_attrs")) {
				UpdateUnitAttrs(json["merit_cap_attrs"], vo, "merit_", "_cap");
			}
			if (unit_keys.Contains("attrs_exp")) {
				// The exp and level arrays start at `STATUS_LIST` position 7 rather than 0, so
				// their first element maps to the eighth status name.
				UpdateUnitAttrs(json["attrs_exp"], vo, string.Empty, "_exp", string.Empty,7);
			}
			if (unit_keys.Contains("attrs_level")) {
				UpdateUnitAttrs(json["attrs_level"], vo, string.Empty, "_level", string.Empty,7);
			}
			if (unit_keys.Contains("base_attrs")) {
				UpdateUnitAttrs(json["base_attrs"], vo, "base_");
			}
			if (unit_keys.Contains("active_ability_lv_bonus_attrs")) {
				UpdateUnitAttrs(json["active_ability_lv_bonus_attrs"], vo, "active_ability_lv_bonus_");
			}
			if (unit_keys.Contains("active_ability_compose_estimate_lv_bonus_attrs")) {
				UpdateUnitAttrs(json["active_ability_compose_estimate_lv_bonus_attrs"], vo, "active_ability_compose_estimate_lv_bonus_");
			}
			// Each equipment slot is replaced only when its key is present; otherwise the previous
			// slot value stays.
			if (unit_keys.Contains("weapon")) {

				vo.weapon = BuildEquipmentVO(json["weapon"]);
			}
			if (unit_keys.Contains("shield")) {
				vo.shield = BuildEquipmentVO(json["shield"]);
			}
			if (unit_keys.Contains("armor")) {

				vo.armor = BuildEquipmentVO(json["armor"]);
			}
			if (unit_keys.Contains("arm")) {

				vo.arm = BuildEquipmentVO(json["arm"]);
			}
			if (unit_keys.Contains("lower_part")) {

				vo.lower_part = BuildEquipmentVO(json["lower_part"]);
			}
			if (unit_keys.Contains("accessory")) {

				vo.accessory = BuildEquipmentVO(json["accessory"]);
			}
			// The three equipable-type lists are always recreated, so a reply that omits them
			// leaves them empty rather than stale.
			vo.equipable_weapon_types = new System.Collections.Generic.List<int>();
			vo.equipable_shield_types = new System.Collections.Generic.List<int>();
			vo.equipable_armor_types = new System.Collections.Generic.List<int>();
			// The extra null check skips a key that is present but holds JSON null, before the
			// string cast.
			if (unit_keys.Contains("equipable_weapon_types") && json["equipable_weapon_types"] != null) {
				ParseEquipableTypes((string)json["equipable_weapon_types"], vo.equipable_weapon_types);
			}
			if (unit_keys.Contains("equipable_shield_types") && json["equipable_shield_types"] != null) {
				ParseEquipableTypes((string)json["equipable_shield_types"], vo.equipable_shield_types);
			}
			if (unit_keys.Contains("equipable_armor_types") && json["equipable_armor_types"] != null) {
				ParseEquipableTypes((string)json["equipable_armor_types"], vo.equipable_armor_types);
			}
			// Compose-estimate lists are always emptied, even if the reply has no estimates, so
			// older estimates never persist.
			if (vo.active_ability_compose_estimate != null) {
				vo.active_ability_compose_estimate.Clear();
			} else {
				vo.active_ability_compose_estimate = new System.Collections.Generic.List<ActiveAbilityVO>();
			}
			if (vo.passive_ability_compose_estimate != null) {
				vo.passive_ability_compose_estimate.Clear();
			} else {
				vo.passive_ability_compose_estimate = new System.Collections.Generic.List<PassiveAbilityVO>();
			}
			// Active and passive ability lists are replaced only when their key is present;
			// otherwise they stay as they were.
			if (unit_keys.Contains("active_abilities")) {
				if (vo.active_abilities != null) {
					vo.active_abilities.Clear();
				} else {
					vo.active_abilities = new System.Collections.Generic.List<ActiveAbilityVO>();
				}
				JsonData active_abilities = (JsonData)json["active_abilities"];
				for (int i = 0; i < active_abilities.Count; i++){
					vo.active_abilities.Add(BuildActiveAbilityVO(active_abilities[i]));
				}
			}
			if (unit_keys.Contains("active_ability_compose_estimate")) {
				JsonData aacEsArray = (JsonData)json["active_ability_compose_estimate"];
				for (int i = 0; i < aacEsArray.Count; i++) {
					vo.active_ability_compose_estimate.Add(BuildActiveAbilityVO(aacEsArray[i]));
				}
			}
			if (unit_keys.Contains("passive_ability_compose_estimate")) {
				JsonData aacEsArray = (JsonData)json["passive_ability_compose_estimate"];
				for (int i = 0; i < aacEsArray.Count; i++) {
					vo.passive_ability_compose_estimate.Add(BuildPassiveAbilityVO(aacEsArray[i]));
				}
			}
			if (unit_keys.Contains("passive_abilities")) {
				if (vo.passive_abilities != null) {
					vo.passive_abilities.Clear();
				} else {
					vo.passive_abilities = new System.Collections.Generic.List<PassiveAbilityVO>();
				}
				JsonData passive_abilities = (JsonData)json["passive_abilities"];
				for (int i = 0; i < passive_abilities.Count; i++){
					vo.passive_abilities.Add(BuildPassiveAbilityVO(passive_abilities[i]));
				}
				// The passive list is kept sorted by code, the same order `MergePlayerPassive`
				// keeps.
				vo.passive_abilities.Sort(PassiveAbilityVO.CodeAscending);
			}
			if (unit_keys.Contains("battle_effects")) {
				vo.battle_effects = this.buildBattleEffectVOs((JsonData)json["battle_effects"]);
			}
			// `current_party_index` is cast to int only when the key exists.
			if (unit_keys.Contains("current_party_index")) {
				vo.current_party_index = (int)json["current_party_index"];
			}
			return vo;
		}

		/// <summary>
		/// UnitVOのビルド at unit_proxy.as
		/// </summary>
		public void UpdateUnitAttrs(JsonData json_array, UnitVO vo, string attr_prefix = "",
		                           string attr_suffix = "",
		                           string hp_mp_prefix = "",
		                           int status_list_offset = 0)
		{
			// Element i of the array goes to `STATUS_LIST[status_list_offset + i]`. The array must
			// not run past the end of `STATUS_LIST`, or the index throws.
			int offset = status_list_offset;
			for (int i = 0; i < json_array.Count; i++)
			{
				
				string status = UnitVO.STATUS_LIST[offset++];
				System.Type type = vo.GetType();
				string status_properry_name;
				// `hp_mp_prefix` replaces `attr_prefix` only for the "hp" and "mp" names. Example:
				// the prefix "max_" with no suffix gives "max_hp", while other names keep
				// `attr_prefix` plus suffix.
				if (hp_mp_prefix != string.Empty)
				{
					if (status == "hp" || status == "mp")
					{
						status_properry_name = hp_mp_prefix + status + attr_suffix;
					}
					else
					{
						status_properry_name = attr_prefix + status + attr_suffix;
					}
				}
				else
				{
					status_properry_name = attr_prefix + status + attr_suffix;
				}
				//プロパティを指定して値を格納する。
				System.Reflection.PropertyInfo pi = type.GetProperty(status_properry_name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public );
				pi.SetValue(vo, ((int)json_array[i]), null);
				
			}
		}

		/// <summary>
		/// Appends to the given list without clearing it. "1,3,4" adds [1,3,4], and any part that
		/// is not an integer makes `Int32.Parse` throw.
		/// </summary>
		private void ParseEquipableTypes(string s_types, System.Collections.Generic.List<int> e_types) {
			string[] s_types_arr = s_types.Split(new Char[] {','});
			for (int i = 0; i < s_types_arr.Length; i++) {
				e_types.Add(System.Int32.Parse(s_types_arr[i]));
			}
		}
		
		/// <summary>
		/// `unit_info` is rebuilt only when the key is present; otherwise it keeps what `PartyVO`'s
		/// constructor or `json2vo` set.
		/// </summary>
		private PartyVO BuildPartyVO(JsonData json) {
			PartyVO vo = new PartyVO();
			json2vo(vo, json);
			System.Collections.Generic.ICollection<string> party_keys = json.Keys;
			if (party_keys.Contains("unit_info")) {
				vo.unit_info = buildParyUnitsVOs((JsonData)json["unit_info"]);
			}
			return vo;
		}
		
		/// <summary>
		/// Returns a new list in the reply's array order, one `PartyVO` per element.
		/// </summary>
		private System.Collections.Generic.List<PartyVO> BuildPartyVOs(JsonData json) {
			System.Collections.Generic.List<PartyVO> vos = new System.Collections.Generic.List<PartyVO>();
			for (int i = 0; i < json.Count; i++)
			{
				PartyVO vo = this.BuildPartyVO(json[i]);
				vos.Add(vo);
			}
			return vos;
		}
		

	}
}
