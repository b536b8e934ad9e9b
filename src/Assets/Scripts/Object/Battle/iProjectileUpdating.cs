namespace Zalvorio.ProjStrategy
{
	/// <summary>How a projectile runs each frame (Projectile.Update).</summary>
	public interface iProjectileUpdating
	{
		void Do(Projectile proj);
	}
}
