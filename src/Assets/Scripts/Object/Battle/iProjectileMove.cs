namespace Zalvorio.ProjStrategy
{
	/// <summary>How a projectile moves each frame.</summary>
	public interface iProjectileMove
	{
		void Do(Projectile proj);
	}
}
