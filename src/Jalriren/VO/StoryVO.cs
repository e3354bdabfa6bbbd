/*
 * Holds one story's type, scenes and open areas, and derives its background's asset bundle path
 * from bg_code.
 */
using System.Collections.Generic;
using Jalriren.Core.AssetBundle;
using UnityEngine;

namespace Jalriren.VO
{
	public class StoryVO
	{
		public const int STORY_TYPE_JOB = 1;
		public const int STORY_TYPE_QUEST = 2;
		public const int STORY_TYPE_ENEMY_POP = 3;
		public const int STORY_TYPE_OTHER = 4;

		public int id;
		public int code;
		public int story_type;
		public int bg_code;
		public string title;
		public List<SceneVO> sceneVOs = new List<SceneVO>();
		public int first_achievement_point_bonus;
		public bool is_achieve_reward;
		public List<Dictionary<string, string>> open_areas;
		public bool skip_dialog_flg;

		public string story_bg_asset_bundle_path
		{
			get {
				// A bg_code of zero or less gives an empty path; otherwise 5 gives story_bg_path
				// followed by "5".
				if(bg_code <= 0){ return string.Empty; }
				return AssetBundlePaths.story_bg_path + bg_code;
			}
		}
	}
}
