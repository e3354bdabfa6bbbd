/*
 * Holds the server's reconnect advice, which defaults to retry with a zero interval and a 60000
 * timeout.
 */
namespace Jalriren.Faye {
	public class Advice {
		public enum Reconnect {
			handshake = 1,
			retry,
			none
		}
		public Reconnect reconnect;
		public int interval;
		public int timeout;
		public Advice() {
			reconnect = Reconnect.retry;
			interval = 0;
			timeout = 60000;
		}
	}
}
