/*
 * Holds experience and items from an adventure report; the item list starts empty rather than
 * null.
 */
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
	/// <summary>
	/// 冒険報告ファイルのVO
	/// </summary>
	public class TravelRewardVO
	{
		public int exp;
		public List<ItemVO> itemVOs = new List<ItemVO> ();
	}
}
