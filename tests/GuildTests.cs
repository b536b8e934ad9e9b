/*
 * Drives the guild dialogs by tapping their bound callbacks, and checks the data-bind contexts
 * behind them against the guild and player states the in-process server holds. Each Boot.Game()
 * without a device signs up a new player, and Stored reads players back in sign-up order. Players
 * added with server.Players.Add exist only on the server. Setup writes straight into the stored
 * objects, through Found, Apply or field changes, and Boot.Game(device) then signs that device in
 * again so the client loads them. The device booted last is the one the taps act for.
 */
using System;
using System.Linq;
using GameServer;
using Ignite.DataBind.Data;
using Ignite.DataBind.Dialog;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The guild: its list, founding, applying, main window, members, artifacts and chat, from the top
	/// navigation's guild button. Other players are players of other devices the server holds.</summary>
	public class GuildTests
	{
		const string GuildButton = "Main/Canvas/TopNavigation/GuildButton";
		const string List = "Main/Canvas/DialogGuildList";
		const string Row = List + "/Guilds/Item0";
		const string Create = "Main/Canvas/DialogGuildCreate";
		const string Mark = "Main/Canvas/DialogGuildMarkChange";
		const string Main = "Main/Canvas/DialogGuildMain";
		const string Members = Main + "/MemberTab/View/Members/";
		const string Manage = "Main/Canvas/DialogGuildJoininMemberManage";
		const string Detail = "Main/Canvas/DialogGuildSignupMemberDetail";
		const string Ok = "Main/Canvas/DialogConfirm/OkButton";

		static PlayerData Data
		{
			get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
		}

		/// <summary>
		/// GameObject.Find sees only active objects, so the result is null when the object is
		/// absent or hidden, and also when its context is not a T.
		/// </summary>
		static T ContextAt<T>(string path) where T : class
		{
			var go = GameObject.Find(path);
			return go == null ? null : ContextHolder.Of(go).Context as T;
		}

		static void Tap(string path)
		{
			// The path is the failure message, so a failed assert names the element that could not
			// be tapped.
			Assert.True(Player.Program.Tap(path), path);
		}

		/// <summary>Taps and lets the frames run until the condition holds (the server answered).</summary>
		static void TapUntil(string path, Func<bool> condition)
		{
			Tap(path);
			// The wait lasts at most 30 game seconds, in real time while a request is in flight.
			Assert.True(Boot.Until(condition, 30), path);
		}

		/// <summary>The dialog of the type is open.</summary>
		static bool Open(DialogType type)
		{
			DialogController dialog;
			// A dialog counts as open only when it was instantiated, is not destroyed (Unity's
			// null check) and is active, since a closed one may be kept inactive.
			return Singleton.Normal<DialogManager>.Instance.InstantiatedDialogs.TryGetValue(type, out dialog) && dialog != null && dialog.gameObject.activeSelf;
		}

		/// <summary>The text of the fade alert on top.</summary>
		static string FadeAlert()
		{
			return Open(DialogType.FadeAlert) ? Boot.Text("Main/Canvas/DialogFadeAlert/TextMessage") : null;
		}

		/// <summary>The server's error, as the alert shows it; the alert is closed.</summary>
		static string ServerError()
		{
			// Closing the alert leaves the dialog beneath it ready for the next tap.
			Assert.True(Boot.Until(() => Open(DialogType.Alert), 30));
			var message = Boot.Text("Main/Canvas/DialogAlert/MessageText");
			Tap("Main/Canvas/DialogAlert/OkButton");
			return message;
		}

		/// <summary>The player of the device (in the order they signed up) as the server keeps it.</summary>
		static PlayerState Stored(Server server, int index)
		{
			// Index 0 is the first player signed up in the test, index 1 the second, and so on.
			return server.Players.All[index];
		}

		/// <summary>The player founds a guild in the server's stored state, as a guild/create would leave it.</summary>
		static GuildState Found(PlayerState master, string name, int joinCondition = 0)
		{
			// The guild's id is 100000 plus the player's id, so player 7 gets guild 100007. The
			// founder is its only member, at position 0, with its first hero as lead.
			master.FoundedGuild = new GuildState
			{
				Id = 100000 + (int)master.Id,
				Name = name,
				Mark = "1,101,#FFFFFF,#404040",
				JoinCondition = joinCondition,
				Members = { new GuildMemberState { UserId = master.Id, Position = 0, LeadHeroId = master.Heroes[0].Id, JoininDate = DateTime.UtcNow } },
			};
			master.IsGuildMember = true;
			return master.FoundedGuild;
		}

		/// <summary>The player applied to the guild, as a guild/join/update would leave it.</summary>
		static void Apply(GuildState guild, PlayerState player)
		{
			// An applicant is kept in Joinins, apart from Members, with no position set.
			guild.Joinins.Add(new GuildMemberState { UserId = player.Id, LeadHeroId = player.Heroes[0].Id, JoininDate = DateTime.UtcNow });
		}

		[Fact]
		public void TheGuildListShowsTheGuildsToJoinRanksThemAndFindsThemByName()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				// The first device's player founds the guild. The second Boot.Game signs up a new
				// player, who sees the guild from outside.
				var guild = Found(Stored(server, 0), "Dragons");
				Boot.Game();

				TapUntil(GuildButton, () => Open(DialogType.GuildList));
				var list = ContextAt<DialogGuildListContext>(List);
				// the guild, then the refresh row
				Assert.Equal(2, list.Guilds.Count);
				var row = ContextAt<GuildContext>(Row);
				Assert.Equal("Dragons", row.Name);
				Assert.Equal("Apply", row.ButtonText);
				Assert.True(row.ButtonInteractable);

				// a join condition above the player's best stage disables the guild
				guild.JoinCondition = 50;
				TapUntil(List + "/AvailableSortButtonCallback", () => ContextAt<GuildContext>(Row) != null && !ContextAt<GuildContext>(Row).ButtonInteractable);
				Assert.Equal(GuildContext.GuildState.NotAvailiableSignup, ContextAt<GuildContext>(Row).State);

				// The ranking sort lists the guild first, with the refresh row labelled for ranks
				// 1~10.
				TapUntil(List + "/RankingSortButtonCallback", () => list.Guilds.Count == 2 && list.Guilds[1].RefreshText == "1~10");
				Assert.Equal("Dragons", list.Guilds[0].Name);
				// The new player has applied nowhere, so its sign-up list is empty.
				TapUntil(List + "/SignUpSortButtonCallback", () => list.IsEmpty);

				// The lower-case part "drag" is enough to find "Dragons".
				Assert.True(Player.Program.Type(List + "/SearchField", "drag"));
				TapUntil(List + "/SearchButtonCallback", () => list.Guilds.Count == 1);
				Assert.Equal("Dragons", list.Guilds[0].Name);
				Assert.True(Player.Program.Type(List + "/SearchField", "nobody"));
				TapUntil(List + "/SearchButtonCallback", () => list.IsEmpty);
			}
		}

		[Fact]
		public void APlayerFoundsAGuildWithItsNameAndMarkForGemsAndItsMasterModifiesIt()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// Gems are set before signing in again, so the client reads them. Founding takes
				// 500 of the 600.
				Stored(server, 0).Currencies["gem"] = 600;
				Boot.Game(device);

				TapUntil(GuildButton, () => Open(DialogType.GuildList));
				TapUntil(List + "/CreateGuildButtonCallback", () => Open(DialogType.GuildCreate));
				Assert.True(Player.Program.Type(Create + "/NameField", "Dragons"));
				TapUntil(Create + "/CheckGuildName", () => FadeAlert() == "This guild name is available.");

				TapUntil(Create + "/ChangeGuildMarkCallback", () => Open(DialogType.GuildMarkChange));
				// Item 0 of the icons and of the backgrounds gives ids 1 and 101. As the assert
				// below shows, the stored mark carries the colours without '#'.
				Tap(Mark + "/Icons/Item0/OnGuildMarkClicked");
				Tap(Mark + "/Backgrounds/Item0/OnGuildMarkClicked");
				Tap(Mark + "/IconColor/Item0/OnGuildMarkClicked");
				TapUntil(Mark + "/ConfirmButtonCallback", () => !Open(DialogType.GuildMarkChange));

				TapUntil(Create + "/CreateGuildCallback", () => Open(DialogType.ConfirmCost));
				TapUntil("Main/Canvas/DialogConfirmCost/OkButton", () => Open(DialogType.GuildMain));
				var guild = Stored(server, 0).FoundedGuild;
				Assert.Equal("Dragons", guild.Name);
				Assert.Equal("1,101,FFFFFF,404040", guild.Mark);
				Assert.Equal(100, Stored(server, 0).Currencies["gem"]);
				Assert.Equal(100, Data.Gem);
				Assert.True(Data.IsGuildMember);
				Assert.Equal("Dragons", ContextAt<DialogGuildMainContext>(Main).Guild.Name);
				Assert.True(ContextAt<DialogGuildMainContext>(Main).ActiveSettingButton);
				// the founding day is the founder's first attendance: the guild has its points and the reward waits
				Assert.Equal("10", ContextAt<DialogGuildMainContext>(Main).Guild.GuildPoint);
				Assert.True(ContextAt<DialogGuildMainContext>(Main).CanGetReward);

				TapUntil(Main + "/ChangeGuildSetting", () => Open(DialogType.GuildCreate));
				Assert.True(Player.Program.Type(Create + "/Notice", "Welcome"));
				TapUntil(Create + "/ModifyGuildSettingCallback", () => !Open(DialogType.GuildCreate));
				// guild is the stored object itself, so the server's change shows in it without
				// reloading.
				Assert.Equal("Welcome", guild.NoticeText);
				Assert.Equal("Welcome", Data.GuildData.NoticeText);
			}
		}

		[Fact]
		public void APlayerAppliesToAGuildFromItsDetailAndWithdrawsTheApplication()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var guild = Found(Stored(server, 0), "Dragons");
				Boot.Game();
				// me is the second player, the one this device signed in.
				var me = Stored(server, 1);

				TapUntil(GuildButton, () => Open(DialogType.GuildList));
				TapUntil(Row + "/JoininButtonClickCallback", () => Open(DialogType.GuildDetail));
				TapUntil("Main/Canvas/DialogGuildDetail/JoininButtonCallback", () => FadeAlert() == "Your application has been sent.");
				Assert.False(Open(DialogType.GuildDetail));
				Assert.Equal(me.Id, guild.Joinins.Single().UserId);
				Assert.Equal(me.Heroes[0].Id, guild.Joinins.Single().LeadHeroId);
				Assert.Equal("Cancel Application", ContextAt<GuildContext>(Row).ButtonText);

				// Tapping the same row button again withdraws the application.
				TapUntil(Row + "/JoininButtonClickCallback", () => ContextAt<GuildContext>(Row).ButtonText == "Apply");
				Assert.Empty(guild.Joinins);
			}
		}

		[Fact]
		public void TheMainWindowLoadsTheGuildCountsTheDaysAttendanceAndPaysItsRewardOnce()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var guild = Found(Stored(server, 0), "Dragons");
				Boot.Game(device);

				TapUntil(GuildButton, () => Open(DialogType.GuildMain));
				var main = ContextAt<DialogGuildMainContext>(Main);
				// the first visit of the day is the player's attendance: the guild gains points and exp
				Assert.Equal(10, guild.GuildPoint);
				Assert.Equal("Lv.1", main.Guild.Level);
				Assert.Equal("10", main.Guild.GuildPoint);
				Assert.Equal("1/1", main.Guild.DailyAttend);
				// The ranking tab holds the guild plus its refresh row.
				Assert.True(Boot.Until(() => main.RankingTab.Guilds.Count == 2, 30));
				Assert.Equal("Dragons", main.RankingTab.Guilds[0].Name);
				Assert.True(main.CanGetReward);

				TapUntil(Main + "/GetAttendRewardCallback", () => Open(DialogType.Reward));
				Assert.False(main.CanGetReward);
				Assert.False(guild.Members.Single().IsGetAttendReward);
				// After the claim, the server and the client both hold 20 gems.
				Assert.Equal(20, Stored(server, 0).Currencies["gem"]);
				Assert.Equal(20, Data.Gem);

				TapUntil(Main + "/AttendInfoCallback", () => Open(DialogType.GuildAttendInformation));
				var attend = ContextAt<DialogGuildAttendInformationContext>("Main/Canvas/DialogGuildAttendInformation");
				Assert.Equal("[Master] ", attend.AttendInformation);
				// The time to the next attendance reset lies within one day.
				Assert.InRange(attend.RefreshTime, TimeSpan.Zero, TimeSpan.FromDays(1));
			}
		}

		[Fact]
		public void TheMasterTakesInAnApplicantNamesItSubmasterAndPutsItOut()
		{
			using (var server = Boot.Server())
			{
				// This device is player 0. The next Game signs up the applicant, and the master's
				// device signs in again last, so the taps act as the master.
				var device = Boot.Game();
				Boot.Game();
				var master = Stored(server, 0);
				var applicant = Stored(server, 1);
				var guild = Found(master, "Dragons");
				Apply(guild, applicant);
				Boot.Game(device);

				TapUntil(GuildButton, () => Open(DialogType.GuildMain));
				var members = ContextAt<DialogGuildMainContext>(Main).MemberTab.Members;
				TapUntil(Main + "/MemberTab/View/OpenJoininListPopup", () => ContextAt<DialogGuildJoininMemberManageContext>(Manage) != null && ContextAt<DialogGuildJoininMemberManageContext>(Manage).JoininMembers.Count == 1);
				// The approved applicant joins the Members list, which grows to 2.
				TapUntil(Manage + "/JoininMembers/Item0/ApproveCallback", () => members.Count == 2);
				Assert.Empty(guild.Joinins);
				Assert.Equal(applicant.Id, guild.Members[1].UserId);
				Assert.True(applicant.IsGuildMember);

				// the new member's detail: the master names it submaster
				TapUntil(Members + "Item1/PushDialogGuildMemberDetail", () => Open(DialogType.GuildSignupMemberDetail));
				TapUntil(Detail + "/ChangePositionCallback", () => Open(DialogType.GuildChangePosition));
				TapUntil("Main/Canvas/DialogGuildChangePosition/ChangePositionToSubMaster", () => Open(DialogType.Confirm));
				// Position 1 on the server shows as "Sub-master" in the member list.
				TapUntil(Ok, () => guild.Members[1].Position == 1 && ((GuildSignupMemberContext)members[1]).Position == "Sub-master");

				TapUntil(Members + "Item1/PushDialogGuildMemberDetail", () => Open(DialogType.GuildSignupMemberDetail));
				TapUntil(Detail + "/KickoutCallback", () => Open(DialogType.Confirm));
				// After the kick, the list shrinks back to the master alone.
				TapUntil(Ok, () => members.Count == 1);
				Assert.Single(guild.Members);
				Assert.False(applicant.IsGuildMember);
				Assert.False(Open(DialogType.GuildSignupMemberDetail));
			}
		}

		[Fact]
		public void AMemberShowsAnotherLeadHeroAndSignsOut()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var me = Stored(server, 0);
				var guild = Found(me, "Dragons");
				// The hero is added to the stored heroes as hired, with metadata 16, so the auto
				// pick must prefer it over the starting hero.
				var strong = new HeroState { Id = 900000, MetadataId = 16, IsHired = true };
				me.Heroes.Add(strong);
				Boot.Game(device);

				TapUntil(GuildButton, () => Open(DialogType.GuildMain));
				TapUntil(Members + "Item0/PushDialogGuildMemberDetail", () => Open(DialogType.GuildSignupMemberDetail));
				TapUntil(Detail + "/ChangeLeadheroCallback", () => Open(DialogType.OrganizeParty));
				// the selector's auto pick takes the best hero
				Tap("Main/Canvas/DialogOrganizeParty/_uiHeroSelector/AutoButton");
				TapUntil("Main/Canvas/DialogOrganizeParty/_uiHeroSelector/ConfirmButton", () => guild.Members[0].LeadHeroId == strong.Id);
				// The client's own member data follows, with metadata 16, within 10 game seconds.
				Assert.True(Boot.Until(() => Data.MyGuildMemberData.LeadHero.MetaDataId == 16, 10));

				TapUntil(Members + "Item0/PushDialogGuildMemberDetail", () => Open(DialogType.GuildSignupMemberDetail));
				TapUntil(Detail + "/SignoutGuildCallback", () => Open(DialogType.Confirm));
				TapUntil(Ok, () => !Data.IsGuildMember);
				Assert.False(me.IsGuildMember);
				// the guild's last member left: the guild is gone
				Assert.Null(me.FoundedGuild);
				Assert.False(Open(DialogType.GuildMain));
			}
		}

		[Fact]
		public void TheMasterOpensAndUpgradesAGuildArtifactWithTheGuildsPoints()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var guild = Found(Stored(server, 0), "Dragons");
				// 500 points, plus 10 for the day's attendance, gives 510 before any upgrade.
				guild.GuildPoint = 500;
				Boot.Game(device);

				// the day's attendance adds 10 points; the guild button again, while the window is open, builds its data anew
				TapUntil(GuildButton, () => Open(DialogType.GuildMain));
				var first = ContextAt<DialogGuildMainContext>(Main).Guild;
				// Waiting for a new Guild object shows that the second tap rebuilt the data.
				TapUntil(GuildButton, () => ContextAt<DialogGuildMainContext>(Main).Guild != first);
				// Two frames let the artifact items bind before they are read.
				Boot.Frames(2);
				var artifact = ContextAt<GuildArtifactContext>(Main + "/ArtifactTab/View/Artifacts/Item0");
				Assert.Equal("Banner of Valor Lv.0", artifact.NameWithLevel);
				Assert.True(artifact.Availiable);

				TapUntil(Main + "/ArtifactTab/View/Artifacts/Item0/UpgradeArtifact", () => artifact.Level == "Lv.1");
				// Artifacts are keyed by artifact id, and the first item is artifact 1.
				Assert.Equal(1, guild.Artifacts[1]);
				// 510 − 100 = 410 for the first level.
				Assert.Equal(410, guild.GuildPoint);
				Assert.Equal(410, Data.GuildData.GuildPoint);
				Assert.Equal("410", ContextAt<DialogGuildMainContext>(Main).Guild.GuildPoint);

				TapUntil(Main + "/ArtifactTab/View/Artifacts/Item0/ShowDetail", () => Open(DialogType.GuildArtifactDetail));
				var detail = ContextAt<DialogGuildArtifactDetailContext>("Main/Canvas/DialogGuildArtifactDetail");
				Assert.Equal("Lv. Lv.1 / 10", detail.FormatLevel);
				TapUntil("Main/Canvas/DialogGuildArtifactDetail/UpgradeCallback", () => detail.FormatLevel == "Lv. Lv.2 / 10");
				// the second level costs 100 x 1.5
				Assert.Equal(2, guild.Artifacts[1]);
				// 410 − 150 = 260.
				Assert.Equal(260, guild.GuildPoint);
				Assert.Equal(2, Data.GetGuildArtifactDataById(1).Level);
			}
		}

		[Fact]
		public void TheGuildChatShowsTheMembersLinesAndSendsOne()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				Boot.Game();
				var me = Stored(server, 0);
				var other = Stored(server, 1);
				var guild = Found(me, "Dragons");
				// The second player joins at position 2 directly on the server, with one chat line
				// written a minute earlier.
				guild.Members.Add(new GuildMemberState { UserId = other.Id, Position = 2, LeadHeroId = other.Heroes[0].Id, JoininDate = DateTime.UtcNow });
				other.IsGuildMember = true;
				guild.Chats.Add(new GuildChatState { MemberId = other.Id, Date = DateTime.UtcNow.AddMinutes(-1), Content = "Hello" });
				Boot.Game(device);

				TapUntil(GuildButton, () => Open(DialogType.GuildMain));
				const string Chat = "Main/Canvas/DialogGuildChat";
				TapUntil(Main + "/ChatButtonCallback", () => ContextAt<DialogGuildChatContext>(Chat) != null && ContextAt<DialogGuildChatContext>(Chat).Chats.Count == 1);
				var chat = ContextAt<DialogGuildChatContext>(Chat);
				Assert.Equal("Hello", chat.Chats[0].Content);
				// The author is a rich-text colour tag followed by the member's position.
				Assert.StartsWith("<color=#a8d08c>[Member]", chat.Chats[0].Author);

				Assert.True(Player.Program.Type(Chat + "/InputFieldText", "Hi there"));
				Tap(Chat + "/SendChat");
				// The input empties at once, before the server replies.
				Assert.Equal("", chat.InputFieldText);
				// the line shows at once, and the reply's list holds it
				Assert.True(Boot.Until(() => guild.Chats.Count == 2 && chat.Chats.Count == 2 && !chat.Chats[1].IsDummy, 30));
				Assert.Equal("Hi there", guild.Chats[1].Content);
				// The sender is the master, shown in yellow with [Master].
				Assert.StartsWith("<color=yellow>[Master]", chat.Chats[1].Author);
				Assert.Equal("Hi there", ContextAt<GuildChatContentContext>(Chat + "/Chats/Item1").Content);
			}
		}

		[Fact]
		public void AGuildNeedsAMarkAFreeAllowedNameAndTheGems()
		{
			using (var server = Boot.Server())
			{
				// The second player is the one signed in, and "Dragons" is already taken by the
				// first.
				Boot.Game();
				Found(Stored(server, 0), "Dragons");
				Boot.Game();

				TapUntil(GuildButton, () => Open(DialogType.GuildList));
				TapUntil(List + "/CreateGuildButtonCallback", () => Open(DialogType.GuildCreate));
				var create = ContextAt<DialogGuildCreateContext>(Create);
				// The mark is checked before the name, so an empty form brings the mark alert
				// first.
				TapUntil(Create + "/CreateGuildCallback", () => FadeAlert() == "Choose a guild mark.");

				TapUntil(Create + "/ChangeGuildMarkCallback", () => Open(DialogType.GuildMarkChange));
				TapUntil(Mark + "/ConfirmButtonCallback", () => FadeAlert() == "Choose a guild mark.");
				Tap(Mark + "/Icons/Item1/OnGuildMarkClicked");
				Tap(Mark + "/Backgrounds/Item2/OnGuildMarkClicked");
				TapUntil(Mark + "/ConfirmButtonCallback", () => !Open(DialogType.GuildMarkChange));
				// Icons Item1 gives id 2 and Backgrounds Item2 gives 103, one past the item index
				// and 101 past it.
				Assert.Equal(2, create.Icon.IconId);
				Assert.Equal(103, create.Icon.BackgroundId);
				TapUntil(Create + "/CreateGuildCallback", () => FadeAlert() == "Enter a guild name.");

				// a forbidden word or sign is refused at once, a name another guild has by the server; the field empties
				foreach (var name in new[] { "TheAdmins", "Bad!" })
				{
					Assert.True(Player.Program.Type(Create + "/NameField", name));
					TapUntil(Create + "/CheckGuildName", () => FadeAlert() == "This name contains a word that is not allowed.");
					// Each refusal also empties the name field.
					Assert.Equal("", create.NameField);
				}
				Assert.True(Player.Program.Type(Create + "/NameField", "dragons"));
				Tap(Create + "/CheckGuildName");
				// The lower-case "dragons" collides with "Dragons", so the server compares names
				// regardless of case.
				Assert.Equal("This name is already taken.", ServerError());
				Assert.True(Boot.Until(() => create.NameField == "", 5));

				// without the gems the server refuses the founding
				Assert.True(Player.Program.Type(Create + "/NameField", "Phoenix"));
				TapUntil(Create + "/CreateGuildCallback", () => Open(DialogType.ConfirmCost));
				Tap("Main/Canvas/DialogConfirmCost/OkButton");
				// The second player's gems were never raised, so the server refuses the founding.
				Assert.Equal("Not enough gems.", ServerError());
				Assert.Null(Stored(server, 1).FoundedGuild);
				Assert.False(Data.IsGuildMember);
				// No guild is stored and the player is no member, but the create dialog stays open
				// for another try.
				Assert.True(Open(DialogType.GuildCreate));
			}
		}

		[Fact]
		public void AFullGuildTakesNoApplicantAndOnlyTheMasterPutsOutOrPlacesMembers()
		{
			using (var server = Boot.Server())
			{
				var masterDevice = Boot.Game();
				var subMasterDevice = Boot.Game();
				var master = Stored(server, 0);
				var subMaster = Stored(server, 1);
				var guild = Found(master, "Dragons");
				guild.Members.Add(new GuildMemberState { UserId = subMaster.Id, Position = 1, LeadHeroId = subMaster.Heroes[0].Id, JoininDate = DateTime.UtcNow });
				subMaster.IsGuildMember = true;
				// players the server holds fill the guild up to guild_member_max_amount (30); one more applied
				for (int i = 0; i < 28; i++)
					guild.Members.Add(new GuildMemberState { UserId = server.Players.Add("member" + i).Id, Position = 2, JoininDate = DateTime.UtcNow });
				// The applicant exists only on the server. The guild holds 1 + 1 + 28 = 30
				// members.
				var applicant = server.Players.Add("applicant");
				guild.Joinins.Add(new GuildMemberState { UserId = applicant.Id, JoininDate = DateTime.UtcNow });
				Boot.Game(masterDevice);

				TapUntil(GuildButton, () => Open(DialogType.GuildMain));
				TapUntil(Main + "/MemberTab/View/OpenJoininListPopup", () => ContextAt<DialogGuildJoininMemberManageContext>(Manage) != null && ContextAt<DialogGuildJoininMemberManageContext>(Manage).JoininMembers.Count == 1);
				// Approval is refused at 30 members, and the member count is unchanged.
				TapUntil(Manage + "/JoininMembers/Item0/ApproveCallback", () => FadeAlert() == "The guild is full.");
				Assert.Equal(30, guild.Members.Count);
				// Rejecting the applicant empties the list.
				TapUntil(Manage + "/JoininMembers/Item0/RejectCallback", () => ContextAt<DialogGuildJoininMemberManageContext>(Manage).IsEmpty);
				Assert.Empty(guild.Joinins);
				Assert.False(applicant.IsGuildMember);

				// the submaster sees the master second; the server refuses it the master's kick and positions
				Boot.Game(subMasterDevice);
				TapUntil(GuildButton, () => Open(DialogType.GuildMain));
				TapUntil(Members + "Item1/PushDialogGuildMemberDetail", () => Open(DialogType.GuildSignupMemberDetail));
				var detail = ContextAt<DialogGuildSignupMemberDetailContext>(Detail);
				// The detail hides kick and position change from a submaster, yet the callbacks
				// still run and their requests reach the server.
				Assert.False(detail.ActiveKickout);
				Assert.False(detail.ActiveChangePosition);
				TapUntil(Detail + "/KickoutCallback", () => Open(DialogType.Confirm));
				Tap(Ok);
				Assert.Equal("The requirements are not met.", ServerError());
				TapUntil(Detail + "/ChangePositionCallback", () => Open(DialogType.GuildChangePosition));
				TapUntil("Main/Canvas/DialogGuildChangePosition/ChangePositionToMaster", () => Open(DialogType.Confirm));
				Tap(Ok);
				Assert.Equal("The requirements are not met.", ServerError());
				// Both refusals left the members and their positions as they were.
				Assert.Equal(30, guild.Members.Count);
				Assert.Equal(0, guild.Members[0].Position);
				Assert.Equal(1, guild.Members[1].Position);
			}
		}
	}
}
