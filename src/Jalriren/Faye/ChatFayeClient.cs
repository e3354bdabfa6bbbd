/*
 * Extends the Faye client so that publishing and incoming replies update the connection state.
 * Publish builds and sends its message only inside Connect's callback, which runs after a
 * handshake when the client is unconnected. The returned promise resolves only on a successful
 * reply. ReceiveMessage matches successful replies to pending send callbacks by id and removes
 * each callback once it is taken. A failure on either path sets the state to UNCONNECTED and calls
 * the connection-error callback, so the next Connect handshakes again.
 */
using LitJson;
using System.Collections.Generic;
using RSG;
using Jalriren.UI.Com;
using Jalriren.Util;

namespace Jalriren.Faye
{
	public class ChatFayeClient : FayeClient {

		public ChatFayeClient(string endpoint, object options = null) : base (endpoint, options) {

		}

		public override Publication Publish (string channel, Message message) {
			Publication publication = new Publication ();

			Message msg = new Message ();

			Connect (new FayeCallback (() => {
				msg ["channel"] = channel;
				msg ["clientId"] = _clientId;
				msg ["data"] = message;

				Send (msg, (JsonData response)=>{
					// A failed publish leaves the promise unresolved, and the reset state makes
					// the next Connect handshake first.
					if (!(bool) response ["successful"]) {
						_state = State.UNCONNECTED;

						if (_onConnectionErrorCalback != null) {
							_onConnectionErrorCalback ();
						}
					}
					else {
						publication.promise.Resolve (1);
					}
				});
			}));

			return publication;
		}

		protected override void ReceiveMessage (JsonData json) {
			Jalriren.Util.Utils.Log ("ReceiveMessage: " + json.ToJson (), Jalriren.Util.Utils.LogLevel.INFO, false);

			SendCallback cb = null;

			if (json.Keys.Contains ("successful") && (bool) json ["successful"]) {
				string id = (string) json ["id"];
				if (_send_callbacks.ContainsKey (id)) {
					cb = _send_callbacks [id];
					_send_callbacks.Remove (id);
				}
			}
			else {
				if (json.Keys.Contains ("internal_error") && (bool) json ["internal_error"]) {
					_state = State.UNCONNECTED;

					if (_onConnectionErrorCalback != null) {
						_onConnectionErrorCalback ();
					}

					return;
				}
				else if (json.Keys.Contains ("error_recover") && (bool) json ["error_recover"]) {
					Jalriren.Util.Utils.Log ("WebSocket Reconnect Finish.", Jalriren.Util.Utils.LogLevel.INFO, false);
					UiComBlankModal.Hide ();
					_transport.ResetRetryCount ();
					// The channels are copied before the map is cleared, so they can still be
					// subscribed again after recovery.
					var subscribed = new List<Channel> (_channels.Values);
					_channels.Clear ();
					SerialSubscribe (subscribed, null);
					return;
				}
				else if (json.Keys.Contains ("successful") && !(bool) json ["successful"]) {
					Jalriren.Util.Utils.LogError ((string) json ["error"], false);
				}
			}

			if (json.Keys.Contains ("advice")) {
				HandleAdvice (json ["advice"]);
			}

			DeliverMessage (json);

			// The matched send callback runs last, after advice handling and delivery.
			if (cb != null) {
				cb (json);
			}
		}

		protected override void Connect(FayeCallback block = null){
			if (_advice.reconnect == Advice.Reconnect.none || _state == State.DISCONNECTED) {
				return;
			}

			if (_state == State.UNCONNECTED) {
				Handshake (() => {
					Connect (block);
				});

				return;
			}

			if (block != null) {
				block ();
			}
		}
	}
}
