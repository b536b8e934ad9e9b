// The guild's dialog prefabs, as their prefab files hold them: the ContextHolder their view binds to (the dialog's
// controller puts its context in it), the parts of the view bound to a context inside it (a holder that a
// ContextHolderContextSetter fills), and for each list the view shows, the items setter that shows a row
// for each item of the bound collection (the row holds the item as its context; the row's buttons call its commands).
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterGuild()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildList", prefab => GuildRows(GuildView(prefab), "Guilds"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildMain", prefab =>
			{
				GuildView(prefab);
				GuildPart(prefab, "Guild");
				GuildRows(GuildPart(prefab, "RankingTab"), "Guilds");
				GuildRows(GuildPart(prefab, "MemberTab"), "Members");
				GuildRows(GuildPart(prefab, "ArtifactTab"), "Artifacts");
			});
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildDetail", prefab => GuildPart(GuildView(prefab), "Guild"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildMarkChange", prefab => GuildRows(GuildView(prefab), "Icons", "Backgrounds", "IconColor"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildJoininMemberManage", prefab => GuildRows(GuildView(prefab), "JoininMembers"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildArtifactDetail", prefab => GuildPart(GuildView(prefab), "Artifact"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildChat", prefab => GuildRows(GuildView(prefab), "Chats"));
		}

		/// <summary>The holder the dialog's view binds to.</summary>
		static GameObject GuildView(GameObject prefab)
		{
			prefab.AddComponent<ContextHolder>();
			return prefab;
		}

		/// <summary>A part of the view bound to the context at the path: its "View" holds that context.</summary>
		static GameObject GuildPart(GameObject parent, string path)
		{
			var part = Child(parent, path);
			var view = Child(part, "View");
			var holder = view.AddComponent<ContextHolder>();
			Add<ContextHolderContextSetter>(part, setter =>
			{
				setter.Data.Path = path;
				Object.DestroyImmediate(setter.Target.gameObject);
				setter.Target = holder;
			});
			return view;
		}

		/// <summary>A list a collection of the context (by name): one row (Item0, Item1, ...) an item.</summary>
		static GameObject GuildRows(GameObject parent, params string[] collections)
		{
			foreach (var name in collections)
			{
				var list = Child(parent, name);
				Child(list, "Item0");
				list.AddComponent<ReusableContents>();
				Add<ReusableContentsItemsSetter>(list, setter => setter.Data.Path = name);
			}
			return parent;
		}
	}
}
