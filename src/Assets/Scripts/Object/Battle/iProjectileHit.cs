namespace Zalvorio.ProjStrategy
{
	/// <summary>How a projectile tries, each frame, to hit the characters it reaches.</summary>
	public interface iProjectileHit
	{
		void Try(Projectile proj);
	}
}
