/*
 * Builds and maintains the artifact inventory list, keeping one ArtifactListItem row per owned
 * artifact, and drives the purchase of extra artifact slots. Initialize must run first: it creates
 * the row list, localizes labels, caches the managers that RefreshArtifactList reads, and
 * subscribes to the ArtifactAdd, PlayerProperty and ArtifactRemove notifications.
 * RefreshArtifactList reorders the owned artifacts with SortingArtifactList, rebinds existing rows
 * by index and instantiates rows only for new indices. Buying a slot goes from a confirm dialog to
 * an API request to OnSuccessArtifactSlotIncrease.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class UIComponentArtifactTab : UIComponent
{
	public GameObject PrefabArtifactListItem;
	public List<ArtifactListItem> ArtifactList;

	public RectTransform ArtifactScroll;
	public Text ArtifactMakeHeadText;
	public Text ArtifactMakeHeadInfoText;
	public Text ArtifactMakeText;

	public Text ArtifactMaxSlotIncreaseButtonText;
	public Text ArtifactMaxSlotIncreaseCostText;
	public Text ArtifactSlotStateText;

	public Text EmptyText;

	public EventTagController SlotIncreaseEventTag;

    public Image ArtifactSlotIncreaseCostImage;
	public Button ArtifacBuyButton;
	public Button ArtifactSlotIncreaseButton;


	GameDataManager _gameDataManager;
	EventManager _eventManager;

	public override void Initialize()
	{
		base.Initialize();

		ArtifactList = new List<ArtifactListItem>();
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ArtifactAdd, RefreshArtifactList);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, ChangePlayerProperty);

		ArtifactMakeHeadText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.ArtifactMakeHead);
		ArtifactMakeHeadText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		ArtifactMakeHeadInfoText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.ArtifactMakeHeadInfo);
		ArtifactMakeHeadInfoText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		ArtifactMakeText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.ArtifactMake);
		ArtifactMakeText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();

		ArtifactMaxSlotIncreaseButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("artifact_slot_increase");
		ArtifactMaxSlotIncreaseButtonText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		ArtifactMaxSlotIncreaseCostText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		ArtifactSlotStateText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();

		EmptyText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		EmptyText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_artifact_empty");


		ArtifactSlotIncreaseCostImage.gameObject.SetActive(true);

		_gameDataManager = Singleton.Normal<GameDataManager>.Instance;
		_eventManager = Singleton.Normal<EventManager>.Instance;
		
		
		// Removal goes through ForceRefreshArtifactList because RefreshArtifactList only rebinds
		// or adds rows and never destroys one.
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ArtifactRemove, ForceRefreshArtifactList);
	}

	public override void OnEnter()
	{
		base.OnEnter();
		RefreshArtifactList();
		ResetListPosition();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	/// <summary>
	/// Destroys the first row whose artifact the player no longer owns, then rebinds the rest. At
	/// most one row is removed per call, and the break right after Remove stops the loop before it
	/// indexes the shifted list.
	/// </summary>
	void ForceRefreshArtifactList()
	{
		for (int i = 0; i < ArtifactList.Count; ++i )
		{
			if (!ArtifactList[i].Have)
			{
				Destroy(ArtifactList[i].gameObject);
				ArtifactList.Remove(ArtifactList[i]);
				break;
			}
		}
		RefreshArtifactList();
	}

	public void RefreshArtifactList()
	{
		int ArtifactCount = ArtifactList.Count;
		PlayerData.ArtifactData[] ArtifactIdList = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetAllArtifacts();
        SortingArtifactList(ref ArtifactIdList);
		EmptyText.gameObject.SetActive(false);
		SlotIncreaseEventTag.SetEventTag("artifact_max_slot_increase_base_cost");
        // With no artifacts the empty label shows, the loop below does nothing and the scroll
        // height becomes 136 × 0 − 4 = −4.
        if (ArtifactIdList.Length <= 0)
        {
            EmptyText.gameObject.SetActive(true);
        }

		

        
		for (int i = 0; i < ArtifactIdList.Length; ++i)
		{
			PlayerData.ArtifactData data = ArtifactIdList[i];
			if (i >= ArtifactCount)
			{
                GameObject go = (GameObject)Instantiate(PrefabArtifactListItem, Vector3.zero, Quaternion.identity);
                go.transform.SetParent(ArtifactScroll.transform);
                // Row i is placed at y = −2 + 132·i, so row 2 sits at 262.
                go.transform.localPosition = new Vector3(0f,-2f+i * 132,0f);
                go.transform.localScale = new Vector3(1f, 1f, 1f);
                ArtifactListItem item = go.GetComponent<ArtifactListItem>();
                item.UpdateByData(data);
                ArtifactList.Add(item);
                // A margin is chosen only when a row is created: the first row gets TOP, later
                // ones MIDDLE and the last created one BOTTOM. A single artifact counts as TOP,
                // and reused rows keep the margin they were built with.
                if (i == 0)
                {
                    item.SetMargin(LIST_ITEM_POSITION.TOP);
                }
                else if (i < ArtifactIdList.Length - 1)
                {
                    item.SetMargin(LIST_ITEM_POSITION.MIDDLE);
                }
                else
                {
                    item.SetMargin(LIST_ITEM_POSITION.BOTTOM);
                }
			}
            else
            {
                ArtifactList[i].UpdateByData(data);
            }
		}
		ArtifactSlotStateText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("artifact_slot_state"), ArtifactIdList.Length, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ArtifactMaxSlotCount);

		// The button switches to its MAX state only when capacity equals the limit exactly.
		if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ArtifactMaxSlotCount == ConstantValue.ArtifactSlotMaxLimit)
		{
			ArtifactSlotIncreaseButton.interactable = false;
            ArtifactSlotIncreaseCostImage.gameObject.SetActive(false);
			ArtifactMaxSlotIncreaseCostText.text = string.Empty;
			ArtifactMaxSlotIncreaseButtonText.text = "MAX";
		}
		else
        {
            ArtifactSlotIncreaseButton.interactable = true;
			// The next slot's gem cost grows linearly: base + (current slots − starting slots) ×
			// step. For example, base 100 and step 50 with 7 slots from a start of 5 gives 200.
			// OnClickArtifactSlotIncrease uses the same formula, so the label matches the charged
			// amount.
			ArtifactMaxSlotIncreaseCostText.text = (_eventManager.GetConstantValue("artifact_max_slot_increase_base_cost") + (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ArtifactMaxSlotCount - Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("artifact_start_slot")) * _eventManager.GetConstantValue("artifact_slot_increase_cost_increase_value")).ToString();
		}
        // The content height is 136 per row minus 4, so 3 rows give 404. The width stays fixed at
        // 750.
        ArtifactScroll.sizeDelta = new Vector2(750f, 136 * ArtifactIdList.Length-4);
	}

	void ResetListPosition()
	{
		// Scroll Area resets loaction
		ArtifactScroll.anchoredPosition = Vector2.zero;
		// Scroll Area resets velocity
		ArtifactScroll.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
	}

	/// <summary>
	/// Reorders the array in place. Artifacts below their max level come first in descending
	/// CurrentLevel, and max-level ones are swapped to the tail, where they are not ordered. Each
	/// entry's Metadata must have a value. An empty array exits at once because the tail index
	/// starts at −1.
	/// </summary>
	public void SortingArtifactList(ref PlayerData.ArtifactData[] sortedlist)
	{
        int riLastMaxIdx = sortedlist.Length - 1;
		int Idx = 0;
		while(true)
		{
			if(Idx > riLastMaxIdx)
				break;

			// A max-level entry is swapped with the last unsettled slot and the tail shrinks. Idx
			// is decremented so the increment below re-examines the element that was swapped in.
			if(sortedlist[Idx].CurrentLevel == sortedlist[Idx].Metadata.Value.MaxLevel)
			{
				PlayerData.ArtifactData tempData = sortedlist[Idx];
				sortedlist[Idx] = sortedlist[riLastMaxIdx];
				sortedlist[riLastMaxIdx] = tempData;

				// Next Loop
				riLastMaxIdx--;
				Idx--;
			}
			else
			{
				int maxLevel = sortedlist[Idx].CurrentLevel;
				int maxIndex = Idx;

				// Selection step: finds the highest level after Idx among entries not at max, and
				// the strict comparison keeps the earlier entry on ties. For example, levels
				// 3(max), 1, 5 end as 5, 1, 3(max).
				for(int i=Idx+1; i<=riLastMaxIdx; ++i)
				{
					if(maxLevel < sortedlist[i].CurrentLevel)
					{
						if(sortedlist[i].CurrentLevel != sortedlist[i].Metadata.Value.MaxLevel)
						{
							maxIndex = i;
							maxLevel = sortedlist[i].CurrentLevel;
						}
					}
				}

				if(maxIndex != Idx)
				{
					PlayerData.ArtifactData tempData = sortedlist[Idx];
					sortedlist[Idx] = sortedlist[maxIndex];
					sortedlist[maxIndex] = tempData;	
				}
			}

			Idx++;
		}
	}

	public void OnClickArtifactMakeBtn()
	{
		DialogDataArtifactBuy data = new DialogDataArtifactBuy(null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(data);
	}

	public void OnFailed(JSONObject json)
	{
		Debug.LogError("Error");
	}

	public void ChangePlayerProperty()
	{
		// Rebinds only owned rows from fresh player data, since GetArtifact returns null for the
		// others per the Have check.
		for (int i = 0; i < ArtifactList.Count; ++i)
		{
			if (ArtifactList[i].Have)
			ArtifactList[i].UpdateByData(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetArtifact(ArtifactList[i].ID));
		}
	}


	public void OnClickArtifactSlotIncrease()
	{
		// The confirm lambda captures cost as a local int, so the request sends the amount shown
		// in the dialog.
		int cost = _eventManager.GetConstantValue("artifact_max_slot_increase_base_cost") + (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ArtifactMaxSlotCount - Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("artifact_start_slot")) * _eventManager.GetConstantValue("artifact_slot_increase_cost_increase_value");
		DialogDataConfirmCost data = new DialogDataConfirmCost(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("aritfact_slot_increase_title"), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("artifact_slot_increase_desc"), COST_TYPE.GEM, cost,
					() =>
					{
						APIHelper.ArtifactMaxSlotIncrease(cost, OnSuccessArtifactSlotIncrease, OnFailed);
					},
					() =>
					{
						ArtifactSlotIncreaseButton.interactable = true;
					});
		Singleton.Normal<DialogManager>.Instance.PushFirst(data);

		// Disabled right after the dialog is pushed to block a second request. The cancel callback
		// or a successful response turns it back on.
		ArtifactSlotIncreaseButton.interactable = false;
	}

	public void OnSuccessArtifactSlotIncrease(JSONObject json)
	{
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem((int)json["gem"].Number);
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetArtifactMaxSlotCount((int)json["artifact_slot"].Number);
		
		ArtifactSlotIncreaseButton.interactable = true;
		RefreshArtifactList();
	}
}
