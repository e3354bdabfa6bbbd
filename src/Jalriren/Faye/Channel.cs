/*
 * Pairs a Faye channel name with the handler for messages on it; the constants are the Bayeux meta
 * channels. The name can be changed later, but the callback is set only at construction.
 */
using System;
using LitJson;

namespace Jalriren.Faye
{
	/// <summary>
	/// チャットのチャンネル情報。
	/// </summary>
	public class Channel
	{
		public const string HANDSHAKE = "/meta/handshake";
		public const string CONNECT = "/meta/connect";
		public const string SUBSCRIBE = "/meta/subscribe";
		public const string UNSUBSCRIBE = "/meta/unsubscribe";
		public const string DISCONNECT = "/meta/disconnect";

		string _name;
		public string name {
			get { return _name; }
			set { _name = value; }
		}
		
		Action<JsonData> _callback;
		public Action<JsonData> callback {
			get { return _callback; }
		}
		
		public Channel(string name, Action<JsonData> callback)
		{
			_name = name;
			_callback = callback;
		}
	}
}
