using UnityEngine;
using Jalriren.Core;

namespace Jalriren.Battle.UI
{
	/// <summary>
	/// Switch of the automatic play of the player's units: the battle starts with it on, and each
	/// change is sent to the battle in progress.
	/// </summary>
	public class SetAI : MonoBehaviour
	{
		[SerializeField]
		private GameObject setButton;
		[SerializeField]
		private GameObject unsetButton;

		public void Init()
		{
			ShowState(true);
		}

		public void SetAICmd()
		{
			App.proxy.realtimeBattleProxy.SetAICmd(true);
			ShowState(true);
		}

		public void UnsetAICmd()
		{
			App.proxy.realtimeBattleProxy.SetAICmd(false);
			ShowState(false);
		}

		/// <summary>Only the button that changes the state is shown.</summary>
		void ShowState(bool a_isSet)
		{
			setButton.SetActive(!a_isSet);
			unsetButton.SetActive(a_isSet);
		}
	}
}
