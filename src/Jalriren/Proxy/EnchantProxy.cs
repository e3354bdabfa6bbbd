/*
 * Drives equipment enchanting: listing candidate enchants, applying and removing an enchant,
 * reading an equipment's info, and listing and using slot-opening items. Every call that changes
 * equipment receives a rebuilt equipment and puts it in App.core.all_equipmentVOs in place of the
 * entry with the same id and type. Enchant and Disenchant also refresh the unit that wears the
 * equipment when the server returns it. The Build helpers turn JSON arrays into VO lists one
 * element at a time.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using UnityEngine.UI;

namespace Jalriren.Proxy
{
	// エンチャント用構成
	public class EnchantProxy : BaseProxy
	{
		// 候補
		public void Canadidates( EquipmentVO equipVO, Action<List<EnchantVO>> callback )
		{
			var p = new Dictionary<string, string> ();
			// The equipment type goes as its integer value in string form, since GET parameters
			// are strings.
			p ["item_kind"] = ( ( int ) equipVO.type ).ToString();
			p ["id"] = equipVO.id.ToString();
			loader.GetJSON ("/api/enchants/candidates.json", p, (JsonData res) => {
				callback(BuildEnchantVOs(res));
			});
		}

		// エンチャント実行
		public void Enchant( EquipmentVO equipVO, EnchantVO enchantVO, Action<EquipmentVO,EnchantInfoVO> callback){
			var p = new JsonData ();
			p ["item_kind"] = equipVO.type;
			p ["equip_id"] = equipVO.id;
			p ["item_code"] = enchantVO.itemVO.code;
			loader.PostJSON ("/api/enchants/enchant.json", p, (JsonData res) => {
				var equip = BuildEquipmentVO(res["equip"]); // 結果の装備
				var enchant = BuildEnchantInfoVO(res["enchant"]); // 結果のエンチャント
              
				// 装備済みの場合エンチャント更新
				if ( res[ "equiped_unit" ] != null ) {
					App.proxy.unitProxy.UpdateUnitVO( res[ "equiped_unit" ] );
				}

				// 古い装備を新しい装備で置き換える
				for (int i = 0; i < App.core.all_equipmentVOs.Count; ++i){
					if (App.core.all_equipmentVOs[i].id == equipVO.id && App.core.all_equipmentVOs[i].type == equipVO.type)
					{
						App.core.all_equipmentVOs[i] = equip;
						break;
					}
				}
				
				callback(equip, enchant);
			}, null, false, null, true, true);
		}

		// 装備情報
		public void EquipInfo( EquipmentVO equipVO, Action<EquipmentVO, ItemVO> callback)
		{
			var p = new Dictionary<string, string> ();
			p ["item_kind"] = ( ( int ) equipVO.type ).ToString();
			p ["equip_id"] = equipVO.id.ToString();
			loader.GetJSON ("/api/enchants/equip_info.json", p, (JsonData res) => {
				var equipmentVO = BuildEquipmentVO( res[ "equipment" ] );
				var disenchant_itemVO = BuildItemVO( res[ "disenchant_item" ] );
				callback(equipmentVO, disenchant_itemVO );
			});
		}

		// エンチャント分解実行
		public void Disenchant( EquipmentVO equipVO, EnchantInfoVO enchantInfoVO, Action<EquipmentVO,EnchantInfoVO> callback)
		{
			var p = new JsonData ();
			p ["item_kind"] = equipVO.type;
			p ["equip_id"] = equipVO.id;
			p ["enchant_id"] = enchantInfoVO.id;
			loader.PostJSON ("/api/enchants/disenchant.json", p, (JsonData res) => {
				var equip = BuildEquipmentVO(res["equip"]); // 結果の装備
				var enchant = BuildEnchantInfoVO(res["enchant"]); // 結果のエンチャント
				
				// 装備済みの場合エンチャント更新
				if ( res[ "equiped_unit" ] != null ) {
					App.proxy.unitProxy.UpdateUnitVO( res[ "equiped_unit" ] );
				}
              
				// 古い装備を新しい装備で置き換える
				for (int i=0; i<App.core.all_equipmentVOs.Count; i++){
					if (App.core.all_equipmentVOs[i].id == equipVO.id && App.core.all_equipmentVOs[i].type == equipVO.type){
						App.core.all_equipmentVOs[i] = equip;
						break;
					}
				}
				
				callback(equip, enchant);
			}, null, false, null, true, true);
		}

		// 穴を空けるアイテムの一覧を取得
		public void LoadOpenSlotItem( EquipmentVO equipVO, Action<EquipmentVO,List<EnchantSlotVO>> callback){
			var p = new Dictionary<string, string>();
			p["item_kind"] = ((int)equipVO.type).ToString();
			p["equip_id"] = equipVO.id.ToString();
			loader.GetJSON("/api/enchants/open_slot_items.json", p, (JsonData json) => {
				var resultVOs = new List<EnchantSlotVO>();
				for (int i=0; i<json.Count; i++){
					// Integer division by 10: a success_ratio of 95 becomes 9, and any value under
					// 10 becomes 0, so that item is left out of the list.
					var ratio = (int)json[i]["success_ratio"]/10;
					if(ratio<=0) continue;
					var itemVO = BuildItemVO(json[i]["item"]);
					var resultVO = new EnchantSlotVO();
					resultVO.itemVO = itemVO;
					resultVO.success_ratio = ratio;
					resultVOs.Add(resultVO);
				}

				// The equipment passed in is handed back unchanged, next to the filtered items.
				if(callback!=null) callback(equipVO, resultVOs);
			});
		}

		// アイテムを消費して穴を空ける
		public void OpenSlot( EquipmentVO equipVO, ItemVO useItemVO, Action<EquipmentVO,bool> callback){
			var p = new JsonData ();
			// Unlike Enchant and Disenchant, every field here is sent as a string.
			p ["item_kind"] = ((int)equipVO.type).ToString();
			p ["equip_id"] = equipVO.id.ToString();
			p ["open_item_code"] = useItemVO.code.ToString();
			loader.PostJSON ("/api/enchants/open_slot.json", p, (JsonData json) => {
				var equip = BuildEquipmentVO(json["equip"]);
				// success is passed on to the caller, and the cache gets the returned equipment in
				// both cases.
				var success = (bool) json["success"];
				// 古い装備を新しい装備で置き換える
				for (int i=0; i<App.core.all_equipmentVOs.Count; i++){
					if (App.core.all_equipmentVOs[i].id == equipVO.id && App.core.all_equipmentVOs[i].type == equipVO.type){
						App.core.all_equipmentVOs[i] = equip;
						break;
					}
				}
				if(callback!=null) callback(equip, success);
			}, null, false, null, true, true);
		}

		// エンチャント情報一覧作成
		public List<EnchantVO> BuildEnchantVOs( JsonData json )
		{
			var enchant_vos = new List<EnchantVO>();
			for ( int i = 0; i < json.Count; i++ ) {
				enchant_vos.Add( BuildEnchantVO( json[ i ] ) );
			}
			return enchant_vos;
		}
		// エンチャント情報作成
		EnchantVO BuildEnchantVO( JsonData json ) 
		{
			var enchant_vo = new EnchantVO();
			// Both keys are optional; when one is missing the field keeps the EnchantVO default.
			if (json.Keys.Contains("item")) {
				enchant_vo.itemVO = BuildItemVO( json[ "item"]);
			}
			if (json.Keys.Contains("enchant_info")) {
				enchant_vo.enchant_infoVO = BuildEnchantInfoVOs( json[ "enchant_info" ] );
			}
			return enchant_vo;
		}

		// エンチャント詳細情報一覧作成
		public List<EnchantInfoVO> BuildEnchantInfoVOs( JsonData json )
		{
			var enchant_vos = new List<EnchantInfoVO>();
			for ( int i = 0; i < json.Count; i++ ) {
				enchant_vos.Add( BuildEnchantInfoVO( json[ i ] ) );
			}
			return enchant_vos;
		}
		// エンチャント詳細情報作成
		EnchantInfoVO BuildEnchantInfoVO( JsonData json ) 
		{
			var enchant_vo = new EnchantInfoVO();
			json2vo( enchant_vo, json );
			return enchant_vo;
		}
	}
}
