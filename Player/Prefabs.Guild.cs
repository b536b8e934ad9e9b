// The guild's dialog prefabs, as their prefab files hold them: the ContextHolder their view binds to (the dialog's
// controller puts its context in it) and, for each list the view shows, the items setter that makes a row prefab's copy
// for each item of the bound collection (the row holds the item as its context; the row's buttons call its commands).
using Slash.Unity.DataBind.UI.Unity.Setters;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterGuild()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildList", prefab => GuildDialog(prefab, "Guilds"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildMain", prefab => GuildDialog(prefab, "RankingTab.Guilds", "MemberTab.Members", "ArtifactTab.Artifacts"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildMarkChange", prefab => GuildDialog(prefab, "Icons", "Backgrounds", "IconColor"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildJoininMemberManage", prefab => GuildDialog(prefab, "JoininMembers"));
			Engine.RegisterPrefab("prefabs/dialog/DialogGuildChat", prefab => GuildDialog(prefab, "Chats"));
		}

		/// <summary>A guild dialog: its ContextHolder, and a list a collection of its context (by path), each row a copy of
		/// the blank row prefab "prefabs/guild/&lt;last part of the path&gt;Row".</summary>
		static void GuildDialog(GameObject prefab, params string[] lists)
		{
			prefab.AddComponent<ContextHolder>();
			foreach (var path in lists)
			{
				var name = path.Substring(path.LastIndexOf('.') + 1);
				var list = Child(prefab, path.Replace(".", ""));
				list.AddComponent<GridLayoutGroup>();
				Add<LayoutGridItemSetterWithTest>(list, setter =>
				{
					setter.Data.Path = path;
					Object.DestroyImmediate(setter.Prefab);
					setter.Prefab = Resources.Load<GameObject>("prefabs/guild/" + name + "Row");
				});
			}
		}
	}
}
