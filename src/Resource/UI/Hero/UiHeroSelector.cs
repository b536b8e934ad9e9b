/*
 * Drives a party selection screen with three parts: a scrolling list of deployable heroes not yet
 * picked, a panel of picked heroes limited to the party size, and confirm and auto-fill buttons.
 * Init stores the lists and callbacks and must run before RedisplaySelector, which rebuilds both
 * views and rebinds the buttons. Every pick, removal or auto fill edits _selectedHeroList, reports
 * it through SlotClicked and calls RedisplaySelector again, so both views track the current list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UiHeroSelector : MonoBehaviour
{
	[SerializeField]
	GameObject	_heroSlotPrefab;
	[SerializeField]
	UIScrollRect	_scroll;
	
	[SerializeField]
	Transform	_selectedHeroesPanel;
	public Text NoHeroExistText;
	public Button ConfirmButton;
	public Button AutoButton;

	//버튼의 텍스트
	public Text MakePartyButtonText;
	public Text AutoMakePartyButtonText;

	private List<int>			_selectedHeroList = new List<int>();
	private List<int>			_deployableHeroes = new List<int>();

	/// <summary>
	/// Party size; it stays 5 until Init replaces it.
	/// </summary>
	private int					_organizableHeroCount = 5;
	private bool				_haveToFillUp;
	private Action<List<int>>	ConfirmPartyMember;
	private Action<HeroSlotBetter, int> DoSlotTreatment;
	private Action<List<int>>	SlotClicked;
	private Comparison  <HirableHeroData> CompareHeroes;

	private List<HeroSlotBetter>	_selectedHeroSlot = new List<HeroSlotBetter>();

	public void Init(
		List<int>	selectedHeroList,
		List<int>	deployableHeroes,
		int			organizableHeroCount,
		bool		haveToFillUp,
		Action<List<int>>		confirmPartyMember,
		Action<HeroSlotBetter, int>	doSlotTreatment,
		Comparison <HirableHeroData>	comparer,
		Action<List<int>>		HeroIdsSelected = null)
	{
		MakePartyButtonText.text = "complete".ToLocalized();
		AutoMakePartyButtonText.text = "party_auto_make_btn".ToLocalized();

		// The list is stored by reference, so picks and removals change the caller's list until an
		// auto fill swaps in a new list. SlotClicked always receives the current list.
		_selectedHeroList = selectedHeroList;
		_deployableHeroes = deployableHeroes;

		_organizableHeroCount	= organizableHeroCount;
		_haveToFillUp			= haveToFillUp;
		ConfirmPartyMember		= confirmPartyMember;
		// Missing optional callbacks become no-ops, so later calls need no null checks.
		DoSlotTreatment			= doSlotTreatment ?? new Action<HeroSlotBetter, int>((foo, xyzzy) => {});
		CompareHeroes			= comparer;
		SlotClicked				= HeroIdsSelected ?? new Action<List<int>>((foo) => {});
	}

	public void RedisplaySelector()
	{
		// The scroll list shows deployable heroes minus the selected ones, so a picked hero moves
		// from the list to the panel.
		var dispatchableHeroes = GetSortedSelectableHeroes(_deployableHeroes, _selectedHeroList, CompareHeroes);

		_scroll.Init(dispatchableHeroes.Count);

		_scroll.SetObject = (go, childIdx, dataIdx) =>
		{
			var heroSlot = go.GetComponent<HeroSlotBetter>();
			// When childIdx exceeds dataIdx, the slot is cleared instead of being bound to a hero.
			if (childIdx > dataIdx)
			{
				heroSlot.ClearDisplay();
			}
			else
			{
				heroSlot.DisplayHero(dispatchableHeroes[dataIdx], () =>
				{
					// Picks beyond the party size are ignored without any message.
					if (_selectedHeroList.Count >= _organizableHeroCount)
						return;

					_selectedHeroList.Add(dispatchableHeroes[dataIdx].Id);
					SlotClicked       (_selectedHeroList);
					RedisplaySelector ();
				});
				DoSlotTreatment(heroSlot, dispatchableHeroes[dataIdx].Id);
			}
		};

		_scroll.Refresh();

		NoHeroExistText.text = dispatchableHeroes.Count == 0 ? "party_member_not_exist".ToLocalized("[NoPartyMember]") : string.Empty;
		// The panel always has _organizableHeroCount slots. The first ones show picked heroes in
		// pick order and remove a hero when clicked; the remaining slots are cleared.
		_selectedHeroSlot = UiHelper.GenerateListItemByActivating(_selectedHeroSlot, _heroSlotPrefab, _selectedHeroesPanel, _organizableHeroCount, (HeroSlotBetter slot, int idx) =>
		{
			if (idx < _selectedHeroList.Count)
			{
				var selectedHeroId = _selectedHeroList[idx];
				var selectedHero = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(selectedHeroId);

				slot.DisplayHero(selectedHero, () =>
				{
					_selectedHeroList.Remove(selectedHeroId);
					SlotClicked       (_selectedHeroList);
					RedisplaySelector ();
				});
				DoSlotTreatment     (slot, selectedHeroId);
			}
			else
			{
				slot.ClearDisplay();
			}
		});

		// Listeners are cleared because RedisplaySelector runs after every change and would
		// otherwise stack handlers.
		ConfirmButton.onClick.RemoveAllListeners();
		ConfirmButton.onClick.AddListener(() =>
		{
			UISoundController.Play(UISoundType.Button);

			if (_selectedHeroList.Count == 0)
			{
				DialogData alert = new DialogDataFadeAlert("party_has_no_member".ToLocalized("[영웅이 없습니다.]"),
					null, 1.5f);
				Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
				return;
			}

			// When _haveToFillUp is set, a party below full size is refused, for example 3 heroes
			// out of 5.
			if (_haveToFillUp == true &&
				_selectedHeroList.Count < _organizableHeroCount)
			{
				DialogData alert = new DialogDataFadeAlert("str_not_enought_hero".ToLocalized("[영웅이 부족합니다.]"),
					null, 1.5f);
				Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
				return;
			}

			//이제 던전에 입장이 가능하겠다!
			List<int> finalSelectedHero = new List<int>();

			// IDs the player data can't resolve are logged and dropped, so ConfirmPartyMember may
			// receive fewer IDs than were shown.
			for (int i = 0; i < _selectedHeroList.Count; ++i)
			{
				//실제로 소지하고 있는 용병인지 확인
				if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(_selectedHeroList[i]) != null)
				{
					finalSelectedHero.Add(_selectedHeroList[i]);
				}
				else
				{
					Debug.LogError("잘못된 영웅 ID 또는 존재하지 않는 영웅을 파티에 넣으려 하였습니다.");
				}
			}

			ConfirmPartyMember(finalSelectedHero);
		});

		AutoButton.onClick.RemoveAllListeners();
		AutoButton.onClick.AddListener(() =>
		{
			UISoundController.Play(UISoundType.Button);

			// Auto fill ignores the current picks. It sorts all deployable heroes and takes the
			// first _organizableHeroCount of them, such as the top five.
			var selectableHeroes = GetSortedSelectableHeroes(_deployableHeroes, null, CompareHeroes);
			_selectedHeroList.Clear();
			_selectedHeroList = selectableHeroes.Select(item => item.Id).Take(_organizableHeroCount).ToList();
			SlotClicked       (_selectedHeroList);
			RedisplaySelector ();
		});
	}

	/// <summary>
	/// LINQ Except also drops duplicate IDs, and a null listToExcept keeps every ID. The order
	/// comes entirely from the comparer, and List.Sort does not keep equal items in their original
	/// order.
	/// </summary>
	private List<HirableHeroData> GetSortedSelectableHeroes(List<int> allHeroes, List<int> listToExcept, Comparison<HirableHeroData> comparer)
	{
		var selectableHeroes = listToExcept != null
			? allHeroes.Except(listToExcept).ToList()
			: allHeroes.ToList();

		var dispatchableHeroes = selectableHeroes.Select(item => Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(item)).ToList();
		dispatchableHeroes.Sort(comparer);
		return dispatchableHeroes;
	}
}
