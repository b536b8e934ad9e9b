/*
 * A pooled battle projectile whose behaviour is built from five swappable strategy objects: Fire
 * sets the launch velocity once, Updating runs each frame, Move advances position, Hit looks for
 * targets and Land stops it on the ground. Initalize places it at the caster's anchor and sets its
 * sprite and trail effect. DesignStrategy then picks strategies from the data's move type and
 * starts ProjectileSequence, which fires the projectile and returns it to the pool after Lifetime
 * seconds. Each frame NormalUpdate either lands it or calls Move and then Hit. Strategies change
 * the projectile through UpdateSpeed, UpdatePosition and by replacing its strategy fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Projectile : FreePoolableListComponent<Projectile>, iConditionCheckable
{
	const string poolHolder = "(Pool)Projectiles";
	[SerializeField]
	private SpriteRenderer _renderer;
	private Transform _trf;
	private CSVData.ProjectileData _data
	{
		get;
		set;
	}

	private CharacterBase.PartyTag _team;
	private EffectController _durationFxController;

	/// <summary>
	/// The do-nothing defaults let Update run on a projectile that has no real strategy yet, or
	/// whose strategies Land has switched off, without null checks.
	/// </summary>
	public Zalvorio.ProjStrategy.iProjectileUpdating Updating = new Zalvorio.ProjStrategy.UpdateNothing();
	public Zalvorio.ProjStrategy.iProjectileFire Fire = new Zalvorio.ProjStrategy.FireNothing();
	public Zalvorio.ProjStrategy.iProjectileHit Hit = new Zalvorio.ProjStrategy.HitNothing();
	public Zalvorio.ProjStrategy.iProjectileLand Land = new Zalvorio.ProjStrategy.LandNothing();
	public Zalvorio.ProjStrategy.iProjectileMove Move = new Zalvorio.ProjStrategy.MoveNothing();

	/// <summary>
	/// Velocity in units per second; UpdateSpeed adds to it and UpdatePosition scales it by
	/// Time.deltaTime.
	/// </summary>
	public Vector3 CurSpeed
	{
		get;
		private set;
	}

	#region MonoBehaviour
	void Reset()
	{
		_renderer = GetComponentInChildren<SpriteRenderer>();
	}

	void Awake()
	{
		_trf = transform;
	}
	#endregion


	#region Lifecycle
	/// <summary>
	/// Ends the duration effect before pooling; HitNormal and ProjectileSequence both end a
	/// projectile through this.
	/// </summary>
	public void Remove()
	{
		KillEffect();
		ReturnToPool();
	}

	/// <summary>
	/// Builds the hit result for hitResultIds on behalf of the caster, then passes the skill unit
	/// to ApplyTalent before returning it.
	/// </summary>
	public HitResultBase GenerateHitResult(CharacterBase caster, string hitResultIds, SkillHitresultUnit unit)
	{
		var hitResult = Singleton.Normal<GameDataManager>.Instance
						   .CloneHitResult(hitResultIds)
						   .ToHitResult(caster);
		hitResult.ApplyTalent(unit);
		return hitResult;
	}

	/// <summary>
	/// Uses _trf from Awake. _data must be set before StartEffect, which reads its Durationfx.
	/// </summary>
	public void Initalize(CSVData.ProjectileData projData, CharacterBase caster, CharacterBase target, SkillHitresultUnit unit)
	{
		_trf.position = caster.GetAnchor(projData.SpawnAnchor).position;
		_data = projData;
		_team = caster.GetTeam();
		// Reset because UpdateSpeed accumulates and a pooled instance would otherwise keep its
		// previous velocity.
		CurSpeed = Vector2.zero;
		if (!string.IsNullOrEmpty(projData.ProjectileResource))
		{
			_renderer.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("projectiles/{0}", projData.ProjectileResource));
		}
		else
		{
			_renderer.sprite = null;
		}

		StartEffect();
		DesignStrategy(projData, caster, target, unit);
	}

	/// <summary>
	/// Target position and ground height are captured once, so the DIRECT and PARABOLIC shots aim
	/// where the target was at spawn, while HOMING follows its transform. ACCEL and FIXED assign no
	/// Updating, Fire or Move here. Hit and Land are assigned for every move type, and the sequence
	/// starts last, once all strategies are in place.
	/// </summary>
	void DesignStrategy(CSVData.ProjectileData projData, CharacterBase caster, CharacterBase target, SkillHitresultUnit unit)
	{
		var oriTarget = target;
		var targetPos = target.GetAnchor(projData.TargetAnchor).position;
		var targetGroundPos = target.GetGroundPos().y;
		HitResultBase hitresult = GenerateHitResult(caster, _data.HitresultID, unit);
		var skHitresultUnit = unit;

		switch (_data.Movetype)
		{
			case CSVData.PROJ_MOVE.DIRECT:
				{
					Updating = new Zalvorio.ProjStrategy.NormalUpdate(_data, targetGroundPos);
					Fire = new Zalvorio.ProjStrategy.FireStraight(_data, targetPos);
					Move = new Zalvorio.ProjStrategy.MoveNormal(_data);
				}
				break;
			case CSVData.PROJ_MOVE.PARABOLIC:
				{
					Updating = new Zalvorio.ProjStrategy.NormalUpdate(_data, targetGroundPos);
					Fire = new Zalvorio.ProjStrategy.FireParabollic(_data, targetPos);
					Move = new Zalvorio.ProjStrategy.MoveGravity(_data, targetGroundPos);
				}
				break;
			case CSVData.PROJ_MOVE.ACCEL:
				break;
			case CSVData.PROJ_MOVE.FIXED:
				break;
			case CSVData.PROJ_MOVE.HOMING:
				{
					Updating = new Zalvorio.ProjStrategy.NormalUpdate(_data, targetGroundPos);
					Fire = new Zalvorio.ProjStrategy.FireParabollic(_data, targetPos);
					Move = new Zalvorio.ProjStrategy.MoveHoming(_data, target.transform);
				}
				break;
		}

		// A non-penetrating hit removes the projectile on its first hit; a penetrating one keeps
		// flying and hits each character at most once.
		if (!_data.IsPentrate)
		{
			Hit = new Zalvorio.ProjStrategy.HitNormal(caster, _data, hitresult, skHitresultUnit);
		}
		else
		{
			Hit = new Zalvorio.ProjStrategy.HitPentratable(caster, _data, hitresult, skHitresultUnit);
		}
		Land = new Zalvorio.ProjStrategy.LandNormal(_data);
		StartCoroutine(ProjectileSequence());
	}
	#endregion

	#region Projectile Methods
	void Update()
	{
		Updating.Do(this);
	}

	/// <summary>
	/// Fire runs as soon as the coroutine starts; after Lifetime seconds the projectile is removed
	/// whether or not it hit or landed.
	/// </summary>
	IEnumerator ProjectileSequence()
	{
		Fire.Do(this);
		yield return new WaitForSeconds(_data.Lifetime);

		Remove();
	}

	public void UpdateSpeed(Vector3 speedDiff)
	{
		CurSpeed += speedDiff;
	}

	public void UpdatePosition()
	{
		transform.position += CurSpeed * Time.deltaTime;
	}
	#endregion

	#region Duration Effect Handling
	public void StartEffect()
	{
		_durationFxController = EffectManager.CreateEffect(_data.Durationfx, _trf);
	}

	public void KillEffect()
	{
		if (_durationFxController != null)
		{
			_durationFxController.Remove();
			_durationFxController = null;
		}
	}
	#endregion


	#region iConditionCheckable TeamCheking
	UnityEngine.Vector3 iConditionCheckable.GetPosition()
	{
		return _trf.position;
	}

	/// <summary>
	/// Zero size makes range checks treat the projectile as a point.
	/// </summary>
	float iConditionCheckable.GetHalvedSize()
	{
		return 0;
	}

	/// <summary>
	/// The sign of horizontal speed gives the facing, so a shot moving left reports a negative
	/// value.
	/// </summary>
	float iConditionCheckable.GetFacingDir()
	{
		return CurSpeed.x;
	}

	CharacterBase.PartyTag iConditionCheckable.GetTeam()
	{
		return _team;
	}

	CharacterBase iConditionCheckable.GetRealOwner()
	{
		// Only logs an error and returns null.
		Debug.LogError("여기엔 문제가 있다");
		return null;
	}
	#endregion

	#region Unity.Pool.PoolableListComponent<T>
	protected override string GetDisabledObjectHolderName()
	{
		return poolHolder;
	}
	#endregion
}
namespace Zalvorio.ProjStrategy
{
	#region FireStrategy

	public class FireNothing : iProjectileFire
	{
		void iProjectileFire.Do(Projectile proj)
		{

		}
	}

	/// <summary>
	/// Sets velocity toward the spawn-time target at magnitude Speed: a target 3 right and 4 up
	/// with Speed 10 gives (6, 8). This relies on CurSpeed having been reset to zero, because
	/// UpdateSpeed adds.
	/// </summary>
	public class FireStraight : iProjectileFire
	{
		private CSVData.ProjectileData _data;
		private FireStraight() { }
		private Vector3 targetPos;
		public FireStraight(CSVData.ProjectileData data, Vector3 targetPos)
		{
			_data = data;
			this.targetPos = targetPos;
		}

		public void Do(Projectile proj)
		{
			Vector3 dirVec = (targetPos - proj.transform.position).normalized * _data.Speed;
			proj.transform.RotateToDirection2D(dirVec);
			proj.UpdateSpeed(dirVec);
		}
	}

	/// <summary>
	/// The launch velocity comes from MuzzleVelocity2D for the displacement, launch angle and
	/// ParabolicGravity; MoveGravity applies the same gravity, so the arc is computed with matching
	/// values.
	/// </summary>
	public class FireParabollic : iProjectileFire
	{
		private Vector3 targetPos;
		private CSVData.ProjectileData _data;
		private float _oriTargetGround;
		private FireParabollic() { }
		public FireParabollic(CSVData.ProjectileData data, Vector3 targetPos)
		{
			_data = data;
			this.targetPos = targetPos;
		}

		public void Do(Projectile proj)
		{
			var speed = PhysicsExt.MuzzleVelocity2D(targetPos - proj.transform.position, _data.Angle, _data.ParabolicGravity());
			proj.transform.RotateToDirection2D(speed);
			proj.UpdateSpeed(speed);
		}
	}
	#endregion


	#region HitStrategy Collions
	public class HitNothing : iProjectileHit
	{
		void iProjectileHit.Try(Projectile proj)
		{

		}
	}

	/// <summary>
	/// Takes the characters matching CastCon but checks RangeCon only against the first of them; if
	/// that passes, the result is applied to the whole list and the projectile is removed.
	/// </summary>
	public class HitNormal : iProjectileHit
	{
		private HitNormal() { }
		public HitNormal(CharacterBase caster, CSVData.ProjectileData data, HitResultBase hitresult, SkillHitresultUnit unit)
		{
			_caster = caster;
			this.data = data;
			this.hitresult = hitresult;
			this.unit = unit;
		}

		private CharacterBase _caster;
		CSVData.ProjectileData data;
		HitResultBase hitresult;
		SkillHitresultUnit unit;

		public void Try(Projectile proj)
		{
			var result = BattleManager.Instance.GetSatisfacations(proj, data.CastCon);
			if (result.Count < 1)
			{
				return;
			}
			if (data.RangeCon.Check(proj, result[0]))
			{
				hitresult.ExecuteResult(_caster, result, unit);
				proj.Remove();
			}
		}
	}

	/// <summary>
	/// Each character newly inside RangeCon is recorded and triggers one application of the result
	/// to everyone matching CastCon, so two new characters in one frame run ExecuteResult twice.
	/// </summary>
	public class HitPentratable : iProjectileHit
	{
		private CharacterBase _caster;
		private CSVData.ProjectileData _data;
		private HitResultBase _hitresult;
		private SkillHitresultUnit _unit;
		private HitPentratable() { }
		public HitPentratable(CharacterBase caster, CSVData.ProjectileData data, HitResultBase hitresult, SkillHitresultUnit unit)
		{
			_caster = caster;
			_data = data;
			_hitresult = hitresult;
			_unit = unit;
		}
		/// <summary>
		/// Kept for the life of this strategy instance; DesignStrategy creates a new one for each
		/// launch, so the list starts empty.
		/// </summary>
		List<CharacterBase> _characterHits = new List<CharacterBase>();
		public void Try(Projectile proj)
		{
			var result = BattleManager.Instance.GetSatisfacations(proj, _data.RangeCon);
			for (var i = 0; i < result.Count; ++i)
			{
				if (!_characterHits.Contains(result[i]))
				{
					_characterHits.Add(result[i]);
					var finalResult = BattleManager.Instance.GetSatisfacations(proj, _data.CastCon);
					_hitresult.ExecuteResult(_caster, finalResult, _unit);
				}
			}
		}
	}

	#endregion

	#region LandStrategy
	public class LandNothing : iProjectileLand
	{
		void iProjectileLand.Do(Projectile proj)
		{
		}
	}

	/// <summary>
	/// Replaces Hit and Updating with do-nothing strategies and ends the effect, so the projectile
	/// stops moving and hitting but stays until its Lifetime expires.
	/// </summary>
	public class LandNormal : iProjectileLand
	{
		private CSVData.ProjectileData data;
		private LandNormal() { }
		public LandNormal(CSVData.ProjectileData data)
		{
			this.data = data;
		}
		public void Do(Projectile proj)
		{
			proj.Hit = new HitNothing();
			proj.Updating = new UpdateNothing();
			proj.KillEffect();
		}
	}
	#endregion

	#region MoveStratedy
	public class MoveNothing : iProjectileMove
	{
		void iProjectileMove.Do(Projectile proj)
		{

		}
	}

	public class MoveNormal : iProjectileMove
	{
		private CSVData.ProjectileData _data;
		private MoveNormal() { }
		public MoveNormal(CSVData.ProjectileData data)
		{
			_data = data;
		}
		public void Do(Projectile proj)
		{
			proj.UpdatePosition();
			proj.transform.RotateToDirection2D(proj.CurSpeed);
		}
	}

	public class MoveGravity : iProjectileMove
	{
		private CSVData.ProjectileData _data;
		private float _oriTargetGround;
		private MoveGravity() { }
		public MoveGravity(CSVData.ProjectileData data, float oriTargetGround)
		{
			_data = data;
			_oriTargetGround = oriTargetGround;
		}


		/// <summary>
		/// Gravity is added to vertical speed before moving: with ParabolicGravity -20 and
		/// deltaTime 0.02, vertical speed drops by 0.4 each frame.
		/// </summary>
		public void Do(Projectile proj)
		{
			proj.UpdateSpeed(new Vector3(0, _data.ParabolicGravity() * Time.deltaTime, 0));
			proj.transform.RotateToDirection2D(proj.CurSpeed);
			proj.UpdatePosition();
		}
	}

	public class MoveHoming : iProjectileMove
	{
		private CSVData.ProjectileData _data;
		private Transform _oriTargetTrf;
		private Vector3 _lastPos;
		private MoveHoming() { }
		public MoveHoming(CSVData.ProjectileData data, Transform oriTargetTrf)
		{
			_data = data;
			_oriTargetTrf = oriTargetTrf;
			_lastPos = _oriTargetTrf.position;
		}

		/// <summary>
		/// While the target exists, it aims at the target's current position; once the target is
		/// destroyed, it keeps heading for the last position seen. UpdateSpeed with the difference
		/// sets CurSpeed exactly to Speed toward that point, so Fire's launch velocity is replaced
		/// on the first move.
		/// </summary>
		public void Do(Projectile proj)
		{
			if (_oriTargetTrf != null)
			{
				_lastPos = _oriTargetTrf.position;
			}
			var movDir = (_lastPos - proj.transform.position).normalized;
			Vector3 predictSpd = movDir * _data.Speed;
			proj.UpdateSpeed(predictSpd - proj.CurSpeed);
			proj.transform.RotateToDirection2D(proj.CurSpeed);
			proj.UpdatePosition();
		}

	}

	#endregion

	#region UpdateStrategy
	public class UpdateNothing : iProjectileUpdating
	{
		void iProjectileUpdating.Do(Projectile proj)
		{

		}
	}

	/// <summary>
	/// The landing test applies only while velocity points along ConstantValue.GravirtyForce, so a
	/// shot fired upward from below the target's ground height is not landed at once. Otherwise
	/// Move runs before Hit, so hits are tested at the new position.
	/// </summary>
	public class NormalUpdate : iProjectileUpdating
	{
		private CSVData.ProjectileData _data;
		private float _targetGroundPos;
		private NormalUpdate() { }
		public NormalUpdate(CSVData.ProjectileData data, float targetGroundPos)
		{
			_data = data;
			_targetGroundPos = targetGroundPos;
		}

		void iProjectileUpdating.Do(Projectile proj)
		{
			if (Vector2.Dot(proj.CurSpeed, ConstantValue.GravirtyForce) > 0)
			{
				if (proj.transform.position.y < _targetGroundPos)
				{
					proj.Land.Do(proj);
					return;
				}
			}
			proj.Move.Do(proj);
			proj.Hit.Try(proj);
		}
	}
	#endregion
}
