namespace Zalvorio.ProjStrategy
{
	/// <summary>How a projectile ends when it reaches the ground.</summary>
	public interface iProjectileLand
	{
		void Do(Projectile proj);
	}
}
