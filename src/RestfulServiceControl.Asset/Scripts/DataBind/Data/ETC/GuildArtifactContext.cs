/*
 * Binds one guild artifact card: name, icon, level, options, upgrade cost, description and the
 * flags that gate locking, upgrading and the detail dialog. Refresh rebuilds every value. It takes
 * one of two branches depending on whether the player owns the artifact, then narrows availability
 * to the guild master. Finally it derives the level, max-level and detail flags from the shared
 * level field. Upgrade sends the matching cost to GuildService and reruns Refresh on success, so
 * the card reflects the new level.
 */
using static CSVData;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

namespace Ignite.DataBind.Data
{
    public class GuildArtifactContext : Context
    {
        public GuildArtifactContext(int metaDataId)
        {
            MetaDataId = metaDataId;
            Refresh();
        }

        private readonly Property<string> nameProperty = new Property<string>();
        public string Name
        {
            get { return nameProperty.Value; }
            private set { nameProperty.Value = value; }
        }

        private readonly Property<string> nameWithLevelProperty = new Property<string>();
        public string NameWithLevel
        {
            get { return nameWithLevelProperty.Value; }
            private set { nameWithLevelProperty.Value = value; }
        }

        private readonly Property<Sprite> iconProperty = new Property<Sprite>();
        public Sprite Icon
        {
            get { return iconProperty.Value; }
            private set { iconProperty.Value = value; }
        }

        private readonly Property<string> levelProperty = new Property<string>();
        public string Level
        {
            get { return levelProperty.Value; }
            private set { levelProperty.Value = value; }
        }

        private readonly Property<string> maxLevelProperty = new Property<string>();
        public string MaxLevel
        {
            get { return maxLevelProperty.Value; }
            private set { maxLevelProperty.Value = value; }
        }

        private readonly Property<string> optionsProperty = new Property<string>();
        public string Options
        {
            get { return optionsProperty.Value; }
            private set { optionsProperty.Value = value; }
        }

        private readonly Property<string> costProperty = new Property<string>();
        public string Cost
        {
            get { return costProperty.Value; }
            private set { costProperty.Value = value; }
        }

        private readonly Property<string> descProperty = new Property<string>();
        public string Desc
        {
            get { return descProperty.Value; }
            private set { descProperty.Value = value; }
        }

        private readonly Property<bool> showLockProperty = new Property<bool>();
        public bool ShowLock
        {
            get { return showLockProperty.Value; }
            private set { showLockProperty.Value = value; }
        }

        private readonly Property<bool> availiableProperty = new Property<bool>();
        public bool Availiable
        {
            get { return availiableProperty.Value; }
            private set { availiableProperty.Value = value; }
        }

        private readonly Property<bool> canShowDetailProperty = new Property<bool>();
        public bool CanShowDetail
        {
            get { return canShowDetailProperty.Value; }
            private set { canShowDetailProperty.Value = value; }
        }

        private readonly Property<bool> isMaxLevelProperty = new Property<bool>();
        public bool IsMaxLevel
        {
            get { return isMaxLevelProperty.Value; }
            private set { isMaxLevelProperty.Value = value; }
        }

        public int MetaDataId { get; private set; }

        /// <summary>
        /// Stays -1 until Refresh runs. Each branch of Refresh overwrites it, with the owned level
        /// or 0, and Upgrade reads it to price the next level.
        /// </summary>
        private int level = -1;

        private void Refresh()
        {
            var metaData = Singleton.Normal<CSVData>.Instance.GetGuildArtifactMetaDataById(MetaDataId);

            Name = metaData.Name.ToLocalized();
            Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_guild/" + metaData.Icon);

            // Owned artifacts are priced and described from player data; unowned ones from the CSV
            // metadata and the guild's level.
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildArtifactDatas.ContainsKey(MetaDataId))
                RefreshByPlayerData();
            else
                RefreshByMetaData();

            var myInfo = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildData;
            // Must follow the branch above, which sets Availiable; this AND keeps it true only
            // when the player is also the guild master.
            Availiable &= myInfo.MasterId == (int)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID;

            Level = StringFormatter.FormatLevel(level);
            MaxLevel = metaData.MaxLevel.ToString();
            // For example, level 5 with MaxLevel 5 gives true; unowned artifacts use level 0.
            IsMaxLevel = level >= metaData.MaxLevel;

            // The detail dialog is offered only for unlocked cards that the master can currently
            // upgrade.
            CanShowDetail = !ShowLock && Availiable;

            NameWithLevel = string.Format("{0} {1}", Name, Level);
        }

        private void RefreshByPlayerData()
        {
            var data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGuildArtifactDataById(MetaDataId);

            // The cost shown is for the next level, data.Level + 1, matching what Upgrade sends.
            Cost = data.MetaData.GetCost(data.Level + 1).ToBigNum();
            level = data.Level;
            Desc = level >= data.MetaData.MaxLevel ? "MAX" : "artifact_levelup".ToLocalized();
            Options = StringFormatter.FormatGuildArtifactOption(data.Options);

            var cost = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildData.GuildPoint;
            // For example, level 2 of 5 with enough guild points is upgradable; at level 5 it is
            // not, regardless of points.
            Availiable = cost >= data.MetaData.GetCost(data.Level + 1) && level < data.MetaData.MaxLevel;

            ShowLock = false;
        }

        private void RefreshByMetaData()
        {
            var metaData = Singleton.Normal<CSVData>.Instance.GetGuildArtifactMetaDataById(MetaDataId);
            // A level-0 GuildArtifactData built here supplies only the option text for an unowned
            // artifact.
            var artifactData = new GuildArtifactData(MetaDataId, 0);

            Options = StringFormatter.FormatGuildArtifactOption(artifactData.Options);
            level = 0;
            // A negative OpenLevel marks an artifact not yet released. Otherwise it unlocks once
            // the guild level reaches OpenLevel; OpenLevel 5 with guild level 3 falls to the
            // locked branch, which shows 5. Locked branches leave Cost as it was.
            if (metaData.OpenLevel < 0)
            {
                Desc = string.Format("preparing_update".ToLocalized());
                ShowLock = true;
                Availiable = false;
            }
            else if (metaData.OpenLevel <= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildData.Level)
            {
                Cost = metaData.Cost.ToBigNum();
                Desc = "artifact_levelup".ToLocalized();
                ShowLock = false;
                Availiable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildData.GuildPoint >= metaData.Cost;
            }
            else
            {
                Desc = string.Format("guild_artifact_open_constraint".ToLocalized(), metaData.OpenLevel);
                ShowLock = true;
                Availiable = false;
            }
        }

        /// <summary>
        /// Parameterless entry for UI binding; runs Upgrade with no follow-up callback.
        /// </summary>
        public void UpgradeArtifact()
        {
            Upgrade();
        }

        public void Upgrade(System.Action callback = null)
        {
            // Uses the same pricing as the display: the next-level cost for owned artifacts, the
            // base Cost for unowned ones.
            double cost = 0;

            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildArtifactDatas.ContainsKey(MetaDataId))
                cost = Singleton.Normal<CSVData>.Instance.GetGuildArtifactMetaDataById(MetaDataId).GetCost(level + 1);
            else
                cost = Singleton.Normal<CSVData>.Instance.GetGuildArtifactMetaDataById(MetaDataId).Cost;

            // No failure callback is passed. On success, Refresh rereads player data before the
            // optional callback runs.
            GuildService.UpgradeGuildArtifact(MetaDataId, cost, () =>
            {
                Refresh();
                if (callback != null) callback();
            }, null);
        }

        /// <summary>
        /// Opens the artifact detail dialog with this context.
        /// </summary>
        public void ShowDetail()
        {
            var dialogData = new DialogDataGuildArtifactDetail(this);
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }
    }
}
