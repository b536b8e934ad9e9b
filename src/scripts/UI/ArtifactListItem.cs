/*
 * Shows one row of the artifact inventory. UpdateByData fills the name, level, options, icon and
 * upgrade cost from an owned artifact, and enables level-up only when it is affordable and below
 * max. A level-up sends an upgrade request; the success handler stores the new level and coin,
 * rebinds the row, reapplies artifact values and notifies heroes of the normal battle party.
 * _levelUpRequest blocks the detail popup while a request started from this row is pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class ArtifactListItem : MonoBehaviour
{
    public Image ArtifactIconImg;
	public Text LevelUpCost;
    public Image AncientCoinImage;
    public Text ArtifactNameText;
    public Text OptionText;
    public Text LevelUpText;
	public RectTransform TopMargin;
	public RectTransform BottomMargin;
	public Button LevelUpBtn;

	public int ID;

	private Action _detailPopupInitializer;


    /// <summary>
    /// True while player data still holds an artifact with this row's ID.
    /// </summary>
    public bool Have
    {
        get
        {
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetArtifact(ID) != null)
                return true;

            return false;
        }
    }

    /// <summary>
    /// False while a request started from this row's button is pending.
    /// </summary>
    private bool _levelUpRequest = true;

	public void Start()
	{
		// Prices use the number font and labels use the string font.
		LevelUpCost.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		ArtifactNameText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		OptionText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		LevelUpText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
	}

	public void Initialize(int index)
	{
	}

	public void UpdateByData(PlayerData.ArtifactData data)
	{
        ID = data.ArtifactId;
        CSVData.ArtifactData metaData = data.Metadata.Value;
        ArtifactNameText.text = string.Format("{0} Lv.{1}",Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(metaData.Name),data.CurrentLevel);
        // The upgrade cost grows geometrically: floor(Cost × rate^level), for example 100 × 1.5² =
        // 225.
        double cost = Math.Floor(metaData.Cost * Math.Pow(metaData.UpgradeCostIncreaseRate, data.CurrentLevel));
        LevelUpCost.text = StringUtil.BigNumberToString(cost);
        OptionText.text = string.Empty;
        foreach (CSVData.ArtifactOptionData option in data.Options)
        {
            OptionText.text += string.Format("{0} {1:0}% \n",Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(string.Format("artifact_{0}",option.Type)) ,option.GetOptionStringOfCurrentLevel(data.CurrentLevel));
        }
        ArtifactIconImg.sprite = Resources.Load<Sprite>(string.Format("artifact_icon/{0}", metaData.Icon));
        LevelUpText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("artifact_levelup");
        LevelUpBtn.interactable = true;
        // The button is disabled when ancient coin is short and again at or above max level. At
        // max level the cost and coin icon are hidden and the max-level label replaces the button
        // text.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin < cost)
        {
            LevelUpBtn.interactable = false;
        }
        AncientCoinImage.gameObject.SetActive(true);
        if (data.CurrentLevel >= metaData.MaxLevel)
        {
            LevelUpBtn.interactable = false;
            AncientCoinImage.gameObject.SetActive(false);
            LevelUpCost.text = string.Empty;
            LevelUpText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("artifact_level_up_max");
        }
        
	}

	public void OnClickLevelUpButtonByPopUp(Action callBack)
	{
		_detailPopupInitializer = callBack;
		OnClickLevelUpBtn(true);
	}

	public void OnClickLevelUpBtn(bool onCalledPopUp = false)
	{
        UISoundController.Play(UISoundType.Button);
		APIHelper.ArtifactUpgrade(ID, OnSuccessArtifactUpgrade, OnFailed);
		// Popup-initiated requests return here, leaving _levelUpRequest and the button as they
		// were.
		if (onCalledPopUp)
		{
			return;
		}
		_levelUpRequest = false;
        LevelUpBtn.interactable = false;

	}

	public void OnSuccessArtifactUpgrade(JSONObject json)
	{
		_levelUpRequest = true;
        LevelUpBtn.interactable = true;

		PlayerData.ArtifactData data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetArtifact(ID);
		data.LevelDataUpdate((int)json.GetNumber("level"));
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetAncientCoin(json.GetNumber("ancient_coin"));
        UpdateByData(data);
        // These are recomputed after the new level and coin are stored and before party heroes are
        // told their abilities changed. Heroes not found in battle are skipped.
        Singleton.Normal<ArtifactManager>.Instance.SetPosseseionsOfArtifacts();
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ApplyingArtifactValues();
		int[] np = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList;
		foreach (int memberId in np)
		{
			CharacterBase hero = Singleton.MonoBehaviour<BattleManager>.Instance.FindHeroInstanceByServerId(memberId);
			if (hero != null)
			{
				hero.AbilityChanged();
			}
		}
		// The popup callback runs once, then is cleared so a later upgrade from the row does not
		// invoke it.
		if (_detailPopupInitializer != null)
		{
			_detailPopupInitializer();
			_detailPopupInitializer = null;
		}

	}

	public void OnFailed(JSONObject json)
	{
		// Clearing the flag lets ArtifactItemCallback open the detail popup again.
		_levelUpRequest = true;
	}

	public void ArtifactItemCallback()
	{
        if (!_levelUpRequest)
            return;

        DialogDataArtifactDetailPopUp data = new DialogDataArtifactDetailPopUp(ID, this);
        Singleton.Normal<DialogManager>.Instance.PushFirst(data);
	}

    /// <summary>
    /// The list's outer edge gets a margin of 6 and inner edges get −40. Any other value leaves
    /// both unchanged.
    /// </summary>
    public void SetMargin(LIST_ITEM_POSITION position)
    {
        switch (position)
        {
            case LIST_ITEM_POSITION.TOP:
                TopMargin.sizeDelta = new Vector2(6,2);
                BottomMargin.sizeDelta = new Vector2(-40,2);
                break;
            case LIST_ITEM_POSITION.MIDDLE:
                TopMargin.sizeDelta = new Vector2(-40,2);
                BottomMargin.sizeDelta = new Vector2(-40, 2);
                break;
            case LIST_ITEM_POSITION.BOTTOM:
                TopMargin.sizeDelta = new Vector2(-40, 2);
                BottomMargin.sizeDelta = new Vector2(6, 2);
                break;
        }
    }
}
