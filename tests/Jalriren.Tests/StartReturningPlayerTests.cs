using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Jalriren.Tests
{
	// The start for a returning player. On a new device the seeded player's transfer code moves the
	// account to this device's uuid (TapStart's transfer window); at the next start the title's tap logs in with that
	// uuid (access point, login, init, player, units, inventories, lots, party, masters, Faye), downloads the asset
	// bundles and runs MainMenu's loads: the home screen shows the heroine (named like the player) with her level,
	// and the day's login bonus window.
	public class StartReturningPlayerTests
	{
		[Fact]
		public void ReturningPlayerReachesTheHomeScreenWithTheLoginBonus() {
			string device = Directory.CreateTempSubdirectory("device-").FullName;
			try {
				using (var server = new GameServer()) {
					string transfer = Player.Run("call TapStartSceneController.OnClickHangOverButton\ntype HangOverCodeInputField 12345678\n"
						+ "type HangOverPasswordInputField pass1234\ntap YesButton\nscreen\nquit\n", server.Port, device);
					Assert.Contains("text MainText \"機種変更が完了しました。\"", transfer);

					// The first start after the transfer clears the cache (a new engine version) before logging in.
					string output = Player.Run("call TapStartSceneController.OnClick\ntap ConfirmButton\nscreen\nquit\n", server.Port, device);

					Assert.Matches(new Regex("^scene MainMenu$", RegexOptions.Multiline), output);
					Assert.Matches(new Regex("^window LoginBonusWindow$", RegexOptions.Multiline), output);
					Assert.Contains("text _unitNameText \"ハル\"", output);
					Assert.Contains("text _unitLevelText \"Lv.8\"", output);
					Assert.DoesNotContain("[Exception]", output);
					Assert.DoesNotContain("[Error]", output);
				}
			} finally {
				Directory.Delete(device, true);
			}
		}

		// A log-in that the server answers with no JSON (a gateway's error page) shows the failure, whose close goes back
		// to the title.
		[Fact]
		public void ALogInAnsweredWithAnErrorPageShowsTheFailure() {
			string device;
			using (var server = new GameServer()) device = Player.TransferredDevice(server.Port);
			int port = Player.FreePort();
			var gateway = new HttpListener();
			gateway.Prefixes.Add("http://127.0.0.1:" + port + "/");
			gateway.Start();
			Task.Run(() => {
				while (gateway.IsListening) {
					HttpListenerContext c;
					try { c = gateway.GetContext(); } catch (HttpListenerException) { return; }
					bool accessPoint = c.Request.Url.AbsolutePath.StartsWith("/api/access_points/");
					byte[] body = Encoding.UTF8.GetBytes(accessPoint ? "{\"status_num\":1,\"message\":\"\",\"url\":\"http://127.0.0.1:" + port + "\",\"asset_url\":\"\"}"
						: "<html><body>Bad Gateway</body></html>");
					c.Response.StatusCode = accessPoint ? 200 : 502;
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			});
			try {
				string output = Player.Run(Player.ToHome + "screen\ntap ConfirmButton\nscreen\nquit\n", port, device);

				string failed = Player.Screen(output, 0);
				Assert.True(Player.Has(failed, "text TitleText \"ログイン失敗\"") && Player.Has(failed, "text MainText \"ログインできませんでした。\\nタイトル画面に戻ります。\""), output);
				Assert.True(Player.Has(Player.Screen(output, 1), "scene TapStart"), output);
				Assert.DoesNotContain("[Exception]", output);
			} finally {
				gateway.Close();
				Directory.Delete(device, true);
			}
		}
	}
}
