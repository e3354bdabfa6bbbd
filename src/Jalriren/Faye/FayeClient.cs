using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.SceneController;
using Jalriren.Util;

namespace Jalriren.Faye {
	public delegate void FayeCallback();
	public delegate void SendCallback(JsonData json);

	/// <summary>
	/// Bayeux client over a websocket. It handshakes when made; Subscribe and Publish wait for the
	/// handshake in flight. The transport only queues what it receives in notifier; HandleMessage,
	/// called every frame, hands it to ReceiveMessage on the caller's thread and keeps /meta/connect
	/// going. A failed handshake, subscribe or connect sets the state to UNCONNECTED (the next call
	/// handshakes again) and calls the connection error callback.
	/// </summary>
	public class FayeClient {
		public enum State {
			UNCONNECTED = 1,
			CONNECTED,
			DISCONNECTED
		}

		/// <summary>
		/// Text frames received and not yet handled. Clearing it drops them unhandled.
		/// </summary>
		public List<string> notifier = new List<string>();

		protected string _endpoint;
		protected string _clientId;
		protected State _state = State.UNCONNECTED;
		protected Advice _advice = new Advice();
		protected WebSocketTransport _transport;
		protected Dictionary<string, Channel> _channels = new Dictionary<string, Channel>();
		protected Dictionary<string, SendCallback> _send_callbacks = new Dictionary<string, SendCallback>();
		protected Action _onConnectionErrorCalback;

		public Action onConnectionErrorCalback {
			get { return _onConnectionErrorCalback; }
			set { _onConnectionErrorCalback = value; }
		}

		private int _messageId;
		// Waiting for the handshake in flight; null when none is.
		private List<Action> _handshakeCallbacks;
		private bool _connectPending;
		private DateTime _nextConnectTime;
		private List<Channel> _savedChannels;

		/// <summary>
		/// options is not read.
		/// </summary>
		public FayeClient(string endpoint, object options = null) {
			_endpoint = endpoint;
			Connect();
		}

		public bool IsConnected() {
			return _state == State.CONNECTED;
		}

		public void SetStateUnConnected() {
			_state = State.UNCONNECTED;
		}

		public void Handshake(Action callback) {
			if (_handshakeCallbacks != null && _transport != null && _transport.isOpen) {
				_handshakeCallbacks.Add(callback);
				return;
			}
			_handshakeCallbacks = new List<Action> { callback };

			Message msg = new Message();
			msg["channel"] = Channel.HANDSHAKE;
			msg["version"] = Config.BAYEUX_VERSION;
			msg["supportedConnectionTypes"] = JsonMapper.ToObject<string[]>(Config.MANDATORY_CONNECTION_TYPES);
			Send(msg, (JsonData response) => {
				List<Action> callbacks = _handshakeCallbacks;
				_handshakeCallbacks = null;
				if (!(bool) response["successful"]) {
					ConnectionError();
					return;
				}
				_clientId = (string) response["clientId"];
				_state = State.CONNECTED;
				_connectPending = false;
				_nextConnectTime = DateTime.Now;
				// Channels kept from an earlier session are not known to the server under the new id.
				List<Channel> resubscribe = new List<Channel>(_channels.Values);
				_channels.Clear();
				SerialSubscribe(resubscribe, null);
				if (callbacks != null) {
					foreach (Action cb in callbacks) {
						cb();
					}
				}
			});
		}

		/// <summary>
		/// Runs block once connected, handshaking first when unconnected. Nothing runs after an
		/// explicit disconnect or when the server advised not to reconnect.
		/// </summary>
		protected virtual void Connect(FayeCallback block = null) {
			if (_advice.reconnect == Advice.Reconnect.none || _state == State.DISCONNECTED) {
				return;
			}
			if (_state == State.UNCONNECTED) {
				Handshake(() => {
					Connect(block);
				});
				return;
			}
			if (block != null) {
				block();
			}
		}

		/// <summary>
		/// One subscriber per channel: subscribing a channel again only replaces its callback (when
		/// unconnected, the handshake subscribes it again). onSuccess runs when the server confirms.
		/// </summary>
		public void Subscribe(string channel, Action<JsonData> callback, Action onSuccess) {
			if (_channels.ContainsKey(channel)) {
				_channels[channel] = new Channel(channel, callback);
				Connect(() => {
					if (onSuccess != null) {
						onSuccess();
					}
				});
				return;
			}
			Connect(() => {
				Message msg = new Message();
				msg["channel"] = Channel.SUBSCRIBE;
				msg["clientId"] = _clientId;
				msg["subscription"] = channel;
				Send(msg, (JsonData response) => {
					if (!(bool) response["successful"]) {
						ConnectionError();
						return;
					}
					_channels[channel] = new Channel(channel, callback);
					if (onSuccess != null) {
						onSuccess();
					}
				});
			});
		}

		/// <summary>
		/// Subscribes the channels one after another, each once the one before is confirmed, then
		/// calls callback. A failure stops the chain.
		/// </summary>
		public void SerialSubscribe(IEnumerable<Channel> channels, Action callback) {
			List<Channel> rest = new List<Channel>(channels);
			if (rest.Count == 0) {
				if (callback != null) {
					callback();
				}
				return;
			}
			Channel first = rest[0];
			rest.RemoveAt(0);
			Subscribe(first.name, first.callback, () => {
				SerialSubscribe(rest, callback);
			});
		}

		/// <summary>
		/// callback gets the server's reply. A channel that is not subscribed is left alone, and
		/// while unconnected the channel is only dropped here.
		/// </summary>
		public void Unsubscribe(string channel, Action<JsonData> callback) {
			if (!_channels.Remove(channel) || _state != State.CONNECTED) {
				return;
			}
			Message msg = new Message();
			msg["channel"] = Channel.UNSUBSCRIBE;
			msg["clientId"] = _clientId;
			msg["subscription"] = channel;
			Send(msg, (JsonData response) => {
				if (callback != null) {
					callback(response);
				}
			});
		}

		public virtual Publication Publish(string channel, Message message) {
			Publication publication = new Publication();
			Connect(() => {
				Message msg = new Message();
				msg["channel"] = channel;
				msg["clientId"] = _clientId;
				msg["data"] = message;
				Send(msg, (JsonData response) => {
					if ((bool) response["successful"]) {
						publication.promise.Resolve(1);
					}
				});
			});
			return publication;
		}

		/// <summary>
		/// Gives the message an id and sends it; callback gets the reply with that id. A transport
		/// that was closed or gave up is replaced, and the replies awaited on it are forgotten.
		/// </summary>
		public void Send(Message message, SendCallback callback) {
			if (_transport == null || !_transport.isOpen) {
				_send_callbacks.Clear();
				_transport = new WebSocketTransport(_endpoint, _advice, (string frame) => {
					lock (notifier) {
						notifier.Add(frame);
					}
				});
			}
			string id = Util.IntToN(++_messageId, 36);
			message["id"] = id;
			if (callback != null) {
				_send_callbacks[id] = callback;
			}
			_transport.Send(message.ToJson());
		}

		/// <summary>
		/// Called every frame on the engine's thread.
		/// </summary>
		public void HandleMessage() {
			List<string> frames;
			lock (notifier) {
				frames = new List<string>(notifier);
				notifier.Clear();
			}
			foreach (string frame in frames) {
				JsonData json = JsonMapper.ToObject(frame);
				if (json.IsArray) {
					for (int i = 0; i < json.Count; i++) {
						Receive(json[i]);
					}
				} else {
					Receive(json);
				}
			}
			if (_state == State.CONNECTED && !_connectPending && DateTime.Now >= _nextConnectTime) {
				SendConnect();
			}
		}

		private void Receive(JsonData json) {
			// What was in flight went with the lost socket: a new /meta/connect is sent, and a
			// handshake still awaited is started again by the next Connect.
			if (json.Keys.Contains("error_recover") || json.Keys.Contains("internal_error")) {
				_connectPending = false;
				_handshakeCallbacks = null;
			}
			ReceiveMessage(json);
		}

		private void SendConnect() {
			_connectPending = true;
			Message msg = new Message();
			msg["channel"] = Channel.CONNECT;
			msg["clientId"] = _clientId;
			msg["connectionType"] = "websocket";
			Send(msg, (JsonData response) => {
				_connectPending = false;
				_nextConnectTime = DateTime.Now.AddMilliseconds(_advice.interval);
				if (!(bool) response["successful"]) {
					ConnectionError();
				}
			});
		}

		protected virtual void ReceiveMessage(JsonData json) {
			if (json.Keys.Contains("internal_error")) {
				Utils.LogError("Faye transport stopped: " + json["error"]);
				ConnectionError();
				return;
			}
			if (json.Keys.Contains("error_recover")) {
				_transport.ResetRetryCount();
				return;
			}
			if (json.Keys.Contains("successful") && !(bool) json["successful"]) {
				Utils.LogError((string) json["error"]);
			}
			if (json.Keys.Contains("advice")) {
				HandleAdvice(json["advice"]);
			}
			DeliverMessage(json);
		}

		/// <summary>
		/// A reply goes to the callback its message was sent with, unless that was already taken;
		/// anything else goes to the subscriber of its channel.
		/// </summary>
		protected void DeliverMessage(JsonData json) {
			if (json.Keys.Contains("successful")) {
				SendCallback cb;
				if (json.Keys.Contains("id") && _send_callbacks.TryGetValue((string) json["id"], out cb)) {
					_send_callbacks.Remove((string) json["id"]);
					cb(json);
				}
				return;
			}
			Channel channel;
			if (json.Keys.Contains("channel") && _channels.TryGetValue((string) json["channel"], out channel)) {
				channel.callback(json);
			}
		}

		/// <summary>
		/// reconnect "handshake" drops the client id, so the next call handshakes again.
		/// </summary>
		protected void HandleAdvice(JsonData advice) {
			if (advice.Keys.Contains("reconnect")) {
				_advice.reconnect = (Advice.Reconnect) Enum.Parse(typeof(Advice.Reconnect), (string) advice["reconnect"]);
			}
			if (advice.Keys.Contains("interval")) {
				_advice.interval = (int) advice["interval"];
			}
			if (advice.Keys.Contains("timeout")) {
				_advice.timeout = (int) advice["timeout"];
			}
			if (_advice.reconnect == Advice.Reconnect.handshake && _state != State.DISCONNECTED) {
				_state = State.UNCONNECTED;
				_clientId = null;
			}
		}

		private void ConnectionError() {
			_state = State.UNCONNECTED;
			if (_onConnectionErrorCalback != null) {
				_onConnectionErrorCalback();
			}
		}

		public void Disconnect() {
			if (_state == State.CONNECTED) {
				Message msg = new Message();
				msg["channel"] = Channel.DISCONNECT;
				msg["clientId"] = _clientId;
				Send(msg, null);
			}
			_state = State.DISCONNECTED;
			_clientId = null;
			_channels.Clear();
			_send_callbacks.Clear();
			_handshakeCallbacks = null;
			if (_transport != null) {
				_transport.Close();
			}
		}

		/// <summary>
		/// Remembers the subscribed channels for LoadAndConnect, then disconnects. Once disconnected,
		/// what was saved first is kept.
		/// </summary>
		public void SaveAndDisconnect() {
			if (_state != State.DISCONNECTED) {
				_savedChannels = new List<Channel>(_channels.Values);
			}
			Disconnect();
		}

		/// <summary>
		/// Handshakes again and subscribes the saved channels, then calls callback.
		/// </summary>
		public void LoadAndConnect(Action callback) {
			_state = State.UNCONNECTED;
			List<Channel> saved = _savedChannels ?? new List<Channel>();
			_savedChannels = null;
			SerialSubscribe(saved, callback);
		}

		public void ReturnToTitle() {
			Disconnect();
			TapStartSceneController.Load();
		}
	}
}
