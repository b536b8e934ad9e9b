/*
 * Shows a league's battle history as a scrolling list. Build fills the league name, icon and tier
 * board, binds each scroll element to a history entry by its data index, and shows an empty-state
 * text when there are no entries.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class DialogControllerShowLeagueBattleHistory : DialogController 
{
	public Text TitleText;
	public Text LeagueNameText;
	public Text LeagueHistoryEmptyText;
	public Image LeagueIconImage;
	public UIScrollRect HistoryScroll;
	MainGameManager _mainGameManager;
	DialogDataShowLeagueHistory _data;
	[SerializeField] UIComponentTierBoard _tierBoard;

	protected override void Awake() {
		base.Awake();

		_mainGameManager = Singleton.MonoBehaviour<MainGameManager>.Instance;
		TitleText.text = "str_league_battle_history".ToLocalized();
		LeagueHistoryEmptyText.text = "str_league_battle_history_empty".ToLocalized();
	}

	public override void Build(DialogData data) {
		if (data.Type != DialogType.ShowLeagueHistory) {
			return;
		}

		_data = data as DialogDataShowLeagueHistory;

		LeagueNameText.text = _data.League.LeagueNameKey.ToLocalized();
		LeagueIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_league/" + _data.League.LeagueIconResourceKey);
		
		_tierBoard.SetBoard(_data.LeagueTier);

		// Init sets the item count before SetObject maps each reused element to the entry at
		// dataIdx. Refresh comes after the callback is assigned so the elements get drawn with it.
		HistoryScroll.Init(_data.Histories.Count);
		HistoryScroll.SetObject = (elem, idx, dataIdx) =>
		{
			LeagueBattleHistoryListItem listItem = elem.GetComponent<LeagueBattleHistoryListItem>();
			listItem.Initialize(_data.League, _data.Histories[dataIdx]);
		};
		HistoryScroll.Refresh();

		// The empty-state text is visible only when the history list has no entries.
		if (_data.Histories.Count > 0) {
			LeagueHistoryEmptyText.gameObject.SetActive(false);
		} else {
			LeagueHistoryEmptyText.gameObject.SetActive(true);
		}
	}

	public void OnClickClose() {
  	UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ShowLeagueHistory);
	}
}
