using UnityEngine;

namespace Scenes.School.Raidmatching
{
	/// <summary>
	/// Stamp balloon of one player in a raid room (owner info, own info or a member row).
	/// </summary>
	public class RoomStamp : MonoBehaviour
	{
		[SerializeField]
		private GameObject _stampBalloonGO;

		/// <summary>
		/// Hides the balloon, so a reused row or a re-entered room shows no stamp of before.
		/// </summary>
		public void Initialize()
		{
			_stampBalloonGO.SetActive(false);
		}
	}
}
