/*
 * Drives the main game scene. Awake creates the StateController and finds the EventSystem. Start
 * initializes the UI panels before StateController and the navigation bars, then starts the game,
 * battle, screen-saver and tutorial managers and shows the post-login placement. Each frame,
 * hardware keys are handled: Home and Menu quit, while Escape either closes the top dialog or,
 * when none is open, asks to quit. OpenStartupPopups runs, at most once per controller, a
 * coroutine that shows daily popups in a fixed order: the cafe home, daily attendance, then an
 * advanced-compose result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Boomlagoon.JSON;
using static CSVData;
using Ignite.DataBind.Data;
using TapjoyUnity;

public class GameSceneController : SceneController
{
    public UIComponent DungeonUI;
    public UIComponent QuestUI;
    public UIComponent PartyUI;
    public UIComponent HeroUI;
    public UIComponent ArtifactUI;
    public UIComponent ShopUI;
    public UIComponent AdventureUI;
    public UIComponent LeagueUI;
    public UIComponent BottomNavigation;
    public UIComponent PlayerProperty;
    public UIComponentTopNavigation topNavigation;

    public StageProcessivityController StageProcessivity;

    public AudioSource UiSound;

    /// <summary>
    /// Guards OpenStartupPopups so that the startup coroutine is started at most once.
    /// </summary>
    bool startupPopupsOpened;
    public bool isSceneLoadedComplete = false;
    private EventSystem eventSystem;


    public StateController StateController { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        StateController = new StateController();
        eventSystem = FindObjectOfType<EventSystem>();
    }
        
    /// <summary>
    /// Regaining focus can bring back the system navigation bar, so it is hidden again in
    /// full-screen mode.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus && CanvasController.FullScreen)
        {
            DisableSystemUI.DisableNavUI();
        }
    }

    protected override void Start()
    {
        base.Start();

        ResourceManager resourceManageInstance = Singleton.Normal<ResourceManager>.Instance;

        // Stage progress is initialized before the UI panels that may read it.
        StageProcessivity.initialize();

        BottomNavigation.Initialize();
        ArtifactUI.Initialize();
        QuestUI.Initialize();
        DungeonUI.Initialize();
        PartyUI.Initialize();
        HeroUI.Initialize();
        ShopUI.Initialize();
        AdventureUI.Initialize();
        LeagueUI.Initialize();

        // StateController is initialized only after every panel it switches between has been
        // initialized.
        StateController.Initialize();

        topNavigation.Initialize();
        PlayerProperty.Initialize();

        Singleton.MonoBehaviour<MainGameManager>.Instance.SetGameStart();
        Singleton.MonoBehaviour<BattleManager>.Instance.Initialize();

        Singleton.MonoBehaviour<ScreenSaverPopUpManager>.Instance.Initialize();

        if (CanvasController.FullScreen)
        {
            DisableSystemUI.DisableNavUI();
        }

        Singleton.MonoBehaviour<TutorialManager>.Instance.Initialize();
        Singleton.MonoBehaviour<Analytics>.Instance.AnalyticsFlag(Analytics.Flag.EnterStage);

        AdvertisementManager adMgr = Singleton.Normal<AdvertisementManager>.Instance;
        // The flag is set at the end of Start, so it reads true only after all managers above have
        // been initialized.
        isSceneLoadedComplete = true;
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlacementAfterLogin.ShowContent();
    }

    void Update()
    {
        UpdateInput();
    }

    void TapjoyPlacementAppClose()
    {
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlacementAppClose.IsContentAvailable())
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlacementAppClose.ShowContent();
        }
    }

    void UpdateInput()
    {
        // Keys are ignored while the EventSystem is disabled, for example while input is blocked.
        if (!eventSystem.enabled) return;

        if (Input.GetKey(KeyCode.Home))
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.ApplicationQuit();
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            // With no dialog open, Escape offers the app-close placement when content is available
            // and pushes a quit confirmation whose OK button calls Application.Quit.
            if (Singleton.Normal<DialogManager>.Instance.IsEmpty)
            {
                TapjoyPlacementAppClose();
                DialogDataConfirm quitConfirm = new DialogDataConfirm(string.Empty,
                Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("game_quit_confirm"),
                delegate ()
                {
                    Application.Quit();
                });
                Singleton.Normal<DialogManager>.Instance.PushFirst(quitConfirm);
                Singleton.MonoBehaviour<MainGameManager>.Instance.ApplicationQuit();
            }
            else if (Singleton.Normal<DialogManager>.Instance.CurrentDialog.IsHolding == false)
            {
                Singleton.Normal<DialogManager>.Instance.PopWithBackButton();
            }

        }
        else if (Input.GetKey(KeyCode.Menu))
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.ApplicationQuit();
        }
    }

    public void OpenStartupPopups()
    {
        if (startupPopupsOpened) return;

        startupPopupsOpened = true;

        StartCoroutine(DoOpenStartupPopups());
    }

    IEnumerator DoOpenStartupPopups()
    {
        // A player with fewer than 5 on the STAGE_WORLD_1 achievement waits 300 seconds before any
        // startup popup appears.
        if ( Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[AchievementData.TYPE.STAGE_WORLD_1] < 5 ) 
        {
            yield return new WaitForSeconds( 300 );
        }

        OpenNaverCafeHome();

        string lastAttendCloseTime = PlayerPrefs.GetString(ConstantValue.LastAttendCloseTime, string.Empty);
        // Attendance counts as already handled when the stored close time falls on today's server
        // date. An empty stored value means it has not been handled.
        bool alreadyAttended = !string.IsNullOrEmpty(lastAttendCloseTime) && DateTime.Parse(lastAttendCloseTime).Date == ServerTime.Now.Date;
        if (!alreadyAttended)
        {
            Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataDailyAttendance(null));
        }
        // 다일 어텐다스 닫힐떄까지 대기
        while (Singleton.Normal<DialogManager>.Instance.CurrentDialog != null && Singleton.Normal<DialogManager>.Instance.CurrentDialog.DialogType == DialogType.DailyAttendance)
        {
            yield return null;
        }

        JSONObject data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AdvancedComposeData;
        JSONArray usedComposeIds = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.UsedComposeIds;
        if (data != null && usedComposeIds.Length > 0)
        {
            IEnumerable<EquipmentItemContext> equipItemContexts = EquipmentService.GetAdvancedComposeResultEquipments(data);
            // The first two entries of usedComposeIds are read as the rate and the equipment level
            // for the result dialog.
            int rate = (int)usedComposeIds[0].Number;
            int equipLevel = (int)usedComposeIds[1].Number;
            DialogDataEquipmentAdvancedCompose composeData = new DialogDataEquipmentAdvancedCompose(rate, equipLevel, equipItemContexts);
            Singleton.Normal<DialogManager>.Instance.PushFirst(composeData);
        }
    }

    /// <summary>
    /// Opens the cafe home through GLink at most once per server date. The time it was opened is
    /// stored, and later calls on the same date return early.
    /// </summary>
    void OpenNaverCafeHome()
    {
        string lastCafeDailyNoticeOpenDateText = PlayerPrefs.GetString(ConstantValue.DailyNoticeTime, string.Empty);
        if (!string.IsNullOrEmpty(lastCafeDailyNoticeOpenDateText)) 
        {
            if( System.DateTime.Parse( lastCafeDailyNoticeOpenDateText ).Date == ServerTime.Now.Date)
            {
                return;
            }
        }
        GLink.sharedInstance().executeHome();
        PlayerPrefs.SetString( ConstantValue.DailyNoticeTime, ServerTime.Now.ToString() );
    }
}
