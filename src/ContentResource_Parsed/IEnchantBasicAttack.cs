/// <summary>A tweaker that turns the basic attacks into enchanted ones; told each time one is used.</summary>
public interface IEnchantBasicAttack
{
	void EnchantUsed();
}
