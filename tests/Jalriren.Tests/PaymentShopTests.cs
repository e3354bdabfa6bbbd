using System;
using System.IO;
using Prime31;
using UnityEngine;
using Xunit;

namespace Jalriren.Tests
{
	// The payment shop: ShopMenu → PowerConfirm (the packs, the age band) → PowerShop → a pack →
	// prepare_payment → the store. The billing stand-in answers unpaid, so the client's failure path runs and no 神力 is
	// added; only this test's own call makes a purchase succeed, after which the receipt adds the pack's points
	// (BuyInformation shows the bought and free parts). 神力 are spent on cap expansions, refused when too few.
	[Collection("Engine")]
	public class PaymentShopTests : IDisposable
	{
		const string ToPowerShop = "call LoginBonusWindow.OnClickCloseButton\ntap ShopMenuButton\ncall ShopMenuSceneController.OnClickBuyPowerButton\n";
		const string ToBuyInformation = "tap OtherMenuButton\ncall OtherMenuSceneController.OnClickBuyInformationButton\nscreen\n";

		readonly GameServer server = new GameServer();
		readonly string device;

		public PaymentShopTests() {
			device = Player.TransferredDevice(server.Port);
		}

		public void Dispose() {
			server.Dispose();
			Directory.Delete(device, true);
		}

		[Fact]
		public void AnUnpaidPurchaseGoesHomeAndAddsNoPoints() {
			string output = Player.Run(Player.ToHome + ToPowerShop + "screen\ntap button3\ntap powerListItemPrefab(Clone)\nscreen\ntap ConfirmButton\nscreen\n"
				+ ToBuyInformation + "quit\n", server.Port, device);

			Assert.True(Player.Has(Player.Screen(output, 0), "button button3"), output);
			string failed = Player.Screen(output, 1);
			Assert.True(Player.Has(failed, "text MainText \"現在、神力を購入することができません。自宅に戻ります。\""), output);
			Assert.True(Player.Has(Player.Screen(output, 2), "scene MainMenu"), output);
			string info = Player.Screen(output, 3);
			Assert.True(Player.Has(info, "text _chargePointText \"0\"") && Player.Has(info, "text _freePointText \"50\""), output);
			Assert.DoesNotContain("[Exception]", output);
		}

		[Fact]
		public void AnAgeBandPastItsMonthlyLimitIsRefused() {
			string output = Player.Run(Player.ToHome + ToPowerShop + "tap button1\ntap yesButton\ntap powerListItemPrefab(Clone) #2\nscreen\nquit\n", server.Port, device);

			Assert.True(Player.Has(Player.Screen(output, 0), "text MainText \"年齢制限のため、このアイテムを購入できません。\""), output);
		}

		[Fact]
		public void ExpandingACapWithTooFewPointsIsRefused() {
			string output = Player.Run(Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap ShopMenuButton\n"
				+ "call ShopMenuSceneController.OnClickExpandCharaMaxButton\ntap yesButton\nscreen\nquit\n", server.Port, device);

			Assert.True(Player.Has(Player.Screen(output, 0), "text MainText \"神力が足りません。\""), output);
		}

		// In this process, so that the test's own call reaches the billing stand-in the game uses.
		[Fact]
		public void APaidPurchaseAddsThePacksPointsWhichExpandACap() {
			string commands = Path.Combine(device, "commands.txt");
			File.WriteAllText(commands, Player.ToHome + ToPowerShop + "tap button3\ntap powerListItemPrefab(Clone)\nscreen\ntap ConfirmButton\nscreen\n"
				+ "call ShopMenuSceneController.OnClickExpandCharaMaxButton\ntap yesButton\nscreen\ntap ConfirmButton\n"
				+ "tap OtherMenuButton\ncall OtherMenuSceneController.OnClickBuyInformationButton\nscreen\nquit\n");
			TextWriter stdout = Console.Out, stderr = Console.Error;
			var output = new StringWriter();
			Environment.SetEnvironmentVariable("UNITY_DATA_DIR", device);
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "*=127.0.0.1:" + server.Port);
			try {
				Engine.Reset();
				Console.SetOut(output);
				GoogleIAB.succeedNextPurchaseForTests(new GooglePurchase { orderId = "GPA.0001", purchaseToken = "token-0001", originalJson = "{}" });
				Program.Main(new[] { commands });
			} finally {
				Console.SetOut(stdout);
				Console.SetError(stderr);
				Environment.SetEnvironmentVariable("UNITY_DATA_DIR", null);
				Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
				Engine.Reset();
			}

			string text = output.ToString();
			Assert.True(Player.Has(Player.Screen(text, 0), "text MainText \"購入が完了しました。\""), text);
			Assert.True(Player.Has(Player.Screen(text, 1), "scene ShopMenu"), text);
			Assert.True(Player.Has(Player.Screen(text, 2), "text MainText \"式姫の最大所持数が\\n+5 増えました\""), text);
			string info = Player.Screen(text, 3);
			Assert.True(Player.Has(info, "text _chargePointText \"70\"") && Player.Has(info, "text _freePointText \"0\""), text);
			Assert.DoesNotContain("[Exception]", text);
		}
	}
}
