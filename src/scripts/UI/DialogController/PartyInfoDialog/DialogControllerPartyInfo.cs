/*
 * Shows another player's profile and party from a server JSON reply. Build reads the "result"
 * object, writes the nickname and one of two record formats, and fills one hero slot for each hero
 * in the "hero_party" array.
 */
using Boomlagoon.JSON;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerPartyInfo : DialogController
{
    public Text UserNameText;
    public Text UserLeagueDataText;
    public HeroSlot[] HeroSlots;
    private Transform _transform;
    private StringBuilder sb;

    private DialogDataPartyInfo _data;

    protected override void Awake()
    {
        base.Awake();
        // A single builder is created once and reused by every Build; its Length is set to zero
        // before each use.
        sb = new StringBuilder();
    }

    public override void Build(DialogData data)
    {
        if (data is DialogDataPartyInfo == false)
        {
            UnityEngine.Debug.LogError("Invalid dialog data!");
            return;
        }

        _data = data as DialogDataPartyInfo;

        // All fields below are read from the "result" object of the stored reply.
        var json = _data.Json["result"].Obj;

        UserNameText.text = json["nickname"].Str;

        // Hall-of-fame entries show only games played (win + lose), wins and accrued rune stones;
        // other entries use the league format with elo and rank as well.
        if (_data.IsHOFBuffer)
        {
            sb.Length = 0;
            sb.Append(string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_ranking_battle_record", string.Empty), (int)json["win"].Number + (int)json["lose"].Number, (int)json["win"].Number));
            sb.Append(" ");
            sb.Append(string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_desc_accrue_rune_stone", string.Empty), StringUtil.BigNumberToString(json["accrue_rune_stone"].Number)));

            UserLeagueDataText.text = sb.ToString();
        }
        else
        {
            // The games-played argument is win + lose; for example, 12 wins and 8 losses give 20
            // games and 12 wins.
            UserLeagueDataText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_battle_record", string.Empty), (int)json["elo"].Number, (int)json["rank"].Number, (int)json["win"].Number +
                (int)json["lose"].Number, (int)json["win"].Number,
                StringUtil.BigNumberToString(json["accrue_rune_stone"].Number));
        }

        var userHeroes = json["hero_party"].Array;
        // Slots past the end of the hero array are hidden, and heroes beyond the slot count are
        // not shown. With 3 heroes and 5 slots, slots 0 to 2 are filled and slots 3 and 4 are
        // hidden.
        for (int i = 0; i < HeroSlots.Length; ++i)
        {
            if (i > userHeroes.Length - 1)
            {
                HeroSlots[i].gameObject.SetActive(false);
            }
            else
            {
                HeroSlots[i].gameObject.SetActive(true);

                var heroJson = userHeroes[i].Obj;
                HeroSlots[i].UpdateByJson(heroJson);
            }
        }

        return;
    }

    public void CloseButtonCallBack()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.PartyInfo);
    }
}
