/*
 * Holds eight resistance values for one enemy.
 */
namespace Jalriren.Battle.UI {
	internal class Resist {
		public int attr01;
		public int attr02;
		public int attr03;
		public int attr10;
		public int attr11;
		public int attr12;
		public int attr20;
		public int attr21;

		/// <summary>
		/// Maps ids 1 to 8 onto the fields in declaration order; any other id returns 0, which
		/// SetResistance hides.
		/// </summary>
		public int GetAttr(int id) {
			switch (id) {
			case 1: return attr01;
			case 2: return attr02;
			case 3: return attr03;
			case 4: return attr10;
			case 5: return attr11;
			case 6: return attr12;
			case 7: return attr20;
			case 8: return attr21;
			default: return 0;}
		}
	}
}
