/*
 * Fetches ranking-event data from the server into the shared App.core state, then signals the
 * caller. GetRankingData rebuilds App.core.eventRankingVOs and the ranking update time.
 * LoadRewards rebuilds App.core.eventRewardVOs through BuildEventRewards and copies the event info
 * fields into App.core.rankingEventInfoVO. Neither callback receives data, so callers read the
 * results from App.core after it fires.
 */
namespace Jalriren.Proxy {
	using System.Collections.Generic;
	using Jalriren.Core;
	using Jalriren.VO;
	using LitJson;

	public class RankingEventProxy : BaseProxy {
		public RankingEventProxy() {
		}

		public void GetRankingData(System.Action callback) {
			loader.GetJSON("/api/ranking_events/ranking.json", null, (JsonData json) => {
				// The list is cleared before parsing, so a response without a ranking key leaves
				// it empty rather than holding stale entries.
				App.core.eventRankingVOs.Clear();
				if (json.Keys.Contains("ranking")) {
					JsonData data = json["ranking"];
					for (int i = 0; i < data.Count; i++) {
						EventRankingVO vo = new EventRankingVO();
						json2vo(vo, data[i]);
						App.core.eventRankingVOs.Add(vo);
					}
				}

				// When updated_time is absent, the previous value in rankingEventInfoVO is kept.
				if (json.Keys.Contains("updated_time")) {
					App.core.rankingEventInfoVO.ranking_updated_time = (string)json["updated_time"];
				}

				callback();
			});
		}

		public void LoadRewards(System.Action callback) {
			loader.GetJSON("/api/ranking_events/event_info.json", null, (JsonData json) => {
				App.core.eventRewardVOs.Clear();

				// Unlike in GetRankingData, rewards and info are read without key checks, so the
				// response must contain both.
				JsonData rewards = json["rewards"];
				App.core.eventRewardVOs = BuildEventRewards(rewards);

				App.core.rankingEventInfoVO.banner_img_path = (string)json["info"]["banner_img_path"];
				App.core.rankingEventInfoVO.event_to_value = (string)json["info"]["event_to_value"];
				App.core.rankingEventInfoVO.confirm_period_value = (string)json["info"]["confirm_period_value"];
				App.core.rankingEventInfoVO.confirm_flg = (bool)json["info"]["confirm_flg"];

				callback();
			});
		}

		public List<EventRewardVO> BuildEventRewards(JsonData rewards) {
			List<EventRewardVO> rewardVOList = new List<EventRewardVO>();

			for (int i = 0; i < rewards.Count; i++) {
				EventRewardVO vo = new EventRewardVO();
				json2vo(vo, rewards[i]);

				// Each element of items becomes an EventRewardItemVO child of this reward. A null
				// items value adds no children.
				if (rewards[i]["items"] != null) {
					for (int j = 0; j < rewards[i]["items"].Count; j++) {
						EventRewardItemVO childVo = new EventRewardItemVO();
						json2vo(childVo, rewards[i]["items"][j]);

						if (rewards[i]["items"][j].Keys.Contains("reward_master")) {
							// Types 1 to 6 get an equipment VO whose type mirrors the reward type.
							// Types 7 to 9 get an item VO. Types 10, 11 and any other value get
							// neither. The icon path comes from graphic_id, which the cast
							// requires to be a JSON string; for example, "12" gives
							// /assets/belongings/12.png.
							switch (childVo.reward_item_type) {
								case 1:
								case 2:
								case 3:
								case 4:
								case 5:
								case 6: {
									childVo.equipmentVO = BuildEquipmentVO(rewards[i]["items"][j]["reward_master"]);
									childVo.equipmentVO.icon_path = "/assets/belongings/" + (string)rewards[i]["items"][j]["reward_master"]["graphic_id"] + ".png";
									childVo.equipmentVO.type = childVo.reward_item_type;
									break;
								}

								case 7:
								case 8:
								case 9: {
									childVo.itemVO = BuildItemVO(rewards[i]["items"][j]["reward_master"]);
									childVo.itemVO.icon_path = "/assets/belongings/" + (string)rewards[i]["items"][j]["reward_master"]["graphic_id"] + ".png";
									break;
								}

								case 10: {
									break;
								}

								case 11: {
									break;
								}
							}
						}

						vo.reward_list.Add(childVo);
					}
				}

				rewardVOList.Add(vo);
			}

			return rewardVOList;
		}
	}
}
