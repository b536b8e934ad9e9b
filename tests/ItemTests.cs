/*
 * Tests of the inventory that tap and type on objects by their scene paths, through the static Tap
 * and Type of Player.Program, and read the data contexts bound to those objects. Each test runs
 * against its own Boot.Server, whose single player's state is read and written directly. Server
 * fields changed after a start reach the client only through another Boot.Game on the same device.
 * After a tap that sends a request, Answered waits for a client-side change, and the test then
 * checks the same result twice: on the server's player and in the client's PlayerData.
 * OpenInventory, Slot, SlotOf and Compose are the steps the tests share.
 */
using System.Linq;
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using Xunit;
using static Player.Program;

namespace Tests
{
	/// <summary>The inventory: the hero tab's inventory sub-tab and the item dialogs, driven as the Player drives them.</summary>
	public class ItemTests
	{
		/// <summary>
		/// Every slot and inventory button path below is built on this root.
		/// </summary>
		const string Inventory = "Main/Canvas/HeroTab/Inventory";

		/// <summary>The hero tab's inventory sub-tab on screen.</summary>
		static void OpenInventory()
		{
			// Tap and Type report whether they reached the object, so a missing path fails here
			// and not at a later read.
			Assert.True(Tap("Main/Canvas/BottomNavigation/HeroTabButton"));
			// Writes "True" into the HeroTab.IsInventory target to switch the sub-tab. The frame
			// that follows passes before any slot is read.
			Assert.True(Type("Main/Canvas/HeroTab/HeroTab.IsInventory", "True"));
			Boot.Frames(1);
		}

		/// <summary>The context bound at the object of the path.</summary>
		static T ContextAt<T>(string path) where T : class
		{
			// A missing object gives null rather than throwing. The as cast also gives null when
			// the bound context is of another type.
			var go = GameObject.Find(path);
			// A null here lets callers poll until the object and its context exist, as the waits
			// on option and candidate contexts do.
			return go == null ? null : ContextHolder.Of(go).Context as T;
		}

		static InventoryItemContext Slot(int i)
		{
			// Slots are named Slot0, Slot1 and so on under Items, so Slot(i) is the i-th slot on
			// screen in its current sort and filter.
			return ContextAt<InventoryItemContext>(Inventory + "/Items/Slot" + i);
		}

		/// <summary>Waits for the request the last tap made to come back.</summary>
		static bool Answered(System.Func<bool> condition)
		{
			// Returns Boot.Until's result so callers can assert on it. A false result means the
			// condition never held within the limit of 10.
			return Boot.Until(condition, 10);
		}

		static PlayerData Data
		{
			// The client's copy of the player. The tests compare it with the server's player to
			// show that a reply was applied on both sides.
			get { return MainGameManager.Instance.PlayerData; }
		}

		[Fact]
		public void TheInventoryShowsThePlayersItemsFiltersThemAndGrowsForGems()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var player = server.Players.All.Single();
				// The balance is set on the server after the first start. The second Boot.Game on
				// the same device makes the client load it.
				player.Currencies["gem"] = 100;
				Boot.Game(device);
				OpenInventory();

				// the worn equipment stays on its hero; the rest, and a slot a stack, fill the usable slots
				var held = player.Equipments.Count(e => e.HeroId == 0) + player.Materials.Count + player.Consumables.Count;
				// Only unworn equipment counts (HeroId 0). Materials and consumables each take one
				// slot per stack, so this count must equal the number of slots that show an item.
				Assert.Equal(held, Enumerable.Range(0, 100).Count(i => Slot(i).HasBrief));
				Assert.Equal("Iron Sword", Slot(0).Brief.Name);
				// Slots 0 to InventorySlot−1 are usable and the rest show locked. With 12 usable
				// slots, for example, slots 12 and above are locked.
				Assert.Equal(player.InventorySlot, Enumerable.Range(0, 100).Count(i => !Slot(i).IsLocked));

				// the weapons first, the others greyed after them
				Assert.True(Type(Inventory + "/IsWeapon", "True"));
				// Equipment metadata ids below 2000 are taken as weapons here; the accessory
				// selected further down has id 2002.
				var weapons = player.Equipments.Count(e => e.HeroId == 0 && e.MetadataId < 2000);
				Assert.All(Enumerable.Range(0, weapons), i => Assert.Equal(ItemBriefType.Weapon, Slot(i).Brief.Type));
				// With the weapon filter on, the weapons come first, so the slot right after them
				// holds the first non-weapon, and it must be grey.
				Assert.True(Slot(weapons).IsGray);

				// the accessories first: the ring, whose tap opens its info
				Assert.True(Type(Inventory + "/IsWeapon", "False"));
				// The weapon filter is turned off first, so only the accessory filter is on.
				Assert.True(Type(Inventory + "/IsAccessory", "True"));
				Assert.Equal("Silver Ring", Slot(0).Brief.Name);
				Assert.False(Slot(0).IsGray);
				Assert.True(Tap(Inventory + "/Items/Slot0/OnClicked"));
				// The info popup's context carries the tapped item, so its name shows which slot's
				// item was opened.
				Assert.Equal("Silver Ring", ContextAt<Ignite.DataBind.Dialog.DialogEquipmentInfoContext>("Main/Canvas/DialogEquipmentInfoPopUp").Equipment.ItemBrief.Name);
				Assert.True(Tap("Main/Canvas/DialogEquipmentInfoPopUp/OnCloseButtonClicked"));

				// sorted by grade upwards; in the dismantle mode, all of a grade selected at once
				Assert.True(Type(Inventory + "/IsAccessory", "False"));
				Assert.True(Tap(Inventory + "/SortInventoryGradeAsc"));
				// Reads the grades of the first held slots in their on-screen order. The next line
				// checks that order against the same grades sorted ascending.
				var grades = Enumerable.Range(0, held).Select(i => Slot(i).Brief.Grade).ToList();
				Assert.Equal(grades.OrderBy(g => g), grades);
				Assert.True(Tap(Inventory + "/OnDismantleModeButtonClicked"));
				Assert.True(Tap(Inventory + "/SelectAllGrade2"));
				// SelectAllGrade2 must select exactly the held items of grade 2, which are the one
				// iron sword (1002) and the one accessory (2002). The result is sorted by metadata
				// id so that slot order does not matter.
				Assert.Equal(new[] { 1002, 2002 }, Enumerable.Range(0, 100).Where(i => Slot(i).IsSelected).Select(i => Data.GetEquipmentDataByID(Slot(i).Brief.Id).MetadataID).OrderBy(m => m));
				Assert.True(Tap(Inventory + "/OnCancelDismantleButtonClicked"));

				// a locked slot offers more slots for gems
				Assert.True(Tap(Inventory + "/Items/Slot" + player.InventorySlot + "/OnClicked"));
				Assert.True(Tap("Main/Canvas/DialogConfirmCost/OkButton"));
				// 100 gems become 50 and the usable slots grow to 18, so Slot(17), the last of 0
				// to 17, must now be unlocked.
				Assert.True(Answered(() => Data.UsableInventorySlotCount == 18));
				Assert.Equal(18, player.InventorySlot);
				Assert.Equal(50, player.GetCurrency("gem"));
				Assert.Equal(50, Data.Gem);
				Assert.False(Slot(17).IsLocked);
			}
		}

		[Fact]
		public void TheEquipmentInfoShowsStatsAndOptionsAndAnOptionLocks()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var player = server.Players.All.Single();
				OpenInventory();
				// The player holds a single iron sword. It sorts into slot 0, as the name check in
				// the first test shows.
				var sword = player.Equipments.Single(e => e.MetadataId == 1002);
				Assert.Equal(sword.Id, Slot(0).Brief.Id);

				Assert.True(Tap(Inventory + "/Items/Slot0/OnClicked"));
				var info = ContextAt<Ignite.DataBind.Dialog.DialogEquipmentInfoContext>("Main/Canvas/DialogEquipmentInfoPopUp");
				Assert.Equal("Iron Sword", info.Equipment.ItemBrief.Name);
				Assert.Contains("%", info.Equipment.Stats);
				Assert.True(info.CanEnchant);
				// The option count on the server and on the client must agree before the reforge
				// dialog lists them.
				Assert.Equal(sword.Options.Count, Data.GetEquipmentDataByID(sword.Id).AdditionalOptions.Length);

				// the reforge dialog lists the options, each locks and unlocks on the server
				Assert.True(Tap("Main/Canvas/DialogEquipmentInfoPopUp/OnReforgeButtonClicked"));
				var option = "Main/Canvas/DialogEquipmentReforge/Options/Option0";
				Assert.NotNull(GameObject.Find(option));
				Assert.True(Tap(option + "/OnClickListItem"));
				// Polls until the option's context is bound again and shows the lock. The next two
				// lines check that the server and the client both hold it locked.
				Assert.True(Answered(() => ContextAt<EquipmentOptionContext>(option) != null && ContextAt<EquipmentOptionContext>(option).IsLock));
				Assert.True(sword.Options[0].IsLock);
				Assert.True(Data.GetEquipmentDataByID(sword.Id).AdditionalOptions[0].IsLock);

				// the options it may have: its own and the rest of its group
				Assert.True(Tap("Main/Canvas/DialogEquipmentReforge/ShowOptionsCallback"));
				// Four option rows are shown: the equipment's own options plus the rest of its
				// group.
				Assert.Equal(4, GameObject.Find("Main/Canvas/DialogEquipmentShowOption/Options").transform.childCount);
			}
		}

		/// <summary>The slot that shows the item of the id.</summary>
		static string SlotOf(int id)
		{
			// Scans the first 100 slots for the item's id. First throws if no slot shows it, which
			// stops the test at the lookup.
			return Inventory + "/Items/Slot" + Enumerable.Range(0, 100).First(i => Slot(i).HasBrief && Slot(i).Brief.Id == id);
		}

		[Fact]
		public void EnchantTakesTheMaterialsAndRaisesTheLevel()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var player = server.Players.All.Single();
				OpenInventory();
				// a wooden sword's first enchant always succeeds, for one enchant stone
				var sword = player.Equipments.First(e => e.MetadataId == 1001 && e.HeroId == 0);
				Assert.True(Tap(SlotOf(sword.Id) + "/OnClicked"));
				Assert.True(Tap("Main/Canvas/DialogEquipmentInfoPopUp/OnEnchantButtonClicked"));
				const string dialog = "Main/Canvas/DialogEquipmentEnchantPopUp";
				var enchant = ContextAt<Ignite.DataBind.Dialog.DialogEquipmenEnchantContext>(dialog);
				Assert.Equal("100%", enchant.EnchantProb);
				Assert.True(Tap(dialog + "/OnEnchantButtonClicked"));
				// Waits for the client's level to change, then checks the server's. One enchant
				// stone is spent: 20 becomes 19 on both sides.
				Assert.True(Answered(() => Data.GetEquipmentDataByID(sword.Id).EnchantLevel == 1));
				Assert.Equal(1, sword.EnchantLevel);
				Assert.Equal(19, player.Materials.Single(m => m.MetadataId == "enchant_stone").Count);
				Assert.Equal(19, Data.GetMaterialCountByMetadataId("enchant_stone"));
				// Plays frames until the success result shows and the main panel is hidden. Only
				// then is the enchant text read as "+1".
				Assert.True(Boot.Play(() => enchant.IsSucceed && !enchant.IsShowMain, 5));
				Assert.Equal("+1", enchant.Equipment.ItemBrief.EnchantText);
			}
		}

		[Fact]
		public void ComposeAndAdvancedComposeMakeAnEquipmentOfTheNextGrade()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var player = server.Players.All.Single();
				OpenInventory();
				// The tests below use indexes 0 to 3, so the player starts with at least four
				// unworn wooden swords.
				var swords = player.Equipments.Where(e => e.MetadataId == 1001 && e.HeroId == 0).Select(e => e.Id).ToList();

				// two wooden swords compose into an iron sword, for two enchant stones
				Compose(swords[0], swords[1]);
				Assert.True(Tap("Main/Canvas/DialogEquipmentComposePopUp/OnComposeButtonClicked"));
				Assert.True(Tap("Main/Canvas/DialogConfirm/OkButton"));
				// The first sword leaving the client inventory marks the compose reply as applied.
				Assert.True(Answered(() => !Data.Inventory.ContainsKey(swords[0])));
				Assert.DoesNotContain(player.Equipments, e => e.Id == swords[0] || e.Id == swords[1]);
				// The iron sword the player already held plus the newly composed one make two. Two
				// stones are spent: 20 becomes 18.
				Assert.Equal(2, player.Equipments.Count(e => e.MetadataId == 1002));
				Assert.Equal(18, Data.GetMaterialCountByMetadataId("enchant_stone"));
				var compose = ContextAt<Ignite.DataBind.Dialog.DialogEquipmentComposeContext>("Main/Canvas/DialogEquipmentComposePopUp");
				Assert.True(Boot.Play(() => !compose.IsShowMain, 5));
				Assert.Equal("Iron Sword", compose.Result.Name);
				Assert.True(Tap("Main/Canvas/DialogEquipmentComposePopUp/OnSubmitButtonClicked"));
				// the new sword raises the weapon filter's badge
				Assert.True(ContextAt<Ignite.DataBind.HUD.InventorySubTabContext>(Inventory).IsNewWeapon);

				// the other two: an advanced compose for a compose scroll, its candidates drawn again for another, one picked
				Compose(swords[2], swords[3]);
				Assert.True(Tap("Main/Canvas/DialogEquipmentComposePopUp/OnAdvancedComposeButtonClicked"));
				Assert.True(Tap("Main/Canvas/DialogConfirm/OkButton"));
				const string advanced = "Main/Canvas/DialogEquipmentAdvancedComposePopUp";
				// Equipment2 appearing means at least three candidates are shown. The compose
				// scroll count drops from 5 to 4.
				Assert.True(Boot.Play(() => GameObject.Find(advanced + "/Equipments/Equipment2") != null, 10));
				Assert.Equal(4, player.Materials.Single(m => m.MetadataId == "compose_scroll").Count);
				// The candidate ids are kept so that a changed Equipment0 after the retry proves
				// the candidates were drawn again.
				var first = player.AdvancedCompose.Candidates.Select(c => c.Id).ToList();
				Assert.True(Tap(advanced + "/OnRetryButtonClicked"));
				Assert.True(Tap("Main/Canvas/DialogConfirm/OkButton"));
				Assert.True(Answered(() => ContextAt<EquipmentItemContext>(advanced + "/Equipments/Equipment0") != null
					&& ContextAt<EquipmentItemContext>(advanced + "/Equipments/Equipment0").ItemBrief.Id != first[0]));
				// The retry spends another compose scroll: 4 becomes 3.
				Assert.Equal(3, player.Materials.Single(m => m.MetadataId == "compose_scroll").Count);
				// The server's second candidate is the one tapped as Equipment1. The dialog lists
				// candidates in the server's order, as the pending-compose test checks.
				var picked = player.AdvancedCompose.Candidates[1].Id;
				Assert.True(Tap(advanced + "/Equipments/Equipment1/OnClicked"));
				Assert.True(Tap(advanced + "/OnApplyButtonClicked"));
				Assert.True(Tap(advanced + "/OnSubmitButtonClicked"));
				Assert.True(Answered(() => Data.Inventory.ContainsKey(picked)));
				// Submitting clears the pending advanced compose on the server. The two swords
				// used are gone, and two more stones are spent: 18 becomes 16.
				Assert.Null(player.AdvancedCompose);
				Assert.Contains(player.Equipments, e => e.Id == picked);
				Assert.DoesNotContain(player.Equipments, e => e.Id == swords[2] || e.Id == swords[3]);
				Assert.False(Data.Inventory.ContainsKey(swords[2]));
				Assert.Equal(16, player.Materials.Single(m => m.MetadataId == "enchant_stone").Count);
				Assert.Equal(16, Data.GetMaterialCountByMetadataId("enchant_stone"));

				// two iron swords compose into the grade-3 weapon, for five enchant stones
				Assert.True(Boot.Until(() => GameObject.Find(advanced) == null, 5));
				// Takes two unworn iron swords, which exist at this point: the one held from the
				// start and the one composed above.
				var irons = player.Equipments.Where(e => e.MetadataId == 1002 && e.HeroId == 0).Select(e => e.Id).Take(2).ToList();
				Compose(irons[0], irons[1]);
				Assert.True(Tap("Main/Canvas/DialogEquipmentComposePopUp/OnComposeButtonClicked"));
				Assert.True(Tap("Main/Canvas/DialogConfirm/OkButton"));
				Assert.True(Answered(() => !Data.Inventory.ContainsKey(irons[0])));
				Assert.Contains(player.Equipments, e => e.MetadataId == 1004);
				// Five stones are spent on this compose: 16 becomes 11.
				Assert.Equal(11, Data.GetMaterialCountByMetadataId("enchant_stone"));
			}
		}

		/// <summary>The compose dialog of the first equipment, with the second picked in the item-select dialog.</summary>
		static void Compose(int first, int second)
		{
			// Opens the first equipment's info popup and, from it, the compose dialog with the
			// first equipment already in place.
			Assert.True(Tap(SlotOf(first) + "/OnClicked"));
			Assert.True(Tap("Main/Canvas/DialogEquipmentInfoPopUp/OnComposeButtonClicked"));
			// Tapping the second slot opens the item-select dialog, whose first 20 slots are
			// searched for the second id.
			Assert.True(Tap("Main/Canvas/DialogEquipmentComposePopUp/EquipmentB/OnClicked"));
			const string select = "Main/Canvas/DialogItemSelect/Items/Slot";
			var slot = Enumerable.Range(0, 20).First(i => ContextAt<InventoryItemContext>(select + i).HasBrief && ContextAt<InventoryItemContext>(select + i).Brief.Id == second);
			Assert.True(Tap(select + slot + "/OnClicked"));
			// After the submit, the compose dialog's second equipment must be the one picked. A
			// wrong pick fails here, before any compose button is tapped.
			Assert.True(Tap("Main/Canvas/DialogItemSelect/OnSubmitButtonClicked"));
			Assert.Equal(second, ContextAt<Ignite.DataBind.Dialog.DialogEquipmentComposeContext>("Main/Canvas/DialogEquipmentComposePopUp").EquipmentB.Brief.Id);
		}

		[Fact]
		public void ReforgeDrawsTheUnlockedOptionsAnewForGems()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var player = server.Players.All.Single();
				// 150 gems are set on the server and loaded by the restart on the next line.
				player.Currencies["gem"] = 150;
				Boot.Game(device);
				OpenInventory();
				var sword = player.Equipments.Single(e => e.MetadataId == 1002);
				Assert.True(Tap(SlotOf(sword.Id) + "/OnClicked"));
				Assert.True(Tap("Main/Canvas/DialogEquipmentInfoPopUp/OnReforgeButtonClicked"));
				const string dialog = "Main/Canvas/DialogEquipmentReforge";
				// Locks the first option so that the reforge must keep it while it redraws the
				// others.
				Assert.True(Tap(dialog + "/Options/Option0/OnClickListItem"));
				Assert.True(Answered(() => sword.Options[0].IsLock));
				// The first option as it stands once locked. Its id and value are compared with
				// the option in that place after the reforge.
				var locked = sword.Options[0];
				// Waits for the option row's context to be bound again after the lock's reply.
				Assert.True(Boot.Until(() => ContextAt<EquipmentOptionContext>(dialog + "/Options/Option0") != null, 5));

				// the confirm shows the dialog's cost, which the server charges
				var cost = ContextAt<Ignite.DataBind.Dialog.DialogEquipmentReforgeContext>(dialog).Cost;
				Assert.True(ContextAt<Ignite.DataBind.Dialog.DialogEquipmentReforgeContext>(dialog).CanReforge);
				Assert.True(Tap(dialog + "/ReforgeButtonCallback"));
				Assert.Equal(cost.ToString(), Boot.Text("Main/Canvas/DialogConfirmCost/CostText"));
				Assert.True(Tap("Main/Canvas/DialogConfirmCost/OkButton"));
				// The client's gems must fall by the cost shown. The server holding 50 means the
				// cost was 100.
				Assert.True(Answered(() => Data.Gem == 150 - cost));
				Assert.Equal(50, player.GetCurrency("gem"));
				Assert.Equal(locked.MetadataId, sword.Options[0].MetadataId);
				Assert.Equal(locked.Value, sword.Options[0].Value);
				var options = Data.GetEquipmentDataByID(sword.Id).AdditionalOptions;
				// After the reforge, the client's options must match the server's in the same
				// order.
				Assert.Equal(sword.Options.Select(o => o.MetadataId), options.Select(o => o.MetadataID));
				Assert.True(GameObject.Find("Main/Canvas/DialogAlert") != null);
			}
		}

		[Fact]
		public void AMaterialShowsWhatIsHeldAndAConsumableIsUsedForItsReward()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var player = server.Players.All.Single();
				OpenInventory();
				var stones = player.Materials.Single(m => m.MetadataId == "enchant_stone");
				Assert.True(Tap(SlotOf(stones.Id) + "/OnClicked"));
				var material = ContextAt<Ignite.DataBind.Dialog.DialogMaterialInfoContext>("Main/Canvas/DialogMaterialInfoPopUp").Material;
				Assert.Equal("Enchant Stone", material.ItemBrief.Name);
				// The material dialog's amount text for the 20 stones held.
				Assert.Equal("20 / 0", material.Amount);
				Assert.True(Tap("Main/Canvas/DialogMaterialInfoPopUp/OnCloseButtonClicked"));

				// a gem box used: one fewer, and its gems come in the reward dialog
				var box = player.Consumables.Single(c => c.MetadataId == "3");
				Assert.True(Tap(SlotOf(box.Id) + "/OnClicked"));
				Assert.Equal("Gem Box", ContextAt<Ignite.DataBind.Dialog.DialogConsumableInfoContext>("Main/Canvas/DialogConsumableInfoPopUp").Consumable.ItemBrief.Name);
				Assert.True(Tap("Main/Canvas/DialogConsumableInfoPopUp/OnConsumeButtonClicked"));
				Assert.True(Answered(() => GameObject.Find("Main/Canvas/DialogReward") != null));
				Assert.Equal(1, box.Count);
				Assert.Equal(1, Data.GetConsumableDataById(box.Id).Count);
				// The gems from the box reach both the server's balance and the client's.
				Assert.Equal(50, player.GetCurrency("gem"));
				Assert.Equal(50, Data.Gem);
				Assert.Null(GameObject.Find("Main/Canvas/DialogConsumableInfoPopUp"));
			}
		}

		[Fact]
		public void DismantlingSelectedItemsGivesTheirRewards()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var player = server.Players.All.Single();
				OpenInventory();
				var swords = player.Equipments.Where(e => e.MetadataId == 1001 && e.HeroId == 0).Take(2).Select(e => e.Id).ToList();
				var box = player.Consumables.Single(c => c.MetadataId == "3");

				// two wooden swords and the gem boxes picked in the dismantle mode
				Assert.True(Tap(Inventory + "/OnDismantleModeButtonClicked"));
				// In dismantle mode a tap selects the slot rather than opening its info. Two
				// wooden swords and the gem box stack are selected.
				foreach (var id in swords.Concat(new[] { box.Id })) Assert.True(Tap(SlotOf(id) + "/OnClicked"));
				Assert.True(Tap(Inventory + "/OnDismantleButtonClicked"));
				const string dialog = "Main/Canvas/DialogDismantlePopUp";
				var preview = ContextAt<Ignite.DataBind.Dialog.DialogDismantleContext>(dialog).Rewards.Select(r => r.Name).ToList();
				// The preview lists two rewards for the three selections.
				Assert.Equal(2, preview.Count);

				Assert.True(Tap(dialog + "/OnDismantleButtonClicked"));
				Assert.True(Answered(() => !ContextAt<Ignite.DataBind.Dialog.DialogDismantleContext>(dialog).IsShowMain));
				Assert.DoesNotContain(player.Equipments, e => swords.Contains(e.Id));
				// The whole gem box stack is dismantled, so its count reaches 0.
				Assert.Equal(0, box.Count);
				Assert.Equal(20, player.GetCurrency("rune_stone"));
				Assert.Equal(20, player.GetCurrency("gem"));
				Assert.Equal(20, Data.RuneStone);
				Assert.Equal(20, Data.Gem);
				Assert.False(Data.Inventory.ContainsKey(swords[0]));
				var got = ContextAt<Ignite.DataBind.Dialog.DialogDismantleContext>(dialog).Rewards.ToList();
				Assert.Equal(2, got.Count);
				// After the reply the dialog lists two rewards, each of 20. The rune stones and
				// gems on both sides are 20 as well.
				Assert.All(got, r => Assert.Equal(20, r.Count));
				// Dismantling ends the dismantle mode on the inventory sub-tab.
				Assert.False(ContextAt<Ignite.DataBind.HUD.InventorySubTabContext>(Inventory).IsDismantleMode);
			}
		}

		[Fact]
		public void TheAutoDismantleOptionsLoadAndApply()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var player = server.Players.All.Single();
				// Grade 3 is saved on the server before the dialog opens, so its checkmark shows
				// once the saved options load.
				player.AutoDismantleGrades.Add(3);
				OpenInventory();
				Assert.True(Tap(Inventory + "/OnAutoDismantleButtonClicked"));
				const string dialog = "Main/Canvas/DialogEquipmentAutoDismantleOption";
				Assert.True(Answered(() => GameObject.Find(dialog + "/ThreeGrade/Checkmark") != null));
				// Taps toggle the options: the battle route goes on, grade 2 goes on, and grade 3
				// comes off. The saved result is route "battle" with grade 2.
				Assert.True(Tap(dialog + "/BattleReward"));
				Assert.True(Tap(dialog + "/TwoGrade"));
				Assert.True(Tap(dialog + "/ThreeGrade"));
				Assert.True(Tap(dialog + "/ApplyButtonCallback"));
				Assert.True(Answered(() => GameObject.Find(dialog) == null));
				Assert.Equal(new[] { "battle" }, player.AutoDismantleRoutes);
				Assert.Equal(new[] { 2 }, player.AutoDismantleGrades);

				// a battle drop of that grade (the angel's iron sword) is dismantled as it comes
				var held = player.Equipments.Count;
				string reply = null;
				// Both callbacks set the reply, one with the JSON and one with "refused", so the
				// wait ends on either answer and the assert tells them apart.
				APIHelper.AngelReward("equipment_grade_2_to_5", json => reply = json.ToString(), json => reply = "refused");
				Assert.True(Answered(() => reply != null));
				Assert.Contains("auto_dismantle", reply);
				// The drop was dismantled on arrival, so the equipment count stays as it was.
				Assert.Equal(held, player.Equipments.Count);
			}
		}

		[Fact]
		public void ShortGemsAndTheLastSlotsAreRefused()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var player = server.Players.All.Single();
				OpenInventory();

				// no gems: the slots aren't asked for, and the reforge is refused on the server
				Assert.True(Tap(Inventory + "/Items/Slot12/OnClicked"));
				Assert.True(Tap("Main/Canvas/DialogConfirmCost/OkButton"));
				Assert.NotNull(GameObject.Find("Main/Canvas/DialogAlert"));
				Assert.True(Tap("Main/Canvas/DialogAlert/OkButton"));
				var sword = player.Equipments.Single(e => e.MetadataId == 1002);
				var options = sword.Options.Select(o => o.MetadataId + "=" + o.Value).ToList();
				Assert.True(Tap(SlotOf(sword.Id) + "/OnClicked"));
				Assert.True(Tap("Main/Canvas/DialogEquipmentInfoPopUp/OnReforgeButtonClicked"));
				// The dialog marks the reforge as unaffordable, yet the button and confirm are
				// still tapped so that the server's refusal is tested.
				Assert.False(ContextAt<Ignite.DataBind.Dialog.DialogEquipmentReforgeContext>("Main/Canvas/DialogEquipmentReforge").CanReforge);
				Assert.True(Tap("Main/Canvas/DialogEquipmentReforge/ReforgeButtonCallback"));
				Assert.True(Tap("Main/Canvas/DialogConfirmCost/OkButton"));
				// Waits out the limit with no condition to meet, so any reply has time to arrive
				// before the options are compared.
				Boot.Until(() => false, 1);
				Assert.Equal(options, sword.Options.Select(o => o.MetadataId + "=" + o.Value));
				Assert.Equal(options, Data.GetEquipmentDataByID(sword.Id).AdditionalOptions.Select(o => o.MetadataID + "=" + o.Value));
				Assert.Equal(12, player.InventorySlot);

				// the inventory has no more slots to give
				player.InventorySlot = 96;
				player.Currencies["gem"] = 1000;
				Boot.Game(device);
				OpenInventory();
				Assert.True(Tap(Inventory + "/Items/Slot96/OnClicked"));
				Assert.True(Tap("Main/Canvas/DialogConfirmCost/OkButton"));
				Boot.Until(() => false, 1);
				Assert.Equal(96, player.InventorySlot);
				Assert.Equal(1000, player.GetCurrency("gem"));
				Assert.Equal(96, Data.UsableInventorySlotCount);
			}
		}

		[Fact]
		public void TheLegacyInventoryEnchantsForRuneStones()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var player = server.Players.All.Single();
				player.Currencies["rune_stone"] = 150;
				Boot.Game(device);

				// no scene holds the legacy inventory: it is added as a scene would, with its slots
				var legacy = new GameObject("LegacyInventory");
				legacy.transform.SetParent(GameObject.Find("Main/Canvas").transform, false);
				// The three slots are parented before the controller is added. One frame passes
				// before the slot's equipment is read.
				for (int i = 0; i < 3; i++) new GameObject("Slot" + i).AddComponent<InventorySlot>().transform.SetParent(legacy.transform, false);
				var controller = legacy.AddComponent<InventorySlotController>();
				Boot.Frames(1);
				var slot = legacy.transform.Find("Slot0").GetComponent<InventorySlot>();
				var equipment = player.Equipments.Single(e => e.Id == slot.Equipment.ID);
				Assert.True(Tap("Main/Canvas/LegacyInventory/Slot0/SlotToggleButton"));

				// Enchants the selected slot for 100 rune stones: 150 becomes 50, and the level is
				// 1 on both sides.
				controller.OnClickCurrnetSelectionEnchantBtn(1);
				Assert.True(Answered(() => Data.RuneStone == 150 - 100));
				Assert.Equal(1, equipment.EnchantLevel);
				Assert.Equal(50, player.GetCurrency("rune_stone"));
				Assert.Equal(1, Data.GetEquipmentDataByID(equipment.Id).EnchantLevel);
			}
		}

		[Fact]
		public void APendingAdvancedComposeReopensAtTheStartAndIsCancelled()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var player = server.Players.All.Single();
				OpenInventory();
				var swords = player.Equipments.Where(e => e.MetadataId == 1001 && e.HeroId == 0).Select(e => e.Id).ToList();
				Compose(swords[0], swords[1]);
				Assert.True(Tap("Main/Canvas/DialogEquipmentComposePopUp/OnAdvancedComposeButtonClicked"));
				Assert.True(Tap("Main/Canvas/DialogConfirm/OkButton"));
				// The server holding a pending advanced compose is what the next start reopens.
				Assert.True(Answered(() => player.AdvancedCompose != null));

				// the next start, past stage 5, opens it again after the daily attendance
				player.HighestStage = 5;
				Boot.Game(device);
				const string advanced = "Main/Canvas/DialogEquipmentAdvancedComposePopUp";
				Assert.True(Boot.Play(() =>
				{
					// The daily attendance dialog is closed whenever it shows while the game plays
					// on.
					if (GameObject.Find("Main/Canvas/DialogDailyAttendance") != null) Tap("Main/Canvas/DialogDailyAttendance/OnClickClose");
					return GameObject.Find(advanced) != null;
				}, 60));
				var candidates = ContextAt<Ignite.DataBind.Dialog.DialogEquipmentAdvancedComposeContext>(advanced).Equipments.Select(e => e.ItemBrief.Id);
				// The reopened dialog lists the server's candidates in the server's order.
				Assert.Equal(player.AdvancedCompose.Candidates.Select(c => c.Id), candidates);

				// cancelled: the two stay, the scroll is spent
				Assert.True(Tap(advanced + "/OnCancleAdvancedCompose"));
				Assert.True(Tap("Main/Canvas/DialogConfirm/OkButton"));
				Assert.True(Answered(() => player.AdvancedCompose == null));
				// The cancel gives back the two composed swords. The compose scroll stays spent at
				// 4.
				Assert.Equal(2, swords.Take(2).Count(id => player.Equipments.Any(e => e.Id == id)));
				Assert.Equal(4, player.Materials.Single(m => m.MetadataId == "compose_scroll").Count);
				Assert.True(Boot.Until(() => GameObject.Find(advanced) == null, 5));
			}
		}
	}
}
