/*
 * Picks a soul icon texture for an item code by comparing the code with the seven soul item codes
 * in App.core.gameInfoVO. The codes are read on each call, and the textures come from the
 * Inspector.
 */
namespace Jalriren.UI {
	using UnityEngine;

	using Jalriren.VO;
	using Jalriren.Core;

	public class SoulIconTextures : MonoBehaviour {

		[SerializeField]
			private Texture2D _cut;
		[SerializeField]
			private Texture2D _pierce;
		[SerializeField]
			private Texture2D _crush;
		[SerializeField]
			private Texture2D _shoot;
		[SerializeField]
			private Texture2D _magic;
		[SerializeField]
			private Texture2D _heal;
		[SerializeField]
			private Texture2D _all;

		public Texture2D GetIcon(int code) {
			GameInfoVO info = App.core.gameInfoVO;

			if (code == info.sword_soul_item_code) {
				return this._cut;
			} else if (code == info.spear_soul_item_code) {
				return this._pierce;
			} else if (code == info.axe_soul_item_code) {
				return this._crush;
			} else if (code == info.bow_soul_item_code) {
				return this._shoot;
			} else if (code == info.magic_soul_item_code) {
				return this._magic;
			} else if (code == info.heal_soul_item_code) {
				return this._heal;
			} else if (code == info.almighty_soul_item_code) {
				return this._all;
			}

			// A code that matches none of the seven returns the cut texture. If two configured
			// codes are equal, the earlier branch wins.
			return this._cut;
		}
	}
}
