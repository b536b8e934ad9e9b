namespace Zalvorio.ProjStrategy
{
	/// <summary>How a projectile is launched.</summary>
	public interface iProjectileFire
	{
		void Do(Projectile proj);
	}
}
