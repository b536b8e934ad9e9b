/*
 * Defines a character's behaviour states as objects whose OnEnter, OnUpdate and OnExit hooks
 * receive the owning character. Timed states keep a _time set in the constructor and subtract dt
 * in OnUpdate, and several request IDLE once it falls below zero. IDLE moves to SEEK while living
 * hostiles remain. The step state runs right until it reaches a target x, then moves to READY. The
 * fight state closes in on the nearest enemy and attacks once it is in range. Every transition is
 * a SetState call on the owner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CharacterState
{
        public string _animationName { get; set; }
        /// <summary>
        /// Seconds left for timed states; states without a timeout ignore it.
        /// </summary>
        protected float _time;
        public CharacterState() { }
        public CharacterState(float time)
        {
                _time = time;
        }

        public virtual void OnEnter(CharacterBase owner)
        {
        }

        public virtual void OnUpdate(CharacterBase owner, float dt)
        {
        }

        public virtual void OnExit(CharacterBase owner)
        {
        }

        public enum STATE_TYPE
        {
                IDLE,
                ADJUSTMOVE,
                SEEK,
                READY,
                WAIT,
                USINGSKILL,
                DEAD,
                RESTART,
                UNCONTROLLABLE,
        }
}

public class CharacterStateDead : CharacterState
{
        public CharacterStateDead(float time)
        {
                _time = time;
        }
        public override void OnEnter(CharacterBase owner)
        {
                base.OnEnter(owner);
                // Unity carries out Destroy at the end of the current frame, not immediately.
                UnityEngine.GameObject.Destroy(owner.gameObject);
        }

        public override void OnUpdate(CharacterBase owner, float dt)
        {
                // Switches only once _time is below zero, so with _time 0 one more update passes
                // first.
                if (_time < 0.0f)
                {
                        owner.SetState(CharacterState.STATE_TYPE.IDLE);
                }
                else
                {
                        _time -= dt;
                }
        }

        public override void OnExit(CharacterBase owner)
        {
                base.OnExit(owner);
        }
}

public class CharacterState_IDLE : CharacterState
{

        public CharacterState_IDLE(float time)
        {
                _time = time;
        }
        public override void OnEnter(CharacterBase owner)
        {
                base.OnEnter(owner);

                owner.SetAnimationTimeScale(1.0f);
                // Resets the time scale, which skills change to match attack speed.
                owner.SetAnimation("idle", true);
        }

        public override void OnUpdate(CharacterBase owner, float dt)
        {
                // Any living hostile to the owner's team sends it to SEEK, so IDLE lasts only
                // while none remain.
                int remainingEnemyCount = BattleManager.Instance.GetRemainigAliveHostile(owner.GetTeam());
                if (remainingEnemyCount != 0)
                {
                        owner.SetState(CharacterState.STATE_TYPE.SEEK);
                }
        }

        public override void OnExit(CharacterBase owner)
        {
                base.OnExit(owner);
        }
}

public class CharacterStateReady : CharacterState
{
        public CharacterStateReady(float time)
        {
                _time = time;
        }

        public override void OnEnter(CharacterBase owner)
        {
                // READY only loops the idle animation; nothing in this state leaves it.
                owner.SetAnimation("idle", true);
        }

        public override void OnUpdate(CharacterBase owner, float dt)
        {
        }

        public override void OnExit(CharacterBase owner)
        {
                base.OnExit(owner);
        }
}

public class CharacterStateSkillUsing : CharacterState
{
        public CharacterStateSkillUsing(float time)
        {
                _time = time;
        }
        public override void OnEnter(CharacterBase owner)
        {
                base.OnEnter(owner);
        }

        public override void OnUpdate(CharacterBase owner, float dt)
        {
                // IDLE is requested once _time drops below zero, the same countdown as the dead
                // state.
                if (_time < 0.0f)
                {
                        owner.SetState(CharacterState.STATE_TYPE.IDLE);
                }
                else
                {
                        _time -= dt;
                }
        }

        public override void OnExit(CharacterBase owner)
        {
                base.OnExit(owner);
        }
}

public class CharacterStateStepChange : CharacterState
{
        Vector3 _targetPos;
        public CharacterStateStepChange(float time)
        {
                _time = time;
        }

        public void SetTargetPos(Vector3 pos)
        {
                _targetPos = pos;
        }

        public override void OnEnter(CharacterBase owner)
        {
                base.OnEnter(owner);

                owner.SetAnimation("run", true);
                owner.SetAnimationTimeScale(1.5f);
        }

        public override void OnUpdate(CharacterBase owner, float dt)
        {
                // Does not return after requesting IDLE, so the distance check below still runs in
                // the same update and may request READY.
                if (_time < 0.0f)
                {
                        owner.SetState(CharacterState.STATE_TYPE.IDLE);
                }

                _time -= dt;

                // Moves toward positive x and stops once the owner reaches or passes the target.
                // An owner at 4.9 with a target at 5 keeps moving; at 5.0 it requests READY with
                // 1.0.
                var distance = owner.GetPosition().x - _targetPos.x;
                if (distance >= 0.0f)
                {
                        owner.SetState(CharacterState.STATE_TYPE.READY, 1.0f);
                        return;
                }

                var speed = ConstantValue.StepMoveSpeed;
                owner.Moveto(1.0f, speed);
        }

        public override void OnExit(CharacterBase owner)
        {
                base.OnExit(owner);
        }
}

public class ChacterStateUncontrollable : CharacterState
{

        public ChacterStateUncontrollable(float time)
        {
                _time = time;
        }
        /// <summary>
        /// Keeps the owner idle at normal speed, with no timer and no transition of its own.
        /// </summary>
        public override void OnEnter(CharacterBase owner)
        {
                base.OnEnter(owner);

                owner.SetAnimationTimeScale(1.0f);
                owner.SetAnimation("idle", true);
        }

        public override void OnUpdate(CharacterBase owner, float dt)
        {

        }

        public override void OnExit(CharacterBase owner)
        {
                base.OnExit(owner);
        }
}

public class CharacterStateWait : CharacterState
{
        public CharacterStateWait(float time)
        {
                _time = time;
        }

        public override void OnEnter(CharacterBase owner)
        {
                base.OnEnter(owner);
                owner.SetAnimation("idle", true);
        }

        /// <summary>
        /// Counts down and switches to IDLE. The second check lets the switch happen in the same
        /// update in which the time runs out.
        /// </summary>
        public override void OnUpdate(CharacterBase owner, float dt)
        {
                if (_time < 0.0f)
                {
                        owner.SetState(CharacterState.STATE_TYPE.IDLE);
                        return;
                }

                _time -= dt;

                // Draws the owner's up vector in green in the scene view for this frame.
                Debug.DrawRay(owner.transform.position, owner.transform.up, Color.green);
                if (_time < 0.0f)
                        owner.SetState(CharacterState.STATE_TYPE.IDLE);
                return;
        }

        public override void OnExit(CharacterBase owner)
        {
                base.OnExit(owner);
        }
}

public class CharacterState_FIGHT : CharacterState
{
        public CharacterState_FIGHT(float time)
        {
                _time = time;
        }

        public override void OnEnter(CharacterBase caster)
        {
                base.OnEnter(caster);
        }

        public override void OnUpdate(CharacterBase caster, float dt)
        {
                // Without a living enemy within 9000, the character returns to IDLE.
                CharacterBase enemy = BattleManager.Instance.GetNearestEnemyCharacter(9000.0f, ref caster);
                if(enemy == null || enemy.GetCharacterIsDead())
                {
                        caster.SetState(CharacterState.STATE_TYPE.IDLE);
                        return;
                }

                var dx = enemy.GetPosition().x - caster.GetPosition().x;
                var aiRange = caster.TableData.AiRange;
                var dis = caster.GetPosition().x - enemy.GetPosition().x;
                var d2 = dis * dis;
                // The engage range is the AI range plus both half sizes, compared squared. With
                // AiRange 2 and half sizes 0.5 each, the range is 3. At a gap of 4, 9 < 16 and the
                // caster moves; at a gap of 3 it attacks.
                var range = aiRange + enemy.GetHalvedSize() + caster.GetHalvedSize();

                if (range * range < d2)
                {
                        // Speed comes from MOVSPD, or 1 with no ability controller. It is floored
                        // at 0.1, so a heavily slowed character still closes in.
                        float speed = caster.abilityController != null ? (float)caster.abilityController[AbilityEnums.ABILITY.MOVSPD] : 1.0f;
                        if (speed < 0.1f) speed = 0.1f;
                        caster.Moveto(Mathf.Sign(dx), speed);
                }
                else
                {
                        // Mathf.Sign returns 1 when the enemy is to the right or at the same x,
                        // and -1 otherwise.
                        caster.DoAttack((Mathf.Sign(dx)));
                }
        }

        public override void OnExit(CharacterBase owner)
        {
                base.OnExit(owner);
        }
}
