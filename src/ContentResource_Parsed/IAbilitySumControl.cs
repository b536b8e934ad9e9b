/// <summary>A buff that adds to the stats (its GetSumValue goes into AbilityController's sums).</summary>
public interface IAbilitySumControl
{
}
