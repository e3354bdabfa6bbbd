/*
 * Wraps the cooking endpoints: loading recipes, starting, cancelling and finishing cooks, and
 * receiving their results. Every call that changes a cook (Cook, Cancel, Finish, Recieve) ends by
 * calling NotReceivedCooks, which replaces App.core.cookingVOs with the server's pending list
 * before the caller's callback runs. Recipes are built after the inventory reloads, so each
 * required stuff carries the current owned count and each recipe knows whether it can be cooked.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy
{
	// 合成機能
	public class CookingProxy : BaseProxy
	{
		// 合成レシピ情報を取得
		public void Load( System.Action<List<CookingRecipeVO>> callback )
		{
			// 合成レシピの素材で必要な所持数を正しく調べるために、先に所持アイテム一覧を再取得しておく。
			App.proxy.inventoryProxy.LoadInventory(() => {
				loader.GetJSON( "/api/cookings.json", null, delegate( JsonData json )
				{
					var recipes = BuildCookingRecipeVOs( json );
					callback( recipes );
				}, null, null, true, true );
			});
		}
		
		// 予約中の合成
		public void NotReceivedCooks( System.Action callback )
		{
			loader.GetJSON( "/api/cookings/not_received_cooks.json", null, delegate( JsonData json ) 
			{
				// 受け取りまち アイテムを更新
				App.core.cookingVOs.Clear();
				App.core.cookingVOs = BuildCookingVOs( json );	
				callback();
			}, null, null, true, true );
		}
		
		public void Cook( CookingRecipeVO recipe, System.Action callback )
		{
			JsonData parameters = new JsonData();
			parameters[ "code" ] = recipe.code;

			loader.PostJSON( "/api/cookings/cook.json", parameters, delegate( JsonData json ) 
			{
				// 予約中
				NotReceivedCooks( callback );
				
			}, null, false, null, true, true );

		}

		public void Cancel( CookingVO cooking, System.Action callback )
		{
			loader.PostJSON("/api/cookings/" + cooking.id + "/cancel.json", null, delegate( JsonData json ) 
			{
				NotReceivedCooks(callback);
			}, null, false, null, true, true);
		}

		public void Finish( CookingVO cooking, System.Action callback, bool use_item = false)
		{
			var param = new JsonData ();
			param ["use_item"] = use_item;
			loader.PostJSON( "/api/cookings/" + cooking.id + "/finish.json", param, delegate( JsonData json ) 
			{
				NotReceivedCooks(callback);
			}, null, false, null, true, true);
		}

		public void Recieve( CookingVO cooking, System.Action<CookingVO> callback, AppLoader.ErrorCallback error_callback )
		{
			loader.PostJSON( "/api/cookings/" + cooking.id + "/recieve.json", null, delegate( JsonData json ) 
			{
				var vo = BuildCookingVO( json );
				// The received cook is built from the response before the refresh, and the
				// callback gets it only after the pending list is reloaded.
				NotReceivedCooks( () => {
					callback( vo );
				});
			}, error_callback, false, null, true, true );
		}
		
		// 合成情報を生成
		public List<CookingVO> BuildCookingVOs( JsonData json )
		{
			List<CookingVO> resultVOs = new List<CookingVO>();

			for ( int i = 0; i < json.Count; i++ )
			{
				resultVOs.Add( BuildCookingVO( json[ i ] ) );
			}
			
			return resultVOs;
		}
		
		public CookingVO BuildCookingVO( JsonData json )
		{
			var cooking_vo = new CookingVO();
			json2vo( cooking_vo, json );
			// Each cook's itemVO comes from its after_item entry.
			cooking_vo.itemVO = BuildItemVO( json[ "after_item" ] );
			return cooking_vo;
		}
		
		// 合成レシピ一覧情報を生成
		private List<CookingRecipeVO> BuildCookingRecipeVOs( JsonData json )
		{
			List<CookingRecipeVO> resultVOs = new List<CookingRecipeVO>();

			for (int i = 0; i < json.Count; i++)
			{
				resultVOs.Add( BuildCookingRecipe( json[ i ] ) );
			}
			
			return resultVOs;
		}

		// 合成レシピ情報を生成
		private CookingRecipeVO BuildCookingRecipe( JsonData json )
		{
			var recipe_vo = new CookingRecipeVO();
			json2vo( recipe_vo, json );
			recipe_vo.itemVO = BuildItemVO( json[ "after_item" ] );

			var stuffsJson = json["required_stuffs"];
			for (int i = 0; i < stuffsJson.Count; ++i) {
				var vo = new CookingStuffVO();
				json2vo( vo, stuffsJson[ i ] );
				recipe_vo.required_stuffs.Add(vo);
			}

			// Stays true unless some stuff needs more than is owned: quantity 3 with 2 owned makes
			// the recipe not cookable; a recipe with no required stuffs is cookable.
			bool is_cooking = true;
			foreach (var vo in recipe_vo.required_stuffs) {
				vo.num = App.proxy.inventoryProxy.GetItemTotalNum( vo.code );
				if (vo.quantity > vo.num) { is_cooking = false;	}
			}
			recipe_vo.is_cooking = is_cooking;
			
			return recipe_vo;
		}
	}
}
