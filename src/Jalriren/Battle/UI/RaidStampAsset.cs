using UnityEngine;

namespace Jalriren.Battle.UI
{
	/// <summary>The stamp pictures, indexed by StampVO.index.</summary>
	public class RaidStampAsset : MonoBehaviour
	{
		public Sprite[] stampSprites;

		/// <summary>Null for an index without a picture (-1 is an empty slot).</summary>
		public Sprite GetStampSprite(int a_index)
		{
			if (stampSprites == null || a_index < 0 || a_index >= stampSprites.Length) return null;
			return stampSprites[a_index];
		}
	}
}
