/*
 * Pages through the guild ranking list and caches each fetched page by its number. Setting Page
 * always calls ChangeRankingPage, which shows a cached page at once or otherwise requests that
 * page from the server. A response is cached, and it is shown only if its page is still the
 * current one. Each shown page ends with an extra GuildContext whose two callbacks move Page
 * forward or back.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System;
using Slash.Unity.DataBind.Core.Data;
using System.Linq;
using System.Collections.Generic;
using Ignite.DataBind.Dialog;
using Ignite.DataBind.Data;

namespace Ignite.DataBind {
	public class GuildRankingTabContext : Context {
		#region Fields
		private int listMaxCount;
		private Collection<GuildContext> guilds = new Collection<GuildContext>();
		private readonly Property<bool> isEmptyProperty = new Property<bool>();
		private int page = 1;
		private Dictionary<int, List<GuildContext>> rankings = new Dictionary<int, List<GuildContext>>();
		#endregion Fields

		#region 프로퍼티
		public Collection<GuildContext> Guilds {
			get { return this.guilds; }
		}

		public bool IsEmpty {
			get { return this.isEmptyProperty.Value; }
			private set { this.isEmptyProperty.Value = value; }
		}

		private int Page {
			get { return this.page; }
			set {
				this.page = value;
				ChangeRankingPage();
			}
		}

		#endregion 프로퍼티

		#region 생성자
		public GuildRankingTabContext() {
			// Assigning through the property rather than the field starts the first fetch.
			Page = 1;
			listMaxCount = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("guild_max_list_count", string.Empty);
		}
		#endregion 생성자

		#region 프라이빗 메서드
		private void ChangeRankingPage() {
			if (!rankings.ContainsKey(Page)) {
				GetGuildList(Page);
				return;
			}
			RefreshGuildRankingList();
		}

		private void RefreshGuildRankingList() {
			Guilds.Clear();
			foreach (GuildContext context in rankings[Page]) {
				Guilds.Add(context);
			}
			// Measured before the navigation entry is appended, so a page with no guilds still
			// reports empty.
			IsEmpty = guilds.Count <= 0;
			AddRefreshContext();
		}

		private void AddRefreshContext() {
			// The flag compares the count, which holds only real guilds at this point, with the
			// configured limit: with a limit of 20, a full page of 20 passes true and a page of 15
			// passes false.
			Guilds.Add (new GuildContext ((this.Guilds.Count >= listMaxCount), Page, () => {
				Page++;
			}, () => {
				Page--;
			}));
		}

		private void GetGuildList(int page) {
			APIHelper.GetGuildList(DialogGuildListContext.ListType.Ranking, (JSONObject json) => {
				JSONObject result = json.GetObject("result");
				List<GuildContext> deserializedGuilds = GuildService.DeSerializeGuildCollection(result);
				foreach (GuildContext context in deserializedGuilds) {
					context.SetButtonVisible(false);
				}
				rankings[page] = deserializedGuilds;
				// Compares the captured page argument, not the property, so a late reply for a
				// page the user has already left is cached without replacing the shown list.
				if (page == Page) {
					RefreshGuildRankingList();
				}
			}, (JSONObject json) => {
			}, page);
		}
		#endregion 프라이빗 메서드
	}
}
