/*
 * Reports one production result; the KIND codes are static, not const, so they can't be used as
 * case labels.
 */
namespace Jalriren.VO
{
	public class GardenProductionResultVO
	{
		public static int	KIND_ITEM	=	1;
		public static int	KIND_MONEY	=	2;
		public static int	KIND_SOUL	=	3;

		public int	kind;
		public int	num;
		public ItemVO itemVO;
	}
}
