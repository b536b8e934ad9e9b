using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The destroy dialog's information: the artifact, the ancient coins it pays back and the gems destroying it costs.
/// </summary>
public class ArtifactDestroyInformationPanel : ArtifactDialogPanelBase<DialogDataArtifactDestroyPopUp>
{
	public Text NameText;
	public Text RewardText;
	public Text CostText;

	public override void Initialize(DialogDataArtifactDestroyPopUp data, int id)
	{
		// Call the base first so _originData holds this dialog's data before the texts are filled.
		base.Initialize(data, id);
		var artifact = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetArtifact(id);
		NameText.text = LanguageManagerExtension.ToLocalized(artifact.Metadata.Value.Name, string.Empty);
		// Reward goes through BigNumberToString, while Cost is printed as it is.
		RewardText.text = StringUtil.BigNumberToString(data.Reward);
		CostText.text = data.Cost.ToString();
	}
}
