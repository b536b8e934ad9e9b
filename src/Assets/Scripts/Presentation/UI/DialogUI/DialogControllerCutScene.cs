/*
 * Plays a scripted cutscene on top of a battle as a dialog. Build accepts CutsceneEvent data,
 * marks it as playing, broadcasts CutsceneStarted and starts EventSequence. For each event row
 * from CSVData, taken in list order, the sequence waits for the row's trigger, then freezes game
 * time and character animation while the row's dialog lines are typed out one character at a time.
 * It then restores time and runs the row's end action. One button, WholeCutsceneButton, speeds up
 * typing while a line is being written and advances to the next line once the line is done. After
 * the last row Data.OnFinish runs; OnClose stops every coroutine and broadcasts CutsceneEnded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerCutScene : DialogController
{
    /// <summary>
    /// Index 0 is the left portrait and index 1 the right, so the LEFT, RIGHT and BOTH cases need
    /// at least two entries.
    /// </summary>
    public Image[] PortraitImages;
    public Text ConversationText;
    public Image DialongTouchPanel;
    public Image EventTouchPanel;
    public GameObject ConversationSet;
    public GameObject NextButton;
    public Button WholeCutsceneButton;

    public DialogDataCutScene Data;
    private IEnumerator _currentEventCheckRoutine;

    /// <summary>
    /// Typing speeds in characters per real second: 20 gives 0.05 s per character and 120 gives
    /// about 0.0083 s.
    /// </summary>
    private const float DialogMaxSpeed = 120f;
    private const float DialogNormalSpeed = 20f;
    /// <summary>
    /// Length of the boost, counted in the elapsed-time units that SpeedLerpSequence accumulates.
    /// </summary>
    private const float DialogBoostTime = 1f;
    private float currentCutSceneSpeed = DialogNormalSpeed;

    /// <summary>
    /// Each press of the button during typing passes a fresh SpeedLerpSequence through Reapply on
    /// this wrapper.
    /// </summary>
    private UniqueCoroutine UniqueSpeedLerpSequence = new UniqueCoroutine();

    protected override void Start()
    {
        base.Start();
        IsHolding = true;
        // Neither touch panel takes raycasts until a conversation or an end event switches one of
        // them on.
        EventTouchPanel.raycastTarget = DialongTouchPanel.raycastTarget = false;
    }

    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.CutsceneEvent)
            return;

        Data = data as DialogDataCutScene;

        // Calling Build again with the same data object returns here, so one data item never
        // starts two sequences.
        if (Data.AlreadyOnPlay)
            return;
        Data.AlreadyOnPlay = true;

        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.CutsceneStarted);
        StartCoroutine(EventSequence());
        ConversationSet.SetActive(false);
    }

    public override void OnClose()
    {
        base.OnClose();
        StopAllCoroutines();
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.CutsceneEnded);
    }

    /// <summary>
    /// Rows run strictly one after another. A condition type not listed in the switch starts the
    /// conversation at once. WAIT_FOR_TIME waits in scaled seconds, so it only counts down while
    /// Time.timeScale is above zero.
    /// </summary>
    private IEnumerator EventSequence()
    {
        List<CSVData.CutSceneEventData> events = Singleton.Normal<CSVData>.Instance.GetCutsceneEventDatas(Data.EventName);

        for (int i = 0, cnt = events.Count; i < cnt; ++i)
        {
            CSVData.CutSceneEventData curEvent = events[i];

            switch (curEvent.ConditionType)
            {
                case CSVData.CutSceneEventData.EVENT_CONDITION_TYPE.BATTLE_START:
                    yield return StartCoroutine(CheckEventBattleStart(curEvent));
                    break;

                case CSVData.CutSceneEventData.EVENT_CONDITION_TYPE.PLAYER_PARTY_ELIMINATED:
                    yield return StartCoroutine(CheckForPlayerPartyEliminated(curEvent));
                    break;

                case CSVData.CutSceneEventData.EVENT_CONDITION_TYPE.WAIT_FOR_TIME:
                    yield return new WaitForSeconds(Convert.ToSingle(curEvent.ConditionParam));
                    break;
            }

            yield return StartCoroutine(StartConversationEvent(curEvent));
            ProcessEndEvent(curEvent);
        }

        // Reached only when every row has finished; if OnClose stops the coroutines first,
        // OnFinish is not called.
        Data.OnFinish();
    }

    /// <summary>
    /// Polls once per frame until the IsInConflict observer delivers true, then unsubscribes so the
    /// handler does not outlive the wait.
    /// </summary>
    private IEnumerator CheckEventBattleStart(CSVData.CutSceneEventData curEvent)
    {
        var battleManager = Singleton.MonoBehaviour<BattleManager>.Instance;

        bool isInConflict = false;

        ObjectObs<bool>.StateChangeHandler ConflictEndHandler = val =>
        {
            isInConflict = val;
        };

        battleManager.IsInConflict.Subscribe(gameObject, ConflictEndHandler);

        while (!isInConflict)
            yield return null;

        battleManager.IsInConflict.DeSubscribe(gameObject, ConflictEndHandler);
        yield return null;
    }

    /// <summary>
    /// Same pattern as the battle-start check, but driven by the PlayerPartyEliminated
    /// notification. The observer is deleted after the flag flips.
    /// </summary>
    private IEnumerator CheckForPlayerPartyEliminated(CSVData.CutSceneEventData curEvent)
    {
        bool eliminated = false;

        NotificationCenter.UpdateDelegator result = () => eliminated = true;

        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerPartyEliminated, result);

        while (!eliminated)
            yield return new WaitForEndOfFrame();

        Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.PlayerPartyEliminated, result);

        yield return null;
    }

    private IEnumerator StartConversationEvent(CSVData.CutSceneEventData curEvent)
    {
        // A time scale of zero stops scaled time. Character animation is slowed separately, and
        // typing uses real-time waits so it keeps running.
        Time.timeScale = 0;
        Singleton.MonoBehaviour<BattleManager>.Instance.SetCharacterAnimationScale(0f);

        ConversationSet.SetActive(true);

        // The dialog panel takes touches during the conversation; ProcessEndEvent swaps this back.
        EventTouchPanel.raycastTarget = false;
        DialongTouchPanel.raycastTarget = true;

        var dialogDatas = Singleton.Normal<CSVData>.Instance.GetCutSceneDialogDatas(curEvent.DialogsDataKey);

        // Each line runs to completion, including waiting for the player's press, before the next
        // one starts.
        for (int i = 0; i < dialogDatas.Count; ++i)
        {
            yield return ProcessConverSationEvent(dialogDatas[i]);
        }

        ConversationSet.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Shows one localized line with its portraits, types it out and waits for the button. In the
    /// BOTH cases the focused side is drawn white and the other side half grey.
    /// ImageResourceKeys[0] is used for the left portrait and [1] for the right, while the
    /// single-side cases both read [0]. An enum value not listed leaves the portraits as the
    /// previous line set them.
    /// </summary>
    private IEnumerator ProcessConverSationEvent(CSVData.CutSceneEventDialogData data)
    {
        NextButton.gameObject.SetActive(false);
        ConversationText.text = string.Empty;
        var str = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(data.DialogStringKey, string.Empty).ToCharArray();

        switch (data.ActivatedImageType)
        {
            case CSVData.CutSceneEventDialogData.APPEAR_CHARACTER_IMAGE_POS.NONE:
                for (int i = 0; i < PortraitImages.Length; ++i)
                {
                    PortraitImages[i].gameObject.SetActive(false);
                }
                break;

            case CSVData.CutSceneEventDialogData.APPEAR_CHARACTER_IMAGE_POS.LEFT:
                PortraitImages[0].gameObject.SetActive(true);
                PortraitImages[0].sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.ImageResourceKeys[0]);
                PortraitImages[0].color = Color.white;
                PortraitImages[1].gameObject.SetActive(false);
                break;

            case CSVData.CutSceneEventDialogData.APPEAR_CHARACTER_IMAGE_POS.RIGHT:
                PortraitImages[1].gameObject.SetActive(true);
                PortraitImages[1].sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.ImageResourceKeys[0]);
                PortraitImages[1].color = Color.white;
                PortraitImages[0].gameObject.SetActive(false);
                break;

            case CSVData.CutSceneEventDialogData.APPEAR_CHARACTER_IMAGE_POS.BOTH_LEFT_FOCUSED:
                PortraitImages[0].gameObject.SetActive(true);
                PortraitImages[0].sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.ImageResourceKeys[0]);
                PortraitImages[0].color = Color.white;

                PortraitImages[1].gameObject.SetActive(true);
                PortraitImages[1].sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.ImageResourceKeys[1]);
                PortraitImages[1].color = new Color(0.5f, 0.5f, 0.5f);
                break;

            case CSVData.CutSceneEventDialogData.APPEAR_CHARACTER_IMAGE_POS.BOTH_RIGHT_FOCUSED:
                PortraitImages[1].gameObject.SetActive(true);
                PortraitImages[1].sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.ImageResourceKeys[1]);
                PortraitImages[1].color = Color.white;

                PortraitImages[0].gameObject.SetActive(true);
                PortraitImages[0].sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.ImageResourceKeys[0]);
                PortraitImages[0].color = new Color(0.5f, 0.5f, 0.5f);
                break;
        }

        var bulider = new StringBuilder();

        // Listeners are cleared before adding, so presses on earlier lines cannot leave stacked
        // handlers behind.
        WholeCutsceneButton.onClick.RemoveAllListeners();
        WholeCutsceneButton.onClick.AddListener(() =>
        {
            StartCoroutine(UniqueSpeedLerpSequence.Reapply(this, SpeedLerpSequence()));
        });

        // The delay is read again for every character, so a boost takes effect mid-line. At speed
        // 20, a 40-character line takes about 2 s.
        for (int i = 0; i < str.Length; ++i)
        {
            bulider.Append(str[i]);
            ConversationText.text = bulider.ToString();
            yield return new WaitForSecondsRealtime(1 / currentCutSceneSpeed);
        }

        NextButton.gameObject.SetActive(true);
        // A press during this half-second still reaches the boost listener, not the advance
        // listener.
        yield return new WaitForSecondsRealtime(0.5f);

        bool WantNext = false;

        WholeCutsceneButton.onClick.RemoveAllListeners();
        WholeCutsceneButton.onClick.AddListener(() =>
        {
            WantNext = true;
        });

        // WaitForEndOfFrame keeps firing while timeScale is 0, so this loop still checks the flag
        // every frame.
        while (!WantNext)
            yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Time and animation are restored before the end action runs, and the event panel takes
    /// touches again. BATTLE_END does nothing here, and null entries in the cooltime loops are
    /// skipped.
    /// </summary>
    private void ProcessEndEvent(CSVData.CutSceneEventData data)
    {
        Time.timeScale = 1;
        Singleton.MonoBehaviour<BattleManager>.Instance.SetCharacterAnimationScale(1f);
        EventTouchPanel.raycastTarget = true;
        DialongTouchPanel.raycastTarget = false;

        switch (data.CutsceneEndEventType)
        {
            case CSVData.CutSceneEventData.CUT_SCENE_END_EVENT_TYPE.BATTLE_END:
                break;

            case CSVData.CutSceneEventData.CUT_SCENE_END_EVENT_TYPE.PLAYER_PARTY_COOLTIME_ZERO:
                var list = Singleton.MonoBehaviour<BattleManager>.Instance.PlayerInstances;

                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i] != null)
                    {
                        list[i].SetCoolTimeZero();
                    }
                }
                break;

            case CSVData.CutSceneEventData.CUT_SCENE_END_EVENT_TYPE.PLAYER_FIRST_SKILL_START:
                Singleton.MonoBehaviour<BattleManager>.Instance.ActivatePlayerSkill(PlayerSkill.TYPE.INTROTHUNDER, true);
                break;

            case CSVData.CutSceneEventData.CUT_SCENE_END_EVENT_TYPE.ENEMY_PARTY_COOLTIME_ZERO:
                var list2 = Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances;

                for (int i = 0; i < list2.Count; ++i)
                {
                    if (list2[i] != null)
                    {
                        list2[i].SetCoolTimeZero();
                    }
                }
                break;

            case CSVData.CutSceneEventData.CUT_SCENE_END_EVENT_TYPE.OVERLAY_TUTORIAL_PLAYERSKILL:
                var dialog = new DialogDataOverlayTutorial(DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE.LIGHTINING);
                // PushFirst places the tutorial overlay at the front of the dialog queue.
                Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
                break;
        }
    }

    public void OnClickSkipButton()
    {
        UISoundController.Play(UISoundType.Button);

        if (Data.OnSkip != null)
            Data.OnSkip();

        // Time is restored here because a skip can arrive mid-conversation, while timeScale is
        // still 0.
        Time.timeScale = 1;
        Singleton.MonoBehaviour<BattleManager>.Instance.SetCharacterAnimationScale(1f);

        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.CutsceneEvent);
    }

    /// <summary>
    /// Jumps to 120, then each frame lerps the current speed toward 20 by elapsed/1. Because the
    /// lerp starts from the value already reduced, the decay is faster than linear. With
    /// fixedDeltaTime 0.02, the speed goes 120, then 118, then 114.08, and so on. Elapsed adds
    /// fixedDeltaTime per frame rather than real frame time, so the boost lasts about 50 frames
    /// whatever the frame rate, and it ends near 20 rather than exactly on it.
    /// </summary>
    private IEnumerator SpeedLerpSequence()
    {
        currentCutSceneSpeed = DialogMaxSpeed;
        float elapsedTime = 0f;

        while (elapsedTime < DialogBoostTime)
        {
            currentCutSceneSpeed = Mathf.Lerp(currentCutSceneSpeed, DialogNormalSpeed, elapsedTime / DialogBoostTime);
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
