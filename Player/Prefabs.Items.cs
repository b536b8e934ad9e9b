// The inventory's prefabs, as the prefab files hold them: the rows of its lists (each binding its item's parts) and the
// item dialogs, each holding its context with the parts its view binds.
using System;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;
using Slash.Unity.DataBind.UI.Unity.Commands;
using Slash.Unity.DataBind.UI.Unity.Setters;
using UnityEngine;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		// the rows: an inventory slot (InventoryItemContext), an equipment (EquipmentItemContext), a material with its
		// amount (MaterialItemContext), an item brief (ItemBriefContext), an option (EquipmentOptionContext)
		internal const string SlotRow = "prefabs/ui/items/Slot";
		internal const string EquipmentRow = "prefabs/ui/items/Equipment";
		internal const string MaterialRow = "prefabs/ui/items/Material";
		internal const string BriefRow = "prefabs/ui/items/Brief";
		internal const string OptionRow = "prefabs/ui/items/Option";

		static partial void RegisterItems()
		{
			Row(SlotRow, "Brief");
			Row(EquipmentRow, "ItemBrief");
			Row(MaterialRow, "ItemBrief");
			Row(BriefRow);
			Row(OptionRow);

			Dialog("EquipmentInfoPopUp", dialog => Part(Part(dialog, "Equipment"), "ItemBrief"));
			Dialog("EquipmentEnchantPopUp", dialog =>
			{
				Part(Part(dialog, "Equipment"), "ItemBrief");
				List(dialog, "EnchantMaterials", MaterialRow);
			});
			Dialog("DismantlePopUp", dialog => List(dialog, "Rewards", BriefRow));
			Dialog("EquipmentComposePopUp", dialog =>
			{
				Part(Part(dialog, "EquipmentA"), "Brief");
				Part(Part(dialog, "EquipmentB"), "Brief");
				List(dialog, "ComposeMaterials", MaterialRow);
				Part(Part(dialog, "AdvancedTicket"), "ItemBrief");
				Part(dialog, "Result");
			});
			Dialog("ItemSelect", dialog => List(dialog, "Items", SlotRow));
			Engine.RegisterPrefab("prefabs/dialog/DialogEquipmentAutoDismantleOption", AutoDismantleOption);
			Dialog("MaterialInfoPopUp", dialog => Part(Part(dialog, "Material"), "ItemBrief"));
			Dialog("ConsumableInfoPopUp", dialog => Part(Part(dialog, "Consumable"), "ItemBrief"));
			Dialog("EquipmentAdvancedComposePopUp", dialog =>
			{
				List(dialog, "Equipments", EquipmentRow);
				Part(Part(dialog, "SelectedEquipment"), "ItemBrief");
				Part(Part(dialog, "AdvancedTicket"), "ItemBrief");
			});
			Dialog("EquipmentReforge", dialog =>
			{
				Part(Part(dialog, "Equipment"), "ItemBrief");
				List(dialog, "Options", OptionRow);
			});
			Dialog("EquipmentShowOption", dialog =>
			{
				Part(Part(dialog, "Equipment"), "ItemBrief");
				List(dialog, "Options", OptionRow);
			});
		}

		/// <summary>The auto-dismantle options: a toggle a route and a grade, each showing its check mark as its first child.</summary>
		static void AutoDismantleOption(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerEquipmentAutoDismantleOption>();
			foreach (var toggle in new[] { controller.BattleReward, controller.LotteryReward, controller.MailReward, controller.OneGrade, controller.TwoGrade, controller.ThreeGrade })
				Child(toggle.gameObject, "Checkmark").SetActive(false);
		}

		/// <summary>A list's row prefab: the holder of its item's context, and the part bound to the item's brief.</summary>
		static void Row(string path, string brief = null)
		{
			Engine.RegisterPrefab(path, prefab =>
			{
				prefab.AddComponent<ContextHolder>();
				if (brief != null) Part(prefab, brief);
			});
		}

		/// <summary>A dialog's prefab: the holder of its context, and its parts.</summary>
		static void Dialog(string type, Action<GameObject> parts)
		{
			Engine.RegisterPrefab("prefabs/dialog/Dialog" + type, prefab =>
			{
				prefab.AddComponent<ContextHolder>();
				parts(prefab);
			});
		}

		/// <summary>A part of a view bound to the context at the path (in the context above it), named after the path's
		/// last step unless named.</summary>
		internal static GameObject Part(GameObject parent, string path, string name = null)
		{
			var part = Child(parent, name ?? path.Substring(path.LastIndexOf('.') + 1));
			part.AddComponent<ContextHolder>();
			Add<ContextHolderContextSetter>(part, setter => setter.Data.Path = path);
			return part;
		}

		/// <summary>A button whose click calls the method of the context above it with the argument (a command binding).</summary>
		internal static void Command(GameObject parent, string name, string method, string argument)
		{
			var button = Add<UnityEngine.UI.Button>(Child(parent, name));
			Add<ButtonClickCommand>(button.gameObject, command =>
			{
				command.Path = method;
				command.Arguments = new[] { new DataBinding { Type = DataBindingType.Constant, Constant = argument } };
			});
		}

		/// <summary>A list bound to the collection at the path: a copy of the row prefab for each item (Row0, Row1, ...).</summary>
		internal static GameObject List(GameObject parent, string path, string rowPrefab)
		{
			var list = Child(parent, path);
			list.AddComponent<UnityEngine.UI.GridLayoutGroup>();
			Add<LayoutGridItemSetterWithTest>(list, setter =>
			{
				setter.Data.Path = path;
				UnityEngine.Object.DestroyImmediate(setter.Prefab);
				setter.Prefab = Resources.Load<GameObject>(rowPrefab);
			});
			return list;
		}
	}
}
