/*
 * Keeps the client's cached inventory in App.core in step with the server and answers counting
 * questions from that cache. LoadInventory fetches a full snapshot, and UpdateInventoryVO rebuilds
 * the cellar, bag, important items, trades and souls from it, clearing each collection before
 * refilling it. The operations send a code and count, or an equipment type and id. Item trashes
 * reload the whole inventory before calling back, while moves and equipment trashes call back at
 * once and leave the cache as it was. The count and lookup helpers read only the cached
 * collections, so they reflect the last load or update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy {
  //インベントリのやりとり
  public class InventoryProxy : BaseProxy {
    public InventoryProxy() { }

    // インベントリのロード
    public void LoadInventory(Action callback) {
      // No error handler is passed here, so if the request fails, this method never invokes the
      // callback.
      loader.GetJSON (
        "/api/inventories.json", null,
        delegate(LitJson.JsonData json) {
          // The cache is rebuilt before the callback runs, so the callback and anything it
          // triggers read the fresh state.
          UpdateInventoryVO( json );
          callback();
        }
      );
    }
    public void UpdateInventoryVO(LitJson.JsonData json) {
      // Each section is replaced from its own key of the same response. GetItemTotalNum combines
      // the bag, cellar, important items and trades, so once this returns those totals all come
      // from one snapshot.
      UpdateCellarVO( json["cellar"] );
      UpdateBagVO( json["bag"] );
      UpdateImportantItemVOs( json["important_items"] );
      UpdateCurrentTradeVOs( json["trades"] );
      UpdateSoulItemVOs( json["souls"] );
    }

    // イベントリ操作処理
    // バッグを倉庫に移動する
    public void PubBagItemsToCellarBag(int item_code ,int count, Action callback, Action error_callback = null) {
      // On success only the callback runs. The cached bag and cellar keep their old contents until
      // the next LoadInventory or UpdateInventoryVO.
      LitJson.JsonData postData = new LitJson.JsonData();
      postData["code"] = item_code;
      postData["count"] = count;
      loader.PostJSON("/api/inventories/put_bag_items_to_cellar.json", postData,
         delegate(LitJson.JsonData json) {
           callback();
         },
         delegate(UnityEngine.WWW www) {
           // The error callback is optional; when it is null, a failure invokes nothing.
           if(error_callback != null) error_callback();
         }
      );
    }
    public void PubCellearItemsToBag(int item_code, int count, Action callback, Action error_callback = null) {
      LitJson.JsonData postData = new LitJson.JsonData();
      postData["code"] = item_code;
      postData["count"] = count;
      loader.PostJSON("/api/inventories/put_cellar_items_to_bag.json", postData,
                      delegate(LitJson.JsonData json) {
                        callback();
                      },
                      delegate(UnityEngine.WWW www) {
                        if(error_callback != null) error_callback();
                      }
                      );
    }
    public void PubAllBagItemsToCellar(Action callback, Action error_callback = null) {
      // No body is posted, so the server alone decides which bag items move. The callback receives
      // no data.
      loader.PostJSON("/api/inventories/put_all_item_to_celler.json", null,
                      delegate(LitJson.JsonData json) {
                        callback();
                      },
                      delegate(UnityEngine.WWW www) {
                        if(error_callback != null) error_callback();
                      }
                      );
    }

    //アイテム破棄
    public void TrashItemsInBag(int item_code, int count, Action callback, Action error_callback = null) {
      LitJson.JsonData postData = new LitJson.JsonData();
      postData["code"] = item_code;
      postData["count"] = count;
      loader.PostJSON("/api/inventories/trash_items_in_bag.json", postData,
                      delegate(LitJson.JsonData json) {
                        // Unlike the move calls, item trashing reloads the whole inventory first,
                        // so the callback already sees the reduced counts.
                        LoadInventory(callback);
                      },
                      delegate(UnityEngine.WWW www) {
                        if(error_callback != null) error_callback();
                      }
                      );
    }

    //アイテム破棄（倉庫）
    public void TrashItemsInCellar(int item_code, int count, Action callback, Action error_callback = null) {
      LitJson.JsonData postData = new LitJson.JsonData();
      postData["code"] = item_code;
      postData["count"] = count;
      loader.PostJSON("/api/inventories/trash_items_in_cellar.json", postData,
                      delegate(LitJson.JsonData json) {
                        LoadInventory(callback);
                      },
                      delegate(UnityEngine.WWW www) {
                        if(error_callback != null) error_callback();
                      }
                      );
    }
    //大切なアイテム破棄
    public void TrashImportantItems(int item_code, int count, Action callback, Action error_callback = null) {
      LitJson.JsonData postData = new LitJson.JsonData();
      postData["code"] = item_code;
      postData["count"] = count;
      loader.PostJSON("/api/inventories/trash_important_items.json", postData,
                      delegate(LitJson.JsonData json) {
                        LoadInventory(callback);
                      },
                      delegate(UnityEngine.WWW www) {
                        if(error_callback != null) error_callback();
                      }
                      );
    }

    //箱庭置物破棄
    public void TrashGardenObjectItems(int item_code, int count, Action callback, Action error_callback = null) {
      LitJson.JsonData postData = new LitJson.JsonData();
      postData["code"] = item_code;
      postData["count"] = count;
      loader.PostJSON("/api/inventories/trash_garden_object_items.json", postData,
                      delegate(LitJson.JsonData json) {
                        LoadInventory(callback);
                      },
                      delegate(UnityEngine.WWW www) {
                        if(error_callback != null) error_callback();
                      }
                      );
    }

    //装備アイテム破棄
    public void TrashEquipment(int type , int equipment_id, Action callback, Action error_callback = null) {
      // Equipment is named by type and id rather than by code and count. Success calls back
      // without touching the cellar lists or all_equipmentVOs, so the trashed piece stays cached
      // until a reload or RemoveEquipVoFromCellar.
      LitJson.JsonData postData = new LitJson.JsonData();
      postData["type"] = type;
      postData["id"] = equipment_id;
      loader.PostJSON("/api/inventories/trash_equipment.json", postData,
                      delegate(LitJson.JsonData json) {
                        callback();
                      },
                      delegate(UnityEngine.WWW www) {
                        if(error_callback != null) error_callback();
                      }
                      );
    }

    //所持装備情報を取得
    public void LoadAllEquipments(Action callback, Action error_callback = null) {
      loader.GetJSON(
                     "/api/inventories/all_equipments.json", null,
                     delegate(LitJson.JsonData json) {
                       // The existing list is cleared and reused rather than replaced, so code
                       // that holds a reference to it sees the new contents.
                       if(App.core.all_equipmentVOs != null) {
                         App.core.all_equipmentVOs.Clear();
                       }
                       else {
                         App.core.all_equipmentVOs = new List<EquipmentVO>();
                       }

                       // The response is a top-level array, with one equipment record per element.
                       for (int i = 0; i < json.Count; i++) {
                         LitJson.JsonData rowData = json[i];
                         App.core.all_equipmentVOs.Add(BuildEquipmentVO(rowData));
                       }

                       callback();
                     },
                       delegate(UnityEngine.WWW www) {
                         if (error_callback != null) error_callback();
                       }
                     );
    }


    //バッグ情報 更新 一つだけ
    public void UpdateBagItemVO(LitJson.JsonData json) {
      // An entry with the same id is replaced in place, keeping its position; otherwise the item
      // is appended. Entries that share a code but have different ids stay separate, which is why
      // the count helpers sum over every match.
      ItemVO itemVO = BuildItemVO(json);
      bool isExists = false;
      for (int i = 0; i < App.core.bagVO.itemVOs.Count; i++) {
        ItemVO oldBagItemVO = App.core.bagVO.itemVOs[i];
        if (oldBagItemVO.id == itemVO.id) {
          App.core.bagVO.itemVOs[i] = itemVO;
          isExists = true;
          break;
        }
      }
      if (!isExists) {
        App.core.bagVO.itemVOs.Add(itemVO);
      }
    }

    // バッグ情報 更新
    void UpdateBagVO(LitJson.JsonData json) {
      BagVO bagVO = App.core.bagVO;
      // Clearing first makes the response the full contents of the list, while the BagVO object
      // itself is kept.
      bagVO.itemVOs.Clear();
      json2vo( bagVO, json );

      // 0 アイテムは表示しない
      LitJson.JsonData itemsJson = null;
      // The list that leaves out zero-count items is preferred. When that key is missing, "items"
      // is used, and zero-count entries are then cached too.
      if (json.Keys.Contains("items_without_zero")) {
        itemsJson = json["items_without_zero"];
      }
      else {
        // Apiの切り替わりのタイミンクで対策する
        itemsJson = json["items"];
      }

      for (int i = 0; i < itemsJson.Count; i++) {
        bagVO.itemVOs.Add( BuildItemVO( itemsJson[i] ) );
      }
    }

    public ItemVO FindItemFromBag(int code) {
      // Returns the first entry with this code, or null when there is none. GetItemNumFromBag, by
      // contrast, sums every entry with the code.
      return App.core.bagVO.itemVOs.Where( vo=>vo.code == code ).FirstOrDefault();
    }
    public ItemVO FindItemFromCellar(int code) {
      return App.core.cellarVO.itemVOs.Where(vo=>vo.code == code).FirstOrDefault();
    }

    // 倉庫情報を最新に
    void UpdateCellarVO(LitJson.JsonData json) {
      CellarVO cellarVO = App.core.cellarVO;
      // All seven lists are emptied so that every section of the response is taken as the whole
      // truth.
      cellarVO.weaponVOs.Clear();
      cellarVO.armorVOs.Clear();
      cellarVO.shieldVOs.Clear();
      cellarVO.armVOs.Clear();
      cellarVO.lowerPartVOs.Clear();
      cellarVO.accessoryVOs.Clear();
      cellarVO.itemVOs.Clear();

      json2vo( cellarVO , json );
      int j;

      // These lists are the ones FindEquipVOs picks by type: weapons 1, shields 2, armors 3, arms
      // 4, lower parts 5 and accessories 6.
      LitJson.JsonData weaponsJson = json["weapons"];
      for (j = 0; j < weaponsJson.Count; j++) {
        cellarVO.weaponVOs.Add( BuildEquipmentVO( weaponsJson[j] ) );
      }

      LitJson.JsonData shieldsJson = json["shields"];
      for (j = 0; j < shieldsJson.Count; j++) {
        cellarVO.shieldVOs.Add( BuildEquipmentVO( shieldsJson[j] ) );
      }

      LitJson.JsonData armorsJson = json["armors"];
      for (j = 0; j < armorsJson.Count; j++) {
        cellarVO.armorVOs.Add( BuildEquipmentVO( armorsJson[j] ) );
      }

      LitJson.JsonData armsJson = json["arms"];
      for (j = 0; j < armsJson.Count; j++) {
        cellarVO.armVOs.Add( BuildEquipmentVO( armsJson[j] ) );
      }

      LitJson.JsonData lowerPartsJson = json["lower_parts"];
      for (j = 0; j < lowerPartsJson.Count; j++) {
        cellarVO.lowerPartVOs.Add( BuildEquipmentVO( lowerPartsJson[j] ) );
      }

      LitJson.JsonData accessoriesJson = json["accessories"];
      for (j = 0; j < accessoriesJson.Count; j++) {
        cellarVO.accessoryVOs.Add( BuildEquipmentVO( accessoriesJson[j] ) );
      }

      // 0 アイテムは表示しない
      LitJson.JsonData itemsJson = null;
      if (json.Keys.Contains("items_without_zero")) {
        itemsJson = json["items_without_zero"];
      }
      else {
        // Apiの切り替わりのタイミンクで対策する
        itemsJson = json["items"];
      }

      for (j = 0; j < itemsJson.Count; j++) {
        cellarVO.itemVOs.Add( BuildItemVO( itemsJson[j] ) );
      }
    }
    public void AddEquipVoTOCellar( EquipmentVO equipVO ) {
      // Only the cached cellar list matching the equipment's type is changed; no request is sent.
      List<EquipmentVO> equipVOs = FindEquipVOs( equipVO );
      equipVOs.Add( equipVO );
    }
    public void RemoveEquipVoFromCellar( EquipmentVO equipVO ) {
      List<EquipmentVO> equipVOs =  FindEquipVOs( equipVO );
      // Removes the first entry equal to equipVO; if nothing matches, the list is unchanged.
      equipVOs.Remove( equipVO );
    }
    List<EquipmentVO> FindEquipVOs (EquipmentVO equipVO) {
      CellarVO vo = App.core.cellarVO;

      List<EquipmentVO> equipVOs = null;
      // Only types 1 to 6 are mapped; any other type makes this return null.
      switch(equipVO.type) {
      case 1:
        equipVOs = vo.weaponVOs;
        break;
      case 2:
        equipVOs = vo.shieldVOs;
        break;
      case 3:
        equipVOs = vo.armorVOs;
        break;
      case 4:
        equipVOs = vo.armVOs;
        break;
      case 5:
        equipVOs = vo.lowerPartVOs;
        break;
      case 6:
        equipVOs = vo.accessoryVOs;
        break;
      }
      return equipVOs;
    }
    //大切なアイテムの情報
    void UpdateImportantItemVOs(LitJson.JsonData items) {
      App.core.importantItemVOs.Clear();
      for (int i = 0; i < items.Count; i++) {
        App.core.importantItemVOs.Add( BuildItemVO(items[i]) );
      }
    }

    // Tradeに出品中のアイテム情報
    void UpdateCurrentTradeVOs(LitJson.JsonData json) {
      App.core.currentTradeVOs.Clear();
      // The list is replaced by a new one built by the trade proxy, so a reference to the old list
      // taken elsewhere does not see the update.
      App.core.currentTradeVOs = App.proxy.tradeProxy.BuildTradeVOs(json);
    }

    //ソウルアイテム情報
    void UpdateSoulItemVOs(LitJson.JsonData items) {
      App.core.soulItemVOs.Clear();
      for (int i = 0; i < items.Count; i++) {
        App.core.soulItemVOs.Add( BuildItemVO(items[i]) );
      }
    }

    // passing in a_code as a param, fetch total count of the category, bag, cellar, important item
    public int GetItemTotalNum(int a_code)
    {
      int total = 0;

      // try to fetch out of three places the a_code, and then loop to get the total count
      total += GetItemNumFromBag( a_code );
      total += GetItemNumFromCellar( a_code );
      total += GetItemNumFromImportant( a_code );
      // Only trade listings whose exhibit_type is ITEM count. For example, bag 3, cellar 5,
      // important 0 and one listing of num 2 give 10, while GetItemTotalNumWithoutTrade gives 8.
      for (int i = 0; i < App.core.currentTradeVOs.Count; i++)
      {
        if(App.core.currentTradeVOs[i].exhibit_type != (int)ExhibitType.ITEM){
          continue;
        }
        if (App.core.currentTradeVOs[i].exhibit_code == a_code)
        {
          total += App.core.currentTradeVOs[i].num;
        }
      }

      return total;
    }

    // passing in a_code as a param, fetch total count without trade of the category, bag, cellar, important item
    public int GetItemTotalNumWithoutTrade(int a_code)
    {
      int total = 0;

      // try to fetch out of three places the a_code, and then loop to get the total count
      total += GetItemNumFromBag( a_code );
      total += GetItemNumFromCellar( a_code );
      total += GetItemNumFromImportant( a_code );

      return total;
    }

    // fetch count of Item from Bag
    public int GetItemNumFromBag(int a_code)
    {
      // Sums num over all matching entries; the result is 0 when there is none.
      return App.core.bagVO.itemVOs.Where( vo=>vo.code == a_code ).Sum( vo=>vo.num );
    }

    // fetch count of Item from Cellar
    public int GetItemNumFromCellar(int a_code)
    {
      return App.core.cellarVO.itemVOs.Where( vo=>vo.code == a_code ).Sum( vo=>vo.num );
    }

    // fetch count of Item from Important Item List
    public int GetItemNumFromImportant(int a_code)
    {
      return App.core.importantItemVOs.Where( vo=>vo.code == a_code ).Sum( vo=>vo.num );
    }

    // fetch count of Item from Soul Item List
    public static int GetItemNumFromSoul(int a_code)
    {
      // Unlike the other count helpers, this is static, yet it reads the same global App.core
      // state.
      return App.core.soulItemVOs.Where( vo=>vo.code == a_code ).Sum( vo=>vo.num );
    }

    // fetch if we have that Item in certain category by a_item_type
    public bool HasItemByItemType (int a_item_type)
    {
      bool isExist = false;
      // Joins the bag, cellar and important items into a temporary list; souls and trades are not
      // checked.
      List<ItemVO> list = new List<ItemVO>();

      list.AddRange(App.core.bagVO.itemVOs);
      list.AddRange(App.core.cellarVO.itemVOs);
      list.AddRange(App.core.importantItemVOs);
      isExist = list.Any(vo => vo.item_type == a_item_type);

      return isExist;
    }

    // passing in a a_equipmentVO as a param , is to fetch the count of this a_equipmentVO
    public int GetEquipmentNum (EquipmentVO a_equipmentVO)
    {
      // Counts the entries in all_equipmentVOs with the same type and code, one per owned piece.
      // The list is created by LoadAllEquipments when it is null.
      int num = App.core.all_equipmentVOs.Where(vo => vo.type == a_equipmentVO.type && vo.code == a_equipmentVO.code).Count();
      return num;
    }

    // passing in the use_soul_code and use_soul_num to fetch out if we have enough souls
    public bool HasEnoughSoul(int use_soul_code, int use_soul_num)
    {
      bool hasEnoughSoul = false;

      // Only the first soul entry with the code is checked. Holding 4, a request for 5 gives false
      // and a request for 4 gives true; with no entry the result is false.
      foreach( var item in App.core.soulItemVOs )
      {
        if( item.code == use_soul_code )
        {
          if(use_soul_num <= item.num)
          {
            hasEnoughSoul = true;
          }
          break;
        }
      }
      return hasEnoughSoul;
    }

    //fetch the soul name
    public string GetSoulName(int code) {
      // The code is used directly as the key or index into soulItemMasters.
      return App.core.gameInfoVO.soulItemMasters[code].name;
    }

    public bool IsBagFull() {
      // Zero or negative free space both count as full.
      return App.core.bagVO.free_space <= 0;
    }
  }
}
