/*
 * Runs the battle scene as a singleton. Its spawn methods fill PlayerInstances and EnemyInstances
 * with characters, Update ticks them every frame, and a step ends when one side has no living
 * members. Initialize picks the BattleState and must run before Update does anything; end-of-step
 * callbacks go through one delayed-coroutine slot, so at most one is pending at a time. Character
 * events enter a pending linked list through ReceiveEvent, move to a queue once their wait time
 * has run out, and are consumed by ProcessEvents in the same Update. The same two lists also feed
 * party-wide buffs and skill cast conditions, which turn them into target lists.
 */
using UnityEngine;
using ValueTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ER;
using ER.ScriptWizard;

public class BattleManager : Singleton.MonoBehaviour<BattleManager> {
	/// <summary>
	/// Gates Update. It is false until Initialize runs and is reset by OnDisable, so a re-enabled
	/// manager idles until Initialize is called again.
	/// </summary>
	private bool isInitalized = false;
    public delegate void StageEventHandler(int stage, bool isPlayerWin);

    #region Check Point Adding

    /// <summary>
    /// Starts with an empty handler, so it is never null. It is raised only from EndStep, in Normal
    /// mode, on the step equal to ConstantValue.StageChangingRequireStep, and passes true when the
    /// enemy party was wiped out.
    /// </summary>
    public event StageEventHandler StepEndEvent = (stage, e) => { };

    #endregion

    /// <summary>
    /// Size of the player position arrays. Spawning and step moves index them by party slot, so a
    /// party larger than this would read past them.
    /// </summary>
    public const int MaxHeroPartyCount = 5;

    /// <summary>
    /// Entries may be null and are null-checked at most use sites; ProcessEvents prunes nulls only
    /// from EnemyInstances.
    /// </summary>
    public List<CharacterBase> PlayerInstances = new List<CharacterBase>();
    public List<CharacterBase> EnemyInstances = new List<CharacterBase>();
    [SerializeField] private BackGroundControl _backGroundController;

    public Vector3[] _playerStartingPosition = new Vector3[MaxHeroPartyCount];
    /// <summary>
    /// Twenty slots, of which SetNextStepPosition writes only the first nine.
    /// </summary>
    public Vector3[] _enemyStartiongPosition = new Vector3[20];

    /// <summary>
    /// Target positions for the next step, slot i for party member i. Slot 0 is also the x origin
    /// for every enemy spawn.
    /// </summary>
    public Vector3[] _nextStepLinedUpPosition = new Vector3[MaxHeroPartyCount];

    private CameraController _cameraControl; public DamageFontGenerator DamageFontMaker;
    public UIAngelMove AngelMoving;

    private BattleState _currentBattleState;

    private PlayerSkillController _playerskills;

    private Queue<CharacterEvent> _eventQueue; //저장될 이벤트
    private LinkedList<CharacterEvent> _pendingEvnetList;   //보류 및 관리될 이벤트 리스트
    /// <summary>
    /// Reset in OnStepChange and counted up for each member sent to the next line-up; OnStageChage
    /// adds to it without resetting it.
    /// </summary>
    private int _arrivedCharacterCount;
    /// <summary>
    /// When true, Update returns at once, and OnSetInConflict restarts characters through
    /// StartEachStep instead of OnBattleStepStart.
    /// </summary>
    public bool StopBattle;

    /// <summary>
    /// The single pending delayed end-of-step call. OnCallDelayedFunction clears it after it fires,
    /// ChangeBattle stops and clears it, and every scheduling site checks that it is null first.
    /// </summary>
    private Coroutine _currentDelayedFunctionCall = null;
    /// <summary>
    /// Observable flag raised by OnSetInConflict and cleared by EndStep.
    /// </summary>
    public ObjectObs<bool> IsInConflict = new ObjectObs<bool>(false);

    /// <summary>
    /// Set when a side is wiped out or the battle changes, so the win/loss checks in Update fire
    /// once; OnSetInConflict and OnStepChange clear it for the next step.
    /// </summary>
    public bool IsBattleEnd{ set; get; }

	private void OnDisable()
	{
		isInitalized = false;
	}
    /// <summary>
    /// Must run before Update does any work. It builds the event containers, takes the camera
    /// controller from Camera.main and finds the damage-font and angel objects by tag; any of these
    /// throws if the object is missing.
    /// </summary>
    public void Initialize()
    {
		this.isInitalized = true;

        // Only the player list is cleared here; EnemyInstances keeps whatever it held.
        PlayerInstances.Clear();
        _eventQueue = new Queue<CharacterEvent>();
        _pendingEvnetList = new LinkedList<CharacterEvent>();

        _cameraControl = Camera.main.GetComponent<CameraController>();
        _cameraControl.Initialize();

        // A new background controller is instantiated from the prefab on every call and replaces
        // the serialized reference.
        GameObject c = GameObject.Instantiate(Resources.Load<GameObject>("prefabs/bg_control/bg_controller")) as GameObject;
        _backGroundController = c.GetComponent<BackGroundControl>();

        StopBattle = false;

        // The intro state is chosen for players with accrued stage below 5 who have no
        // passed_intro key. Everyone else starts in the normal state and gets the tip manager
        // initialized.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AccrueStage < 5
            && PlayerPrefs.HasKey("passed_intro") == false)
        {
            Debug.LogWarning(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AccrueStage + "스테이지여서 인트로 실행");
            _currentBattleState = new BattleStateIntro();

            #region Push Event

            // The sign-up notification is scheduled once, because deleting the key afterwards
            // keeps later runs from scheduling it again.
            if (PlayerPrefs.HasKey("is_first_signup"))
            {
                UM_NotificationController.Instance.ScheduleLocalNotification(
                    LanguageManagerExtension.ToLocalized("first_signup_present_title"),
                    LanguageManagerExtension.ToLocalized("first_signup_present_desc"),
                    ConstantValue.FirstSignupPresentPushWaitingTime
                );
                PlayerPrefs.DeleteKey("is_first_signup");
            }
            #endregion
        }
        else
        {
            _currentBattleState = new BattleStateNormal();

            Singleton.MonoBehaviour<TipManager>.Instance.Initialize();
        }

        _playerskills = PlayerSkillController.Create();

        DamageFontMaker = GameObject.FindWithTag("DamageFontGenerator").GetComponent<DamageFontGenerator>();

        // 천사 모션을 위한 초기화.
        AngelMoving = GameObject.FindWithTag("Angel").GetComponent<UIAngelMove>();
        AngelMoving.Initialize();

        DamageFontMaker.Initialize();

        // ResetCharacterPosition uses the camera and background controllers set up above. The
        // state's first-stage start runs only after the positions are reset.
        ResetCharacterPosition();
        _currentBattleState.OnBattleFirstStartStage();

        // Touches observed under this subject are forwarded to ScreenTouched, which passes them to
        // the coin effects.
        Singleton.Normal<NotificationCenter>.Instance.ObserveTouch(NotificationCenter.Subject.PlayerFirstSkillShot, ScreenTouched);
    }

    public CameraController GetCameraController()
    {
        return _cameraControl;
    }

    public BattleState GetCurrentBattle()
    {
        return _currentBattleState;
    }

    /// <summary>
    /// Tears down the running battle before swapping in targetBattleState. Active skills are
    /// deactivated, both parties removed, any pending delayed end-of-step call stopped so it can't
    /// fire into the new state, and queued events dropped.
    /// </summary>
    public void ChangeBattle(BattleState targetBattleState)
    {
        foreach (var skill in _playerskills.Skills)
        {
            if (skill.PlayerSkillState == PlayerSkill.State.ACTIVATED || skill.PlayerSkillState == PlayerSkill.State.ACTIVATE_ETERNAL)
            {
                skill.OnDeActivated();
            }
        }

        RemovePlayerPartMembers();
        RemoveEnemyPartyMembers();
        if (_currentDelayedFunctionCall != null)
        {
            // The coroutine was started on the Coroutiner singleton, so it has to be stopped there
            // too.
            Singleton.MonoBehaviour<Coroutiner>.Instance.StopCoroutine(_currentDelayedFunctionCall);
            _currentDelayedFunctionCall = null;
        }
        _pendingEvnetList.Clear();
        _eventQueue.Clear();

        // The old state is notified before it is replaced. IsBattleEnd is left true, so Update
        // won't judge a win or loss until the next step clears it.
        _currentBattleState.OnBattleChanged();
        _currentBattleState = targetBattleState;

        AngelMoving.FlyAway();
        IsBattleEnd = true;
        _cameraControl.OnStageChange();
    }

    /// <summary>
    /// Maps the current state's runtime type to the enum; any other state type, or null, gives
    /// NONE.
    /// </summary>
    public BattleState.Type GetCurrentBattleType()
    {
        BattleState.Type rtn = BattleState.Type.NONE;

        if (_currentBattleState is BattleStateNormal)
        {
            rtn = BattleState.Type.NORMAL;
        }
        else if (_currentBattleState is BattleStateDungeon)
        {
            rtn = BattleState.Type.DUNGEON;
        }
        else if (_currentBattleState is BattleStateLeague)
        {
            rtn = BattleState.Type.LEAGUE;
        }
        else if (_currentBattleState is BattleStateIntro)
        {
            rtn = BattleState.Type.INTRO;
        }

        return rtn;
    }

    /// <summary>
    /// Counts living members hostile to the given team. Passing ENEMY counts living
    /// PlayerInstances, and any other tag counts living EnemyInstances. Null entries are skipped.
    /// </summary>
    public int GetRemainigAliveHostile(CharacterBase.PartyTag oppositeTeam)
    {
        if (oppositeTeam == CharacterBase.PartyTag.ENEMY)
        {
            return PlayerInstances.Where(elem => elem != null && !elem.GetCharacterIsDead()).Count();
        }
        else
        {
            return EnemyInstances.Where(elem => elem != null && !elem.GetCharacterIsDead()).Count();
        }
    }

    /// <summary>
    /// Falls back to stage 1 with an error log when no state exists.
    /// </summary>
    public int GetCurrentStage()
    {
        if (_currentBattleState != null)
        {
            return _currentBattleState.GetStage();
        }
        Debug.LogError("Stage isn't loaded");
        return 1;
    }

    /// <summary>
    /// Steps exist only for BattleStateNormal; other states log an error and report 1.
    /// </summary>
    public int GetCurrentStep()
    {
        if (_currentBattleState != null && _currentBattleState is BattleStateNormal)
        {
            return (_currentBattleState as BattleStateNormal).GetStep();
        }
        Debug.LogError("Stage isn't loaded");
        return 1;
    }

    /// <summary>
    /// Per-frame order: check for a wiped-out player party, tick characters, skills, camera and
    /// background, release due events and process them, then check for a wiped-out enemy party.
    /// </summary>
    public void Update()
    {
        if(this.StopBattle || !this.isInitalized )
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        // True when no player-party member is alive, since GetRemainigAliveHostile(ENEMY) counts
        // living PlayerInstances.
        bool isPlayerWin = this.GetRemainigAliveHostile(CharacterBase.PartyTag.ENEMY) == 0;
        if (isPlayerWin && !IsBattleEnd)     //한 타입 배틀 파훼했을 때
        {
            IsBattleEnd = true;

            if (_currentDelayedFunctionCall == null)
            {
                // OnPlayerPartyExterminated runs 0.7 seconds later, unless a delayed call is
                // already pending.
                _currentDelayedFunctionCall = Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(OnCallDelayedFunction(0.7f, OnPlayerPartyExterminated));
            }
        }
        // Characters update in list order, players before enemies, and all before skills, camera
        // and background; null entries are skipped.
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null)
                PlayerInstances[i].DoUpdate(deltaTime);
        }
        for (int i = 0; i < EnemyInstances.Count; i++)
        {
            if (EnemyInstances[i] != null)
                EnemyInstances[i].DoUpdate(deltaTime);
        }

        if (_playerskills != null)
        {
            for (int i = 0; i < _playerskills.Skills.Count; i++)
            {
                _playerskills.Skills[i].OnUpdate(deltaTime);
            }
        }

        _cameraControl.OnUpdate(deltaTime);

        _backGroundController.OnUpdate(deltaTime);

        // Due events are queued first, so an event released this frame is handled by ProcessEvents
        // in the same frame.
        UpdatePendingList(deltaTime);
        ProcessEvents();

        // Skipped when the player party is already out or the step has ended, so at most one of
        // the two end callbacks is scheduled per frame.
        if (!isPlayerWin && !IsBattleEnd)
        {
            // PLAYER counts living EnemyInstances. Zero means the enemy party is gone, and
            // OnEnemyExterminated follows 0.3 seconds later.
            if (GetRemainigAliveHostile(CharacterBase.PartyTag.PLAYER) == 0)
            {
                IsBattleEnd = true;
                if (_currentDelayedFunctionCall == null)
                {
                    _currentDelayedFunctionCall = Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(OnCallDelayedFunction(0.3f, OnEnemyExterminated));
                }
            }
        }
    }


    /// <summary>
    /// Starts the fight for a step: it clears IsBattleEnd, raises IsInConflict, tells the state,
    /// then starts each character.
    /// </summary>
    public void OnSetInConflict()
    {
        IsBattleEnd = false;
        IsInConflict.Val = true;
        _currentBattleState.OnConflict();

        // With StopBattle set, characters get StartEachStep and the camera state is left alone.
        // Otherwise they get OnBattleStepStart and the camera switches to BATTLE.
        if (StopBattle)
        {
            for (int i = 0; i < PlayerInstances.Count; i++)
            {
                if(PlayerInstances[i] != null)
                    PlayerInstances[i].StartEachStep();
            }
            for (int i = 0; i < EnemyInstances.Count; i++)
            {
                EnemyInstances[i].StartEachStep();
            }
        }
        else
        {
            for (int i = 0; i < PlayerInstances.Count; i++)
            {
                if (PlayerInstances[i] == null)
                    continue;
                PlayerInstances[i].OnBattleStepStart();
            }
            for (int i = 0; i < EnemyInstances.Count; i++)
            {
                EnemyInstances[i].OnBattleStepStart();
            }

            _cameraControl.SetState(CameraState.Type.BATTLE);
        }
    }

    /// <summary>
    /// Moves living heroes to their next line-up slots and counts them in _arrivedCharacterCount.
    /// The camera is pointed at slot 0 shifted by ConstantValue.cameraDifference, with z at -10.
    /// </summary>
    public void OnStepChange()
    {
        _arrivedCharacterCount = 0;
        CoinEffectController.StartMoveAllCoins();
        _cameraControl.OnStepChange(new Vector3(_nextStepLinedUpPosition[0].x + ConstantValue.cameraDifference, 0, -10));
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null && !PlayerInstances[i].GetCharacterIsDead())
            {
                // Slot i pairs with list index i, so this relies on PlayerInstances holding no
                // more than MaxHeroPartyCount entries.
                PlayerInstances[i].OnStepChaged(_nextStepLinedUpPosition[i]);
                _arrivedCharacterCount++;
            }
        }
        // The thunderbolt skill's character effect is reapplied after the move whenever any player
        // skill exists.
        if (_playerskills.Length > 0)
        {
            _playerskills[PlayerSkill.TYPE.THUNDERBOLT].ReApllyingCharacterSkill();
        }
        IsBattleEnd = false;
    }

    /// <summary>
    /// Unlike OnStepChange, this first recomputes line-up slots from the front hero and keeps
    /// IsBattleEnd true. It moves every non-null member, dead or alive, without resetting the
    /// arrival count.
    /// </summary>
    public void OnStageChage()
    {
        IsBattleEnd = true;
        SetNextStepPosition();
        CoinEffectController.StartMoveAllCoins();
        _cameraControl.OnStageChange();
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null)
            {
                PlayerInstances[i].OnStepChaged(_nextStepLinedUpPosition[i]);
                _arrivedCharacterCount++;
            }
        }
    }


    /// <summary>
    /// Puts the camera, the background and both player position arrays back to the fixed starting
    /// values, then places existing heroes at their starting slots.
    /// </summary>
    public void ResetCharacterPosition()
    {
        _cameraControl.ResetCamreaPos();
        _backGroundController.ResetPositions();

        _playerStartingPosition[0] = ConstantValue.NormalBattlePlayerPartyStartPos_First;
        _playerStartingPosition[1] = ConstantValue.NormalBattlePlayerPartyStartPos_Second;
        _playerStartingPosition[2] = ConstantValue.NormalBattlePlayerPartyStartPos_Third;
        _playerStartingPosition[3] = ConstantValue.NormalBattlePlayerPartyStartPos_Forth;
        _playerStartingPosition[4] = ConstantValue.NormalBattlePlayerPartyStartPos_Fifth;

        // Line-up slots start equal to the starting positions, so enemy spawns before any step
        // change are offset from the first starting position.
        _nextStepLinedUpPosition[0] = ConstantValue.NormalBattlePlayerPartyStartPos_First;
        _nextStepLinedUpPosition[1] = ConstantValue.NormalBattlePlayerPartyStartPos_Second;
        _nextStepLinedUpPosition[2] = ConstantValue.NormalBattlePlayerPartyStartPos_Third;
        _nextStepLinedUpPosition[3] = ConstantValue.NormalBattlePlayerPartyStartPos_Forth;
        _nextStepLinedUpPosition[4] = ConstantValue.NormalBattlePlayerPartyStartPos_Fifth;


        for (int i = 0; i < PlayerInstances.Count; i++)
        {
			if (PlayerInstances [i] != null) 
				PlayerInstances[i].SetSpawningPosition(_playerStartingPosition[i]);
        }
    }


	/// <summary>
	/// Sets the step travel speed from the party's average movement speed, then ends the step
	/// unless the camera is in its rebirth state.
	/// </summary>
	public void OnEnemyExterminated()
	{
        // Dead members still count here as long as their entry is non-null.
        var aliveCharacters = this.PlayerInstances.Where(elem => elem != null).ToList();
        var calculatedSpeed = aliveCharacters.Count > 0 ? aliveCharacters.Average(elem => elem.abilityController[AbilityEnums.ABILITY.MOVSPD]) : 0;
        if (aliveCharacters.Count > 0)
        {
            // Only speed above 4 raises travel speed, at 3/16 of the base per point. An average of
            // 6 gives 2 * 3/16 = 0.375, so StepMoveSpeed becomes 1.375 times BaseStepMoveSpeed; an
            // average of 4 or less leaves the base speed.
            var increaseMovementSpeedUp = Mathf.Clamp((float)calculatedSpeed - 4, 0, float.MaxValue);
            var ineracseBase = 3f / 16f;
            ConstantValue.StepMoveSpeed = ConstantValue.BaseStepMoveSpeed + ConstantValue.BaseStepMoveSpeed * increaseMovementSpeedUp * ineracseBase;
        }
        else
        {
            ConstantValue.StepMoveSpeed = ConstantValue.BaseStepMoveSpeed;
        }
        // True when the camera's current state is not a CameraStateRebirth; during rebirth the
        // step is not ended here.
        if (!(_cameraControl.GetCurrentState() as CameraStateRebirth != null))
        {
            EndStep(BattleState.ResultType.ENEMYPARTY_EXTERMINATE);
        }
    }

    /// <summary>
    /// Common end of a step for both outcomes. It fires StepEndEvent on the stage-changing step of
    /// Normal mode, neutralises pending extermination and die events, and hands the reason to the
    /// current state.
    /// </summary>
    public void EndStep(BattleState.ResultType battleEndReason)
    {
        BattleStateNormal normalType = _currentBattleState as BattleStateNormal;
        if (normalType != null)
        {
            if (normalType.GetStep() == ConstantValue.StageChangingRequireStep)
            {
                if (StepEndEvent != null)
                    StepEndEvent(normalType.GetStage(), battleEndReason == BattleState.ResultType.ENEMYPARTY_EXTERMINATE);
            }
        }
        IsInConflict.Val = false;
        // These events are neutralised rather than removed, so they stay in the containers but do
        // nothing when processed.
        RemoveTargetEvent(CharacterEvent.EventMessage.ENEMY_EXTERMINATED);
        RemoveTargetEvent(CharacterEvent.EventMessage.CHARACTER_DIE);
        _currentBattleState.OnBattleEnd(battleEndReason);
    }

    /// <summary>
    /// The step ends before both parties are removed, so the state's OnBattleEnd still sees the
    /// characters.
    /// </summary>
    public void OnPlayerPartyExterminated()
    {
        EndStep(BattleState.ResultType.PLAYERPARTY_EXTERMIANTE);
        RemovePlayerPartMembers();
        RemoveEnemyPartyMembers();
    }

    //외부에서 쓰이는 친구 넘김.
    public Vector3 GetCameraPos()
    {
        return _cameraControl.GetCameraPos();
    }


    /// <summary>
    /// Lays out the next step ahead of the front living hero. Slot 0 is Stepdistance past its x,
    /// and each further slot is 0.5 behind the previous: if that sum is 15, slots sit at 15, 14.5,
    /// 14, 13.5 and 13. Each slot keeps its y and gets z 0, and with no living hero nothing
    /// changes.
    /// </summary>
    public void SetNextStepPosition()
    {
        if (FindFrontPlayerCharacter() != null)
        {
            float x = FindFrontPlayerCharacter().GetPosition().x;
            _nextStepLinedUpPosition[0] = new Vector3(x + ConstantValue.Stepdistance, _nextStepLinedUpPosition[0].y);

            _nextStepLinedUpPosition[1] = new Vector3(_nextStepLinedUpPosition[0].x - 0.5f, _nextStepLinedUpPosition[1].y);
            _nextStepLinedUpPosition[2] = new Vector3(_nextStepLinedUpPosition[0].x - 1f, _nextStepLinedUpPosition[2].y);
            _nextStepLinedUpPosition[3] = new Vector3(_nextStepLinedUpPosition[0].x - 1.5f, _nextStepLinedUpPosition[3].y);
            _nextStepLinedUpPosition[4] = new Vector3(_nextStepLinedUpPosition[0].x - 2f, _nextStepLinedUpPosition[4].y);

            // Nine enemy start slots get a random x 4 to 7 ahead of slot 0 and a random y from 2
            // to 3.1.
            for (int i = 0; i < 9; i++)
            {
                _enemyStartiongPosition[i] = new Vector3(_nextStepLinedUpPosition[0].x + UnityEngine.Random.Range(4f, 7f), UnityEngine.Random.Range(2f, 3.1f), 0);
            }
        }
    }

    /// <summary>
    /// Returns the living hero with the largest x, the first one on ties, or null when none is
    /// alive.
    /// </summary>
    public CharacterBase FindFrontPlayerCharacter()
    {
        float maxValue = Single.MinValue;
        int instanceIndex = -1;
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null && !PlayerInstances[i].GetCharacterIsDead())
            {
                if (PlayerInstances[i].GetPosition().x > maxValue)
                {
                    instanceIndex = i;
                    maxValue = PlayerInstances[i].GetPosition().x;
                }
            }
        }
        if (instanceIndex == -1)
        {
            return null;
        }
        return PlayerInstances[instanceIndex];
    }

    /// <summary>
    /// Returns the living enemy closest to targetPos, or null when none is alive. EnemyInstances
    /// entries must be non-null here.
    /// </summary>
    public CharacterBase FindNearestEnemyCharacter(Vector3 targetPos)
    {
        float minValue = Single.MaxValue;
        int instanceIndex = -1;

        for (int i = 0; i < EnemyInstances.Count; i++)
        {
            if (EnemyInstances[i].GetCharacterIsDead() == false)
            {
                // Both Vector3 values convert to Vector2, so depth is ignored in the distance.
                float curDistance = Vector2.Distance(targetPos, EnemyInstances[i].GetPosition());
                if (minValue > curDistance)
                {
                    instanceIndex = i;
                    minValue = curDistance;
                }
            }
        }
        if (instanceIndex == -1)
        {
            return null;
        }
        return EnemyInstances[instanceIndex];
    }

    /// <summary>
    /// Iterates from the end, which keeps the remaining indices valid if RemoveCharacter takes an
    /// entry out of the list. The list itself is not cleared here.
    /// </summary>
    private void RemovePlayerPartMembers()
    {
        for (int i = PlayerInstances.Count - 1; i >= 0; --i)
        {
            PlayerInstances[i].RemoveCharacter(false);
        }
    }
    private void RemoveEnemyPartyMembers()
    {
        for (int i = EnemyInstances.Count - 1; i >= 0; --i)
        {
            EnemyInstances[i].RemoveCharacter(false);
        }
    }

    /// <summary>
    /// Picks one of groupIds at random, loads that group's monsters and spawns each entry with a
    /// positive TableId into EnemyInstances. It returns their table ids by entry index, with 0 for
    /// skipped entries; an empty groupIds makes the index lookup throw.
    /// </summary>
    public int[] RespawnMinions(int[] groupIds, AbilityEnums.PRESET setsType)
    {
        var len = groupIds.Length;
        // Integer Random.Range excludes the upper bound, so every index from 0 to len-1 can be
        // picked.
        var rnd = UnityEngine.Random.Range(0, len);
        var random = groupIds[rnd];
        var monstersData = Singleton.Normal<GameDataManager>.Instance.GetMonstersData(random);
        var monstersIds = new int[monstersData.Length];

        for (int i = 0; i < monstersData.Length; i++)
        {
            if (monstersData[i].TableId > 0)
            {
                var monsterPrefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab("model/" + monstersData[i].TableData._characterModelResource);
                var monsterInstance = UnityEngine.GameObject.Instantiate(monsterPrefab) as UnityEngine.GameObject;
                CharacterBase boss = monsterInstance.GetComponent<CharacterBase>();
                boss.Instantiated(EnemyInstances, Int32.MaxValue, setsType, monstersData[i]);
                // x is relative to line-up slot 0, and z is the spawn y plus EnemyZOffset, so
                // depth follows height.
                boss.SetSpawningPosition(new Vector3(_nextStepLinedUpPosition[0].x + monstersData[i].SpawnPosition.x, monstersData[i].SpawnPosition.y, monstersData[i].SpawnPosition.y + ConstantValue.EnemyZOffset));
                boss.SetPartyBelongsTo(CharacterBase.PartyTag.ENEMY);
                boss.SetCharacterType(CharacterBase.CHARACTER_TYPE.MONSTER);
                boss.SetDirection(-1f);
                boss.Initialize();
                boss.SetState(CharacterState.STATE_TYPE.READY, float.MaxValue);
                monstersIds[i] = boss.TableId;
            }
        }

        return monstersIds;
    }

    /// <summary>
    /// Replaces the player party. Each hero id looks up the player's hirable data, increments its
    /// BirthTime and spawns the hero at starting slot i. Missing ids are logged and skipped,
    /// leaving slot i unused, and more than MaxHeroPartyCount ids would run past the slot array.
    /// </summary>
    public void SpawnPlayerPartyMembers(int[] heroIDs, AbilityEnums.PRESET spawonStyle)
    {
        RemovePlayerPartMembers();

        for (int i = 0; i < heroIDs.Length; i++)
        {
            HirableHeroData data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroIDs[i]);
            if (data == null)
            {
                UnityEngine.Debug.LogError(heroIDs[i] + "missing");
                continue;
            }

            data.BirthTime.Val++;
            GameObject heroPrefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab("model/" + data.TableData._characterModelResource);
            GameObject heroInstance = GameObject.Instantiate(heroPrefab) as GameObject;
            CharacterBase hero = heroInstance.GetComponent<CharacterBase>();
            hero.Instantiated(PlayerInstances, heroIDs[i], spawonStyle, data);
            hero.SetPartyBelongsTo(CharacterBase.PartyTag.PLAYER);
            hero.SetCharacterType(CharacterBase.CHARACTER_TYPE.HERO);
            hero.SetSpawningPosition(_playerStartingPosition[i]);
            hero.SetDirection(1f);
            hero.Initialize();
            // Heroes begin in RESTART with a duration of 1, unlike league and enemy spawns, which
            // start in READY with float.MaxValue.
            hero.SetState(CharacterState.STATE_TYPE.RESTART, 1f);
            hero.ChangeWeaponImage(data.WeaponData.tableData.IconResource);
        }
    }

    /// <summary>
    /// Same spawn sequence for league allies, using their own ids and the LEAGUE_PARTY preset; they
    /// start in READY.
    /// </summary>
    public void SpawnPlayerPartyAtLeague(List<LeagueHeroData> allies)
    {
        RemovePlayerPartMembers();

        for (int i = 0; i < allies.Count; i++)
        {
            GameObject heroPrefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab("model/" + allies[i].TableData._characterModelResource);
            GameObject heroInstance = GameObject.Instantiate(heroPrefab) as GameObject;
            CharacterBase hero = heroInstance.GetComponent<CharacterBase>();
            hero.Instantiated(PlayerInstances, allies[i].Id, AbilityEnums.PRESET.LEAGUE_PARTY, allies[i]);
            hero.SetPartyBelongsTo(CharacterBase.PartyTag.PLAYER);
            hero.SetCharacterType(CharacterBase.CHARACTER_TYPE.HERO);
            hero.SetSpawningPosition(_playerStartingPosition[i]);
            hero.SetDirection(1f);
            hero.Initialize();
            hero.SetState(CharacterState.STATE_TYPE.READY, float.MaxValue);
            string weaponPath = allies[i].EquippedWeapon.tableData.IconResource;
            hero.ChangeWeaponImage(weaponPath);
        }
    }

    /// <summary>
    /// Adds league opponents to EnemyInstances without removing existing enemies, placing each at
    /// its SpawnedPosition offset from slot 0. SpawnedPosition needs an entry per opponent.
    /// </summary>
    public void SpawnLeagueOpponentHeroes(List<LeagueHeroData> opponents, Vector3[] SpawnedPosition)
    {

        for (int i = 0; i < opponents.Count; i++)
        {
            GameObject heroPrefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab("model/" + opponents[i].TableData._characterModelResource);
            GameObject heroInstance = GameObject.Instantiate(heroPrefab) as GameObject;
            CharacterBase hero = heroInstance.GetComponent<CharacterBase>();
            hero.Instantiated(EnemyInstances, opponents[i].Id, AbilityEnums.PRESET.LEAGUE_ENEMY, opponents[i]);
            hero.SetPartyBelongsTo(CharacterBase.PartyTag.ENEMY);
            hero.SetCharacterType(CharacterBase.CHARACTER_TYPE.LEAGUE_OPPONENT_HERO);
            hero.SetSpawningPosition(new Vector3(_nextStepLinedUpPosition[0].x + SpawnedPosition[i].x, SpawnedPosition[i].y, SpawnedPosition[i].y + ConstantValue.EnemyZOffset));
            hero.SetDirection(-1f);
            hero.Initialize();
            hero.SetState(CharacterState.STATE_TYPE.READY, float.MaxValue);
            string weaponPath = opponents[i].EquippedWeapon.tableData.IconResource;
            hero.ChangeWeaponImage(weaponPath);
        }

        // Sorting happens after spawning, so it reorders the caller's list but not the spawn
        // order, and relies on LeagueHeroData's default comparison.
        opponents.Sort();
    }

    /// <summary>
    /// Intro party built from table ids with local data. equipmentsIDs is read by the same index,
    /// so it needs at least as many entries as tableIds.
    /// </summary>
    public void SpawnIntroHeroes(int[] tableIds, int[] equipmentsIDs)
    {
        RemovePlayerPartMembers();

        for (int i = 0; i < tableIds.Length; i++)
        {
            LocalCharaData data = new LocalCharaData(tableIds[i]);

            GameObject heroPrefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab("model/" + data.TableData._characterModelResource);
            GameObject heroInstance = GameObject.Instantiate(heroPrefab) as GameObject;
            CharacterBase hero = heroInstance.GetComponent<CharacterBase>();
            hero.Instantiated(PlayerInstances, tableIds[i], AbilityEnums.PRESET.INTRO_CHARACTER, data);
            hero.SetPartyBelongsTo(CharacterBase.PartyTag.PLAYER);
            hero.SetCharacterType(CharacterBase.CHARACTER_TYPE.HERO);
            hero.SetSpawningPosition(_playerStartingPosition[i]);
            hero.SetDirection(1f);
            hero.Initialize();
            hero.SetState(CharacterState.STATE_TYPE.RESTART, 1f);

            hero.ChangeWeaponImage(Singleton.Normal<CSVData>.Instance.GetEquipmentDataById(equipmentsIDs[i]).IconResource);
        }
    }

    /// <summary>
    /// Spawns a single dungeon boss at a fixed point 3.3 ahead of slot 0 and returns it; existing
    /// enemies are kept.
    /// </summary>
    public CharacterBase SpawnSurvivedDungeonEnemy(int tableId)
    {
        LocalCharaData data = new LocalCharaData(tableId);
        GameObject enemyPrefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab("model/" + data.TableData._characterModelResource);
        GameObject enemyInstance = GameObject.Instantiate(enemyPrefab) as GameObject;
        CharacterBase enemy = enemyInstance.GetComponent<CharacterBase>();
        enemy.Instantiated(EnemyInstances, Int32.MaxValue, AbilityEnums.PRESET.ENEMY_DUNGEON_BOSS, data);
        enemy.SetPartyBelongsTo(CharacterBase.PartyTag.ENEMY);
        enemy.SetCharacterType(CharacterBase.CHARACTER_TYPE.MONSTER);
        enemy.SetSpawningPosition(new Vector3(_nextStepLinedUpPosition[0].x + 3.3f, 2.5f, 2.5f + ConstantValue.EnemyZOffset));
        enemy.SetDirection(-1f);
        enemy.Initialize();
        enemy.SetState(CharacterState.STATE_TYPE.READY, float.MaxValue);
        return enemy;
    }

    /// <summary>
    /// Replaces the enemies with intro monsters, one per table id, each placed by positions[i]
    /// relative to slot 0.
    /// </summary>
    public void SpawnIntroEnemies(int[] tableIds, Vector3[] positions)
    {
        RemoveEnemyPartyMembers();

        for (int i = 0; i < tableIds.Length; i++)
        {
            LocalCharaData data = new LocalCharaData(tableIds[i]);
            GameObject enemyPrefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab("model/" + data.TableData._characterModelResource);
            GameObject enemyInstance = GameObject.Instantiate(enemyPrefab) as GameObject;
            CharacterBase enemy = enemyInstance.GetComponent<CharacterBase>();
            enemy.Instantiated(EnemyInstances, Int32.MaxValue, AbilityEnums.PRESET.INTRO_CHARACTER, data);
            enemy.SetPartyBelongsTo(CharacterBase.PartyTag.ENEMY);
            enemy.SetCharacterType(CharacterBase.CHARACTER_TYPE.MONSTER);
            enemy.SetSpawningPosition(new Vector3(_nextStepLinedUpPosition[0].x + positions[i].x, positions[i].y, positions[i].y + ConstantValue.EnemyZOffset));
            enemy.SetDirection(-1f);
            enemy.Initialize();
            enemy.SetState(CharacterState.STATE_TYPE.READY, float.MaxValue);
        }
    }

    /// <summary>
    /// Matches by Id and requires the hero to be non-null, active and enabled in Unity, and alive.
    /// FindHeroInstanceByServerId below keeps only the null check.
    /// </summary>
    public CharacterBase FindActiveHeroInstanceByServerId(int id)
    {
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null && PlayerInstances[i].Id == id && PlayerInstances[i].isActiveAndEnabled)
            {
                if (PlayerInstances[i].GetCharacterIsDead() == false)
                    return PlayerInstances[i];
            }
        }
        return null;
    }

    public CharacterBase FindHeroInstanceByServerId(int id)
    {
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null && PlayerInstances[i].Id == id)
            {
                return PlayerInstances[i];
            }
        }
        return null;
    }


    /// <summary>
    /// Events are held in the pending list first; UpdatePendingList later moves them to the queue
    /// once their wait time is up.
    /// </summary>
    public void ReceiveEvent(CharacterEvent e)
    {
        _pendingEvnetList.AddLast(e);
    }

    /// <summary>
    /// Rewrites matching messages to NONE in both the pending list and the queue instead of
    /// removing anything, so ProcessEvents treats them as no-ops. The assignments through
    /// node.Value and the enumerator compile only because CharacterEvent is a reference type, so
    /// the stored objects are changed.
    /// </summary>
    public void RemoveTargetEvent(CharacterEvent.EventMessage messageType)
    {
        if (_pendingEvnetList.Count > 0)
        {
            for (LinkedListNode<CharacterEvent> node = _pendingEvnetList.First; node != null; node = node.Next)
            {
                if (node.Value._message == messageType)
                {
                    node.Value._message = CharacterEvent.EventMessage.NONE;
                }
            }
            Queue<CharacterEvent>.Enumerator enumerator = _eventQueue.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current._message == messageType)
                {
                    enumerator.Current._message = CharacterEvent.EventMessage.NONE;
                }
            }
        }
    }

    /// <summary>
    /// Handles at most 100 queued events per call, and the rest stay queued for the next frame.
    /// Only CAMERA_ARRIVED and BATTLE_START act here.
    /// </summary>
    public void ProcessEvents()
    {
        for (int i = 100; i > 0; --i)
        {
            if (_eventQueue.Count == 0)
            {
                break;
            }
            CharacterEvent target = _eventQueue.Dequeue();
            switch (target._message)
            {
                case CharacterEvent.EventMessage.CHARACTER_DIE:
                    break;
                case CharacterEvent.EventMessage.CHARACTER_DEAD:
                    break;
                case CharacterEvent.EventMessage.CAMERA_ARRIVED:
                    // Null entries are pruned in place; j is stepped back so the element shifted
                    // into slot j is checked too.
                    for (int j = 0; j < EnemyInstances.Count; j++)
                    {
                        if (EnemyInstances[j] == null)
                        {
                            EnemyInstances.RemoveAt(j);
                            j--;
                        }
                    }
                    // With no living enemies left on arrival, the enemy-exterminated path is
                    // scheduled with no delay.
                    if (GetRemainigAliveHostile(CharacterBase.PartyTag.PLAYER) == 0)
                    {
                        if (!IsBattleEnd)
                        {
                            IsBattleEnd = true;
                        }
                        if (_currentDelayedFunctionCall == null)
                        {
                            _currentDelayedFunctionCall = Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(OnCallDelayedFunction(0f, OnEnemyExterminated));
                        }
                    }

                    // Runs for every arrival, so IsBattleEnd is cleared again right after the
                    // check above.
                    OnSetInConflict();
                    break;
                case CharacterEvent.EventMessage.PLAYERPARTY_EXTERMINATED:
                    break;
                case CharacterEvent.EventMessage.ENEMY_EXTERMINATED:
                    break;
                case CharacterEvent.EventMessage.BATTLE_START:
                    _currentBattleState.OnBattleFirstStartStage();
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Walks the pending list once. Nodes with no wait time left move to the queue and are
    /// unlinked; others have ReduceWaitTime(dt) called and stay. The zero check comes before the
    /// reduction, so any change it makes shows on the next call at the earliest.
    /// </summary>
    public void UpdatePendingList(float dt)
    {
        LinkedListNode<CharacterEvent> curNode = _pendingEvnetList.First;
        // The loop stops through break at the last node; removing the head re-reads First, and an
        // emptied list stops the loop through Count.
        while (_pendingEvnetList.Count > 0)
        {
            if (curNode.Value._waitTime <= 0)
            {
                _eventQueue.Enqueue(curNode.Value);
                if (curNode == _pendingEvnetList.First)
                {
                    _pendingEvnetList.Remove(curNode);
                    curNode = _pendingEvnetList.First;
                    continue;
                }
                else if (curNode == _pendingEvnetList.Last)
                {
                    _pendingEvnetList.Remove(curNode);
                    break;
                }
                else
                {
                    // The next node is taken before unlinking, since a removed node no longer has
                    // a Next.
                    LinkedListNode<CharacterEvent> target = curNode;
                    curNode = curNode.Next;
                    _pendingEvnetList.Remove(target);
                }
            }
            else
            {
                if (curNode != _pendingEvnetList.Last)
                {
                    curNode.Value.ReduceWaitTime(dt);
                    curNode = curNode.Next;
                    continue;
                }
                else
                {
                    curNode.Value.ReduceWaitTime(dt);
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Selection sort of PlayerInstances by ascending _positionOrder, with higher HP first on equal
    /// order. Null entries are never picked, so they end up at the back. For example, A(order 2),
    /// B(order 1, HP 50), C(order 1, HP 80) becomes C, B, A.
    /// </summary>
    public void SortingPlayerMemberWithOrder()
    {
        int index = Int32.MaxValue;
        int tag = 0;
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            tag = i;
            for (int j = i; j < PlayerInstances.Count; j++)
            {
                if (PlayerInstances[j] != null && PlayerInstances[j]._positionOrder <= index)
                {
                    if (index == PlayerInstances[j]._positionOrder)
                    {
                        // On equal order the candidate replaces the current pick only with
                        // strictly more HP, so equal HP keeps the earlier one.
                        if (PlayerInstances[tag].abilityController[AbilityEnums.ABILITY.HP] < PlayerInstances[j].abilityController[AbilityEnums.ABILITY.HP])
                        {
                            index = PlayerInstances[j]._positionOrder;
                            tag = j;
                        }
                    }
                    else
                    {
                        index = PlayerInstances[j]._positionOrder;
                        tag = j;
                    }
                }
            }
            if (i != tag)
            {
                CharacterBase buff = PlayerInstances[i];
                PlayerInstances[i] = PlayerInstances[tag];
                PlayerInstances[tag] = buff;
            }
            // Reset before the next pass so that each pass searches from scratch.
            index = Int32.MaxValue;
        }
    }

    /// <summary>
    /// Switches the camera to REBIRTH, clears both parties and restarts the normal mode with a
    /// fresh BattleStateNormal. In any other mode it logs an error and keeps the state.
    /// </summary>
    public void OnRebirth()
    {
        _cameraControl.SetState(CameraState.Type.REBIRTH);

        RemoveEnemyPartyMembers();
        RemovePlayerPartMembers();

        if (_currentBattleState is BattleStateNormal)
        {
            _currentBattleState = new BattleStateNormal();
        }
        else
        {
            Debug.LogError("BattleState is not Normal mod. Are you sure that player can rebirth in" + _currentBattleState.GetType().Name + "?");
        }
    }

    /// <summary>
    /// Removes every character from the end backwards and then empties both lists, so no stale
    /// entries remain; entries must be non-null.
    /// </summary>
    public void ClearCharacterInstance()
    {
        int index = PlayerInstances.Count;
        while (index-- > 0)
        {
            PlayerInstances[index].RemoveCharacter(false);
        }
        PlayerInstances.Clear();
        int index2 = EnemyInstances.Count;
        while (index2-- > 0)
        {
            EnemyInstances[index2].RemoveCharacter(false);
        }
        EnemyInstances.Clear();
    }

    /// <summary>
    /// Loads every layer from bg_images/ by key and hands them to the background controller. A null
    /// mid-layer key array passes null through, and nothing is applied when there is no controller.
    /// </summary>
    public void SetSatgeBackGround(string bgLayerResourcekey, string[] midlayerResourceKey, string focusLayerResourceKey)
    {
        Sprite backGroundSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("bg_images/{0}", bgLayerResourcekey));
        Sprite[] midLayerSprite;
        if (midlayerResourceKey != null)
        {
			midLayerSprite = new Sprite[midlayerResourceKey.Length]; 
            for (int i = 0; i < midlayerResourceKey.Length; i++)
            {
				midLayerSprite[i] = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("bg_images/{0}", midlayerResourceKey[i]));
            }
        }
        else
        {
            midLayerSprite = null;
        }
        Sprite focusLayerSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("bg_images/{0}", focusLayerResourceKey));
        if (_backGroundController != null)
            _backGroundController.BgChange(backGroundSprite, focusLayerSprite, midLayerSprite);

    }

    public void ScreenTouched(Vector2 touchedPosition)
    {
        CoinEffectController.TouchCoin(touchedPosition);
    }

    /// <summary>
    /// These skill accessors index _playerskills directly, so they need Initialize to have run;
    /// only GetSkillState answers SEALED before that.
    /// </summary>
    public void ActivatePlayerSkill(PlayerSkill.TYPE skillType, bool doByForce = false)
    {
        _playerskills[skillType].OnActivated(doByForce);
    }

    public float GetRemaindCoolTime(PlayerSkill.TYPE skillType)
    {
        // Rounded down to whole seconds, so 2.9 remaining reports 2.
        return Mathf.Floor(_playerskills[skillType].GetRemaindCooltime());
    }

    public PlayerSkill.State GetSkillState(PlayerSkill.TYPE skillType)
    {
        if (_playerskills == null)
        {
            return PlayerSkill.State.SEALED;
        }
        return _playerskills[skillType].PlayerSkillState;
    }

    public float GetRemainedActivatedTime(PlayerSkill.TYPE skillType)
    {
        return Mathf.Floor(_playerskills[skillType].GetRemainedActivateTime());
    }

    public void ApplyingPlayerSkillBuff()
    {
        foreach (var skill in _playerskills.Skills)
        {
            skill.ReApllyingCharacterSkill();
        }
    }

    /// <summary>
    /// Asks each non-null hero, dead ones included, to recompute its abilities.
    /// </summary>
    public void RecalculatedHeroAbility()
    {
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null)
            {
                PlayerInstances[i].AbilityChanged();
            }
        }
    }

    /// <summary>
    /// Turns each hit result of a skill into party-wide buffs. Only ENEMIES_ALL and FRIENDS_ALL
    /// targets are applied; others log an error and are skipped. Here FRIENDS_ALL always means
    /// PlayerInstances and ENEMIES_ALL EnemyInstances.
    /// </summary>
    private void ApplyPropertyBuffAtSkill(CSVData.SkillData skillData, float totalTime)
    {
        for (int j = 0; j < skillData.HitresultId.Length; ++j)
        {
            string targetKey = skillData.HitresultId[j];
            HitDataBase resultBy = Singleton.Normal<GameDataManager>.Instance.GetHitResult(targetKey);
            SKILL.CONDITION_TARGET targeted = skillData.HitreultConditionTarget[j];

            if (targeted != SKILL.CONDITION_TARGET.ENEMIES_ALL && targeted != SKILL.CONDITION_TARGET.FRIENDS_ALL)
            {
                UnityEngine.Debug.LogError("PropertyBuff cannot be used as Skill except [All Enemy] or [All Allies] condition");
            }
            else
            {
                System.Collections.Generic.IEnumerable<CharacterBase> targetCollection = targeted == SKILL.CONDITION_TARGET.FRIENDS_ALL
                                       ? PlayerInstances.Where(p => p != null && p.GetCharacterIsDead() == false)
                                       : EnemyInstances.Where(e => e != null && e.GetCharacterIsDead() == false);

                foreach (var elem in targetCollection)
                {
                    // Each living target gets its own buff from the same hit result. A null buff
                    // is skipped, and the lifetime is extended by totalTime after the buff is
                    // added.
                    BuffBase newBuff = BuffBase.GenerateBuff(resultBy, null, elem, string.Empty, 1d);

                    if (null == newBuff)
                        continue;
                    elem.AddBuff(newBuff);
                    newBuff.ExtendLife(totalTime);
                }
            }
        }
    }

    /// <summary>
    /// The hit result is cloned per hero so each buff gets its own data, with a scale of 1.
    /// </summary>
    public void ApplyPlainBuffToPlayerParty(string buffid, float totalTime)
    {
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null && PlayerInstances[i].GetCharacterIsDead() == false)
            {
                HitDataBase data = Singleton.Normal<GameDataManager>.Instance.CloneHitResult(buffid);
                BuffBase buff = BuffBase.GenerateBuff(data, null, PlayerInstances[i], string.Empty, 1d);
                PlayerInstances[i].AddBuff(buff);
                buff.ExtendLife(totalTime);
            }
        }
    }


    /// <summary>
    /// Like ApplyPlainBuffToPlayerParty, but scaled by the owned artifact option value as a percent
    /// bonus: a value of 20 gives 1 + 20 * 0.01 = 1.2. A missing key uses an adjustment of 1, which
    /// gives 1.01.
    /// </summary>
    public void ApplyArtifactedAppliedBuffToPlayerParty(string buffid, float totalTime, eArtifactOptionType artifactKey)
    {
        System.Collections.Generic.Dictionary<eArtifactOptionType, float> artifactMap = Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap;
        float adjustmentValue = artifactMap.ContainsKey(artifactKey) ? artifactMap[artifactKey] : 1f;

        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null && PlayerInstances[i].GetCharacterIsDead() == false)
            {
                HitDataBase data = Singleton.Normal<GameDataManager>.Instance.CloneHitResult(buffid);
                BuffBase buff = BuffBase.GenerateBuff(data, null, PlayerInstances[i], string.Empty, (1d + (adjustmentValue) * 0.01));
                PlayerInstances[i].AddBuff(buff);
                buff.ExtendLife(totalTime);
            }
        }
    }

    /// <summary>
    /// Walks every buff type except UNDEFINED and fetches the player's buffs of that type with an
    /// empty elapsed-type filter. Non-skill buffs are applied to the player party here;
    /// ApplyingGameSkillPropertyBuff handles the skill ones.
    /// </summary>
    public void ApplyingGamePropertyBuff()
    {
        CSVData.GamePropertyBuffData.TYPE[] buffTypes = System.Enum.GetValues(typeof(CSVData.GamePropertyBuffData.TYPE)) as CSVData.GamePropertyBuffData.TYPE[];
        for (int i = 0; i < buffTypes.Length; ++i)
        {
            if (buffTypes[i] == CSVData.GamePropertyBuffData.TYPE.UNDEFINED)
                continue;
            var buffsOfType = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGamePropertyBuff(
                                  buffTypes[i],
                                  new CSVData.GamePropertyBuffData.ELAPSED_TYPE[] { }
                              );
            for (int j = 0; j < buffsOfType.Count; ++j)
            {
                CSVData.GamePropertyBuffData buffData = Singleton.Normal<CSVData>.Instance.GetPropertyBuffDataByID(buffsOfType[j].Key);
                // The hit result id is HitResultIDPrefix followed by the buff key, and the entry's
                // value is passed on as the duration.
                if (buffData.IsSkillBuff == false)
                    ApplyPlainBuffToPlayerParty(CSVData.GamePropertyBuffData.HitResultIDPrefix + buffsOfType[j].Key.ToString(), (float)buffsOfType[j].Value);
            }
        }
    }



    public void ApplyingGameSkillPropertyBuff()
    {
        CSVData.GamePropertyBuffData.TYPE[] buffTypes = System.Enum.GetValues(typeof(CSVData.GamePropertyBuffData.TYPE)) as CSVData.GamePropertyBuffData.TYPE[];
        for (int i = 0; i < buffTypes.Length; ++i)
        {
            if (buffTypes[i] == CSVData.GamePropertyBuffData.TYPE.UNDEFINED)
                continue;

            var buffsOfType = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGamePropertyBuff(
                                  buffTypes[i],
                                  new CSVData.GamePropertyBuffData.ELAPSED_TYPE[] { }
                              );
            for (int j = 0; j < buffsOfType.Count; ++j)
            {
                CSVData.GamePropertyBuffData buffData = Singleton.Normal<CSVData>.Instance.GetPropertyBuffDataByID(buffsOfType[j].Key);
                // Skill buffs go through the skill's data looked up by SkillId, which must exist
                // in SkillDatas.
                if (buffData.IsSkillBuff == true)
                    ApplyPropertyBuffAtSkill(Singleton.Normal<CSVData>.Instance.SkillDatas[buffData.SkillId], (float)buffsOfType[j].Value);
            }
        }
    }


    /// <summary>
    /// Waits delayTime seconds and calls func if set. It then frees the delayed-call slot so a
    /// later end-of-step call can be scheduled.
    /// </summary>
    public IEnumerator OnCallDelayedFunction(float delayTime, System.Action func)
    {
        yield return new WaitForSeconds(delayTime);
        if (func != null)
        {
            func();
        }
        _currentDelayedFunctionCall = null;
    }



    /// <summary>
    /// Applies the animation time scale to every non-null character on both sides.
    /// </summary>
    public void SetCharacterAnimationScale(float v)
    {
        for (int i = 0; i < PlayerInstances.Count; i++)
        {
            if (PlayerInstances[i] != null)
            {
                PlayerInstances[i].SetAnimationTimeScale(v);
            }
        }
        for (int i = 0; i < EnemyInstances.Count; i++)
        {
            if (EnemyInstances[i] != null)
            {
                EnemyInstances[i].SetAnimationTimeScale(v);
            }
        }
    }

    /// <summary>
    /// Builds the candidate pool for one condition target from the caster's side. Friends and
    /// enemies are the living members of the caster's own list and of the opposing list. The
    /// ALL/ANY/NEITHER/NOBODY variants share one pool, and NONE gives an empty list.
    /// </summary>
    private List<CharacterBase> GetFreshTargetList(iConditionCheckable caster, SKILL.CONDITION_TARGET conditionTarget)
    {
        List<CharacterBase> rtnCandidates = new List<CharacterBase>();

        CharacterBase.PartyTag belongTeealm = caster.GetTeam();

        List<CharacterBase> friendsAlive = null;
        List<CharacterBase> enemiesAlive = null;
        // PLAYER is checked first, so a tag carrying both flags is treated as player side; a tag
        // with neither leaves both pools null.
        if (belongTeealm.IsFlag(CharacterBase.PartyTag.PLAYER))
        {
            friendsAlive = PlayerInstances.Where(elem => (elem != null) && elem.GetCharacterIsDead() == false).ToList();
            enemiesAlive = EnemyInstances.Where(elem => (elem != null) && elem.GetCharacterIsDead() == false).ToList();
        }
        else if (belongTeealm.IsFlag(CharacterBase.PartyTag.ENEMY))
        {
            friendsAlive = EnemyInstances.Where(elem => (elem != null) && elem.GetCharacterIsDead() == false).ToList();
            enemiesAlive = PlayerInstances.Where(elem => (elem != null) && elem.GetCharacterIsDead() == false).ToList();
        }

        switch (conditionTarget)
        {
            case SKILL.CONDITION_TARGET.NONE:
                break;
            case SKILL.CONDITION_TARGET.SELF:
                // SELF resolves to the caster's real owner, which covers casters that are not
                // characters themselves.
                rtnCandidates.Add(caster.GetRealOwner());
                break;
            case SKILL.CONDITION_TARGET.ALL:
            case SKILL.CONDITION_TARGET.ANY:
            case SKILL.CONDITION_TARGET.NEITHER:
            case SKILL.CONDITION_TARGET.NOBODY:
                rtnCandidates.AddRange(friendsAlive);
                rtnCandidates.AddRangeSafe(enemiesAlive);
                break;
            case SKILL.CONDITION_TARGET.ALL_NOT_ME:
            case SKILL.CONDITION_TARGET.ANY_NOT_ME:
            case SKILL.CONDITION_TARGET.NEITHER_NOT_ME:
            case SKILL.CONDITION_TARGET.NOBODY_NOT_ME:
                // NOT_ME variants leave out the caster itself when it is a character, and
                // otherwise its owning character.
                if (caster is CharacterBase)
                    rtnCandidates.AddRangeExcept(friendsAlive, caster as CharacterBase);
                else
                    rtnCandidates.AddRangeExcept(friendsAlive, caster.GetRealOwner());
                rtnCandidates.AddRangeSafe(enemiesAlive);
                break;

            case SKILL.CONDITION_TARGET.ENEMIES_ALL:
            case SKILL.CONDITION_TARGET.ENEMIES_ANY:
            case SKILL.CONDITION_TARGET.ENEMIES_NEITHER:
            case SKILL.CONDITION_TARGET.ENEMIES_NOBODY:
                rtnCandidates.AddRange(enemiesAlive);
                break;

            case SKILL.CONDITION_TARGET.FRIENDS_ALL:
            case SKILL.CONDITION_TARGET.FRIENDS_ANY:
            case SKILL.CONDITION_TARGET.FRIENDS_NEITHER:
            case SKILL.CONDITION_TARGET.FRIENDS_NOBODY:
                rtnCandidates.AddRange(friendsAlive);
                break;

            case SKILL.CONDITION_TARGET.FRIENDS_ALL_NOT_ME:
            case SKILL.CONDITION_TARGET.FRIENDS_ANY_NOT_ME:
            case SKILL.CONDITION_TARGET.FRIENDS_NEITHER_NOT_ME:
            case SKILL.CONDITION_TARGET.FRIENDS_NOBODY_NOT_ME:
                if (caster is CharacterBase)
                    rtnCandidates.AddRangeExcept(friendsAlive, caster as CharacterBase);
                else
                    rtnCandidates.AddRangeExcept(friendsAlive, caster.GetRealOwner());
                break;
        }

        return rtnCandidates;
    }


    /// <summary>
    /// Resolves targets for one condition. TARGETED conditions work on previousTargets, any other
    /// target kind draws a fresh pool, and the condition then filters it.
    /// </summary>
    public List<CharacterBase> GetSatisfacations(iConditionCheckable caster, CastConditionBase condition, List<CharacterBase> previousTargets = null)
    {
        List<CharacterBase> linerCandidates = PickNewOrTargetdCandidates(caster, previousTargets, condition.conTarget);
        return condition.GetSatifyingTargets(caster, linerCandidates);
    }

    /// <summary>
    /// Chains conditions: each one but the last filters the running target list, and the last
    /// produces the result. An ENEMIES_ALL condition followed by a TARGETED one first picks from
    /// living enemies, then the second filters that pick. An empty conditions list throws from
    /// Last().
    /// </summary>
    public List<CharacterBase> GetSatisfacations(iConditionCheckable caster, List<CastConditionBase> conditions, List<CharacterBase> previousTargets)
    {
        List<CharacterBase> refinedTargets = LoopConditionsExceptLast(caster, conditions, previousTargets);
        var last = conditions.Last();
        var lastLoopResult = GetSatisfacations(caster, last, refinedTargets);
        return lastLoopResult;
    }

    /// <summary>
    /// Same candidate choice as GetSatisfacations, but asks the condition for a yes/no answer.
    /// </summary>
    public bool CheckSatisfacation(iConditionCheckable caster, CastConditionBase condition, List<CharacterBase> previousTargets)
    {
        List<CharacterBase> linerCandidates = PickNewOrTargetdCandidates(caster, previousTargets, condition.conTarget);
        bool satisfied = condition.CheckSatisfacation(caster, linerCandidates);
        return satisfied;
    }

    /// <summary>
    /// Only the last condition's check decides the result; earlier ones only narrow the targets it
    /// sees.
    /// </summary>
    public bool CheckSatisfacation(iConditionCheckable caster, List<CastConditionBase> conditions, List<CharacterBase> previousTargets)
    {
        List<CharacterBase> refinedTargets = LoopConditionsExceptLast(caster, conditions, previousTargets);
        var last = conditions.Last();
        bool isFinalSatisified = CheckSatisfacation(caster, last, refinedTargets);
        return isFinalSatisified;
    }

    private List<CharacterBase> PickNewOrTargetdCandidates(iConditionCheckable caster, List<CharacterBase> previousTargets, SKILL.CONDITION_TARGET conTarget)
    {
        return (conTarget == SKILL.CONDITION_TARGET.TARGETED) ? previousTargets : GetFreshTargetList(caster, conTarget);
    }

    /// <summary>
    /// With one condition or none, previousTargets is returned as it is, even when null; otherwise
    /// a null start becomes an empty list before the chain runs.
    /// </summary>
    private List<CharacterBase> LoopConditionsExceptLast(iConditionCheckable caster, List<CastConditionBase> conditions, List<CharacterBase> previousTargets)
    {
        if (conditions.Count <= 1)
            return previousTargets;

        if (conditions.Count > 1)
        {
            List<CharacterBase> chainTargets = (previousTargets != null) ? previousTargets : new List<CharacterBase>();
            for (int i = 0; i < conditions.Count - 1; ++i)
            {
                chainTargets = GetSatisfacations(caster, conditions[i], chainTargets);
            }
            return chainTargets;
        }
        return new List<CharacterBase>();
    }

    /// <summary>
    /// returns CharacterBase Collection that targetAvailableDistance is within
    /// Should be distinguished from Satifications
    /// </summary>
    /// <param name="targetAvailableDistance"></param>
    /// <param name="agent"></param>
    /// <returns></returns>
    public List<CharacterBase> GetEnemiesAllInRange(float targetAvailableDistance, ref CharacterBase agent, bool includeItself = false)
    {
        // Agents on the PLAYER side search EnemyInstances, and any other team searches
        // PlayerInstances. includeItself only matters when the agent sits in that list.
        List<CharacterBase> possibleTargets = null;

        if (agent.GetTeam() == CharacterBase.PartyTag.PLAYER)
        {
            possibleTargets = EnemyInstances;
        }
        else
        {
            possibleTargets = PlayerInstances;
        }

        List<CharacterBase> rtn = new List<CharacterBase>();

        for (int index = 0; index < possibleTargets.Count; index++)
        {
            if (possibleTargets[index] == null)
            {
                continue;
            }
            if (includeItself == false && possibleTargets[index] == agent)
            {
                continue;
            }
            if (possibleTargets[index].GetCharacterIsDead() == true)
            {
                continue;
            }
            // The gap is measured edge to edge along x: the centre distance minus both half sizes.
            // With the agent at x 0 and a target at x 3, both of half size 0.5, the gap is 2, so a
            // range of 2 includes the target and 1.9 does not.
            if (targetAvailableDistance < Mathf.Abs(agent.GetPosition().x - possibleTargets[index].GetPosition().x) - possibleTargets[index].GetHalvedSize() - agent.GetHalvedSize())
            {
                continue;
            }
            rtn.Add(possibleTargets[index]);

        }

        return rtn;
    }

    /// <summary>
    /// find closesed CharacterBase in targetAvailableDistance
    /// </summary>
    /// <param name="targetAvailableDistance">target's distance</param>
    /// <param name="charactrBase">target charactrBase</param>
    /// <returns></returns>
    public CharacterBase GetNearestEnemyCharacter(float targetAvailableDistance, ref CharacterBase agent)
    {
        List<CharacterBase> possibleTargets = null;

        // Nearness is ranked by ConditionDistanceWithCharacter over the in-range list, with the
        // agent itself excluded.
        var distanceComparer = new ConditionDistanceWithCharacter(agent, true);

        possibleTargets = GetEnemiesAllInRange(targetAvailableDistance, ref agent, false);

        return possibleTargets.FindBestHaving<CharacterBase, float>(distanceComparer);
    }

    /// <summary>
    /// Comparer for FindBestHaving. The value is the x distance to the reference character minus
    /// the candidate's half size, and Compare favours smaller values when finding nearer and larger
    /// ones otherwise.
    /// </summary>
    private class ConditionDistanceWithCharacter : ER.ScriptWizard.ListUtility.IFindBest<CharacterBase, float>
    {
        private CharacterBase _valueToGetDistance;
        private bool _isFindNearer;//or farer;

        /// <summary>
        /// Kept private so the comparer is always built with a reference character and a direction.
        /// </summary>
        private ConditionDistanceWithCharacter()
        {

        }
        public ConditionDistanceWithCharacter(CharacterBase valueToGetDistance, bool isFindNearer)
        {
            this._valueToGetDistance = valueToGetDistance;
            this._isFindNearer = isFindNearer;
        }

        /// <summary>
        /// Returns true only on a strict improvement, so a candidate with an equal value never
        /// counts as better.
        /// </summary>
        public bool Compare(float newCandidateValue, float originalCandidateValue)
        {
            if (_isFindNearer && newCandidateValue < originalCandidateValue)
            {
                return true;
            }
            if (!_isFindNearer && newCandidateValue > originalCandidateValue)
            {
                return true;
            }
            return false;
        }
        public float GetCompareValue(CharacterBase currentCandidate)
        {
            // Only the candidate's half size is subtracted. The reference's own half size is the
            // same for every candidate, so leaving it out does not change the ranking.
            return Mathf.Abs(currentCandidate.GetPosition().x - _valueToGetDistance.GetPosition().x) - currentCandidate.GetHalvedSize();
        }
    }

}
