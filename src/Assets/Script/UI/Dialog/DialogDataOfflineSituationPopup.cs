using System;
using UnityEngine;
using static CSVData;

public class DialogDataOfflineSituationPopup : DialogData
{
    /// <summary>
    /// The language manager and the time fields are set before the Set* calls, which read them.
    /// </summary>
    public DialogDataOfflineSituationPopup(double passBySecond, double battleGoldText, double questGoldText, Action callback = null) : base(DialogType.OfflineSituationPopup)
    {
        _languageManager = Singleton.Normal<LanguageManager>.Instance;

        QuestGoldText = questGoldText;
        BattleGoldText = battleGoldText;

        // Fractional seconds are dropped by the int cast.
        TimeSpan timeSpan = new TimeSpan(0, 0, (int)passBySecond);

        // For example, 3725 seconds gives PassByHour 1 and PassByMinute 2, with seconds discarded.
        PassByHour = (int)timeSpan.TotalHours; // 몇시간 지났는지를 체크해서
        // With at least an hour, this is the minutes within the hour. Otherwise it is the total
        // minutes, 0–59. For example, 1500 seconds gives 25.
        PassByMinute = PassByHour > 0 ? timeSpan.Minutes : (int)timeSpan.TotalMinutes; // 몇분지났는지를 체크해서

        Callback = callback; //< 버튼 클릭시 콜백 함수

        SetMainTitle(); // < 메인 타이틀 셋팅      

        SetGoldPanelText(); //< 끊임없이 번 골드 문구 셋팅

        SetDescriptionByNormal(); //< 일반 플레이어의 오프라인 정보를 표시해주는 메시지

    }

    public string MainTitle { get; private set; }
    public string Message { get; private set; } //< 시간 정보 메시지
    public string GoldTitle { get; private set; } //< GoldTitle 텍스트
    public string QuestGoldDescText { get; private set; } //< QuestGoldDescText 텍스트
    public string BattleGoldDescText { get; private set; } //< BattleGoldDescText 텍스트
    public double QuestGoldText { get; private set; } //< 퀘스트 골드 벨류
    public double BattleGoldText { get; private set; } //< 전투 골드 밸류
    public int PassByHour { get; private set; } //< 몇시간 지났는지
    public int PassByMinute { get; private set; } //< 몇분지났는지
    public Action Callback { get; private set; }

    private LanguageManager _languageManager;

    private void SetMainTitle()
    {
        MainTitle = _languageManager.ConvertStringInLanguage("offline_gold_advance_title");
        BattleGoldDescText = _languageManager.ConvertStringInLanguage("offline_battle_gold_earn", "Battle gold earned : ");
        QuestGoldDescText = _languageManager.ConvertStringInLanguage("offline_quest_gold_earn", "Quest gold earned : ");
    }

    private void SetGoldPanelText()
    {
        GoldTitle = _languageManager.ConvertStringInLanguage("offline_gold_title");
    }

    //< 일반 플레이어의 오프라인 정보를 표시해주는 메시지
    private void SetDescriptionByNormal()
    {
        // The hour format takes {0} hours and {1} minutes, and the minute format takes {0} only.
        // Under a minute offline, it shows 0 minutes.
        if (PassByHour > 0)
            Message = string.Format(
                _languageManager.ConvertStringInLanguage("str_message_hour_minute_offline_gold_popup"),
                PassByHour, PassByMinute);
        else
            Message = string.Format(
                _languageManager.ConvertStringInLanguage("str_message_minute_offline_gold_popup"),
                PassByMinute);
    }
}
