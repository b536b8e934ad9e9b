/*
 * Shows one hero's portrait, stats, soul-stone progress and promote button, and sends promotion
 * requests. Init binds a HirableHeroData and subscribes DrawHeorDetail to its NotifyDataChanged,
 * so every data change redraws the panel. DrawHeorDetail fills the texts and progress bars and
 * ends in SetButton, which decides how the promote button reacts. Clicks go to PromoteHeroClicked,
 * which either calls HeroPromote straight away or first asks for confirmation to spend group
 * stones. OnSucessPromote applies the server result to the player's hero data.
 */
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using System;
using UnityEngine.EventSystems;
public class HeroDetailChild : MonoBehaviour
{
	public Slider _soulStoneSlider;
	public Text _soulStoneCountText;
	public Text GradeText;
	public Text _enchantText;
	public Text _nameText;
	public Text HpText;
	public Text AtkText;
	public Text _pdefText;
	public Text _mdefText;
	public Text PromoteButtonText;
	public Button _promoteBtn;
	public Image _heroImg;
	public Image RaceSoulStoneImg;
	public Text RaceSoulStoneText;
	public Text EvolveCostText;
	public Image AttackTypeImage;
	public Image TotalSoulStoneProgress;
	public GameObject PromoteButtonEnableEffect;
	/// <summary>
	/// One entry object is reused across redraws, so SetButton can remove it from the button's
	/// EventTrigger list by reference before it may add it again.
	/// </summary>
	EventTrigger.Entry promoteButtonTrigger = new EventTrigger.Entry();
	HirableHeroData _hirableData;
	/// <summary>
	/// Selects which ability style a hired hero shows, hero tab or party tab; any other value stops
	/// drawing after the name and grade.
	/// </summary>
	DialogDataHeroDetail.DISPLAY_FROM displayCalledSource;
	void Start()
	{
		EvolveCostText.font = PromoteButtonText.font = _enchantText.font = GradeText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
	}
	public void Init(HirableHeroData data, DialogDataHeroDetail.DISPLAY_FROM displayCalledSource)
	{
		// Unhooks the previously bound hero so a panel reused for another hero stops redrawing for
		// the old one.
		if (_hirableData != null)
			_hirableData.NotifyDataChanged -= DrawHeorDetail;
		_hirableData = data;
		// Removing before adding keeps a single subscription when Init is called again with the
		// same data object.
		_hirableData.NotifyDataChanged -= DrawHeorDetail;
		_hirableData.NotifyDataChanged += DrawHeorDetail;
		this.displayCalledSource = displayCalledSource;
		DrawHeorDetail(_hirableData);
	}
	void OnDisable()
	{
		_hirableData.NotifyDataChanged -= DrawHeorDetail;
	}
	private void DrawHeorDetail(HirableHeroData hirableData)
	{
		if (hirableData == null)
		{
			return;
		}
		CharacterTableData tableData = hirableData.TableData;
		_heroImg.sprite = tableData.GetCharacterSlotIcon();
		// The icon is sized to three times the sprite's own rect, e.g. a 64x64 sprite becomes
		// 192x192.
		_heroImg.rectTransform.sizeDelta = tableData.GetCharacterSlotIcon().rect.size * 3f;
		_nameText.text = tableData.Description.CharacterNameKey.ToLocalized();
		GradeText.text = tableData.Grade.ToString();
		AbilityStyleBase modifiedAbility = null;
		// Unhired heroes show the raw table values; hired heroes show the computed style for the
		// tab that opened the dialog.
		if (hirableData == null || !hirableData.IsHired)
		{
			modifiedAbility = tableData.TableAbilityValue;
		}
		else if (displayCalledSource == DialogDataHeroDetail.DISPLAY_FROM.HEROTAB)
		{
			modifiedAbility = hirableData.GetAbilityHeroTabStyle();
		}
		else if (displayCalledSource == DialogDataHeroDetail.DISPLAY_FROM.PARTYTAB)
		{
			modifiedAbility = hirableData.GetAbilityPartyTabStyle();
		}
		else
		{
			Debug.LogError("영웅 상세 정보를 표시할 수 없습니다.");
			// Returning here leaves the stat texts, soul-stone bars and button as they were from
			// the last draw.
			return;
		}
		HpText.text = modifiedAbility[AbilityEnums.ABILITY.HP].ToBigNum();
		AtkText.text = modifiedAbility[AbilityEnums.ABILITY.ATK].ToBigNum();
		_pdefText.text = modifiedAbility.ToDefencePct(AbilityEnums.ABILITY.P_DEF);
		_mdefText.text = modifiedAbility.ToDefencePct(AbilityEnums.ABILITY.M_DEF);
		EvolveCostText.text = Singleton.Normal<EventManager>.Instance.GetConstantValue("evolve_gem_price").ToString();
		if (tableData.AttackType == CharacterTableData.ATTACK_TYPE.MAGICAL)
		{
			AttackTypeImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("ui/icon_status_attack_magical");
		}
		else
		{
			AttackTypeImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("ui/icon_status_attack_physical");
		}
		if (hirableData != null && hirableData.EnchantLevel > 0)
		{
			_enchantText.text = $"+{hirableData.EnchantLevel}";
		}
		else
		{
			_enchantText.text = string.Empty;
		}
		RaceSoulStoneImg.sprite = hirableData.GroupStone.GetCurrencyIcon();
		TotalSoulStoneProgress.color = hirableData.GroupStone.GetStoneColor();
		double heroStone = hirableData == null ? 0 : hirableData.HeroStone.value;
		double groupStone = hirableData == null ? 0 : hirableData.GroupStone.value;
		RaceSoulStoneText.text = hirableData.GroupStone.value.ToBigNum();
		// The promotion requirement table is indexed by grade minus one, so grade 1 reads entry 0
		// and the grade must be at least 1.
		_soulStoneSlider.maxValue = ConstantValue.requiredSoulstoneForHeroPromotion[tableData.Grade - 1];
		// At max grade the slider is shown full with "MAX" instead of a hero-stone count.
		if (tableData.Grade == Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("hero_max_grade"))
		{
			_soulStoneSlider.value = _soulStoneSlider.maxValue;
			_soulStoneCountText.text = "MAX";
		}
		else
		{
			_soulStoneSlider.value = (float)heroStone;
			_soulStoneCountText.text = $"{heroStone}/{ConstantValue.requiredSoulstoneForHeroPromotion[tableData.Grade - 1]}";
		}

		if (hirableData != null && hirableData.IsHired)
		{
			// Hero and group stones are summed against the slider maximum, e.g. 30 + 20 against
			// 100 gives 0.5; anything of 1 or more is capped at 1, so the bar never overflows its
			// parent.
			var totalStonePercent = (float)(heroStone + groupStone) / _soulStoneSlider.maxValue;
			TotalSoulStoneProgress.rectTransform.anchorMax = new Vector2(totalStonePercent >= 1 ? 1 : totalStonePercent, 1);
			// Zero size delta and position make the rect match its anchors exactly, so anchorMax.x
			// alone sets the bar's width.
			TotalSoulStoneProgress.rectTransform.sizeDelta = Vector2.zero;
			TotalSoulStoneProgress.rectTransform.anchoredPosition = Vector2.zero;
		}
		else
		{
			TotalSoulStoneProgress.rectTransform.anchorMax = new Vector2(0, 1);
			TotalSoulStoneProgress.rectTransform.sizeDelta = Vector2.zero;
			TotalSoulStoneProgress.rectTransform.anchoredPosition = Vector2.zero;
		}
		SetButton(hirableData);
	}

	/// <summary>
	/// Promotion is enabled only for a hired hero below max grade whose hero plus group stones
	/// reach the requirement. Otherwise the button is made non-interactable, but a PointerClick
	/// EventTrigger still routes taps to PromoteHeroClicked so the player gets an alert or the
	/// confirmation path.
	/// </summary>
	void SetButton(HirableHeroData hirableData)
	{
		double heroStone = hirableData == null ? 0 : hirableData.HeroStone.value;
		double groupStone = hirableData == null ? 0 : hirableData.GroupStone.value;
		bool isHired = hirableData.IsHired;
		bool isCanPromote = hirableData.TableData.Grade < Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("hero_max_grade");
		bool isPromoteConditionSatisfied = heroStone + groupStone >= ConstantValue.requiredSoulstoneForHeroPromotion[hirableData.Grade - 1];
		if(!isCanPromote)
		{
			PromoteButtonText.text = "MAX";
		}
		else
		{
			PromoteButtonText.text = "promote_btn".ToLocalized();
		}

		// Always drops the trigger entry first, so the enabled state never keeps the fallback tap
		// handler and the disabled state never adds it twice.
		_promoteBtn.GetComponent<EventTrigger>().triggers.Remove(promoteButtonTrigger);

		if (isHired && isCanPromote && isPromoteConditionSatisfied)
		{
			_promoteBtn.onClick.RemoveAllListeners();
			_promoteBtn.onClick.AddListener(() =>
			{
				PromoteHeroClicked(hirableData);
				// Re-evaluates the button as soon as the request is sent, before any server
				// response arrives.
				SetButton(hirableData);
			});

			PromoteButtonEnableEffect.SetActive(true);
			_promoteBtn.interactable = true;
		}
		else
		{
			PromoteButtonEnableEffect.SetActive(false);
			_promoteBtn.interactable = false;

			promoteButtonTrigger.eventID = EventTriggerType.PointerClick;
			promoteButtonTrigger.callback.RemoveAllListeners();
			promoteButtonTrigger.callback.AddListener((eventData) =>
			{
				PromoteHeroClicked(hirableData);
			});
			_promoteBtn.GetComponent<EventTrigger>().triggers.Add(promoteButtonTrigger);
		}
	}

	/// <summary>
	/// Checks run in order: no data gives an alert; max grade gives an alert; hero stones alone
	/// meeting the requirement promote at once; hero plus group stones meeting it ask for
	/// confirmation first. Otherwise nothing happens, e.g. with a requirement of 50, hero 30 and
	/// group 15.
	/// </summary>
	void PromoteHeroClicked(HirableHeroData hiralbeData)
	{
		UISoundController.Play(UISoundType.Button);
		if (hiralbeData == null)
		{
			DialogDataFadeAlert deleteAlert = new DialogDataFadeAlert("hero_promote_disabled_text".ToLocalized(), null, 1.5f);
			Singleton.Normal<DialogManager>.Instance.PushFirst(deleteAlert);
			return;
		}
		if(hiralbeData.TableData.Grade >= Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("hero_max_grade"))
		{
			DialogDataFadeAlert alert = new DialogDataFadeAlert("err_already_max_grade".ToLocalized(), null, 1.5f);
			Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
			return;
		}
		CharacterTableData promoteCharacter = Singleton.Normal<CharacterManager>.Instance.GetTableData(hiralbeData.TableId);
		// The hero-stone count is converted to int before comparing it with the requirement table.
		int requiredAmount = MathExt.ToIntSafe(hiralbeData.HeroStone.value);
		if (requiredAmount >= ConstantValue.requiredSoulstoneForHeroPromotion[promoteCharacter.Grade - 1])
		{
			APIHelper.HeroPromote(hiralbeData.Id, OnSucessPromote, OnFailedPromote);
		}
		else
		{
			var stonesOfGroup = MathExt.ToIntSafe(hiralbeData.GroupStone.value);
			// Example: requirement 50, hero 30, group 25 gives 55, which reaches 50, so the player
			// confirms before group stones are used.
			if (requiredAmount + stonesOfGroup >= ConstantValue.requiredSoulstoneForHeroPromotion[promoteCharacter.Grade - 1])
			{
				var tableData = hiralbeData.TableData;
				var message = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("confirm_require_group_soulstone"), tableData.Description.CharacterNameKey.ToLocalized(), tableData.Profile.Race.ToString().ToLower().ToLocalized());
				DialogDataConfirm data = new DialogDataConfirm("alert_lack_of_group_soulstone".ToLocalized(), message, () =>
				{
					APIHelper.HeroPromote(hiralbeData.Id, OnSucessPromote, OnFailedPromote);
				});
				Singleton.Normal<DialogManager>.Instance.PushFirst(data);
			}
		}
	}
	void OnSucessPromote(JSONObject jsonObj)
	{
		PromoteButtonEnableEffect.SetActive(false);

		// hero_id identifies the owned hero; hero_metadata_id is the table id it is promoted to.
		int hirableHeroId = (int)jsonObj["hero_id"].Number;
		int heroId = (int)jsonObj["hero_metadata_id"].Number;

		var hirableTableData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByTableID(heroId);
		CharacterTableData promotedTableData = Singleton.Normal<CharacterManager>.Instance.GetTableData(heroId);
		var promotedHirableData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(hirableHeroId);

		// The group-stone balance is read from the response under the lower-cased name of the
		// hero's group soul-stone type.
		promotedHirableData.Promote(heroId, jsonObj["soul_stone"].Number, jsonObj[promotedHirableData.GetGroupSoulStoneType().ToString().ToLower()].Number);

		// The grade is read again after Promote, so the max-grade dialog appears only when this
		// promotion reaches the cap.
		if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(hirableHeroId).Grade == Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("hero_max_grade"))
		{
			DialogDataMaxGradeHero dialogData = new DialogDataMaxGradeHero(heroId);
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
		}
	}
	void OnFailedPromote(JSONObject jsonObj)
	{

	}
}
