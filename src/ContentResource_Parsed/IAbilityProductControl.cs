/// <summary>A buff that multiplies the stats (its GetProductValue goes into AbilityController's products).</summary>
public interface IAbilityProductControl
{
}
