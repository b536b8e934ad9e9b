/*
 * Renders one hero row in the hero tab list from the player's hirable-hero record and the hero's
 * table data, and drives hiring from that row. Start subscribes UpdateByData to hero and artifact
 * change notifications, so the whole row is rebuilt from current data each time either one fires.
 * UpdateByData computes the soul stone cost, fills in stats and icons, and switches between the
 * unhired state (hire button, hire caution) and the hired state (equipment slots, progress bar).
 * ConfirmHire sends the hire request, and SuccessHire and FailedHire both end by calling
 * UpdateByData again, which also resets the _isHire guard from the fresh data.
 */
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 용병탭의 각각의 리스트에 붙어있는 스크립트
/// </summary>
public class HeroTabListItem : MonoBehaviour
{
	/// <summary>
	/// 리스트 배경
	/// </summary>
	public Sprite BackgroundEven;

	/// <summary>
	/// 용병 초상화 버튼
	/// </summary>
	public UIComponentHeroTab	_heroTab;

	/// <summary>
	/// 용병 초상화 이미지
	/// </summary>
	public Image				_heroIconImage;

	/// <summary>
	/// 용병 초상화 테두리
	/// </summary>
	public Image				HeroFrameImage;

	/// <summary>
	/// 용병 초상화 테두리2
	/// </summary>
	public Sprite				HeroOldItemFrame;

	/// <summary>
	/// 영혼석 조각 슬라이더
	/// </summary>
	public Slider				_soulStoneSlider;

	/// <summary>
	/// 영혼석 조각 / 영혼석 최대조각
	/// </summary>
	public Text					_soulStoneCountText;

	/// <summary>
	/// 용병의 직업
	/// </summary>
	public Image				_classImg;

	/// <summary>
	/// 용병의 종족
	/// </summary>
	public Image				RaceImg;

	/// <summary>
	/// 용병의 홈타운
	/// </summary>
	public Image				HomeTownImg;

	/// <summary>
	/// 용병의 성별
	/// </summary>
	public Image				GenderImg;

	/// <summary>
	/// 영혼석 프로그레스 바
	/// </summary>
	public Image				TotalSoulStoneProgress;

	/// <summary>
	/// 등급 텍스트
	/// </summary>
	public Text					GradeText;

	/// <summary>
	/// 강화수치 텍스트
	/// </summary>
	public Text					_enchantText;

	/// <summary>
	/// 용병 이름 텍스트
	/// </summary>
	public Text					_nameText;

	/// <summary>
	/// HP
	/// </summary>
	public Text					HpText;

	/// <summary>
	/// 물리, 마법 여부
	/// </summary>
	public Image				AtkImg;

	/// <summary>
	/// ATK 수치값
	/// </summary>
	public Text					AtkText;

	/// <summary>
	/// 물리 방어
	/// </summary>
	public Text					_pdefText;

	/// <summary>
	/// 마법 방어
	/// </summary>
	public Text					_mdefText;

	/// <summary>
	/// 채용 버튼
	/// </summary>
	public Button				ButtonHire;

	/// <summary>
	/// 고용 불가 안내 버튼
	/// </summary>
	public Button				HireCaution;

	/// <summary>
	/// 고용 가능 이펙트
	/// </summary>
	public GameObject			HeroHirableEffect;

	/// <summary>
	/// 채용버튼 텍스트
	/// </summary>
	public Text					ButtonHireText;

	/// <summary>
	/// 나의 용병 탭 장비 컨테이너
	/// </summary>
	public RectTransform		EquipmentsContainter;

	/// <summary>
	/// 장비목록 비활성화용 패널
	/// </summary>
	public GameObject			ininteractivePanel;

	/// <summary>
	/// 장비 1
	/// </summary>
	public InventorySlotBase	ImageEquipment1;

	/// <summary>
	/// 장비 2
	/// </summary>
	public InventorySlotBase	ImageEquipment2;

	/// <summary>
	/// 고용 됐을 때 이펙트
	/// </summary>
	public GameObject			HeroHiredEffect;

	/// <summary>
	/// 항목 간 간격 위
	/// </summary>
	public RectTransform		TopMargin;

	/// <summary>
	/// 항목 간 간격용 아래
	/// </summary>
	public RectTransform		BottomMargin;

	
	/// <summary>
	/// _heroID is the key passed to GetHirableCharacterDataByID throughout this class, so it must
	/// be set before UpdateByData or any click handler runs.
	/// </summary>
	public int _heroID;
	public int _index;

	/// <summary>
	/// Guards ConfirmHire against sending a second hire request. UpdateByData sets it false only
	/// for an unhired hero and true otherwise, so it stays true once the hero is hired.
	/// </summary>
	private bool		_isHire;
	/// <summary>
	/// Soul stone target computed in UpdateByData. It is used as the slider maximum, as the
	/// progress bar denominator and as the cost sent with the hire request.
	/// </summary>
	private int			_cost;
	/// <summary>
	/// HeroStone value of this hero, cached by UpdateByData only when the record lookup returns
	/// data.
	/// </summary>
	private double		_soulstone;

	public bool	_isHired;

	public void Start()
	{
		// A chained assignment that gives every listed text the font the language manager returns
		// for UI strings.
		_soulStoneCountText.font =
			ButtonHireText.font =
			_mdefText.font =
			_pdefText.font =
			AtkText.font =
			HpText.font =
			_nameText.font =
			_enchantText.font =
			GradeText.font =
			Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();

		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.HeroProperty, UpdateByData);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ArtifactPropertyChange, UpdateByData);
	}

	/// <summary>
	/// 리스트 간 간격, 아래, 위 존재하는 항목에 대한 경우 체크
	/// </summary>
	/// <param name="position">리스트 위치 enum값</param>
	public void SetMargin(LIST_ITEM_POSITION position)
	{
		// sizeDelta is measured relative to the anchors, so 6 widens a margin strip past them and
		// -34 shrinks it. TOP widens only the upper strip, BOTTOM only the lower strip, and MIDDLE
		// shrinks both. Any other value leaves the previous sizes in place.
		switch (position)
		{
			case LIST_ITEM_POSITION.TOP:
				TopMargin.sizeDelta = new Vector2(6.0f, 2.0f);
				BottomMargin.sizeDelta = new Vector2(-34.0f, 2.0f);
				break;
			case LIST_ITEM_POSITION.MIDDLE:
				TopMargin.sizeDelta = new Vector2(-34.0f, 2.0f);
				BottomMargin.sizeDelta = new Vector2(-34.0f, 2.0f);
				break;
			case LIST_ITEM_POSITION.BOTTOM:
				TopMargin.sizeDelta = new Vector2(-34.0f, 2.0f);
				BottomMargin.sizeDelta = new Vector2(6.0f, 2.0f);
				break;
		}
	}

	public void UpdateByData()
	{
		//밑바탕에 있는 이펙트 끄기
		HeroHiredEffect.SetActive(false);
		// Both effects start off. Only the hirable branch below turns the hirable effect back on,
		// and only ConfirmHire turns on the hired effect.
		HeroHirableEffect.SetActive(false);

		//이미지 설정
		GetComponent<Image>().sprite = BackgroundEven;
		HeroFrameImage.sprite = HeroOldItemFrame;

		int characterTableId = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(_heroID).TableId;
		CharacterTableData charData = Singleton.Normal<CharacterManager>.Instance.GetTableData(characterTableId);
		HirableHeroData hired = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(_heroID);

		//이름 설정
		_nameText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(charData.Description.CharacterNameKey, string.Empty);

		//초상화 설정
		_heroIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("character_icon/{0}", charData.CharacterIconResource));
		_heroIconImage.SetNativeSize();
		// The portrait is first set to its sprite's native size and then scaled to three times
		// that width and height, so a 40×40 sprite ends up 120×120.
		_heroIconImage.rectTransform.sizeDelta = new Vector2(_heroIconImage.rectTransform.rect.width * 3, _heroIconImage.rectTransform.rect.height * 3);

		//등급텍스트
		GradeText.text = charData.Grade.ToString();

		//스탯 표시
		AbilityStyleOneBased newAbilities = hired.GetAbilityHeroTabStyle();
		HpText.text = newAbilities[AbilityEnums.ABILITY.HP].ToBigNum();
		AtkText.text = newAbilities[AbilityEnums.ABILITY.ATK].ToBigNum();
		_pdefText.text = newAbilities.ToDefencePct(AbilityEnums.ABILITY.P_DEF);
		_mdefText.text = newAbilities.ToDefencePct(AbilityEnums.ABILITY.M_DEF);

		HirableHeroData data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(_heroID);
		if (data != null)
		{
			_soulstone = data.HeroStone.value;
			_isHired = data.IsHired;

			// The enchant level shows as "+N" only above zero, so 3 gives "+3"; zero or less
			// blanks the text.
			if (data.EnchantLevel > 0)
			{
				_enchantText.text = "+" + data.EnchantLevel.ToString();
			}
			else
			{
				_enchantText.text = string.Empty;
			}
		}

		_classImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_class_{0}", charData.Profile.Class.ToString().ToLower()));
		RaceImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_race_{0}", charData.Profile.Race));
		HomeTownImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_area_{0}", charData.Profile.Area));
		GenderImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_gender_{0}", charData.Profile.Gender.ToString().ToLower()));
		AtkImg.sprite = AttackType.NONE == charData.AttackType ? null : Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_status_attack_{0}", charData.AttackType.ToString().ToLower())); // NONE 일 때 null 설정해서 빈 이미지 사용하게 함

		if (_isHired == true)
		{
			_isHire = true;
			// For a hired hero the target is the promotion cost of the current grade alone, which
			// is the table entry at Grade - 1 (grade 2 reads entry 1).
			_cost = ConstantValue.requiredSoulstoneForHeroPromotion[charData.Grade - 1];

			ininteractivePanel.SetActive(false);
			GetComponent<Button>().interactable = true;
		}
		else
		{
			_cost = ConstantValue.HeroHireBaseCost;

			//현재 등급의 채용에 필요한 비용 = 선행 등급에 필요한 비용의 누적치 + 고용 기본 비용
			for (int i = 1; i < charData.Grade; ++i)
			{
				// The loop adds entries 0 through Grade - 2. Grade 1 therefore adds nothing, and
				// grade 3 adds entries 0 and 1 to the base.
				_cost += ConstantValue.requiredSoulstoneForHeroPromotion[i - 1];
			}
		}


		//소울스톤 표시
		_soulStoneSlider.maxValue = _cost;
		// At the max grade taken from the CSV constants, the slider is pinned full and the count
		// reads "MAX" instead of stones/cost.
		if (charData.Grade == Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("hero_max_grade"))
		{
			_soulStoneSlider.value = _cost;
			_soulStoneCountText.text = "MAX";
		}
		else
		{
			// Otherwise the slider shows raw stones against the cost, so 45 stones against a cost
			// of 60 reads "45/60"; the slider itself clamps values above its maximum.
			_soulStoneSlider.value = (float)_soulstone;
			_soulStoneCountText.text = _soulstone.ToString() + "/" + _cost.ToString();
		}
        // GroupStone is counted only in the hired progress bar below, not in the slider or in the
        // hire check.
        double soulstoneOnDeal = hired.GroupStone.value;
        TotalSoulStoneProgress.color = hired.HeroStone.GetStoneColor();

        //미채용
        ButtonHire.gameObject.SetActive(!_isHired);
		EquipmentsContainter.gameObject.SetActive(_isHired);

		if (!_isHired)
		{
			_isHire = false;
			// With sizeDelta and anchoredPosition zeroed, the bar spans exactly its anchors, so an
			// anchorMax.x of 0 collapses it for unhired heroes.
			TotalSoulStoneProgress.rectTransform.anchorMax = new Vector2(0f, 1);
			TotalSoulStoneProgress.rectTransform.anchoredPosition = Vector2.zero;
			TotalSoulStoneProgress.rectTransform.sizeDelta = Vector2.zero;

			// Hiring is offered once HeroStone alone reaches the cost.
			if (_soulstone >= _cost)
			{
				ButtonHire.interactable = true;
				// Listeners are cleared first because UpdateByData runs on every notification and
				// would otherwise stack duplicate ConfirmHire handlers.
				ButtonHire.onClick.RemoveAllListeners();
				HireCaution.gameObject.SetActive(false);
				ButtonHireText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("contract_hero", string.Empty);

				ininteractivePanel.SetActive(false);
				GetComponent<Button>().interactable = true;
				ButtonHire.onClick.AddListener(ConfirmHire);
				ButtonHire.onClick.AddListener(() =>
				{
					UISoundController.Play(UISoundType.Button);
				});
				HeroHirableEffect.SetActive(true);
			}
			else
			{
				// Below the cost, the hire button is disabled, the caution button is shown in its
				// place and the panel over the equipment list is enabled.
				ButtonHire.interactable = false;
				HireCaution.gameObject.SetActive(true);

				ininteractivePanel.SetActive(true);
				GetComponent<Button>().interactable = true;
				ButtonHireText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("contract_unavailable", string.Empty);
			}
		}
		else
		{
			_isHire = true;
			HireCaution.gameObject.SetActive(false);
            // Progress counts HeroStone plus GroupStone against the cost and is capped at 1. For
            // example, 30 + 15 stones over a cost of 60 gives 0.75, so the bar fills three
            // quarters of its anchor span.
            float percentage = ((float)(_soulstone + soulstoneOnDeal) / _cost);
            TotalSoulStoneProgress.rectTransform.anchorMax = new Vector2(percentage < 1.0f ? percentage : 1.0f, 1);
			TotalSoulStoneProgress.rectTransform.anchoredPosition = Vector2.zero;
			TotalSoulStoneProgress.rectTransform.sizeDelta = Vector2.zero;

			// Each equipment slot is shown only when its nullable ID is set, and is then filled
			// from the player's equipment record with that ID.
			if (hired.EquippedWeaponID != null)
			{
				ImageEquipment1.enabled = true;

				//장비 표시
				EquipmentData weapon = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID(hired.EquippedWeaponID.Value);

				ImageEquipment1.Init(weapon);
			}
			else
			{
				ImageEquipment1.enabled = false;
			}

			if (hired.EquippedAccessoryID != null)
			{
				ImageEquipment2.enabled = true;

				//장신구 표시
				EquipmentData accessory = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID(hired.EquippedAccessoryID.Value);

				ImageEquipment2.Init(accessory);
			}
			else
			{
				ImageEquipment2.enabled = false;
			}
		}
	}

	/// <summary>
	/// OnClickHeroIcon and OnClickEquipment open the same detail popup and differ only in the page
	/// it starts on.
	/// </summary>
	public void OnClickHeroIcon()
	{
		UISoundController.Play(UISoundType.Button);
		CallHeroDetailPopup(DialogDataHeroDetail.DISPLAY_STATE.STATISTICS);
	}

	public void OnClickEquipment()
	{
		UISoundController.Play(UISoundType.Button);
		CallHeroDetailPopup(DialogDataHeroDetail.DISPLAY_STATE.EQUIPMENTS);
	}

	private void CallHeroDetailPopup(DialogDataHeroDetail.DISPLAY_STATE mode)
	{
		//해당 용병의 유저 데이터
		int charDataId = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(_heroID).TableId;

		//상세 팝업 생성
		var dialogDataHeroDetail = new DialogDataHeroDetail(
			charDataId,
			DialogDataHeroDetail.DISPLAY_FROM.HEROTAB,
			mode);

		var category = Singleton.Normal<CharacterManager>.Instance.GetTableData(charDataId).CharacterCategory;
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialogDataHeroDetail);
	}

	public void OnClickCaution()
	{
		UISoundController.Play(UISoundType.Button);
		// The caution button stays disabled until the alert runs its callback, so repeated taps
		// can't stack alerts.
		HireCaution.interactable = false;
		DialogDataFadeAlert alert = new DialogDataFadeAlert(
			Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("hero_hire_caution"),
			() =>
			{
				HireCaution.interactable = true;
			}, 1.5f);

		Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
	}

	public void ConfirmHire()
	{
		UISoundController.Play(UISoundType.Button);
		// The button is disabled at once so a second tap can't fire while the request is pending.
		// UpdateByData sets it again from the refreshed data.
		ButtonHire.interactable = false;

		//고용 이펙트
		HeroHiredEffect.SetActive(true);

		if (_isHire == false)
		{
			// The request carries the cost computed by the last UpdateByData. The guard is set
			// right after sending, and only a later UpdateByData can clear it.
			APIHelper.HeroHire(_heroID, _cost, SuccessHire, FailedHire);
			_isHire = true;
		}
	}

	/// <summary>
	/// 용병 고용 성공 시
	/// </summary>
	public void SuccessHire(JSONObject json)
	{
		// The hero is looked up by the ID in the response, not by _heroID.
		int heroID = (int)json["hero_id"].Number;
		HirableHeroData hired = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroID);

		hired.SetHire();
		// The stone count is replaced with the server's value, converted through ToIntSafe.
		hired.HeroStone.value = MathExt.ToIntSafe(json.GetNumber("soul_stone"));

		JSONObject rewardEquipments = json["equipment"].Obj;

		// The response must contain an equipment object with weapon and accessory entries. Each
		// entry becomes a new EquipmentData, is added to the inventory under its own ID and is
		// then equipped on the hero.
		JSONObject JsonWeapon		= rewardEquipments["weapon"].Obj;
		JSONObject JsonAccessory	= rewardEquipments["accessory"].Obj;

		EquipmentData weapon = new EquipmentData(JsonWeapon);
		EquipmentData accessory = new EquipmentData(JsonAccessory);

		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Inventory.Add(weapon.ID, weapon);
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Inventory.Add(accessory.ID, accessory);

		hired.SetEquipAccessoryId(accessory.ID);
		hired.SetEquipWeaponId(weapon.ID);
		// Table data is refreshed after the equipment is set, and UpdateByData then redraws the
		// row in its hired state.
		hired.UpdateCharacterTableData();
		UpdateByData();
	}

	public void FailedHire(JSONObject json)
	{
		// A failed request just redraws from unchanged data. For a still-unhired hero this clears
		// _isHire and lets the player try again.
		UpdateByData();
	}
}
