/*
 * An icon component on a RawImage that keeps the buff it shows and an info string, both set
 * through Initialize; OnDestroy clears the texture reference.
 */
using Jalriren.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle {
	[RequireComponent(typeof(RawImage))]
	public class BattleBuffIcon : MonoBehaviour {
		public BattleInfo.Buff buff { get; private set; }
		public string info { get; private set; }

		public void Initialize(Texture2D a_texture, BattleInfo.Buff a_buff, string a_info) {
			this.GetComponent<RawImage>().texture = a_texture;
			this.buff = a_buff;
			this.info = a_info;
		}

		void OnDestroy() {
			GetComponent<RawImage>().texture = null;
		}
	}
}
