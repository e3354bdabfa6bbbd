/*
 * Holds the client and Bayeux version constants, an ID length, and the supported and mandatory
 * connection types as JSON array text.
 */
namespace Jalriren.Faye {

	public class Config {
		public const string VERSION         = "1.0.3";
		public const string BAYEUX_VERSION  = "1.0";
		public const int    IDLENGTH        = 160;

		public static string CONNECTION_TYPES = "[\n            \"long-polling\", \"cross-origin-long-polling\", \"callback-polling\", \"websocket\", \"eventsource\", \"in-process\"]";

		public static string MANDATORY_CONNECTION_TYPES = @"[""websocket""]";
	}
}
