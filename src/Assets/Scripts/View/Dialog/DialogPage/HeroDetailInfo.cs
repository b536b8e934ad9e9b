/*
 * Info tab of the hero detail dialog, showing base and bonus stats, profile icons, enchant buttons
 * for 1, 10 and 100 levels, an evolve button and an optional story text. Enchant buttons follow
 * the rune-stone balance through currency observers registered under this component's instance id,
 * and OnDeactive removes them. Party-tab bonuses are redrawn every 0.3 seconds by a looping
 * coroutine, while hero-tab bonuses are drawn once per DrawUI. The +10 and +100 buttons appear on
 * drag and hide after 5 seconds unless an enchant restarts the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class HeroDetailInfo : HeroDetailTabBase
{
	public HeroDetailChild _heroDetailChild;
	public Text _statusText;
	public Text _modifiedStatusText;
	public Image _classImg;
	public Text _classText;
	public Text HeroAbilitiesTitle;
	public Image RaceImg;
	public Text RaceText;
	public Image HomeTownImg;
	public Text HomeTownText;
	public Image GenderImg;
	public Text GenderText;
	public UpgradeButtonwithAdvancedButtons _enchantBtn;
	public Button _enchantBtnTen;
	public Button _enchantBtnHundred;
	public Button EvolveBtn;
	public Text EnchantButtonTitleText;
	public Text EnchantButtonTenTitleText;
	public Text EnchantButtonHundredTitleText;
	public Text EvolveButtonText;
	public Text RunstoneText;
	public Text RunstoneTextTen;
	public Text RunstoneTextHundred;
	public UIDragOnController EnchantDrag;
	public Text _gemText;
	public Sprite ActiveImg;
	public Sprite DisableImg;
	public EventTagController EvolveEventTag;
	public Toggle StoryBookToggle;
	public Text StoryButtonText;
	public GameObject StoryDescObj;
	public Text StoryDescText;
	DialogDataHeroDetail.DISPLAY_FROM displayCalledSource;
	/// <summary>
	/// Handle of the running party-tab ability loop, kept so a redraw can stop it before starting
	/// another.
	/// </summary>
	private IEnumerator UpdateAbilitySequenceHandler = null;
	/// <summary>
	/// Cached so the ability loop does not allocate a new wait object on every pass.
	/// </summary>
	private WaitForSeconds waitfor300mil = new WaitForSeconds(0.3f);
	private void Start()
    {
		EvolveButtonText.text = "evolve".ToLocalized();
		HeroAbilitiesTitle.text = "hero_abilities".ToLocalized();
		EnchantButtonTitleText.text = "excute_enchant".ToLocalized();
		EnchantButtonTenTitleText.text = "+10";
		EnchantButtonHundredTitleText.text = "+100";
		EvolveEventTag.SetEventTag("evolve_gem_price");
		EnchantDrag.OnDragAction = AdvancedButtonOn;
		StoryButtonText.text = "option_story".ToLocalized();
	}

	/// <summary>
	/// StopAllCoroutines ends both the ability loop and the hide timer; the observers are removed
	/// by the same instance id used when they were registered.
	/// </summary>
	protected override void OnDeactive(HirableHeroData data)
	{
		base.OnDeactive(data);
		StopAllCoroutines();
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.RemoveAllCurrencyObservers(GetInstanceID());
		_enchantBtnTen.gameObject.SetActive(false);
        _enchantBtnHundred.gameObject.SetActive(false);
	}
	public override void Init(DialogDataHeroDetail data)
	{
		base.Init(data);
		this.displayCalledSource = data.DisplayCalledSource;
	}
	protected override void DrawUI(HirableHeroData hirableData)
	{
		CharacterTableData tableData = hirableData.TableData;

		_statusText.text = tableData.TableAbilityValue.ConvertToHeroDetailString();

		switch (displayCalledSource)
		{
			case DialogDataHeroDetail.DISPLAY_FROM.HEROTAB:
				if (hirableData != null)
				{
					// The bonus shown is the hero-tab ability minus the table base, e.g. base HP
					// 100 and hero-tab HP 150 show as +50.
					DisplayHeroDetail(new AbilityStyleOneBased(0) + hirableData.GetAbilityHeroTabStyle() - tableData.TableAbilityValue);
				}
				break;
			case DialogDataHeroDetail.DISPLAY_FROM.PARTYTAB:
				if (hirableData != null)
                {
					// Only one ability loop may run; a redraw replaces it with one bound to the
					// current data.
					if(UpdateAbilitySequenceHandler != null)
					{
						StopCoroutine(UpdateAbilitySequenceHandler);
						UpdateAbilitySequenceHandler = null;
					}
					UpdateAbilitySequenceHandler = UpdateAbilitySequence(hirableData);
					StartCoroutine(UpdateAbilitySequenceHandler);	
				}
				break;
			default:
				Debug.LogError("알 수 없는 경로로 영웅 상세 정보 탭을 열었음");
				break;
		}

		_classText.text = tableData.Profile.Class.ToString().ToLower().ToLocalized();
		RaceText.text = tableData.Profile.Race.ToString().ToLower().ToLocalized();
		GenderText.text = tableData.Profile.Gender.ToString().ToLower().ToLocalized();
		HomeTownText.text = tableData.Profile.Area.ToString().ToLower().ToLocalized();
		_classImg.sprite = tableData.Profile.GetClassIcon();
		RaceImg.sprite = tableData.Profile.GetRaceIcon();
		HomeTownImg.sprite = tableData.Profile.GetAreaIcon();
		GenderImg.sprite = tableData.Profile.GetGenderIcon();

		SetEhchantButton(_enchantBtn, RunstoneText, 1, hirableData);
		SetEhchantButton(_enchantBtnTen, RunstoneTextTen, 10, hirableData);
		SetEhchantButton(_enchantBtnHundred, RunstoneTextHundred, 100, hirableData);
		// When the hero detail dialog is not yet active, the advanced buttons are reset and
		// hidden.
		if (!Singleton.Normal<DialogManager>.Instance.CheckDialogTypeActive(DialogType.HeroDetail))
		{
			List<GameObject> resetButtons = new List<GameObject>();
			resetButtons.Add(_enchantBtnTen.gameObject);
			resetButtons.Add(_enchantBtnHundred.gameObject);
			_enchantBtn.Reset(resetButtons.ToArray(),2,5);
			_enchantBtnTen.gameObject.SetActive(false);
			_enchantBtnHundred.gameObject.SetActive(false);
		}


		// Heroes whose table data is marked Evolve cannot use the evolve button.
		EvolveBtn.interactable = !tableData.Evolve;
		EvolveBtn.onClick.RemoveAllListeners();
		EvolveBtn.onClick.AddListener(() =>
		{
			DialogDataEvolve dialogData = new DialogDataEvolve(hirableData.TableId);
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
		});

		var heroStoryDescription = tableData.Description.DescriptionKey.ToLocalized();
		StoryDescObj.SetActive(false);
		if (!string.IsNullOrEmpty(heroStoryDescription))
		{
			StoryDescText.text = heroStoryDescription;
			// Listeners are cleared before isOn is reset, so resetting the toggle does not fire an
			// old handler; the story panel starts hidden.
			StoryBookToggle.onValueChanged.RemoveAllListeners();
			StoryBookToggle.isOn = false;
			StoryBookToggle.onValueChanged.AddListener((bool isOn) =>
			{
				StoryDescObj.SetActive(isOn);
			});
			StoryBookToggle.gameObject.SetActive(true);
		}
		else
		{
			StoryBookToggle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The cost for the given number of levels is computed once here. The handler enables the
	/// button only when the hero is hired and the cost does not exceed the rune-stone balance, e.g.
	/// cost 500 with 400 stones disables it. It runs on every rune-stone change and once right away
	/// with the current balance.
	/// </summary>
	void SetEhchantButton(Button buttonObj, Text textObj, int enchantAmount, HirableHeroData hirableData)
	{
		var cost = hirableData.GetEnchantCost(enchantAmount);
		textObj.text = StringUtil.BigNumberToString(cost);
		var handler = new CurrencyHandler((modifiedCurrency)=> {
			if (hirableData == null || !hirableData.IsHired || cost > modifiedCurrency.value)
			{
				buttonObj.interactable = false;
			}
			else
			{
				buttonObj.interactable = true;
				buttonObj.onClick.RemoveAllListeners();
				buttonObj.onClick.AddListener(() =>
				{
					UISoundController.Play(UISoundType.Button);
					APIHelper.HeroEnchant(hirableData.Id, enchantAmount, (result) => {
						Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetRuneStone(result["rune_stone"].Number);
						var resultEnchantLevel = (int)result["current_hero_enchant_level"].Number;
						hirableData.SetEnchantLevel(resultEnchantLevel);
						// If the advanced buttons are showing, a successful enchant restarts their
						// 5-second hide timer.
						if (_enchantBtnTen.gameObject.activeInHierarchy && _enchantBtnHundred.gameObject.activeInHierarchy)
						{
							// The string form of StopCoroutine stops only coroutines started by
							// name, so the timer is always started by name as well.
							StopCoroutine("OnDisabledAdvancedEnchantButtons");
							StartCoroutine("OnDisabledAdvancedEnchantButtons");
						}
					}, (result) =>
					{

					});
				});
			}
		});
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ObserveCurrency(GetInstanceID(), COST_TYPE.RUNE_STONE, handler);
		handler(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap[COST_TYPE.RUNE_STONE]);
	}

	/// <summary>
	/// Hooked to the drag action in Start; each drag shows the buttons and restarts the hide timer.
	/// </summary>
	public void AdvancedButtonOn()
	{
		_enchantBtnTen.gameObject.SetActive(true);
		_enchantBtnHundred.gameObject.SetActive(true);
		StopCoroutine("OnDisabledAdvancedEnchantButtons");
		StartCoroutine("OnDisabledAdvancedEnchantButtons");
	}

	IEnumerator OnDisabledAdvancedEnchantButtons()
	{
		yield return new WaitForSeconds(5f);
		_enchantBtnTen.gameObject.SetActive(false);
		_enchantBtnHundred.gameObject.SetActive(false);
	}

	/// <summary>
	/// Loops without end and stops only through StopCoroutine or StopAllCoroutines, recomputing the
	/// party-tab bonus over the table base on every pass.
	/// </summary>
	IEnumerator UpdateAbilitySequence(HirableHeroData data)
	{
		while (true)
		{
			AbilityStyleOneBased modifiedAbility = new AbilityStyleOneBased(0) + data.GetAbilityPartyTabStyle() - data.TableData.TableAbilityValue;
			DisplayHeroDetail(modifiedAbility);
			yield return waitfor300mil;
		}
	}

	void DisplayHeroDetail(AbilityStyleOneBased modifiedAbility)
	{
		_modifiedStatusText.text = modifiedAbility.ConvertToHeroDetailString("+", true);
	}
}
