// The details of an owned artifact, opened from its row in the artifact tab; the row does the level-up requests.
public class DialogDataArtifactDetailPopUp : DialogData
{
	public int ArtifactId { get; private set; }
	/// <summary>
	/// When this is null, the popup's level-up button stays disabled.
	/// </summary>
	public ArtifactListItem ListItem { get; private set; }

	public DialogDataArtifactDetailPopUp(int artifactId, ArtifactListItem listItem) : base(DialogType.ArtifactDetailPopUp)
	{
		ArtifactId = artifactId;
		ListItem = listItem;
	}
}
