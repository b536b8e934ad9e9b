/*
 * Drives the running game through its options dialog and checks both what the screen shows and
 * what the in-process server holds afterwards. Each test starts a server with Boot.Server and
 * signs a device in with Boot.Game. It then taps, types and advances frames through Player.Program
 * and Boot, and asserts on text, PlayerPrefs, singletons and the server's player records.
 * OpenOptions must run before any tap under the Option path, because GameObject.Find only reaches
 * those objects while that dialog is up. Flows that quit the game run as scripts in Boot.RunPlayer
 * and are judged by their printed output; afterwards, Boot.Game with the same device signs it in
 * again.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The options dialog (top navigation's OptionButton) and what it reaches: the toggles, my info, the
	/// language, the coupon, reset, sharing, the recommender, the account key, tips, the screen saver and the back key.</summary>
	public class OptionTests
	{
		/// <summary>
		/// Prefix for the options dialog's children; it is concatenated with a child name, so it
		/// keeps its trailing slash.
		/// </summary>
		const string Option = "Main/Canvas/DialogOption/";
		/// <summary>
		/// The confirm dialog's OK button, shared by every yes/no step that the options raise.
		/// </summary>
		const string Confirm = "Main/Canvas/DialogConfirm/OkButton";

		/// <summary>
		/// Looks up the MainGameManager singleton on each read, so after a Boot.Game restart it
		/// returns the new session's data rather than a stale copy.
		/// </summary>
		static PlayerData Data { get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; } }

		/// <summary>
		/// Fails unless the dialog manager reports the option dialog within 5 of Boot.Until's
		/// limit, then waits one frame before callers look up its children by path.
		/// </summary>
		static void OpenOptions()
		{
			Assert.True(Player.Program.Tap("OptionButton"));
			Assert.True(Boot.Until(() => Boot.Dialog == DialogType.Option, 5));
			Boot.Frames(1);
		}

		/// <summary>
		/// GameObject.Find returns only active objects, so this is true only when the path exists
		/// and is shown.
		/// </summary>
		static bool Shown(string path)
		{
			return GameObject.Find(path) != null;
		}

		[Fact]
		public void TheTogglesAreKeptAcrossARestart()
		{
			using (Boot.Server())
			{
				var device = Boot.Game();
				OpenOptions();
				// A fresh install starts at 60 frames a second; after the low power toggle below,
				// the rate must read 40.
				Assert.Equal(60, Application.targetFrameRate);
				Player.Program.Tap(Option + "OnClickSetPush");
				Player.Program.Tap(Option + "OnClickBgmSetting");
				Player.Program.Tap(Option + "OnClickEffectSoundSetting");
				Player.Program.Tap(Option + "OnClickLowPowerMode");
				Player.Program.Tap(Option + "OnClickScreenSaverMode");
				// The screen saver toggle asks for confirmation, and two frames let the confirm
				// dialog appear before its message is read.
				Boot.Frames(2);
				Assert.Equal("Dim the screen when you leave the game idle?", Boot.Text("Main/Canvas/DialogConfirm/MessageText"));
				Player.Program.Tap(Confirm);
				Boot.Frames(2);
				// The tip toggle also raises a confirm dialog, which the next Confirm tap answers.
				Player.Program.Tap(Option + "OnClickTipTextSetting");
				Boot.Frames(2);
				Player.Program.Tap(Confirm);
				Boot.Frames(2);
				Assert.Equal(40, Application.targetFrameRate);
				Assert.True(PlayerPrefsX.GetBool("push_mute", false));
				Assert.True(BGMSoundManager.Mute && EffectSoundManager.Mute);
				Assert.True(Singleton.MonoBehaviour<ScreenSaverPopUpManager>.Instance.ActiveScreenSaveMode);
				Assert.False(Singleton.MonoBehaviour<TipManager>.Instance.Active);

				// Restarting on the same device means the checks below read what was stored, not
				// what was still in memory.
				Boot.Game(device);
				OpenOptions();
				// Each setting shows or hides a child, so which paths are found gives the stored
				// state of each toggle.
				foreach (var on in new[] { "PushSetting", "BGMSoundSetting", "EffectSoundSetting", "TipTextModeSetting" }) Assert.True(Shown(Option + on));
				foreach (var off in new[] { "LowPowerModeSetting", "ScreenSaverModeSetting" }) Assert.False(Shown(Option + off));
				Assert.Equal(40, Application.targetFrameRate);
				// the push toggle reads back what was kept: a tap now unmutes
				Player.Program.Tap(Option + "OnClickSetPush");
				// The default of true makes this pass only if the key was actually written as
				// false.
				Assert.False(PlayerPrefsX.GetBool("push_mute", true));
			}
		}

		[Fact]
		public void MyInfoShowsTheAccrualsHeroesAndTheBestHeroAndEquipment()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// Sets the player's stage values so that the info dialog below reads 12 highest
				// and 30 accrued.
				Boot.Change(server, device, p => { p.HighestStage = 12; p.AccrueStage = 30; });
				OpenOptions();
				Player.Program.Tap(Option + "OnClickInfo");
				// Waits up to 10 for a non-empty equipment name before reading any field, taking
				// it as the sign that the dialog has its data.
				Assert.True(Boot.Until(() => Boot.Text("Main/Canvas/DialogMyInfo/EquipName") != null && Boot.Text("Main/Canvas/DialogMyInfo/EquipName") != "", 10));
				const string Info = "Main/Canvas/DialogMyInfo/";
				Assert.Equal("12", Boot.Text(Info + "HighestStageValue"));
				Assert.Equal("30", Boot.Text(Info + "AccureStageValue"));
				// A new player has one hired hero, the Knight.
				Assert.Equal("1", Boot.Text(Info + "HiredHeroValue"));
				Assert.Equal("Knight", Boot.Text(Info + "HeroName"));
				// of what a new player holds, the iron sword has the highest grade
				Assert.Equal("Iron Sword", Boot.Text(Info + "EquipName"));
			}
		}

		[Fact]
		public void ChangingTheLanguageRestartsThroughLoadingInThatLanguage()
		{
			using (Boot.Server())
			{
				Boot.Game();
				OpenOptions();
				Player.Program.Tap(Option + "OnClickSetLanguage");
				Boot.Frames(2);
				// The button of the current language is not interactable, so this confirms English
				// as the starting language.
				Assert.False(GameObject.Find("Main/Canvas/DialogChangeLanguage/English").GetComponent<UnityEngine.UI.Button>().IsInteractable());
				Player.Program.Tap("Main/Canvas/DialogChangeLanguage/OnClickKorean");
				Boot.Frames(2);
				// The alert title is already in Korean before OK is tapped.
				Assert.Equal("언어", Boot.Text("Main/Canvas/DialogAlert/TitleText"));
				var scenes = new System.Collections.Generic.List<string>();
				// Subscribing only now means the list records just the scenes that the restart
				// loads, in order.
				UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);
				Player.Program.Tap("Main/Canvas/DialogAlert/OkButton");
				// Boot.Play advances the game for up to 120 while waiting; the failure message
				// lists the scenes loaded so far.
				Assert.True(Boot.Play(() => scenes.Count == 2 && Boot.InGame() && GameObject.Find("OptionButton") != null, 120), "scenes loaded: " + string.Join(",", scenes));
				// The restart loads exactly two scenes: loading first, then game.
				Assert.Equal(new[] { "loading", "game" }, scenes);
				Assert.Equal(LanguageManager.Language.KOREAN, Singleton.Normal<LanguageManager>.Instance.CurrentLanguage);
				OpenOptions();
				// The options title is read after the restart to show that the dialog itself now
				// uses Korean.
				Assert.Equal("설정", Boot.Text(Option + "Title"));
			}
		}

		/// <summary>
		/// No confirm tap follows the typing; callers wait for the reward or alert right after, so
		/// the typed input alone leads to the coupon request.
		/// </summary>
		static void UseCoupon(string code)
		{
			OpenOptions();
			Player.Program.Tap(Option + "OnClickEnterCoupon");
			Boot.Frames(2);
			Assert.True(Player.Program.Type("Main/Canvas/DialogInputField/InputText", code));
		}

		[Fact]
		public void ACouponGivesItsReward()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				UseCoupon("WELCOME100");
				Assert.True(Boot.Until(() => Boot.Dialog == DialogType.Reward, 10));
				Boot.Frames(1);
				Assert.Equal("Coupon Reward", Boot.Text("Main/Canvas/DialogReward/RewardTypeDescription"));
				Assert.Equal("100", Boot.Text("Main/Canvas/DialogReward/CountText"));
				Assert.Equal(100, Data.Gem);
				// The server's gem count and its used-coupon list must both agree with the client.
				Assert.Equal(100, server.Players.All.Single().GetCurrency("gem"));
				Assert.Equal(new[] { "WELCOME100" }, server.Players.All.Single().UsedCoupons);
			}
		}

		[Fact]
		public void AUsedOrUnknownCouponShowsTheWrongCouponAlert()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				// The first code succeeds, while the repeat and the unknown code each raise the
				// alert; the totals below show that only one 100-gem reward landed.
				foreach (var code in new[] { "WELCOME100", "WELCOME100", "NOSUCHCODE" })
				{
					UseCoupon(code);
					// Either dialog ends the wait, but only the alert's message is checked, so the
					// first pass's reward dialog goes through unchecked.
					Assert.True(Boot.Until(() => Boot.Dialog == DialogType.Reward || Boot.Dialog == DialogType.Alert, 10));
					Boot.Frames(1);
					if (Boot.Dialog == DialogType.Alert)
						Assert.Equal("This coupon code is not valid.", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
					// All dialogs are closed between codes so that the next UseCoupon can open the
					// options again.
					Singleton.Normal<DialogManager>.Instance.PopAllDialogs();
					Boot.Frames(2);
				}
				Assert.Equal(100, server.Players.All.Single().GetCurrency("gem"));
				Assert.Equal(100, Data.Gem);
			}
		}

		[Fact]
		public void ResetDataForgetsThePlayerAndQuitsAndTheNextStartSignsUpAfresh()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// Kept to show that the next start signs up a player with a different identity.
				var uuid = server.Players.All.Single().Uuid;
				// the game ends its process as it quits: the reset is made in the Player, whose last line doesn't run
				var output = Boot.RunPlayer(device, "wait 4", "tap OptionButton", "wait 1", "tap " + Option + "OnClickResetData", "wait 1",
					"show Main/Canvas/DialogConfirm/OkButtonText", "tap " + Confirm, "wait 1", "show Main/Canvas/DialogConfirm/TitleText", "tap " + Confirm,
					"wait 3", "tap Main/Canvas/DialogAlert/OkButton", "wait 2", "show Main/Canvas/DialogAlert");
				// The script's show commands print the object's name and its quoted text: the
				// first confirm carries the reset label, and the second asks again.
				Assert.Contains("OkButtonText \"Reset Data\"", output);
				Assert.Contains("TitleText \"Are you sure?\"", output);
				Assert.DoesNotContain("DialogAlert", output);
				// The server no longer holds any player once the reset is confirmed.
				Assert.Empty(server.Players.All);

				// Starting the same device again signs up a new player, whose uuid the client
				// keeps under the uuid key.
				Boot.Game(device);
				Assert.NotEqual(uuid, server.Players.All.Single().Uuid);
				Assert.Equal(server.Players.All.Single().Uuid, PlayerPrefs.GetString("uuid"));
			}
		}

		[Fact]
		public void ARegisteredRecommenderCodeCountsForItsPlayer()
		{
			using (var server = Boot.Server())
			{
				var first = Boot.Game();
				// The first player's code, registered below by two new players in turn.
				var code = server.Players.All.Single().RecommenderCode;
				for (int i = 0; i < 2; i++)
				{
					// A new device on each pass, so each registration comes from a different new
					// player.
					Boot.Game();
					OpenOptions();
					Assert.True(Shown(Option + "InputRecommander"));
					Player.Program.Tap(Option + "OnClickRegistRecommender");
					Boot.Frames(2);
					Player.Program.Type("Main/Canvas/DialogRegistRecommender/RecommenderCodeInput", code);
					Player.Program.Tap("Main/Canvas/DialogRegistRecommender/OnClickConfirm");
					Assert.True(Boot.Until(() => Boot.Dialog == DialogType.Alert, 10));
					Assert.Equal("Code Registered", Boot.Text("Main/Canvas/DialogAlert/TitleText"));
					Player.Program.Tap("Main/Canvas/DialogAlert/OkButton");
					Assert.Equal("t", Data.EventArguments[2]);
					// Last is the player created in this pass.
					Assert.Equal(code, server.Players.All.Last().RecommendedBy);
					// the player is mailed its reward
					Assert.Equal("reward_gem_100", server.Players.All.Last().Mails.Single(m => m.Type == "recommend").Reward);
				}
				// the code's owner, the reward of each slot that its recommendations reach
				Assert.Equal(new[] { "reward_gem_10", "reward_gem_50" }, server.Players.All.First().Mails.Where(m => m.Type == "recommend").Select(m => m.Reward));

				// Back on the first device, the code's owner sees its recommender count and which
				// reward slots are marked as rewarded.
				Boot.Game(first);
				OpenOptions();
				Player.Program.Tap(Option + "OnClickShowRecommenderCode");
				Assert.True(Boot.Until(() => Boot.Dialog == DialogType.ShowRecommenderCode, 10));
				Boot.Frames(1);
				const string Show = "Main/Canvas/DialogShowRecommenderCode/";
				Assert.Equal(code, Boot.Text(Show + "RecommenderCodeText"));
				Assert.Equal("Recommended by 2 players", Boot.Text(Show + "CurrentRecommendedCountText"));
				// Two recommendations reach slots 0 and 1 only; slot 1 is the 50 reward for 2
				// players, matching the second mail above.
				Assert.True(Shown(Show + "RewardSlot0/RewardedOverlayPanel"));
				Assert.True(Shown(Show + "RewardSlot1/RewardedOverlayPanel"));
				Assert.False(Shown(Show + "RewardSlot2/RewardedOverlayPanel"));
				Assert.Equal("50", Boot.Text(Show + "RewardSlot1/RewardAmountText"));
				Assert.Equal("2 players", Boot.Text(Show + "RewardSlot1/RecommendedCountText"));
			}
		}

		/// <summary>
		/// Opens the options, enters a transfer code and confirms it, then waits for the alert that
		/// reports the outcome; callers check its message.
		/// </summary>
		static void ApplyTransferCode(string code)
		{
			OpenOptions();
			Player.Program.Tap(Option + "OnClickApplyAccountVerifyingCode");
			Boot.Frames(2);
			Player.Program.Type("Main/Canvas/DialogInputField/InputText", code);
			Player.Program.Tap("Main/Canvas/DialogInputField/ConfirmButton");
			Assert.True(Boot.Until(() => Boot.Dialog == DialogType.Alert, 10));
		}

		[Fact]
		public void ATransferCodeMovesTheAccountToAnotherDevice()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var first = server.Players.All.Single();
				OpenOptions();
				Player.Program.Tap(Option + "OnClickGetAccountVerifyingCode");
				Boot.Frames(2);
				Player.Program.Tap("Main/Canvas/DialogShowAccountVerifyingCode/GetCodeCallback");
				// The code is read from the dialog's data-bound context, and the wait treats the
				// copy button turning interactable as the sign that the code has arrived.
				var context = (Ignite.DataBind.Dialog.DialogShowAccountVerifyingCodeContext)Slash.Unity.DataBind.Core.Presentation.ContextHolder.Of(GameObject.Find("Main/Canvas/DialogShowAccountVerifyingCode")).Context;
				Assert.True(Boot.Until(() => context.CopyButtonInteractable, 10));
				// The shown code must equal the server's transfer code for this player.
				Assert.Equal(first.TransferCode, context.AccountVerifyingCode);

				// applied on another device, the code links it and the game quits (in the Player, as quitting ends the process)
				var other = Boot.Game();
				var output = Boot.RunPlayer(other, "wait 4", "tap OptionButton", "wait 1", "tap " + Option + "OnClickApplyAccountVerifyingCode", "wait 1",
					"type Main/Canvas/DialogInputField/InputText " + context.AccountVerifyingCode, "tap Main/Canvas/DialogInputField/ConfirmButton", "wait 3",
					"show Main/Canvas/DialogAlert/TitleText", "tap Main/Canvas/DialogAlert/OkButton", "wait 2", "show Main/Canvas/DialogAlert");
				// The absence of any "no active object" line means the alert title was present
				// when the script showed it.
				Assert.Contains("TitleText \"Linked\"", output);
				Assert.DoesNotContain("no active object", output);

				// Signing the other device in again now loads the first player's id.
				Boot.Game(other);
				Assert.Equal(first.Id.ToString(), Data.PlayerID.ToString());
			}
		}

		[Fact]
		public void AnUnknownTransferCodeShowsTheWrongCodeAlertAndKeepsThePlayer()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var uuid = PlayerPrefs.GetString("uuid");
				// A code that the server has never issued.
				ApplyTransferCode("NOSUCHCODE12");
				Boot.Frames(1);
				// Searched among all alert controllers rather than by path, so the check holds
				// whichever alert instance carries the message.
				Assert.Contains(GameObject.FindObjectsOfType<DialogControllerAlert>(), a => a.MessageText.text == "This key is not valid. Please check it and try again.");
				Assert.Equal(uuid, PlayerPrefs.GetString("uuid"));
				// A failed code must not request the quit that a successful link leads to.
				Assert.False(Engine.QuitRequested);
			}
		}

		[Fact]
		public void AccountLinkageSignInIsRefusedAndThePlayerStays()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var uuid = PlayerPrefs.GetString("uuid");
				OpenOptions();
				Player.Program.Tap(Option + "OnClickAccountLinkageButton");
				Boot.Frames(2);
				// Both counters are read first so that each check measures only the requests made
				// here.
				var connects = UM_GameServiceManager.ConnectRequests;
				var logins = Facebook.Unity.FB.LoginRequests.Count;
				Player.Program.Tap("Main/Canvas/DialogAccountLinkage/OnClickAccountLinkage");
				// The game-services button adds exactly one connect request.
				Assert.True(Boot.Until(() => UM_GameServiceManager.ConnectRequests == connects + 1, 10));
				Player.Program.Tap("Main/Canvas/DialogAccountLinkage/OnClickAccountLinkageWithFaceBook");
				// No alert comes within 3, the Facebook button adds one login request, and the
				// uuid stays unchanged on both the device and the server.
				Assert.False(Boot.Until(() => Boot.Dialog == DialogType.Alert, 3));
				Assert.Equal(logins + 1, Facebook.Unity.FB.LoginRequests.Count);
				Assert.Equal(uuid, PlayerPrefs.GetString("uuid"));
				Assert.Equal(uuid, server.Players.All.Single().Uuid);
			}
		}

		[Fact]
		public void TheBackKeyPopsTheOpenDialogAndWithNoneAsksToQuit()
		{
			using (Boot.Server())
			{
				// a returning player (the intro's end turns the event system off; the first fight after it turns it on), in the
				// Player, as quitting ends the process: its last line doesn't run
				var output = Boot.RunPlayer(Boot.Game(), "wait 4", "tap OptionButton", "wait 1", "show " + Option + "Title", "key Escape", "wait 1",
					"show " + Option + "Title", "key Escape", "wait 1", "show Main/Canvas/DialogConfirm/MessageText", "tap " + Confirm, "wait 2",
					"show Main/Canvas/DialogConfirm/MessageText");
				// Keeps the three show lines: the options title, the failed show after the first
				// Escape closed the dialog, and the quit question after the second Escape found no
				// dialog open.
				var lines = output.Split('\n').Where(l => l.Contains("Title") || l.Contains("MessageText")).ToArray();
				Assert.Equal(3, lines.Length);
				// Only the start of the line is fixed, because the title's text is not pinned
				// here.
				Assert.StartsWith("Title \"", lines[0]);
				Assert.Equal("show: no active object " + Option + "Title", lines[1]);
				Assert.Equal("MessageText \"Quit the game?\"", lines[2]);
			}
		}

		[Fact]
		public void TheTipDoesWhatItNamesAndTheScreenSaverOpensAfterAMinuteWithoutATouch()
		{
			using (var server = Boot.Server())
			{
				// past the first stage, where the intro runs (and starts the tips at its end)
				Boot.Change(server, Boot.Game(), p => { p.Stage = 6; p.AccrueStage = 6; p.HighestStage = 5; });
				// Kept to query the screen saver popup's state later.
				var dialogs = Singleton.Normal<DialogManager>.Instance;
				// Tips appear on their own after sign-in; the wait allows up to 60 for one to
				// show.
				Assert.True(Boot.Until(() => GameObject.Find("Main/Canvas/DialogTip") != null, 60));
				Boot.Frames(1);
				// The tip is read from its data-bound context, so the checks follow whichever tip
				// came up.
				var tip = ((Ignite.DataBind.Dialog.DialogTipContext)Slash.Unity.DataBind.Core.Presentation.ContextHolder.Of(GameObject.Find("Main/Canvas/DialogTip")).Context).Tip;
				Assert.Equal(tip.TipData.Text, tip.Text);
				Assert.True(Player.Program.Tap("Main/Canvas/DialogTip/Tip.OnClickText"));
				Boot.Frames(2);
				// The coupon link opens the coupon input and the gem-shop link turns on the gem
				// toggle; any other link type leaves the tip dialog on top.
				switch (tip.TipData.OpenPopup)
				{
					case CSVData.TipData.LinkType.OPTION_COUPON:
						Assert.Equal("Coupon", Boot.Text("Main/Canvas/DialogInputField/TitleText"));
						break;
					case CSVData.TipData.LinkType.SHOP_GEM:
						Assert.True(GameObject.Find("Main/Canvas/ShopTab").GetComponent<UIComponentShopTab>().GemShopToggle.isOn);
						break;
					default:
						Assert.Equal(DialogType.Tip, Boot.Dialog);
						break;
				}
				// Closes whatever the tip opened before the options are used.
				dialogs.PopAllDialogs();

				OpenOptions();
				Player.Program.Tap(Option + "OnClickScreenSaverMode");
				Boot.Frames(2);
				Player.Program.Tap(Confirm);
				Player.Program.Tap(Option + "OnClickCloseBtn");
				// Counting 30 frames to a second, 59 seconds pass without a touch, and the screen
				// saver must still be closed.
				Boot.Frames(59 * 30);
				Assert.False(dialogs.CheckDialogTypeActive(DialogType.ScreenSaverPopUp));
				Boot.Frames(2 * 30);
				// Two more seconds take the idle time past a minute, so the popup is open; a tap
				// on it then closes it.
				Assert.True(dialogs.CheckDialogTypeActive(DialogType.ScreenSaverPopUp));
				Player.Program.Tap("Main/Canvas/DialogScreenSaverPopUp");
				Boot.Frames(2);
				Assert.False(dialogs.CheckDialogTypeActive(DialogType.ScreenSaverPopUp));
			}
		}

		[Fact]
		public void TheContactMailAndTheFacebookInviteReachTheirStandIns()
		{
			using (Boot.Server())
			{
				Boot.Game();
				// Counts taken first so the asserts measure only this test's mail and invite.
				var mails = UM_ShareUtility.Mails.Count;
				var invites = Facebook.Unity.FB.Mobile.AppInvites.Count;
				OpenOptions();
				Player.Program.Tap(Option + "OnClickContact");
				Boot.Frames(2);
				// The contact button asks for confirmation before the mail is composed.
				Player.Program.Tap(Confirm);
				Assert.Equal(mails + 1, UM_ShareUtility.Mails.Count);
				var mail = UM_ShareUtility.Mails.Last();
				Assert.Equal("support@studio.example", mail.Recipients);
				// The mail body must carry the player's id.
				Assert.Contains(Data.PlayerID.ToString(), mail.Body);

				// The invite goes out straight from the tap, with no confirm step.
				Player.Program.Tap(Option + "OnClickFacebookInvite");
				Assert.Equal(invites + 1, Facebook.Unity.FB.Mobile.AppInvites.Count);
			}
		}
	}
}
