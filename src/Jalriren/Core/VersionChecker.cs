using UnityEngine;

namespace Jalriren.Core
{
	/// <summary>
	/// The client's version and build number: TapStart shows them as "version(build)" and hashes
	/// them to find the access point, PaymentChecker sends the version with a receipt.
	/// </summary>
	public class VersionChecker : MonoBehaviour
	{
		/// <summary>
		/// Build number of this client, raised with every store build.
		/// </summary>
		[SerializeField]
		private string _buildNumber = "1";

		public string GetVersion()
		{
			return Application.version;
		}

		public string GetBuildNumber()
		{
			return _buildNumber;
		}
	}
}
