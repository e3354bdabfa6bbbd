/*
 * Wraps the item-exchange API calls: fetching an NPC's exchange list, fetching the event exchange
 * data, and performing an exchange. The private builder methods turn responses into ExchangeItemVO
 * objects, each with a nested ExchangeItemMasterVO built from its "exchanges" object. The event
 * result is stored in App.core.eventQuestVO rather than passed to the callback. A completed
 * exchange reloads the inventory, and the player when the server asks, before the reward count is
 * reported.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
    public class ExchangeProxy : BaseProxy
    {
        public ExchangeProxy ()
        {
        }

        /// <summary>
        /// Sends npc_code as a parameter and expects the response to be a JSON array, which
        /// BuildExchangeItemVOs converts in order. callback is called without a null check.
        /// </summary>
        public void Load(int npcCode, Action<List<ExchangeItemVO>> callback) {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("npc_code", npcCode.ToString());
            loader.GetJSON("/api/item_exchanges/item_exchange_list.json", param,
                           json => {
                               callback(BuildExchangeItemVOs(json));
                           },
                           null, null, true, true);
        }

        /// <summary>
        /// The callback gets no arguments, so callers read the result from App.core.eventQuestVO.
        /// BuildEventQuestVO sets it before callback runs.
        /// </summary>
        public void LoadEventExchange(Action callback) {
            loader.GetJSON("/api/item_exchanges/event_item_exchange_list.json",null,
                           json => {
                               BuildEventQuestVO(json);
                               callback();
                           },
                           null, null, true, true);
        }

        /// <summary>
        /// The inventory is reloaded after every successful exchange, even when callback is null.
        /// The reward count is worked out only inside that reload's completion, so callback always
        /// fires after the inventory is current.
        /// </summary>
        public void Exchange(int code, int count, Action<int> callback) {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("code", code.ToString());
            param.Add("count", count.ToString());
            loader.GetJSON("/api/item_exchanges/exchange_item.json", param,
                           json => {
                               App.proxy.inventoryProxy.LoadInventory(() => {
                                   if(callback != null) {
                                       // reward_item_count is per exchange, so it is multiplied by
                                       // the requested count: 3 per exchange with count 4 gives
                                       // 12.
                                       int totalRewardItemCount = (int)json["exchanges"]["reward_item_count"]*count;
                                       // In this branch callback waits for LoadSelf to finish;
                                       // otherwise it fires right after the inventory reload.
                                       if ((Boolean)json["player_update_flag"]) {
                                           //プレイヤー情報の更新
                                           App.proxy.playerProxy.LoadSelf(() => {
                                               callback(totalRewardItemCount);
                                           });
                                       }
                                       else {
                                           callback(totalRewardItemCount);
                                       }
                                   }
                               });
                           },
                           null, null, true, true);
        }

        /// <summary>
        /// Expects an exchange_list array plus event_info and event_item objects. The built VO
        /// replaces any previous App.core.eventQuestVO and is also returned.
        /// </summary>
        private EventQuestVO BuildEventQuestVO(JsonData json)
        {
            EventQuestVO eventQuestVO = new EventQuestVO();
            ItemVO itemVO = new ItemVO();

            List<ExchangeItemVO> _exchangeItemVOs = new List<ExchangeItemVO>();
            for(int i = 0; i<json["exchange_list"].Count; i++){
                ExchangeItemVO exchangeItemVO = BuildExchangeItemVO(json["exchange_list"][i]);
                _exchangeItemVOs.Add(exchangeItemVO);
            }

            json2vo(eventQuestVO, json["event_info"]);
            json2vo(itemVO, json["event_item"]);

            eventQuestVO.exchange_list = _exchangeItemVOs;
            eventQuestVO.event_item_vo = itemVO;
            App.core.eventQuestVO = eventQuestVO;
            return eventQuestVO;
        }

        private List<ExchangeItemVO> BuildExchangeItemVOs(JsonData json) {
            List<ExchangeItemVO> exchangeItemVOs = new List<ExchangeItemVO>();
            for(int i=0; i<json.Count; i++) {
                ExchangeItemVO exchangeItemVO = BuildExchangeItemVO(json[i]);
                exchangeItemVOs.Add(exchangeItemVO);
            }
            return exchangeItemVOs;
        }

        private ExchangeItemVO BuildExchangeItemVO(JsonData json) {
            ExchangeItemVO vo = new ExchangeItemVO();
            json2vo(vo, json);
            
            // Each exchange entry carries its master data under "exchanges", which becomes a
            // separate nested VO on the entry.
            vo.exchangeItemMasterVO = BuildExchangeItemMasterVO(json["exchanges"]);
            
            return vo;
        }

        private ExchangeItemMasterVO BuildExchangeItemMasterVO(JsonData json) {
            ExchangeItemMasterVO vo = new ExchangeItemMasterVO();
            json2vo(vo, json);
            return vo;
        }
    }
}
