using System;
using System.Diagnostics;
using System.Threading;
using Jalriren.Core;
using Jalriren.Faye;
using Jalriren.Proxy;
using Jalriren.VO;
using LitJson;
using UnityEngine;
using Xunit;

namespace Jalriren.Tests
{
	// Faye (chat and raids) against the faye server the game-server stand-in mounts at /faye and /battle. The
	// clients are made as after login: the login reply's faye_url/battle_faye_url go into ServerConfig, then
	// FayeProxy.CreateClient. Replies are handed in by FayeProxy.HandleMessage each frame, as App.Update does
	// (App itself pumps only once the login chain has run).
	[Collection("Engine")]
	public class FayeTests : IDisposable
	{
		readonly GameServer server = new GameServer();
		readonly FayeProxy faye = App.proxy.fayeProxy;
		int connectionErrors;

		public FayeTests() {
			Engine.Reset();
			Engine.AddSceneObject("App", typeof(App));
			var reply = new JsonData();
			reply["game_type"] = 10;
			reply["api_host"] = server.Url;
			reply["faye_url"] = server.Url + "/faye";
			reply["battle_faye_url"] = server.Url + "/battle";
			reply["assets_version"] = "1";
			reply["access_token"] = "token";
			App.serverConfig.SetConfig(reply);
			faye.CreateClient();
			faye.Reset();
			faye.SetConnectionErrorCallback(() => connectionErrors++, FayeProxy.CLIENT_TYPE_BATTLE);
			faye.SetConnectionErrorCallback(() => connectionErrors++, FayeProxy.ErrorID.chat);
		}

		public void Dispose() {
			faye.onReceiveWorldChatMessage = null;
			server.Dispose();
		}

		// Runs frames until done holds (true) or 10 seconds passed (false).
		static bool Pump(Func<bool> done, FayeClient other = null) {
			var clock = Stopwatch.StartNew();
			while (!done()) {
				if (clock.Elapsed > TimeSpan.FromSeconds(10)) return false;
				Thread.Sleep(10);
				Engine.Frame();
				App.proxy.fayeProxy.HandleMessage();
				if (other != null) other.HandleMessage();
			}
			return true;
		}

		bool OpenChat() {
			bool opened = false;
			faye.OpenChatCh(() => opened = true);
			return Pump(() => opened);
		}

		[Fact]
		public void OpenChatChHandshakesAndSubscribesWorldChat() {
			Assert.False(faye.IsConnected(FayeProxy.CLIENT_TYPE_CHAT));

			Assert.True(OpenChat(), server.Output);

			Assert.True(faye.IsConnected(FayeProxy.CLIENT_TYPE_CHAT));
			Assert.Equal(0, connectionErrors);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void WorldChatPublishedByAnotherClientReachesTheSubscriber() {
			MessageVO received = null;
			faye.onReceiveWorldChatMessage = vo => received = vo;
			Assert.True(OpenChat(), server.Output);

			var other = new ChatFayeClient(App.serverConfig.fayeUrl);
			var message = new Message { { "id", 5 }, { "content", "hello" }, { "player_name", "other" }, { "player_id", 2 } };
			bool published = false;
			other.Publish("/chat/world", message).promise.Done(i => published = true);

			Assert.True(Pump(() => published && received != null, other), server.Output);
			Assert.Equal(5, received.id);
			Assert.Equal("hello", received.content);
			Assert.Equal("other", received.player_name);
			Assert.Equal(2, received.player_id);
			Assert.Equal(0, connectionErrors);
		}

		// The faye server refuses a subscription to a channel name with characters Bayeux does not allow.
		[Fact]
		public void RefusedSubscriptionMarksTheBattleClientUnconnectedAndCallsItsErrorCallback() {
			App.core.playerVO.player_battle_ch = "/players/1/battle#";
			bool subscribed = false;
			faye.OpenPrivateCh().Done(i => subscribed = true);

			Assert.True(Pump(() => connectionErrors > 0), server.Output);
			Assert.False(subscribed);
			Assert.False(faye.IsConnected(FayeProxy.CLIENT_TYPE_BATTLE));
			Assert.Equal(1, connectionErrors);
		}

		// The chat client after a refusal: unconnected, its callback called; the next subscribe handshakes again.
		[Fact]
		public void RefusedSubscriptionMarksTheChatClientUnconnectedAndTheNextSubscribeHandshakesAgain() {
			var chat = new ChatFayeClient(App.serverConfig.fayeUrl);
			int errors = 0;
			chat.onConnectionErrorCalback = () => errors++;
			chat.Subscribe("/chat/world#", json => { }, null);

			Assert.True(Pump(() => errors > 0, chat), server.Output);
			Assert.False(chat.IsConnected());

			bool subscribed = false;
			chat.Subscribe("/chat/world", json => { }, () => subscribed = true);
			Assert.True(Pump(() => subscribed, chat), server.Output);
			Assert.True(chat.IsConnected());
			Assert.Equal(1, errors);
		}
	}
}
