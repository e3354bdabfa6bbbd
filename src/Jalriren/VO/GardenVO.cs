/*
 * Tracks garden placement counts and limits, and each puttable property is true only while its
 * count is strictly below its maximum.
 */
namespace Jalriren.VO
{
	public class GardenVO
	{
		public int	max_garden_object_produceable_count;
		public int	max_garden_object_non_produceable_count;
		public int	produceable_object_count;
		public int	non_produceable_object_count;

		/// <summary>
		/// For example, count 4 with max 5 gives true and count 5 gives false; with both left at 0,
		/// nothing is puttable.
		/// </summary>
		public bool produceable_puttable {
			get { return produceable_object_count < max_garden_object_produceable_count; }
		}

		public bool non_produceable_puttable {
			get { return non_produceable_object_count < max_garden_object_non_produceable_count; }
		}
	}
}
