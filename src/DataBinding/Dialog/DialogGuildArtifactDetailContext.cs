/*
 * Shows a guild artifact's level, its upgrade progress and the options of its next level. After
 * each upgrade it re-reads the artifact from player data through the Refresh callback.
 */
namespace Ignite.DataBind.Dialog
{
    using Ignite.DataBind.Data;
    using Slash.Unity.DataBind.Core.Data;

    public class DialogGuildArtifactDetailContext : DialogContext<DialogDataGuildArtifactDetail>
    {
        private readonly Property<GuildArtifactContext> artifactProperty = new Property<GuildArtifactContext>();
        private readonly Property<float> upgradeSliderValueProperty = new Property<float>();
        private readonly Property<string> nextLevelOptionProperty = new Property<string>();
        private readonly Property<string> formatLevelProperty = new Property<string>();

        public GuildArtifactContext Artifact { get { return this.artifactProperty.Value; } private set { this.artifactProperty.Value = value; } }
        public float UpgradeSliderValue { get { return this.upgradeSliderValueProperty.Value; } private set { this.upgradeSliderValueProperty.Value = value; } }
        public string NextLevelOption { get { return this.nextLevelOptionProperty.Value; } private set { this.nextLevelOptionProperty.Value = value; } }
        public string FormatLevel { get { return this.formatLevelProperty.Value; } private set { this.formatLevelProperty.Value = value; } }

        public override void UpdateData(DialogDataGuildArtifactDetail data)
        {
            this.Artifact = data.Artifact;
            this.Refresh();
        }

        private void Refresh()
        {
            // Level data comes from player data by metadata ID, while the level label uses the
            // artifact context.
            GuildArtifactData artifact = MainGameManager.Instance.PlayerData.GetGuildArtifactDataById(this.Artifact.MetaDataId);
            // At maximum level NextLevelOption is not recomputed and keeps its earlier value.
            if (!this.Artifact.IsMaxLevel)
            {
                GuildArtifactData nextLevelArtifact = new GuildArtifactData(artifact.MetaDataId, artifact.Level + 1);
                this.NextLevelOption = StringFormatter.FormatGuildArtifactOption(nextLevelArtifact.Options);
            }
            this.FormatLevel = string.Format("Lv. {0} / {1}", this.Artifact.Level, this.Artifact.MaxLevel);
            // Multiplying by 1.0f forces float division: level 3 with a maximum of 10 gives 0.3
            // instead of 0.
            this.UpgradeSliderValue = artifact.Level / (artifact.MetaData.MaxLevel * 1.0f);
        }

        public void UpgradeCallback()
        {
            // Refresh is passed as the completion callback so the view updates once the upgrade
            // finishes.
            this.Artifact.Upgrade(this.Refresh);
        }

        public void CloseCallback()
        {
            DialogManager.Instance.PopTargetedDialog(DialogType.GuildArtifactDetail);
        }
    }
}
