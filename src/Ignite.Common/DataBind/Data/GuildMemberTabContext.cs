/*
 * Keeps a bindable list of signup member rows in step with the player's guild member data. The tab
 * context rebuilds the list when it is created and again each time the UpdatedGuildMember
 * notification fires, and it can open the join-in member management dialog.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;

public class GuildMember : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}

namespace Ignite.DataBind.Data {
	public class GuildMemberTabContext: Context {
		#region Fields
		private Collection<GuildSignupMemberContext> members = new Collection<GuildSignupMemberContext>();
		#endregion
		
		#region 프로퍼티
		public Collection<GuildSignupMemberContext> Members {
			get { return members; }
		}
		#endregion
		
		#region 생성자
		public GuildMemberTabContext() {
			RefreshMemberList();
			Singleton.Normal<NotificationCenter>.Instance.Observe (NotificationCenter.Subject.UpdatedGuildMember, RefreshMemberList);
		}
		#endregion

		#region 메서드
		private void RefreshMemberList(){
			// Rebuilds from scratch: it clears the list, sorts the player's member data in place,
			// then wraps each entry in that order.
			Members.Clear();
			Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SortGuildSignupmemberDatas();
			foreach(GuildSignupMemberData data in Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildSignupMemberDatas){
				Members.Add (new GuildSignupMemberContext(data));
			}
		}
		
		public void OpenJoininListPopup() { 
			DialogDataGuildJoininMemberManage dialogData = new DialogDataGuildJoininMemberManage ();
			Singleton.Normal<DialogManager>.Instance.PushFirst (dialogData);
		}
		#endregion
	}
}
