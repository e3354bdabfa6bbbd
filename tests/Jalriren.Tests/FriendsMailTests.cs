using Xunit;

namespace Jalriren.Tests
{
	// Home → FriendMenu: the friend list (アキ, フユ; a long tap shows a friend's unit), a search by display id and an offer, which the other player
	// (ナツ, on her own device) finds among her offers and accepts; then each is on the other's list, and a friend
	// can be removed; the list sorts by rank.
	public class FriendsTests : SeededDeviceTests
	{
		public FriendsTests(SeededDevice seeded) : base(seeded) { }

		[Fact]
		public void OfferIsAcceptedByTheOther() {
			const string friends = "call MainMenuSceneController.OnClickFriendMenuButton\ncall FriendMenuSceneController.OnClickFriendListButton\n";
			string output = seeded.Run(friends + "screen\nhold cellBase(Clone) #1\nscreen\ntap ReturnButton\ntap ReturnButton\n"
				+ "call FriendMenuSceneController.OnClickFriendSerchButton\ntype DisplayIdField 100002\ncall FriendSearchSceneController.OnClickSerchButton\n"
				+ "screen\ntap offerButton\nscreen\n");
			string list = Player.Screen(output, 0), found = Player.Screen(output, 2);
			Assert.True(Player.Has(list, "text userName \"アキ\"") && Player.Has(list, "text userName \"フユ\""), list);
			// A long tap on アキ's row shows her support unit (another player's unit).
			Assert.True(Player.Has(Player.Screen(output, 1), "text CharNameText \"剣の式姫\""), output);
			Assert.Contains("GET /api/units/22/others_detail.json 200", seeded.Server.Output);
			Assert.True(Player.Has(found, "text userName \"ナツ\"") && Player.Has(found, "text friendID \"100002\""), found);
			Assert.True(Player.Has(Player.Screen(output, 3), "text MainText \"フレンド申請を行いました\""), output);

			output = seeded.RunAs("87654321", "pass5678", "call MainMenuSceneController.OnClickFriendMenuButton\n"
				+ "call FriendMenuSceneController.OnClickOfferdListButton\nscreen\ntap cellBase(Clone) #2\ntap yesButton\nscreen\n"
				+ "tap ConfirmButton\ntap ReturnButton\ncall FriendMenuSceneController.OnClickFriendListButton\nscreen\n");
			string offers = Player.Screen(output, 0);
			Assert.True(Player.Has(offers, "text userName \"アキ\"") && Player.Has(offers, "text userName \"ハル\""), offers);
			Assert.True(Player.Has(Player.Screen(output, 1), "text MainText \"フレンド申請を許可しました\""), output);
			Assert.True(Player.Has(Player.Screen(output, 2), "text userName \"ハル\""), output);

			// ナツ is now on ハル's list (sorted by id: ナツ, アキ, フユ); removing the third leaves two.
			output = seeded.Run(friends + "screen\ntap cellBase(Clone) #3\ntap deleteButton\ntap YesButton\nscreen\ntap ConfirmButton\nscreen\n"
				+ "tap sortButton\ncall FriendListSortWindow.OnClickSortType 2\nscreen\n");
			Assert.True(Player.Has(Player.Screen(output, 0), "text userName \"ナツ\"") && Player.Has(Player.Screen(output, 0), "text friendNum \"3\""), output);
			Assert.True(Player.Has(Player.Screen(output, 1), "text MainText \"フレンドを解除しました\""), output);
			string after = Player.Screen(output, 2);
			Assert.True(Player.Has(after, "text friendNum \"2\"") && !Player.Has(after, "text userName \"フユ\""), after);
			// Sorted by rank, lowest first: アキ (4) before ナツ (7).
			string byRank = Player.Screen(output, 3);
			Assert.True(Player.Has(byRank, "text label \"ランク低\"") && byRank.IndexOf("\"アキ\"") < byRank.IndexOf("\"ナツ\""), byRank);
		}
	}

	// The search refuses an unknown display id, and an offer to a player already a friend is refused.
	public class FriendRefusalTests : SeededDeviceTests
	{
		public FriendRefusalTests(SeededDevice seeded) : base(seeded) { }

		[Fact]
		public void UnknownIdAndFriendAlreadyAreRefused() {
			string output = seeded.Run("call MainMenuSceneController.OnClickFriendMenuButton\ncall FriendMenuSceneController.OnClickFriendSerchButton\n"
				+ "type DisplayIdField 999999\ncall FriendSearchSceneController.OnClickSerchButton\nscreen\ntap ConfirmButton\n"
				+ "type DisplayIdField 100003\ncall FriendSearchSceneController.OnClickSerchButton\ntap offerButton\nscreen\n");
			Assert.True(Player.Has(Player.Screen(output, 0), "text MainText \"そのIDのプレイヤーは見つかりません。\""), output);
			Assert.True(Player.Has(Player.Screen(output, 1), "text MainText \"すでにフレンドです。\""), output);
		}
	}

	// Home (2 unread) → the inbox → the attachment mail (received once: the button is gone when it is opened
	// again) → アキ's mail → a reply, which アキ (on her own device) finds unread in her inbox and reads.
	public class MailTests : SeededDeviceTests
	{
		public MailTests(SeededDevice seeded) : base(seeded) { }

		[Fact]
		public void MailIsSentAndReadByTheOther() {
			string output = seeded.Run("screen\ncall MainMenuSceneController.OnClickMailButton\nscreen\ntap _listItemPrefab(Clone) #1\nscreen\n"
				+ "call MailDetail.OnClickReceiveButton\nscreen\ntap ConfirmButton\ntap ReturnButton\ntap _listItemPrefab(Clone) #1\nscreen\n"
				+ "tap ReturnButton\ntap _listItemPrefab(Clone) #2\ncall MailDetail.OnClickReplyButton\ntype inputBodyField 明日はどうですか。\n"
				+ "call InBoxMailSendSceneController.OnClickSendButton\nscreen\n");
			Assert.True(Player.Has(Player.Screen(output, 0), "text Value \"2\""), output);
			string inbox = Player.Screen(output, 1);
			Assert.Contains("text sender \"学園\"\ntext subject \"お詫びの品\"", inbox);
			Assert.Contains("text sender \"アキ\"\ntext subject \"こんにちは\"", inbox);
			Assert.True(Player.Has(Player.Screen(output, 2), "button receiveButton"), output);
			Assert.True(Player.Has(Player.Screen(output, 3), "text MainText \"アイテムを受け取りました\""), output);
			string again = Player.Screen(output, 4);
			Assert.True(Player.Has(again, "text bodyText \"霊水をお送りします。\"") && !Player.Has(again, "button receiveButton"), again);
			Assert.True(Player.Has(Player.Screen(output, 5), "text MainText \"送信しました\""), output);

			output = seeded.RunAs("33333333", "pass3333", "screen\ncall MainMenuSceneController.OnClickMailButton\ntap _listItemPrefab(Clone) #1\nscreen\n");
			Assert.True(Player.Has(Player.Screen(output, 0), "text Value \"1\""), output);
			string read = Player.Screen(output, 1);
			Assert.True(Player.Has(read, "text subject \"Re: こんにちは\"") && Player.Has(read, "text from \"ハル\""), read);
			Assert.True(Player.Has(read, "text bodyText \"明日はどうですか。\""), read);
		}
	}

	// A mail whose attachment is not received is not deleted, an empty reply is not sent, and deleting all keeps
	// that mail.
	public class MailRefusalTests : SeededDeviceTests
	{
		public MailRefusalTests(SeededDevice seeded) : base(seeded) { }

		[Fact]
		public void LockedMailStaysAndEmptyMailIsNotSent() {
			string output = seeded.Run("call MainMenuSceneController.OnClickMailButton\ntap _listItemPrefab(Clone) #1\n"
				+ "call MailDetail.OnClickDeleteButton\nscreen\ntap ConfirmButton\ntap ReturnButton\ntap _listItemPrefab(Clone) #2\n"
				+ "call MailDetail.OnClickReplyButton\ncall InBoxMailSendSceneController.OnClickSendButton\nscreen\ntap ConfirmButton\n"
				+ "tap ReturnButton\ncall InBoxMailMenuSceneController.OnClickDeleteAllInboxButton\ntap YesButton\nscreen\n");
			Assert.True(Player.Has(Player.Screen(output, 0), "text MainText \"保護中または添付物を受け取っていない書簡は削除できません。\""), output);
			Assert.True(Player.Has(Player.Screen(output, 1), "text MainText \"内容を入力してください\""), output);
			Assert.DoesNotContain("POST /api/mail_messages.json", seeded.Server.Output);
			string kept = Player.Screen(output, 2);
			Assert.True(Player.Has(kept, "text subject \"お詫びの品\"") && !Player.Has(kept, "text subject \"こんにちは\""), kept);
		}
	}
}
