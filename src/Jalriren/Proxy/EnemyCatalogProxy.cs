/*
 * Reads the enemy catalog and lets the player claim catalog rewards one at a time or all at once.
 * Load builds a map from group code to a list of unique region names out of code_to_region_hash,
 * then gives each catalog the list for its group_code. The reward calls reload the inventory first
 * and update the player from the response before the callback runs. RewardsEnableCheck also stores
 * the flag in App.core.isCompleteEnemyCatalog.
 */
using System.Collections.Generic;
using Jalriren.Core;
using LitJson;
using Jalriren.VO;

namespace Jalriren.Proxy
{
	// 敵カタログ機能
	public class EnemyCatalogProxy : BaseProxy
	{
		// 敵カタログ情報を取得
		public void Load( AreaVO areaVO, System.Action<List<EnemyCatalogVO>> callback )
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			// With a null area no area_code is sent, so the request has no filter.
			if (areaVO != null) { parameters.Add( "area_code", areaVO.code.ToString() ); }
			
			
			loader.GetJSON( "/api/enemy_catalogs.json", parameters, json =>
			{
				// 敵のグループ情報を地域名に変換・追加する処理
				// ハッシュ配列を用意.
				var ht_enemyGroupNameList = new Dictionary<int, List<string>>();
				// jsonの要素の0番目 = コード, 1番目 = 地域名.
				for (int i = 0; i < json["code_to_region_hash"].Count; ++i) {
					int code = (int)json["code_to_region_hash"][i][0];
					if (!ht_enemyGroupNameList.ContainsKey(code)) {
						var newList = new List<string>();
						newList.Add(json["code_to_region_hash"][i][1].ToString());
						ht_enemyGroupNameList[code] = newList;
					} else {
						var addRegion = json["code_to_region_hash"][i][1].ToString();
						if (!ht_enemyGroupNameList[code].Contains(addRegion)) { 
							ht_enemyGroupNameList[code].Add(addRegion); 
						}
					}
				}
				// 敵カタログに地域名を追加.
				var enemy_catalog_vos = BuildEnemyCatalogs(json["catalogs"]);	
				for (int i = 0; i < enemy_catalog_vos.Count; ++i) {
					if (ht_enemyGroupNameList.ContainsKey(enemy_catalog_vos[i].group_code)) {
						// Catalogs that share a group_code are given the same list object, so
						// changing one catalog's region_names changes them all; catalogs with no
						// matching code keep their default.
						enemy_catalog_vos[i].region_names = ht_enemyGroupNameList[enemy_catalog_vos[i].group_code];
					}
				}
				callback(enemy_catalog_vos);
			});
		}
		
		/// <summary>
		/// サーバに報酬アイテムの受け取りを知らせる
		/// </summary>
		public void GainReward(EnemyCatalogVO a_EnemyCatalogVO, System.Action<EnemyCatalogVO> callback)
		{
			loader.PostJSON("/api/enemy_catalogs/" + a_EnemyCatalogVO.id + "/gain_reward.json", null, json => 
			{
				// アイテムの再取得
				App.proxy.inventoryProxy.LoadInventory( () => {
					var vo = BuildEnemyCatalog(json[ "catalog" ]);
					App.proxy.playerProxy.UpdateSelfPlayerVO( json[ "player" ] );
					
					callback( vo );
				} );
			}, null, false, null, true, true);
		}	

		/// <summary>
		/// サーバに報酬アイテムの一括受け取りを知らせる
		/// </summary>
		public void GainAllRewards(List<int> catalogIdsList, System.Action<List<EnemyCatalogVO>> callback)
		{
			var catalogIdsJson = new JsonData();
			var param = new JsonData();
			// Ids are sent as a JSON array in the order given.
			catalogIdsList.ForEach(id => catalogIdsJson.Add(id));
			param["catalog_ids"] = catalogIdsJson;

			loader.PostJSON("/api/enemy_catalogs/gain_all_rewards.json", param, json => 
			                {
				// アイテムの再取得
				App.proxy.inventoryProxy.LoadInventory( () => {
					App.proxy.playerProxy.UpdateSelfPlayerVO( json[ "player" ] );

					callback(BuildEnemyCatalogs( json[ "catalogs" ] ));
				} );
			}, null, false, null, true, true);
		}	

		// 未受け取りの報酬があるかチェック
		public void RewardsEnableCheck( System.Action<bool> callback ){
			loader.GetJSON( "/api/enemy_catalogs/rewards_enable_check.json", null, (JsonData json) => {
				var rewards_enable = (bool) json["rewards_enable"];
				// The flag is stored in the shared observable before the caller is told.
				App.core.isCompleteEnemyCatalog.Value = rewards_enable;
				callback(rewards_enable);
			});
		}
		
		// 敵カタログ情報を生成
		private List<EnemyCatalogVO> BuildEnemyCatalogs( JsonData json )
		{
			List<EnemyCatalogVO> resultVOs = new List<EnemyCatalogVO>();
			EnemyCatalogVO resultVO = null;
			
			for ( int i = 0; i < json.Count; i++ )
			{
				resultVO = BuildEnemyCatalog(json[ i ]);
				resultVOs.Add( resultVO );
			}
			
			return resultVOs;
		}

		private EnemyCatalogVO BuildEnemyCatalog( JsonData json )
		{
			EnemyCatalogVO resultVO = new EnemyCatalogVO();
			
			// Every field is read with a direct cast, so each key must be present with the right
			// JSON type; fields read through ToString accept any JSON type.
			resultVO.id								= ( int )		json[ "id" ];
			resultVO.name							= ( string )		json[ "name" ];
			resultVO.group_code						= ( int )		json[ "group_code" ];
			resultVO.graphic						= ( string )		json[ "graphic" ];
			resultVO.term							= ( int )		json[ "term" ];
			resultVO.total 							= ( int )		json[ "total" ];
			resultVO.require_count					= ( string )		json[ "require_count" ].ToString();
			resultVO.reward_id						= ( string )		json[ "reward_id" ].ToString();
			resultVO.reward_type					= ( string )		json[ "reward_type" ].ToString();
			resultVO.reward_name					= ( string )		json[ "reward_name" ].ToString();
			resultVO.reward_num						= ( string )		json[ "reward_num" ].ToString();
			resultVO.reward_rarity					= ( int )		json[ "reward_rarity" ];
			resultVO.reward_icon_path				= ( string )		json[ "reward_icon_path" ].ToString();
			resultVO.reward_equipment_equipment_type = ( int )		json[ "reward_equipment_equipment_type" ];
			resultVO.reward_equipment_type			= ( int )		json[ "reward_equipment_type" ];
			resultVO.rewardable						= ( bool )		json[ "rewardable" ];
			resultVO.completed						= ( bool )		json[ "completed" ];
			resultVO.description					= ( string )		json[ "description" ];		
			resultVO.size							= ( string )		json[ "size" ];		
			resultVO.sort_order					= ( int )		json[ "sort_order" ];
			
			return resultVO;
		}
	}
}
