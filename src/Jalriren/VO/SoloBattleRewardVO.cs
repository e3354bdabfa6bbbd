/*
 * Parses a solo battle reward JSON payload into a field code, field experience and one RewardData
 * per point, then builds a map from each point code to a merged list of Reward entries. The
 * constructor reads "rewards" in order, and each RewardData passes through
 * ConvertRewardDataToRewardList, which turns nonzero money and exp into their own entries and
 * folds item drops together by code. Soul items are recognised by their code being a key of
 * App.core.gameInfoVO.soulItemMasters, so that data must be loaded before construction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
    /// <summary>
    /// ソロバトルの報酬者
    /// </summary>
    public class SoloBattleRewardVO
    {
        public readonly int field_code;
        public readonly int field_exp;
        public readonly List<RewardData> rewards;

        private Dictionary<int,List<Reward>> _pointCodeToRewardListMap;

        public SoloBattleRewardVO(JsonData json)
        {
            field_code = (int)json["field"]["code"];
            field_exp = (int)json["field_exp"];

            rewards = new List<RewardData>();
            for (var i = 0; i < json["rewards"].Count; i++)
            {
                var data = new RewardData(json["rewards"][i]);
                rewards.Add(data);
            }

            // Point codes must be unique: Dictionary.Add throws on a repeated code and the
            // constructor fails.
            pointCodeToRewardListMap = new Dictionary<int,List<Reward>>();
            foreach(var rewardData in rewards)
            {
                var rewardList = ConvertRewardDataToRewardList(rewardData);
                pointCodeToRewardListMap.Add(rewardData.pointCode, rewardList);
            }
        }

        public Dictionary<int,List<Reward>> pointCodeToRewardListMap
        {
            get { return this._pointCodeToRewardListMap; }
            private set { this._pointCodeToRewardListMap = value; }
        }

        private List<Reward> ConvertRewardDataToRewardList(RewardData data)
        {
            var rewardList = new List<Reward>();

            // A zero amount adds no entry, so a point with no money, no exp and no items maps to
            // an empty list.
            if (data.money != 0)
            {
                var reward = new Reward(Kind.money, data.money);
                rewardList.Add(reward);
            }

            if (data.exp != 0)
            {
                var reward = new Reward(Kind.exp, data.exp);
                rewardList.Add(reward);
            }

            // Matching is by code across the whole list. For example, soul item A dropped with num
            // 3 and then with num 2 ends as one entry of 5, while normal item B dropped twice ends
            // as one entry of 2, whatever its drop counts.
            foreach (var item in data.items)
            {
                if (rewardList.Any(r => r.code == item.code))
                {
                    var r = rewardList.First(rd => rd.code == item.code);
                    // Soul items add their drop count; other items add 1 per drop, matching their
                    // starting count of 1.
                    r.AddNum(r.kind == Kind.soul ? item.num : 1);
                }else
                {
                    Reward reward = null;
                    if (App.core.gameInfoVO.soulItemMasters.Keys.Contains(item.code))
                    {
                        reward = new Reward(Kind.soul, item.num, item.code, item.rarity);
                    }
                    else
                    {
                        // Non-soul items start at 1 and ignore item.num, so the count is the
                        // number of times the code appears.
                        reward = new Reward(Kind.item, 1, item.code, item.rarity);
                    }
                    rewardList.Add(reward);
                }
            }

            return rewardList;
        }

        #region inlcude class

        /// <summary>
        /// RewardData VO
        /// </summary>
        public class RewardData
        {
            public readonly int pointCode;
            public readonly int money;
            public readonly int exp;
            public readonly bool isTrasure;
            public readonly List<Item> items;

            public RewardData(JsonData json)
            {
                pointCode = (int)json["code"];
                money = (int)json["money"];
                exp = (int)json["exp"];

                items = new List<Item>();

                // Treasure records carry "reward_item_kind" and a single "item" object whose count
                // is under "num". Other records have an "item" array whose counts are under
                // "drop_num".
                if(json.Keys.Contains("reward_item_kind"))
                {
                    isTrasure = true;
                    // A null "item" on a treasure record leaves items empty, though isTrasure is
                    // still true.
                    if (json["item"] != null){
                        items.Add(new Item((int)json["item"]["code"], (int)json["item"]["num"], (int)json["item"]["rarity"]));
                    }
                }else
                {
                    for (var i = 0; i < json["item"].Count; i++)
                    {
                        items.Add(new Item((int)json["item"][i]["code"], (int)json["item"][i]["drop_num"], (int)json["item"][i]["rarity"]));
                    }
                }

            }
        }

        /// <summary>
        /// 報酬の種類
        /// </summary>
        public enum Kind
        {
            /// <summary>
            /// The explicit numeric values are kept as given.
            /// </summary>
            item = 1,
            money = 2,
            exp = 3,
            soul = 4,
        }

        /// <summary>
        /// 報酬者(アイテム単体)の種類
        /// </summary>
        public class Reward
        {
            /// <summary>
            /// The defaults, code 0 and rarity 1, are what money and exp entries receive.
            /// </summary>
            public Reward(Kind kind, int num, int code = 0, int rarity = 1)
            {
                this.kind = kind;
                this.num = num;
                this.code = code;
                this.rarity = rarity;
            }

            /// <summary>
            /// アイテムコード
            /// money、expの場合は0
            /// </summary>
            public int code { get; private set; }

            /// <summary>
            /// 個数
            /// </summary>
            public int num { get; private set; }

            /// <summary>
            /// レアリティ
            /// </summary>
            public int rarity { get; private set; }

            /// <summary>
            /// 報酬の種類
            /// </summary>
            public Kind kind { get; private set; }

            /// <summary>
            /// 報酬を追加する
            /// </summary>
            public int AddNum(int num)
            {
                // Returns the new total, which the merge loop above ignores.
                this.num += num;
                return this.num;
            }
        }

        /// <summary>
        /// ソロバトル報酬獲得リストのアイテムVO。サーバー>>クライアント間のやりとりの用VO
        /// </summary>
        public class Item
        {
            public readonly int code;
            public readonly int num;
            public readonly int rarity;

            /// <summary>
            /// The rare argument is stored in the rarity field.
            /// </summary>
            public Item(int code, int num, int rare)
            {
                this.code = code;
                this.num = num;
                this.rarity = rare;
            }
        }

        #endregion
    }
}
