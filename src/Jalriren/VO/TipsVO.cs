/*
 * Holds one tip's title and content; tips_type is a plain int, while the nested TipsType enum
 * names the values 0, 1, 2, 21 and 22.
 */
using LitJson;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
	public class TipsVO
	{
		public enum TipsType{
			Default = 0,
			SoloCleared = 1,
			SoloLost = 2,
            RaidCleared = 21,
            RaidLost = 22,
		}

		public int id;
		public int code;
		public int tips_type;
		public string title;
		public string content;
	}
}
