/*
 * Launches a treasure sprite from a spawn point along a ballistic arc, then opens, fades and hides
 * it once it drops below the height it started at. SpawnTreasure resets the object for reuse,
 * Update runs the SPAWNED motion through BouncingMove, landing calls GetTreasure, and the GETTED
 * fade ends in RemoveTreasure, whose REMOVED state lets the next spawn reactivate it.
 */
using UnityEngine;

public class TreasureEffectController : MonoBehaviour {
	public Sprite ClosedTreasure;
	public Sprite OpenedTreasure;

	private SpriteRenderer _renderer;
	
	private void Awake() {
		_transform = GetComponent<Transform>();
		_renderer = GetComponent<SpriteRenderer>();
	}

	public void SpawnTreasure(Vector3 spawnPosition) {
		if(state == MoveState.REMOVED) {
			gameObject.SetActive(true);
		}

		_groundYPos = spawnPosition.y;

		_transform.position = spawnPosition;
		state = MoveState.SPAWNED;

		// The angle is in radians, between 1.5 and 2.2, so Sin stays above 0.8 and the launch is
		// near vertical. Cos runs from about 0.07 to about -0.59, so the drift is mostly to the
		// left.
		angle = Random.Range(1.5f, 2.2f);

		_velocity = new Vector2(Force * Mathf.Cos(angle), Force * Mathf.Sin(angle));


		PassedTime = 0f;

		_renderer.sprite = ClosedTreasure;
	}

	public bool isActivated;	
	public enum MoveState {
		SPAWNED,
		GETTED,
		REMOVED
	}

	public MoveState state;

	public Transform _transform;
	
	public float BounCingFactor;
	public float MoveTime;
	public float LifeTime;
	public float PassedTime;
	public Vector2 targetPosition;
	
	public float _groundYPos;
	public float Gravity = 9.8f;
	public float Force;
	public float angle;
	public Vector2 _velocity;
	private void Update() {
		float dt = Time.deltaTime;
		
		if(state == MoveState.SPAWNED) {
			BouncingMove(dt);
			PassedTime += dt;
			BouncingMove(dt);	

		} else if(state == MoveState.GETTED) {
			PassedTime += dt;
			// Alpha falls linearly from 1 to 0 over LifeTime: with LifeTime 2 and PassedTime 0.5,
			// alpha is 0.75.
			_renderer.color = new Color(1, 1, 1, Mathf.Lerp(1, 0, PassedTime / LifeTime));
			if(PassedTime >= LifeTime) {
				RemoveTreasure();
			}
		}
	}

	public void RemoveTreasure() {
		gameObject.SetActive(false);
		state = MoveState.REMOVED;
	}

	public void BouncingMove(float dt) {
		// The spawn y is the ground line. The first step never lands, because y starts equal to it
		// and the launch goes upward.
		if(_transform.position.y < _groundYPos) {
			_velocity = Vector2.zero;
			_transform.position = new Vector3(_transform.position.x, _groundYPos, _groundYPos);
			GetTreasure();
		} else {
			_velocity.y -= Gravity * dt;
		}

		_transform.position = new Vector3(_transform.position.x + (_velocity.x * dt), _transform.position.y + (_velocity.y * dt), _transform.position.y + (_velocity.y * dt));
		
	}

	public Vector2 GetVector2Position() {
		return new Vector2(_transform.position.x, _transform.position.y); 	
	}

	public void GetTreasure() {
		PassedTime = 0f;
		_renderer.sprite = OpenedTreasure;
		state = MoveState.GETTED;
	}
}
