/*
 * Carries the artifact context for the guild artifact detail dialog, set only in the constructor.
 */
using Ignite.DataBind.Data;

public class DialogDataGuildArtifactDetail : DialogData
{
    public GuildArtifactContext Artifact { get; private set; }

    public DialogDataGuildArtifactDetail(GuildArtifactContext artifact)
        : base(DialogType.GuildArtifactDetail)
    {
        Artifact = artifact;
    }
}
