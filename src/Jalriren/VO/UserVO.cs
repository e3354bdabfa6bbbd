namespace Jalriren.VO
{
	/// <summary>Constants of a player's units.</summary>
	public class UserVO
	{
		public class CONSTANT
		{
			/// <summary>UnitVO.job_kind, 1 to 6 (the order of the job icons and colours).</summary>
			public enum JOB_KIND
			{
				FIGHTER = 1,
				SEISCER = 2,
				WIZ = 3,
				PRIEST = 4,
				INVOKER = 5,
				ALCHEMIST = 6,
			}
		}
	}
}
