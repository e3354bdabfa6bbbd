/*
 * Holds a best time attack rank and time plus per-rank records; icon_path appends graphic to the
 * monster small icon bundle path.
 */
using System.Collections.Generic;
using Jalriren.Core.AssetBundle;
using UnityEngine;

namespace Jalriren.VO
{
	public class TimeAttackVO
	{
		public int best_rank;
		public double best_time;
		public string graphic;
		public List<TimeAttackRecordVO> records;
        public Texture2D icon_texture;

        public string icon_path {
			get {
				return AssetBundlePaths.monster_small_icon_path + this.graphic;
			}
		}
	}
}
