/*
 * Sends item-use requests to one endpoint, with a different payload for each kind of target, and
 * refreshes the related cached state before reporting back. Each success handler reloads the
 * inventory through the inventory proxy before calling the caller's callback, so item counts are
 * current when it runs. Uses on the player and item packs also reload the player's own data before
 * the callback.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;

namespace Jalriren.Proxy {
  //アイテムを使うやりとり
  public class ItemProxy : BaseProxy {
    public ItemProxy() { }

    // アイテムをユニットに使う
    public void UseToUnit(ItemVO itemVO, UnitVO unitVO, System.Action<int, LevelUpResultUnitVO> callback, int useNum = 1) {
      // When no unit is given, -1 is sent as unit_id.
      int uniy_id = -1;
      if (unitVO != null) {
        uniy_id = unitVO.id;
      }

      JsonData postData = new JsonData();
      JsonData unit_params = new JsonData();
      postData["code"] = itemVO.code;
      unit_params["unit_id"] = uniy_id;
      postData["item_params"] = unit_params;
      postData["item_num"] = useNum;

      loader.PostJSON (
        "/api/items/use.json", postData,
                       delegate(LitJson.JsonData json) {
                         LevelUpResultUnitVO vo = null;
                         if (json.Keys.Contains("units")) {
                           App.proxy.unitProxy.UpdateUnitVOs(json["units"], false);
                         }

                         if (json.Keys.Contains("level_up_info")) {
                           vo = BuildLevelUpResultUnitVO(json["level_up_info"], unitVO);
                         }

                         //そうだ。大切なアイテムであることうから、こちらも伴てしてあげる。
                         App.proxy.inventoryProxy.LoadInventory( delegate() {
                           int exp = 0;
                           if (json.Keys.Contains("exp")) {
                             exp = (int)json["exp"];
                           }
                           callback (exp, vo);
                         }
                         );
                       }
      );
    }

    // プレイヤーを対して使う
    public void UseToPlayer(ItemVO a_itemVO, System.Action callback) {
      JsonData postData = new JsonData();
      postData["code"] = (int)a_itemVO.code;

      loader.PostJSON (
                       "/api/items/use.json", postData,
                       delegate(LitJson.JsonData json) {
                         App.proxy.inventoryProxy.LoadInventory( delegate() {
                           // Field buffs are requested without waiting for them, so the LoadSelf
                           // callback may run before the buffs arrive.
                           if (a_itemVO.item_type == (int)ItemType.LUCK_UP || a_itemVO.item_type == (int)ItemType.DROP_UP) {
                             //フィールド効果のバフをとってくる。
                             App.proxy.playerProxy.LoadFieldBuffs();
                           }
                           //合わせて、プレイヤーの情報も変更しておく
                           App.proxy.playerProxy.LoadSelf(callback);
                         }
                         );
                       });
    }

    // 使うとアイテムをもらえるタイプのものの処理
    public void UseItemPack(ItemVO itemVO, System.Action<Dictionary<ItemVO, int>> callback) {
      JsonData postData = new JsonData();
      postData["code"] = itemVO.code;

      loader.PostJSON (
        "/api/items/use.json", postData,
                       delegate(LitJson.JsonData json) {
                         // Stays an empty dictionary when the response has no items list.
                         Dictionary<ItemVO, int> result = new Dictionary<ItemVO, int>();
                         if (json.Keys.Contains("items")) {
                           result = BuildItemPackResult(json["items"]);
                         }

                         //合わせて、プレイヤーの情報も変更しておく
                         App.proxy.inventoryProxy.LoadInventory( delegate() {
                           App.proxy.playerProxy.LoadSelf(delegate() {
                             callback(result); });
                         }
                         );
                       });
    }

    public Dictionary<ItemVO, int> BuildItemPackResult(JsonData json) {
      Dictionary<ItemVO, int> result = new Dictionary<ItemVO, int>();
      for (int k = 0; k < json.Count; k++) {
        // Each entry holds an item master and a count, and each is keyed by a newly built ItemVO.
        ItemVO itemVO = BuildItemVO(json[k]["item_master"]);
        int count = (int)json[k]["count"];
        result.Add(itemVO, count);
      }
      return result;
    }
  }
}
