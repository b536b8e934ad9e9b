/*
 * Builds and drives one battle character on a Spine skeleton, including its state machine,
 * animation, movement physics, damage, death and removal. CharacterBase owns the controllers it
 * requires and wires their notifications to each other in OnEnable. Callers run Instantiated
 * first, then Initialize on scene entry, then DoUpdate each frame. Damage enters through
 * ApplyDamageExplicitly and ends in KillCharacter once HP reaches zero. KillCharacter reports
 * CHARACTER_DIE to BattleManager through a CharacterEvent, and the character leaves its team list
 * only after RemoveCharacterSequence finishes its fade.
 */
#region using

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using System;
using ER.ScriptWizard;


#endregion

/// <summary>
/// 캐릭터 (몬스터, 용사, 몬스터) 기본 클래스 
/// 각종 정보, 버프, 이팩트 처리
/// </summary>
[RequireComponent(typeof(TalentController))]
[RequireComponent(typeof(AbilityController))]
[RequireComponent(typeof(BuffController))]
[RequireComponent(typeof(SkillController))]
[RequireComponent(typeof(SpecialStatusController))]
public class CharacterBase : ListComponent<CharacterBase>, iConditionCheckable
{
    /// <summary>
    /// Kind of character; it is set from outside through SetCharacterType and is not read anywhere
    /// in this class.
    /// </summary>
    public enum CHARACTER_TYPE
    {
        HERO,
        LEAGUE_OPPONENT_HERO,
        MONSTER,
        SYSTEM,
    }

    /// <summary>
    /// Flag set for teams; EVERY sets all of the low 16 bits, so it contains both PLAYER and ENEMY.
    /// </summary>
    [System.Flags]
    public enum PartyTag
    {
        NONE = 0,
        PLAYER = 1,
        ENEMY = 2,
        EVERY = 65535,
    }

    public enum AnchorPos
    {
        NONE = 0,

        dmgindicator,
        land,
        state,
        dmgcount,

        basic,
        basictrace,

        center,
        basictrace2,

        skill01,
        skill02,
        skill03,
        skill04,
        skill05,
        skill06,
        
        skilltrace_01,
        skilltrace_02,
        skilltrace_03,
        skilltrace_04,
        skilltrace_05,
        skilltrace_06,

        LAST,
    }
    private enum BONE_NAME
    {
        equipment1,
        head,
    }
    public delegate void SpineEventWithCharacter(UnityEngine.AnimationState state, int trackIndex, UnityEngine.Event e, CharacterBase caster);

    /// <summary>
    /// Seconds a corpse stays visible, counting the gray-out fade but not the final fade-out.
    /// </summary>
    private const float corpseRemainingTime = 10f;
    private static readonly Color corpseColor = new Color(0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Same gray as corpseColor with zero alpha, so fading toward it makes the corpse transparent
    /// without changing its tint.
    /// </summary>
    private static readonly Color decayingColor = new Color(0.5f, 0.5f, 0.5f, 0f);

    #region member variables

    public int Id
    {
        get;
        private set;
    }
    public int TableId
    {
        get;
        private set;
    }
    /// <summary>
    /// Looked up from CharacterManager on every access rather than cached, so it follows TableId,
    /// which is set in Instantiated.
    /// </summary>
    public CharacterTableData TableData
    {
        get {
            return Singleton.Normal<CharacterManager>.Instance.GetTableData(TableId);
        }
    }
    public int _positionOrder
    {
        get
        {
            return TableData.PositionOrder;
        }
    }

    public float CurDirection { get; private set; }
    public CharacterBase.CHARACTER_TYPE CharacterType { get; private set; }

    public CharacterDataBase CharaData;
    /// <summary>
    /// The team list given to Instantiated; the character adds itself there and removes itself at
    /// the end of RemoveCharacterSequence.
    /// </summary>
    private List<CharacterBase> _teamInstances;
    public CharacterHpBarContorl _hpController;
    private Transform _shadowTransform;
    public CharacterState _currentState;
    /// <summary>
    /// Ground line for this character; DoUpdate uses its y as the floor for gravity and the shadow
    /// height, and reward drops use it too.
    /// </summary>
    [System.NonSerialized]
    public Vector3 _spawnedPos;
    private string _characterSkinName;
    private CharacterBase.PartyTag _party;
    private AbilityEnums.PRESET abilityPresetType;
    /// <summary>
    /// Filled by Reset with one entry per AnchorPos value in enum order, so the list index equals
    /// the enum's int value; GetAnchor depends on that.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<Transform> anchorSet;

    /// <summary>캐릭터 크기, 타게팅의 기준이 된다</summary>
    private float _characterSize;
    /// <summary>
    /// Last animation set through SetAnimation, used to skip repeated looping requests.
    /// </summary>
    private string _currentSpineAnimationName = string.Empty;
    private float _currentAnimationTimeScale = 1f;
    private float _currentNormalDamageFontVerticalDiff;

    #region components
    public BuffController buffController;
    public SpecialStatusController statusController;
    public SkillController skillController;
    public AbilityController abilityController;
    public TalentController talentController;

    public SkeletonAnimation spineAnimator;
    public SpriteAttacher[] spriteAttatchers;
   
    #endregion
    
    /// <summary>
    /// Lets only one color-tween coroutine run at a time, so a damage flash and the death fade
    /// replace each other instead of blending.
    /// </summary>
    private UniqueCoroutine ChangeColorUniqueSequence = new UniqueCoroutine();
    /// <summary>
    /// Last state type requested through SetState; SetState compares against it to ignore repeats,
    /// and GetDebugState prints it.
    /// </summary>
    private CharacterState.STATE_TYPE previousState;
    #endregion
    /// <summary>
    /// Per-character random source for evasion rolls.
    /// </summary>
    private System.Random rand = new System.Random();

    /// <summary>
    /// Accumulated velocity from SetForce; DoUpdate applies gravity to y and decelerates x toward
    /// zero.
    /// </summary>
    private Vector2 _curSpeed = Vector2.zero;

    public const string ANIMATION_IDLE = "idle";
    public const string ANIMATION_RUN = "run";

    #region Unity Lifecycle...
    /// <summary>
    /// Editor-time wiring that collects sibling components, the HP bar child, the "shadow" child,
    /// and anchor children found by enum name.
    /// </summary>
    private void Reset()
    {
        
        this.spineAnimator = GetComponent<SkeletonAnimation>();
        this.spriteAttatchers = GetComponents<Spine.Unity.Modules.SpriteAttacher>();
        this.skillController = GetComponent<SkillController>();
        this.statusController = GetComponent<SpecialStatusController>();
        this.abilityController = GetComponent<AbilityController>();
        this.buffController = GetComponent<BuffController>();
        this.talentController = GetComponent<TalentController>();
        this._hpController = GetComponentInChildren<CharacterHpBarContorl>();
        this._shadowTransform = transform.Find("shadow");

        this.anchorSet = new List<Transform>();
        // Goes from NONE up to but not including LAST, so the NONE slot looks for a child
        // literally named "NONE".
        for (AnchorPos a = AnchorPos.NONE; a < AnchorPos.LAST; ++a)
        {
            var tax = transform.Find(a.ToString());
            this.anchorSet.Add(tax);
        }
    }
    protected override void OnEnable()
    {
        base.OnEnable();

        // These subscriptions are removed in OnDisable, so a disabled character gets no HP,
        // cooldown or buff notifications.
        this.abilityController.NotifyHpPctUpdated += this._hpController.OnHpPctChanged;
        this.abilityController.NotifyCooltimeUpdated += this.skillController.OnCooltimeUpdated;

        this.buffController.NotifyBuffUpdated += this.abilityController.OnBuffUpdated;
    }
    protected override void OnDisable()
    {
        base.OnDisable();

        this.abilityController.NotifyHpPctUpdated -= this._hpController.OnHpPctChanged;
        this.abilityController.NotifyCooltimeUpdated -= this.skillController.OnCooltimeUpdated;

        this.buffController.NotifyBuffUpdated -= this.abilityController.OnBuffUpdated;
    }

    private void OnDestroy()
    {
        // Drops this character from BattleManager's enemy list if it is still there when
        // destroyed, so the list never keeps a destroyed object.
        if(Singleton.MonoBehaviour<BattleManager>.Instance != null && Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances.Find(c => c == this) != null)
        {
            Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances.Remove(this);
        }
    }

    /// <summary>
    /// Must run before Initialize, which reads TableData, the ability preset and the skin name
    /// stored here.
    /// </summary>
    public void Instantiated(System.Collections.Generic.List<CharacterBase> teamInstances, int id, AbilityEnums.PRESET abilityPreset, CharacterDataBase charaData)
    {
        this._teamInstances = teamInstances;
        // The same list is later passed back through RemoveCharacterSequence, so the caller's team
        // list is the one that changes.
        this._teamInstances.Add(this);

        this.Id = id;
        this.TableId = charaData.TableId;
        this.abilityPresetType = abilityPreset;     

        this.CharaData = charaData;

        this.talentController.Instantiated(id, charaData.TableData);
        this.skillController.Instantiated(this, charaData.TableData);
        this.abilityController.Instantiated(charaData.TableData, abilityPreset, id, charaData);


        this.SetCharacterSize(charaData.TableData.CharacterSize);
        this.SetCharacterSkinName(charaData.TableData.CharacterModelskin);
        name = string.Copy(charaData.TableData.ResourceKey);


        // A rehired hero starts alive again even if its saved data says it died.
        if (charaData is HirableHeroData) // 캐릭터 사망초기화
        {
            (charaData as HirableHeroData).IsDead.Val = false; 
        }
    }

    /// <summary> 씬 진입시 초기화 </summary>
    public void Initialize()
    {
        // Sub-controllers start in this order because skills read talentController.Talents, so
        // talents must be built first.
        this.statusController.Initalize();
        this.talentController.Initalize(this.TableData.CharacterCategory, this.abilityPresetType);
        this.skillController.Initalize(this, this.talentController.Talents);
        this.abilityController.Initalize();

        this._curSpeed = Vector2.zero;
        this._currentState = null;

        // The skin stored by Instantiated takes effect only here, when the skeleton is rebuilt.
        spineAnimator.initialSkinName = this._characterSkinName;
        spineAnimator.Initialize(true);
        this._currentNormalDamageFontVerticalDiff = 0f;
        this._hpController.Initialize();
    }

    public bool CheckStatusEffect(STATUS_EFFECTS sEffect)
    {
        return statusController.HasStatusEffect(sEffect);
    }

    #endregion

    /// <summary>캐릭터 위치 반환</summary>   
    public Vector3 GetPosition()
    {
        // Returns a far-off sentinel point instead of a position when the transform is
        // unavailable.
        if (transform != null) return transform.position;
        return new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
    }

    /// <summary>캐릭터 transform.position의 Z값과 지면의 Z을 제외한 좌표</summary>
    public Vector3 GetGroundPos()
    {
        // Keeps the current x, uses the spawn height as ground y and always sets z to 0.
        return new Vector3(transform.position.x, _spawnedPos.y, 0);
    }

    /// <summary>
    /// Negative faces left by turning 180° around y and positive faces right; 0 is stored but
    /// leaves the rotation as it was.
    /// </summary>
    public void SetDirection(float forceSign)
    {
        CurDirection = forceSign;
        if (forceSign < 0)
        {
            transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
        else if (forceSign > 0)
        {
            transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }

    public void SetSpawningPosition(Vector3 pos)
    {
        _spawnedPos = pos;
        transform.position = pos;
    }

    public CharacterBase.PartyTag GetTeam()
    {
        return _party;
    }

    public void SetPartyBelongsTo(CharacterBase.PartyTag party)
    {
        _party = party;
    }

    public void SetCharacterType(CharacterBase.CHARACTER_TYPE type)
    {
        CharacterType = type;
    }

    public void SetCharacterSize(float size)
    {
        this._characterSize = size;
    }

    public void SetCharacterSkinName(string skinName)
    {
        _characterSkinName = skinName;
    }

    /// <summary>스파인 애니메이션 설정</summary>
    public void SetAnimation(string animationName, bool isLoop)
    {
        // Three guards skip the call: an empty name, a looping request for the animation already
        // recorded, and any animation already playing on track 0.
        if (string.IsNullOrEmpty(animationName)) return;
        // 이미 루프가 관련된 상태에서 동일한 상태로 변경 요청이 왔을 때 무시함.
        if (isLoop && string.Equals(this._currentSpineAnimationName, animationName)) return;
        if (spineAnimator.state.GetCurrent(0) != null && animationName.ToString() == spineAnimator.state.GetCurrent(0).Animation.Name) return;

        this._currentSpineAnimationName = animationName;
        spineAnimator.state.SetAnimation(0, animationName.ToString(), isLoop);
        OnAnimationChanged();
    }

    public bool GetCharacterIsDead()
    {
        // Dead means only that the current state object is a CharacterStateDead.
        return (_currentState as CharacterStateDead) != null ? true : false;
    }

    public float GetCurrentAnimationEndTime()
    {
        return spineAnimator.state.GetCurrent(0).animationEnd;
    }

    public Transform GetAnchor(string key)
    {
        // An unknown key resolves through AnchorPos.NONE, giving the slot at index 0.
        AnchorPos index = key.Parse<AnchorPos>(AnchorPos.NONE);

        return this.anchorSet[(int)index];
    }

    public Quaternion GetRotation()
    {
        return transform.rotation;
    }

    /// <summary>씬에 존재하는 캐릭터들의 상태 설정</summary>    
    public void SetState(CharacterState.STATE_TYPE nextStateType, float stateTime = float.MaxValue)
    {
        //동일 STATE는 작업 X
        if (this.previousState == nextStateType) return;
        // Recorded before the dead check below, so a refused request still counts as the previous
        // state.
        this.previousState = nextStateType;
        //기존 STATE EXIT수행
        if (_currentState != null) _currentState.OnExit(this);
        //DEAD일 경우 RESTART로만 상태변경을 시킬수있음
        if (nextStateType != CharacterState.STATE_TYPE.RESTART && _currentState as CharacterStateDead != null) return;
        //STATE 생성 ( DEAD는 예외케이스로 변경되지 않도록 처리 )
        switch (nextStateType)
        {
            // Each request builds a fresh state object with the given duration; float.MaxValue
            // means the state has no time limit.
            case CharacterState.STATE_TYPE.IDLE:
                this._currentState = new CharacterState_IDLE(stateTime);
                break;
            case CharacterState.STATE_TYPE.SEEK:
                this._currentState = new CharacterState_FIGHT(stateTime);
                break;
            case CharacterState.STATE_TYPE.READY:
                this._currentState = new CharacterStateReady(stateTime);
                break;
            case CharacterState.STATE_TYPE.USINGSKILL:
                this._currentState = new CharacterStateSkillUsing(stateTime);
                break;
            case CharacterState.STATE_TYPE.UNCONTROLLABLE:
                this._currentState = new ChacterStateUncontrollable(stateTime);
                break;
            case CharacterState.STATE_TYPE.RESTART:
                this._currentState = new CharacterStateWait(stateTime);
                break;
            case CharacterState.STATE_TYPE.DEAD:
                this._currentState = new CharacterStateDead(stateTime);
                break;
            default:
                Debug.LogError("No State Exist" + nextStateType);
                break;
        }
        //STATE ENTER수행
        this._currentState.OnEnter(this);
    }

    /// <summary> 애니메이션 템포 설정  </summary>    
    public void SetAnimationTimeScale(float scale)
    {
        spineAnimator.timeScale = scale;
    }

    /// <summary>
    /// Marks saved hero data dead, clears buffs, force-cancels skills, then tells BattleManager
    /// before switching to the dead state.
    /// </summary>
    public void KillCharacter()
    {
        if (CharaData is HirableHeroData)
            (CharaData as HirableHeroData).IsDead.Val = true;

        buffController.DestroyAllBuffs(this);
        skillController.TryCancleCurrentSkill(this, SKILL.ACTION_TYPE.EVERY, true);

        CharacterEvent ev = new CharacterEvent(this, CharacterEvent.EventMessage.CHARACTER_DIE, 0);
        Singleton.MonoBehaviour<BattleManager>.Instance.ReceiveEvent(ev);

        SetAnimation("die", false);
        // The dead state is assigned directly rather than through SetState, so previousState stays
        // unchanged and OnEnter is not called.
        if (_currentState != null) _currentState.OnExit(this);
        _currentState = null;
        _currentState = new CharacterStateDead(float.MaxValue);

 
        BattleState battle = Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentBattle();
        // Only enemies killed during a BattleStateNormal battle drop a reward, at the death
        // position and ground height.
        if (GetTeam() == CharacterBase.PartyTag.ENEMY && battle as BattleStateNormal != null)                                     
            (battle as BattleStateNormal).GetReward(this.GetPosition(), this._spawnedPos.y);

        RemoveCharacter(true);       
    }

    public void RemoveCharacter(bool wantPlayDeathAnimation)
    {
        StartCoroutine(RemoveCharacterSequence(wantPlayDeathAnimation));
    }

    IEnumerator RemoveCharacterSequence(bool wantPlayDeathAnimation)
    {
        // Nudges the corpse 0.05 along z.
        this.transform.position += new Vector3(0, 0, 0.05f);

        // With the death animation, timing is a 1 s fade to gray, a wait of 10 − 1 = 9 s, and a 1
        // s fade to transparent, about 11 s in all.
        if (wantPlayDeathAnimation)
        {
            float decayTime = 1f;
            yield return StartCoroutine(ChangeColorUniqueSequence.Reapply(this, ChangeColorSequence(Color.white, corpseColor, decayTime)));
            yield return new WaitForSeconds(corpseRemainingTime - decayTime);

            float fadeTime = 1f;
            yield return StartCoroutine(ChangeColorUniqueSequence.Reapply(this, ChangeColorSequence(corpseColor, decayingColor, fadeTime)));
        }

        // Skills are cancelled again because the character could act during the fade.
        skillController.TryCancleCurrentSkill(this, SKILL.ACTION_TYPE.EVERY, true);
        // Effects attached as children are removed explicitly before the object itself is
        // destroyed.
        var effects = this.transform.GetComponentsInChildren<EffectController>();
        for (int i = 0; i < effects.Length; ++i)
        {
            effects[i].Remove();
        }

        _teamInstances.Remove(this);
        UnityEngine.Object.Destroy(gameObject);
    }

    /// <summary>쿨다운 종료 처리</summary>
    internal void SetCoolTimeZero()
    {
        skillController.ForecedCooltimeEnd();
    }
    /// <summary>캐릭터 상태 변경 처리</summary>
    public void OnStateChanged()
    {
        // Runs OnEnter again on the current state; a dead state then removes the character at
        // once, with no corpse fade.
        _currentState.OnEnter(this);

        if (_currentState as CharacterStateDead != null)
        {
            RemoveCharacter(false);
        }
    }
    /// <summary>캐릭터 애니네이션 변경 처리</summary>
    public void OnAnimationChanged()
    {
    }
    /// <summary>캐릭터 각 스텝 시작시 처리</summary>
    public void OnStepChaged(Vector3 targetPosition)
    {
        // SetState(IDLE) below overwrites previousState, so it is saved and restored to keep the
        // pre-step value for SetState's repeat check.
        CharacterState.STATE_TYPE stateBeforeStep = this.previousState;
        if (skillController.TryCancleCurrentSkill(this, SKILL.ACTION_TYPE.EVERY, false)) SetState(CharacterState.STATE_TYPE.IDLE, float.MaxValue);
        this.previousState = stateBeforeStep;
        if (_currentState != null) _currentState.OnExit(this);
        // Restores full opacity in case the character was fading.
        spineAnimator.Skeleton.A = 1.0f;
                      
        // The step-change state is assigned directly, bypassing SetState and its dead-state guard.
        CharacterStateStepChange stepChangeState = new CharacterStateStepChange(float.MaxValue);
        stepChangeState.SetTargetPos(targetPosition);
        this._currentState = stepChangeState;
        _currentState.OnEnter(this);
        
    }

    private void ChangeSkin(string skinKey) // 에볼루션 > main game 에 배치됨.
    {
        this._characterSkinName = skinKey;

        // Rebuilding the skeleton applies the new skin and resets the animation state, so idle is
        // set again afterwards.
        spineAnimator.initialSkinName = skinKey;
        spineAnimator.Initialize(true);
        SetAnimation(ANIMATION_IDLE, true);
    }

    public void ChangeWeaponImage(string resourceKey)
    {
        // A skill still running is cancelled and the character put back to idle before the
        // skeleton is rebuilt under it.
        if (skillController.TryCancleCurrentSkill(this, SKILL.ACTION_TYPE.EVERY, false)) SetState(CharacterState.STATE_TYPE.IDLE, float.MaxValue);

        spineAnimator.Initialize(true);
        // Only the first SpriteAttacher is used; the sprite is registered for the weapon slot
        // under the current initial skin and then attached.
        if (spriteAttatchers != null && spriteAttatchers[0] != null)
        {
            var attacher = spriteAttatchers[0];
            attacher.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(resourceKey);
            spineAnimator.Skeleton.Data.AddUnitySprite(ConstantValue.WeaponSlotName, attacher.sprite, spineAnimator.initialSkinName, attacher.Shader);
            attacher.Attach();
        }
    }

    #region external access api... 
    /// <summary>하위 스테이트에서 타입에 따른 캐릭터 제어용 API</summary>
    public void StartEachStep()
    {
        // Restores the stored time scale and full opacity on the playing track, undoing changes
        // made during the previous step.
        if (spineAnimator.state.GetCurrent(0) != null)
        {
            spineAnimator.state.GetCurrent(0).TimeScale = this._currentAnimationTimeScale;
            spineAnimator.Skeleton.A = 1.0f;
        }
    }


    public void SetHP(double value)
    {
        // Writes HP directly, with no clamp and no death check, then refreshes the HP bar.
        this.abilityController.CurrentHp = value;
        this._hpController.OnHpPctChanged((float)this.abilityController.GetHpRatio());
    }
    /// <summary>스킬 상태에서 다른 타입에 따른 캐릭터 제어용 API</summary>
    public void AddAnimationEvent(Spine.AnimationState.TrackEntryEventDelegate e)
    {
        spineAnimator.state.Event += e;
    }
    /// <summary>스킬 상태에서 다른 타입에 따른 캐릭터 제어용 API</summary>
    public void RemoveAnimationEvent(Spine.AnimationState.TrackEntryEventDelegate e)
    {
        // The time scale is reset to 1 whenever an event handler is removed, so any speed change
        // made by that skill ends with it.
        this.SetAnimationTimeScale(1);
        spineAnimator.state.Event -= e;
    }


    public void AbilityChanged()
    {
        this._hpController.OnHpPctChanged((float)this.abilityController.GetHpRatio());
    }

    public void AddBuff(BuffBase buff)
    {
        this.buffController.AddBuff(buff, this);
    }

    public void AddBarrier(BuffBarrier barrier)
    {
        this.buffController.AddBarrier(barrier, this);
    }

    public void AddSkill(string skillKey)
    {
        skillController.BuildRequiredSkill(this, skillKey);
    }

    /// <summary>캐릭터 레벨 업에 대한 반응, 캐릭터의 능력치가 당호되어져 있는지 확인하고 레벨업 직전일 경우 호출되는 함수 </summary>   
    public void UpdateLevelUp()
    {
        // Only characters that appear among the player's hirable heroes take level values.
        var heroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(this.Id);

        if (heroData == null)
            return;

        this.abilityController.ApplyLevelValue(this.TableId);
    }

    public void UpdateEnchentLevel(CharacterDataBase charaData)
    {
        this.abilityController.ApplyEnchantValue(charaData);
    }


    /// <summary>용사가 Evo 했을때 호출되는 함수</summary>
    public void Evolve(CharacterDataBase charaData)
    {
        CharaData = charaData;

        // 동작흐름 ChangeSkin(용사 Skin 변경) >  skillController.BuildRequiredSkill(용사 평타/스킬변경) > skillController.Initalize(평타/스킬 초기화)
        // > abilityController.ApplyAbilityInTable(치명타/공격력 기타 수치 변경:에볼루션 전 캐릭터 데이타를 전달해서 변경시킴) > SetState(상태초기화)
        var charTableData = CharaData.TableData;
        // ChangeSkin rebuilds the skeleton, so any animation events hooked onto the old animation
        // state have to be added again.
        this.ChangeSkin(charTableData.CharacterModelskin);
        this.skillController.BuildRequiredSkill(this, charTableData.evolveSkillKey);
        this.skillController.Initalize(this, this.talentController.Talents);

        this.abilityController.ApplyAbilityInTable(charaData);
        EffectManager.CreateEffect(ConstantValue.heroEvolveFXKey, this);

        SetState(CharacterState.STATE_TYPE.IDLE, float.MaxValue);
    }

    /// <summary>용사가 Promote 했을때 호출되는 함수</summary>
    public void Promote(CharacterDataBase charaData)
    {
        CharaData = charaData;
        this.abilityController.ApplyAbilityInTable(charaData);
        EffectManager.CreateEffect(ConstantValue.heroPromoteFXKey, this);
    }

    /// <summary>
    /// Rebuilds talents from the category and preset, clears buffs, rebuilds skills and passives,
    /// then reapplies battle-wide buffs.
    /// </summary>
    public void SetTalent()
    {
        this.talentController.Initalize(this.TableData.CharacterCategory, this.abilityPresetType);
        this.buffController.DestroyAllBuffs(this);
        this.skillController.Instantiated(this, this.TableData);
        this.skillController.Initalize(this, this.talentController.Talents);
        this.skillController.ExecutePassiveSkill(this);
        Singleton.MonoBehaviour<BattleManager>.Instance.ApplyingGamePropertyBuff();
        Singleton.MonoBehaviour<BattleManager>.Instance.ApplyingPlayerSkillBuff();
        this.SetState(CharacterState.STATE_TYPE.IDLE, float.MaxValue);
    }


    /// <summary> 캐릭터가 총 받은 데미지 업데이트(실시간) </summary>
    public void UpdateInjuringDamange(double result)
    {
        // Only HeroDataBase characters keep a damage-taken total; other kinds ignore the call.
        var selfHeroData = CharaData as HeroDataBase;
        if(selfHeroData != null)
            selfHeroData.TotalDamageInjures.Val += result;

    }

    #endregion
    #region IConditionCheckable
    CharacterBase iConditionCheckable.GetRealOwner()
    {
        return this;
    }

    /// <summary>
    /// Half of _characterSize, for example 1.2 → 0.6, used as a radius in range checks such as
    /// GetDebugAiRange.
    /// </summary>
    public float GetHalvedSize()
    {
        var radius_halvedSize = this._characterSize / 2f;

        return radius_halvedSize;
    }

    float iConditionCheckable.GetFacingDir()
    {
        return CurDirection;
    }
    #endregion

    /// <summary>
    /// Lerp's t is remaining/total, so it starts at `from` and ends at `to`; with aniTime 1 and
    /// 0.25 s elapsed, t is 0.75, 75% `from`.
    /// </summary>
    IEnumerator ChangeColorSequence(Color from, Color to, float aniTime)
    {
        float remainTime = aniTime;
        while (remainTime > 0)
        {
            spineAnimator.Skeleton.SetColor(Color.Lerp(to, from, remainTime / aniTime));
            yield return null;
            remainTime -= Time.deltaTime;
        }
        // Sets the exact target color because the loop ends on the last frame's value.
        spineAnimator.Skeleton.SetColor(to);
    }

    #region Damaging & Heal

    public double GetCurrentHP()
    {
        return this.abilityController.CurrentHp;
    }

    public double ApplyDamageExplicitly(HitDataBase.APPLY_TYPE dType, double damage, bool isCritical)
    {
        // Once the battle has ended every hit returns 0 with nothing shown.
        if (Singleton.MonoBehaviour<BattleManager>.Instance.IsBattleEnd)
            return 0d;

        Vector3 damagePos = new Vector3();

        damagePos = this.GetAnchor(ConstantValue.CharacterAnchorDamageCount).position;

        // Heals cannot be evaded; EVADE is a percentage, so 25 gives a 0.25 chance against a
        // uniform roll.
        if (dType != HitDataBase.APPLY_TYPE.HEAL)
        {
            if (this.abilityController[AbilityEnums.ABILITY.EVADE] * .01d > this.rand.NextDouble())
            {
                this._hpController.DisplayEvaded(damagePos);
                return 0;
            }
        }
        // Immunity is checked for every type, heals included, and shows an immunity label instead
        // of a number.
        if (this.statusController.CheckDamageTypeImmunity(dType))
        {
            this._hpController.DisplayImmuned(dType, damagePos);
            return 0;
        }

        double resultDamage = GetDefenceAppliedDamamge(dType, damage);

        this._hpController.DisplayValue(dType, damagePos, resultDamage, isCritical);
        // The value returned is the one after defense; heals come back negative.
        this.ApplyTrueDamageImpliedly(resultDamage);
        return resultDamage;
    }

    private double GetDefenceAppliedDamamge(HitDataBase.APPLY_TYPE dType, double damage)
    {
        double resultDamage = damage;

        switch (dType)
        {
            case HitDataBase.APPLY_TYPE.PHYSICS:
                // Defense scales by 2000/(def+2000): def 2000 halves a hit, and def 1000 turns 300
                // into 200; types other than these three pass unchanged.
                double pDef = 2000d / (this.abilityController[AbilityEnums.ABILITY.P_DEF] + 2000d);
                resultDamage *= pDef;
                break;
            case HitDataBase.APPLY_TYPE.MAGIC:
                double mDef = 2000d / (this.abilityController[AbilityEnums.ABILITY.M_DEF] + 2000d);
                resultDamage *= mDef;
                break;
            case HitDataBase.APPLY_TYPE.HEAL:
                // A heal becomes non-negative and then negated, so ApplyTrueDamageImpliedly's
                // subtraction raises HP.
                resultDamage = -Sheet.Common.MathExt.Clamp(resultDamage, 0, double.MaxValue); //데미지를 음수로 만듬
                break;
        }
        return resultDamage;
    }

    public void ApplyTrueDamageImpliedly(double damage)
    {
        // Only positive damage is offered to barriers, and HP loses what ApplyBarrier returns;
        // heals go straight to HP.
        double exceed = damage > 0 ? buffController.ApplyBarrier(damage) : damage;
        this.abilityController.CurrentHp -= exceed;        

        if (damage > 0d)
        {
            // A hit flashes the skeleton FireBrick red back to white over 0.2 s.
            StartCoroutine(ChangeColorUniqueSequence.Reapply(this, ChangeColorSequence(ColorPallete.FireBrickRed, Color.white, 0.2f)));
        }

        // HP at or below zero kills the character, and HP above the HP stat is clamped down to it.
        if(this.abilityController.CurrentHp <= 0)
        {
            KillCharacter();
        }
        else if(this.abilityController.CurrentHp > this.abilityController[AbilityEnums.ABILITY.HP])
        {
            this.abilityController.CurrentHp = this.abilityController[AbilityEnums.ABILITY.HP];
        }

        this._hpController.OnHpPctChanged((float)this.abilityController.GetHpRatio());        
    }

    #endregion


    /// <summary>
    /// Forces add to the current velocity, so repeated knockbacks stack; DoUpdate uses them up.
    /// </summary>
    public void SetForce(Vector2 vec)
    {
        _curSpeed += vec;
    }

    /// <summary>
    /// Direction is both the facing and the speed multiplier, so −1 at speed 3 moves 3 units per
    /// second left.
    /// </summary>
    public void Moveto(float direction, float Speed)
    {
        this.SetAnimation(ANIMATION_RUN, true);

        this.SetDirection(direction);
        this.transform.position += new Vector3(direction, 0, 0) * Speed * Time.deltaTime;
    }

    public void DoUpdate(float dt)
    {
        bool onGround = true;
        Vector2 gapVec = Vector2.zero;
        // Gravity applies only at or above spawn height; if the next step would sink below it, the
        // move snaps exactly to ground and vertical speed resets.
        if (transform.position.y >= _spawnedPos.y)
        {

            _curSpeed.y += ConstantValue.GravirtyForce.y * dt;
            if (transform.position.y + (_curSpeed.y * dt) < _spawnedPos.y)
            {
                gapVec.y = _spawnedPos.y - transform.position.y;
                _curSpeed.y = 0;
                onGround = true;
            }
            else
            {
                gapVec.y = _curSpeed.y * dt;
                onGround = false;
            }
        }

        //이동 가속력 처리
        if (Mathf.Abs(_curSpeed.x) > float.Epsilon)
        {
            float speedSign = Mathf.Sign(_curSpeed.x);
            _curSpeed.x -= speedSign * ConstantValue.KnockBackSpeedDeceleration * dt;

            if (speedSign * Mathf.Sign(_curSpeed.x) <= 0f)
            {
                _curSpeed.x = 0;
            }
            gapVec.x = _curSpeed.x * dt;
        }
        transform.position = transform.position + (Vector3)gapVec;

        // Vertical speed is cleared whenever the character ends the frame grounded, so upward
        // forces last only while airborne.
        if (onGround) _curSpeed.y = 0;

        //그림자 위치 처리
        if (this._shadowTransform != null)
        {
            Vector3 pos = transform.position;
            pos.y = _spawnedPos.y;
            this._shadowTransform.position = pos;
        }

        if (_currentState != null) _currentState.OnUpdate(this, dt);
        else Debug.DrawRay(transform.position, transform.up, Color.red);
    }

    //공격기능을 가진 함수 ( 스킬 또는 기본공격 )
    public void DoAttack(float direction)
    {
        // The USINGSKILL state is entered only when SkillController reports it started a skill.
        this.SetDirection(direction);
        if (this.skillController.TryExecuteSkill(this, this.abilityController[AbilityEnums.ABILITY.ATKSPD])) this.SetState(CharacterState.STATE_TYPE.USINGSKILL, float.MaxValue);
    }


    /// <summary> 각 STEP 시작시점 </summary>
    public void OnBattleStepStart()
    {
        // IDLE runs first so a step starts from a clean state, then passives apply.
        this.SetState(CharacterState.STATE_TYPE.IDLE, float.MaxValue);
        this.skillController.ExecutePassiveSkill(this);
    }

    public void OnEquipmentAbilityChanged(CharacterDataBase charaData, EquipmentData.TYPE type)
    {
        this.abilityController.ApplyEquipmentsValues(charaData, type);
    }

    public float GetDebugAiRange()
    {
        return this.TableData.AiRange + this.GetHalvedSize();
    }

    public string GetDebugState()
    {
        string debugMessage = string.Empty;

        // Prints the last requested state type, not the type of the current state object.
        debugMessage += "현재 STATE :" + this.previousState.ToString() + "\n";
        debugMessage += "팀 : " + this._party.ToString();

        if (this.abilityController != null)
        {
            debugMessage += "\n체력 : " + this.abilityController.CurrentHp.ToCustomBigNum() + " / "
            + this.abilityController[AbilityEnums.ABILITY.HP].ToCustomBigNum();
        }

        return debugMessage;
    }
}


/// <summary>
/// 캐릭터에 관련된 이벤트 값.
/// 함수, 애니메이션이 아닌 몬스터젠, 전투매니저가 캐릭터에게 잡을 완료했거나, 몬스터의 체력이 0이 되었을때 전투매니저에게 등에 값을 전달하는 클래스
/// </summary>
public class CharacterEvent
{
    public enum EventMessage
    {
        CHARACTER_DIE,
        CHARACTER_DEAD,
        CHARACTER_ARRIVED,
        CAMERA_ARRIVED,
        CHARACTER_CHARM_FINISHED,
        ENEMY_EXTERMINATED,
        PLAYERPARTY_EXTERMINATED,
        BATTLE_START,
        NONE,
    }

    public CharacterBase _sender { get; set; }
    public float _waitTime;
    public EventMessage _message { get; set; }

    public CharacterEvent(CharacterBase sender, EventMessage e, float waitTime)
    {
        this._sender = sender;
        this._message = e;
        this._waitTime = waitTime;
    }

    /// <summary>
    /// Counts down and never goes below zero.
    /// </summary>
    public void ReduceWaitTime(float dt)
    {
        this._waitTime -= dt;
        if (_waitTime <= 0) _waitTime = 0f;
    }
}
