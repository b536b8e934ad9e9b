using System.Collections;
using UnityEngine;

/// <summary>
/// The text that drifts over the screen saver: it moves in a straight line at the given speed and bounces off the
/// panel's edges (±maxX, ±maxY) until the dialog closes.
/// </summary>
public class ScreenSaverPopText : MonoBehaviour
{
	private DialogControllerScreenSaverPopUp _owner;
	private float _maxX;
	private float _maxY;
	private Vector2 _velocity;

	public void Initialize(DialogControllerScreenSaverPopUp owner, float maxX, float maxY, float speed)
	{
		_owner = owner;
		_maxX = maxX;
		_maxY = maxY;
		var angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
		_velocity = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * speed;
		StartCoroutine(Move());
	}

	private IEnumerator Move()
	{
		while (_owner != null)
		{
			var position = (Vector2)transform.localPosition + _velocity * Time.deltaTime;
			if (Mathf.Abs(position.x) > _maxX)
			{
				position.x = Mathf.Clamp(position.x, -_maxX, _maxX);
				_velocity.x = -_velocity.x;
			}
			if (Mathf.Abs(position.y) > _maxY)
			{
				position.y = Mathf.Clamp(position.y, -_maxY, _maxY);
				_velocity.y = -_velocity.y;
			}
			transform.localPosition = position;
			yield return null;
		}
	}
}
