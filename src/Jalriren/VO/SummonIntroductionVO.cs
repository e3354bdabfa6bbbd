/*
 * Bundles introduction images, a select-summon flag, two ticket counts and a gacha present; the
 * empty constructor leaves every field at its default.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
	public class SummonIntroductionVO
	{
		public List<IntroduceImageVO> introductionImageVOs;
		public bool is_select_summon;
		public int friend_gacha_num;
		public int gold_ticket_num;
		public GachaPresentVO gachaPresentVO;

		public SummonIntroductionVO ()	{
		}
	}
}
