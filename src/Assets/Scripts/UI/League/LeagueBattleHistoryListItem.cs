/*
 * One entry in the league battle history list. It shows the result text, arrow sprite and colours,
 * ELO change, opponent name and rune stones, and elapsed time. A click on the ranker opens the
 * opponent's party info dialog.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

public class LeagueBattleHistoryListItem : MonoBehaviour
{
	public Text						BattleResultText;
	public Image					BattleResultDirecitonalImage;
	public Text						EloDiffText;
	public Text						OpponentNickNameText;
	public Text						OpponentAccrueRunestoneText;
	public Text 					PassedTimeText;
	public Sprite					ResultWinSprites;
	public Sprite					ResultLoseSprites;

	/// <summary>
	/// Kept for OnClickRanker, which reads the opponent's user ID from it.
	/// </summary>
	[NonSerialized]
	public LeagueHistoryData dataBuffer;

    League _league;

	Color WinnerArrowColor = Color.green;
	Color LoserArrowColor = Color.red;
	
	public void Start()
	{
		EloDiffText.font = LanguageManager.Instance.GetUINumberFont();
		OpponentNickNameText.font = LanguageManager.Instance.GetUIStringFont();
		OpponentAccrueRunestoneText.font = LanguageManager.Instance.GetUIStringFont();
		PassedTimeText.font = LanguageManager.Instance.GetUIStringFont();
		BattleResultText.font = LanguageManager.Instance.GetUIStringFont();
	}

    /// <summary>
    /// Must run before OnClickRanker, which uses the stored league and data.
    /// </summary>
    public void Initialize(League league, LeagueHistoryData data)
    {
        _league = league;
        dataBuffer = data;

        // Any state other than WIN is shown as a loss.
        if (data.State == LEAGUE_BATTLE_RESULT_STATE.WIN)
		{
			BattleResultText.text = LanguageManager.Instance.ConvertStringInLanguage("str_win");
			BattleResultDirecitonalImage.sprite = ResultWinSprites;
			BattleResultDirecitonalImage.color = WinnerArrowColor;
			BattleResultText.color = new Color32(180, 247, 100, 255);
		}
		else
		{
			BattleResultText.text = LanguageManager.Instance.ConvertStringInLanguage("str_lose");
			BattleResultDirecitonalImage.sprite = ResultLoseSprites;
			BattleResultDirecitonalImage.color = LoserArrowColor;
			BattleResultText.color = new Color32(117, 212, 255, 255);
		}
		
		EloDiffText.text = data.ELODiff.ToString();
		OpponentNickNameText.text = data.OpponentNickName;
		OpponentAccrueRunestoneText.text = data.OpponentAccrueRunstone.BigNumberToString();

		// Time of 3600 or more shows whole hours, above 60 shows whole minutes, and otherwise
		// whole seconds. So 7300 gives 2 hours, 90 gives 1 minute, and exactly 60 gives 60
		// seconds.
		if(data.PassedTime >= 3600)
			PassedTimeText.text = string.Format(LanguageManager.Instance.ConvertStringInLanguage("passed_time_hour"), (int)Math.Floor(data.PassedTime/3600));
		else if(data.PassedTime > 60)
			PassedTimeText.text = string.Format(LanguageManager.Instance.ConvertStringInLanguage("passed_time_minute"), (int)Math.Floor(data.PassedTime/60));
        else
			PassedTimeText.text = string.Format(LanguageManager.Instance.ConvertStringInLanguage("passed_time_second"), (int)Math.Floor(data.PassedTime));
	}
	
	public void OnClickRanker()
	{
		UISoundController.Play(UISoundType.Tab);

		// Requests the opponent's details with the league ID and the opponent's user ID. On
		// success it pushes a party info dialog to the front of the dialog stack.
		APIHelper.ShowOpponentUserDetailInfo(_league.Id, dataBuffer.UserID, json =>
		{
			var dataPartyInfo = new DialogDataPartyInfo(json, false);
			DialogManager.Instance.PushFirst(dataPartyInfo);
		}, json =>
		{
		});
	}
}
