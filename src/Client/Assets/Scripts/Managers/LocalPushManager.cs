/*
 * Schedules local notifications for dungeon and league ticket recovery, adventure completion,
 * earned gold and a come-back reminder, keeping one pending notification per kind. Each kind's id
 * is kept in a field and in PlayerPrefs, with -1 meaning none, so a later call or a later session
 * can cancel the previous notification before scheduling its replacement. Initialize must run
 * first to load those ids. Titles and messages come from LanguageManager, so its string table must
 * already be loaded.
 */
using UnityEngine;
using SA.Pattern;
using SA.Android;

public class LocalPushManager : Singleton.Normal<LocalPushManager> {
    /// <summary>
    /// Last scheduled notification id for each kind, or -1 when none is stored. Initialize loads
    /// them, and the matching Set method overwrites them.
    /// </summary>
    private int _dungeonTicketRecoverPushID;
    private int _leagueTicketRecoverPushID;
    private int _adventrueFinishPushID;
    private int _earningGoldPushID;
    private int _comeBackPushID;

    public void Initialize()
    {
        // On Android, all pending local notifications are cancelled and the app badge is reset to
        // 0 through the plugin. After that, the saved ids below are still loaded.
        if (Application.platform == RuntimePlatform.Android)
        {
            SA.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
            PluginControl.GetIgniteClass().CallStatic("SetBadge", PluginControl.GetCurrentContext(), 0);
        }

        _dungeonTicketRecoverPushID = PlayerPrefs.GetInt(ConstantValue.DungeonTicketRecoverPushIDKey, -1);
        _leagueTicketRecoverPushID = PlayerPrefs.GetInt(ConstantValue.LeagueTicketRecoverPushIDKey, -1);
        _adventrueFinishPushID = PlayerPrefs.GetInt(ConstantValue.AdventureFinishPushIDKey, -1);
        _earningGoldPushID = PlayerPrefs.GetInt(ConstantValue.EarningGogldPushIDKey, -1);
        _comeBackPushID = PlayerPrefs.GetInt(ConstantValue.ComeBackPushIDKey, -1);
    }

    public void SetDungeonTicketRecovor(double time)
    {
        // When muted, this returns before cancelling, so an earlier scheduled notification stays
        // pending.
        if (PlayerPrefsX.GetBool("push_mute")) return;

        if (_dungeonTicketRecoverPushID != -1)
            UM_NotificationController.Instance.CancelLocalNotification(_dungeonTicketRecoverPushID);

        // time is truncated to an int delay, e.g. 90.7 becomes 90. The new id is saved at once so
        // a restart can still cancel it.
        _dungeonTicketRecoverPushID = UM_NotificationController.Instance.ScheduleLocalNotification(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_complete_push_title"), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("dungeon_ticket_recovored"), (int)time);
        PlayerPrefs.SetInt(ConstantValue.DungeonTicketRecoverPushIDKey, _dungeonTicketRecoverPushID);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses the same cancel-then-reschedule steps as the dungeon ticket, with the
    /// adventure-complete message.
    /// </summary>
    public void SetAdventureFinish(double time)
    {
        if (PlayerPrefsX.GetBool("push_mute")) return;

        if (_adventrueFinishPushID != -1)
            UM_NotificationController.Instance.CancelLocalNotification(_adventrueFinishPushID);

        _adventrueFinishPushID = UM_NotificationController.Instance.ScheduleLocalNotification(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_complete_push_title"), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_complete_push_desc"), (int)time);
        PlayerPrefs.SetInt(ConstantValue.AdventureFinishPushIDKey, _adventrueFinishPushID);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses the same cancel-then-reschedule steps as the dungeon ticket, with the league ticket
    /// message and the shared adventure title.
    /// </summary>
    public void SetLeagueTicketRecovor(double time)
    {
        if (PlayerPrefsX.GetBool("push_mute")) return;

        if (_leagueTicketRecoverPushID != -1)
            UM_NotificationController.Instance.CancelLocalNotification(_leagueTicketRecoverPushID);

        _leagueTicketRecoverPushID = UM_NotificationController.Instance.ScheduleLocalNotification(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_complete_push_title"), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_ticket_recovored"), (int)time);
        PlayerPrefs.SetInt(ConstantValue.LeagueTicketRecoverPushIDKey, _leagueTicketRecoverPushID);
        PlayerPrefs.Save();
    }

    public void SetComeBackPush()
    {
        if (UM_NotificationController.Instance == null) return;

        if (_comeBackPushID != -1)
            UM_NotificationController.Instance.CancelLocalNotification(_comeBackPushID);

        // Unlike the ticket and adventure methods, the old notification is cancelled before the
        // mute check, so muting still removes a pending reminder. The delay is a fixed constant,
        // not a parameter.
        if (PlayerPrefsX.GetBool("push_mute")) return;

        _comeBackPushID = UM_NotificationController.Instance.ScheduleLocalNotification(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("come_back_push_title"), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("come_back_push_desc"), ConstantValue.ComeBackPushWaitingTime);
        PlayerPrefs.SetInt(ConstantValue.ComeBackPushIDKey, _comeBackPushID);
        PlayerPrefs.Save();
    }

    public void SetEarnGoldPush(double amount)
    {
        if (UM_NotificationController.Instance == null) return;

        if (_earningGoldPushID != -1)
            UM_NotificationController.Instance.CancelLocalNotification(_earningGoldPushID);

        // Cancels before the mute check, as in SetComeBackPush, so each call replaces or clears
        // the previous gold notification.
        if (PlayerPrefsX.GetBool("push_mute")) return;

        // amount is shortened by StringUtil.BigNumberToString and inserted into the {0}
        // placeholder of the message.
        _earningGoldPushID = UM_NotificationController.Instance.ScheduleLocalNotification(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("earn_gold_from_monster_title"), string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("earn_gold_from_monster"), StringUtil.BigNumberToString(amount)), ConstantValue.EarningGoldPushWaitingTime);
        PlayerPrefs.SetInt(ConstantValue.EarningGogldPushIDKey, _earningGoldPushID);
        PlayerPrefs.Save();
    }
}
