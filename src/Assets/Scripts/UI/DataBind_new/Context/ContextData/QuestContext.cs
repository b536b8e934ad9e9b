/*
 * Builds a bindable quest row for one quest id. It joins the player's quest entry with the CSV
 * quest metadata stored under the same key. UpdateCommonData fills the icon, name, gold output and
 * production time from both sources. The level text is then chosen by quest state: closed quests
 * show level 0, while opened and auto quests show the Level of their subclass.
 */
namespace Ignite.DataBind.Data
{
    using System;
    using System.Linq;
    using Slash.Unity.DataBind.Core.Data;
    using UnityEngine;

    public class QuestContext : Context
    {
        #region Value Fields
        private readonly Property<Sprite> iconProperty = new Property<Sprite>();
        private readonly Property<string> nameProperty = new Property<string>();
        private readonly Property<string> levelTextProperty = new Property<string>();
        private readonly Property<string> earnGoldTextProperty = new Property<string>();
        private readonly Property<string> productionTimeTextProperty = new Property<string>();
        #endregion

        #region Constructors
        public QuestContext(int id) : base()
        {
            UpdateData(id);
        }
        #endregion

        #region Properties
        public Sprite Icon
        {
            get { return iconProperty.Value; }
            private set { iconProperty.Value = value; }
        }

        public string Name
        {
            get { return nameProperty.Value; }
            private set { nameProperty.Value = value; }
        }

        public string LevelText
        {
            get { return levelTextProperty.Value; }
            private set { levelTextProperty.Value = value; }
        }

        public string EarnGoldText
        {
            get { return earnGoldTextProperty.Value; }
            private set { earnGoldTextProperty.Value = value; }
        }

        public string ProductionTimeText
        {
            get { return productionTimeTextProperty.Value; }
            private set { productionTimeTextProperty.Value = value; }
        }
        #endregion

        #region Update Methods
        private void UpdateData(int id)
        {
            // Takes the first player quest whose ID matches. The metadata is the Value of the
            // first QuestDatas pair whose Key equals the id.
            var data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests
                .FirstOrDefault(quest => quest.ID == id);
            var metaData = Singleton.Normal<CSVData>.Instance.QuestDatas
                .FirstOrDefault(quest => quest.Key == id).Value;
            UpdateCommonData(data, metaData);

            // A state other than these three leaves LevelText at its default.
            switch (data.State)
            {
                case PlayerData.Quest.STATE.CLOSED:
                    UpdateClosedData(data);
                    break;
                case PlayerData.Quest.STATE.OPENED:
                    // The state value decides which subclass the as-cast expects the entry to be.
                    UpdateOpenedData(data as PlayerData.OpenedQuest);
                    break;
                case PlayerData.Quest.STATE.AUTO:
                    UpdateAutoData(data as PlayerData.AutoQuest);
                    break;
            }
        }

        private void UpdateCommonData(PlayerData.Quest data, CSVData.QuestData metaData)
        {
            // Quest icons are loaded from the "quest/" resource folder. The name is localized with
            // an empty fallback.
            Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite("quest/" + metaData.IconResource);
            Name = metaData.Name.ToLocalized(string.Empty);
            EarnGoldText = StringUtil.BigNumberToString(data.Output);
            // ProductionTime is treated as a number of seconds before it is formatted.
            ProductionTimeText = TimeUtillity.TimeExtension.ToTimeString(TimeSpan.FromSeconds(data.ProductionTime));
        }

        private void UpdateClosedData(PlayerData.Quest data)
        {
            // Closed quests show level 0 whatever the data holds, which is why the data parameter
            // goes unused here.
            LevelText = StringFormatter.FormatLevel(0);
        }

        private void UpdateOpenedData(PlayerData.OpenedQuest data)
        {
            LevelText = StringFormatter.FormatLevel(data.Level);
        }

        private void UpdateAutoData(PlayerData.AutoQuest data)
        {
            LevelText = StringFormatter.FormatLevel(data.Level);
        }
        #endregion
    }
}
