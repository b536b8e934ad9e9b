/*
 * Drives the shop tab as a player would, by tapping scene paths or sending taps straight to row
 * buttons, and then checks both the client's PlayerData and the test server's player record. Each
 * fact boots a server, signs a device in, and often first changes the server's player so the
 * client loads that state. Gem, rune stone and ad items are bought through a confirm dialog and
 * closed through the reward dialog. Cash items go through the in-app store client, whose next
 * answer is set with AnswerNextPurchasePaid before the tap. Refusals are checked by the alert
 * shown and by server state staying unchanged.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The shop tab: its grids, gem items and the roulette, the special shop, ad items, and cash items bought
	/// through the store.</summary>
	public class ShopTests
	{
		/// <summary>
		/// Paths to scene objects, tapped through Player.Program.Tap. Shop is a prefix joined to
		/// the tab's child names.
		/// </summary>
		const string Tab = "Main/Canvas/BottomNavigation/ShopTabButton";
		const string Shop = "Main/Canvas/ShopTab/";
		const string ConfirmOk = "Main/Canvas/DialogConfirmCost/OkButton";

		/// <summary>
		/// Read on every use, so after a device signs in again it gives the new sign-in's data
		/// rather than an old one.
		/// </summary>
		static PlayerData Data { get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; } }

		/// <summary>
		/// Opens the tab and waits until the cash grid has rows, taken as the sign that the lists
		/// are filled. The component is looked up before that wait, so the wait polls the same tab.
		/// </summary>
		static UIComponentShopTab OpenTab()
		{
			Assert.True(Player.Program.Tap(Tab));
			var tab = UnityEngine.Object.FindObjectOfType<UIComponentShopTab>();
			Assert.True(Boot.Until(() => tab.CashhopGrid.childCount > 0, 10));
			return tab;
		}

		/// <summary>The grid's rows, by the item's name shown.</summary>
		static UIShopItemList Row(RectTransform grid, string name)
		{
			// Single throws unless exactly one row matches. The true includes inactive rows, so
			// rows in grids whose toggle is off are found too. Names are matched with their
			// rich-text tags, as the label holds them.
			return grid.GetComponentsInChildren<UIShopItemList>(true).Single(r => r.ShopItemName.text == name);
		}

		static void Tap(Component button)
		{
			// Sends the tap to the component's own object. This is needed for rows cloned from one
			// prefab, whose scene paths repeat.
			Assert.True(UnityEngine.EventSystems.ExecuteEvents.Tap(button.gameObject));
		}

		static void Confirm()
		{
			// The confirm dialog can appear a few frames after the purchase tap, so its OK button
			// is waited for before the tap.
			Assert.True(Boot.Until(() => GameObject.Find(ConfirmOk) != null, 5));
			Assert.True(Player.Program.Tap(ConfirmOk));
		}

		static void CloseReward()
		{
			// Waits for the reward dialog that a granted purchase opens, then closes it.
			Assert.True(Boot.Until(() => Boot.Dialog == DialogType.Reward, 5));
			Assert.True(Player.Program.Tap("Main/Canvas/DialogReward/OnClickCloseBtn"));
		}

		[Fact]
		public void TheTabListsTheItemsByTypeWithTheirPricesAndSwitchesGrids()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var tab = OpenTab();

				// A cash item shows a formatted money price, while the other grids show bare
				// numbers or, for ad items, a label.
				Assert.Equal("$1,200.00", Row(tab.CashhopGrid, "Handful of Gems").ShopItemCost.text);
				// The monthly contract is the cash grid's first child.
				Assert.Equal("Steward's Contract", tab.CashhopGrid.GetChild(0).GetComponent<UIShopItemList>().ShopItemName.text);
				Assert.Equal("300", Row(tab.PremiumShopGrid, "Adventurer's Medal <color=#ffd700>Lv.1</color>").PremiumShopCostText.text);
				Assert.Equal("Watch Ad", Row(tab.ItemShopGrid, "Free Gems").ShopItemCost.text);
				Assert.Equal("50", Row(tab.ItemShopGrid, "Gold Pouch").ShopItemCost.text);
				Assert.Equal("100", Row(tab.RouletteShopGrid, "Goddess Roulette").ShopItemCost.text);
				Assert.Equal(3, tab.SpecialShopGrid.childCount);

				// the toggles are one tab bar: a tap shows its grid and turns the other toggle off; the one on stays on
				Assert.True(tab.PremiumShopGrid.gameObject.activeSelf);
				Assert.True(Player.Program.Tap(Shop + "GemShopToggle"));
				Assert.True(tab.CashhopGrid.gameObject.activeSelf);
				// Tapping the gem toggle turned the premium grid and its toggle off.
				Assert.False(tab.PremiumShopGrid.gameObject.activeSelf || tab.PremiumShopToggle.isOn);
				Assert.True(Player.Program.Tap(Shop + "SpecialShopToggle"));
				Assert.True(tab.SpecialShopGrid.gameObject.activeSelf);
				Assert.StartsWith("Restock in ", Boot.Text(Shop + "SpecialHeadController/RemainTime"));
				// back on the shop after 65 s on another tab, the head shows at once the time left now, not where it stopped
				Func<TimeSpan> remain = () => TimeSpan.Parse(Boot.Text(Shop + "SpecialHeadController/RemainTime").Substring("Restock in ".Length));
				// The countdown text after the prefix is parsed as a TimeSpan.
				var before = remain();
				Assert.True(Player.Program.Tap("Main/Canvas/BottomNavigation/PartyTabButton"));
				// 65 × 30 frames, the 65 s of the comment above at 30 frames a second.
				Boot.Frames(65 * 30);
				Assert.True(Player.Program.Tap(Tab));
				// The 63 to 67 s window allows for frame timing and for the countdown showing
				// whole seconds.
				Assert.InRange((before - remain()).TotalSeconds, 63, 67);
				Assert.True(Player.Program.Tap(Shop + "PremiumShopToggle"));
				// A second tap on the toggle that is already on leaves it on, rather than turning
				// every grid off.
				Assert.True(Player.Program.Tap(Shop + "PremiumShopToggle"));
				Assert.True(tab.PremiumShopGrid.gameObject.activeSelf && tab.PremiumShopToggle.isOn);
				Assert.False(tab.SpecialShopGrid.gameObject.activeSelf || tab.SpecialShopToggle.isOn || tab.GemShopToggle.isOn);
			}
		}

		[Fact]
		public void GemItemsAreChargedAndGiveGoldATicketARouletteEquipmentAndAPremiumStep()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var player = server.Players.All.Single();
				// The change is made on the server, and the following Boot.Game signs the same
				// device in again, so the client loads 500 gems.
				player.Currencies["gem"] = 500;
				Boot.Game(device);
				var tab = OpenTab();
				var gold = Data.Gold;

				Assert.True(Player.Program.Tap(Shop + "itemShopToggle"));
				Tap(Row(tab.ItemShopGrid, "Gold Pouch").PurchaseButton);
				Confirm();
				// Gold Pouch costs 50 gems: 500 → 450.
				Assert.True(Boot.Until(() => Data.Gem == 450, 5));
				Assert.Equal(450, player.GetCurrency("gem"));
				// The pouch gives 120 minutes' worth of idle gold, compared to 3 decimal places.
				Assert.Equal(gold + 120 * Calculator.EarnGoldPerMinute(), Data.Gold, 3);
				CloseReward();

				// the rows of one prefab, reached by their place
				var tickets = player.GetCurrency("dungeon_ticket");
				// "#5" in the path picks one of the same-named clones. The text check makes sure
				// it is the ticket row before the tap.
				Assert.Equal("Dungeon Ticket", Boot.Text(Shop + "ItemShopGrid/ShopItemList(Clone)#5/ShopItemName"));
				Assert.True(Player.Program.Tap(Shop + "ItemShopGrid/ShopItemList(Clone)#5/PurchaseButton"));
				Confirm();
				// The ticket costs 30 gems: 450 → 420. The client keeps the ticket count in
				// DungeonTicketInfo.Key.
				Assert.True(Boot.Until(() => Data.Gem == 420, 5));
				Assert.Equal(tickets + 1, player.GetCurrency("dungeon_ticket"));
				Assert.Equal(tickets + 1, Data.DungeonTicketInfo.Key);
				CloseReward();

				var equipments = player.Equipments.Count;
				Assert.True(Player.Program.Tap(Shop + "RouletteShopToggle"));
				Tap(Row(tab.RouletteShopGrid, "Goddess Roulette").PurchaseButton);
				Confirm();
				// The roulette costs 100 gems: 420 → 320. The wait covers both the equipment and
				// the gems, since they may arrive separately.
				Assert.True(Boot.Until(() => player.Equipments.Count == equipments + 1 && Data.Gem == 320, 5));
				Assert.Equal(320, player.GetCurrency("gem"));
				Assert.Contains(Data.GetAllEquipment(), e => e.ID == player.Equipments.Last().Id);
				CloseReward();

				// a premium step: the player is at the medal's next step, whose value shortens the adventures
				Assert.True(Player.Program.Tap(Shop + "PremiumShopToggle"));
				Tap(Row(tab.PremiumShopGrid, "Adventurer's Medal <color=#ffd700>Lv.1</color>").PurchaseButton);
				Confirm();
				// The step costs 300 gems: 320 → 20. It opens no reward dialog, and its row turns
				// to MAX.
				Assert.True(Boot.Until(() => Data.Gem == 20, 5));
				Assert.Equal(20, player.GetCurrency("gem"));
				Assert.Equal(1, player.ShopPurchases[300]);
				Assert.NotEqual(DialogType.Reward, Boot.Dialog);
				Assert.True(Boot.Until(() => tab.PremiumShopGrid.GetComponentsInChildren<UIShopItemList>().Any(r => r.ShopItemName.text == "Adventurer's Medal <color=#ffd700>MAX</color>" && r.ShopItemCost.text == "MAX"), 5));
				// the shop list that the sign-in reads gives the step's value
				Boot.Game(device);
				// Signing in again loads the shop list that carries the bought step's value of 10.
				Assert.Equal(10, Data.GetPremiumItemValue(PlayerData.PremiumItemType.AdventureMedal));
			}
		}

		[Fact]
		public void GemItemsAreRefusedWithTooFewGemsOrAFullInventory()
		{
			using (var server = Boot.Server())
			{
				var player = Boot.SignIn(server, p =>
				{
					p.Currencies["gem"] = 120;
					// The slot count is set to the number of unequipped items (HeroId 0), so the
					// inventory has no free slot.
					p.InventorySlot = p.Equipments.Count(e => e.HeroId == 0);
				});
				var tab = OpenTab();

				// the gem check: 120 gems don't buy the 300-gem step
				Tap(Row(tab.PremiumShopGrid, "Adventurer's Medal <color=#ffd700>Lv.1</color>").PurchaseButton);
				Assert.Equal(DialogType.Alert, Boot.Dialog);
				Assert.Equal("Not enough gems.", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				Assert.True(Player.Program.Tap("Main/Canvas/DialogAlert/OkButton"));

				// the inventory check: no free slot for the roulette's equipment
				Assert.True(Player.Program.Tap(Shop + "RouletteShopToggle"));
				var roulette = Row(tab.RouletteShopGrid, "Goddess Roulette");
				Tap(roulette.PurchaseButton);
				// The full inventory is shown as a fade alert, and the button stays usable. Ten
				// frames later the server still holds 120 gems and no purchase.
				Assert.Equal(DialogType.FadeAlert, Boot.Dialog);
				Assert.True(roulette.PurchaseButton.interactable);
				Boot.Frames(10);
				Assert.Equal(120, player.GetCurrency("gem"));
				Assert.Empty(player.ShopPurchases);
			}
		}

		[Fact]
		public void ASpecialShopItemIsChargedGivenAndMarkedBought()
		{
			using (var server = Boot.Server())
			{
				var player = Boot.SignIn(server, p =>
				{
					p.Currencies["rune_stone"] = 80;
					// The special shop is set to today's date with the items 6, 3 and 4.
					p.SpecialShopDay = DateTime.Now.ToString("yyyy-MM-dd");
					p.SpecialShop = new[] { 6, 3, 4 }.Select(id => new GameServer.SpecialShopItemState { Id = id }).ToList();
				});
				var tab = OpenTab();
				Assert.True(Player.Program.Tap(Shop + "SpecialShopToggle"));
				var row = tab.SpecialShopGrid.GetComponentsInChildren<UISpecialShopItemList>(true).Single(r => r.Name.text == "10 Gems");
				Assert.Equal("50", row.Cost.text);
				// "10 Gems" is the first row, though it is id 4, third in the stored list.
				Assert.Same(row.transform, tab.SpecialShopGrid.GetChild(0));

				Tap(row.BuyButton);
				Confirm();
				// 80 − 50 = 30 rune stones, and gems go from 0 to 10. The server marks id 4 as
				// bought.
				Assert.True(Boot.Until(() => Data.Gem == 10 && player.SpecialShop.Single(s => s.Id == 4).IsBuy, 5));
				Assert.Equal(30, player.GetCurrency("rune_stone"));
				Assert.Equal(30, Data.RuneStone);
				Assert.Equal(10, player.GetCurrency("gem"));
				// the bought row greys its event tag's image, hidden with no event, and turns its button off
				Assert.False(row.EventTag.BandImage.enabled);
				Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), row.EventTag.GetComponentInChildren<Image>().color);
				Assert.False(row.BuyButton.interactable);
				CloseReward();

				// the list reloaded after the purchase shows the item sold out, last
				Func<UISpecialShopItemList> last = () => tab.SpecialShopGrid.GetChild(2).GetComponent<UISpecialShopItemList>();
				Assert.True(Boot.Until(() => last().Name.text == "10 Gems", 5));
				Assert.True(last().SoldOutTag.activeSelf);
				Assert.False(last().BuyButton.interactable);
			}
		}

		[Fact]
		public void WithNoAdReadyAnAdItemGivesNothingAndTheOfferWallCountsDown()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var player = server.Players.All.Single();
				var tab = OpenTab();
				Assert.True(Player.Program.Tap(Shop + "itemShopToggle"));

				var gems = Row(tab.ItemShopGrid, "Free Gems");
				Tap(gems.PurchaseButton);
				// With no ad ready, one alert gives the reason. Its OK leads to a second alert,
				// and the row starts a cooldown shown as "10 : 00". Nothing is granted on either
				// side.
				Assert.Equal("No ad is available right now. Please try again later.", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				Assert.True(Player.Program.Tap("Main/Canvas/DialogAlert/OkButton"));
				Assert.True(Boot.Until(() => Boot.Text("Main/Canvas/DialogAlert/MessageText") == "The requirements are not met.", 5));
				Assert.Equal("10 : 00", gems.ShopItemCost.text);
				Assert.Equal(0, player.GetCurrency("gem"));
				Assert.Equal(0, Data.Gem);
				Assert.Empty(player.ShopPurchases);

				// the tapjoy offer wall has no content: the row waits, counting down
				var offers = Row(tab.ItemShopGrid, "Free Offers");
				Tap(offers.PurchaseButton);
				// The offer wall row turns its button off and counts down, written "00:04" here,
				// unlike the ad row's format.
				Assert.False(offers.PurchaseButton.interactable);
				Assert.True(SpinWait.SpinUntil(() => offers.ShopItemCost.text == "00:04", 3000));
			}
		}

		/// <summary>Drops the billing client's purchase listeners left by the purchasers of players started before in this
		/// process: the next sign-in's purchaser is the one listening.</summary>
		static void ForgetEarlierPurchasers()
		{
			// Sets the client's private purchase event to null through reflection, which clears
			// every subscribed handler at once.
			typeof(UM_InAppClient).GetField("OnPurchaseFinished", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(UM_InAppPurchaseManager.Client, null);
		}

		/// <summary>Buys the package row's item through its info dialog and the confirm.</summary>
		static void BuyPackage(UIShopItemList row)
		{
			// Package rows open an info dialog first. Its confirm leads to the cost confirm that
			// the caller taps.
			Tap(row.PurchaseButton);
			Assert.Equal(DialogType.PackageItemInfo, Boot.Dialog);
			Assert.True(Player.Program.Tap("Main/Canvas/DialogPackageItemInfo/ConfirmButton"));
		}

		[Fact]
		public void PaidStorePurchasesAreCheckedByTheServerAndBringTheItems()
		{
			using (var server = Boot.Server())
			{
				// Must come before Boot.Game, so the handler added by this sign-in is added after
				// the clearing and is the one left listening.
				ForgetEarlierPurchasers();
				Boot.Game();
				var player = server.Players.All.Single();
				var tab = OpenTab();
				Assert.True(Player.Program.Tap(Shop + "GemShopToggle"));

				// gems: straight to the store; the receipt carries the payload the server issued
				UM_InAppPurchaseManager.AnswerNextPurchasePaid();
				Tap(Row(tab.CashhopGrid, "Handful of Gems").PurchaseButton);
				Assert.True(Boot.Until(() => Boot.Text("Main/Canvas/DialogAlert/MessageText") == "Your purchase has been sent to your mailbox.", 5));
				Assert.Equal(100, player.GetCurrency("gem"));
				Assert.Equal(1, player.ShopPurchases[100]);
				// The server's payload for this purchase is spent, so none is left. The client
				// also counts the buy in PlayerPrefs under the item's key.
				Assert.Empty(player.Payloads);
				Assert.Equal(1, PlayerPrefs.GetInt("purchase_item_100"));
				Assert.True(Player.Program.Tap("Main/Canvas/DialogAlert/OkButton"));

				// the package: its contents, and its row goes
				var stones = player.Materials.Where(m => m.MetadataId == "enchant_stone").Sum(m => m.Count);
				UM_InAppPurchaseManager.AnswerNextPurchasePaid();
				BuyPackage(Row(tab.CashhopGrid, "Hero's Bundle"));
				Confirm();
				Assert.True(Boot.Until(() => player.ShopPurchases.ContainsKey(1000) && Boot.Dialog == DialogType.Alert, 5));
				// Gems go from 100 to 600, so the bundle gives 500, with equipment 1003 and 10
				// enchant stones. Its row leaves the grid.
				Assert.Equal(600, player.GetCurrency("gem"));
				Assert.Contains(player.Equipments, e => e.MetadataId == 1003);
				Assert.Equal(stones + 10, player.Materials.Single(m => m.MetadataId == "enchant_stone").Count);
				Assert.DoesNotContain(tab.CashhopGrid.GetComponentsInChildren<UIShopItemList>(true), r => r.ShopItemName.text == "Hero's Bundle");
				Assert.True(Player.Program.Tap("Main/Canvas/DialogAlert/OkButton"));

				// the monthly item: its days, and a second one is refused while they last
				UM_InAppPurchaseManager.AnswerNextPurchasePaid();
				var monthly = Row(tab.CashhopGrid, "Steward's Contract");
				BuyPackage(monthly);
				Confirm();
				Assert.True(Boot.Until(() => Data.HasPeriodItem(120), 5));
				// The period item lasts over 29 days, and its row shows the days left instead of a
				// price.
				Assert.True(player.PeriodItems[120] > DateTime.UtcNow.AddDays(29));
				Assert.True(Boot.Until(() => monthly.ShopItemCost.text.EndsWith(" days left"), 2));
				Assert.True(Player.Program.Tap("Main/Canvas/DialogAlert/OkButton"));
				var requests = UM_InAppPurchaseManager.Client.PurchaseRequests.Count;
				BuyPackage(monthly);
				// A second contract is refused on the client. Ten frames later no new store
				// request has been made, and the server still counts one purchase.
				Assert.Equal("You cannot buy this yet.", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				Boot.Frames(10);
				Assert.Equal(requests, UM_InAppPurchaseManager.Client.PurchaseRequests.Count);
				Assert.Equal(1, player.ShopPurchases[120]);
			}
		}

		[Fact]
		public void AStorePurchaseAnsweredUnpaidGivesNothing()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var player = server.Players.All.Single();
				var tab = OpenTab();
				Assert.True(Player.Program.Tap(Shop + "GemShopToggle"));
				var requests = UM_InAppPurchaseManager.Client.PurchaseRequests.Count;

				var row = Row(tab.CashhopGrid, "Handful of Gems");
				Tap(row.PurchaseButton);
				// With no paid answer set, the store request is made, and no dialog follows.
				Assert.True(Boot.Until(() => UM_InAppPurchaseManager.Client.PurchaseRequests.Count == requests + 1 && Boot.Dialog == null, 5));
				Assert.Equal("gem_100", UM_InAppPurchaseManager.Client.PurchaseRequests.Last());
				Assert.Equal(0, player.GetCurrency("gem"));
				Assert.Empty(player.ShopPurchases);
				// The server issued one payload, which stays unspent, and gave nothing. The button
				// is usable again.
				Assert.Single(player.Payloads);
				Assert.True(row.PurchaseButton.interactable);

				// the purchaser is free again: the next tap asks the store again, for a new payload
				Tap(row.PurchaseButton);
				Assert.True(Boot.Until(() => UM_InAppPurchaseManager.Client.PurchaseRequests.Count == requests + 2, 5));
				// The new tap asks the store again, and the server issues a second payload.
				Assert.Equal(2, player.Payloads.Count);
				Assert.Equal(0, player.GetCurrency("gem"));
			}
		}
	}
}
