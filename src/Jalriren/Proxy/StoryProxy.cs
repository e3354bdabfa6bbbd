/*
 * Fetches story data from the server through `loader` and caches it on `App.core`: the full story
 * list, the game start story and the function stories. `StoryScenes` fetches the scenes of a
 * single story by code. It waits for `playerProxy.NewArrival` to finish, then fills in the
 * matching cached `StoryVO` through `UpdateStoryScenes`. That lookup searches `App.core.storyVOs`,
 * so `LoadList` has to have filled that list first, and it must contain the requested code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using UniRx;

namespace Jalriren.Proxy
{
	public class StoryProxy : BaseProxy
	{
		public StoryProxy ()
		{
		}

		public void LoadList(Action<List<StoryVO>> callback=null)
		{
			loader.GetJSON("/api/stories.json" ,null, (JsonData json)=> {
				// The cached list is replaced as a whole, not merged; the callback is optional and
				// receives the same list that was stored.
				App.core.storyVOs = BuildStoryVOs(json);
				if(callback!=null) callback(App.core.storyVOs);
			});
		}	
		
		public void LoadGameStartStory(Action callback)
		{
			loader.GetJSON("/api/stories/game_start_story.json" ,null, (JsonData json)=> {
				// When the response has no "story" key, the previously cached `gameStartStoryVO`
				// is kept unchanged, but the callback still fires.
				if (json.Keys.Contains("story"))
				{
					App.core.gameStartStoryVO = BuildStoryVO(json["story"]);
				}
				callback();
			});
		}
		
		public void LoadFunctionStories(Action callback)
		{
			loader.GetJSON("/api/stories/function_stories.json" ,null, (JsonData json)=> {
				// The function story list is rebuilt only when "stories" is present; otherwise the
				// old list (possibly null) stays, and the callback still runs.
				if (json.Keys.Contains("stories"))
				{
					App.core.functionStoryVOs = new List<StoryVO>();
					for (int i = 0; i < json["stories"].Count; i++)
					{
						App.core.functionStoryVOs.Add(BuildStoryVO(json["stories"][i]));
					}
				}
				callback();
			});
		}

		public void StoryScenes(int code, Action<StoryVO> callback)
		{
			var options = new Dictionary<string, string>() {
				{"code", code.ToString()},
			};

			loader.GetJSON("/api/stories/story_scenes.json" ,options, (JsonData json)=> {
				// The `vo` passed by `NewArrival` is not used; nesting only delays the story
				// callback until that call has completed.
				App.proxy.playerProxy.NewArrival(vo => {
					// All four response fields are read with explicit casts, so the response must
					// contain "story", "is_achieve_reward", "first_achievement_point_bonus" and
					// "open" with matching JSON types.
					callback(UpdateStoryScenes(json["story"], (bool)json["is_achieve_reward"], (int)json["first_achievement_point_bonus"], json["open"]));
				});
			});	
		}

		public List<StoryVO> BuildStoryVOs(JsonData json)
		{
			List<StoryVO> retval = new List<StoryVO>();

			for (int i=0; i<json.Count; i++) {
				retval.Add(BuildStoryVO(json[i]));
			}
			return retval;
		}

		public StoryVO UpdateStoryScenes(JsonData json, bool isAchieveReward, int firstAchievementPointBonus, JsonData open_areas)
		{
			// Updates the cached VO in place instead of creating a new one, so every holder of
			// that `StoryVO` sees the new scenes and flags.
			var vo = FindStoryVO((int)json["code"]);
			vo.is_achieve_reward = isAchieveReward;
			vo.first_achievement_point_bonus = firstAchievementPointBonus;
			SceneVO scene = null;
			if (json.Keys.Contains("scenes"))
			{
				// Scenes are replaced only when "scenes" exists; a response without it keeps the
				// previously loaded scenes.
				vo.sceneVOs = new List<SceneVO>();
				for (int i=0; i<json["scenes"].Count; i++) {
					scene = new SceneVO();
					json2vo(scene, json["scenes"][i]);
					vo.sceneVOs.Add(scene);
					scene.ReplacePlayerName();
				}
			}
			vo.open_areas = App.proxy.soloBattleProxy.BuildOpenAreas(open_areas);
			return vo;
		}

		/// <summary>
		/// Linear search that returns the first story whose code matches, or null when none does.
		/// </summary>
		public StoryVO FindStoryVO(int code)
		{
			for (var i = 0; i < App.core.storyVOs.Count; i++)
			{
				if (App.core.storyVOs[i].code == code) return App.core.storyVOs[i];
			}
			return null;
		}
	}
}
