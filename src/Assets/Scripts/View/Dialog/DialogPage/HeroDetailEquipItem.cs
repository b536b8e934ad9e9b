/*
 * Card for one equipment piece showing its category, name, icon, grade, enchant level and stats,
 * with a collapsible section for additional options. UpdateData fills the card and remembers the
 * item id, so tapping the item opens its info dialog. The change button's action is supplied from
 * outside through ConnectClickEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HeroDetailEquipItem : MonoBehaviour
{
	[SerializeField]
	Text categoryText;
	[SerializeField]
	Text nameText;
	[SerializeField]
	Image icon;
	[SerializeField]
	Text gradeText;
	[SerializeField]
	Image gradeImg;
	[SerializeField]
	Text enchantLevelText;
	[SerializeField]
	Text statText;

	[SerializeField]
	Text additionalStatText;
	[SerializeField]
	Text additionalTitleText;
	[SerializeField]
	Text changeButtonText;
	[SerializeField]
	Button changeButton;

	[SerializeField]
	Text additionalStatsText;
	[SerializeField]
	Button additionalStatsButton;

	[SerializeField]
	GameObject addtionalStatsNode;

	[SerializeField]
	Button equipmentButton;

	int id;

	/// <summary>
	/// These listeners are added once; changeButton is rewired separately each time
	/// ConnectClickEvent is called.
	/// </summary>
	private void Start()
	{
		additionalStatsButton.onClick.AddListener(() => SetAddtionalNodeActive(!addtionalStatsNode.activeSelf));
		equipmentButton.onClick.AddListener(OnEquipmentClicked);
	}

	/// <summary>
	/// Clears existing listeners first so only the latest action runs on click.
	/// </summary>
	public void ConnectClickEvent(UnityAction onClicked)
	{
		changeButton.onClick.RemoveAllListeners();
		changeButton.onClick.AddListener(onClicked);
	}

    public void UpdateData(EquipmentData data)
    {
		// The id is kept for OnEquipmentClicked, which opens the info dialog for this item.
		id = data.ID;
		categoryText.text = GetCategoryString(data.tableData.Type);
		nameText.text = data.tableData.Name.ToLocalized();
		icon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.tableData.IconResource);
		icon.SetNativeSize();
		gradeText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		gradeText.text = data.tableData.Grade.ToString();
		// The grade badge sprite path is built from the grade number.
		gradeImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"item_rank/item_rank{data.tableData.Grade}");
		enchantLevelText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		enchantLevelText.text = data.EnchantLevel > 0 ? $"+{data.EnchantLevel.ToString()}" : string.Empty;
		statText.text = StringFormatter.GetEquipmentBasicStats(data, "\n");
		// The expand button appears only when the item has additional options; otherwise the
		// options text is left as it was.
		if(data.AdditionalOptions.Length > 0)
		{
			additionalTitleText.text = "additional_option_title".ToLocalized();
			additionalStatText.text = StringFormatter.GetEquipmentAdditionalStats(data, "\n");
			additionalStatsButton.gameObject.SetActive(true);
		}
		else
		{
			additionalStatsButton.gameObject.SetActive(false);
		}
		// Each update collapses the options section regardless of its earlier state.
		SetAddtionalNodeActive(false);
		changeButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("change_equipment");
    }

	/// <summary>
	/// The arrow shows "▲" when expanded and "▼" when collapsed. The layout is rebuilt because the
	/// card's height changes.
	/// </summary>
	public void SetAddtionalNodeActive(bool value)
	{
		addtionalStatsNode.SetActive(value);
		additionalStatsText.text = value ? "▲" : "▼";
		Singleton.Normal<DialogManager>.Instance.RebuildAllLayout();
	}

	string GetCategoryString(CSVData.EquipmentData.EquipmentType type)
    {
		switch(type)
        {
			case CSVData.EquipmentData.EquipmentType.WEAPON:
				return Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_weapon");
			case CSVData.EquipmentData.EquipmentType.ACCESSORY:
				return Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_accessory");
			// Types without a localized label fall back to the enum name.
			default:
				return type.ToString();
        }
    }

	void OnEquipmentClicked()
    {
		var dialogData = new DialogDataEquipmentInfo(id);
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
	}
}
