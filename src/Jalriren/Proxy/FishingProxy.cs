/*
 * Requests the fishing state and performs a fishing attempt. Each response refreshes the current
 * field's fishing list through the field proxy. A fishing result then goes either to a battle
 * handler or, after an inventory reload, to the normal callback.
 */
using UnityEngine;
using System;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;


namespace Jalriren.Proxy
{
    public class FishingProxy : BaseProxy
    {
        //釣り情報取得
        public void Info(Action callback)
        {
            loader.GetJSON("/api/fishings/info.json", null, (json) =>
            {
                App.proxy.fieldProxy.UpdateFishingInfo(json["fishing_info"]);

                callback();
            });
        }

        //釣る
        public void Fish(FishingVO fishingVO, Action<FishingResultVO> callback, Action<FishingResultVO, JsonData> battleCallback, AppLoader.ErrorCallback error_callback)
        {
            JsonData param = new JsonData();

            loader.PostJSON("/api/fishings/" + fishingVO.id.ToString() + "/fish.json", param, (json) =>
            {
                // Party units are reloaded before anything else in the response is handled, so
                // both outcomes see the updated party.
                App.proxy.unitProxy.LoadSelfPartyUnits(() =>
                {
                    App.proxy.fieldProxy.UpdateFishingInfo(json["fishing_info"]);

                    //戦闘
                    FishingResultVO resultVO = BuildFishingResult(json["result"]);

                    // On a battle, the raw battle JSON goes to battleCallback and the inventory is
                    // not reloaded here. Otherwise the inventory is reloaded before the result is
                    // delivered.
                    if (resultVO.battle_encount)
                    {
                        //戦闘は在庫更新を結果確認より後に行う。
                        battleCallback(resultVO, json["battle"]);
                    }
                    else
                    {
                        App.proxy.inventoryProxy.LoadInventory(() =>
                        {
                            callback(resultVO);
                        });
                    }
                });
            }, error_callback, false);

        }

        private FishingResultVO BuildFishingResult(JsonData json)
        {
            FishingResultVO vo = new FishingResultVO();

            json2vo(vo, json);

            // The item is optional. itemVO is only built when the result carries one.
            if (json["item"] != null)
            {
                vo.itemVO = BuildItemVO(json["item"]);
            }

            return vo;
        }
      }
}
