using UnityEngine;

/// <summary>
/// Turns the effect around its z axis while it is shown (the active player skill's ring).
/// </summary>
public class ParticleRotater : MonoBehaviour
{
	public float DegreesPerSecond = 90f;

	private void Update()
	{
		transform.localRotation = transform.localRotation * Quaternion.Euler(0f, 0f, DegreesPerSecond * Time.deltaTime);
	}
}
