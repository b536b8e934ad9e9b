/*
 * Carries a cutscene request to DialogControllerCutScene: the event name whose CSV rows are
 * played, finish and optional skip callbacks, and an AlreadyOnPlay flag that stops a second Build
 * from replaying it.
 */
using System;
using UnityEngine;

public class DialogDataCutScene : DialogData
{
    public bool AlreadyOnPlay;

    public DialogDataCutScene(BattleState battle, string eventName, Action finish, Action skip = null) : base(DialogType.CutsceneEvent)
    {
        Battle = battle;
        EventName = eventName;
        OnFinish = finish;
        OnSkip = skip;
    }

    public BattleState Battle { get; private set; }
    public string EventName { get; private set; }
    public Action OnFinish { get; private set; }
    public Action OnSkip { get; private set; }
}
