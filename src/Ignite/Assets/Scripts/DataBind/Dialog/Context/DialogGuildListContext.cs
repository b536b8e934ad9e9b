/*
 * Drives the guild browsing dialog, whose list can show available guilds, ranking pages, guilds
 * the player signed up to, or a name search. Each switch records the list type in currentType,
 * requests that list through APIHelper, and feeds the response to RefreshList. RefreshList
 * rebuilds Guilds and then lets AddRefreshContext append a trailing control entry chosen by
 * currentType. IsOnSortGroup is toggled by the sort button and closed by each list request.
 */
namespace Ignite.DataBind.Dialog
{
    using System;
    using Boomlagoon.JSON;
    using Data;
    using Singleton;
    using Slash.Unity.DataBind.Core.Data;
    using Data = Slash.Unity.DataBind.Core.Data;

    public class DialogGuildListContext : DialogContext<DialogDataGuildList>
    {
        public enum ListType { Available, Ranking, Joinin, Search }

        /// <summary>
        /// The page number sent with ranking requests. It is set to 1 only on first build, so it
        /// persists when the player switches to other lists and back.
        /// </summary>
        private int rankingPage;

        private ListType currentType;

        /// <summary>
        /// Guild count of a full ranking page, read from the guild_max_list_count constant. It is
        /// used to tell whether the current page came back full.
        /// </summary>
        private int listMaxCount;

        private readonly Collection<GuildContext> guilds = new Collection<GuildContext>();

        public Collection<GuildContext> Guilds
        {
            get { return this.guilds; }
        }

        private readonly Property<bool> isOnSortGroupProperty = new Property<bool>();

        public bool IsOnSortGroup
        {
            get
            {
                return this.isOnSortGroupProperty.Value;
            }

            private set
            {
                this.isOnSortGroupProperty.Value = value;
            }
        }

        private readonly Property<string> emptyTextProperty = new Property<string>();

        public string EmptyText
        {
            get
            {
                return this.emptyTextProperty.Value;
            }

            private set
            {
                this.emptyTextProperty.Value = value;
            }
        }

        private readonly Property<bool> isEmptyProperty = new Property<bool>();

        public bool IsEmpty
        {
            get
            {
                return this.isEmptyProperty.Value;
            }

            private set
            {
                this.isEmptyProperty.Value = value;
            }
        }

        private readonly Property<string> searchFieldProperty = new Property<string>();

        public string SearchField
        {
            get
            {
                return this.searchFieldProperty.Value;
            }

            private set
            {
                this.searchFieldProperty.Value = value;
            }
        }

        public override void UpdateData(DialogDataGuildList data)
        {
            this.IsOnSortGroup = false;
            // On later calls only the sort menu is closed; the list type, page and contents from
            // the first build are kept.
            if (this.IsAreadyBuild)
            {
                return;
            }

            this.rankingPage = 1;
            this.currentType = ListType.Available;
            this.listMaxCount = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("guild_max_list_count", string.Empty);
            
            MainGameManager.Instance.PlayerData.SynchronizationAchievement(null, null);
            // The dialog data's JSON is passed as already being the result object, so RefreshList
            // does not unwrap it.
            this.RefreshList(data.Json, true);
        }

        private void RefreshList(JSONObject json, bool isResult = false)
        {
            // Clearing first also drops the trailing control entry added by the previous refresh.
            this.guilds.Clear();

            if (!isResult)
            {
                // Server responses carry the list under a result key, while the dialog's own JSON
                // is already that inner object.
                json = json.GetObject("result");
            }

            var datas = GuildService.DeSerializeGuildCollection(json);

            foreach (var data in datas)
            {
                this.Guilds.Add(data);
            }

            this.AddRefreshContext();
        }

        private void AddRefreshContext()
        {
            // IsEmpty is computed before the control entry is appended, so it reflects only real
            // guilds.
            this.IsEmpty = this.Guilds.Count <= 0;
            switch (this.currentType)
            {
                case ListType.Available:
                    this.Guilds.Add(new GuildContext(this.AvailableSortButtonCallback));
                    break;
                case ListType.Ranking:
                    // The flag is evaluated before Add, against real guilds only. With a maximum
                    // of 20, a page of 20 guilds gives true and a page of 19 gives false. The next
                    // and previous actions change rankingPage and then request the ranking list
                    // again with the new page.
                    this.Guilds.Add(new GuildContext(this.Guilds.Count >= this.listMaxCount, this.rankingPage, () => 
                    { 
                        this.rankingPage++;
                        this.RankingSortButtonCallback();
                    },()=>
                    { 
                        this.rankingPage--; 
                        this.RankingSortButtonCallback(); 
                    }));
                    break;
                // Sign-up and search results get no trailing entry.
                case ListType.Joinin:
                    break;
                case ListType.Search:
                    break;
            }
        }

        public void SortButtonCallback()
        {
            this.IsOnSortGroup = !this.IsOnSortGroup;
        }

        public void AvailableSortButtonCallback()
        {
            this.IsOnSortGroup = false;
            this.currentType = ListType.Available;

            APIHelper.GetGuildList(this.currentType, (responsJson) => 
            { 
                this.RefreshList(responsJson); 
            });
        }

        public void RankingSortButtonCallback()
        {
            this.IsOnSortGroup = false;
            this.currentType = ListType.Ranking;

            APIHelper.GetGuildList(this.currentType, (responsJson) => 
            { 
                this.RefreshList(responsJson); 
            }, null, this.rankingPage);
        }

        public void SignUpSortButtonCallback()
        {
            this.IsOnSortGroup = false;
            this.currentType = ListType.Joinin;

            APIHelper.GetGuildList(this.currentType, (responsJson) => 
            { 
                this.RefreshList(responsJson); 
            });
        }

        public void SearchButtonCallback()
        {
            // The request uses a copy of the search text taken at the moment of the click.
            var name = string.Copy(this.SearchField);
            
            this.IsOnSortGroup = false;
            APIHelper.GetGuildListByName(name, (responseJson) => 
            { 
                this.RefreshList(responseJson); 
            });

            // currentType is assigned after the request is issued, and AddRefreshContext reads it
            // when the response is refreshed.
            this.currentType = ListType.Search;
        }

        public void CreateGuildButtonCallback()
        {
            var dialogData = new DialogDataGuildCreate(true);
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        public void CancelButtonCallback()
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildList);
        }
    }
}
