using System.Collections.Generic;
using LitJson;

namespace Jalriren.Faye {
	/// <summary>
	/// One Bayeux message, or the data of one: keys are set as msg["channel"] = ..., values may be
	/// strings, numbers, bools, lists, arrays or nested Messages.
	/// </summary>
	public class Message : Dictionary<string, object> {
		public string ToJson() {
			// Through a writer of its own, so a JsonData value (a list) keeps the writer's place.
			JsonWriter writer = new JsonWriter();
			JsonMapper.ToJson(this, writer);
			return writer.ToString();
		}
	}
}
