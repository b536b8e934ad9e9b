using System;
using UnityEngine;

public static class PhysicsExt
{
	/// <summary>
	/// The launch velocity that carries a projectile over displacement (target minus start) when fired at angle degrees above the
	/// horizontal, towards the target's side, under the vertical acceleration gravity (negative: downwards).
	/// When no such speed exists (the target is above that line of fire, straight above or below, or gravity does not pull down),
	/// the speed is the one that would reach the same distance on flat ground at 45 degrees.
	/// </summary>
	public static Vector2 MuzzleVelocity2D(Vector3 displacement, float angle, float gravity)
	{
		double radians = angle * Math.PI / 180d;
		double cos = Math.Cos(radians);
		double sin = Math.Sin(radians);
		double dx = Math.Abs(displacement.x);
		double side = displacement.x < 0 ? -1d : 1d;

		double drop = displacement.y - dx * Math.Tan(radians);
		double speedSquared = gravity * dx * dx / (2d * cos * cos * drop);
		if (dx < 1e-6 || Math.Abs(cos) < 1e-6 || double.IsNaN(speedSquared) || double.IsInfinity(speedSquared) || speedSquared <= 0d)
		{
			double distance = Math.Sqrt(dx * dx + displacement.y * displacement.y);
			speedSquared = Math.Abs(gravity) * distance;
		}

		double speed = Math.Sqrt(speedSquared);
		return new Vector2((float)(side * speed * cos), (float)(speed * sin));
	}
}
