/*
 * Shows one row of the artifact purchase dialog, bound to a metadata ID rather than an owned
 * artifact. UpdateByData shows the name, level-1 option values, icon and the cost EventManager
 * returns, and enables buying only when ancient coin covers that cost. A purchase is refused
 * locally when owned artifacts fill the slot capacity. Otherwise the success handler records the
 * new artifact and coin, reapplies artifact values and posts ArtifactAdd, which the artifact tab
 * observes to refresh its list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class DialogArtifactListItem : MonoBehaviour
{
	[SerializeField]
	private Image ArtifactIconImg;
	[SerializeField]
	private Text ArtifactNameText;
	[SerializeField]
	private Text OptionText;
	[SerializeField]
	private Text Cost;

	[SerializeField]
	private Text ArtifactBuyText;
	[SerializeField]
	private Button ArtifactBuyButton;

    public EventTagController EventTag;
  
	/// <summary>
	/// Set by UpdateByData and sent as the artifact type of the buy request.
	/// </summary>
	int MetaDataId;

	public void Start()
	{
		ArtifactBuyText.font = ArtifactNameText.font = Cost.font = OptionText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		ArtifactBuyText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_artifact_buy");
	}

	public void Initialize(int index)
	{
	}

	public void UpdateByData(int metaDataId)
	{
		MetaDataId = metaDataId;
		// GetArtifactData must return a value for this ID, or .Value throws.
		CSVData.ArtifactData metaData = Singleton.Normal<CSVData>.Instance.GetArtifactData(metaDataId).Value;

        EventTag.SetEventTag(EventManager.KIND_OF_EVENT.ARTIFACT, MetaDataId);

		ArtifactNameText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(metaData.Name);
		OptionText.text = string.Empty;
		Cost.text = Singleton.Normal<EventManager>.Instance.GetCost(EventManager.KIND_OF_EVENT.ARTIFACT, MetaDataId, metaData.Cost).ToString();

		CSVData.ArtifactOptionData[] options = Singleton.Normal<CSVData>.Instance.GetArtifactOptionDatas(metaDataId);
		for (int i = 0; i < options.Length; ++i)
		{
			CSVData.ArtifactOptionData optionData = options[i];
			OptionText.text += string.Format("{0} {1:0}% \n", Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(string.Format("artifact_{0}",optionData.Type)), optionData.GetOptionStringOfCurrentLevel(1));
		}
		ArtifactIconImg.sprite = Resources.Load<Sprite>(string.Format("artifact_icon/{0}", metaData.Icon));
		// A cost equal to the coin balance still allows buying.
		ArtifactBuyButton.interactable = (Singleton.Normal<EventManager>.Instance.GetCost(EventManager.KIND_OF_EVENT.ARTIFACT, MetaDataId, metaData.Cost) <= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin)?true:false;
    }

	public void OnClickArtifactBuy()
	{
        UISoundController.Play(UISoundType.Button);

		// Slots count as full when the owned count is at or above capacity. The alert replaces the
		// request, so nothing is sent.
		if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ArtifactMaxSlotCount <= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OwnedArtifacts.Count)
		{
			DialogDataFadeAlert data = new DialogDataFadeAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("artifact_slot_full"), null);
			Singleton.Normal<DialogManager>.Instance.PushFirst(data);
		}
		else
		{
			APIHelper.ArtifactBuy(MetaDataId, OnSuccessArtifactBuy, OnFailedArtifactBuy);
		}
	}

	public void OnSuccessArtifactBuy(JSONObject json)
	{
        // Stores the server-assigned artifact ID together with the metadata ID.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AddOwnedArtifactbyIDs((int)json["artifact_id"].Number, MetaDataId);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetAncientCoin(json.GetNumber("ancient_coin"));
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ApplyingArtifactValues();
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CheckPossessArtifcatCount();
		Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.ArtifactAdd);
	}

	/// <summary>
	/// The failure handlers do nothing and leave the row as it was.
	/// </summary>
	public void OnFailedArtifactBuy(JSONObject json)
	{
	}

	public void OnFailed(JSONObject json)
	{
	}
}
