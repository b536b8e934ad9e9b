/// <summary>What every talent modifier is (TalentHolder.ExtractTalentInterface picks them by their interface).</summary>
public interface ITalentBase
{
}
