/*
 * Fills the quest detail popup with a quest context, localized headings and four buff lines built
 * from the percentages carried in the dialog data. All text is produced in one pass in UpdateData.
 * Every bound property has a private setter, so the view only reads what the latest UpdateData
 * call wrote. The confirm button pops the popup.
 */
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Dialog
{
    public class DialogQuestDetailContext : DialogContext<DialogDataQuestDetailPopUp>
    {
        #region Properties

        /// <summary>
        /// The quest shown, replaced by a new context rather than modified each time UpdateData
        /// runs.
        /// </summary>
        private readonly Property<QuestContext> questProperty = new Property<QuestContext>();

        public QuestContext Quest
        {
            get { return this.questProperty.Value; }
            private set { this.questProperty.Value = value; }
        }

        /// <summary>
        /// Every heading from here on is localized once per UpdateData call and stays fixed until
        /// the next call.
        /// </summary>
        private readonly Property<string> informationTitleTextProperty = new Property<string>();

        public string InformationTitleText
        {
            get { return this.informationTitleTextProperty.Value; }
            private set { this.informationTitleTextProperty.Value = value; }
        }

        private readonly Property<string> earnGoldTitleTextProperty = new Property<string>();

        public string EarnGoldTitleText
        {
            get { return this.earnGoldTitleTextProperty.Value; }
            private set { this.earnGoldTitleTextProperty.Value = value; }
        }

        private readonly Property<string> productionTimeTitleTextProperty = new Property<string>();

        public string ProductionTimeTitleText
        {
            get { return this.productionTimeTitleTextProperty.Value; }
            private set { this.productionTimeTitleTextProperty.Value = value; }
        }

        private readonly Property<string> earnGoldBuffTitleTextProperty = new Property<string>();

        public string EarnGoldBuffTitleText
        {
            get { return this.earnGoldBuffTitleTextProperty.Value; }
            private set { this.earnGoldBuffTitleTextProperty.Value = value; }
        }

        private readonly Property<string> productionTimeBuffTitleTextProperty = new Property<string>();

        public string ProductionTimeBuffTitleText
        {
            get { return this.productionTimeBuffTitleTextProperty.Value; }
            private set { this.productionTimeBuffTitleTextProperty.Value = value; }
        }

        private readonly Property<string> openCostBuffTitleTextProperty = new Property<string>();

        public string OpenCostBuffTitleText
        {
            get { return this.openCostBuffTitleTextProperty.Value; }
            private set { this.openCostBuffTitleTextProperty.Value = value; }
        }

        private readonly Property<string> levelUpCostBuffTitleTextProperty = new Property<string>();

        public string LevelUpCostBuffTitleText
        {
            get { return this.levelUpCostBuffTitleTextProperty.Value; }
            private set { this.levelUpCostBuffTitleTextProperty.Value = value; }
        }

        /// <summary>
        /// Each buff line is the formatted percentage, then a space, then the localized word for
        /// increase or decrease. For example, if StringFormatter renders a percent as P, the earn
        /// gold line reads P, a space and the increase word.
        /// </summary>
        private readonly Property<string> earnGoldBuffTextProperty = new Property<string>();

        public string EarnGoldBuffText
        {
            get { return this.earnGoldBuffTextProperty.Value; }
            private set { this.earnGoldBuffTextProperty.Value = value; }
        }

        private readonly Property<string> productionTimeBuffTextProperty = new Property<string>();

        public string ProductionTimeBuffText
        {
            get { return this.productionTimeBuffTextProperty.Value; }
            private set { this.productionTimeBuffTextProperty.Value = value; }
        }

        private readonly Property<string> openCostBuffTextProperty = new Property<string>();

        public string OpenCostBuffText
        {
            get { return this.openCostBuffTextProperty.Value; }
            private set { this.openCostBuffTextProperty.Value = value; }
        }

        private readonly Property<string> levelUpCostBuffTextProperty = new Property<string>();

        public string LevelUpCostBuffText
        {
            get { return this.levelUpCostBuffTextProperty.Value; }
            private set { this.levelUpCostBuffTextProperty.Value = value; }
        }

        /// <summary>
        /// Label for the popup's only button, which ConfirmButtonCallback handles.
        /// </summary>
        private readonly Property<string> confirmTextProperty = new Property<string>();

        public string ConfirmText
        {
            get { return this.confirmTextProperty.Value; }
            private set { this.confirmTextProperty.Value = value; }
        }
        #endregion Properties
        
        public override void UpdateData(DialogDataQuestDetailPopUp data)
        {
            // The quest context is built from the id alone; the buff percentages arrive as
            // separate fields of the same data.
            Quest = new QuestContext(data.QuestId);

            // The leading space keeps the word apart from the percentage it is appended to below.
            var increaseText = " " + LanguageManager.Instance.ConvertStringInLanguage("increase", "증가");
            var decreaseText = " " + LanguageManager.Instance.ConvertStringInLanguage("decrease", "감소");
            
            // Each heading is looked up by a language key with a second argument passed alongside
            // it. Some of these arguments are literal strings and others are PlanningLocalizingKey
            // members.
            InformationTitleText = LanguageManager.Instance.ConvertStringInLanguage("show_detail_info_btn", PlanningLocalizingKey.DetailInfo_2G5_2X5);

            // The earn gold and production time headings use the same keys as their buff headings,
            // so each pair shows the same text.
            EarnGoldTitleText = LanguageManager.Instance.ConvertStringInLanguage("earn_gold", PlanningLocalizingKey.E_akGold_2H4_879);
            ProductionTimeTitleText = LanguageManager.Instance.ConvertStringInLanguage("production_time", PlanningLocalizingKey.ProductionTime_5W9_4S6);
            OpenCostBuffTitleText = EarnGoldBuffTitleText = LanguageManager.Instance.ConvertStringInLanguage("earn_gold", PlanningLocalizingKey.E_akGold_2H4_879);
            ProductionTimeBuffTitleText = LanguageManager.Instance.ConvertStringInLanguage("production_time", PlanningLocalizingKey.ProductionTime_5W9_4S6);
            OpenCostBuffTitleText = LanguageManager.Instance.ConvertStringInLanguage("open_cost", "오픈 비용");
            LevelUpCostBuffTitleText = LanguageManager.Instance.ConvertStringInLanguage("upgrade_cost", PlanningLocalizingKey.UpgradeCost_2U9_45Q);

            // Earn gold is the only line that gets the increase suffix. Production time, open cost
            // and upgrade cost all get the decrease suffix. The percentages are formatted as
            // given, with no sign change.
            EarnGoldBuffText = StringFormatter.FormatPercent(data.EarnGoldBuffPercent) + increaseText;
            ProductionTimeBuffText = StringFormatter.FormatPercent(data.ProductionTimeBuffPercent) + decreaseText;
            OpenCostBuffText = StringFormatter.FormatPercent(data.OpenCostBuffPercent) + decreaseText;
            LevelUpCostBuffText = StringFormatter.FormatPercent(data.LevelUpBuffPercent) + decreaseText;
            
            ConfirmText = LanguageManager.Instance.ConvertStringInLanguage("confirm", PlanningLocalizingKey.Ok_5LH_4L2);
        }

        private int GetArtifactBuffByType(eArtifactOptionType type)
        {
            return (int) ArtifactManager.Instance.GetArtifactBuffByType(type);
        }

        #region Events

        /// <summary>
        /// Closes by popping this dialog type only; unlike the other close handlers shown, it plays
        /// no button sound.
        /// </summary>
        public void ConfirmButtonCallback()
        {
            DialogManager.Instance.PopTargetedDialog(DialogType.QuestDetailPopUp);
        }
        
        #endregion
    }
}
