/*
 * Wraps an integer promise that a publish resolves once the server confirms it.
 */
using RSG.Utils;

namespace Jalriren.Faye {
	public class Publication {
		public Promise<int> promise;

		public Publication() {
			promise = new Promise<int>();
		}
	}
}
