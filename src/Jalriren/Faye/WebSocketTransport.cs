using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Jalriren.Faye {
	/// <summary>
	/// The websocket connection of one FayeClient. It runs on its own thread: every text frame it
	/// receives is handed to the receive callback, which only queues it. A lost connection is opened
	/// again per the advice; once that succeeds {"error_recover":true} is handed on, and when the
	/// retries run out (or the advice is none) {"internal_error":true} is, and the transport stops.
	/// A stopped or closed transport is not opened again: the client makes a new one.
	/// </summary>
	public class WebSocketTransport {
		private const int MAX_RETRY = 5;
		// Milliseconds; the advised interval is used when it is longer.
		private const int RETRY_INTERVAL = 1000;

		private Uri _uri;
		private Advice _advice;
		private Action<string> _receive;
		private ConcurrentQueue<string> _outbox = new ConcurrentQueue<string>();
		private SemaphoreSlim _outboxSignal = new SemaphoreSlim(0);
		private CancellationTokenSource _cancel = new CancellationTokenSource();
		private int _retryCount;
		private volatile bool _closing;
		private volatile bool _finished;

		public bool isOpen {
			get { return !_closing && !_finished; }
		}

		public WebSocketTransport(string endpoint, Advice advice, Action<string> receive) {
			UriBuilder uri = new UriBuilder(endpoint);
			if (uri.Scheme == "http") {
				uri.Scheme = "ws";
			} else if (uri.Scheme == "https") {
				uri.Scheme = "wss";
			}
			_uri = uri.Uri;
			_advice = advice;
			_receive = receive;
			Task.Run(Run);
		}

		/// <summary>
		/// Sent in order as soon as the socket is open; kept while it is being opened again.
		/// </summary>
		public void Send(string json) {
			_outbox.Enqueue(json);
			_outboxSignal.Release();
		}

		/// <summary>
		/// What was sent before is still flushed, then the socket is closed.
		/// </summary>
		public void Close() {
			_closing = true;
			_outboxSignal.Release();
		}

		public void ResetRetryCount() {
			_retryCount = 0;
		}

		private async Task Run() {
			bool opened = false;
			string error = null;
			while (!_closing) {
				using (ClientWebSocket socket = new ClientWebSocket())
				using (CancellationTokenSource stop = CancellationTokenSource.CreateLinkedTokenSource(_cancel.Token)) {
					Task sending = null;
					try {
						await socket.ConnectAsync(_uri, _cancel.Token);
						if (opened) {
							_receive("{\"error_recover\":true}");
						}
						opened = true;
						sending = SendLoop(socket, stop.Token);
						await ReceiveLoop(socket);
					} catch (Exception e) {
						error = e.Message;
					}
					stop.Cancel();
					if (sending != null) {
						await sending;
					}
				}
				if (_closing) {
					break;
				}
				if (_advice.reconnect == Advice.Reconnect.none || ++_retryCount > MAX_RETRY) {
					_receive(LitJson.JsonMapper.ToJson(new Message { { "internal_error", true }, { "error", error } }));
					break;
				}
				await Task.Delay(Math.Max(_advice.interval, RETRY_INTERVAL));
			}
			_finished = true;
		}

		private async Task SendLoop(ClientWebSocket socket, CancellationToken token) {
			try {
				while (true) {
					string json;
					while (_outbox.TryPeek(out json)) {
						await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Text, true, token);
						_outbox.TryDequeue(out json);
					}
					if (_closing) {
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, token);
						// The receive loop ends on the server's close, or at the latest a second later.
						_cancel.CancelAfter(1000);
						return;
					}
					await _outboxSignal.WaitAsync(token);
				}
			} catch (OperationCanceledException) {
			} catch (Exception) {
				socket.Abort();
			}
		}

		private async Task ReceiveLoop(ClientWebSocket socket) {
			byte[] buffer = new byte[8192];
			MemoryStream frame = new MemoryStream();
			while (true) {
				WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancel.Token);
				if (result.MessageType == WebSocketMessageType.Close) {
					return;
				}
				frame.Write(buffer, 0, result.Count);
				if (result.EndOfMessage) {
					_receive(Encoding.UTF8.GetString(frame.ToArray()));
					frame.SetLength(0);
				}
			}
		}
	}
}
