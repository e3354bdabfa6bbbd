/*
 * Wraps the compose endpoints: reading an item count, listing material units for a base unit,
 * previewing a merge with Confirm and performing it with Compose. Each method sends its request
 * through the inherited loader and does its work in the response delegate, so callbacks run only
 * after the server replies. Returned units go through the unit proxy's BuildOrUpdateUnitVO so the
 * shared unit store matches the server.
 */
using System.Collections.Generic;
using Jalriren.VO;
using LitJson;
using Jalriren.Core;
using UniLinq;

namespace Jalriren.Proxy
{
	// 合成機能
	public class ComposeProxy : BaseProxy
	{
		// 合成情報を取得
		public void Info( System.Action<int> callback )
		{
			// The callback receives the server's "secret_item_quantity" value as an int.
			loader.GetJSON( "/api/composes/info.json", null, delegate( JsonData json )
			{
				int secretItemQuantity = ( int ) json[ "secret_item_quantity" ];
				callback( secretItemQuantity );
			}, null, null, true, true );
		}
		
		// 合成可能な素材ユニットのリストを取得
		public void Load( UnitVO baseUnit, System.Action<List<UnitVO>> callback )
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add( "base_unit_id", baseUnit.id.ToString() );
			
			loader.GetJSON( "/api/composes.json", parameters, delegate( JsonData json )
			{
				List<UnitVO> resultUnitVOs = new List<UnitVO>();
				
				// An empty JSON array gives an empty list, and the callback still runs.
				for ( int i = 0; i < json.Count; i++ )
				{
					resultUnitVOs.Add( App.proxy.unitProxy.BuildOrUpdateUnitVO( json[ i ] ) );
				}
				
				callback( resultUnitVOs );
			}, null, null, true, true );
		}

		// 合成を確定
		public void Confirm( UnitVO baseUnitVO, List<UnitVO> materialUnitVOs, System.Action<UnitVO, int> callback )
		{
			JsonData parameters = new JsonData();
			parameters[ "base_unit_id" ] = baseUnitVO.id;
			parameters[ "material_unit_id" ] = new JsonData();
			
			foreach ( UnitVO materialUnitVO in materialUnitVOs )
			{
				parameters[ "material_unit_id" ].Add( materialUnitVO.id );
			}

			// Summed before the request so the delegate uses the bonuses the materials had when
			// Confirm was called.
			var totalMaterialBonus = materialUnitVOs.Sum(vo => vo.bonus_total);
			loader.PostJSON( "/api/composes/confirm.json", parameters, delegate( JsonData json )
			{
				// 返されたユニットを保存
				UnitVO resultUnitVO = App.proxy.unitProxy.BuildOrUpdateUnitVO( json[ "unit" ] );
				// Overwrites the built unit's max_hp and max_mp with the c_max_ fields, then
				// UpdateTotalStatus runs so it sees the new values.
				resultUnitVO.max_hp = ( int ) json[ "unit" ][ "c_max_hp" ];
				resultUnitVO.max_mp = ( int ) json[ "unit" ][ "c_max_mp" ];
				resultUnitVO.UpdateTotalStatus();
			
				// 成長ボーナスを足した経験値量を保存
				int meritExpBonus = ( int ) json[ "merit_exp_bonus" ];
				// The preview bonus is worked out locally and capped: base 40 plus materials 30
				// and 50 gives 120, cut to 100 when bonus_total_cap is 100.
				resultUnitVO.bonus_total = baseUnitVO.bonus_total + totalMaterialBonus;
				if (resultUnitVO.bonus_total > resultUnitVO.bonus_total_cap) {
					resultUnitVO.bonus_total = resultUnitVO.bonus_total_cap;
				}
				
				callback( resultUnitVO, meritExpBonus );
			}, null, false, null, true, true );
		}

		// 合成
		public void Compose( UnitVO baseUnitVO, List<UnitVO> materialUnitVOs, bool isSuperCompose, System.Action<UnitVO> callback )
		{
			JsonData parameters = new JsonData();
			parameters[ "base_unit_id" ] = baseUnitVO.id;
			parameters[ "material_unit_id" ] = new JsonData();
			
			foreach ( UnitVO materialUnitVO in materialUnitVOs )
			{
				parameters[ "material_unit_id" ].Add( materialUnitVO.id );
			}
			// Sends isSuperCompose to the server as the use_item flag.
			parameters[ "use_item" ] = isSuperCompose;

			loader.PostJSON( "/api/composes.json", parameters, delegate( JsonData json )
			{
				// 返されたユニットを保存
				UnitVO resultUnitVO = App.proxy.unitProxy.BuildOrUpdateUnitVO( json );
				
				// 消費した素材ユニットを削除
				foreach ( UnitVO materialUnitVO in materialUnitVOs )
				{
					App.proxy.unitProxy.RemoveUnitVO( materialUnitVO );
				}
				App.proxy.unitProxy.UpdateUnitVO( json );
				
				callback( resultUnitVO );
			}, null, false, null, true, true );
		}
	}
}
