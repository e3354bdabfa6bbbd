/*
 * Wraps the quest endpoints for listing, accepting, cancelling and completing quests, and keeps
 * the player's current quest count and related local data in step. Most actions chain a follow-up:
 * Accept reloads the NPC's quest list, while Cancel and the Complete methods reload the current
 * quests. Completion first waits for NewArrival and refreshes the player before the final
 * callback. CompleteWithCheckItemLimitOver asks for confirmation when CheckLimitQuantity finds
 * that a reward would pass an item or soul limit. BuildExpeditionResultVO turns per-unit
 * experience data from a completion reply into level-up results.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;

namespace Jalriren.Proxy
{
    public class QuestProxy : BaseProxy
    {
        public QuestProxy()
        {
        }

        public void LoadQuests(int npc_code, Action<List<QuestVO>, int> callback)
        {
            JsonData param = new JsonData();
            param["npc_code"] = npc_code;

            loader.PostJSON("/api/quests/npc.json", param, (json) =>
            {
                // The reply's quest count is stored before the callback, and npc_code is handed
                // back unchanged so a caller can tell which NPC's list arrived.
                UpdateCurrentQuestCount((int)json["current_quest_count"]);

                callback(BuildQuestVOs(json["quests"]), npc_code);
            }, null, false, null, true, true);

        }

        // 現在クエストリスト
        public void LoadCurrentQuests(Action<List<QuestVO>> callback)
        {
            //Open Modal
            var modal = WindowModal.Build();
            // The modal is attached to the window manager and shown before the request; on success
            // it is hidden just before the callback.
            modal.transform.SetParent(WindowManager.instance.transform, false);
            modal.Show(null);

            loader.GetJSON("/api/quests/current.json", null, (json) =>
            {
                UpdateCurrentQuestCount((int)json["current_quest_count"]);
                var _vos = BuildQuestVOs(json["quests"]);
                modal.Hide();
                callback(_vos);
            }, null, null, true, true);
        }

        // クエストを受注
        public void Accept(int quest_id, int npc_code, Action<List<QuestVO>, StoryVO> callback)
        {
            JsonData param = new JsonData();
            param["npc_code"] = npc_code;

            // The quest id goes into the path and the NPC code into the body; "story" in the reply
            // is optional.
            loader.PostJSON("/api/quests/"+quest_id.ToString()+"/accept.json", param, (json) =>
            {
                StoryVO storyVO = null;
                if (json.Keys.Contains("story"))
                {
                    storyVO = BuildStoryVO(json["story"]);
                }
                // The callback receives the NPC's freshly reloaded quest list rather than data
                // from the accept reply.
                LoadQuests(npc_code, (List<QuestVO> q, int code) =>
                {
                    callback(q, storyVO);
                });
            }, null, false, null, true, true);
        }

        //クエスト放棄
        public void Cancel(int quest_id, Action<List<QuestVO>> callback)
        {
            loader.PostJSON("/api/quests/"+quest_id.ToString()+"/cancel.json", null, (json) =>
            {
                // After cancelling, the current quests are reloaded, which also shows the modal
                // and refreshes the quest count.
                LoadCurrentQuests((List<QuestVO> q) =>
                {
                    callback(q);
                });
            }, null, false, null, true, true);
        }

        public void Complete(int quest_id, Action<StoryVO> callback)
        {
			loader.PostJSON("/api/quests/"+quest_id.ToString()+"/complete.json", null, (json) =>
            {
                // All following steps wait for NewArrival, whose result is not used here.
                App.proxy.playerProxy.NewArrival((NewArrivalVO vo) =>
                {
                    StoryVO storyVO = null;
                    if (json.Keys.Contains("story"))
                    {
                        storyVO = BuildStoryVO(json["story"]);
                    }

                    App.proxy.playerProxy.UpdateSelfPlayerVO(json["player"]);
                    // The inventory and party reloads are started but not waited for, so the
                    // callback can run before they finish.
                    App.proxy.inventoryProxy.LoadInventory(() => { });
                    App.proxy.unitProxy.LoadSelfPartyUnits(() => { });

                    LoadCurrentQuests((List<QuestVO> q) =>
                    {
                        callback(storyVO);
                    });
                    
                });

   

            }, null, false, null, true, true);



        }

        public void UpdateItemQuests(Action callback)
        {
            // The reply body is ignored, and the callback runs once the request succeeds.
            loader.GetJSON("/api/quests/update_item_quests_achieved.json", null, (json) =>
            {
                callback();
            }, null, null, true, true);

            return;
        }

        /// <summary>
        /// This follows the same order as the other Complete overload and adds an expedition
        /// result, which is null when the reply has no "units".
        /// </summary>
        public void Complete(int quest_id, Action<StoryVO, ExpeditionResultVO> callback)
        {

			loader.PostJSON("/api/quests/"+quest_id.ToString()+"/complete.json", null, (json) =>
			{
				App.proxy.playerProxy.NewArrival((vo) =>
                {
                    StoryVO storyVO = null;
                    if (json.Keys.Contains("story"))
                    {
                        storyVO = BuildStoryVO(json["story"]);
                    }

                    App.proxy.playerProxy.UpdateSelfPlayerVO(json["player"]);
                    App.proxy.inventoryProxy.LoadInventory(() => { });
                    App.proxy.unitProxy.LoadSelfPartyUnits(() => { });

                    ExpeditionResultVO res = BuildExpeditionResultVO(json);

					LoadCurrentQuests((List<QuestVO> q) =>
					{
                        callback(storyVO, res);
                    });
                    
                });

   

            }, null, false, null, true, true);
        }

        public void CompleteWithCheckItemLimitOver(QuestVO questVO, Action<StoryVO, ExpeditionResultVO> callback, Action cancelCallback)
        {
            if (CheckLimitQuantity(questVO))
            {
                // The dialog appears only when a reward would pass a limit. "はい" completes the
                // quest, and "いいえ" runs cancelCallback without posting anything.
                WindowManager.OpenWithModal(YesNoWindow.Build("確認", "上限を超えてしまうアイテムまたは霊珠があります。\n超えた分は消えてしまいますがよろしいですか？",
                    () =>
                    {
                        Complete(questVO.id, callback);
                    }, cancelCallback, "はい", "いいえ", true), true);
            }
            else
            {
                Complete(questVO.id, callback);
            }
        }
        
        public void CompleteAll(Action<ExpeditionResultVO> callback)
        {
			// This completes every quest in one request, reads no story, and otherwise keeps the
			// order of Complete.
			loader.PostJSON("/api/quests/complete_all.json", null, (json) =>
            {

				App.proxy.playerProxy.NewArrival((vo) =>
				{
                    App.proxy.playerProxy.UpdateSelfPlayerVO(json["player"]);
                    App.proxy.inventoryProxy.LoadInventory(() => { });
                    App.proxy.unitProxy.LoadSelfPartyUnits(null);

                    ExpeditionResultVO res = BuildExpeditionResultVO(json);

					LoadCurrentQuests((List<QuestVO> q) =>
                    {
                        callback(res);
                    });

                });

   

            }, null, false, null, true, true);
        }

        private void UpdateCurrentQuestCount(int count)
        {
            // The count is written into the shared player VO; LoadQuests and LoadCurrentQuests
            // both call this.
            App.core.playerVO.current_quest_count = count;
        }

        public List<QuestVO> BuildQuestVOs(JsonData json)
        {
            List<QuestVO> vos = new List<QuestVO>();
            for (int i = 0; i < json.Count; ++i)
            {
                QuestVO vo = BuildQuestVO(json[i]);
                vos.Add(vo);
            }
            return vos;
        }

        private QuestVO BuildQuestVO(JsonData json)
        {
            QuestVO vo = new QuestVO();
            json2vo(vo, json);
            return vo;
        }

        private ExpeditionResultVO BuildExpeditionResultVO(JsonData json)
        {
            // Without "units", the method returns null rather than an empty result.
            if (!json.Keys.Contains("units")) return null;
            var res = new ExpeditionResultVO();
            for (int i = 0; i < json["units"].Count; ++i)
            {
                // The matching local unit, or null if none has the id, is passed to both
                // BuildOrUpdateUnitVO and BuildLevelUpResultUnitVO.
                UnitVO unitVO = App.core.unitVOs.FirstOrDefault((u) => u.id == (int)json["units"][i]["unit"]["id"]);
                App.proxy.unitProxy.BuildOrUpdateUnitVO(json["units"][i]["unit"], unitVO);
                LevelUpResultUnitVO vo = BuildLevelUpResultUnitVO(json["units"][i], unitVO);

                // The previous exp, exp-to-next and merit exp are required fields of each unit
                // JSON.
                vo.exp_old = (int)json["units"][i]["unit"]["exp_old"];
                vo.exp_next_old = (int)json["units"][i]["unit"]["exp_next_old"];
                vo.merit_exp_old = (int)json["units"][i]["unit"]["merit_exp_old"];

                res.levelUpResultUnitVOs.Add(vo);
            }
            // "total_exp" is optional, and res.exp keeps its default when it is absent.
            if (json.Keys.Contains("total_exp"))
            {
                res.exp = (int)json["total_exp"];
            }
            return res;
        }

        public bool CheckLimitQuantity(QuestVO vo)
        {
            // A limit of 0 means no cap. Example: 95 held plus 10 rewarded against a limit of 100
            // gives 105 > 100, so the check returns true.
            var item_num = App.proxy.inventoryProxy.GetItemTotalNum(vo.reward_item_code) + vo.reward_item_count;
            var item_limit = vo.reward_item_limit_quantity;

            var soul_num = InventoryProxy.GetItemNumFromSoul(vo.reward_soul_code) + vo.reward_soul_num;
            ItemVO itemVO;
            // A soul code missing from soulItemMasters gives a limit of 0, so no soul check is
            // made.
            var soul_limit = App.core.gameInfoVO.soulItemMasters.TryGetValue(vo.reward_soul_code, out itemVO) ? itemVO.limit_quantity : 0;

            if ((item_limit != 0 && item_num > item_limit) || (soul_limit != 0 && soul_num > soul_limit)) 
                return true;
            
            return false;
        }
    }
}
